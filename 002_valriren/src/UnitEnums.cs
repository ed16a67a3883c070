/// <summary>
/// Defines unit vocabulary: the conditions a unit can be tested against, the numeric identifiers of
/// every unit and structure kind, the self action kinds, and the size classes.
/// </summary>
public enum UnitCondition
{
    /// <summary>
    /// None is -1, so zero remains a real condition.
    /// </summary>
    None = -1,
    CurrentEnemyAttackable = 0,
    AnyEnemyInAttackRange = 1,
    AnyEnemyInSight = 2,
    EnemyDeadOrNull = 3,
    CurrentEnemyOutOfAttackRange = 4,
    /// <summary>
    /// Values 5 and 11 are skipped, so the numbers are not contiguous and cannot be used directly
    /// as dense array indexes.
    /// </summary>
    IsInBattle = 6,
    IsInAttackRange = 7,
    CurrentEnemyOutOfSearchRange = 8,
    FreeForAction = 9,
    IsCorruptible = 10,
    IsValidEnemy = 12,
    IsTacticsSelected = 13,
    IsValidHealTarget = 14,
    IsInHealRange = 15,
    IsInSight = 16,
    IsNeedReturnToHive = 17,
    CanAttack = 18,
    CanHeal = 19,
    IsAttackCD = 20,
    IsInFront = 21,
    IsTaunted = 22,
    IsValidFriend = 23,
    IsStunned = 24,
    IsSilent = 25,
    /// <summary>
    /// Values from 1000 up hold conditions tied to particular unit kinds, keeping them apart from
    /// the general ones below.
    /// </summary>
    ArmsChiefAircraft_CheckProtectTarget = 1000,
    ArmsHive_ReleaseFighterCompleted = 1001,
    ArmsHive_RecallFighterCompleted = 1002
}

public enum UnitIDEnum
{
    None = 0,
    /// <summary>
    /// Initial, Null, Undefined and none are all aliases of None (0); ToString on 0 may return any
    /// one of these names.
    /// </summary>
    Initial = None,
    Null = None,
    Undefined = None,
    none = None,
    /// <summary>
    /// IDs are banded by prefix: AU 1xx, UU 2xx, NU 301–403, AS, US and NS in the 1000s, LE in the
    /// 2000s; within a band some numbers are skipped.
    /// </summary>
    AU_Tree = 102,
    AU_Spike = 103,
    AU_Viruse = 104,
    AU_Stalker = 105,
    AU_SpaceInvader = 106,
    AU_Ghost = 107,
    AU_Corruptor = 108,
    AU_MantaRay = 109,
    AU_Devourer = 110,
    AU_Interference = 111,
    AU_Vine = 112,
    AU_ButterflyDemon = 113,
    UU_Crab = 201,
    UU_Destroyer = 202,
    UU_Dissimilar = 204,
    UU_Fighter = 205,
    UU_Hive = 206,
    UU_HiveAircraft = 208,
    UU_Mitrailleur = 209,
    UU_Repair = 210,
    UU_TrialXmen = 211,
    UU_Chief = 212,
    UU_ChiefAircraft = 213,
    UU_WallE = 214,
    UU_EMPMine = 215,
    UU_FlyBall = 216,
    UU_Agitator = 217,
    UU_SpiderMine = 218,
    UU_Independence = 219,
    UU_Mine = 220,
    UU_Commando = 221,
    UU_CivilianUnCtr = 296,
    UU_CivilianCtr = 297,
    UU_Convoy = 298,
    UU_Transport = 299,
    NU_Hammer = 301,
    NU_Divergent = 401,
    NU_Normandy = 402,
    NU_Juggernaut = 403,
    AS_AttackTower = 1001,
    AS_BuffTower = 1002,
    US_GatlingTower = 1100,
    US_BuffTower = 1101,
    US_LightningTower = 1102,
    US_TowerDoomStorm = 1103,
    US_FogProjector = 1104,
    US_MortarTower = 1105,
    US_AntiAirTower = 1106,
    US_LaserTower = 1107,
    US_FlameTower = 1109,
    NS_BuildingFoundation = 1201,
    NS_RefineryMedium = 1203,
    AS_Base = 1300,
    US_CommandCenter = 1400,
    US_CrystalSmelter = 1413,
    US_TitaniumSmelter = 1414,
    US_CrystalReserve = 1415,
    US_TitaniumReserve = 1416,
    US_MilitaryAcademy = 1430,
    US_TechCenter = 1431,
    US_TroopTarmac_Light = 1432,
    US_TroopTarmac_Heavy = 1433,
    US_TroopTarmac_Air = 1434,
    US_Schoolfield = 1435,
    US_Outpost = 1436,
    US_Zeppelin = 1437,
    US_SteelSmelter = 1438,
    US_SteelReserve = 1439,
    US_UraniumSmelter = 1440,
    US_UraniumReserve = 1441,
    US_OutpostStation = 1442,
    LE_AlienCorpse = 2000,
    LE_HolyItem = 2001,
    LE_Empowerment = 2002,
    LE_Common = 2003,
    /// <summary>
    /// SubmachineGun has no prefix and stands alone at 3000.
    /// </summary>
    SubmachineGun = 3000
}

public enum UnitSelfActionType
{
    Skill = 0,
    Attack = 1,
    Running = 2
}

/// <summary>
/// Larger sizes have larger values, so sizes can be compared numerically; None is 0.
/// </summary>
public enum UnitSize
{
    None = 0,
    Small = 1,
    Medium = 2,
    Large = 3
}
