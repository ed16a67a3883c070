/*
 * Unit level-up, making and upgrade states, tech level-up results, and two completion delegates.
 */
using UnityEngine;

namespace valriren
{
    public enum UnitLevelUpState
    {
        None,
        LevelUp,
    }

    public enum UnitMakeState
    {
        None,
        Waiting,
        Making,
        Made,
    }

    /// <summary>
    /// This enum is internal, so only this assembly can use it, unlike the public enums around it.
    /// </summary>
    internal enum UnitUpgradeState
    {
        NONE,
        LOCK,
        ALLOW_UPGRADE,
        UPGRADING,
        OTHER_UPGRADING,
        TECH_CENTER_LV_LIMIT,
        UNIT_MAX_LV,
        NOT_ENOUGH_RESOURCE,
    }

    /// <summary>
    /// Success is 0, so a default TechLevelUpResult reads as Success.
    /// </summary>
    public enum TechLevelUpResult
    {
        Success,
        InValidUnitOrTech,
        LowTechCenterLevel,
        TooManyToLevelUp,
        NotEnoughResource,
        NotEnoughDiamond,
        MaxLevel,
    }

    public delegate void OnUnitLevelUpFinishedDelegete(UnitIDEnum u, int level);

    public delegate void OnAllUnitCreatedFinishedDelegete(TeamLeaderID leader);
} // namespace valriren
