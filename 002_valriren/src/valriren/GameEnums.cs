/*
 * Holds the game's shared enums, delegates and one small struct: AI attacker and team states,
 * command and result codes, damage tables, building states, feature stats, game states and modes,
 * and event callbacks. Several enums give one number more than one name, and some skip numbers or
 * group them in bands. Code that stores or switches on these values sees only the number, so two
 * aliases land in the same case.
 */
namespace valriren
{
    public enum AIAttackerState
    {
        Idle = 0,
        SelectTarget = 1,
        AllocUnits = 2,
        AttackTarget = 3,
        AttackComplete = 4,
        WaitTickTime = 5
    }

    public enum AITeamEnum
    {
        Default = 0,
        AttackTeam = 1,
        DefenseTeam = 2,
        AssistTeam = 3
    }

    public enum ActionMode
    {
        ReturnImmediately = 0,
        Block = 1
    }

    internal enum AnimationEvent
    {
        Default = 0,
        ActRelease = 1,
        OverlapAnimation = 2
    }

    public enum BattleEventType
    {
        Battle = 0,
        /// <summary>
        /// Max is 1, one past Battle; ATTACK_BUILDING is only another name for Battle (0).
        /// </summary>
        Max = 1,
        ATTACK_BUILDING = Battle
    }

    public struct BattleUnitData
    {
        public UnitIDEnum id;
        public int level;
    }

    public enum BuffFactorType
    {
        Max = 0,
        Add = 1
    }

    public enum CampRelationShip
    {
        Enemy = 0,
        Friend = 1,
        Any = 2,
        Self = 3,
        SceneUnit = 4
    }

    public enum ChangeType
    {
        Damage = 0,
        Heal = 1,
        /// <summary>
        /// Increase is an alias of Heal (1), not a third kind.
        /// </summary>
        Increase = Heal
    }

    /// <summary>
    /// Each value is a distinct power of two, so masks combine with bitwise OR; for example gold |
    /// fog is 1 + 8 = 9. Without [Flags], ToString on 9 prints the number, not the names.
    /// </summary>
    public enum CheatMask
    {
        gold = 1,
        mp = 2,
        ap = 4,
        fog = 8,
        log = 16,
        tap = 32,
        diamond = 64,
        crystal = 128,
        titanium = 256,
        iron = 512,
        uranium = 1024,
        activeCrystal = 2048,
        activeTitanium = 4096,
        activeIron = 8192,
        activeUranium = 16384,
        ChangeUserLevel = 32768
    }

    public enum CheckSentryType
    {
        CurState = 0,
        AtSpawn = 1,
        NeedPatrol = 2,
        /// <summary>
        /// SentryState is an alias of CurState (0).
        /// </summary>
        SentryState = CurState
    }

    public delegate void CloudDataServiceCallback(bool success, string message);

    public enum CollectCondition
    {
        Time = 0,
        StoragePercent = 1,
        Storage = 2
    }

    public delegate void CommandFunc();

    /// <summary>
    /// Values come in bands: 1–4 for general commands, 201–206 for team orders and 401–405 for
    /// single-unit orders, so value / 100 gives 0, 2 or 4 for the band.
    /// </summary>
    public enum CommandType
    {
        Noop = 0,
        UseSkill = 1,
        CreateUnit = 2,
        BuildBuilding = 3,
        UpgradeBuilding = 4,
        TeamCreate = 201,
        TeamForceMove = 202,
        TeamForceAttack = 203,
        TeamMoveAttack = 204,
        TeamAreaDefence = 205,
        TeamFollowProtect = 206,
        UnitForceMove = 401,
        UnitForceAttack = 402,
        UnitMoveAttack = 403,
        UnitAreaDefence = 404,
        UnitFollowProtect = 405
    }

    /// <summary>
    /// Success is 0; each other value names a reason the creation failed.
    /// </summary>
    public enum CreateUnitResult
    {
        Success = 0,
        NotEnoughResource = 1,
        NotEnoughDiamond = 2,
        NotEnoughPopulation = 3,
        InvalidLeader = 4,
        InvalidUnit = 5,
        TooManyUnitKinds = 6,
        TooManyLeaders = 7
    }

    public enum DamageFactorArmor
    {
        L_Body = 0,
        Body = 1,
        L_Machine = 2,
        Machine = 3,
        Air = 4,
        Small = 5,
        Medium = 6,
        Large = 7,
        Building = 8
    }

    public enum DamageFactorWeapon
    {
        Weapon1 = 0,
        Weapon2 = 1,
        Skill = 2
    }

    public enum DamageSource
    {
        Default = 0,
        Reflect = 1,
        Skill = 2
    }

