using System;
using System.Collections;
using System.Collections.Generic;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using valriren.UI;

namespace valriren
{
    /// <summary>
    /// The base of every unit, building and level element. It keeps the unit's components, its
    /// owner and tag, its masks and states, the units in its sight, its buffs, its command and
    /// morph, and raises the unit events that components and callers subscribe to.
    /// Lifecycle: RealAwake caches the components and calls OnAwake; Start calls OnStart and
    /// Initialize; a pool spawn calls Initialize again and a despawn or destroy calls CleanUp.
    /// </summary>
    public class BaseUnit : PvpBehaviour
    {
        public const float TARGET_MAX_DISTANCE = 2000.0f;

        #region events
        /// <summary>
        /// Every unit event raised on this unit. Starts as a no-op so raising needs no null check.
        /// </summary>
        public Action<UnitEventInfo> UnitEventCallback = (info) => { };

        /// <summary>
        /// Raised with the unit and its new selection state.
        /// </summary>
        public Action<BaseUnit, bool> OnSelectedStateChanged = (u, b) => { };

        /// <summary>
        /// Forwards a skill button press to this unit's UI, so a tip can show on the unit.
        /// </summary>
        public Action<BaseUnit, PlayerSkill, bool> OnShowSkillTip = (u, s, b) => { };

        /// <summary>
        /// Raised when an upgrade of this unit has finished.
        /// </summary>
        public Action<BaseUnit> OnUpgradeCallback = (u) => { };

        /// <summary>
        /// Handlers that receive the events of every unit (level statistics).
        /// </summary>
        private static Action<UnitEventInfo> s_eventHandlers = (info) => { };

        public static void RegisterEventHander(Action<UnitEventInfo> handler)
        {
            s_eventHandlers += handler;
        }

        public static void UnregisterEventHander(Action<UnitEventInfo> handler)
        {
            s_eventHandlers -= handler;
        }
        #endregion

        #region identity
        private static int s_nextNetworkID = 0;
        private int m_networkID = 0;

        /// <summary>
        /// Set when the unit id is not fixed by the subclass (editor-placed units).
        /// </summary>
        public UnitIDEnum m_unitID = UnitIDEnum.None;

        /// <summary>
        /// A name given in the level to find this unit (missions, hints, behaviour trees).
        /// </summary>
        public string alias = string.Empty;

        /// <summary>
        /// When true, the unit's stats are read from the config tables when it is created.
        /// </summary>
        public bool loadDataFromConfig = true;

        public virtual UnitIDEnum unitID
        {
            get { return m_unitID; }
        }

        public string id
        {
            get { return unitID.ToString(); }
        }

        /// <summary>
        /// Given in awake order, once per object, so it is the same on every client that creates
        /// the units in the same order.
        /// </summary>
        public int networkID
        {
            get { return m_networkID; }
        }

        public Race race = Race.Unknown;
        #endregion

        #region components
        [NonSerialized]
        public Transform unitTransform;
        [NonSerialized]
        public BattleComponent battle;
        [NonSerialized]
        public HealComponent healer;
        [NonSerialized]
        public MovePath move;
        [NonSerialized]
        public AnimationComponent aniCom;
        [NonSerialized]
        public CompositeAnimationComponent compositeAnimator;
        [NonSerialized]
        public EffectComponent effectCom;
        [NonSerialized]
        public AudioComponent audioComponent;
        [NonSerialized]
        public SpawnUnitComponent spawn;
        [NonSerialized]
        public SkillAgent skillAgent;
        [NonSerialized]
        public UnitAIOwner aiOwner;
        [NonSerialized]
        public BehaviourTreeOwner btOwner;
        [NonSerialized]
        public tk2dSpriteAnimator spriteAnimator;
        [NonSerialized]
        public tk2dBaseSprite sprite;

        /// <summary>
        /// The animation library the animator starts with; tasks that play a custom library swap
        /// back to it.
        /// </summary>
        [NonSerialized]
        public tk2dSpriteAnimation defaultAnimationLibrary;

        private Dictionary<Type, Component> m_cachedComponents = new Dictionary<Type, Component>();

        /// <summary>
        /// The unit's AI, when it has an AI owner.
        /// </summary>
        public UnitAI unitAI
        {
            get { return aiOwner != null ? aiOwner.ai : null; }
        }

        /// <summary>
        /// GetComponent, looked up once per type and then cached.
        /// </summary>
        public T GetCachedComponent<T>() where T : Component
        {
            Component c;
            if (!m_cachedComponents.TryGetValue(typeof(T), out c) || c == null)
            {
                c = GetComponent<T>();
                m_cachedComponents[typeof(T)] = c;
            }
            return c as T;
        }

        protected virtual void CacheComponents()
        {
            unitTransform = transform;
            battle = GetComponent<BattleComponent>();
            healer = GetComponent<HealComponent>();
            move = GetComponent<MovePath>();
            aniCom = GetComponent<AnimationComponent>();
            compositeAnimator = aniCom as CompositeAnimationComponent;
            effectCom = GetComponent<EffectComponent>();
            audioComponent = GetComponent<AudioComponent>();
            spawn = GetComponentInChildren<SpawnUnitComponent>();
            skillAgent = GetComponent<SkillAgent>();
            aiOwner = GetComponent<UnitAIOwner>();
            btOwner = GetComponent<BehaviourTreeOwner>();
            spriteAnimator = GetComponent<tk2dSpriteAnimator>();
            sprite = GetComponent<tk2dBaseSprite>();
            defaultAnimationLibrary = spriteAnimator != null ? spriteAnimator.Library : null;
        }
        #endregion

