namespace valriren
{
    /// <summary>
    /// Which page of a unit's info panel: its details or its upgrade.
    /// </summary>
    public enum UIInfoType
    {
        Detail = 0,
        Upgrade = 1,
    }

    /// <summary>
    /// On which side a guide shows its dialog; None shows none.
    /// </summary>
    public enum GuideDialog
    {
        None = 0,
        Left = 1,
        Right = 2,
    }

    public enum UI_LabelShakeType
    {
        SHAKE = 0,
    }

    /// <summary>
    /// Which unit CheckUnitAgent checks when none is set: the task's own agent.
    /// </summary>
    public enum CheckUnitAgentType
    {
        AgentMyself = 0,
    }
}