    public enum DefenseBuildingState
    {
        Normal = 0,
        Building = 1,
        Upgrading = 2,
        /// <summary>
        /// Alive is an alias of Normal (0).
        /// </summary>
        Alive = Normal
    }

    public enum DefenseBuildingType
    {
        None = 0,
        Atk = 1,
        Res = 2,
        Trap = 3,
        Func = 4,
        /// <summary>
        /// Empty is an alias of None (0).
        /// </summary>
        Empty = None
    }

    public enum EarthPointType
    {
        Homeland = 0,
        PVP = 1,
        Area = 2,
        MainLevel = 3,
        BranchLevel = 4,
        SmallLevel = 5,
        Invasion = 6,
        Daily = 7,
        MainLevelLarge = 8
    }

    public enum FeatureType
    {
        Hp = 0,
        Atk = 1,
        AtkGround = 2,
        AtkSky = 3,
        Range = 4,
        RangeGround = 5,
        RangeSky = 6,
        AtkSpeed = 7,
        AtkSpeedGround = 8,
        AtkSpeedSky = 9,
        Damage = 10,
        InnerDamage = 11,
        OuterDamage = 12,
        Vertigotime = 13,
        EffectRange = 14,
        MoveSpeed = 15,
        Population = 16,
        ProductionTime = 17,
        Cost = 18,
        Exp = 19,
        UnitSkillLevel = 20,
        SendTroopTimes = 21,
        Strength = 22,
        SoldierTotal = 23,
        SendTroopInterval = 24,
        TroopHealth = 25,
        MakingTeamCount = 26,
        CapacityCrystal = 27,
        CapacityTi = 28,
        CapacitySteel = 29,
        CapacityUranium = 30,
        ProductionRateCrystal = 31,
        ProductionRateTi = 32,
        ProductionRateSteel = 33,
        ProductionRateUranium = 34,
        Protection = 35,
        Treatment = 36,
        InitialValue = 37,
        Duration = 38,
        UnlockTeamLeaderCount = 39,
        UnlockSkillCount = 40,
        MagicPoint = 41,
        /// <summary>
        /// EnumCount is 42, one past the last feature; features run 0–41 with no gaps, so it can
        /// size an array indexed by feature.
        /// </summary>
        EnumCount = 42
    }

    public enum GameState
    {
        /// <summary>
        /// Value 2 is unused, and STATE_VICTORY and STATE_DEFEATED are aliases of GameWin (6) and
        /// GameLost (7).
        /// </summary>
        Unknown = 0,
        StartScene = 1,
        MainMenu = 3,
        Playing = 4,
        Paused = 5,
        GameWin = 6,
        GameLost = 7,
        Dialog = 8,
        STATE_VICTORY = GameWin,
        STATE_DEFEATED = GameLost
    }

    /// <summary>
    /// Modes are not grouped by number: the PVE variants are 1, 5, 8, 13 and 15, so test the named
    /// values rather than ranges.
    /// </summary>
    public enum GameType
    {
        None = 0,
        PVE = 1,
        SyncPVP = 2,
        ASyncPVP = 3,
        AsyncPVP_EditMode = 4,
        PVE_MiniLv = 5,
        AsyncPVP_Replay = 6,
        AsyncPVP_Scout = 7,
        PVE_MiniLv_Scout = 8,
        SyncPVP_Replay = 9,
        SyncPVP_Prepare = 10,
        VisitHomeland = 11,
        SandBox = 12,
        PVE_Scout = 13,
        Opening = 14,
        PVE_MiniLv_Replay = 15
    }

    public delegate void GlobalEventHandler(GlobalEventType type);

    public enum GlobalEventType
    {
        UserLogin = 0,
        GameStart = 1,
        GamePause = 2,
        GameResume = 3,
        GameEnd = 4
    }

    public enum GroupFormationRole
    {
        Front = 0,
        Mid = 1,
        Back = 2
    }

    public enum GuideEventType
    {
        Click = 0,
        Drag = 1,
        Pinch = 2
    }

    internal enum HintType
    {
        DestroyHint = 0,
        ProtectHint = 1,
        Occupy = 2,
        TrigerHint = 3,
        TargetArea = 4,
        /// <summary>
        /// Destroy, Protect, Trigger and TargetTeam are aliases of values 0, 1, 3 and 4; Occupy (2)
        /// has no alias.
        /// </summary>
        Destroy = DestroyHint,
        Protect = ProtectHint,
        Trigger = TrigerHint,
        TargetTeam = TargetArea
    }

    public enum HpType
    {
        Value = 0,
        Percent = 1,
        /// <summary>
        /// Absolute and Hp are both aliases of Value (0), so Percent is the only other choice.
        /// </summary>
        Absolute = Value,
        Hp = Value
    }
}