        #region UI
        public UnitUIConfig ui = new UnitUIConfig();
        [NonSerialized]
        public UI_UnitLine lineUI;
        [NonSerialized]
        public UI_UnitHp hpUI;
        [NonSerialized]
        public UI_UnitSelect selectUI;
        [NonSerialized]
        public UI_UnitSkillTip skillTipUI;
        [NonSerialized]
        public TeamCircelController TeamCircle;

        protected bool m_isVisible = true;

        /// <summary>
        /// Whether the unit is shown (fog of war, invisibility); hidden units cannot be touched.
        /// </summary>
        public bool IsVisible
        {
            get { return m_isVisible; }
            set { m_isVisible = value; }
        }

        /// <summary>
        /// Whether touching the unit selects it.
        /// </summary>
        public virtual bool ShowSelectOnTouch
        {
            get { return IsVisible; }
        }

        public void AddHint(int type)
        {
            valriren.UI.UI_UnitHint.LoadFromPrefab(this, type);
        }

        /// <summary>
        /// Shows the team circle of a unit of the local player that can join a team.
        /// </summary>
        public void CheckTeamCircle()
        {
            if (TeamCircle == null && ShouldJoinTeam && isLocalPlayerUnit)
            {
                TeamCircle = TeamCircelController.LoadFromPrefab(this);
            }
        }

        public void ClearTeamCircle(bool clear)
        {
            if (clear && TeamCircle != null)
            {
                Destroy(TeamCircle.gameObject);
                TeamCircle = null;
            }
        }

        /// <summary>
        /// A living unit that may join a team and can move.
        /// </summary>
        public bool ShouldJoinTeam
        {
            get { return CheckMask(UnitMask.CanJoinTeam) && canMove && !isDead; }
        }
        #endregion

        #region owner and tag
        [NonSerialized]
        public Player playerOwner;

        /// <summary>
        /// The owner's tag (a PlayerTag name). Setting it changes the GameObject tag and the owner.
        /// </summary>
        public string Tag
        {
            get { return gameObject.tag; }
            set
            {
                gameObject.tag = value;
                UpdatePlayerOwner();
            }
        }

        public bool IsTagOf(string tag)
        {
            return Tag == tag;
        }

        public bool IsNeutralTag
        {
            get { return Tag == PlayerTag.Neutral.ToString(); }
        }

        public bool isLocalPlayerUnit
        {
            get { return playerOwner != null && playerOwner.isLocalPlayer; }
        }

        protected void UpdatePlayerOwner()
        {
            Player p = PlayerManager.GetPlayer(Tag);
            if (p != playerOwner)
            {
                playerOwner = p;
                OnPlayerOwnerChange();
            }
        }

        public virtual void OnPlayerOwnerChange()
        {
        }

        public bool IsEnemy(BaseUnit u)
        {
            return u != null && u.playerOwner != null && playerOwner != null && playerOwner.IsEnemy(u.playerOwner);
        }

        public bool IsFriend(BaseUnit u)
        {
            return u != null && u.playerOwner != null && playerOwner != null && playerOwner.IsFriend(u.playerOwner);
        }

        public RelationShip GetRelation(BaseUnit u)
        {
            if (u == null || u.playerOwner == null || playerOwner == null)
            {
                return RelationShip.Undefine;
            }
            if (playerOwner.IsEnemy(u.playerOwner))
            {
                return RelationShip.Enemy;
            }
            if (playerOwner.IsFriend(u.playerOwner))
            {
                return RelationShip.Friend;
            }
            return RelationShip.Neutral;
        }
        #endregion

        #region masks and states
        protected int m_mask = 0;
        protected int m_state = 0;

        public void SetMask(UnitMask mask, bool value = true)
        {
            if (value)
            {
                m_mask |= (int)mask;
            }
            else
            {
                m_mask &= ~(int)mask;
            }
        }

        public void ClearMask(UnitMask mask)
        {
            SetMask(mask, false);
        }

        /// <summary>
        /// True when all bits of the mask are set.
        /// </summary>
        public bool CheckMask(UnitMask mask)
        {
            return (m_mask & (int)mask) == (int)mask;
        }

        public void SetState(UnitState state, bool value = true)
        {
            if (value)
            {
                m_state |= (int)state;
            }
            else
            {
                m_state &= ~(int)state;
            }
        }

        public void ClearState(UnitState state)
        {
            SetState(state, false);
        }

        public bool CheckState(UnitState state)
        {
            return (m_state & (int)state) == (int)state;
        }

        public bool isFlyUnit { get { return CheckMask(UnitMask.canFly); } }
        public bool canMove { get { return CheckMask(UnitMask.canMove); } }
        public bool canAttack { get { return CheckMask(UnitMask.canAttack); } }
        public bool canHeal { get { return CheckMask(UnitMask.canHeal); } }
        public bool canBeTargeted { get { return CheckMask(UnitMask.canBeTargeted); } }
        public bool canUseSkill { get { return CheckMask(UnitMask.canUseSkill) && !isSilent; } }
        public bool canTouch { get { return CheckMask(UnitMask.canTouch); } }
        public bool canSold { get { return CheckMask(UnitMask.canSold); } }

        public bool isStanding { get { return CheckState(UnitState.isStanding); } }
        public bool isMorphing { get { return CheckState(UnitState.isMorphing); } }
        public bool isSelected { get { return CheckState(UnitState.isSelected); } }
        public bool isTaunted { get { return CheckState(UnitState.isTaunted); } }

        public bool isAttacking
        {
            get { return CheckState(UnitState.isAttacking); }
            set { SetState(UnitState.isAttacking, value); }
        }

        public virtual bool isMoving
        {
            get { return CheckState(UnitState.isMoving); }
            set { SetState(UnitState.isMoving, value); }
        }

