/*
 * Unity component for a combat unit that can move: it loads its stats from the unit and level
 * tables, then wraps the battle, move, healer and skill components behind attack, move, heal and
 * skill calls, most of them gated by flags such as canAttack and canMove. Target choice runs in
 * two layers that both draw on unitsInSight, the enemy that last hit the unit, teammates and
 * team-wide target lists. RefreshPotentialTargets and GetNearEnemies sort candidates into unit,
 * other and skill buckets for the role-based selectors, while GetTargetsAndAction filters
 * candidates per skill and weapon, keeps those in range, picks one and fires. Picks are sticky:
 * the previous target gets a 1.2 score bonus or a 0.9 distance factor, so the choice does not
 * flicker between frames. A per-skill lock table lets one caster claim this unit as a target for a
 * time window, and OnUpdate eases a team speed factor toward a requested velocity every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.RVO;

namespace valriren
{
    
    [AddComponentMenu("")]
    public class Unit : BaseUnit ,IAttacker, IMove, ISkillUser, IHeal, IUnit
    {
        /// <summary>
        /// Energy paid to the player in battle.preAttackerPlayer when this unit dies (see
        /// RaiseUnitEvent); both config loaders fill it from the unit table's Debris column.
        /// </summary>
        [HideInInspector]
        public int debrisCost;        
        
        [HideInInspector]
        public float cd = 3;       
        [HideInInspector]
        public int goldCost = 5;
        /// <summary>
        /// Filled from the unit table's Population column by both config loaders.
        /// </summary>
        [HideInInspector]
        public int population = 1;
        [HideInInspector]
        public UnitSize sizeType = UnitSize.Medium;
        /// <summary>
        /// Filled from the unit table's DefType column, and battle.armorType gets the same value,
        /// so both stay equal after a config load.
        /// </summary>
        [HideInInspector]
        public ArmorType armorType;       
        /// <summary>
        /// Scoring helper for heal targets. UpdateHealTarget_version2_weight and
        /// DrawGizmosTargetWeight_Heal set its agent to this unit before each use, so its agent is
        /// shared state, not a per-call argument.
        /// </summary>
        public UnitTargetWeight_HealTarget healWeight = new UnitTargetWeight_HealTarget();
        /// <summary>
        /// Upper bound, in Util2D.Distance2DLogic units, for every skill or weapon candidate
        /// gathered by the Add*Target methods; farther units are skipped before any range check.
        /// </summary>
        public const float TARGET_MAX_DISTANCE = 2000.0f;
        /// <summary>
        /// Cap on each list built by the Refresh*Targets methods; their loops stop adding once a
        /// list holds 25 entries.
        /// </summary>
        public const int MAX_VALID_TARGETS = 25;
        /// <summary>
        /// Limit read by GetInRangeTargets: collection stops as soon as the in-range list holds
        /// more than this many entries.
        /// </summary>
        public const int MAX_IN_RANGE_TARGETS = 3;          
        
        /// <summary>
        /// Keeps Stand from starting a second StandCoroutine; set inside the coroutine and cleared
        /// by StopStand.
        /// </summary>
        protected bool isStandCoroutineRunning = false;
        /// <summary>
        /// Longest idle pause, in PvpTime units, between stand sway turns; each pause is drawn
        /// between half of this and this value, so 5 to 10 with the default.
        /// </summary>
        protected float randomStandRotateTime = 10f;
        /// <summary>
        /// PvpTime at which the next sway turn happens; a negative value means none is scheduled
        /// yet and forces StandCoroutine to schedule one on its first pass.
        /// </summary>
        protected float nextStandRotateTime = -1;

        protected bool mMorphing;
        /*===============attack system===============*/              
        protected TeamRole m_teamRole = TeamRole.Attacker;                  
        /// <summary>
        /// Chosen targets; the first entry is the active target. IsAttackValid, IsSkillValid and
        /// IsOtherTargetValid replace this reference with the cached list their GetNew*Target call
        /// returns, so it can be the very same instance as retGetNewAttackTarget and the others,
        /// and ClearTarget then empties that cache too.
        /// </summary>
        protected List<BaseUnit> m_curTargets = new List<BaseUnit>();
        /// <summary>
        /// Teammates other than this unit, copied in by SetTeammembers; RefreshPotentialTargets
        /// scans them when m_searchTeammates is set, and NeedBreak only cuts scans short when this
        /// list holds more than 30.
        /// </summary>
        protected List<Unit> m_teammates = new List<Unit>();       
        /// <summary>
        /// Enemy candidates that are Units, or Buildings whose table Type is 1. Used as a set:
        /// AddTargetUnit only ever stores 0 as the value and skips keys already present.
        /// </summary>
        protected Dictionary<BaseUnit, int> m_unitEnemis = new Dictionary<BaseUnit, int>();
        /// <summary>
        /// Friendly Units carrying the canBeTargeted mask, used as a set like the enemy buckets;
        /// GetNearFriends reads it.
        /// </summary>
        protected Dictionary<Unit, int> m_unitFriends = new Dictionary<Unit, int>();
        /// <summary>
        /// Enemy candidates that are not Units and not Type 1 buildings, including buildings with
        /// no table row.
        /// </summary>
        protected Dictionary<BaseUnit, int> m_otherEnemies = new Dictionary<BaseUnit, int>();
        
        /// <summary>
        /// Rebuilt by every GetNearEnemies call; the attack selectors choose from it.
        /// </summary>
        protected List<BaseUnit> m_nearEnemies = new List<BaseUnit>();
        protected List<BaseUnit> m_nearUnitEnemies = new List<BaseUnit>();
        /// <summary>
        /// Skill candidates derived at the end of GetNearEnemies from either m_nearEnemies or
        /// m_nearUnitEnemies, after the control-immune filter.
        /// </summary>
        protected List<BaseUnit> m_nearSkillTargets = new List<BaseUnit>();
        protected List<Unit> m_nearFriends = new List<Unit>();       
        protected List<BaseUnit> m_nearOtherEnemies = new List<BaseUnit>();
        /// <summary>
        /// List handed in by SetDefendAreaEnemis and held by reference; under AreaDefend and
        /// FollowProtect commands it is the main source of enemies.
        /// </summary>
        protected List<BaseUnit> m_defendAreaEnemis = new List<BaseUnit>();       
        /// <summary>
        /// List handed in by SetTeamTargets and held by reference; RefreshPotentialTargets feeds up
        /// to twelve of its entries through AddTargetUnit.
        /// </summary>
        protected List<BaseUnit> m_teamTargets = new List<BaseUnit>();
        
        /// <summary>
        /// Speed OnUpdate eases toward; InitRole starts it at move.buffSpeed and SmoothSetSpeed
        /// changes it.
        /// </summary>
        protected float m_targetVelocity = 0;
        
        /*=======================group behaviour======================*/
        protected Dictionary<TeamRole, SelectTargetFunc> m_selectFunc = new Dictionary<TeamRole, SelectTargetFunc>();      
        /// <summary>
        /// Group membership state; while it is insideCurArea, defend and follow-protect commands
        /// also take valid enemies straight from unitsInSight.
        /// </summary>
        protected AIAreaGroup.MemberState m_memberState = AIAreaGroup.MemberState.leaveFromGroup;                
        /// <summary>
        /// Pathfinding area of the nearest graph node, refreshed only when ResetAreaID is called.
        /// </summary>
        protected uint m_areID = 0;        
        /// <summary>
        /// Early-exit limit for the selectors and GetNewOtherTarget: once a best candidate exists
        /// and the index passes 10, scanning stops, so scanning goes past index 11 only while
        /// nothing has qualified yet.
        /// </summary>
        protected uint m_maxSearchCount = 10;
        /// <summary>
        /// When true, RefreshPotentialTargets also feeds m_teammates through AddTargetUnit, which
        /// puts friendly ones into m_unitFriends.
        /// </summary>
        protected bool m_searchTeammates;
        
        /*======================skill system============================*/
        protected BaseSkill m_currentSkill = null;       
        /// <summary>
        /// Nearest candidate that is out of range, chosen by GetMoveTargets; reset to null at the
        /// start of every GetTargetsAndAction and always null under a Hold command.
        /// </summary>
        protected BaseUnit m_moveTarget = null;        
        protected AudioSource m_dubAudioSource = null;
        protected int trackCount = 0;
        /// <summary>
        /// Target picked last by GetFinalInRangeTargets; it gets a 1.2 damage bonus in the next
        /// pick so the same target tends to be kept, and it is cleared whenever no candidate is in
        /// range.
        /// </summary>
        protected GameObject m_storeTarget = null;
        protected AIAreaGroup m_group = null;
        /*====================skill lock===============================*/
        /// <summary>
        /// 进入目标技能/普通攻击列表之前进行锁定，锁定期间其他玩家不能对该目标放默认技能/攻击
        /// </summary>
        protected Dictionary<SkillIDEnum, SkillLockData> m_skillLock = new Dictionary<SkillIDEnum, SkillLockData>();
      
        /// <summary>
        /// One entry of the lock table: the unit holding the lock and the time value passed in when
        /// the lock was taken.
        /// </summary>
        public class SkillLockData
        {            
            public BaseUnit skillLocker = null;            
            /// <summary>
            /// CanSkillLock subtracts this from PvpTime.time, so callers are expected to pass a
            /// PvpTime timestamp to LockSkillTargert.
            /// </summary>
            public float LockTime = -1;
        }       
        /// <summary>
        /// Window, in PvpTime units, after LockTime during which a different locker is refused by
        /// CanSkillLock.
        /// </summary>
        protected float skillLockTimeOut = 2f;

        /*=======================================================*/
        public Unit()
        {
        }
                       
        /// <summary>
        /// Runs the base awake, then picks the physics layer and registers the role selectors.
        /// InitRole fills m_selectFunc with Dictionary.Add, which throws on a repeated key, so it
        /// must run only once per instance.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            SetLayer();
            InitRole();
        }
        
        protected override void Initialize()
		{
	       base.Initialize();            
           // Runs after base initialization so the grid trigger is set up on a unit the base has
           // already prepared.
           InitGridTrigger();          
		}
        
        protected override void CleanUp()
        {
            // Attack, movement and morph are stopped and the lock table is emptied before base
            // cleanup runs, so the attack coroutine and the mover's path are released while the
            // components are still in place.
            CleanUpAction();
            ClearSkillLock();
            base.CleanUp();
        }
        protected virtual void  CleanUpAction()
        {
            // StopAttack stops the coroutine and the battle attack; StopMove only acts if the unit
            // can move and is moving.
            StopAttack();
            StopMove();            
            StopMorph();

        }
        /*******************************************************************
        * 绘制调试信息
        * 输入参数：
        * 返回 ：           
        *******************************************************************/
        protected override void DrawDebugInfo()
        {
            // Draws a 60-unit blue line from the unit along front to show its facing in the
            // editor.
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(transform.position, transform.position + front * 60);
            base.DrawDebugInfo();            
        }
        /// <summary>
        /// 当点击到自己时
        /// </summary>
        /// <param name="touchPos"></param>
        /// <param name="p"></param>
        public override void OnTouchMe(Vector2 touchPos, Player p)
        {
            base.OnTouchMe(touchPos, p);
            // After the base touch handling, FocusOnMe receives the same touch position and
            // player.
            FocusOnMe(touchPos, p);        
        }
        protected void SetLayer()
        {
            // Flying units go to the fly unit layer and all others to the ground unit layer;
            // OnAwake is the only place shown that calls this.
            if (isFlyUnit)
            {
                gameObject.layer = LayerMask.NameToLayer(SiegeConfig.layer_Unit_Fly);
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer(SiegeConfig.layer_Unit);
            }
        }
        protected override void InitMask()
        {
            base.InitMask();
            // Adds attack, move, heal, damage-over-time, fight-back and team-joining permissions
            // on top of whatever the base mask set.
            SetMask(UnitMask.CanAttack | UnitMask.CanMove | UnitMask.CanHeal | UnitMask.CanHaveDot | UnitMask.CanFightBack | UnitMask.CanJoinTeam);
        }
        
        /// <summary>
        /// 接受单位事件
        /// </summary>
        /// <param name="uEvent"></param>
        /// <param name="sender"></param>
        /// <param name="eventData"></param>
        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            // The base handles the event first; on UnitDead the player held in
            // battle.preAttackerPlayer gains debrisCost energy at this unit's position, and with
            // no such player nothing is paid.
            base.RaiseUnitEvent(uEvent, sender, eventData);

            if (uEvent == UnitEvent.UnitDead)
            {
                var p = battle.preAttackerPlayer;
                if (p != null)
                {
                    p.AddEnergy(debrisCost, unitTransform.position);
                }
            }
        }  
       
        protected override void InitLevel()
        {
            // Level comes from LevelFromPlayerData; LoadConfigData checks it against MaxLevel
            // later.
            level = LevelFromPlayerData;
        }
        public override bool LoadConfigData()
        {
            // Reads the unit row by unitID and the level row by unitID and level, then copies
            // table values onto this unit, battle, move and the fog revealer.
            var unitData = UnitData.Get(unitID);
            //获取level数据
            var maxLevel = MaxLevel;
            // Levels outside 1..MaxLevel are logged and clamped: 0 or less becomes 1, and a level
            // above the maximum becomes the maximum when that maximum is positive; the method
            // returns true from this branch.
            if (level <= 0 || level > maxLevel)
            {
                UniLog.LogWarningFormat("{0}'s level = {1} is out of range [{2}, {3}]", this, level, 1, maxLevel);
                if (level <= 0)
                {
                    level = 1;
                }
                else
                {
                    if (maxLevel > 0)
                    {
                        level = maxLevel;
                    }
                }
                return true;
            }
            var unitLevelData = UnitLevelData.Get(unitID, level);
            // Without a unit row the method returns false. With one it returns true even if the
            // level row is missing; HP and damage then keep their previous values while range,
            // speed, armor, sight, scale and fog still come from the unit row.
            if (unitData != null)
            {
                race = (Race)unitData.Race;
                // The canFly mask is set or cleared each time, matching whether the Sky column
                // equals SiegeConfig.TRUE.
                SetMask(UnitMask.canFly, unitData.Sky == SiegeConfig.TRUE);
                population = unitData.Population;
                sizeType = unitData.Size;
                if (battle)
                {
                    if (unitLevelData != null)
                    {
                        // fullHp and hp are set together, so a reload restores full health.
                        battle.fullHp = battle.hp = unitLevelData.Hp;
                    }
                    // Two or more equipments switch to per-weapon stats: slot 0 takes Atk, Range
                    // and AtkSpeed, slot 1 takes Atk2, Range2 and AtkSpeed2, and any further slots
                    // are left as they are. With no equipment list or just one entry, the
                    // single-weapon fields on battle are used instead.
                    if (battle.equipments != null && battle.equipments.Count > 1)
                    {
                        //武器0
                        if (unitLevelData != null)
                            battle.equipments[0].damage = unitLevelData.Atk;
                        battle.equipments[0].attackRange = unitData.Range;
                        battle.equipments[0].attackInterval = unitData.AtkSpeed;                        
                        //武器1
                        if (unitLevelData != null)
                            battle.equipments[1].damage = unitLevelData.Atk2;
                        battle.equipments[1].attackRange = unitData.Range2;
                        battle.equipments[1].attackInterval = unitData.AtkSpeed2;                        
                    }
                    else
                    {
                        if (unitLevelData != null)
                            battle.damage = unitLevelData.Atk;
                        battle.attackRange = unitData.Range;
                        battle.attackInterval = unitData.AtkSpeed;
                    }
                    battle.armorType = unitData.DefType;
                    battle.sightRange = unitData.View;
                }               
                debrisCost = unitData.Debris;
                armorType = unitData.DefType;
                // Scale goes on x and y only; z stays 1.
                transform.localScale = new Vector3(unitData.Scale, unitData.Scale, 1);                
                if (move)
                {
                    move.speed = unitData.MoveSpeed;
                }
                //=====fog settings==============
                FOWRevealer fowRevealer = NGUITools.AddMissingComponent<FOWRevealer>(gameObject);
                if (fowRevealer)
                {
                    fowRevealer.range = new Vector2(unitData.FogRangeX, unitData.FogRangeY);
                }
                return true;
            }

            return false;
        }

        #region attack system      
      
        /// <summary>
        /// 判断是否完成攻击
        /// </summary>
        public bool isAttackCompleted
        {
            get
            {
                // False when there is no battle component, so callers waiting on this never finish
                // for a unit without one.
                if (battle)
                {
                    return battle.isAttackCompleted;
                }
                return false;
            }
        }
        /// <summary>
        /// 开始攻击
        /// </summary>
        /// <param name="u"></param>
        public void Attack(BaseUnit u)
        {
            // A destroyed or null unit is ignored; otherwise its GameObject goes through the full
            // attack checks.
            if (u)
            {
                Attack(u.gameObject);
            }
        }
        public virtual void Attack(GameObject go)
        {           
            // Order matters: an attack already running only retargets battle, with no validity or
            // range check. A new attack needs a valid enemy in range, stops movement and starts
            // the coroutine by name, because StopAttack stops it with StopCoroutine(string), which
            // in Unity only reaches coroutines started by string.
            if (!canAttack || battle == null)
            {
                return;
            }            
            if (isAttacking)
            {
                battle.Attack(go);
                return;
            }
            if (!IsValidEnemy(go)|| !IsInAttackRange(go))
            {
                return;
            }
            StopMove();
            StartCoroutine("AttackCoroutine", go);
        }
        public virtual void StopAttack()
        {           
            // Clears isAttacking only when this unit's coroutine was running, but always tells
            // battle to stop, so a battle attack started elsewhere is stopped too.
            if (isAttacking)
            {
                StopCoroutine("AttackCoroutine");
                isAttacking = false;
            }
            if (battle)
            {
                battle.StopAttack();
            }
        }
        protected virtual IEnumerator AttackCoroutine(GameObject go)
        {
            // Each pass turns the unit toward battle.enemyObject, waits until the turn is done,
            // lets battle advance the attack and ends when battle reports completion; the facing
            // step runs again every frame, so a moving target keeps being tracked.
            isAttacking = true;
            //target为空时也应该继续攻击
            battle.Attack(go);
            while (true)
            {
                LookAt(battle.enemyObject);
                while (!isLookAtCompleted)
                {
                    yield return null;
                }
                // 每次循环检查目标是否死亡
                battle.UpdateAttack();
                if (battle.isAttackCompleted)
                {
                    break;
                }
                yield return null;
            }
            isAttacking = false;
        }
        /*******************************************************************
        * 是否是有效敌人
        * 输入参数：go
        * 返回：bool
        *******************************************************************/
        public virtual bool IsValidEnemy(GameObject go)
        {
            // Null object or no battle component counts as not an enemy; otherwise battle decides.
            if (go == null)
            {
                return false;
            }
            if (!battle)
            {
                return false;
            }
            return battle.IsValidEnemy(go);            
        }
        /*******************************************************************
        * 是否在攻击范围
        * 输入参数：go
        * 返回：bool
        *******************************************************************/
        public virtual bool IsInAttackRange(GameObject go)
        {            
            // With no battle component nothing is ever in range, so Attack never starts a new
            // attack.
            if (!battle)
            {
                return false;
            }
            return battle.IsInAttackRange(go);
        }
        public virtual bool IsInAttackRange(BaseUnit u)
        {
            if (!battle)
            {
                return false;
            }
            return battle.IsInAttackRange(u);
        }
        public virtual bool IsInSight(GameObject go)
        {
            if (!battle)
            {
                return false;
            }
            return battle.IsInSight(go);
        }        
        protected bool IsUnit(GameObject go)
        {
            if (go == null)
            {
                return false;
            }            
            // True only when UnitManager maps the object to a Unit; buildings and other BaseUnit
            // kinds give false.
            var _unit = UnitManager.GetUnit(go);
            Unit unit = _unit as Unit;
            return unit != null;
        }        
        public virtual GameObject UpdateAttackTarget(GameObject current)
        {
            // Returns null here; the method is virtual so a derived class can supply a real
            // choice, as can the two target properties and IsReceiveNewCommand below.
            return null;
        }

        public virtual GameObject enemyInAttackRange
        {
            get { return null; }
        }

        public virtual GameObject enemyInSearchRange
        {
            get { return null; }
        }

        public virtual bool IsReceiveNewCommand
        {
            get { return false; }
        }

        /// <summary>
        /// 停留
        /// </summary>
        public override void Stand()
        {
            // Stops an attack in progress and any movement, then starts the sway coroutine unless
            // it is already running.
            base.Stand();
            //设置朝向
            if (battle && battle.isAttacking)
            {                
                battle.StopAttack();
            }
            //清除移动命令
            if (move && move.isMoving)
            {
                move.StopMoving();
            }
            //启动停留协程
            if (!isStandCoroutineRunning)
            {
                StartCoroutine("StandCoroutine");
            }
        }
        public override void Command(UnitCommand c)
        {
            // Current targets are cleared first, even for a null command. A ForceAttack on a unit
            // this one cannot attack becomes a MoveAttack to that unit's current position, and a
            // ForceAttack whose target is not a registered unit passes through unchanged.
            this.ClearTarget();
            if (c == null)
            {
                return;
            }
            if (c.commandType == UnitCommandType.ForceAttack)
            {
                var _c = c as UnitCommand_ForceAttack;
                var u = UnitManager.GetUnit(_c.forceAttackTarget);                
                //如果无法攻击此目标执行ForceAttack->MoveAttack, Cycle 
                if (u != null && !CanAttackTarget(u))
                {
                    base.Command(new UnitCommand_MoveAttack(u.transform.position));
                    return;
                }
            }
            base.Command(c);
        }       
        /// <summary>
        /// 攻击对象是否可以被攻击
        /// </summary>
        /// <param name="u"></param>
        /// <returns></returns>
        protected bool CanAttackTarget(BaseUnit u)
        {
            // False for a null unit or without battle; otherwise battle's enemy check decides,
            // which is what Command uses to turn ForceAttack into MoveAttack.
            if (u == null)
            {
                return false;
            }
            if (battle == null)
            {
                return false;
            }
            return battle.IsValidEnemy(u);
        }
        
        /// <summary>
        /// 停留协程
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator StandCoroutine()
        {
            // With the default 10, each pause ends at a point drawn by PseudoRandom.Range(5, 10)
            // past the current PvpTime. Then front is turned 60 degrees one way or the other about
            // the z axis, and the loop waits for the turn before scheduling again. It never ends
            // by itself; StopStand stops it.
            isStandCoroutineRunning = true;
            while (true)
            {
                //设置随机停留时间
                if (PvpTime.time > nextStandRotateTime || nextStandRotateTime < 0)
                {
                    nextStandRotateTime = PvpTime.time +
                        PseudoRandom.Range(randomStandRotateTime * 0.5f, randomStandRotateTime);
                }
                //等待下个停留时刻
                while (nextStandRotateTime > PvpTime.time)
                {
                    yield return null;
                }
                //随机左右摇摆
                int seed = PseudoRandom.Range(0, 2);
                float degree = seed == 0 ? -60 : 60;
                Vector3 dir = front;
                dir = Quaternion.Euler(0, 0, degree) * dir;
                //朝向摇摆
                LookAt(dir);
                while (!isLookAtCompleted)
                {
                    yield return null;
                }
            }
        }    
        /// <summary>
        /// 停止Stand
        /// </summary>
        public override void StopStand()
        {
            // Stops the coroutine by the same string name used to start it, then lets the base
            // finish the stand state.
            if (isStandCoroutineRunning)
            {
                //停止子协程
                StopCoroutine("StandCoroutine");
                isStandCoroutineRunning = false;
            }
            base.StopStand();
        }
        public override bool BehaviourEnabled
        {
            set
            {
                // Setter only. Enabling turns on the RVOController if there is one and asks
                // DefenseSceneManager for a random building patrol team under the owner's tag
                // string; disabling turns RVO off and clears this unit's team.
                var rvoCtrl = GetComponent<RVOController>();
                if (rvoCtrl)
                {
                    rvoCtrl.enabled = value;
                }
                if (value)
                {
                    LevelSingleton<DefenseSceneManager>.Instance.CreateRandomBuildingPatrolTeam(this, playerOwner.playerTagStr);
                }
                else
                {
                    LevelSingleton<DefenseSceneManager>.Instance.ClearTeam(this);
                }                
            }
        }
        protected override bool LoadConfigDataForTrap()
        {
            // Same copying as LoadConfigData, but HP and damage come from the building trap level
            // table, there is no level range check, and it returns true even when the unit row is
            // missing.
            var unitData = UnitData.Get(unitID);
            var buildLevelData = BuildingTrapLevelData.Get(unitID, level);
            if (unitData != null)
            {
                race = (Race)unitData.Race;
                SetMask(UnitMask.canFly, unitData.Sky == SiegeConfig.TRUE);
                population = unitData.Population;
                sizeType = unitData.Size;                
                if (battle)
                {
                    if (buildLevelData != null)
                    {
                        battle.fullHp = battle.hp = buildLevelData.Hp;
                    }
                    if (battle.equipments != null && battle.equipments.Count > 1)
                    {
                        //武器0
                        if (buildLevelData != null)
                        {
                            battle.equipments[0].damage = buildLevelData.Atk;
                        }
                        battle.equipments[0].attackRange = unitData.Range;
                        battle.equipments[0].attackInterval = unitData.AtkSpeed;
                        //武器1
                        if (buildLevelData != null)
                        {
                            battle.equipments[1].damage = buildLevelData.Atk2;
                        }
                        battle.equipments[1].attackRange = unitData.Range2;
                        battle.equipments[1].attackInterval = unitData.AtkSpeed2;
                    }
                    else
                    {
                        if (buildLevelData != null)
                        {
                            battle.damage = buildLevelData.Atk;
                        }
                        battle.attackRange = unitData.Range;
                        battle.attackInterval = unitData.AtkSpeed;
                    }
                    battle.armorType = unitData.DefType;
                    battle.sightRange = unitData.View;                    
                }                
                debrisCost = unitData.Debris;
                armorType = unitData.DefType;                                
                transform.localScale = new Vector3(unitData.Scale, unitData.Scale, 1);
                if (move)
                {
                    move.speed = unitData.MoveSpeed;
                }
                //=====fog settings==============
                FOWRevealer fowRevealer = NGUITools.AddMissingComponent<FOWRevealer>(gameObject);
                if (fowRevealer)
                {
                    fowRevealer.range = new Vector2(unitData.FogRangeX, unitData.FogRangeY);
                }
            }
            
            return true;
        }
        public override int VictoryPoint
        {
            get
            {
                // Only IDs that UnitStaticData counts as units read VictoryPoints from their
                // current level row; every other ID is worth 0.
                if (UnitStaticData.IsUnit(unitID))
                {
                    var levelData = UnitLevelData.Get(unitID, level);                
                    return levelData.VictoryPoints;
                }
                else
                {
                    return 0;
                }
            }
        }
        public override int MaxLevel
        {
            get
            {
                // Read from the level-1 row; -1 when that row is missing, which LoadConfigData
                // treats as no usable maximum and does not clamp down to.
                var levelData1 = UnitLevelData.Get(unitID, 1);
                if (levelData1 == null)
                {
                    return -1;
                }
                return levelData1.MaxLevel;
            }  
        }
        #endregion
        #region heal system
        /// <summary>
        /// 开始治疗某个单位
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value"></param>
        public virtual void Heal(GameObject target, float value)
        {
            // Every heal call passes straight to healer and does nothing without one; canHeal is
            // not checked here, only in UpdateHealTarget_version2_weight.
            if (healer != null)
            {
                healer.Heal(target, value);
            }            
        }
        /// <summary>
        /// 开始治疗某个单位
        /// </summary>
        /// <param name="target"></param>
        public virtual void Heal(GameObject target)
        {
            if (healer != null)
            {
                healer.Heal(target);
            }            
        }
        /// <summary>
        /// 停止治疗某个单位
        /// </summary>
        public virtual void StopHeal()
        {
            if (healer != null)
            {
                healer.StopHeal();
            }            
        }
        /// <summary>
        /// 选择最有价值的目标来治疗
        /// </summary>
        /// <param name="currentHealTarget"></param>
        /// <returns></returns>
        public GameObject UpdateHealTarget(GameObject currentHealTarget)
        {
             // Current entry point for heal target choice; it forwards to the weight-based
             // version.
             return UpdateHealTarget_version2_weight(currentHealTarget);
        }
        /// <summary>
        /// new version 2:weight system
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public GameObject UpdateHealTarget_version2_weight(GameObject current)
        {
            // Returns null when healing is off or there is no healer or weight helper. Otherwise
            // the best unit in sight replaces the current target only when its weight is strictly
            // higher: with the current at 3.0 and the best at 3.0 the current is kept, and at 3.5
            // the best is returned.
            if (!canHeal)
            {
                return null;
            }
            //治疗者为空直接退出
            if (healer == null || healWeight == null)
            {
                return null;
            }
            BaseUnit currentTarget = UnitManager.GetUnit(current);
            BaseUnit healTarget = null;
            //=======特殊类计算样式=========
            healWeight.agent = this;
            float maxWeight = healWeight.GetHighestWeightUnit(unitsInSight, ref healTarget);
            float currentTargetWeight = healWeight.GetUnitWeight(currentTarget);
            if (healTarget != null && maxWeight > currentTargetWeight)
            {
                return healTarget.gameObject;
            }
            return current;
        }
        public virtual bool IsValidHealTarget(GameObject target)
        {
            if (healer == null)
            {
                return false;
            }
            return healer.IsValidHealTarget(target);
        }
        public virtual bool IsInHealRange(GameObject target)
        {
            if (healer == null)
            {
                return false;
            }
            return healer.IsInHealRange(target);
        }
        public virtual bool isHealCD
        {
            get
            {
                // No healer means no cooldown, so this reads false rather than blocking.
                if (healer == null)
                {
                    return false;
                }
                return healer.isHealCD;
            }
        }
        public virtual bool isHealing
        {
            get
            {
                if (healer == null)
                {
                    return false;
                }
                return healer.isHealing;
            }
        }
        /// <summary>
        /// 让healer进入CD阶段，不再治疗，进行技能冷却
        /// </summary>
        public virtual void MakeHealCD()
        {
            // Forwards to healer, which ends healing and starts the cooldown; without a healer
            // nothing happens.
            if (healer != null)
            {
                healer.MakeHealCD();
            }
        }
        /// <summary>
        /// 绘制治疗目标权重
        /// </summary>
        protected void DrawGizmosTargetWeight_Heal()
        {
            // Editor aid: draws the heal weight of every unit in sight from this unit's point of
            // view, setting the shared agent first.
            if (healWeight == null)
            {
                return;
            }
            healWeight.agent = this;
            healWeight.DrawUnitWeightGizmos(unitsInSight);
        }
        #endregion
        #region move system
        /// <summary>
        /// 移动是否完成
        /// </summary>
        public virtual bool isMoveCompleted
        {
            get
            {
                // False without a move component, so a loop waiting on it would never finish for a
                // unit that cannot move.
                if (move)
                {
                    return move.isCompletedPath();
                }
                return false;
            }
        }
        /// <summary>
        /// 目标是否发生移动
        /// </summary>
        public virtual bool needReplanMove
        {
            get
            {
                // Asks the mover whether the target's position changed, so the caller can plan a
                // new path; false without a mover.
                if (move)
                {
                    return move.checkTargetPosChange();
                }
                return false;
            }
        }
        /// <summary>
        /// 移动offset
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="speed"></param>
        public virtual void MoveBy(Vector3 offset, float speed)
        {           
            // The offset is added to transform.position at call time and that absolute point goes
            // to the mover, after any attack is stopped.
            if (!canMove)
            {
                return;
            }
            StopAttack();
            if (move)
            {
                move.MoveTo(transform.position + offset);
            }
        }   
       
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="target"></param>
        public void Move(ObjectOrPosition target)
        {
            // Objects take priority over positions; a target that is neither is ignored.
            if (target == null)
            {
                return;
            }
            if (target.isObject)
            {
                Move(target.gameObject);
            }
            else if (target.isPosition)
            {
                Move(target.position);
            }          
        }
        public virtual void Move(GameObject go)
        {           
            // Following an object and moving to a point both stop any attack first, so a move
            // command always interrupts fighting.
            if (!canMove)
            {
                return;
            }
            StopAttack();
            if (move)
            {
                move.MoveTo(go);
            }
        }
        public virtual void Move(Vector3 pos)
        {            
            if (!canMove)
            {
                return;
            }
            StopAttack();
            if (move)
            {
                move.MoveTo(pos);
            }

        }
        public virtual void StopMove()
        {
            if (move)
            {
                // Leaves the path alone when the unit cannot move or is not moving.
                if (!canMove || !move.isMoving)
                {
                    return;
                }
                move.StopMoving();
            }
        }
        public virtual void Teleport(Vector3 pos)
        {
            // Setting movePathPosition together with the transform keeps the mover's path position
            // in step with the jump.
            transform.position = pos;
            if (move)
            {
                move.movePathPosition = pos;
            }
            
        }       
        #endregion
       
        #region advanced attack system
        protected bool canAttackAirTarget
        {
            get
            {
                // Both air and ground checks read false without battle, so such a unit can hit
                // neither.
                if (battle != null)
                {
                    return battle.canAttackAirTarget;
                }
                return false;
            }
        }

        protected bool canAttackGroundTarget
        {
            get
            {
                if (battle != null)
                {
                    return battle.canAttackGroundTarget;
                }
                return false;
            }
        }
        /// <summary>
        /// 获取当前目标
        /// </summary>
        public BaseUnit CurTarget
        {
            get
            {
                // First entry of m_curTargets, or null when the list is empty.
                BaseUnit target = null;              
                if (m_curTargets.Count > 0)
                {
                    target = m_curTargets[0];
                }
                return target;
            }
        }
        public AIAreaGroup.MemberState MemberState
        {
            get { return m_memberState; }
        }

        public TeamRole DefaultRole
        {
             get
             {
                 // Looks up this object's own registration in UnitManager and maps its unitID to a
                 // role; falls back to Attacker when the object is not registered.
                 var role = TeamRole.Attacker;
                 BaseUnit u = UnitManager.GetUnit(this.gameObject);
                 if (u != null)
                 {
                     var fullData = u.unitID;
                     role = UnitRoleMap.GetDefaultRole(fullData);
                 }
                 return role;
             }              
        }
        public uint AreaID
        {
            get { return m_areID; }
        }
        public void ResetAreaID()
        {
            // Stores the area of the node nearest the current position; call it again after
            // moving, since nothing else shown updates it.
            m_areID = GetAreaID(gameObject.transform.position);
        }
        /// <summary>
        /// 获取所在区域ID
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        protected uint GetAreaID(Vector3 position)
        {
            // Area index of the nearest graph node under the default constraint; 0 when no
            // AstarPath is active or no node is found.
            uint areaID = 0;
            if (AstarPath.active != null)
            {
                var nnInfo = AstarPath.active.GetNearest(position, NNConstraint.Default);
                if (nnInfo.node != null)
                {
                    areaID = nnInfo.node.Area;
                }
            }
            return areaID;
        }
        /// <summary>
        /// 初始化读取role和相对误差
        /// </summary>
        protected void InitRole()
        {
            // Maps each team role to its selector: Attacker favours low HP, Defender high damage
            // and Supporter enemies that are attacking. The role then comes from DefaultRole, and
            // the speed target starts at move.buffSpeed when a mover exists.
            m_selectFunc.Add(TeamRole.Attacker, NormalAttackChooseMinHP);
            m_selectFunc.Add(TeamRole.Defender, NormalAttackChooseMaxDamage);
            m_selectFunc.Add(TeamRole.Supporter, NormalAttackChooseAttacking);
            m_teamRole = DefaultRole;
            if (move != null)
            {
                m_targetVelocity = move.buffSpeed;
            }
        }
        public void SetMemberRole(TeamRole role)
        {
            // Any role given here must be one of the three keys added in InitRole, or the selector
            // lookup in GetNewSkillTarget and GetNewAttackTarget throws KeyNotFoundException.
            m_teamRole = role;
        }

        public void SetMemberState(AIAreaGroup.MemberState memberState)
        {
            m_memberState = memberState;
        }

        public void SmoothSetSpeed(float targetSpeed)
        {
            // Only stores the goal; OnUpdate moves toward it a bit each frame.
            m_targetVelocity = targetSpeed;
        }

        protected override void OnUpdate()
        {
            // Each frame the speed moves from move.finalSpeed toward m_targetVelocity by at most
            // 200 per PvpTime second, and its share of buffSpeed becomes teamSpeedFactor. Example:
            // finalSpeed 300, target 100, deltaTime 0.02 give dv 4 and speed 296; with buffSpeed
            // 300 the factor is about 0.987.
            base.OnUpdate();
            if (move != null)
            {
                float maxVelocity = move.finalSpeed;
                float dv = 200 * PvpTime.deltaTime;
                float targetSpeed = m_targetVelocity;
                if (targetSpeed < maxVelocity)
                {
                    targetSpeed = maxVelocity - Mathf.Min(maxVelocity - targetSpeed, dv);
                }
                else
                {
                    targetSpeed = maxVelocity + Mathf.Min(targetSpeed - maxVelocity, dv);
                }

                if (move.buffSpeed > 0)
                {
                    // Clamp01 keeps the factor between 0 and 1, so the team speed can slow the
                    // unit but never push it above buffSpeed; a buffSpeed of 0 or less gives
                    // factor 1.
                    move.teamSpeedFactor = Mathf.Clamp01(targetSpeed / move.buffSpeed);
                }
                else
                {
                    move.teamSpeedFactor = 1;
                }
            }
        }

        public void SetTeammembers(List<Unit> teammembers)
        {
            // Copies the members minus this unit; the caller's list is not kept, so later changes
            // to it are not seen.
            m_teammates.Clear();

            for (int i = 0; i < teammembers.Count; ++i)
            {
                Unit unit = teammembers[i];
                if (unit != this)
                {
                    m_teammates.Add(unit);
                }
            }
        }
        public void SetDefendAreaEnemis(List<BaseUnit> units)
        {
            // Keeps the caller's list by reference, so later changes by the caller show up in
            // GetNearEnemies and RefreshEnemySkillTargets; null is allowed and checked there.
            m_defendAreaEnemis = units;
        }

        /// <summary>
        /// 当team中队长时 is leader ,系统设置语音开关
        /// </summary>
        /// <param name="enable"></param>
        public void EnableUnitSpeak(bool enable)
        {
            // Speech is turned on only for units of the local player, even when enable is true.
            if (audioComponent != null)
            {
                audioComponent.enableUnitSpeak = enable && this.isLocalPlayerUnit;
            }
        }
        /// <summary>
        /// 初始化单位时，进行相关的初始化
        /// </summary>
        /// <param name="unit"></param>
        protected void AddTargetUnit(BaseUnit unit)
        {
            // Sorts one candidate into a bucket: valid enemy Units and Type 1 buildings go to
            // m_unitEnemis, other enemies to m_otherEnemies, and targetable friendly Units to
            // m_unitFriends. Null, self and untargetable units are skipped, and duplicates are
            // ignored by the ContainsKey checks.
            if (unit != null && unit.gameObject != null && unit != this && unit.canBeTargeted)
            {
                if (IsValidEnemy(unit.gameObject))
                {
                    if (unit is Unit)
                    {
                        if (!m_unitEnemis.ContainsKey(unit))
                        {
                            m_unitEnemis.Add(unit, 0);
                        }
                    }
                    else if (unit is Building)
                    {
                        Building building = (Building)unit;
                        var buildingStaticData = BuildingData.Get(building.unitID);
                        if (buildingStaticData != null)
                        {
                            // Type 1 buildings are sorted with enemy units so the role selectors
                            // can pick them; buildings with another Type or with no table row go
                            // to the other bucket.
                            if (buildingStaticData.Type == 1)
                            {
                                if (!m_unitEnemis.ContainsKey(unit))
                                {
                                    m_unitEnemis.Add(unit, 0);
                                }
                            }
                            else
                            {
                                if (!m_otherEnemies.ContainsKey(unit))
                                {
                                    m_otherEnemies.Add(unit, 0);
                                }
                            }
                        }
                        else
                        {
                            if (!m_otherEnemies.ContainsKey(unit))
                            {
                                m_otherEnemies.Add(unit, 0);
                            }
                        }
                    }
                    else
                    {
                        if (!m_otherEnemies.ContainsKey(unit))
                        {
                            m_otherEnemies.Add(unit, 0);
                        }
                    }
                }
                else if (IsFriend(unit) && unit.CheckMask(UnitMask.canBeTargeted))
                {
                    // Only friendly Units are kept; friendly buildings and other kinds are
                    // dropped.
                    if (unit is Unit)
                    {
                        if (!m_unitFriends.ContainsKey((Unit)unit))
                        {
                            m_unitFriends.Add((Unit)unit, 0);
                        }
                    }
                }
            }
        }

        public void SetTeamTargets(List<BaseUnit> teamTargets)
        {
            // Kept by reference, like SetDefendAreaEnemis, so the caller's later edits are seen.
            m_teamTargets = teamTargets;
        }        
        protected virtual bool NeedBreak()
        {
            // Scans are cut only for big teams of more than 30 teammates; then they stop once one
            // bucket passes 7 while the other two are non-empty, or unit or other enemies pass 10.
            // Example: 31 teammates, 8 unit enemies, 1 friend and 1 other give true.
            bool needBreak = false;
            if (m_teammates.Count > 30)
            {
                if (m_unitEnemis.Count > 7 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 0)
                {
                    needBreak = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 7 && m_otherEnemies.Count > 0)
                {
                    needBreak = true;
                }
                else if (m_unitEnemis.Count > 0 && m_unitFriends.Count > 0 && m_otherEnemies.Count > 7)
                {
                    needBreak = true;
                }
                else if (m_unitEnemis.Count > 10)
                {
                    needBreak = true;
                }
                else if (m_otherEnemies.Count > 10)
                {
                    needBreak = true;
                }
            }
            return needBreak;
        }
        public virtual void RefreshPotentialTargets()
        {
            // Rebuilds the buckets from scratch in a fixed order: units in sight, then the enemy
            // that last hit this unit if it is alive, then teammates when m_searchTeammates is
            // set, then team targets. The teammate and team-target loops also stop after index 11,
            // so at most twelve of each are added.
            m_unitEnemis.Clear();
            m_unitFriends.Clear();
            m_otherEnemies.Clear();            
            for (int i = 0; i < unitsInSight.Count; i++)
            {
                var iter = unitsInSight[i];
                AddTargetUnit(iter);
                if (NeedBreak())
                {
                    break;
                }                
            }
            if (battle != null)
            {
                if (battle.enemyHitMe != null)
                {
                    if (!battle.enemyHitMe.isDead && battle.gameObject.activeInHierarchy)
                    {
                        AddTargetUnit(battle.enemyHitMe);
                    }                    
                }
            }
            if (m_searchTeammates)
            {
                for (int i = 0; i < m_teammates.Count; i++)
                {
                    var iter = m_teammates[i];
                    AddTargetUnit(iter);
                    if (i > 10)
                        break;
                    if (NeedBreak())
                    {
                        break;
                    }
                }
            }
            for (int i = 0; i < m_teamTargets.Count; i++)
            {
                var iter = m_teamTargets[i];
                AddTargetUnit(iter);
                if (i > 10)
                {
                    break;
                }
                if (NeedBreak())
                {
                    break;
                }
            }
        }
        public void ClearTarget()
        {
            m_curTargets.Clear();
        }
        /// <summary>
        /// 判断是否攻击优先级是最高
        /// </summary>
        /// <returns></returns>
        public virtual bool IsAttackValid()
        {
            // Selection runs only when the unit can attack; the result replaces m_curTargets, so a
            // false return means attack is off or no target was found.
            if (canAttack)
            {
                m_curTargets = GetNewAttackTarget();
            }
            return canAttack && m_curTargets.Count > 0;
        }
        /// <summary>
        /// 判断技能优先级是否最高
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSkillValid()
        {
            //如果正在使用技能，一定为最优
            if (isUsingSkill)
            {
                return true;
            }
            //如果是沉默状态，不能释放技能
            if (isSilent)
            {
                return false;
            }
            // While a skill is running the method returns true above without touching the targets;
            // otherwise they are refreshed only when the default skill is ready, and a silenced
            // unit never refreshes them here.
            bool canUse = IsDefaultSkillUsable();
            if (canUse)
            {
                m_curTargets = GetNewSkillTarget();
            }
            return canUse && m_curTargets.Count > 0;
        }
        /// <summary>
        /// 获取当前目标GameObject
        /// </summary>
        /// <returns></returns>
        public GameObject GetCurTargetGO()
        {
            GameObject result = null;
            // Null when the list is empty or its first unit or that unit's object is gone.
            if (m_curTargets != null && m_curTargets.Count > 0)
            {
                if (m_curTargets[0] != null && m_curTargets[0].gameObject != null)
                {
                    result = m_curTargets[0].gameObject;
                }
            }
            return result;
        }
        /// <summary>
        /// 除了技能或者攻击初筛的目标
        /// </summary>
        /// <returns></returns>
        public bool IsOtherTargetValid()
        {
            // Replaces m_curTargets with the nearest other enemy, or with an empty list when there
            // is none.
            m_curTargets = GetNewOtherTarget();
            return m_curTargets.Count > 0;
        }
        /// <summary>
        /// 技能目标是否在范围内
        /// </summary>
        /// <returns></returns>
        public virtual bool IsSkillTargetInRange()
        {
            // Checks only the first target, through battle's skill range.
            bool inRange = m_curTargets.Count > 0 && battle.IsInSkillRange(m_curTargets[0]);
            return inRange;
        }
        public virtual bool IsAttackTargetInRange()
        {
            bool inRange = m_curTargets.Count > 0 && IsInAttackRange(m_curTargets[0].gameObject);
            return inRange;

        }
        /// <summary>
        /// 执行技能
        /// </summary>
        public virtual void SkillBehaviour()
        {
            // Does nothing while a skill is running; otherwise turns m_curTargets into GameObjects
            // in the reused targetList and casts the default skill on all of them.
            if (!isUsingSkill)
            {
                //将List<Unit>转为List<GameObject>
                targetList.Clear();
                for (int i = 0; i < m_curTargets.Count; i++)
                {
                    var u = m_curTargets[i];
                    targetList.Add(u.gameObject);
                }             
                UseDefaultSkill(targetList);
            }
        }
        /// <summary>
        /// 执行攻击
        /// </summary>
        public virtual void AttackBehaviour()
        {
            // Attacks only the first target, and only if it is still a valid enemy; Attack then
            // applies its own range check.
            if (m_curTargets.Count > 0 && m_curTargets[0] != null && IsValidEnemy(m_curTargets[0].gameObject))
            {
                Attack(m_curTargets[0].gameObject);
            }
        }
        /// <summary>
        /// Reused buffer for SkillBehaviour, emptied before each use so no list is allocated per
        /// cast.
        /// </summary>
        private List<GameObject> targetList = new List<GameObject>();
        /// <summary>
        /// 取得新的技能目标
        /// </summary>
        /// <returns></returns>
        protected virtual List<BaseUnit> GetNewSkillTarget()
        {
            // Refreshes the near lists, then the current role's selector picks from
            // m_nearSkillTargets with SkillRange as the range. The selector must run before the
            // cache is cleared, because m_curTargets may be this same cached list and the
            // selectors read it for the 1.2 stickiness bonus.
            BaseUnit result = null;
            GetNearEnemies();
            result = m_selectFunc[m_teamRole](m_nearSkillTargets, battle.SkillRange);
            retGetNewSkillTarget.Clear();
            if (result != null)
            {
                retGetNewSkillTarget.Add(result);
            }
            return retGetNewSkillTarget;
        }

        /// <summary>
        /// Reused result list so no list is allocated per call; every call hands back the same
        /// instance, and its content changes on the next call.
        /// </summary>
        private List<BaseUnit> retGetNewSkillTarget = new List<BaseUnit>(); //注意为什么这里用成员变量解决缓存问题

        private List<BaseUnit> retGetNewAttackTarget = new List<BaseUnit>();
        /// <summary>
        /// 攻击目标无需锁定权，因为有AI_Melee_Follow和AI_Range_Follow,先考虑Range
        /// </summary>
        /// <returns></returns>
        protected virtual List<BaseUnit> GetNewAttackTarget()
        {            
            // Same flow as GetNewSkillTarget but chooses from all near enemies with the attack
            // range, and again selects before clearing the shared result list.
            BaseUnit result = null;
            GetNearEnemies();
            result = m_selectFunc[m_teamRole](m_nearEnemies, battle.attackRange);
            retGetNewAttackTarget.Clear();
            if (result != null)
            {
                retGetNewAttackTarget.Add(result);
            }
            return retGetNewAttackTarget;
        }
        private List<BaseUnit> retGetNewOtherTarget = new List<BaseUnit>();
        protected virtual List<BaseUnit> GetNewOtherTarget()
        {
            // Picks the nearest entry of the other-enemy list, with the current target's distance
            // cut by 10% to keep it: a current target at 500 counts as 450 and beats a newcomer at
            // 460. Uses the same early exit as the selectors.
            BaseUnit result = null;
            if (gameObject != null)
            {
                GetNearEnemies();
                float minDis = float.MaxValue;
                for (int i = 0; i < m_nearOtherEnemies.Count; i++)
                {
                    BaseUnit other = m_nearOtherEnemies[i];
                    float dist = Util2D.Distance2DLogic(other.transform.position, this.transform.position, false);
                    if (m_curTargets.Contains(other))
                    {
                        dist *= 0.9f;
                    }
                    if (dist < minDis)
                    {
                        minDis = dist;
                        result = other;
                    }
                    //如果计算次数大于m_maxSearchCount且已经有值了直接退出                
                    if (result != null && i > m_maxSearchCount)
                    {
                        break;
                    }

                }
            }
            retGetNewOtherTarget.Clear();
            if (result != null)
            {
                retGetNewOtherTarget.Add(result);
            }
            return retGetNewOtherTarget;
        }
        /// <summary>
        /// Rebuilds the near lists from the buckets in one of three ways chosen by the current
        /// command, then derives the skill candidates. The distance cut-off, 1500 by default,
        /// applies only to the distance-based branches.
        /// </summary>
        protected void GetNearEnemies(float distance = 1500f)
        {
            if (gameObject != null)
            {
                m_nearEnemies.Clear();
                m_nearOtherEnemies.Clear();
                m_nearUnitEnemies.Clear();
                if (m_currentCommand != null)
                {
                    // Defend and follow-protect take enemies from the defended-area list, Units to
                    // m_nearEnemies and the rest to m_nearOtherEnemies, without a distance test;
                    // m_nearUnitEnemies stays empty in this mode.
                    if (m_currentCommand.commandType == UnitCommandType.AreaDefend ||
                       m_currentCommand.commandType == UnitCommandType.FollowProtect)
                    {
                        if (m_defendAreaEnemis != null)
                        {
                            for (int i = 0; i < m_defendAreaEnemis.Count; i++)
                            {
                                var enemy = m_defendAreaEnemis[i];
                                if (enemy != null)
                                {
                                    if (enemy is Unit)
                                    {
                                        m_nearEnemies.Add(enemy);                                        
                                    }
                                    else
                                    {
                                        m_nearOtherEnemies.Add(enemy);
                                    }
                                }                               
                            }
                        }                        
                        // Inside the current area, valid enemies in sight are added too, so a unit
                        // may appear twice if it is also in the defended-area list.
                        if (m_memberState == AIAreaGroup.MemberState.insideCurArea)
                        {
                            for (int i = 0; i < unitsInSight.Count; i++)
                            {
                                var enemy = unitsInSight[i];
                                if (enemy != null && enemy.gameObject!= null && enemy != this)
                                {
                                    if (enemy is Unit)
                                    {
                                        if (IsValidEnemy(enemy.gameObject))
                                        {
                                            m_nearEnemies.Add(enemy);
                                        }                                        
                                    }
                                    else
                                    {
                                        if (IsValidEnemy(enemy.gameObject))
                                        {
                                            m_nearOtherEnemies.Add(enemy);
                                        }
                                    }                                    
                                }
                            }
                        }                        
                    }
                    else if (m_currentCommand.commandType == UnitCommandType.Hold)
                    {
                        // Hold keeps only candidates already within attack range; this matches
                        // GetMoveTargets, which gives no move target under Hold.
                        foreach (BaseUnit key in m_unitEnemis.Keys)
                        {
                            if (key != null)
                            {
                                if (IsInAttackRange(key))
                                {
                                    this.m_nearEnemies.Add(key);
                                    if (key is Unit)
                                    {
                                        this.m_nearUnitEnemies.Add(key);
                                    }
                                }                                
                            }
                        }
                        foreach (BaseUnit key in this.m_otherEnemies.Keys)
                        {
                            if (key != null)
                            {
                                if (IsInAttackRange(key))
                                {
                                    m_nearOtherEnemies.Add(key);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other command, and no command at all below, keeps bucket entries
                        // closer than the distance; Type 1 buildings from m_unitEnemis land in
                        // m_nearEnemies but not in m_nearUnitEnemies.
                        foreach (BaseUnit key in this.m_unitEnemis.Keys)
                        {
                            if (key != null)
                            {
                                float dist = Util2D.Distance2DLogic(key.transform.position, this.transform.position, false);
                                if (dist < distance)
                                {
                                    this.m_nearEnemies.Add(key);
                                    if (key is Unit)
                                    {
                                        this.m_nearUnitEnemies.Add(key);
                                    }
                                }
                            }
                        }
                        foreach (BaseUnit key in this.m_otherEnemies.Keys)
                        {
                            if (key != null)
                            {
                                float dist = Util2D.Distance2DLogic(key.transform.position, this.transform.position, false);
                                if (dist < distance)
                                {
                                    this.m_nearOtherEnemies.Add(key);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (BaseUnit key in this.m_unitEnemis.Keys)
                    {
                        if (key != null)
                        {
                            float dist = Util2D.Distance2DLogic(key.transform.position, this.transform.position, false);
                            if (dist < distance)
                            {
                                this.m_nearEnemies.Add(key);
                                if (key is Unit)
                                {
                                    this.m_nearUnitEnemies.Add(key);
                                }
                            }
                        }
                    }
                    foreach (BaseUnit key in this.m_otherEnemies.Keys)
                    {
                        if (key != null)
                        {
                            float dist = Util2D.Distance2DLogic(key.transform.position, this.transform.position, false);
                            if (dist < distance)
                            {
                                this.m_nearOtherEnemies.Add(key);
                            }
                        }
                    }
                }
                //get near skill targets
                m_nearSkillTargets.Clear();
                // The skill table's TargetType picks the source: 0 uses every near enemy and other
                // values only Unit enemies; with no skill row only Unit enemies are used. Because
                // m_nearUnitEnemies stays empty under defend and follow-protect, the latter cases
                // give no skill targets there.
                List<BaseUnit> di_target = null;
                //std unit use di
                if (UnitSkillData.Get((UnitIDEnum)this.unitID) != null)
                {
                    di_target = (UnitSkillData.Get((UnitIDEnum)this.unitID).TargetType == 0 ? m_nearEnemies : m_nearUnitEnemies);
                }
                else
                {
                    di_target = m_nearUnitEnemies;
                }

                // When UnitRoleMap.ControlImmnue is true for this unit's ID, candidates whose
                // isControlImmnue is set are left out.
                var controlImmnue = UnitRoleMap.ControlImmnue(unitID);
                if (controlImmnue)
                {
                    for (int i = 0; i < di_target.Count; ++i)
                    {
                        if (!di_target[i].isControlImmnue)
                        {
                            m_nearSkillTargets.Add(di_target[i]);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < di_target.Count; ++i)
                    {
                        m_nearSkillTargets.Add(di_target[i]);
                    }
                }
            }
        }
        protected void GetNearFriends(float distance = 1500f)
        {
            if (gameObject != null)
            {
                // Under Hold only friends within skill range count, and only when battle exists;
                // otherwise friends closer than the distance count.
                m_nearFriends.Clear();                
                if (m_currentCommand != null && m_currentCommand.commandType == UnitCommandType.Hold)
                {
                    if (battle != null)
                    {
                        foreach (BaseUnit other in m_unitFriends.Keys)
                        {
                            if (other != null)
                            {
                                if (other is Unit && battle.IsInSkillRange(other))
                                {
                                    this.m_nearFriends.Add((Unit)other);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (BaseUnit other in m_unitFriends.Keys)
                    {
                        if (other != null)
                        {
                            if (other is Unit && Util2D.Distance2DLogic(other.transform.position, this.transform.position, false) < distance)
                            {
                                this.m_nearFriends.Add((Unit)other);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Scores each enemy as distance weight times 4000 / HP and returns the highest. Example
        /// with range 300: an enemy at 200 with 400 HP scores (1 + 1/200) × 10 = 10.05, while one
        /// at 600 with 100 HP scores 300/360000 × 40, about 0.033.
        /// </summary>
        protected BaseUnit NormalAttackChooseMinHP(List<BaseUnit> nearEnemies, float range)
        {
            float bestPotential = float.MinValue;
            BaseUnit bestEnemy = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit enemy = nearEnemies[i];
                    if (enemy != null && enemy.battle != null)
                    {
                        //distance << 1500 Range
                        float distance = Util2D.Distance2DLogic(enemy.transform.position, transform.position, false);
                        // Clamping to 0.01 keeps overlapping units from dividing by zero.
                        distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
                        float weapDistWeight = range / distance;
                        // Within range the weight is 1 plus 1 / distance, so nearer in-range
                        // enemies edge ahead; outside it is range / distance², which for distances
                        // above 1 stays below 1, so any in-range enemy outweighs any out-of-range
                        // one at equal HP weight.
                        if (weapDistWeight > 1)
                        {
                            weapDistWeight = 1 + 1 / distance;
                        }
                        else
                        {
                            weapDistWeight = weapDistWeight / distance;
                        }
                        //2000 << enemy's hp << 0
                        float hpWeight = 4000 / Mathf.Clamp(enemy.battle.hp, 0.01f, float.MaxValue);
                        float potential = weapDistWeight * hpWeight;

                        // The current target gets a 20% bonus, so a rival must beat its score by
                        // more than that to take over.
                        if (m_curTargets.Contains(enemy))
                        {
                            potential *= 1.2f;
                        }
                        if (potential > bestPotential)
                        {
                            bestPotential = potential;
                            bestEnemy = enemy;
                        }
                    }
                    //如果计算次数大于m_maxSearchCount且已经有值了直接退出
                    if (bestEnemy != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }
            return bestEnemy;
        }

        /// <summary>
        /// Same distance weight as the low-HP selector, times damage plus a tenth of attack range.
        /// Example: damage 50 and range 300 give 80, so at equal distance it beats damage 70 with
        /// range 50, which gives 75.
        /// </summary>
        protected BaseUnit NormalAttackChooseMaxDamage(List<BaseUnit> nearEnemies, float range)
        {
            float bestPotential = float.MinValue;
            BaseUnit bestEnemy = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit enemy = nearEnemies[i];
                    if (enemy != null && enemy.battle != null)
                    {
                        //distance << 1500 Range
                        float distance = Util2D.Distance2DLogic(enemy.transform.position, transform.position, false);
                        distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
                        float weapDistWeight = range / distance;
                        if (weapDistWeight > 1)
                        {
                            weapDistWeight = 1 + 1 / distance;
                        }
                        else
                        {
                            weapDistWeight = weapDistWeight / distance;
                        }
                        //2000 <> damage
                        float hpWeight = enemy.battle.damage + enemy.battle.attackRange / 10;
                        float potential = weapDistWeight * hpWeight;
                       
                        if (m_curTargets.Contains(enemy))
                        {
                            potential *= 1.2f;
                        }
                        if (potential > bestPotential)
                        {
                            bestPotential = potential;
                            bestEnemy = enemy;
                        }
                    }
                    //如果计算次数大于m_maxSearchCount且已经有值了直接退出
                    if (bestEnemy != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }
            return bestEnemy;
        }
        /// <summary>
        /// Same distance weight, times 1.25 for enemies that are attacking; enemies without a
        /// battle component are still scored here.
        /// </summary>
        protected BaseUnit NormalAttackChooseAttacking(List<BaseUnit> nearEnemies, float range)
        {
            float bestPotential = float.MinValue;
            BaseUnit bestEnemy = null;
            if (gameObject != null)
            {
                for (int i = 0; i < nearEnemies.Count; i++)
                {
                    BaseUnit enemy = nearEnemies[i];
                    if (enemy != null)
                    {
                        //distance << 1500 Range
                        float distance = Util2D.Distance2DLogic(enemy.transform.position, transform.position, false);
                        distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
                        float weapDistWeight = range / distance;
                        if (weapDistWeight > 1)
                        {
                            weapDistWeight = 1 + 1 / distance;
                        }
                        else
                        {
                            weapDistWeight = weapDistWeight / distance;
                        }
                        //attacking times
                        float attackWeight = enemy.isAttacking ? 1.25f : 1;
                        float potential = weapDistWeight * attackWeight;
                       
                        if (m_curTargets.Contains(enemy))
                        {
                            potential *= 1.2f;
                        }
                        if (potential > bestPotential)
                        {
                            bestPotential = potential;
                            bestEnemy = enemy;
                        }
                    }
                    //如果计算次数大于m_maxSearchCount且已经有值了直接退出
                    if (bestEnemy != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }
            return bestEnemy;
        }
        /// <summary>
        /// Friend version: distance weight times fullHp / hp, times 1.25 for units whose
        /// DefaultRole is Defender and 1.25 for units under attack. Example: fullHp 1000 and hp 250
        /// give 4, and a defender under attack gets 4 × 1.5625 = 6.25 before the distance weight.
        /// </summary>
        protected Unit NormalHealChoose(List<Unit> friendEnemies, float range)
        {
            float bestPotential = float.MinValue;
            Unit bestEnemy = null;
            if (gameObject != null)
            {
                for (int i = 0; i < friendEnemies.Count; i++)
                {
                    Unit enemy = friendEnemies[i];
                    if (enemy != null)
                    {
                        //distance << 1500 Range
                        float distance = Util2D.Distance2DLogic(enemy.transform.position, transform.position, false);
                        distance = Mathf.Clamp(distance, 0.01f, float.MaxValue);
                        float weapDistWeight = range / distance;
                        if (weapDistWeight > 1)
                        {
                            weapDistWeight = 1 + 1 / distance;
                        }
                        else
                        {
                            weapDistWeight = weapDistWeight / distance;
                        }

                        float hpWeight = enemy.battle.fullHp / Mathf.Clamp(enemy.battle.hp, 0.01f, float.MaxValue);
                        float defenderWeight = (enemy.DefaultRole != TeamRole.Defender) ? 1 : 1.25f;
                        //attacking times
                        float attackWeight = enemy.battle.isUnderAttack ? 1.25f : 1;
                        float potential = weapDistWeight * hpWeight * defenderWeight * attackWeight;
                       
                        if (m_curTargets.Contains(enemy))
                        {
                            potential *= 1.2f;
                        }
                        if (potential > bestPotential)
                        {
                            bestPotential = potential;
                            bestEnemy = enemy;
                        }
                    }
                    //如果计算次数大于m_maxSearchCount且已经有值了直接退出
                    if (bestEnemy != null && i > m_maxSearchCount)
                    {
                        break;
                    }
                }
            }
            return bestEnemy;
        }        
        #endregion

        #region skill system
        /// <summary>
        /// 计算当前技能伤害等级
        /// </summary>
        public int skillLevel
        {
            get 
            {
                // Skill level comes from the current level row's UnitSkillLevel; 1 when there is
                // no row.
                int lvl = 1;
                var levelData = UnitLevelData.Get((UnitIDEnum)this.unitID, m_level);
                if (levelData != null)
                {
                    lvl = levelData.UnitSkillLevel;
                }
                return lvl;
            }
        }
        public void UseSkill(int index)
        {
            // OnSkillFinish is subscribed before the skill starts so finishing clears
            // m_currentSkill; a missing or unusable skill is ignored and leaves m_currentSkill as
            // it was.
            if (skillAgent == null)
            {
                return;
            }
            BaseSkill skill = skillAgent.GetSkill(index);
            if (skill != null && skill.isUsable)
            {
                m_currentSkill = skill;               
                skill.SkillCompleteCallback += OnSkillFinish;
                skill.UseSkill(this);
            }
        }
        public BaseSkill currentSkill
        {
            get { return m_currentSkill; }
        }
        public bool IsDefaultSkillUsable()
        {
            // Ready only when there is a skill agent with a default active skill that reports
            // itself usable.
            if (skillAgent == null || skillAgent.defaultActiveSkill == null || !skillAgent.defaultActiveSkill.isUsable)
            {
                return false;
            }
            return true;
        }
        public override bool isUsingSkill
        {
            get
            {
                // A unit counts as using a skill only while the last started skill reports
                // isUsing; once OnSkillFinish clears it, this is false.
                if (null != m_currentSkill)
                {
                    return m_currentSkill.isUsing;
                }
                return false;
            }
        }       
        public void UseDefaultSkill(List<GameObject> targetList)
        {
            // Same bookkeeping as UseSkill, for the agent's default skill with an explicit target
            // list.
            if (skillAgent == null || skillAgent.defaultActiveSkill == null)
            {
                return;
            }
            BaseSkill skill = skillAgent.defaultActiveSkill;
            if (skill.isUsable)
            {
                m_currentSkill = skill;
                skill.SkillCompleteCallback += OnSkillFinish;
                skill.UseSkill(this, targetList);
            }
        }
        protected BaseSkill defaultActiveSkill
        {
            get
            {
                if (skillAgent == null || skillAgent.defaultActiveSkill == null)
                {
                    return null;
                }
                return skillAgent.defaultActiveSkill;
            }
        }
        public float defaultSkillDamage
        {
            get
            {
                // Looks up damage by the default skill's id and this unit's skillLevel; 0 when
                // there is no default skill or no row.
                if (defaultActiveSkill == null)
                {
                    return 0;
                }
                var _u_skillLvlData_ = UnitSkillLevelData.Get((UnitIDEnum)defaultActiveSkill.id, skillLevel);
                if (_u_skillLvlData_ != null)
                {
                    return _u_skillLvlData_.Damage;
                }
                return 0;
            }
        }
        public void StopSkill()
        {
            // Acts only while a skill is running: it unsubscribes, stops the skill and forgets it;
            // a skill that already finished was cleared by OnSkillFinish.
            if (isUsingSkill)
            {                
                m_currentSkill.SkillCompleteCallback -= OnSkillFinish;
                m_currentSkill.StopSkill();
                m_currentSkill = null;
            }
        }
        protected void OnSkillFinish()
        {
            // Unsubscribing here pairs with the += in UseSkill and UseDefaultSkill, so each
            // started skill calls back at most once per subscription.
            if (m_currentSkill)
            {
                m_currentSkill.SkillCompleteCallback -= OnSkillFinish;
                m_currentSkill = null;
            }
        } 
        public virtual void OnBuffAddToSender(Buff b)
        {

        }
        #endregion

        #region skill lock
        /// <summary>
        /// 锁定目标充当skill技能的默认目标
        /// </summary>
        /// <param name="id"></param>
        /// <param name="locker"></param>
        /// <param name="time"></param>
        public void LockSkillTargert(SkillIDEnum id, BaseUnit locker, float time)
        {
            // Ignores a null locker or negative time; otherwise the entry for this skill is
            // replaced outright, so the newest locker wins even over an unexpired lock.
            if (locker == null || time < 0)
            {
                return;
            }
            SkillLockData data = new SkillLockData();
            data.skillLocker = locker;
            data.LockTime = time;
            if (m_skillLock.ContainsKey(id))
            {
                m_skillLock[id] = data;
            }
            else
            {
                m_skillLock.Add(id, data);
            }
        }
        /// <summary>
        /// 是否可以技能锁定 当其他人第一次锁定时可以，当以前有人加锁且Nss后时可以
        /// </summary>
        /// <param name="id"></param>
        /// <param name="locker"></param>
        /// <returns></returns>
        public bool CanSkillLock(SkillIDEnum id, BaseUnit locker)
        {
           // Lockable when no entry exists, when more than skillLockTimeOut has passed since
           // LockTime, or when the asker already holds it. Example: A locks at 10; B asking at
           // 11.5 is refused (1.5 is not over 2), while B asking at 12.1 is allowed.
           return !m_skillLock.ContainsKey(id) || (PvpTime.time - m_skillLock[id].LockTime > skillLockTimeOut) ||
                   m_skillLock[id].skillLocker == locker;
        }
        /// <summary>
        /// 清空unit的技能对目标锁定信息
        /// </summary>
        protected void ClearSkillLock()
        {
            // Drops every lock this unit holds as a target; CleanUp calls it.
            m_skillLock.Clear();
        }
        #endregion

        #region ai action
        protected float m_freshTime = -1f;
        /// <summary>
        /// Teammates other than this unit, copied in by SetMyTeammates; RefreshFriendSkillTargets
        /// reads them after units in sight.
        /// </summary>
        protected List<BaseUnit> m_allTeammates = new List<BaseUnit>();
        /// <summary>
        /// Held by reference from SetTeamEnemies and read last by the Refresh*Targets methods.
        /// </summary>
        protected List<BaseUnit> m_teamEnemies = new List<BaseUnit>();
        protected List<BaseUnit> m_validSkillTargets = new List<BaseUnit>();
        protected List<BaseUnit> m_validWeapon0Targets = new List<BaseUnit>();
        protected List<BaseUnit> m_validWeapon1Targets = new List<BaseUnit>();
        protected List<BaseUnit> m_inRangeTargets = new List<BaseUnit>();
        /// <summary>
        /// Result of GetFinalInRangeTargets or of the force-attack skill path; SkillAction and
        /// AttackAction act on its first entry.
        /// </summary>
        protected List<GameObject> m_finalTargets = new List<GameObject>();

        public AIAreaGroup currentAIGroup
        {
            get { return m_group; }
        }
        public GameObject FinalTarget
        {
            get
            {
                // First final target, or null when the last pass found nothing in range.
                GameObject finalTarget = null;
                if (m_finalTargets.Count > 0)
                {
                    finalTarget = m_finalTargets[0];
                }
                return finalTarget;
            }
        }
        public GameObject MoveTarget
        {
            get
            {
                GameObject moveTarget = null;
                // Null when no move target was chosen, including every case under a Hold command.
                if (m_moveTarget != null)
                {
                    moveTarget = m_moveTarget.gameObject;
                }
                return moveTarget;
            }
        }

        /// <summary>
        /// Copies the members minus this unit into m_allTeammates; the caller's list is not kept.
        /// </summary>
        public void SetMyTeammates(List<Unit> teammembers)
        {
            m_allTeammates.Clear();

            for (int i = 0; i < teammembers.Count; ++i)
            {
                Unit unit = teammembers[i];
                if (unit != this)
                {
                    m_allTeammates.Add(unit);
                }
            }
        }

        public void SetTeamEnemies(List<BaseUnit> teamTargets)
        {
            m_teamEnemies = teamTargets;
        } 
          
        protected bool CheckRefreshTarget()
        {
            // Not while a skill is running; while attacking, only when the unit is not silenced
            // and the default skill is ready, so a running attack is re-planned only to make room
            // for a skill.
            bool canRefresh = true;
            bool usingSkill = isUsingSkill;
            if (usingSkill)
            {
                canRefresh = false;
            }
            else if (isAttacking)
            {
                if (isSilent || !IsDefaultSkillUsable())
                {
                    canRefresh = false;
                }
            }
            return canRefresh;
        }
        public virtual void ActionToTargets()
        {
            //重新设置目标
            if (!CheckRefreshTarget())
            {
                return;
            }
            // Always runs with one weapon, skills on and skills aimed at enemies, so weapon 1 is
            // never tried from here.
            GetTargetsAndAction(1, true, true);
        }
        // 判断是否真的释放了技能，如果没有释放返回false
        public virtual bool SkillActionToForceAttackTarget()
        {
            // Returns true when a skill is already running or when a target was found and
            // SkillAction was reached. Under a ForceAttack command the candidate list holds only
            // the forced target; range is not checked here.
            bool real = false;
            m_validSkillTargets.Clear();
            m_finalTargets.Clear();
            if (isUsingSkill)
            {
                real = true;
            }
            else if (!isSilent && IsDefaultSkillUsable())
            {
                RefreshEnemySkillTargets();
                if (m_validSkillTargets.Count > 0 && m_validSkillTargets[0]!=null)
                {
                    real = true;
                    m_finalTargets.Add(m_validSkillTargets[0].gameObject);
                    SkillAction();
                }
            }
            return real;
        }
        public virtual void SkillAction()
        {
            // Goes through unitAI when there is one, otherwise casts the default skill directly on
            // m_finalTargets.
            if (m_finalTargets.Count > 0 && m_finalTargets[0] != null)
            {
                if (unitAI != null)
                {
                    unitAI.UseSkill(m_finalTargets);
                }
                else
                {
                    UseDefaultSkill(m_finalTargets);
                }
            }           
        }

        public void SetAreaGroup(AIAreaGroup group)
        {
            m_group = group;
        }

        public void AttackAction(int weaponIdx = 0)
        {
            if (battle != null)
            {
                // battle.weaponIdx is set before the attack starts so the chosen weapon is used;
                // the target must still be a valid enemy.
                if (m_finalTargets.Count > 0 && m_finalTargets[0] != null && IsValidEnemy(m_finalTargets[0]))
                {
                    battle.weaponIdx = weaponIdx;
                    if (unitAI != null)
                    {
                        unitAI.Attack(m_finalTargets[0]);
                    }
                    else
                    {
                        Attack(m_finalTargets[0]);
                    }
                }
            }
        }

        private List<GameObject> targets = new List<GameObject>();
        /// <summary>
        /// Scores each in-range target by base damage times the damage factor for this weapon and
        /// target, keeps all that tie for the top score and picks one of them at random.
        /// </summary>
        protected virtual void GetFinalInRangeTargets(DamageFactorWeapon weapon)
        {
            m_finalTargets.Clear();
            float maxWeapon = float.MinValue;
            targets.Clear();
            for (int i = 0; i < m_inRangeTargets.Count; i++)
            {                
                //计算伤害因子
                DamageFactorValue factor = DamageFactor.GetFactor(unitID, m_inRangeTargets[i].unitID, weapon);
                //计算单位初始伤害
                float baseDamage = 100;
                // Weapon1 uses battle.damage0 and Weapon2 uses battle.damage1; the Skill pick
                // keeps 100, so only the factor ranks skill targets.
                if (weapon == DamageFactorWeapon.Weapon1)
                {
                    baseDamage = battle.damage0;
                }
                else if (weapon == DamageFactorWeapon.Weapon2)
                {
                    baseDamage = battle.damage1;
                }
               
                float weapDamage = baseDamage * factor;
                // Last pick's target is boosted by 20%: factors 1.0 and 1.1 against 100 base
                // damage give 120 for the old target and 110 for the new one.
                if (m_storeTarget == m_inRangeTargets[i].gameObject)
                {
                    weapDamage *= 1.2f;
                }
               
                // Ties are found by exact float equality, so only targets with the very same score
                // share the random draw.
                if (weapDamage > maxWeapon)
                {
                    maxWeapon = weapDamage;
                    targets.Clear();
                    targets.Add(m_inRangeTargets[i].gameObject);
                }
                else if (weapDamage == maxWeapon)
                {
                    targets.Add(m_inRangeTargets[i].gameObject);
                }
            }            
            // m_storeTarget is reset before the draw, so it ends up null when nothing was in
            // range.
            m_storeTarget = null;
            if (targets.Count > 0)
            {
                //随机取一个
                m_storeTarget = targets[PseudoRandom.Range(0, targets.Count)];
                m_finalTargets.Add(m_storeTarget);
            }
        }

        protected void GetMoveTargets(List<BaseUnit> outRangeTargets)
        {
            // Picks the nearest candidate as the move target; under Hold the choice is thrown
            // away, so the unit does not chase.
            float minDis = float.MaxValue;
            for (int i = 0; i < outRangeTargets.Count; i++)
            {
                var target = outRangeTargets[i];
                float dis = Util2D.Distance2DLogic(target.transform.position, this.transform.position, false);
                if (dis < minDis)
                {
                    minDis = dis;
                    m_moveTarget = target;
                }                
            }
            //hold Commond 无需移动
            if (m_currentCommand != null && m_currentCommand.commandType == UnitCommandType.Hold)
            {
                m_moveTarget = null;
            }
        }
        protected void GetTargetsAndAction(int weaponCount, bool skillEnable, bool skillToEnemy)
        {
            // All working lists and the move target are reset first, so each call starts from
            // nothing and never mixes in the previous pass.
            m_validSkillTargets.Clear();
            m_validWeapon0Targets.Clear();
            m_validWeapon1Targets.Clear();
            m_inRangeTargets.Clear();
            m_finalTargets.Clear();
            m_moveTarget = null;
            // Skill first: silenced units and units without a ready default skill skip it.
            // Candidates come from enemies or friends as asked, are cut to those within
            // SkillRange, and a found target triggers the cast.
            if (skillEnable && !isSilent && IsDefaultSkillUsable())
            {
                if (skillToEnemy)
                {
                    RefreshEnemySkillTargets();
                }
                else
                {
                    RefreshFriendSkillTargets();
                }
                if (m_validSkillTargets.Count > 0)
                {
                    GetInRangeTargets(m_validSkillTargets, battle.SkillRange);
                    if (m_inRangeTargets.Count > 0)
                    {
                        GetFinalInRangeTargets(DamageFactorWeapon.Skill);
                        SkillAction();
                    }
                    else
                    {
                        m_storeTarget = null;
                    }
                }
            }

            if (canAttack)
            {
                // Weapon 0 is tried only when the skill step left nothing in range, so a cast
                // skill takes the place of an attack this pass.
                if (m_inRangeTargets.Count == 0 && weaponCount > 0)
                {
                    RefreshWeapon0Targets();
                    if (m_validWeapon0Targets.Count > 0)
                    {
                        GetInRangeTargets(m_validWeapon0Targets, battle.attackRange0);
                        if (m_inRangeTargets.Count > 0)
                        {
                            GetFinalInRangeTargets(DamageFactorWeapon.Weapon1);
                            AttackAction(0);
                        }
                        else
                        {
                            m_storeTarget = null;
                        }
                    }
                }

                // Weapon 1 is tried only when two weapons are asked for and neither the skill nor
                // weapon 0 had a target in range.
                if (m_inRangeTargets.Count == 0 && weaponCount == 2)
                {
                    RefreshWeapon1Targets();
                    if (m_validWeapon1Targets.Count > 0)
                    {
                        GetInRangeTargets(m_validWeapon1Targets, battle.attackRange1);
                        if (m_inRangeTargets.Count > 0)
                        {
                            GetFinalInRangeTargets(DamageFactorWeapon.Weapon2);
                            AttackAction(1);
                        }
                        else
                        {
                            m_storeTarget = null;
                        }
                    }
                }
            }

            //获取最近的目标,定义最近为单体以下同理
            if (m_inRangeTargets.Count == 0)
            {
                // With nothing in range, the move target is the nearest candidate from the first
                // non-empty list in the order skill, weapon 0, weapon 1, so skill candidates steer
                // movement even when weapons also had candidates.
                if (m_validSkillTargets.Count > 0)
                {
                    GetMoveTargets(m_validSkillTargets);
                }
                else if (m_validWeapon0Targets.Count > 0)
                {
                    GetMoveTargets(m_validWeapon0Targets);
                }
                else if (weaponCount == 2 && m_validWeapon1Targets.Count > 0)
                {
                    GetMoveTargets(m_validWeapon1Targets);
                }
            }
        }
        protected virtual void AddFriendSkillTarget(BaseUnit unit)
        {
            // Friendly targetable Units within TARGET_MAX_DISTANCE are added once each; buildings
            // are never skill targets here.
            if (unit != null && unit.gameObject != null && unit != this)
            {
                if (IsFriend(unit))
                {
                    if (unit.canBeTargeted)
                    {
                        if (unit is Unit)
                        {
                            if (!m_validSkillTargets.Contains(unit))
                            {
                                float dist = Util2D.Distance2DLogic(unit.transform.position, this.transform.position, false);
                                if (dist < TARGET_MAX_DISTANCE)
                                {
                                    m_validSkillTargets.Add(unit);
                                }
                            }
                        }
                    }
                }                
            }
        }
        protected virtual void AddEnemySkillTarget(BaseUnit unit)
        {
            // Same filters as the weapon lists, plus battle.expectedHp must be above 0, so enemies
            // already expected to die are not given another skill.
            if (unit != null && unit.gameObject != null && unit != this)
            {
                if (unit.canBeTargeted)
                {
                    if (IsValidEnemy(unit.gameObject))
                    {
                        if (!m_validSkillTargets.Contains(unit))
                        {
                            float dist = Util2D.Distance2DLogic(unit.transform.position, this.transform.position, false);
                            bool inMaxDistance = dist < TARGET_MAX_DISTANCE;
                            bool isValid = unit.battle != null && unit.battle.expectedHp > 0;
                            if (inMaxDistance)
                            {                                
                                if (isValid)
                                {
                                    m_validSkillTargets.Add(unit);
                                }                               
                            }
                        }
                    }
                }                
            }
        }
        protected virtual void AddEnemyWeapon0Target(BaseUnit unit)
        {
            // Targetable valid enemies within TARGET_MAX_DISTANCE are added once each; the
            // Contains check keeps duplicates out when a unit comes from several sources.
            if (unit != null && unit.gameObject != null && unit != this)
            {
                if (unit.canBeTargeted)
                {
                    if (IsValidEnemy(unit.gameObject))
                    {
                        if (!m_validWeapon0Targets.Contains(unit))
                        {
                            float dist = Util2D.Distance2DLogic(unit.transform.position, this.transform.position, false);
                            if (dist < TARGET_MAX_DISTANCE)
                            {
                                m_validWeapon0Targets.Add(unit);
                            }
                        }
                    }
                }                
            }
        }
        protected virtual void AddEnemyWeapon1Target(BaseUnit unit)
        {
            if (unit != null && unit.gameObject != null && unit != this)
            {
                if (unit.canBeTargeted)
                {
                    if (IsValidEnemy(unit.gameObject))
                    {
                        if (!m_validWeapon1Targets.Contains(unit))
                        {
                            float dist = Util2D.Distance2DLogic(unit.transform.position, this.transform.position, false);
                            if (dist < TARGET_MAX_DISTANCE)
                            {
                                m_validWeapon1Targets.Add(unit);
                            }
                        }
                    }
                }                
            }
        }
        protected void RefreshEnemySkillTargets()
        {
            // Defend and follow-protect draw from the defended-area list and, inside the current
            // area, from units in sight, each loop stopping at MAX_VALID_TARGETS.
            if (m_currentCommand != null &&
                (m_currentCommand.commandType == UnitCommandType.AreaDefend ||
                 m_currentCommand.commandType == UnitCommandType.FollowProtect))
            {
                if (m_defendAreaEnemis != null)
                {
                    for (int i = 0; i < m_defendAreaEnemis.Count; i++)
                    {
                        BaseUnit unit = m_defendAreaEnemis[i];
                        AddEnemySkillTarget(unit);
                        if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                        {
                            break;
                        }
                    }
                }                    
                if (m_memberState == AIAreaGroup.MemberState.insideCurArea)
                {
                    for (int i = 0; i < unitsInSight.Count; i++)
                    {
                        BaseUnit unit = unitsInSight[i];
                        AddEnemySkillTarget(unit);
                        if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                        {
                            break;
                        }
                    }
                }                   
            }
            else if (m_currentCommand != null && m_currentCommand.commandType == UnitCommandType.ForceAttack)
            {
                // A ForceAttack command limits skill candidates to the forced target alone.
                var _c = currentCommand as UnitCommand_ForceAttack;
                var u = UnitManager.GetUnit(_c.forceAttackTarget);                  
                if (u != null)
                {                        
                    AddEnemySkillTarget(u);
                }                    
            }
            else
            {
                // Otherwise the order is units in sight, then the living enemy that last hit this
                // unit, then team enemies, with the cap checked along the way.
                for (int i = 0; i < unitsInSight.Count; i++)
                {
                    BaseUnit unit = unitsInSight[i];
                    AddEnemySkillTarget(unit);
                    if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                    {
                        break;
                    }
                }
                if (battle != null)
                {
                    if (battle.enemyHitMe != null)
                    {
                        if (!battle.enemyHitMe.isDead && battle.enemyHitMe.gameObject.activeInHierarchy)
                        {
                            if (m_validSkillTargets.Count < MAX_VALID_TARGETS)
                            {
                                AddEnemySkillTarget(battle.enemyHitMe);
                            }
                        }
                    }
                }
                for (int i = 0; i < m_teamEnemies.Count; i++)
                {
                    if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                    {
                        break;
                    }
                    BaseUnit unit = m_teamEnemies[i];
                    AddEnemySkillTarget(unit);
                }
            }
        }
        protected virtual void RefreshFriendSkillTargets()
        {
            // Friends in sight come first and then teammates, capped at MAX_VALID_TARGETS in
            // total.
            for (int i = 0; i < unitsInSight.Count; i++)
            {
                BaseUnit unit = unitsInSight[i];
                AddFriendSkillTarget(unit);
                if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
            }
            for (int i = 0; i < m_allTeammates.Count; i++)
            {
                if (m_validSkillTargets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
                BaseUnit unit = m_allTeammates[i];
                AddFriendSkillTarget(unit);
            }
        }

        protected virtual void RefreshWeapon0Targets()
        {
            for (int i = 0; i < unitsInSight.Count; i++)
            {
                BaseUnit unit = unitsInSight[i];
                AddEnemyWeapon0Target(unit);
                if (m_validWeapon0Targets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
            }
            // The enemy that last hit this unit is added only if it is in sight and the cap
            // allows.
            if (battle != null)
            {
                if (battle.enemyHitMe != null)
                {
                    if (IsInSight(battle.enemyHitMe.gameObject))
                    {
                        if (m_validWeapon0Targets.Count < MAX_VALID_TARGETS)
                        {
                            AddEnemyWeapon0Target(battle.enemyHitMe);
                        }
                    }
                }
            }
            for (int i = 0; i < m_teamEnemies.Count; i++)
            {
                if (m_validWeapon0Targets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
                BaseUnit unit = m_teamEnemies[i];
                AddEnemyWeapon0Target(unit);
            }
        }
        protected virtual void RefreshWeapon1Targets()
        {
            for (int i = 0; i < unitsInSight.Count; i++)
            {
                BaseUnit unit = unitsInSight[i];
                AddEnemyWeapon1Target(unit);
                if (m_validWeapon1Targets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
            }
            // Here the enemy that last hit this unit needs no sight test, only room under the cap.
            if (battle != null)
            {
                if (battle.enemyHitMe != null)
                {
                    if (m_validWeapon1Targets.Count < MAX_VALID_TARGETS)
                    {
                        AddEnemyWeapon1Target(battle.enemyHitMe);
                    }
                }
            }
            for (int i = 0; i < m_teamEnemies.Count; i++)
            {
                if (m_validWeapon1Targets.Count >= MAX_VALID_TARGETS)
                {
                    break;
                }
                BaseUnit unit = m_teamEnemies[i];
                AddEnemyWeapon1Target(unit);
            }
        }
        protected void GetInRangeTargets(List<BaseUnit> validTargets, float range)
        {
            // Appends to m_inRangeTargets without clearing it; GetTargetsAndAction clears it once
            // and only calls this again while it is empty. The test is edge to edge: with range
            // 300 and body radii 20 and 30, a target counts when its distance is under 350.
            for (int i = 0; i < validTargets.Count; i++)
            {
                BaseUnit target = validTargets[i];
                float dist = Util2D.Distance2DLogic(target.transform.position, this.transform.position, false);
                if (dist < range + target.bodyRadius + bodyRadius)
                {
                    m_inRangeTargets.Add(target);
                    if (m_inRangeTargets.Count > MAX_IN_RANGE_TARGETS)
                    {
                        break;
                    }
                }
            }
        }
        #endregion

        #region team
        
    
        /// <summary>
        /// Team this unit belongs to; kept as plain state with no checks on assignment.
        /// </summary>
        public Team Team { get; set; }

        public void SetJoinTeamMask(bool bCan)
        {
            // Sets or clears the join-team flag, runs CheckTeamCircle when joining is allowed, and
            // then passes !ShouldJoinTeam to ClearTeamCircle.
            SetMask(UnitMask.CanJoinTeam, bCan);
            if (bCan)
            {
                CheckTeamCircle();
            }
            ClearTeamCircle(!ShouldJoinTeam);
        }
        #endregion

        public override Buff AddBuff(Buff buffPrefab, GameObject sender = null)
        {
            // Passes straight through to the base and returns its buff unchanged.
            Buff b = base.AddBuff(buffPrefab, sender);
            return b;
        }

        public override bool ShowSelectOnTouch
        {
            get
            {
                // Local player units show no selection on touch outside team-leader mode;
                // otherwise selection shows only when the unit is visible.
                if (UI_Mode.TeamLeaderMode == false && this.isLocalPlayerUnit)
                {
                    return false;
                }
                return this.IsVisible;
            }
        }
    }
}
