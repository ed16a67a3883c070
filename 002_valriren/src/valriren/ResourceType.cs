namespace valriren
{
    /// <summary>
    /// The four resources; the number (0 to SiegeConfig.ResourceTypeNumber - 1) indexes the
    /// resource arrays of the player, the buildings and the server, in the order of ShowResType.
    /// None is "no resource"; UR is another name of it.
    /// </summary>
    public enum ResourceType
    {
        None = -1,
        UR = None,
        Crystal = 0,
        Titanium = 1,
        Iron = 2,
        Uranium = 3,
    }
}
