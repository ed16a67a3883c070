/*
 * Unit-related enums: unit categories, player tags, mercenary target priorities, camps, sentry
 * alarm kinds, strive trigger kinds and morph states.
 */
namespace valriren
{
    public enum MUPType
    {
        EN_Unit = 0,

        EN_Def = 1,

        EN_Res = 2,
    }

    /// <summary>
    /// PlayerTag mixes slots 0 to 3 with Player at 100, PlayerAI at 101 and Neutral at 200, and
    /// Unknown is -1.
    /// </summary>
    public enum PlayerTag
    {
        Unknown = -1,
        Player0 = 0,
        Player1 = 1,
        Player2 = 2,
        Player3 = 3,
        Player = 100,
        PlayerAI = 101,
        Neutral = 200,
    }

    public enum MercaneryTargetPriority
    {
        None = 0,
        UnitFirst = 1,
        ResourceBuildingFirst = 2,
        DefenseBuildingFirst = 3,
        AirUnitFirst = 4,
    }

    public enum MniLVUnitType {
        EN_Unit=0, 
        EN_Building, 
        EN_ResCenter,
    }

    /// <summary>
    /// SiegeCamp numbers its camps 0 to 2, unlike the PlayerTag members that share these names.
    /// </summary>
    public enum SiegeCamp
    {
        Player,
        PlayerAI,
        Neutral,
    }

    public enum SentryStateType
    {
        NoAlarm,
        MovingAlarm,
        StaticAlarm,
    }

    public enum StriveTriggerType
    {
        ByNear,
        ByAmount,
    }

    public enum UnitMorphState
    {
        None = 0,
        AU_Tree_Opened = 1,
        AU_Tree_Closed = 2,
        /// <summary>
        /// Values jump from 2 to 7, and the pairs differ in order: Hive and Fighter number Fold
        /// before Unfold, while SpiderMine puts Unfold (13) before Fold (14).
        /// </summary>
        UU_Hive_Fold = 7,
        UU_Hive_Unfold = 8,
        AU_Stalker_OnGround = 9,
        AU_Stalker_UnderGround = 10,
        UU_Fighter_Fold = 11,
        UU_Fighter_Unfold = 12,
        UU_SpiderMine_Unfold = 13,
        UU_SpiderMine_Fold = 14,
    }
}