        public virtual bool isUsingSkill
        {
            get { return CheckState(UnitState.isUsingSkill); }
        }

        public bool isSilent
        {
            get { return CheckState(UnitState.isSilent); }
            set { SetState(UnitState.isSilent, value); }
        }

        public bool isInvisible
        {
            get { return CheckState(UnitState.isInvisible); }
            set { SetState(UnitState.isInvisible, value); }
        }

        public bool isControlImmnue
        {
            get { return CheckState(UnitState.isControlImmune); }
            set { SetState(UnitState.isControlImmune, value); }
        }

        /// <summary>
        /// A change raises StunStart or StunStop, which the animation and AI follow.
        /// </summary>
        public bool isStunned
        {
            get { return CheckState(UnitState.isStunned); }
            set
            {
                if (value == isStunned)
                {
                    return;
                }
                SetState(UnitState.isStunned, value);
                RaiseUnitEvent(value ? UnitEvent.StunStart : UnitEvent.StunStop, this);
            }
        }

        /// <summary>
        /// Idle while the unit neither attacks nor is under attack; BattleState names only Idle, so
        /// a fighting unit reports the next value.
        /// </summary>
        public BattleState BattleStateType
        {
            get { return battle != null && battle.isBattleState ? BattleState.Fighting : BattleState.Idle; }
        }

        /// <summary>
        /// Sets the masks the unit starts with; subclasses add or clear their own after base.
        /// </summary>
        protected virtual void InitMask()
        {
            SetMask(UnitMask.canBeTargeted | UnitMask.canTouch | UnitMask.canUseSkill);
        }
        #endregion

        #region level and config
        [SerializeField]
        protected int m_level = 1;

        public int level
        {
            get { return m_level; }
            set { m_level = value; }
        }

        public int nextLevel
        {
            get { return m_level + 1; }
        }

        public bool IsLevelLimit
        {
            get { return MaxLevel > 0 && m_level >= MaxLevel; }
        }

        /// <summary>
        /// The level that the owner's data gives this unit: the player's or the defender's levels
        /// in an async PvP battle, the local player's own levels otherwise; other units keep the
        /// level they were given.
        /// </summary>
        protected int LevelFromPlayerData
        {
            get
            {
                var para = GameMgr.CurSysPara as ASyncPvPBattlePara;
                if (para != null)
                {
                    return isLocalPlayerUnit ? para.GetPlayerUnitLevel(unitID) : para.GetDefenseUnitLevel(unitID);
                }
                if (isLocalPlayerUnit && GameMgr.Data != null)
                {
                    return GameMgr.Data.GetUnitLevel(unitID);
                }
                return m_level > 0 ? m_level : 1;
            }
        }

        protected virtual void InitLevel()
        {
        }

        /// <summary>
        /// Sets the level and reloads the stats of that level.
        /// </summary>
        public void ApplyLevel(int lvl)
        {
            level = lvl;
            if (loadDataFromConfig)
            {
                LoadConfigData();
            }
        }

        /// <summary>
        /// Loads the stats of the current level from the config tables; false when there is no row.
        /// </summary>
        public virtual bool LoadConfigData()
        {
            if (DefenseType == DefenseBuildingType.Trap)
            {
                return LoadConfigDataForTrap();
            }
            return false;
        }

        /// <summary>
        /// Loads hit points and damage from the trap level table.
        /// </summary>
        protected virtual bool LoadConfigDataForTrap()
        {
            var data = BuildingTrapLevelData.Get(unitID, level);
            if (data == null)
            {
                return false;
            }
            if (battle != null)
            {
                battle.fullHp = battle.hp = data.Hp;
                battle.damage = data.Atk;
            }
            return true;
        }

        /// <summary>
        /// Loads the objects that go with the unit (the team circle); called at the end of
        /// Initialize.
        /// </summary>
        public virtual void LoadOtherPrefabs()
        {
            CheckTeamCircle();
        }

        public virtual int MaxLevel
        {
            get
            {
                switch (DefenseType)
                {
                    case DefenseBuildingType.Res:
                    case DefenseBuildingType.Func:
                        {
                            var d = BuildingResLevelData.Get(unitID, 1);
                            return d == null ? -1 : d.MaxLevel;
                        }
                    case DefenseBuildingType.Atk:
                        {
                            var d = BuildingDefLevelData.Get(unitID, 1);
                            return d == null ? -1 : d.MaxLevel;
                        }
                    case DefenseBuildingType.Trap:
                        {
                            var d = BuildingTrapLevelData.Get(unitID, 1);
                            return d == null ? -1 : d.MaxLevel;
                        }
                }
                var u = UnitLevelData.Get(unitID, 1);
                return u == null ? -1 : u.MaxLevel;
            }
        }

        public virtual int VictoryPoint
        {
            get
            {
                switch (DefenseType)
                {
                    case DefenseBuildingType.Res:
                    case DefenseBuildingType.Func:
                        {
                            var d = BuildingResLevelData.Get(unitID, level);
                            return d == null ? 0 : d.VictoryPoints;
                        }
                    case DefenseBuildingType.Atk:
                        {
                            var d = BuildingDefLevelData.Get(unitID, level);
                            return d == null ? 0 : d.VictoryPoints;
                        }
                }
                return 0;
            }
        }

        /// <summary>
        /// Traps are told by the trap table; other units have no defense type unless they are
        /// buildings.
        /// </summary>
        public virtual DefenseBuildingType DefenseType
        {
            get { return TrapStaticData.IsTrap(unitID) ? DefenseBuildingType.Trap : DefenseBuildingType.None; }
        }

