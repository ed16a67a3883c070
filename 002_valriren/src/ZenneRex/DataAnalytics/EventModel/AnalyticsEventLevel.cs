namespace ZenneRex.DataAnalytics.EventModel
{
    /// <summary>
    /// How much an event matters. The context's level is the least level that is collected;
    /// None there collects nothing (GlobalConfig accepts None to Important).
    /// </summary>
    public enum AnalyticsEventLevel
    {
        None = 0,
        Verbose = 1,
        Normal = 2,
        Important = 3,
    }

    public enum AnalyticsEventType
    {
        ButtonClick = 0,
        CommonTouch = 1,
        TeamTouch = 2,
        CameraControl = 3,
        PlayerSkillUse = 4,
    }
}
