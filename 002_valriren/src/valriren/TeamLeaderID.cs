namespace valriren
{
    /// <summary>
    /// The team leaders (commanders); the number is the id that the server and the config tables
    /// use. Undefine is "no leader"; none, NONE, INVALID and TL_Unknown are other names of it
    /// used in parts of the code.
    /// </summary>
    public enum TeamLeaderID
    {
        Undefine = 0,
        none = Undefine,
        NONE = Undefine,
        INVALID = Undefine,
        TL_Unknown = Undefine,
        Morrison = 1,
        Victor = 2,
        Amelia = 3,
    }
}