        /// <summary>
        /// Hit points of the current level from the level table of the unit's defense type.
        /// </summary>
        protected float Hp
        {
            get
            {
                switch (DefenseType)
                {
                    case DefenseBuildingType.Res:
                    case DefenseBuildingType.Func:
                        {
                            var d = BuildingResLevelData.Get(unitID, level);
                            return d == null ? 0f : d.Hp;
                        }
                    case DefenseBuildingType.Atk:
                        {
                            var d = BuildingDefLevelData.Get(unitID, level);
                            return d == null ? 0f : d.Hp;
                        }
                    case DefenseBuildingType.Trap:
                        {
                            var d = BuildingTrapLevelData.Get(unitID, level);
                            return d == null ? 0f : d.Hp;
                        }
                }
                var u = UnitLevelData.Get(unitID, level);
                return u == null ? 0f : u.Hp;
            }
        }

        /// <summary>
        /// Attack of the current level; resource and function buildings have none.
        /// </summary>
        protected float Atk
        {
            get
            {
                switch (DefenseType)
                {
                    case DefenseBuildingType.Atk:
                        {
                            var d = BuildingDefLevelData.Get(unitID, level);
                            return d == null ? 0f : d.Atk;
                        }
                    case DefenseBuildingType.Trap:
                        {
                            var d = BuildingTrapLevelData.Get(unitID, level);
                            return d == null ? 0f : d.Atk;
                        }
                    case DefenseBuildingType.Res:
                    case DefenseBuildingType.Func:
                        return 0f;
                }
                var u = UnitLevelData.Get(unitID, level);
                return u == null ? 0f : u.Atk;
            }
        }

        /// <summary>
        /// Grid radius of the unit's footprint.
        /// </summary>
        public virtual int gridRadius
        {
            get { return 1; }
        }
        #endregion

        #region defense (homeland building and upgrading)
        protected CachedBuilding mCacheData;

        /// <summary>
        /// Set once the unit has been placed in the homeland.
        /// </summary>
        [NonSerialized]
        public bool HasInstantiated;

        [NonSerialized]
        public DefenseUnitData DefenseData;

        public virtual CachedBuilding cacheData
        {
            get { return mCacheData; }
            set { mCacheData = value; }
        }

        /// <summary>
        /// Resources needed to reach the given level: the level row's cost for buildings; for
        /// traps the build cost at level 1 and the previous level's upgrade cost above it.
        /// </summary>
        public int[] LevelCost(int lvl)
        {
            switch (DefenseType)
            {
                case DefenseBuildingType.Res:
                case DefenseBuildingType.Func:
                    {
                        var d = BuildingResLevelData.Get(unitID, lvl);
                        return d == null ? null : d.Cost;
                    }
                case DefenseBuildingType.Atk:
                    {
                        var d = BuildingDefLevelData.Get(unitID, lvl);
                        return d == null ? null : d.Cost;
                    }
                case DefenseBuildingType.Trap:
                    {
                        if (lvl <= 1)
                        {
                            var b = BuildingTrapLevelData.Get(unitID, 1);
                            return b == null ? null : b.Cost;
                        }
                        var d = BuildingTrapLevelData.Get(unitID, lvl - 1);
                        return d == null ? null : d.UpCost;
                    }
            }
            return null;
        }

        /// <summary>
        /// Seconds needed to reach the given level; traps build at once.
        /// </summary>
        public int LevelTime(int lvl)
        {
            switch (DefenseType)
            {
                case DefenseBuildingType.Res:
                case DefenseBuildingType.Func:
                    {
                        var d = BuildingResLevelData.Get(unitID, lvl);
                        return d == null ? 0 : d.Time;
                    }
                case DefenseBuildingType.Atk:
                    {
                        var d = BuildingDefLevelData.Get(unitID, lvl);
                        return d == null ? 0 : d.Time;
                    }
                case DefenseBuildingType.Trap:
                    {
                        if (lvl <= 1)
                        {
                            return 0;
                        }
                        var d = BuildingTrapLevelData.Get(unitID, lvl - 1);
                        return d == null ? 0 : d.UpTime;
                    }
            }
            return 0;
        }

        public int[] BuildCost { get { return LevelCost(1); } }
        public int BuildTime { get { return LevelTime(1); } }
        public int[] UpgradeCost { get { return LevelCost(nextLevel); } }
        public int UpgradeTime { get { return LevelTime(nextLevel); } }

        /// <summary>
        /// The command center level (the player level for the command center itself) that the next
        /// level needs.
        /// </summary>
        public int UpgradeLimitBuildingLevel
        {
            get
            {
                switch (DefenseType)
                {
                    case DefenseBuildingType.Res:
                    case DefenseBuildingType.Func:
                        {
                            var d = BuildingResLevelData.Get(unitID, nextLevel);
                            return d == null ? 0 : d.BBLevel;
                        }
                    case DefenseBuildingType.Atk:
                        {
                            var d = BuildingDefLevelData.Get(unitID, nextLevel);
                            return d == null ? 0 : d.BBLevel;
                        }
                    case DefenseBuildingType.Trap:
                        {
                            var d = BuildingTrapLevelData.Get(unitID, nextLevel);
                            return d == null ? 0 : d.LimitBuildingLevel;
                        }
                }
                return 0;
            }
        }

        /// <summary>
        /// An idle unit below its last level.
        /// </summary>
        public virtual bool ShouldUpgrade
        {
            get
            {
                return !IsLevelLimit && cacheData != null && cacheData.state == DefenseBuildingState.Normal;
            }
        }

        /// <summary>
        /// Switches the unit's behaviour on or off in the homeland.
        /// </summary>
        public virtual bool BehaviourEnabled
        {
            set
            {
                if (aiOwner != null)
                {
                    aiOwner.EnableAI(value);
                }
            }
        }

