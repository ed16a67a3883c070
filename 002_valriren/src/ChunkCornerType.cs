/// <summary>
/// The four corners of a chunk cell, 0 to 3; ChunkMessage and WarOfChunkSys use the number.
/// </summary>
public enum ChunkCornerType
{
    CCT_0 = 0,
    CCT_1 = 1,
    CCT_2 = 2,
    CCT_3 = 3,
}
