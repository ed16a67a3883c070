namespace valriren
{
    /// <summary>
    /// The side a unit or player belongs to; the number is the Race column of the unit table and
    /// indexes per-race arrays (Union 0, Alien 1). WarOfChunkSys converts it to and from its chunk
    /// types.
    /// </summary>
    public enum Race
    {
        Unknown = -1,
        Union = 0,
        Alien = 1,
        Neutral = 2,
    }
}
