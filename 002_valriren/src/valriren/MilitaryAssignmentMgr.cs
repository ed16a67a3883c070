/*
 * Assigns trainable units to team leaders. It checks each request, queues timed creation entries,
 * charges crystal or diamonds, updates the barracks UI and sends a game-server request for each
 * change. A lazily built singleton owns one MilitaryAssignmentData that every path reads and
 * changes. BarracksCtrller calls back through the explicit IMilitaryAssignmentUICallBack methods,
 * and most of them call m_data.RefreshCurLevels before acting. Update snapshots the leaders that
 * are creating units, lets m_data.GetCurData advance, and raises an event for each leader that has
 * left the creating list. InitUI must run before any creation, cancel or finish request, because
 * those paths call m_ui without a null check; OnQuit clears m_ui again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;


namespace valriren
{
    /// <summary>
    /// Serves as the UI's callback target. InitUI hands this instance to
    /// BarracksCtrller.SetInterface, so button actions come back through the interface region
    /// below.
    /// </summary>
    public class MilitaryAssignmentMgr : IMilitaryAssignmentUICallBack
    {
        /// <summary>
        /// Counts distinct kinds in UnitsIfFinishedCreating. With the value 1, a leader that
        /// already holds or is queuing kind A can add more A, but a request for kind B returns
        /// TooManyUnitKinds.
        /// </summary>
        public const int MAX_UNIT_KIND = 1;//Max kind number can be assigned to leaders

        /// <summary>
        /// Built on the first GetInstance call and dropped by DestroyInstance. The next GetInstance
        /// then builds a fresh manager from the current GameMgr.Data.leaderData.
        /// </summary>
        static MilitaryAssignmentMgr m_instance;

        /// <summary>
        /// State shared by every method here: m_leadersForce per leader, m_allUnitsLevel and
        /// m_allLeadersLevel for unlock checks, and m_creatingUnitsleaders for the leaders with
        /// active queues.
        /// </summary>
        MilitaryAssignmentData m_data;

        /// <summary>
        /// Set by InitUI and nulled by OnQuit. Only NoticeUI checks it for null; the creation,
        /// cancel, destroy and finish paths dereference it directly.
        /// </summary>
        BarracksCtrller m_ui;

        //not save, data will miss after triggered button opened
        //key = leader, value unit list
        Dictionary<TeamLeaderID, List<UnitIDEnum>> m_noticeUI;

        /// <summary>
        /// Receives one leader ID per raise, from Update, for a leader that was creating units
        /// before GetCurData and no longer is afterwards.
        /// </summary>
        public delegate void OnAllUnitCreatedFinishedDelegete(TeamLeaderID leader);
        /// <summary>
        /// Backing delegate for the event below. Update reads it directly and skips raising when it
        /// is null, meaning no handler is attached.
        /// </summary>
        OnAllUnitCreatedFinishedDelegete m_allUnitFinishCreated;
        /// <summary>
        /// The explicit add and remove accessors are marked Synchronized, so they lock on this
        /// instance while a handler is attached or removed.
        /// </summary>
        public event OnAllUnitCreatedFinishedDelegete m_allUnitFinishCreatedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_allUnitFinishCreated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_allUnitFinishCreated -= value;
            }
        }

        /// <summary>
        /// Private so that GetInstance is the only way to build one. The data is built from
        /// GameMgr.Data.leaderData, so that must be loaded before the first GetInstance call.
        /// </summary>
        private MilitaryAssignmentMgr()
        {
            m_noticeUI = new Dictionary<TeamLeaderID, List<UnitIDEnum>>();

            m_data = new MilitaryAssignmentData(GameMgr.Data.leaderData);
        }

        #region IMilitaryAssignmentUICallBack


        /// <summary>
        /// Levels are refreshed first so the unlock checks in CreateAllUnit see current leader and
        /// unit levels. CreateAllUnit fills all of the leader's available population with this
        /// unit, not just one. The result is discarded here because failures reach the UI through
        /// CreateUnitFailedReason.
        /// </summary>
        void IMilitaryAssignmentUICallBack.LeaderCreateUnitReq(TeamLeaderID leader, UnitIDEnum unit, bool useDiamond)
        {
            m_data.RefreshCurLevels();
            CreateAllUnit(leader, unit, useDiamond);
        }

        /// <summary>
        /// The unit argument is ignored: ClearUnit cancels every queued entry and reclaims every
        /// finished unit of the leader.
        /// </summary>
        void IMilitaryAssignmentUICallBack.LeaderCancelCreateUnitReq(TeamLeaderID leader, UnitIDEnum unit)
        {
            m_data.RefreshCurLevels();
            ClearUnit(leader);
        }

        /// <summary>
        /// Handled the same way as a cancel: the whole leader is cleared, whatever unit was passed.
        /// </summary>
        void IMilitaryAssignmentUICallBack.LeaderKillUnitReq(TeamLeaderID leader, UnitIDEnum unit)
        {
            m_data.RefreshCurLevels();
            ClearUnit(leader);
        }

        /// <summary>
        /// FinishUnitsRequest is sent only when the local finish succeeded. That needs a known
        /// leader, time left above zero and enough diamonds.
        /// </summary>
        void IMilitaryAssignmentUICallBack.LeaderCreateUnitImmediatelyReq(TeamLeaderID leader)
        {
            m_data.RefreshCurLevels();
            bool isSuccessed = CreateUnitImmediately(leader);
            if (isSuccessed)
            {
                CreateUnitImmediatelyReq(leader);
            }
        }

        /// <summary>
        /// Quitting pushes changed defaults to the server, resets the data and detaches the UI; see
        /// OnQuit.
        /// </summary>
        void IMilitaryAssignmentUICallBack.QuitReq()
        {
            OnQuit();
        }

        /// <summary>
        /// The default path uses only the first kind in the leader's default assignment and still
        /// fills all available population; see CreateAllUnitByDefault.
        /// </summary>
        void IMilitaryAssignmentUICallBack.LeaderCreateUnitByDefault(TeamLeaderID leader, bool useDiamond)
        {
            m_data.RefreshCurLevels();
            CreateAllUnitByDefault(leader, useDiamond);
        }
        #endregion


        //---------------------------
        #region property

        public MilitaryAssignmentData Data
        {
            // Returns the live data object, not a copy, so changes made by callers are seen here.
            get { return m_data; }
        }

        /// <summary>
        /// Current population
        /// </summary>
        public int CurPopulation 
        {
            // Sums CurPopulation over every leader in m_leadersForce, with no IsActived filter.
            // Zero leaders give 0.
            get
            {
                int currentValue = 0;
                foreach (var leaderM in m_data.m_leadersForce.Values)
                {
                    currentValue += leaderM.CurPopulation;
                }

                return currentValue;
            }
        }

        /// <summary>
        /// Max population 
        /// </summary>
        public int MaxPopulation
        {
            // Sums MaxPopulation the same way, again over every leader whether active or not.
            get
            {
                int currentValue = 0;
                foreach (var leaderM in m_data.m_leadersForce.Values)
                {
                    currentValue += leaderM.MaxPopulation;
                }

                return currentValue;
            }
        }


        /// <summary>
        /// Takes the largest TimeLeft among the creating leaders, not the sum. Leaders at 30 and
        /// 120 give 120, and an empty list gives 0. Each listed leader must exist in
        /// m_leadersForce, or the indexer throws KeyNotFoundException.
        /// </summary>
        public float TimeLeft
        {
            get
            {
                float maxTimeLeft = 0;
                for (int i = 0; i < this.m_data.m_creatingUnitsleaders.Count; i++)
                {
                    TeamLeaderID key = this.m_data.m_creatingUnitsleaders[i];
                    LeaderMilitaryData leaderMilitaryData = this.m_data.m_leadersForce[key];
                    if (maxTimeLeft < leaderMilitaryData.TimeLeft)
                    {
                        maxTimeLeft = leaderMilitaryData.TimeLeft;
                    }
                }
                return maxTimeLeft;
            }
        }

        /// <summary>
        /// True while at least one leader is in m_creatingUnitsleaders, which is the same list that
        /// TimeLeft and Update walk.
        /// </summary>
        public bool IsCreatingUnit
        {
            get { return m_data.m_creatingUnitsleaders.Count > 0; }
        }

        /// <summary>
        /// Is militaray data valid
        /// </summary>
        public bool MilitaryValid
        {
            // If MaxLeaderQueueCount is 0, every creation path returns TooManyLeaders for any
            // leader not already creating, because the Count-at-least-max test then always passes.
            get { return m_data != null && m_data.MaxLeaderQueueCount > 0; }
        }
        #endregion



        //---------------------------
        #region public

        public static MilitaryAssignmentMgr GetInstance()
        {
            // Lazy creation on first use; every later call returns the same object until
            // DestroyInstance.
            if (m_instance == null)
            {
                m_instance = new MilitaryAssignmentMgr();
            }
            return m_instance;
        }

        /// <summary>
        /// Only clears the static reference. The old instance keeps its handlers and its m_ui, and
        /// nothing on it is reset.
        /// </summary>
        public static void DestroyInstance()
        {
            m_instance = null;
        }


        /// <summary>
        /// Builds a new GameObject carrying UI_TriggerSave and BarracksCtrller. It wires the
        /// callback, recomputes the leader force and levels, and then hands the data to the UI.
        /// SetData comes last so the UI receives values already reset and refreshed.
        /// </summary>
        public void InitUI(bool isHideTrigger, GameObject goTrigger)
        {
            GameObject newUI = UtilGO.NewGameObject("BarracksCtrller");
            var triggerSave = newUI.AddComponent<UI_TriggerSave>();
            triggerSave.m_trigger = goTrigger;
            if (isHideTrigger)
            {
                // Needs a non-null goTrigger when isHideTrigger is true; otherwise SetActive
                // throws NullReferenceException.
                triggerSave.m_trigger.SetActive(false);
            }
            m_ui = newUI.AddComponent<BarracksCtrller>();
            m_ui.SetInterface(this);
            m_data.ResetLeaderForce();//recalculate leaders max value
            // Runs after ResetLeaderForce so SetData gets both the recomputed maximums and the
            // current levels.
            m_data.RefreshCurLevels();
            m_ui.SetData(m_data);
        }

        /// <summary>
        /// Run once per tick by the owner. The order matters: snapshot the creating leaders, record
        /// the head-of-queue unit of each, let GetCurData advance, diff the snapshot, raise the
        /// event, and then notify the UI.
        /// </summary>
        public void Update()
        {
            m_noticeUI.Clear();//need to clear the last unit generation notice

            //Pick out the leaders which have unit generation complete
            List<TeamLeaderID> leaderList = new List<TeamLeaderID>();
            // Copies the list before GetCurData, because leaderList is compared with the list as
            // it stands afterwards.
            for (int i = 0; i < this.m_data.m_creatingUnitsleaders.Count; i++)
            {
                leaderList.Add(this.m_data.m_creatingUnitsleaders[i]);
            }

            // Records, for each creating leader, the unit ID of entry 0 of its queue, which is the
            // entry with the earliest end time. A leader with an empty queue gets an empty list
            // and so produces no UI notice.
            for (int i = 0; i < this.m_data.m_creatingUnitsleaders.Count; i++)
            {
                TeamLeaderID leader = this.m_data.m_creatingUnitsleaders[i];
                if (!m_noticeUI.ContainsKey(leader))
                {
                    m_noticeUI.Add(leader, new List<UnitIDEnum>());
                }
                if (this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count > 0)
                {
                    UnitIDEnum unitID = this.m_data.m_leadersForce[leader].m_creatingUnitsQueue[0].m_unitID;
                    if (!m_noticeUI[leader].Contains(unitID))
                    {
                        m_noticeUI[leader].Add(unitID);
                    }
                }
            }

            // Its bool result alone decides whether NoticeUI runs. The notices are the ones
            // captured above, before this call.
            bool hasNextCreatingUnitofleaderFinished = this.m_data.GetCurData();

            // Removes every leader still creating, so leaderList ends as the leaders that were
            // creating before GetCurData and are not now. For example, before [A, B] and after [B]
            // leaves [A].
            for (int i = 0; i < this.m_data.m_creatingUnitsleaders.Count; i++)
            {
                if (leaderList.Contains(this.m_data.m_creatingUnitsleaders[i]))
                {
                    leaderList.Remove(this.m_data.m_creatingUnitsleaders[i]);
                }
            }

            //Invoke the allCreated event triggered only when all the units created
            if (this.m_allUnitFinishCreated != null)
            {
                // One raise per finished leader, in snapshot order.
                for (int i = 0; i < leaderList.Count; i++)
                {
                    this.m_allUnitFinishCreated(leaderList[i]);
                }
            }

            //upddate ui icon when something changed
            if (hasNextCreatingUnitofleaderFinished)
            {
                // Sends one OnAssignedUnitChanged per leader and unit pair gathered at the start
                // of this Update.
                NoticeUI();
            }
        }//end Update
        #endregion//end public


        //---------------------------
        #region private
        private void NoticeUI()
        {
            // The null check makes this a no-op after OnQuit has cleared m_ui. Leaders with empty
            // lists produce no calls.
            if (m_ui != null)
            {
                foreach (TeamLeaderID key in m_noticeUI.Keys)
                {
                    for (int i = 0; i < m_noticeUI[key].Count; ++i)
                    {
                        m_ui.OnAssignedUnitChanged(key, m_noticeUI[key][i]);
                    }
                }
            }
        }

        /// <summary>
        /// ChangeLeaderDefaultUnitsReq must read UnitsIfFinishedCreating before m_data.SetDefault
        /// runs. Clearing m_ui last stops later NoticeUI calls.
        /// </summary>
        public void OnQuit()
        {
            ChangeLeaderDefaultUnitsReq();
            m_data.SetDefault();
            m_ui = null;
        }

        /// <summary>
        /// Create units for a specified defender leader using default units
        /// </summary>
        /// <param name="leaderID"></param>
        /// <param name="useDiamond"></param>
        /// <returns></returns>
        private CreateUnitResult CreateUnitByDefault(TeamLeaderID leaderID, bool useDiamond)
        {
            // Builds each default kind's shortfall, totals population and crystal, validates,
            // queues the entries and charges the player. An unknown or inactive leader returns
            // InvalidLeader without notifying the UI; every other result is reported to the UI at
            // the end.
            valriren.UI.BuyResourceItem buyResItem = null;
            CreateUnitResult result = CreateUnitResult.Success;
            if (!m_data.m_leadersForce.ContainsKey(leaderID) || !(m_data.m_leadersForce[leaderID].IsActived))
            {
                result = CreateUnitResult.InvalidLeader;
            }
            else
            {
                LeaderMilitaryData leaderM = m_data.m_leadersForce[leaderID];

                // Shortfall per default kind is the default count minus UnitsIfFinishedCreating. A
                // default of 10 with 4 held or queued adds 6; a default of 3 with 5 adds nothing.
                Dictionary<UnitIDEnum, int> default_to_create = new Dictionary<UnitIDEnum, int>();
                foreach (UnitIDEnum u in leaderM.m_defaultAssignedUnits.Keys)
                {
                    int current = 0;
                    if (leaderM.UnitsIfFinishedCreating.ContainsKey(u))
                    {
                        current = leaderM.UnitsIfFinishedCreating[u];
                    }
                    if (leaderM.m_defaultAssignedUnits[u] > current)
                    {
                        default_to_create.Add(u, leaderM.m_defaultAssignedUnits[u] - current);
                    }
                }

                // Running totals for the whole batch. For example, 6 units at population 2 and
                // cost 50 give population 12 and cost 300.
                int population = 0;
                int cost = 0;
                foreach (UnitIDEnum u in default_to_create.Keys)
                {
                    UnitData uData = UnitData.Get(u);
                    // The m_allUnitsLevel[u] indexer runs before the level check below, so a kind
                    // missing from that dictionary throws KeyNotFoundException here instead of
                    // yielding InvalidUnit.
                    UnitLevelData uLevelD = UnitLevelData.Get(u, m_data.m_allUnitsLevel[u]);

                    // Clamping counts a configured population of 0 as 1 and one of 250 as 100.
                    int oneUnitPopulation = Mathf.Clamp(uData.Population, 1, 100);

                    int oneUnitCost = UtilConfig.Cost(uLevelD);
                    population += oneUnitPopulation * default_to_create[u];
                    cost += oneUnitCost * default_to_create[u];

                    if (!m_data.m_allUnitsLevel.ContainsKey(u) || m_data.m_allUnitsLevel[u] <= 0)
                    {
                        result = CreateUnitResult.InvalidUnit;
                        break;
                    }

                    // With MAX_UNIT_KIND at 1, a leader that already holds any kind is refused
                    // every other kind, and the loop stops at the first refusal.
                    if (leaderM.UnitsIfFinishedCreating.Count >= MilitaryAssignmentMgr.MAX_UNIT_KIND && !leaderM.UnitsIfFinishedCreating.ContainsKey(u))
                    {
                        result = CreateUnitResult.TooManyUnitKinds;
                        break;
                    }
                }

                // The remaining checks run in this order, and the first failure wins: the leader
                // slot limit, then population, then crystal.
                if (result == CreateUnitResult.Success)
                {
                    // The slot limit only blocks leaders that are not already creating; a leader
                    // already in the list may keep adding.
                    if (m_data.m_creatingUnitsleaders.Count >= m_data.MaxLeaderQueueCount && !m_data.m_creatingUnitsleaders.Contains(leaderID))
                    {
                        result = CreateUnitResult.TooManyLeaders;
                    }
                    else if (leaderM.AvailablePopulation < population)
                    {
                        result = CreateUnitResult.NotEnoughPopulation;
                    }
                    else if (GameMgr.Data.userAsset.crystal < cost)
                    {
                        result = CreateUnitResult.NotEnoughResource;
                        // Carries the crystal shortfall for the UI's purchase prompt. A cost of
                        // 300 with 120 crystal gives 180.
                        buyResItem = new UI.BuyResourceItem(ResourceType.Crystal, cost - GameMgr.Data.userAsset.crystal);

                        // Diamond price of that crystal shortfall. It is compared with the diamond
                        // balance only when useDiamond is set.
                        int diamondCostValue = UtilDiamond.CostOfRes(ResourceType.Crystal, cost - GameMgr.Data.userAsset.crystal);

                        if (!useDiamond)
                        {
                            result = CreateUnitResult.NotEnoughResource;
                        }
                        else if (diamondCostValue <= GameMgr.Data.userAsset.diamond)
                        {
                            // Diamond path: the entries are queued, the remaining crystal is set
                            // to 0, and the diamond price is deducted, so crystal and diamonds
                            // together pay the cost.
                            result = CreateUnitResult.Success;
                            
                            // The chain starts at server time, or at the last queued entry's end
                            // time when the queue is not empty. Each entry ends time after the one
                            // before it.
                            float endTimeValue = ServerTimeMgr.GetServerTime();
                            foreach (UnitIDEnum unitKey in default_to_create.Keys)
                            {
                                UnitLevelData uLevelD = UnitLevelData.Get(unitKey, m_data.m_allUnitsLevel[unitKey]);
                                float time = uLevelD.Time;
                                if (leaderM.m_creatingUnitsQueue.Count > 0)
                                {
                                    // Re-read for each kind, so a second kind continues from the
                                    // rounded-up end of the last entry just added.
                                    endTimeValue = leaderM.m_creatingUnitsQueue[leaderM.m_creatingUnitsQueue.Count - 1].m_endTime;
                                }

                                for (int i = 0; i < default_to_create[unitKey]; ++i)
                                {
                                    CreatingUnitInfo creatingU = new CreatingUnitInfo();
                                    creatingU.m_unitID = unitKey;
                                    // The running value stays unrounded and only the stored end
                                    // time is rounded up. Start 1000.4 with time 30 gives 1031,
                                    // 1061, 1091 for three units.
                                    creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);
                                    endTimeValue = endTimeValue + time;
                                    leaderM.m_creatingUnitsQueue.Add(creatingU);
                                }
                            }
                            GameMgr.Data.userAsset.crystal = 0;
                            GameMgr.Data.userAsset.diamond -= diamondCostValue;
                        }
                        else
                        {
                            result = CreateUnitResult.NotEnoughDiamond;
                        }

                    }
                    else
                    {
                        // Enough crystal: the same chained queuing, then the full batch cost is
                        // subtracted from crystal.
                        float endTimeValue = ServerTimeMgr.GetServerTime();
                        foreach (UnitIDEnum unitKey in default_to_create.Keys)
                        {
                            UnitLevelData uLevelD = UnitLevelData.Get(unitKey, m_data.m_allUnitsLevel[unitKey]);
                            float time = uLevelD.Time;
                            if (leaderM.m_creatingUnitsQueue.Count > 0)
                            {
                                endTimeValue = leaderM.m_creatingUnitsQueue[leaderM.m_creatingUnitsQueue.Count - 1].m_endTime;
                            }

                            for (int i = 0; i < default_to_create[unitKey]; ++i)
                            {
                                CreatingUnitInfo creatingU = new CreatingUnitInfo();
                                creatingU.m_unitID = unitKey;
                                creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);
                                endTimeValue = endTimeValue + time;
                                leaderM.m_creatingUnitsQueue.Add(creatingU);
                            }
                        }
                        GameMgr.Data.userAsset.crystal -= cost;
                    }

                    // Failures pass UnitIDEnum.None because a batch may span several kinds. On
                    // success each queued kind is reported, and OnCrystalChanged receives -cost in
                    // both success paths.
                    if (result != CreateUnitResult.Success)
                    {
                        m_ui.CreateUnitFailedReason(result, buyResItem, UnitIDEnum.None);
                    }
                    else
                    {
                        foreach (UnitIDEnum unitKey in default_to_create.Keys)
                        {
                            m_ui.OnAssignedUnitChanged(leaderID, unitKey);
                        }
                        m_ui.OnCrystalChanged(-cost);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Create units for a specified Leader
        /// </summary>
        /// <param name="leader"></param>
        /// <param name="useDiamond"></param>
        /// <returns></returns>
        private CreateUnitResult CreateAllUnitByDefault(TeamLeaderID leader, bool useDiamond)
        {
            // The leader must be in both m_leadersForce and m_allLeadersLevel, be active and have
            // a level above 0. InvalidLeader and the TooManyUnitKinds branch below return without
            // any UI call.
            CreateUnitResult result = CreateUnitResult.Success;
            if (!m_data.m_leadersForce.ContainsKey(leader) || !(m_data.m_allLeadersLevel.ContainsKey(leader)) || !m_data.m_leadersForce[leader].IsActived || m_data.m_allLeadersLevel[leader] <= 0)
            {
                result = CreateUnitResult.InvalidLeader;
            }
            else if (m_data.m_leadersForce[leader].DefaultAssignValid)
            {
                UnitIDEnum defaultUnitID = UnitIDEnum.None;
                // Takes only the first key; Dictionary enumeration order is not defined. With no
                // keys, UnitIDEnum.None is passed on to CreateAllUnit.
                foreach (UnitIDEnum unit in m_data.m_leadersForce[leader].m_defaultAssignedUnits.Keys)
                {
                    defaultUnitID = unit;
                    break;
                }
                // CreateAllUnit queues as many of this kind as the available population allows,
                // not the default count, and sends one server request per unit.
                result = CreateAllUnit(leader, defaultUnitID, useDiamond);
            }
            else
            {
                result = CreateUnitResult.TooManyUnitKinds;
            }

            return result;
        }

        /// <summary>
        /// Create units for a specified Leader
        /// </summary>
        /// <param name="leader"></param>
        /// <param name="unit"></param>
        /// <param name="useDiamond"></param>
        /// <returns></returns>
        private CreateUnitResult CreateAllUnit(TeamLeaderID leader, UnitIDEnum unit, bool useDiamond)
        {
            //Check for all the creation condition, and then create units
            UnitData uData = UnitData.Get(unit);
            // The level lookup uses the indexer before the InvalidUnit check below, so a unit
            // missing from m_allUnitsLevel throws KeyNotFoundException before validation.
            UnitLevelData uLevelD = UnitLevelData.Get(unit, m_data.m_allUnitsLevel[unit]);
            int uPopulation = 0;
            if (uData != null)
            {
                uPopulation = Mathf.Clamp(uData.Population, 1, 100);
            }
            int uCost = 0;
            if (uLevelD != null)
            {
                uCost = UtilConfig.Cost(uLevelD);
            }
            //Only use in case of Resource Not Enough
            valriren.UI.BuyResourceItem buyResItem = null;
            // Holds quota × uCost in crystal. It is compared with the crystal balance and reported
            // negated to OnCrystalChanged on success.
            int diamondCost = 0;

            CreateUnitResult result = CreateUnitResult.Success;
            //If the leader is locked
            if (!m_data.m_leadersForce.ContainsKey(leader) || !m_data.m_allLeadersLevel.ContainsKey(leader) || !m_data.m_leadersForce[leader].IsActived || m_data.m_allLeadersLevel[leader] <= 0)
            {
                result = CreateUnitResult.InvalidLeader;
            }
            else if (!m_data.m_allUnitsLevel.ContainsKey(unit) || m_data.m_allUnitsLevel[unit] <= 0)
            {
                result = CreateUnitResult.InvalidUnit;
            }
            else if (m_data.m_creatingUnitsleaders.Count >= m_data.MaxLeaderQueueCount && !m_data.m_creatingUnitsleaders.Contains(leader))
            {
                result = CreateUnitResult.TooManyLeaders;
            }
            else if (m_data.m_leadersForce[leader].UnitsIfFinishedCreating.Count >= MilitaryAssignmentMgr.MAX_UNIT_KIND
                && !m_data.m_leadersForce[leader].UnitsIfFinishedCreating.ContainsKey(unit))
            {
                result = CreateUnitResult.TooManyUnitKinds;
            }
            else if (m_data.m_leadersForce[leader].AvailablePopulation < uPopulation)
            {
                result = CreateUnitResult.NotEnoughPopulation;
            }
            else
            {
                // Integer division gives how many units fit. 25 available at population 4 gives 6,
                // and the leftover 1 stays unused.
                int quota = m_data.m_leadersForce[leader].AvailablePopulation / uPopulation;

                diamondCost = quota * uCost;

                // Not enough crystal for the whole batch. Unless diamonds are allowed and suffice,
                // the result stays NotEnoughResource and buyResItem carries the shortfall.
                if (GameMgr.Data.userAsset.crystal < diamondCost)
                {
                    result = CreateUnitResult.NotEnoughResource;
                    buyResItem = new valriren.UI.BuyResourceItem(ResourceType.Crystal, diamondCost - GameMgr.Data.userAsset.crystal);
                    int diamondCostValue = UtilDiamond.CostOfRes(ResourceType.Crystal, diamondCost - GameMgr.Data.userAsset.crystal);

                    if (useDiamond && diamondCostValue <= GameMgr.Data.userAsset.diamond)
                    {
                        result = CreateUnitResult.Success;

                        float endTimeValue = ServerTimeMgr.GetServerTime();
                        float time = uLevelD.Time;
                        if (this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count > 0)
                        {
                            endTimeValue = m_data.m_leadersForce[leader].m_creatingUnitsQueue[m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count - 1].m_endTime;
                        }
                        // Each queued unit is paid separately and gets its own server request, so
                        // the balance sent reflects the deductions made so far.
                        for (int i = 0; i < quota; i++)
                        {
                            CreatingUnitInfo creatingU = new CreatingUnitInfo();
                            creatingU.m_unitID = unit;
                            creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);
                            this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Add(creatingU);
                            endTimeValue = endTimeValue + time;

                            //Create equipment (Remove)
                            if (uCost < GameMgr.Data.userAsset.crystal)
                            {
                                GameMgr.Data.userAsset.crystal -= uCost;
                            }
                            else
                            {
                                int diamondCostV = UtilDiamond.CostOfRes(ResourceType.Crystal, uCost - GameMgr.Data.userAsset.crystal);
                                GameMgr.Data.userAsset.crystal = 0;
                                GameMgr.Data.userAsset.diamond -= diamondCostV;
                            }

                            //Send CreateUnit request to server
                            CreateUnitReq(leader, unit);
                        }
                    }
                }
                else
                {
                    // Enough crystal: each of the quota units is queued, charged uCost and sent as
                    // its own TrainUnitRequest. A quota of 6 sends 6 requests.
                    float endTimeValue = ServerTimeMgr.GetServerTime();
                    float time = uLevelD.Time;
                    if (this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count > 0)
                    {
                        endTimeValue = m_data.m_leadersForce[leader].m_creatingUnitsQueue[m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count - 1].m_endTime;
                    }
                    for (int i = 0; i < quota; i++)
                    {
                        CreatingUnitInfo creatingU = new CreatingUnitInfo();
                        creatingU.m_unitID = unit;
                        creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);

                        this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Add(creatingU);
                        endTimeValue = endTimeValue + time;
                        //Create equipment (Remove)
                        GameMgr.Data.userAsset.crystal -= uCost;

                        //Send CreateUnit request to server
                        CreateUnitReq(leader, unit);
                    }
                }
            }

            // Unlike the default path, every failure here, including InvalidLeader, is reported to
            // the UI along with the unit. Success reports one change for the unit and the whole
            // batch crystal.
            if (result != CreateUnitResult.Success)
            {
                m_ui.CreateUnitFailedReason(result, buyResItem, unit);
            }
            else
            {
                m_ui.OnAssignedUnitChanged(leader, unit);
                m_ui.OnCrystalChanged(-diamondCost);
            }
            return result;
        }

        private void ClearUnit(TeamLeaderID leader)
        {
            // Unknown or inactive leaders are ignored silently, with no UI call and no server
            // request.
            if (m_data.m_leadersForce.ContainsKey(leader) && m_data.m_leadersForce[leader].IsActived)
            {
                LeaderMilitaryData leaderM = m_data.m_leadersForce[leader];

                m_data.RefreshCurLevels();
                //Destroy units in creation queue
                for (int i = leaderM.m_creatingUnitsQueue.Count - 1; i >= 0; i--)
                {
                    UnitIDEnum unitID = leaderM.m_creatingUnitsQueue[leaderM.m_creatingUnitsQueue.Count - 1].m_unitID;
                    bool success = CancelCreateUnit(leader, unitID);
                    if (success)
                    {
                        CancelCreateUnitReq(leader, unitID);
                    }
                }

                // The counts are copied first because DestroyUnit decrements and removes keys from
                // m_curAssignedUnits, and changing a Dictionary while enumerating it throws
                // InvalidOperationException.
                Dictionary<UnitIDEnum, int> all_to_destroy = new Dictionary<UnitIDEnum, int>();
                //Destroy units which are already created
                foreach (UnitIDEnum u in leaderM.m_curAssignedUnits.Keys)
                {
                    int current = leaderM.m_curAssignedUnits[u];
                    all_to_destroy.Add(u, current);
                }

                foreach (UnitIDEnum u in all_to_destroy.Keys)
                {
                    // One DestroyUnit per finished unit, so a count of 3 refunds three times and
                    // sends three ReclaimUnitRequests.
                    for (int i = 0; i < all_to_destroy[u]; ++i)
                    {
                        bool success = DestroyUnit(leader, u);
                        if (success)
                        {
                            DestroyUnitReq(leader, u);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create units, deduct the equivalent value from user's resource.
        /// </summary>
        private CreateUnitResult CreateUnit(TeamLeaderID leader, UnitIDEnum unit, bool useDiamond)
        {
            //Check for all the creation condition, and then create units
            UnitData uData = UnitData.Get(unit);
            // Single-unit form of CreateAllUnit, with the same ordered checks. It queues one entry
            // and sends no server request itself.
            UnitLevelData uLevelD = UnitLevelData.Get(unit, m_data.m_allUnitsLevel[unit]);
            int uPopulation = 0;
            if (uData != null)
            {
                uPopulation = Mathf.Clamp(uData.Population, 1, 100);
            }
            int uCost = 0;
            if (uLevelD != null)
            {
                uCost = UtilConfig.Cost(uLevelD);
            }
            //Only use in case of Resource Not Enough
            valriren.UI.BuyResourceItem buyResItem = null;
            
            CreateUnitResult result = CreateUnitResult.Success;
            //If the leader is locked
            if (!m_data.m_leadersForce.ContainsKey(leader) || !m_data.m_leadersForce[leader].IsActived || !m_data.m_allLeadersLevel.ContainsKey(leader) || m_data.m_allLeadersLevel[leader] <= 0)
            {
                result = CreateUnitResult.InvalidLeader;
            }//If the unit is locked
            else if (!m_data.m_allUnitsLevel.ContainsKey(unit) || m_data.m_allUnitsLevel[unit] <= 0)
            {
                result = CreateUnitResult.InvalidUnit;
            }
            else if (m_data.m_creatingUnitsleaders.Count >= m_data.MaxLeaderQueueCount && !m_data.m_creatingUnitsleaders.Contains(leader))
            {
                result = CreateUnitResult.TooManyLeaders;
            }
            else if (m_data.m_leadersForce[leader].UnitsIfFinishedCreating.Count >= MilitaryAssignmentMgr.MAX_UNIT_KIND
                && !m_data.m_leadersForce[leader].UnitsIfFinishedCreating.ContainsKey(unit))
            {
                result = CreateUnitResult.TooManyUnitKinds;
            }
            else if (m_data.m_leadersForce[leader].AvailablePopulation < uPopulation)
            {
                result = CreateUnitResult.NotEnoughPopulation;
            }
            else
            {
                // Short of crystal: with diamonds allowed and enough of them, the unit is queued,
                // crystal is set to 0 and the diamond price of the shortfall is deducted. Crystal
                // 30 at uCost 50 prices a shortfall of 20.
                if (GameMgr.Data.userAsset.crystal < uCost)
                {
                    result = CreateUnitResult.NotEnoughResource;
                    buyResItem = new valriren.UI.BuyResourceItem(ResourceType.Crystal, uCost - GameMgr.Data.userAsset.crystal);

                    int diamondCostValue = UtilDiamond.CostOfRes(ResourceType.Crystal, uCost - GameMgr.Data.userAsset.crystal);
                    if (useDiamond && diamondCostValue <= GameMgr.Data.userAsset.diamond)
                    {
                        result = CreateUnitResult.Success;

                        float endTimeValue = ServerTimeMgr.GetServerTime();
                        float time = uLevelD.Time;
                        if (this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count > 0)
                        {
                            endTimeValue = m_data.m_leadersForce[leader].m_creatingUnitsQueue[m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count - 1].m_endTime;
                        }
                        CreatingUnitInfo creatingU = new CreatingUnitInfo();
                        creatingU.m_unitID = unit;
                        // Same end-time chaining as the batch paths: the entry ends time after the
                        // last queued end, or after server time when the queue is empty.
                        creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);

                        this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Add(creatingU);
                        
                        GameMgr.Data.userAsset.crystal = 0;
                        GameMgr.Data.userAsset.diamond -= diamondCostValue;
                    }
                }
                else
                {
                    float endTimeValue = ServerTimeMgr.GetServerTime();
                    float time = uLevelD.Time;
                    if (this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count > 0)
                    {
                        endTimeValue = m_data.m_leadersForce[leader].m_creatingUnitsQueue[m_data.m_leadersForce[leader].m_creatingUnitsQueue.Count - 1].m_endTime;
                    }
                    CreatingUnitInfo creatingU = new CreatingUnitInfo();
                    creatingU.m_unitID = unit;
                    creatingU.m_endTime = Mathf.CeilToInt(endTimeValue + time);

                    this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Add(creatingU);

                    GameMgr.Data.userAsset.crystal -= uCost;
                }
            }

            // On success OnCrystalChanged receives -uCost, whether the unit was paid with crystal
            // or through the diamond path.
            if (result != CreateUnitResult.Success)
            {
                m_ui.CreateUnitFailedReason(result, buyResItem, unit);
            }
            else
            {
                m_ui.OnAssignedUnitChanged(leader, unit);
                m_ui.OnCrystalChanged(-uCost);
            }
            return result;
        }

        private bool DestroyUnit(TeamLeaderID leader, UnitIDEnum unit)
        {
            bool success = false;
            // The unit must exist in m_curAssignedUnits too, or the indexer below throws.
            // ClearUnit meets this because it only passes keys taken from that dictionary.
            if (this.m_data.m_leadersForce.ContainsKey(leader) && this.m_data.m_allUnitsLevel.ContainsKey(unit))
            {
                LeaderMilitaryData leaderM = m_data.m_leadersForce[leader];
                if (leaderM.m_curAssignedUnits[unit] > 0)
                {
                    UnitLevelData uLevelD = UnitLevelData.Get(unit, m_data.m_allUnitsLevel[unit]); 
                    //Destroy equipment （Reclaim）
                    GameMgr.Data.userAsset.crystal += UtilConfig.Cost(uLevelD);
                    this.m_data.m_leadersForce[leader].m_curAssignedUnits[unit]--;
                    // A kind whose count reaches 0 is removed from the dictionary instead of being
                    // kept with a count of 0.
                    if (leaderM.m_curAssignedUnits[unit] == 0)
                    {
                        leaderM.m_curAssignedUnits.Remove(unit);
                    }

                    m_ui.OnAssignedUnitChanged(leader, unit);
                    m_ui.OnCrystalChanged(UtilConfig.Cost(uLevelD));
                    success = true;
                }
            }
            return success;
        }

        private bool CancelCreateUnit(TeamLeaderID leader, UnitIDEnum unit)
        {
            bool success = false;
            if (this.m_data.m_leadersForce.ContainsKey(leader) && this.m_data.m_allUnitsLevel.ContainsKey(unit))
            {
                LeaderMilitaryData leaderM = m_data.m_leadersForce[leader];
                // The refund and crystal notice follow this count check alone. success becomes
                // true only if a queue entry of this unit is actually found and removed.
                if (leaderM.m_creatingUnits[unit] > 0)
                {
                    UnitLevelData uLevelD = UnitLevelData.Get(unit, m_data.m_allUnitsLevel[unit]);
                    //Destroy equipment （Reclaim）
                    GameMgr.Data.userAsset.crystal += UtilConfig.Cost(uLevelD);
                    m_ui.OnCrystalChanged(UtilConfig.Cost(uLevelD));

                    // Scans from the end. Every entry visited, up to and including the last entry
                    // of this unit, loses floor(time) from its end time. For example, [A@1030,
                    // B@1080] cancelling A with time 30 leaves [B@1050].
                    for (int i = leaderM.m_creatingUnitsQueue.Count - 1; i >= 0; i--)
                    {
                        leaderM.m_creatingUnitsQueue[i].m_endTime -= Mathf.FloorToInt(uLevelD.Time);
                        if (leaderM.m_creatingUnitsQueue[i].m_unitID == unit)
                        {
                            leaderM.m_creatingUnitsQueue.RemoveAt(i);
                            success = true;
                            break;
                        }
                    }

                    m_ui.OnAssignedUnitChanged(leader, unit);
                }
            }
            return success;
        }

        private bool CreateUnitImmediately(TeamLeaderID leader)
        {
            bool success = false;
            if (this.m_data.m_leadersForce.ContainsKey(leader))
            {
                // The finish price comes from the leader's remaining time, rounded up first. 90.2
                // is priced as 91 by UtilDiamond.CostOfTime.
                float timeleft = m_data.m_leadersForce[leader].TimeLeft;
                if (timeleft > 0)
                {
                    int diamondCost = UtilDiamond.CostOfTime(Mathf.CeilToInt(timeleft));
                    if (diamondCost > GameMgr.Data.userAsset.diamond)
                    {
                        // Insufficient diamonds are reported to the UI and the method returns
                        // false, so no FinishUnitsRequest follows.
                        CreateUnitResult result = CreateUnitResult.NotEnoughDiamond;
                        m_ui.CreateUnitFailedReason(result, null, UnitIDEnum.None);
                    }
                    else
                    {
                        List<UnitIDEnum> changedUnits = new List<UnitIDEnum>();
                        GameMgr.Data.userAsset.diamond -= diamondCost;
                        // Adds every in-progress count from m_creatingUnits into
                        // m_curAssignedUnits, creating a key for any new kind. The queue is
                        // cleared only after all counts have been copied.
                        foreach (UnitIDEnum unit in m_data.m_leadersForce[leader].m_creatingUnits.Keys)
                        {
                            if (!changedUnits.Contains(unit))
                            {
                                changedUnits.Add(unit);
                            }

                            if (m_data.m_leadersForce[leader].m_curAssignedUnits.ContainsKey(unit))
                            {
                                m_data.m_leadersForce[leader].m_curAssignedUnits[unit] += m_data.m_leadersForce[leader].m_creatingUnits[unit];
                            }
                            else
                            {
                                m_data.m_leadersForce[leader].m_curAssignedUnits.Add(unit, m_data.m_leadersForce[leader].m_creatingUnits[unit]);
                            }
                        }
                        this.m_data.m_leadersForce[leader].m_creatingUnitsQueue.Clear();
                        m_ui.OnDiamondChanged(-diamondCost);

                        foreach (UnitIDEnum units in changedUnits)
                        {
                            m_ui.OnAssignedUnitChanged(leader, units);
                        }
                        // Diamond deduction, queue clear and UI notices have all happened by this
                        // point. The caller sends the server request only on this true result.
                        success = true;
                    }
                }
            }
            return success;
        }
        #endregion//end private

        /// <summary>
        /// The balance is read when the request is built, so it reflects deductions made just
        /// before the call. Game gets null for both remaining arguments, and nothing in this class
        /// reads a reply.
        /// </summary>
        void CreateUnitReq(TeamLeaderID l, UnitIDEnum u)
        {
            var req = new valriren.GameServer.TrainUnitRequest()
            {
                teamLeaderId = (int)l,
                unitId = (int)u,
                balance = GameMgr.Data.GetBalance(),
            };

            ZenneRex.GameServerSDK.GameServerAPI.Client.Game( req, null, null);
        }

        /// <summary>
        /// Sends only the leader ID; the request carries no unit or balance.
        /// </summary>
        void CreateUnitByDefaultReq(TeamLeaderID l)
        {
            var req = new valriren.GameServer.TrainUnitsByDefaultRequest()
            {
                teamLeaderId = (int)l,
            };

            ZenneRex.GameServerSDK.GameServerAPI.Client.Game(req, null, null);
        }

        /// <summary>
        /// Sent by ClearUnit only after CancelCreateUnit has removed an entry locally.
        /// </summary>
        void CancelCreateUnitReq(TeamLeaderID leader, UnitIDEnum unit)
        {
            var req = new valriren.GameServer.CancelUnitRequest()
            {
                teamLeaderId = (int)leader,
                unitId = (int)unit,
            };
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game(req, null, null);
        }

        /// <summary>
        /// Sent once per unit reclaimed by DestroyUnit, so a count of 3 sends three requests.
        /// </summary>
        void DestroyUnitReq(TeamLeaderID leader, UnitIDEnum unit)
        {
            var req = new valriren.GameServer.ReclaimUnitRequest()
            {
                teamLeaderId = (int)leader,
                unitId = (int)unit,
            };
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game(req, null, null);
        }

        void HandleDestroyUnitError(ZenneRex.GameServerSDK.GameServerError error)
        {
        }

        /// <summary>
        /// Sent only after CreateUnitImmediately has charged diamonds and moved the queued units
        /// locally.
        /// </summary>
        void CreateUnitImmediatelyReq(TeamLeaderID leader)
        {
            var req = new valriren.GameServer.FinishUnitsRequest()
            {
                teamLeaderId = (int)leader,
            };
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game(req, null, null);
        }

        /// <summary>
        /// For each leader, a request is sent only when some kind with a positive
        /// UnitsIfFinishedCreating count is missing from the defaults or exceeds them. With
        /// defaults {A:10}, holding {A:6} sends nothing, while {A:12} or {B:1} sends.
        /// </summary>
        void ChangeLeaderDefaultUnitsReq()
        {
            foreach (TeamLeaderID l in m_data.m_leadersForce.Keys)
            {
                LeaderMilitaryData leaderM = m_data.m_leadersForce[l];

                bool sameAsServerNow = true;
                foreach (var u in UnitStaticData.GetAllUnits())
                {
                    if (leaderM.UnitsIfFinishedCreating.ContainsKey(u) && leaderM.UnitsIfFinishedCreating[u] > 0)
                    {
                        bool isS = (leaderM.m_defaultAssignedUnits.ContainsKey(u)
                            && leaderM.UnitsIfFinishedCreating[u] <= leaderM.m_defaultAssignedUnits[u]);
                        if (!isS)
                        {
                            sameAsServerNow = false;
                            break;
                        }
                    }
                }

                if (!sameAsServerNow)
                {
                    var req = new valriren.GameServer.ChangeDefaultUnitsRequest()
                    {
                        teamLeaderId = (int)l,
                        defaultUnits = new List<GameServer.Models.TeamLeaderDefaultUnit>(),
                    };

                    // The request lists every kind with a positive count, not just the differing
                    // ones, with counts taken from UnitsIfFinishedCreating.
                    foreach (var u in UnitStaticData.GetAllUnits())
                    {
                        if (leaderM.UnitsIfFinishedCreating.ContainsKey(u) && leaderM.UnitsIfFinishedCreating[u] > 0)
                        {
                            var du = new GameServer.Models.TeamLeaderDefaultUnit()
                            {
                                id = (int)u,
                                count = leaderM.UnitsIfFinishedCreating[u],
                            };
                            req.defaultUnits.Add(du);
                        }
                    }

                    // sameAsServerNow becomes false only on a kind with a positive count, so the
                    // list holds at least that kind whenever this is reached.
                    if (req.defaultUnits.Count > 0)
                    {
                        ZenneRex.GameServerSDK.GameServerAPI.Client.Game(req, null, null);
                    }
                }
            }
        }
    }//end class
}//end namespace