        public virtual void InitDefense()
        {
        }

        public void StartBuild(int time)
        {
            if (cacheData == null)
            {
                return;
            }
            cacheData.StartBuild(time);
            BehaviourEnabled = false;
            RaiseUnitEvent(UnitEvent.BuildStart, this);
        }

        public void StartUpgrade(int time)
        {
            if (cacheData == null)
            {
                return;
            }
            cacheData.StartUpgrade(time);
            BehaviourEnabled = false;
            // The process effect starts its loop on Upgrading, which follows UpgradeStart.
            RaiseUnitEvent(UnitEvent.UpgradeStart, this);
            RaiseUnitEvent(UnitEvent.Upgrading, this);
        }

        /// <summary>
        /// The build or upgrade time is over: finishes whichever is in progress.
        /// </summary>
        public void ProgressDone()
        {
            if (cacheData == null)
            {
                return;
            }
            if (cacheData.state == DefenseBuildingState.Building)
            {
                BuildDone();
            }
            else if (cacheData.state == DefenseBuildingState.Upgrading)
            {
                UpgradeDone();
            }
        }

        /// <summary>
        /// A cancelled build takes the unit off the homeland map; a cancelled upgrade leaves it at
        /// its level. The refund is DefenseManager.CancelProgress's part.
        /// </summary>
        public void ProgressCancel()
        {
            if (cacheData == null)
            {
                return;
            }
            if (cacheData.state == DefenseBuildingState.Building)
            {
                if (UI_TouchOnDefense.Instance != null)
                {
                    UI_TouchOnDefense.Instance.CancelBuild(this);
                }
                else
                {
                    Destroy(gameObject);
                }
            }
            else if (cacheData.state == DefenseBuildingState.Upgrading)
            {
                cacheData.CancelUpgrade();
                BehaviourEnabled = true;
                RaiseUnitEvent(UnitEvent.BuildFinished, this);
            }
        }

        public virtual void BuildDone()
        {
            if (cacheData != null)
            {
                cacheData.Done();
            }
            BehaviourEnabled = true;
            RaiseUnitEvent(UnitEvent.BuildFinished, this);
        }

        public virtual void UpgradeDone()
        {
            if (cacheData != null)
            {
                cacheData.level = nextLevel;
                cacheData.Done();
                ApplyLevel(cacheData.level);
            }
            else
            {
                ApplyLevel(nextLevel);
            }
            BehaviourEnabled = true;
            RaiseUnitEvent(UnitEvent.UpgradeFinished, this);
            OnUpgradeCallback(this);
        }
        #endregion

        #region lifecycle
        private bool m_isInitialized = false;
        private bool m_isStarted = false;

        protected override void RealAwake()
        {
            base.RealAwake();
            m_networkID = ++s_nextNetworkID;
            CacheComponents();
            // Masks and stats are there from the start, so OnAwake already sees a fly unit as one.
            m_mask = 0;
            InitMask();
            if (loadDataFromConfig)
            {
                LoadConfigData();
            }
            OnAwake();
            PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
            PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
        }

        protected virtual void Start()
        {
            m_isStarted = true;
            OnStart();
            DoInitialize();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DoCleanUp();
        }

        protected virtual void OnSpawned()
        {
            // The first spawn comes before Start, which initializes the unit itself.
            if (m_isStarted)
            {
                DoInitialize();
            }
        }

        protected virtual void OnDespawned()
        {
            DoCleanUp();
        }

        private void DoInitialize()
        {
            if (m_isInitialized)
            {
                return;
            }
            m_isInitialized = true;
            Initialize();
        }

        private void DoCleanUp()
        {
            if (!m_isInitialized)
            {
                return;
            }
            m_isInitialized = false;
            CleanUp();
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnStart()
        {
        }

        /// <summary>
        /// Sets the unit up for a life: owner, masks, level, stats, animations and morph; then
        /// registers it with UnitManager and loads its other prefabs. Subclasses create their grid
        /// triggers after base.
        /// </summary>
        protected virtual void Initialize()
        {
            m_state = 0;
            UpdatePlayerOwner();
            m_mask = 0;
            InitMask();
            InitLevel();
            if (loadDataFromConfig)
            {
                LoadConfigData();
            }
            InitUnitAnimation();
            InitMorph();
            UI_SkillBtn.OnSkillButtonPressed += HandleOnSkillButtonPressed;
            UnitManager.OnUnitCreate(this);
            LoadOtherPrefabs();
        }

        /// <summary>
        /// Ends the unit's life: stops its coroutines, drops its buffs, triggers, sight, command
        /// and selection, and unregisters it from UnitManager.
        /// </summary>
        protected virtual void CleanUp()
        {
            UI_SkillBtn.OnSkillButtonPressed -= HandleOnSkillButtonPressed;
            StopMorph();
            StopStand();
            RemoveAllBuffs();
            RemoveAllGridTirgger();
            unitsInSight.Clear();
            m_currentCommand = null;
            m_isCommandCompleted = true;
            ClearTeamCircle(true);
            if (isSelected)
            {
                OnSelected(false);
            }
            RaiseUnitEvent(UnitEvent.UnitDestroy, this);
            UnitManager.OnUnitDestroy(this);
            m_state = 0;
        }

        protected override void RealUpdate()
        {
            base.RealUpdate();
            UpdateUnitsInSight();
            UpdateSortingOrder();
            OnUpdate();
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// Draws the sight and body circles in the editor.
        /// </summary>
        protected virtual void DrawDebugInfo()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, bodyRadius);
            if (battle != null)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(transform.position, battle.sightRange);
            }
        }

