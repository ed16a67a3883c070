namespace valriren
{
    /// <summary>
    /// The team leaders (commanders); the number is the id that the server and the config tables
    /// use. Undefine is "no leader". It has no other names: Enum.GetValues counts the leaders.
    /// </summary>
    public enum TeamLeaderID
    {
        Undefine = 0,
        Morrison = 1,
        Victor = 2,
        Amelia = 3,
    }
}
