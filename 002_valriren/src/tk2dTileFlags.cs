/*
 * Tile flags use bits 24, 25 and 26 and combine under [Flags].
 */
using System;

[Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 16777216,
    FlipY = 33554432,
    Rot90 = 67108864
}