        protected virtual void OnDrawGizmosSelected()
        {
            DrawDebugInfo();
        }

        /// <summary>
        /// Sorting order from the position on the map, so lower units draw over higher ones.
        /// </summary>
        protected virtual void UpdateSortingOrder()
        {
            if (sprite && unitTransform && !isFlyUnit)
            {
                sprite.SortingOrder = UtilExtern.CalculateSortingOrder(unitTransform);
            }
        }
        #endregion

        #region unit events
        public virtual void RaiseUnitEvent(UnitEvent e, params object[] eventData)
        {
            RaiseUnitEvent(e, this, eventData);
        }

        /// <summary>
        /// Updates the unit's states from the event, then tells this unit's listeners and the
        /// listeners of all units. An owner change also goes to UnitManager's listeners.
        /// </summary>
        public virtual void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            UpdateUnitState(uEvent);
            UnitEventInfo info = new UnitEventInfo(sender, this, uEvent, eventData);
            UnitEventCallback(info);
            s_eventHandlers(info);
            if (uEvent == UnitEvent.PlayerOwnerChange)
            {
                UnitManager.NotifyUnitEvent(this, uEvent);
            }
        }

        /// <summary>
        /// Keeps the state flags in step with the events.
        /// </summary>
        protected virtual void UpdateUnitState(UnitEvent e)
        {
            switch (e)
            {
                case UnitEvent.MoveStart:
                    SetState(UnitState.isMoving);
                    ClearState(UnitState.isStanding);
                    break;
                case UnitEvent.MoveStop:
                    ClearState(UnitState.isMoving);
                    break;
                case UnitEvent.StandStart:
                    SetState(UnitState.isStanding);
                    break;
                case UnitEvent.StandStop:
                    ClearState(UnitState.isStanding);
                    break;
                case UnitEvent.SkillStart:
                    SetState(UnitState.isUsingSkill);
                    break;
                case UnitEvent.SkillComplete:
                    ClearState(UnitState.isUsingSkill);
                    break;
                case UnitEvent.MorphStart:
                    SetState(UnitState.isMorphing);
                    break;
                case UnitEvent.MorphStop:
                    ClearState(UnitState.isMorphing);
                    break;
                case UnitEvent.UnitDead:
                    ClearState(UnitState.isMoving);
                    ClearState(UnitState.isStanding);
                    ClearState(UnitState.isAttacking);
                    ClearState(UnitState.isUsingSkill);
                    break;
            }
        }

        /// <summary>
        /// Called by the battle component for battle events of this unit.
        /// </summary>
        public virtual void OnBattleEvent(BattleEventPara eventPara)
        {
        }

        public virtual void OnBulletCreatedToSender(ProjectileComponent b)
        {
        }
        #endregion

        #region hit points and death
        public bool isDead
        {
            get { return battle != null && battle.isDead; }
        }

        /// <summary>
        /// Kills the unit through its battle component; a unit without one is removed.
        /// </summary>
        public void Die()
        {
            if (battle != null)
            {
                battle.Die();
            }
            else
            {
                RaiseUnitEvent(UnitEvent.UnitDead, this);
                UnitManager.OnUnitDead(this);
                PoolUtil.DestroyWithPool(gameObject);
            }
        }

        /// <summary>
        /// Skill damage of the unit against the targets; units without a skill deal their attack.
        /// </summary>
        public virtual float GetSkillDamage(List<GameObject> targetList)
        {
            return battle == null ? 0f : battle.finalDamage;
        }
        #endregion

        #region selection and touch
        public virtual void OnSelected(bool selected)
        {
            if (selected == isSelected)
            {
                return;
            }
            SetState(UnitState.isSelected, selected);
            OnSelectedStateChanged(this, selected);
            RaiseUnitEvent(UnitEvent.UnitSelectedStateChange, this, selected);
        }

        public virtual void OnTouchMe(Vector2 touchPos, Player p)
        {
        }

        /// <summary>
        /// A touch by an enemy player makes that player's selected teams focus their fire on this
        /// unit.
        /// </summary>
        protected void FocusOnMe(Vector2 touchPos, Player p)
        {
            if (p == null || p.teamManager == null || !p.IsEnemy(playerOwner) || !canBeTargeted || isDead)
            {
                return;
            }
            p.teamManager.TacticsFocusFire(this);
        }

        private void HandleOnSkillButtonPressed(PlayerSkill skill, bool toShow)
        {
            OnShowSkillTip(this, skill, toShow);
        }
        #endregion

        #region sight
        public float bodyRadius = 30f;

        [NonSerialized]
        public List<BaseUnit> unitsInSight = new List<BaseUnit>();

        protected GridsTrigger detectedGT;
        protected GridsTrigger detectorGT;

        /// <summary>
        /// Radius of the sight detector in grid cells.
        /// </summary>
        protected virtual int rangeOfDetectorGT
        {
            get { return battle == null ? 0 : (int)(battle.sightRange / SiegeConfig.gridSize); }
        }

        /// <summary>
        /// The trigger by which other units' detectors find this unit.
        /// </summary>
        protected GridsTrigger CreateDetected()
        {
            GridsTrigger gt = gameObject.AddComponent<BUGridsTrigger>();
            gt.IsDetector = false;
            gt.IsDetected = true;
            return gt;
        }

        /// <summary>
        /// A detector that collects the triggers within range (in grid cells) on request.
        /// </summary>
        protected GridsTrigger CreateDetector(int range)
        {
            GridsTrigger gt = gameObject.AddComponent<BUGridsTrigger>();
            gt.IsDetected = false;
            gt.IsDetector = true;
            gt.OnlyCheckContained = true;
            gt.SendEnterMessage = false;
            gt.SendExitMessage = false;
            gt.SendStayMessage = false;
            UtilExtern.FillCircle(gt, range);
            return gt;
        }

        protected virtual void InitGridTrigger()
        {
            RemoveAllGridTirgger();
            detectedGT = CreateDetected();
            detectorGT = CreateDetector(rangeOfDetectorGT);
        }

        protected void RemoveAllGridTirgger()
        {
            if (detectedGT != null)
            {
                detectedGT.CleanUp();
                Destroy(detectedGT);
                detectedGT = null;
            }
            if (detectorGT != null)
            {
                detectorGT.CleanUp();
                Destroy(detectorGT);
                detectorGT = null;
            }
        }

        /// <summary>
        /// Refills unitsInSight with the living units that the detector contains.
        /// </summary>
        protected virtual void UpdateUnitsInSight()
        {
            unitsInSight.Clear();
            if (detectorGT == null)
            {
                return;
            }
            Component[] contained = detectorGT.GetFixedTriggersArray();
            for (int i = 0; i < detectorGT.nContained; i++)
            {
                BaseUnit u = contained[i] as BaseUnit;
                if (u != null && u != this && u.gameObject.activeInHierarchy && !u.isDead)
                {
                    unitsInSight.Add(u);
                }
            }
        }

        public bool hasEnemyUnitInSight
        {
            get
            {
                for (int i = 0; i < unitsInSight.Count; i++)
                {
                    BaseUnit u = unitsInSight[i];
                    if (u != null && !u.isDead && IsEnemy(u))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void GetUnitsInSight(ref List<BaseUnit> units)
        {
            if (units == null)
            {
                units = new List<BaseUnit>();
            }
            units.Clear();
            units.AddRange(unitsInSight);
        }

        public void GetEnemyNear(ref List<BaseUnit> units)
        {
            if (units == null)
            {
                units = new List<BaseUnit>();
            }
            units.Clear();
            for (int i = 0; i < unitsInSight.Count; i++)
            {
                BaseUnit u = unitsInSight[i];
                if (u != null && !u.isDead && IsEnemy(u))
                {
                    units.Add(u);
                }
            }
        }

        /// <summary>
        /// True when the object is a unit in sight or lies within the sight range.
        /// </summary>
        public bool IsObjectInSight(GameObject go)
        {
            if (go == null)
            {
                return false;
            }
            BaseUnit u = UnitManager.GetUnit(go);
            if (u != null && unitsInSight.Contains(u))
            {
                return true;
            }
            if (battle == null)
            {
                return false;
            }
            float r = battle.sightRange + (u != null ? u.bodyRadius : 0f);
            return Util2D.Distance2DLogic(go.transform.position, transform.position, false) <= r;
        }
        #endregion

        #region facing
        protected Vector3 m_front = Vector3.right;
        protected Vector3 m_lookAtTarget = Vector3.zero;
        protected bool m_isLookAtCompleted = true;

        /// <summary>
        /// The direction the unit faces; a change raises FrontDirectionChange with the direction.
        /// </summary>
        public Vector3 front
        {
            get { return m_front; }
            set
            {
                if (value == Vector3.zero || value == m_front)
                {
                    return;
                }
                m_front = value.normalized;
                RaiseUnitEvent(UnitEvent.FrontDirectionChange, this, m_front);
            }
        }

        public virtual bool isLookAtCompleted
        {
            get { return m_isLookAtCompleted; }
        }

        /// <summary>
        /// Turns to the direction at once; subclasses that turn slowly override this.
        /// </summary>
        public virtual void LookAt(Vector3 dir)
        {
            dir.z = 0;
            if (dir == Vector3.zero)
            {
                return;
            }
            front = dir;
            m_isLookAtCompleted = true;
        }

        public void LookAt(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            LookAt(go.transform.position - transform.position);
        }

        /// <summary>
        /// True when the object lies in the half plane the unit faces.
        /// </summary>
        public bool IsInFront(GameObject go)
        {
            if (go == null)
            {
                return false;
            }
            Vector3 dir = go.transform.position - transform.position;
            dir.z = 0;
            return Vector3.Dot(dir, m_front) > 0;
        }
        #endregion

        #region stand
        public virtual void Stand()
        {
            if (!isStanding)
            {
                RaiseUnitEvent(UnitEvent.StandStart, this);
            }
        }

        public virtual void StopStand()
        {
            if (isStanding)
            {
                RaiseUnitEvent(UnitEvent.StandStop, this);
            }
        }

        public virtual bool IsPushable
        {
            get { return !isFlyUnit && canMove; }
        }
        #endregion

        #region command
        protected UnitCommand m_currentCommand;
        protected bool m_isCommandCompleted = true;

        public UnitCommand currentCommand
        {
            get { return m_currentCommand; }
        }

        public bool isCommandCompleted
        {
            get { return m_isCommandCompleted; }
        }

        /// <summary>
        /// Takes a new command; the unit's AI carries it out until CommandComplete.
        /// </summary>
        public virtual void Command(UnitCommand c)
        {
            m_currentCommand = c;
            m_isCommandCompleted = c == null;
            RaiseUnitEvent(UnitEvent.UnitCommand, this, c);
        }

        public void CommandComplete()
        {
            m_isCommandCompleted = true;
            m_currentCommand = null;
        }
        #endregion

        #region morph
        /// <summary>
        /// The clip played for each morph; a state without a config morphs without animation.
        /// </summary>
        public List<MorphConfig> morphConfigs = new List<MorphConfig>();

        [NonSerialized]
        public UnitMorphState currentMorphState = UnitMorphState.None;
        protected UnitMorphState m_morphTarget = UnitMorphState.None;

        /// <summary>
        /// A new life starts unmorphed; units that morph set their first state after base.
        /// </summary>
        public virtual void InitMorph()
        {
            currentMorphState = UnitMorphState.None;
            m_morphTarget = UnitMorphState.None;
        }

        public bool IsCanMorph(UnitMorphState state)
        {
            return state != UnitMorphState.None && state != currentMorphState && !isMorphing && !isStunned;
        }

        /// <summary>
        /// Plays the morph clip, then takes the new state and calls OnMorphCompleted.
        /// </summary>
        public virtual void Morph(UnitMorphState newState)
        {
            if (isMorphing || newState == currentMorphState)
            {
                return;
            }
            m_morphTarget = newState;
            RaiseUnitEvent(UnitEvent.MorphStart, this, newState);
            StartCoroutine("MorphCoroutine");
        }

        protected IEnumerator MorphCoroutine()
        {
            string clip = null;
            for (int i = 0; i < morphConfigs.Count; i++)
            {
                if (morphConfigs[i] != null && morphConfigs[i].state == m_morphTarget)
                {
                    clip = morphConfigs[i].clipName;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(clip))
            {
                yield return StartCoroutine(PlayAnimationCoroutine(clip));
            }
            else
            {
                yield return null;
            }
            currentMorphState = m_morphTarget;
            m_morphTarget = UnitMorphState.None;
            RaiseUnitEvent(UnitEvent.MorphStop, this, currentMorphState);
            OnMorphCompleted();
        }

        /// <summary>
        /// Cuts a running morph off; the unit keeps the state it had.
        /// </summary>
        public void StopMorph()
        {
            if (!isMorphing)
            {
                return;
            }
            StopCoroutine("MorphCoroutine");
            m_morphTarget = UnitMorphState.None;
            RaiseUnitEvent(UnitEvent.MorphStop, this, currentMorphState);
        }

        protected virtual void OnMorphCompleted()
        {
        }
        #endregion

        #region animation
        protected Dictionary<UnitAnimation, string> m_animationDict = new Dictionary<UnitAnimation, string>();

        /// <summary>
        /// Clip names are "{prefix}_{animation}"; the prefix is the unit id.
        /// </summary>
        public virtual string animationClipPrefix
        {
            get { return unitID.ToString(); }
        }

        protected virtual void InitUnitAnimation()
        {
            m_animationDict.Clear();
            foreach (UnitAnimation ani in Enum.GetValues(typeof(UnitAnimation)))
            {
                m_animationDict[ani] = string.Format("{0}_{1}", animationClipPrefix, ani.ToString());
            }
        }

        public virtual string GetAnimationClip(UnitAnimation ani)
        {
            string clip;
            if (m_animationDict.TryGetValue(ani, out clip))
            {
                return clip;
            }
            return string.Format("{0}_{1}", animationClipPrefix, ani.ToString());
        }

        /// <summary>
        /// Plays the clip and waits until it completes; a clip that could not be played ends at
        /// once.
        /// </summary>
        public IEnumerator PlayAnimationCoroutine(string clipName)
        {
            if (aniCom == null || string.IsNullOrEmpty(clipName))
            {
                yield break;
            }
            bool completed = false;
            Action<string> onCompleted = (name) => { completed = true; };
            aniCom.AnimationCompleted += onCompleted;
            aniCom.PlayAnimation(clipName);
            if (string.IsNullOrEmpty(aniCom.m_currentAnimationName))
            {
                completed = true;
            }
            while (!completed)
            {
                yield return null;
            }
            aniCom.AnimationCompleted -= onCompleted;
        }
        #endregion

        #region buffs
        protected List<Buff> m_buffs = new List<Buff>();

        public Buff GetBuff(BuffIdEnum buffID)
        {
            for (int i = 0; i < m_buffs.Count; i++)
            {
                if (m_buffs[i] != null && m_buffs[i].buffID == buffID)
                {
                    return m_buffs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a copy of the buff prefab to the unit; a buff of the same id already on the unit
        /// overlaps (restarts) instead.
        /// </summary>
        public virtual Buff AddBuff(Buff buffPrefab, GameObject sender = null)
        {
            if (buffPrefab == null || isDead)
            {
                return null;
            }
            Buff b = GetBuff(buffPrefab.buffID);
            if (b != null)
            {
                b.sender = sender;
                b.OnBuffOverlap();
                return b;
            }
            GameObject go = (GameObject)Instantiate(buffPrefab.gameObject);
            go.transform.parent = unitTransform;
            go.transform.localPosition = Vector3.zero;
            b = go.GetComponent<Buff>();
            b.sender = sender;
            b.owner = gameObject;
            m_buffs.Add(b);
            go.SetActive(true);
            b.OnBuffAdd();
            Unit senderUnit = UnitManager.GetUnit(sender) as Unit;
            if (senderUnit != null)
            {
                senderUnit.OnBuffAddToSender(b);
            }
            RaiseUnitEvent(UnitEvent.BuffAdd, this, b);
            return b;
        }

        public virtual void RemoveBuff(Buff buff)
        {
            if (buff == null || !m_buffs.Remove(buff))
            {
                return;
            }
            buff.OnBuffRemove();
            RaiseUnitEvent(UnitEvent.BuffRemove, this, buff);
        }

        protected void RemoveAllBuffs()
        {
            for (int i = m_buffs.Count - 1; i >= 0; i--)
            {
                if (i < m_buffs.Count)
                {
                    RemoveBuff(m_buffs[i]);
                }
            }
            m_buffs.Clear();
        }
        #endregion
    }
}
