/*
 * Drives a computer opponent from the per-tick UpdateAI through three parts that share units. An
 * attack state machine walks attackTargets, gathers a team whose power beats the enemy power near
 * the chosen building, and sends it there. Buildings reported under attack get defense teams,
 * which are topped up every few seconds. Queued stock commands are folded into unit and building
 * stock lists. Units are shared through myUnallocUnits and the teams list: AllocTeamUnits draws
 * from that pool and may disband idle teams back into it, while TeamCreate and TeamAddUnits take
 * units out of it, and all sizing uses the static GetPower formula.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using NodeCanvas.BehaviourTrees;

namespace valriren
{
    [RequireComponent(typeof(BehaviourTreeOwner))]
    public class AICommander : BaseCommander
    {
        /// <summary>
        /// First player in PlayerManager.players that the own player counts as an enemy; set by
        /// InitPlayer and null when there is none.
        /// </summary>
        protected Player m_enemyPlayer = null;

        /// <summary>
        /// Current step of the attack cycle, which runs Idle, SelectTarget, AllocUnits,
        /// AttackTarget, AttackComplete, WaitTickTime and back to Idle, moving at most one step per
        /// UpdateAttacker call.
        /// </summary>
        public AIAttackerState attackerState = AIAttackerState.Idle;
        [Header("-------------------Attacker -------------------")]
        public List<Building> attackTargets = new List<Building>();
        /// <summary>
        /// Multiplier on enemy power near the target; the attack team must reach the larger of
        /// minAttackPower and enemyPower times this factor.
        /// </summary>
        public float attackPowerFactor = 1.2f;
        /// <summary>
        /// Floor on the required attack power, so a target with few or no defenders still gets a
        /// team of at least this power.
        /// </summary>
        public float minAttackPower = 150f;
        /// <summary>
        /// Seconds of PvpTime to wait after an attack completes before the cycle returns to Idle.
        /// </summary>
        public float attackTickTimer = 50f;
        /// <summary>
        /// PvpTime stamp of the last completed attack; a negative value lets WaitTickTime pass at
        /// once.
        /// </summary>
        protected float attackCompleteTime = -1f;
        /// <summary>
        /// Single allocation reused for every attack; it is created lazily in SelectTarget and
        /// keeps its team between attacks.
        /// </summary>
        protected TeamAllocate attackAlloc = null;

        /// <summary>
        /// Set when a WaitStock is reached or an existing stock entry is replaced; while it is set
        /// HandleStockCommand leaves the queue untouched, and ClearStock resets it.
        /// </summary>
        public bool isWaitingStockCompleted = false;
        [Header("-------------------Stocks-------------------")]
        public Queue<StockCommand> stockCommands = new Queue<StockCommand>();
        /// <summary>
        /// Stock targets keyed by unit id, with the most recently set entry placed at index 0.
        /// </summary>
        public List<UnitStock> unitStock = new List<UnitStock>();
        public List<BuildingStock> buildingStock = new List<BuildingStock>();

        [Header("-------------------Defender -------------------")]
        public List<TeamAllocate> defenseTeamAllocateList = new List<TeamAllocate>();
        /// <summary>
        /// Grid radius used by GetEnemysPowerNearTarget for both attack and defense sizing.
        /// </summary>
        public int powerCalculateRange = 12;
        /// <summary>
        /// Defense teams are first sized to enemy power times this factor, e.g. 200 enemy power
        /// asks for 240.
        /// </summary>
        public float defensePowerFactor = 1.2f;

        /// <summary>
        /// One team per AITeamEnum value, filled by InitTeams; these are not added to teams, so
        /// idle checks and disbanding never touch them.
        /// </summary>
        protected Dictionary<AITeamEnum, Team> predefineTeams = new Dictionary<AITeamEnum, Team>();
        /// <summary>
        /// Teams made by TeamCreate; GetIdleTeams and GetIdleTeamPower scan this list and
        /// TeamDisband removes from it.
        /// </summary>
        protected List<Team> teams = new List<Team>();

        protected override void UpdateAI()
        {
            // Order per tick: base work, one attack step, defense top-ups, then stock command
            // handling.
            base.UpdateAI();

            UpdateAttacker();

            UpdateDefenseTeams();

            HandleStockCommand();
            HandleStockBuild();
        }

        public override void Initialize()
        {
            base.Initialize();
            // Creates the predefined teams after base setup; if player or its teamManager is
            // missing it prints a failure and leaves predefineTeams empty.
            InitTeams();
        }

        public override void CleanUp()
        {
            base.CleanUp();
        }

        protected override void InitPlayer()
        {
            base.InitPlayer();
            m_enemyPlayer = null;
            // Takes the first enemy in list order and stops; with no enemy the field stays null.
            foreach (Player p in PlayerManager.players)
            {
                if (player.IsEnemy(p))
                {
                    m_enemyPlayer = p;
                    break;
                }
            }
        }

        public BaseUnit GetTarget(UnitIDEnum unitID, PlayerTag playerNumber)
        {
            // Fetches the units registered under the tag text of playerNumber and returns the
            // first non-null one whose unitID matches, or null.
            List<BaseUnit> bseUnit = new List<BaseUnit>();

            UnitManager.GetUnitsByTag<BaseUnit>(playerNumber.ToString(), ref bseUnit);

            foreach (BaseUnit bu in bseUnit)
            {
                if (bu != null && bu.unitID == unitID)
                    return bu;
            }

            return null;
        }

        // Attacker-----------------------------------------------------------
        public void SetAttackTarget(Building target)
        {
            // Duplicates are ignored, so each building appears once.
            if (!attackTargets.Contains(target))
            {
                attackTargets.Add(target);
            }
        }

        public void RemoveAttackTarget(Building target)
        {
            if (attackTargets.Contains(target))
            {
                attackTargets.Remove(target);
            }
        }

        public void ClearAttackTargets()
        {
            attackTargets.Clear();
        }

        protected void UpdateAttacker()
        {
            switch (attackerState)
            {
                case AIAttackerState.Idle:
                    // A cycle starts only when at least one target is queued.
                    if (attackTargets.Count > 0)
                    {
                        attackerState = AIAttackerState.SelectTarget;
                    }
                    break;
                case AIAttackerState.SelectTarget:
                    {
                        Building target = SelectAttackTarget();
                        // If every target is null or already ours, the state stays SelectTarget
                        // and retries on the next tick.
                        if (target != null)
                        {
                            if (attackAlloc == null)
                            {
                                attackAlloc = new TeamAllocate();
                            }
                            attackAlloc.target = target;
                            // The constructor stamps preAllocTime with the current time; resetting
                            // it to -1 makes canAlloc true so the first allocation can happen now
                            // instead of after the 5 second interval.
                            attackAlloc.preAllocTime = -1f;
                            attackerState = AIAttackerState.AllocUnits;
                        }
                    }
                    break;
                case AIAttackerState.AllocUnits:
                    // Returns to Idle if the target vanished or has become ours; otherwise it
                    // stays here until AllocAttackTeam reports that the team is strong enough and
                    // has been sent.
                    if (attackAlloc == null || attackAlloc.target == null || isMyUnit(attackAlloc.target))
                    {
                        attackerState = AIAttackerState.Idle;
                    }
                    else if (AllocAttackTeam(attackAlloc))
                    {
                        attackerState = AIAttackerState.AttackTarget;
                    }
                    break;
                case AIAttackerState.AttackTarget:
                    // AllocAttackTeam keeps being called during the attack; canAlloc limits this
                    // to one reinforcement attempt every 5 seconds, and each success re-issues the
                    // move-attack order.
                    AllocAttackTeam(attackAlloc);
                    // Completes when the allocation or its target is gone, or when the target is
                    // ours and the team has stopped moving.
                    if (CheckCurrentAttackTarget())
                    {
                        attackerState = AIAttackerState.AttackComplete;
                    }
                    break;
                case AIAttackerState.AttackComplete:
                    // Stamps the end time once; the following ticks are spent in WaitTickTime.
                    attackCompleteTime = PvpTime.time;
                    attackerState = AIAttackerState.WaitTickTime;
                    break;
                case AIAttackerState.WaitTickTime:
                    // Example: with attackTickTimer 50 and completion at 120 s, Idle is reached on
                    // the first tick after 170 s.
                    if (attackCompleteTime < 0 || PvpTime.time - attackCompleteTime > attackTickTimer)
                    {
                        attackerState = AIAttackerState.Idle;
                    }
                    break;
            }
        }

        protected Building SelectAttackTarget()
        {
            // Returns the first entry in list order that is non-null and not ours; captured
            // targets stay in the list and are skipped here.
            foreach (Building target in attackTargets)
            {
                if (target == null || isMyUnit(target))
                {
                    continue;
                }
                return target;
            }
            return null;
        }

        // 检查当前攻击的目标实效了
        protected bool CheckCurrentAttackTarget()
        {
            if (attackAlloc == null || attackAlloc.target == null)
            {
                return true;
            }
            // Owning the target is not enough; the team must also be idle, meaning every unit is
            // standing, so the fight ends before the cycle moves on.
            if (isMyUnit(attackAlloc.target) && IsTeamIdle(attackAlloc.team))
            {
                return true;
            }
            return false;
        }

        protected bool AllocAttackTeam(TeamAllocate ta)
        {
            // Does nothing and returns false within 5 seconds of the last attempt, see canAlloc.
            if (ta == null || ta.target == null || isMyUnit(ta.target) || !ta.canAlloc)
            {
                return false;
            }
            // Stamped before the power check, so a refused attempt also starts the 5 second wait.
            ta.preAllocTime = PvpTime.time;
            float enemyPowerNearTarget = GetEnemysPowerNearTarget(ta.target);
            // Example: enemy power 100 near the target gives 100 * 1.2 = 120, raised to the 150
            // floor; 400 would give 480.
            enemyPowerNearTarget = Mathf.Max(minAttackPower, enemyPowerNearTarget * attackPowerFactor);


            // 目标周围敌方兵力太强，不攻击
            if (enemyPowerNearTarget > GetCurrentUsablePower())
            {
                print(string.Format("Too Many Enemy Near [{0}]", ta.target.name));
                return false;
            }

            // An empty team is made on first use and then kept, so reinforcements gather in one
            // team.
            if (ta.team == null)
            {
                ta.team = TeamCreate(null);
            }

            // Passing ta.team lets AllocTeamUnits count its current power and keeps it from
            // disbanding that team.
            List<Unit> units = AllocTeamUnits(enemyPowerNearTarget, ta.team);
            if (units != null && units.Count > 0)
            {
                TeamAddUnits(ta.team, units);
            }

            // allocTime 是请求兵力的时间戳，没有用兵力是否已增加的作为分配兵力的依据，
            // 因为 AddUnits 的时候，兵力不会马上就增加， 这样会出死循环

            if (GetPower(ta.team) >= enemyPowerNearTarget)
            {
                // The team is sent only once its power reaches the requirement; until then the
                // gathered units wait in the team and later calls add more.
                TeamMoveAttack(ta.team, ta.target.transform.position);
                print("AllocAttackTeam , Target = " + ta.target.name);
                return true;
            }
            return false;
        }

        // 小组建造队列-----------------------------------------------------------
        public void SetStock(StockCommand sc)
        {
            // Queued as is; it takes effect when HandleStockCommand reaches it.
            stockCommands.Enqueue(sc);
        }

        public void SetStock(StockInfo si)
        {
            if (si == null)
            {
                return;
            }
            // Ids strictly between 100 and 400 become UnitStock and ids strictly between 1100 and
            // 1500 become BuildingStock; any other id, e.g. 1050, is dropped.
            if (IsUnitID(si.id))
            {
                UnitStock us = new UnitStock();
                us.unitID = si.id;
                us.number = si.number;
                stockCommands.Enqueue(us);
            }
            else if (IsBuildingID(si.id))
            {
                BuildingStock bs = new BuildingStock();
                bs.buildingID = si.id;
                bs.number = si.number;
                stockCommands.Enqueue(bs);
            }
        }

        /// <summary>
        /// Both flags default to true; the command queue is emptied and the wait flag cleared
        /// whatever the flags are.
        /// </summary>
        public void ClearStock(bool clearUnitStock = true, bool clearBuildingStock = true)
        {
            if (clearUnitStock)
            {
                unitStock.Clear();
            }
            if (clearBuildingStock)
            {
                buildingStock.Clear();
            }
            stockCommands.Clear();
            isWaitingStockCompleted = false;
        }

        protected void HandleStockCommand()
        {
            // A pending wait halts all further commands until the flag is cleared.
            if (isWaitingStockCompleted)
            {
                return;
            }
            while (stockCommands.Count > 0)
            {
                StockCommand sc = stockCommands.Dequeue();
                // The WaitStock is consumed and works as a barrier: commands after it stay queued.
                if (sc is WaitStock)
                {
                    isWaitingStockCompleted = true;
                    break;
                }
                if (sc is UnitStock)
                {
                    SetUnitStock(sc as UnitStock);
                }
                else if (sc is BuildingStock)
                {
                    SetBuildingStock(sc as BuildingStock);
                }
            }
        }

        /// <summary>
        /// Puts the new entry at the front and removes any entry with the same buildingID; the wait
        /// flag is set when an entry was replaced.
        /// </summary>
        protected void SetBuildingStock(BuildingStock bs)
        {
            for (int i = 0; i < buildingStock.Count; i++)
            {
                BuildingStock bb = buildingStock[i];
                if (bb.buildingID == bs.buildingID)
                {
                    buildingStock.Remove(bb);
                    isWaitingStockCompleted = true;
                }
            }
            buildingStock.Insert(0, bs);
        }

        /// <summary>
        /// Same replacement rule as SetBuildingStock, keyed by unitID.
        /// </summary>
        protected void SetUnitStock(UnitStock us)
        {
            for (int i = 0; i < unitStock.Count; i++)
            {
                UnitStock uu = unitStock[i];
                if (uu.unitID == us.unitID)
                {
                    isWaitingStockCompleted = true;
                    unitStock.Remove(uu);
                }
            }
            unitStock.Insert(0, us);
        }

        protected void HandleStockBuild()
        {
        }

        /// <summary>
        /// True when every unit and building stock is met; CheckStock counts invalid entries as
        /// met.
        /// </summary>
        protected bool IsStockCompleted()
        {
            foreach (UnitStock us in unitStock)
            {
                if (!CheckStock(us))
                {
                    return false;
                }
            }

            foreach (BuildingStock bs in buildingStock)
            {
                if (!CheckStock(bs))
                {
                    return false;
                }
            }

            return true;
        }

        protected bool CheckStock(UnitStock us)
        {
            // Null entries, non-positive counts and ids outside 100 to 400 are treated as
            // satisfied, so they never hold back completion.
            if (us == null || us.number <= 0 || (int)us.unitID < 100 || (int)us.unitID > 400)
            {
                // invalid unitStock 
                return true;
            }

            // Met when at least the requested number exists, e.g. number 3 with 4 alive is met.
            if (GetUnitCount(us.unitID) >= us.number)
            {
                return true;
            }

            return false;

        }
        protected bool CheckStock(BuildingStock bs)
        {
            // Same rule for buildings with ids 1000 to 1500; counting reuses GetUnitCount because
            // buildings share UnitIDEnum.
            if (bs == null || bs.number <= 0 || (int)bs.buildingID < 1000 || (int)bs.buildingID > 1500)
            {
                return true;
            }

            if (GetUnitCount(bs.buildingID) >= bs.number)
            {
                return true;
            }
            return false;
        }

        protected int GetUnitCount(UnitIDEnum id)
        {
            int num = 0;
            // Counts over allBaseUnits, so units and buildings of every kind are included.
            foreach (BaseUnit u in allBaseUnits)
            {
                if (u != null && u.unitID == id)
                    num++;
            }
            return num;
        }


        protected Unit CreateUnit(UnitIDEnum id)
        {
            // Returns null unless the player, its base building and that building's spawn all
            // exist.
            if (player == null || baseBuilding == null || baseBuilding.spawn == null)
            {
                return null;
            }

            return baseBuilding.spawn.SpawnUnit(id);
        }

        protected bool IsUnitID(UnitIDEnum id)
        {
            int i = (int)id;
            return (i > 100 && i < 400);
        }

        protected bool IsBuildingID(UnitIDEnum id)
        {
            int i = (int)id;
            return (i > 1100 && i < 1500);
        }

        // 防守指挥系统-----------------------------------------------------------
        protected override void OnBuildingUnderAttack(Building b)
        {
            // Every attack report may start a defense team; RequestDefenseTeam skips buildings
            // that already have one.
            RequestDefenseTeam(b);
        }

        protected float GetEnemysPowerNearTarget(BaseUnit target)
        {
            return GetEnemysPowerNearTarget(target, powerCalculateRange);
        }

        protected float GetEnemysPowerNearTarget(BaseUnit target, int gridRange)
        {
            // No target or a non-positive range yields zero power.
            if (target == null || gridRange <= 0)
            {
                return 0;
            }
            List<BaseUnit> enemyNear = GetEnemysNearTarget(target, gridRange);
            return GetPower(enemyNear);
        }

        protected bool IsTargetAllocTeam(BaseUnit target)
        {
            if (target == null)
            {
                return false;
            }
            foreach (TeamAllocate ta in defenseTeamAllocateList)
            {
                if (ta.target == target)
                {
                    return true;
                }
            }
            return false;
        }

        protected bool RequestDefenseTeam(BaseUnit target)
        {
            // Returns true both when a team already guards the target and when a new one is
            // formed, and false when no units could be gathered.
            if (target == null)
            {
                return false;
            }
            if (IsTargetAllocTeam(target))
            {
                return true;
            }
            float targetPower = GetEnemysPowerNearTarget(target);
            float allocPower = targetPower * defensePowerFactor;
            print(string.Format("[{0}] Under Attack RequestDefenseTeam , EnemyPower = {1}", target.name, targetPower));
            // No current team is passed, so the kiting check in AllocTeamUnits is off; with zero
            // enemy power it still returns the first unallocated unit if there is one.
            List<Unit> ul = AllocTeamUnits(allocPower);
            if (ul != null && ul.Count > 0)
            {
                // TeamCreate also takes these units out of myUnallocUnits.
                Team t = TeamCreate(ul);

                TeamMoveAttack(t, target.transform.position);
                TeamAllocate ta = new TeamAllocate();
                ta.team = t;
                // Stamped now so UpdateTeamAlloc waits 5 seconds before the first top-up.
                ta.preAllocTime = PvpTime.time;
                ta.target = target;
                defenseTeamAllocateList.Add(ta);

                print(string.Format("RequestDefenseTeam OK: Target [{0}] ,Team Power = {1}", target.name, GetPower(ul)));
                return true;
            }
            return false;
        }

        protected float GetCurrentUsablePower()
        {
            // Free units plus every idle team, because AllocTeamUnits may disband idle teams to
            // meet a request.
            return GetUnAllocUnitPower() + GetIdleTeamPower();
        }

        protected List<Unit> AllocTeamUnits(float requestPower, Team currentTeam = null)
        {
            // idle, unallocated.
            float currentTeamPower = currentTeam == null ? 0 : GetPower(currentTeam);
            // AllocTeamUnits picks units to reach requestPower, counting currentTeam's power
            // toward it, and returns them without assigning them. It returns null here when the
            // team already exceeds a positive request, and below when free units, idle teams and
            // the team together fall short.
            if (requestPower < currentTeamPower && requestPower > 0)
            {
                // do not kited. conserved for future significance、坚守阵线。
                return null;
            }

            float curNotAlloc = GetUnAllocUnitPower();
            float idlePower = GetIdleTeamPower();

            if (curNotAlloc + idlePower + currentTeamPower < requestPower)
            {
                return null;
            }

            List<Unit> result = new List<Unit>();

            // Idle teams are disbanded only when free units plus the current team fall short;
            // disbanding puts their units back into myUnallocUnits for the loop below.
            if (curNotAlloc + currentTeamPower < requestPower)
            {
                // collect idle teams
                List<Team> idleTeams = GetIdleTeams();
                for (int i = 0; i < idleTeams.Count; i++)
                {
                    Team t = idleTeams[i];
                    // The current team may itself be idle, e.g. a freshly made empty attack team,
                    // and must not be disbanded.
                    if (t == currentTeam)
                    {
                        continue;
                    }
                    curNotAlloc += GetPower(t);
                    print("RequestUnits , TeamDisband =" + t.id);
                    TeamDisband(t);
                    if (curNotAlloc + currentTeamPower >= requestPower)
                    {
                        break;
                    }
                }
            }

            // Takes free units in pool order until the running total, which starts from the
            // current team's power, reaches the request; e.g. team 100, request 250 and units of
            // 80, 90, 60 yield the first two at 270.
            foreach (Unit u in myUnallocUnits)
            {
                currentTeamPower += GetPower(u);
                result.Add(u);
                if (currentTeamPower >= requestPower)
                {
                    break;
                }
            }
            return result;
        }

        protected List<Team> GetIdleTeams()
        {
            List<Team> result = new List<Team>();
            foreach (Team t in teams)
            {
                if (IsTeamIdle(t))
                {
                    result.Add(t);
                }
            }
            return result;
        }


        public static float GetPower(BaseUnit u)
        {
            // Dead units, missing battle data and anything other than a Unit or Tower contribute
            // zero.
            if (u == null || u.battle == null || u.battle.isDead)
            {
                return 0;
            }
            if (!(u is Unit) && !(u is Tower))
            {
                return 0;
            }
            // Example: hp 100, damage 20, armor 5 and range 200 give 100 + 20 + 15 + 10 = 145.
            float result = u.battle.finalHp * 1f + u.battle.finalDamage * 1f + u.battle.armor * 3f + u.battle.attackRange * 0.05f;
            return result;
        }

        public static float GetPower(List<BaseUnit> list)
        {
            float result = 0;
            foreach (BaseUnit u in list)
            {
                result += GetPower(u);
            }
            return result;
        }

        public static float GetPower(Team t)
        {
            if (t == null)
            {
                return 0;
            }
            return GetPower(t.TeamUnits);
        }

        public static float GetPower(List<Unit> list)
        {
            float result = 0;
            foreach (Unit u in list)
            {
                result += GetPower(u);
            }
            return result;
        }

        protected float GetUnAllocUnitPower()
        {
            return GetPower(myUnallocUnits);
        }

        protected float GetIdleTeamPower()
        {
            float result = 0;
            foreach (Team t in teams)
            {
                if (IsTeamIdle(t))
                {
                    result += GetPower(t);
                }
            }
            return result;
        }

        protected void UpdateDefenseTeams()
        {
            // First every entry is topped up, then a backward pass drops entries with a null
            // target or team, so removals do not shift entries still to be visited.
            for (int i = 0; i < defenseTeamAllocateList.Count; i++)
            {
                UpdateTeamAlloc(defenseTeamAllocateList[i]);
            }
            for (int i = defenseTeamAllocateList.Count - 1; i >= 0; i--)
            {
                TeamAllocate ta = defenseTeamAllocateList[i];
                if (ta == null || ta.target == null || ta.team == null)
                {
                    defenseTeamAllocateList.Remove(ta);
                }
            }
        }

        protected void UpdateTeamAlloc(TeamAllocate ta)
        {
            if (ta == null || ta.target == null || ta.team == null)
            {
                return;
            }
            const float allocInterval = 5f;
            // Each entry is topped up at most once per 5 seconds after its last stamp.
            if (PvpTime.time - ta.preAllocTime < allocInterval)
            {
                return;
            }
            float enemyPower = GetEnemysPowerNearTarget(ta.target);
            float currentTeamPower = GetPower(ta.team.TeamUnits);
            if (currentTeamPower >= enemyPower)
            {
                return;
            }
            // Requests only the shortfall, e.g. enemy 300 and team 200 ask for 100;
            // defensePowerFactor is not applied here.
            float allocPower = enemyPower - currentTeamPower;
            // No current team is passed, so idle teams may be disbanded to cover the shortfall
            // while this team's power is left out of the running total.
            List<Unit> result = AllocTeamUnits(allocPower);
            if (result != null && result.Count > 0)
            {
                // The units are added through TeamAddUnits, which also takes them out of
                // myUnallocUnits.
                TeamAddUnits(ta.team, result);
                TeamMoveAttack(ta.team, ta.target.transform.position);
                // Stamped only on success, so a failed top-up is retried on the next tick.
                ta.preAllocTime = PvpTime.time;
                print(string.Format("Team {0} ReAlloc, Power Add = {1} ",
                    ta.team.id, allocPower));
            }
        }


        // 小组队列-----------------------------------------------------------
        protected void InitTeams()
        {

            // 初始化 预设小组
            if (player == null || player.teamManager == null)
            {
                print("InitTeams Failed");
                return;
            }

            // Cleared first so a second InitTeams call does not hit duplicate keys in
            // Dictionary.Add; it then makes a fresh empty team for every value.
            predefineTeams.Clear();
            foreach (object tt in System.Enum.GetValues(typeof(AITeamEnum)))
            {
                // GetValues yields boxed enum values; the int round-trip turns each back into
                // AITeamEnum.
                AITeamEnum at = (AITeamEnum)(int)tt;
                predefineTeams.Add(at, player.teamManager.CreateEmptyTeam());
            }
        }

        public Team TeamCreate(List<Unit> units)
        {
            if (player == null || player.teamManager == null)
            {
                print("CreateTeam Failed");
                return null;
            }
            Team t = null;
            // Null or empty input gives an empty team; otherwise the team is built from the given
            // units.
            if (units == null || units.Count == 0)
            {
                t = player.teamManager.CreateEmptyTeam();
            }
            else
            {
                t = player.teamManager.CreateTeam(units);
            }
            if (t == null)
            {
                return null;
            }
            // Tracked in teams so it can later be found as idle and disbanded.
            teams.Add(t);
            RemoveUnAllocUnit(units);
            return t;
        }

        public void TeamDisband(Team t)
        {
            // Only teams made through TeamCreate are disbanded; predefined teams are ignored.
            if (t == null || !teams.Contains(t))
            {
                return;
            }
            teams.Remove(t);
            // Units go back to the free pool before the team is told it is disbanded.
            AddUnAllocUnit(t.TeamUnits);
            t.Disbanded();
        }

        public void TeamAddUnits(AITeamEnum t, List<Unit> units)
        {
            // The AITeamEnum overloads look up predefineTeams, whose indexer throws
            // KeyNotFoundException for a missing value, e.g. when InitTeams gave up.
            TeamAddUnits(predefineTeams[t], units);
        }

        public void TeamAddUnits(Team t, List<Unit> units)
        {
            if (t)
            {
                t.AddUnits(units);
                // Added units are no longer free, so they leave the pool.
                foreach (Unit u in units)
                {
                    myUnallocUnits.Remove(u);
                }
            }
        }

        public void TeamClearUnits(AITeamEnum t)
        {
            TeamClearUnits(predefineTeams[t]);
        }

        public void TeamClearUnits(Team t)
        {
            if (t)
            {
                // Unlike TeamRemoveUnits, units cleared here are not put back into myUnallocUnits.
                t.RemoveAllUnits();
            }
        }

        public void TeamRemoveUnits(AITeamEnum t, List<Unit> units)
        {
            predefineTeams[t].RemoveUnits(units);
            foreach (Unit u in units)
            {
                // Null entries are skipped; the rest return to the free pool.
                if (u == null)
                {
                    continue;
                }
                myUnallocUnits.Add(u);
            }
        }

        public void TeamMoveAttack(AITeamEnum t, Vector3 pos)
        {
            TeamMoveAttack(predefineTeams[t], pos);
        }

        public void TeamMoveAttack(Team t, Vector3 pos)
        {
            // Null teams are ignored; otherwise the team gets a move-attack order to pos.
            if (t == null)
            {
                return;
            }
            t.Command(new TeamCommand_MoveAttack(pos));
        }

        public void TeamForceMove(AITeamEnum t, Vector3 pos)
        {
            predefineTeams[t].Command(new TeamCommand_ForceMove(pos));
        }

        public void TeamAreaDefend(AITeamEnum t, Vector3 pos)
        {
            predefineTeams[t].Command(new TeamCommand_AreaDefend(pos, 800, 300));
        }

        public void TeamFollowProtect(AITeamEnum t, GameObject target)
        {
            predefineTeams[t].Command(new TeamCommand_FollowProtect(target, 200, 300));
        }

        public void TeamForceAttack(AITeamEnum t, GameObject target)
        {
            predefineTeams[t].Command(new TeamCommand_ForceAttack(target));
        }

        protected bool IsTeamIdle(Team t)
        {
            // A null or empty team counts as idle.
            if (t == null || t.UnitCount == 0)
            {
                return true;
            }
            foreach (Unit u in t.TeamUnits)
            {
                // Any unit that is not standing makes the team busy.
                if (!u.isStanding)
                {
                    return false;
                }
            }
            return true;
        }
        protected void AddUnAllocUnit(Unit u)
        {
            myUnallocUnits.Add(u);
        }

        protected void AddUnAllocUnit(List<Unit> units)
        {
            myUnallocUnits.AddRange(units);
        }

        protected void RemoveUnAllocUnit(List<Unit> units)
        {
            if (units == null || units.Count == 0)
            {
                return;
            }
            foreach (Unit u in units)
            {
                myUnallocUnits.Remove(u);
            }
        }

        protected void RemoveUnAllocUnit(Unit u)
        {
            myUnallocUnits.Remove(u);
        }
    }

    /// <summary>
    /// Base for queued stock commands; HandleStockCommand dispatches on the runtime type.
    /// </summary>
    public abstract class StockCommand
    {
    }

    /// <summary>
    /// Barrier in the command queue: reaching it sets isWaitingStockCompleted and stops processing.
    /// </summary>
    public class WaitStock : StockCommand
    {
    }

    /// <summary>
    /// Asks for at least number units of unitID.
    /// </summary>
    public class UnitStock : StockCommand
    {
        public UnitIDEnum unitID = 0;
        public int number = 1;
    }

    public class BuildingStock : StockCommand
    {
        /// <summary>
        /// Asks for at least number buildings of buildingID.
        /// </summary>
        public UnitIDEnum buildingID = 0;
        public int number = 1;
        public int level = 1;
    }

    /// <summary>
    /// Plain id and count record; SetStock(StockInfo) turns it into a UnitStock or BuildingStock by
    /// the id range.
    /// </summary>
    [System.Serializable]
    public class StockInfo
    {
        public UnitIDEnum id = 0;
        public int number = 1;
    }

    /// <summary>
    /// Pairs a target with its assigned team and throttles allocation through preAllocTime.
    /// </summary>
    public class TeamAllocate
    {
        public BaseUnit target = null;
        public Team team = null;
        public float preAllocTime = -1;
        public const float allocInterval = 5f;

        public bool canAlloc
        {
            get
            {
                // A non-positive stamp means never allocated; otherwise more than 5 seconds of
                // PvpTime must have passed.
                return preAllocTime <= 0 || (PvpTime.time - preAllocTime > allocInterval);
            }
        }

        public TeamAllocate(Team t, BaseUnit tar)
        {
            team = t;
            target = tar;
            // Stamps the creation time, so canAlloc is false for the first 5 seconds unless the
            // stamp is reset.
            preAllocTime = PvpTime.time;
        }
        public TeamAllocate() : this(null, null)
        {
        }
    }
}
