/*
 * Keeps one player's tactical teams in a dictionary keyed by integer id. It builds teams from
 * units found in the scene, from units it spawns, or from preset team configs, and drops a team
 * from the dictionary when that team reports its own destruction. Player input goes through the
 * Tactics* methods, which only wrap the current selection into commands handed to PvpEngine. A
 * separate set of methods (HoldOn, MoveAttack, ForceMove, FocusFire, Merge, Split) acts on teams
 * by id and passes orders to AITeamMgr. Touch drawing, speaker choice and command filtering all
 * share the selection state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 战术队管理
    /// </summary>
    public class TeamManager : PvpSyncBehaviour
    {
        /// <summary>
        /// Every team this manager tracks, keyed by the id it was registered under; AddTeam ignores
        /// a second team offered with an id already present.
        /// </summary>
        Dictionary<int, Team> mTeams;
        /// <summary>
        /// Last id handed out by NewId; RealAwake resets it to 0, so the first generated id is 1.
        /// </summary>
        int mIndex;

        /// <summary>
        /// Only players whose tag is not PlayerAI have this set, and InitPlayerTeam does nothing
        /// unless it is true.
        /// </summary>
        bool autoCreateTeamForUnit = true;

        /// <summary>
        /// Transform of the owning Player; every created team is parented under it.
        /// </summary>
        Transform mRoot;
        Player mPlayer;
        SpawnUnitComponent mSpawn;

        /// <summary>
        /// Becomes true once any preset team finishes its first put-in, and stays true.
        /// </summary>
        bool mHasTeamPutInBattle;

        //当前选中的道路
        private RoadSign m_currentRoad;

        /// <summary>
        /// Sets up the team store, the owning Player (found on the same GameObject) and the id
        /// counter before anything else uses them.
        /// </summary>
        protected override void RealAwake()
        {
            mTeams = new Dictionary<int, Team>();
            mPlayer = GetComponent<Player>();
            mRoot = mPlayer.transform;
            mIndex = 0;

            if (mPlayer && mPlayer.playerTag != PlayerTag.PlayerAI)
            {
                autoCreateTeamForUnit = true;
            }
            else
                autoCreateTeamForUnit = false;
        }

        void Start()
        {
            // Numbers any teams already registered; with none registered yet this leaves
            // everything unchanged.
            ResetTeamSeq();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        //增加一个编队
        void AddTeam(int id, Team t)
        {
            // A null team or an id already in use is silently dropped, so the first team
            // registered under an id keeps it.
            if (t == null || mTeams.ContainsKey(id))
                return;

            // Subscribing here lets a team remove itself from mTeams when it is destroyed;
            // RemoveTeam undoes this subscription.
            t.OnTeamDestroy += HandleOnTeamDestroy;
            mTeams.Add(id, t);
        }

        //删除一个编队（不销毁）
        void RemoveTeam(int id)
        {
            if (!mTeams.ContainsKey(id))
                return;

            Team t = mTeams[id];
            // The Unity bool check skips unsubscribing from a team object that has already been
            // destroyed, while the entry is still removed.
            if (t)
                t.OnTeamDestroy -= HandleOnTeamDestroy;
            mTeams.Remove(id);
        }
        /// <summary>
        /// Runs when a registered team raises OnTeamDestroy with its id; the team only leaves the
        /// dictionary, and nothing else is destroyed.
        /// </summary>
        void HandleOnTeamDestroy(int id)
        {
            RemoveTeam(id);
        }

        //获取某一个编队
        public Team GetTeam(int id)
        {
            // An unknown id returns null. When SiegeConfig.usePlayerCommand is set it also logs
            // the requested id with every current id, e.g. "request id = 7 , current id = 1,3,".
            if (!mTeams.ContainsKey(id))
            {
                if (SiegeConfig.usePlayerCommand)
                {
                    string str = string.Empty;
                    foreach (KeyValuePair<int, Team> kv in mTeams)
                    {
                        str += kv.Value.id.ToString() + ",";
                    }

                    UniLog.Log(string.Format("{0} GetTeam Fail, request id = {1} , current id = {2} ", mPlayer.playerTagStr, id, str));
                }

                return null;
            }

            return mTeams[id];
        }

        public int TeamCount
        {
            get
            {
                return mTeams.Count;
            }
        }

        /// <summary>
        /// Hands out the live dictionary, so callers see later additions and removals.
        /// </summary>
        public Dictionary<int, Team> AllTeams
        {
            get
            {
                return mTeams;
            }
        }

        /// <summary>
        /// Disbanding is left to the Team itself; this manager's entry goes away only through the
        /// OnTeamDestroy callback.
        /// </summary>
        public void DestroyTeam(Team t)
        {
            if (t)
                t.Disbanded();
        }

        public void DestroyTeam(int id)
        {
            if (!mTeams.ContainsKey(id))
                return;

            DestroyTeam(mTeams[id]);
        }

		//增加一个精灵组队
        private Team CreateTeam(List<Unit> units, bool bFormed, int id)
        {
            // A null or empty unit list creates nothing and returns null, and in that case the seq
            // numbers are not reset either.
            if (units == null || units.Count < 1)
                return null;

            // Team.Create receives the id chosen by the caller, and the team is registered under
            // that same id.
            Team t = Team.Create(units, bFormed, id, mPlayer);

            if (t)
            {
                t.transform.parent = mRoot;
                AddTeam(id, t);
            }

            // Renumbers the UI seq of all teams so the newly added one gets a number.
            ResetTeamSeq();

            return t;
        }

        public Team CreateEmptyTeam()
        {
            // Draws a fresh id from NewId, but registers the team under t.id as reported by the
            // team.
            Team t = Team.CreateEmpty(true, NewId, mPlayer);

            if (t)
            {
                t.transform.parent = mRoot;
                AddTeam(t.id, t);
            }
            return t;
        }

        private Team CreateTeam(List<Unit> units, bool bFormed)
        {
            // Each overload that reads NewId uses up one id, even if no team ends up being
            // created.
            return CreateTeam(units, bFormed, NewId);
        }

		public Team CreateTeam(List<Unit> units)
		{
			return CreateTeam(units, true, NewId);
		}

        /// <summary>
        /// Wraps a single unit into a one-element list so it goes through the list-based creation
        /// path.
        /// </summary>
        private Team CreateTeam(Unit u, bool bFormed, int id)
        {
            if (u == null)
                return null;

            List<Unit> list = new List<Unit>();
            list.Add(u);

            return CreateTeam(list, bFormed, id);
        }

        private Team CreateTeam(Unit u, int id)
        {
            return CreateTeam(u, false, id);
        }

        public Team CreateTeam(Unit u, bool bFormed)
        {
            return CreateTeam(u, bFormed, NewId);
        }

        public Team CreateTeam(Unit u)
        {
            return CreateTeam(u, false);
        }

        /// <summary>
        /// Pre-increments on every read, so two reads give two different ids (e.g. 1 then 2); ids
        /// are never reused within this manager.
        /// </summary>
        public int NewId
        {
            get
            {
                return ++mIndex;
            }
        }

        //自动设置team的序号
        void ResetTeamSeq()
        {
            // Goes through teams in dictionary order and numbers only those that have a UI from 1
            // upward; teams without a UI get no number and don't use one up.
            int nSeq = 0;
            foreach (KeyValuePair<int, Team> kv in mTeams)
            {
                Team t = kv.Value;
                if (t && t.UI)
                {
                    t.UI.Seq = ++nSeq;
                }
            }
        }

        //获取一个附近的Team
        public Team GetTeamNear(Team o)
        {
            // Returns the first other team within 500 units, following dictionary order; that team
            // is not necessarily the closest one.
            if (o == null)
                return null;

            Team rt = null;

            foreach (KeyValuePair<int, Team> kv in mTeams)
            {
                Team t = kv.Value;
                if (!t || t == o)
                    continue;
                if (o.IsNear(t, 500f))
                {
                    rt = t;
                    break;
                }
            }
            return rt;
        }

        //用场景中原始的战士编组
        protected void InitPlayerTeam()
        {
            // Runs only for a non-AI player with a Player component; AI players get no automatic
            // team.
            if (mPlayer == null || !autoCreateTeamForUnit) return;

            // Scans every Unit in the scene and keeps the ones this player owns and that are
            // marked to join a team. All of them go into a single formed team with a new id.
            Unit[] guys = FindObjectsOfType<Unit>() as Unit[];
            if (guys.Length <= 0)
                return;

            int nSize = guys.Length;
            List<Unit> _units = new List<Unit>();
            for (int i = 0; i < nSize; ++i)
            {
                Unit u = guys[i];
                if (ShouldJoinTeam(u))
                {
                    _units.Add(u);
                }
            }

            if (_units.Count > 0)
            {
                CreateTeam(_units, true, NewId);
            }
        }

        //判断某个战士是否应加入编组
        private bool ShouldJoinTeam( Unit u)
        {
            if (u == null)
                return false;

            // A unit without an owner is logged, and then the owner comparison below rejects it.
            if (u.playerOwner == null)
            {
                UniLog.Log(u.name + " playerOwner == null");
            }

            if (mPlayer != u.playerOwner)
                return false;

            return u.ShouldJoinTeam;
        }
        //获取默认的编队
        public Team defaultTeam
        {
            get
            {
                // Returns the first entry in the dictionary's enumeration order, or null when
                // there are no teams.
                if (mTeams.Count >= 1)
                {
                    foreach (KeyValuePair<int, Team> kv in mTeams)
                    {
                        return kv.Value;
                    }
                }
                return null;
            }
        }

        //是否全军覆没
        public bool teamAllDead
        {
            get
            {
                // Also true when there are no teams at all. Destroyed team objects are skipped, so
                // only a live team with units makes this false.
                foreach (KeyValuePair<int, Team> kv in mTeams)
                {
                    Team t = kv.Value;
                    if (!t)
                        continue;
                    if (t.HasUnits)
                        return false;
                }
                return true;
            }
        }

		/// <summary>
		/// Holds selected team ids, not Team references, so each use has to look the team up again
		/// through GetTeam and skip ids that have gone.
		/// </summary>
		BetterList<int> mSelectedTeams = new BetterList<int>();
		/// <summary>
		/// Units of every selected team, added in the order teams were selected; ClearSelectedTeams
		/// empties it together with mSelectedTeams.
		/// </summary>
		BetterList<Unit> mSelectedUnits = new BetterList<Unit>();

        /// <summary>
        /// Lets only one selected unit speak: the one whose type has the lowest priority number.
        /// With Chief (2) and Fighter (3) selected, the Chief speaks and the Fighter is muted.
        /// </summary>
        public void ResetAudioOnTeamChanged()
        {
             BetterList<Unit> totalUnits = SelectedUnits;
            
            Unit target = null;
            for (int i = 0; i < totalUnits.size; i++)
            {
                // The strict comparison keeps the earliest unit on ties; unmapped types rank
                // int.MaxValue, so they win only when no mapped type is selected.
                if (target == null || UnitDubPriorityMap.GetPriority(target.unitID) > UnitDubPriorityMap.GetPriority(totalUnits[i].unitID))
                {
                    target = totalUnits[i];
                }
            }
            
            // Every selected unit gets an explicit on or off, so a unit that spoke for the
            // previous selection is turned off now.
            for (int i = 0; i < totalUnits.size; i++)
            {
                totalUnits[i].EnableUnitSpeak(target == totalUnits[i]);
            }
        }

		List<AITeam> GetAITeams(int[] teamId)
		{
			// Null or empty input gives null rather than an empty list. Ids with no team, or teams
			// without AI, are left out of the result.
			if (teamId == null || teamId.Length <= 0)
				return null;

			List<AITeam> l = new List<AITeam>();
			for (int i = 0, cnt = teamId.Length; i < cnt; ++i)
			{
				Team t = GetTeam(teamId[i]);
				if (t && t.AI != null)
					l.Add(t.AI);
			}
			return l;
		}

        void SetTeamsCommand(int[] teamId)
        {
            if (teamId == null || teamId.Length <= 0)
                return;

            // Calls addCommandID on each listed team before its AI command is sent.
            for (int i = 0, cnt = teamId.Length; i < cnt; ++i)
            {
                Team t = GetTeam(teamId[i]);
                // Skips an id that is no longer in mTeams, because GetTeam returns null for unknown
                // ids.
                if (t)
                    t.addCommandID();
            }
        }

		public void HoldOn(int[] teamId)
		{
            SetTeamsCommand(teamId);
			// The command ids are bumped even when AITeamMgr has no instance and no order is sent.
			AITeamMgr ai = AITeamMgr.GetInstance();
			if (ai != null)
			{
                ai.Command(GetAITeams(teamId), new TeamCommand_Hold());

            }
		}

		public void MoveAttack(int[] teamId, Vector3 targetPosition)
		{
            SetTeamsCommand(teamId);
			AITeamMgr ai = AITeamMgr.GetInstance();
			if (ai != null)
            {
				ai.Command(GetAITeams(teamId), new TeamCommand_MoveAttack(targetPosition));
            }
		}

		public void ForceMove(int[] teamId, Vector3 targetPosition)
		{
            SetTeamsCommand(teamId);
			AITeamMgr ai = AITeamMgr.GetInstance();
			if (ai != null)
			{
				ai.Command(GetAITeams(teamId), new TeamCommand_ForceMove(targetPosition));
			}
		}

		public void FocusFire(int[] teamId, BaseUnit target)
		{
            SetTeamsCommand(teamId);
			AITeamMgr ai = AITeamMgr.GetInstance();
			if (ai != null)
			{
				// Converts the target to a Component to pass its GameObject, so the target has to
				// be a Component.
				ai.Command(GetAITeams(teamId), new TeamCommand_ForceAttack((target as Component).gameObject));
			}
		}

        //把若干个Team合并成一个Team
		public void Merge(int to, int[] teams)
		{
			// Does nothing when the destination team is missing. Source ids equal to the
			// destination or not found are skipped one by one.
			Team tt = GetTeam(to);
			if (tt == null)
				return;
            
            //被合并的team将会被销毁
            foreach (int teamId in teams)
            {
                if (teamId == to)
                    continue;
                Team f = GetTeam(teamId);
                if (f == null || f == tt)
                    continue;
                // Each source team's units are merged into the destination before that source is
                // disbanded.
                tt.Merge(f);
                DestroyTeam(f);
            }

            // Ends with only the merged team selected and the seq numbers redone.
            SelectOneTeam(tt);
            ResetTeamSeq();
		}

        /// <summary>
        /// The listed teams are disbanded first, then the unit lists are formed into new teams with
        /// fresh ids; the inner group becomes the selection.
        /// </summary>
        public void Split(int[] teams, List<Unit> inner, List<Unit> outter)
        {
            DestroyTeams(teams);
            TeamCreate(inner, outter);
        }

        void TeamCreate(List<Unit> inner, List<Unit> outter)
		{
			// The inner group is created first, so when both are given it gets the lower new id.
			if (inner != null && inner.Count > 0)
			{
				Team t = CreateTeam(inner);
                SelectOneTeam(t);
			}

			if (outter != null && outter.Count > 0)
			{
				CreateTeam(outter);
			}
        }

		void DestroyTeams(int[] list)
		{
			if (list == null)
				return;

			// Ids missing from mTeams are skipped by DestroyTeam(int).
			for (int i = 0, cnt = list.Length; i < cnt; ++i)
			{
				DestroyTeam(list[i]);
			}
		}

        /// <summary>
        /// Maps a caller-supplied string key to the id of the team last created under that key.
        /// </summary>
        Dictionary<string, int> mCmdTeams = new Dictionary<string, int>();
        //增加一个精灵组队
        public void CreateTeam(List<Unit> units, bool bFormed, string cmdKey)
        {
            // A repeated key is overwritten so it points to the newest team; the earlier team
            // stays registered.
            if (mCmdTeams.ContainsKey(cmdKey))
            {
                mCmdTeams.Remove(cmdKey);
            }
            Team t = CreateTeam(units, bFormed);
            mCmdTeams.Add(cmdKey, t.id);
        }

		public Team GetTeam(string cmdKey)
		{
			if (!mCmdTeams.ContainsKey(cmdKey))
				return null;

			// Resolves through the integer id, so this returns null once that team has left
			// mTeams, even while the key is still mapped.
			return GetTeam(mCmdTeams[cmdKey]);
		}

        //放入预设的Team
        public void PutInTeam(int teamIndex, Vector3 pos)
        {
            // Does nothing while the slot's config is missing or cooling down. A slot not yet put
            // in is placed at pos; later calls reinforce the existing team at its current position
            // instead.
            TeamLeaderInBattle config = mPlayer.GetTeamLeaderInBattle(teamIndex);

            if (config == null || config.IsCD)
                return;

            if (config.putIn)
            {
                if (config == null)
                    return;

                if (config.team == null)
                    return;

                // Reinforcement also needs enough energy for config.Cost; the coroutine checks
                // this again before it charges.
                if (mPlayer.GetEnergy() < config.Cost)
                    return;

                //每次都弥补上N个损失的战士！
                StartCoroutine(ReinforcementTeam(config));
            }
            else
            {
                //第一次放入
                StartCoroutine(FirstPutIn(config, pos));
            }
        }

        //第一次放入
        IEnumerator FirstPutIn(TeamLeaderInBattle tl, Vector3 pos)
        {
            if (tl == null)
                yield break;

            // Holding IsCD for the whole coroutine makes PutInTeam ignore this slot while its
            // units are still spawning one by one.
            tl.IsCD = true;

            UnitIDEnum[] UnitIDs = tl.GetUnitsArray();
            List<Unit> units = new List<Unit>();
            
            // A config with no unit types still yields a registered, empty team, so the slot
            // counts as put in.
            if (UnitIDs == null || UnitIDs.Length <= 0)
            {
                tl.team = CreateEmptyTeam();
            }
            else
            {
                // Waits until every unit has spawned (about 0.1 s apart) before they are grouped
                // into one formed team.
                yield return StartCoroutine(PutInUnits(UnitIDs, pos, units));

                tl.team = CreateTeam(units);
            }

            if (tl.team != null)
            {
                tl.team.UI.SetTeamConfig(tl, pos);
            }

            tl.IsCD = false;
            // From here on the slot is marked as put in, so later PutInTeam calls take the
            // reinforcement path.
            tl.putIn = true;

            tl.RecordInitUnits();

            OnTeamFirstPutIn(tl.teamleader);

            mHasTeamPutInBattle = true;

            // Starts the reinforcement counter at zero once the team is first on the field.
            tl.teamleader.TimesOfReinforcement = 0;
        }

        //每次都弥补上N个损失的战士
        IEnumerator ReinforcementTeam(TeamLeaderInBattle config)
        {
            if (config == null)
                yield break;

            if (config.team == null)
                yield break;

            if (mPlayer.GetEnergy() < config.Cost)
                yield break;

            config.IsCD = true;

            Team t = config.team;

            Vector3 pos = t.CurrentPosition;

            // Only unit types the team has lost are respawned, around the team's current position.
            UnitIDEnum[] UnitIDs = t.GetLostUnits();

            // Energy is charged and the counter incremented only when there is something to
            // replace. With no losses the coroutine still runs to the end with an empty list.
            if (UnitIDs != null && UnitIDs.Length > 0)
            {
                mPlayer.AddEnergy(-config.Cost);
                config.teamleader.TimesOfReinforcement += 1;
            }

            List<Unit> units = new List<Unit>();

            yield return StartCoroutine(PutInUnits(UnitIDs, pos, units));

            t.AddUnits(units);

            config.teamleader.ReinforceUnits(units);

            config.IsCD = false;
        }

        /// <summary>
        /// Spawns one unit per id around pos on a square grid and appends each spawned unit to the
        /// caller's list; a failed spawn is skipped.
        /// </summary>
        IEnumerator PutInUnits(UnitIDEnum[] UnitIDs, Vector3 pos, List<Unit> units)
        {
            if (UnitIDs == null || UnitIDs.Length <= 0)
                yield break;

            //打乱顺序
            int n = UnitIDs.Length;
            // Builds the slot indices 0..n-1 and swaps each position with a random one. _seq stays
            // a permutation, so every grid slot is used exactly once.
            int[] _seq = new int[n];
            for (int i = 0; i < n; i++)
            {
                _seq[i] = i;
            }

            for (int i = 0; i < n; i++)
            {
                int r = PseudoRandom.Range(0, n);
                int t = _seq[r];
                _seq[r] = _seq[i];
                _seq[i] = t;
            }

            
            // The grid side is ceil(sqrt(n)), so n = 5 gives a 3x3 grid with 80 units between
            // slots.
            int len = Mathf.CeilToInt(Mathf.Sqrt(n));

            float space = 80;
            // Moving pos by half the grid width means slots are measured back from one corner.
            // With len 3 this adds 120, so slot 0 lands at +80,+80, slot 2 at -80,+80 and slot 3
            // at +80,0 from the requested point.
            pos.x += len * 0.5f * space;
            pos.y += len * 0.5f * space;
            Vector3 uPos = pos;
            for (int i = 0; i < n; ++i)
            {
                //排队的顺序，方便以后AI扩展使用
                uPos.x = pos.x - (_seq[i] % len + 0.5f) * space;
                uPos.y = pos.y - (_seq[i] / len + 0.5f) * space;

                Unit u = SpawnUnitManager.Spawn(UnitIDs[i], uPos, mPlayer.playerTagStr);
                if (u)
                {
                    units.Add(u);
                }
                // Waits 0.1 s after each spawn, so n units take about n * 0.1 s to appear.
                yield return new WaitForSeconds(0.1f);
            }
        }

        //创建某种类型的战士
        public void CreateUnit(UnitIDEnum unitId)
        {
            // Looks up the spawner lazily; if none is found, this logs an error and spawns
            // nothing.
            checkSpawn();

            if (mSpawn)
            {
                Unit u = mSpawn.SpawnUnit(unitId);
                if (u)
                {
                    u.RaiseUnitEvent(UnitEvent.PlayerCreateAction);

                    // Every created unit gets its own formed team with a new id.
                    CreateTeam(u, true);
                }

                // Invoked even when the spawn returned null, so listeners must handle a null unit.
                OnUnitCreated(u);
            }
            else
            {
                UniLog.LogError("Player[" + mPlayer.playerTagStr + "] SpawnUnitComponent not Found !!!");
            }
        }

        public Action<Unit> OnUnitCreated = delegate { };
        public Action<TeamLeader> OnTeamFirstPutIn = delegate { };

        public bool HasTeamPutInBattle
        {
            get { return mHasTeamPutInBattle; }
        }

        public Action<bool, Vector3> OnShowRoadUI = delegate { };

        /// <summary>
        /// Keeps the first spawner found. In TeamLeaderMode it comes from a child of this object,
        /// otherwise from the player's base building; while nothing is found the lookup is retried
        /// on each call.
        /// </summary>
        void checkSpawn()
        {
            if (mSpawn != null)
                return;

            if (!UI_Mode.TeamLeaderMode)
            {
                if (mPlayer && mPlayer.baseBuilding)
                {
                    mSpawn = mPlayer.baseBuilding.spawn;
                }
            }
            else
            {
                mSpawn = GetComponentInChildren<SpawnUnitComponent>();
            }
        }

        //设置当前的道路
        public RoadSign CurrentRoad
        {
            get
            {
                return m_currentRoad;
            }
            set
            {
                // Assigning the same road again fires nothing. A change hides the UI at the old
                // road's position and then shows it at the new one.
                if (m_currentRoad != value)
                {
                    if(m_currentRoad)
                        OnShowRoadUI(false, m_currentRoad.unitTransform.position);

                    m_currentRoad = value;
                    if(m_currentRoad)
                        OnShowRoadUI(true, m_currentRoad.unitTransform.position);
                }
            }
        }

        public Vector3 GatherPosition
        {
            get
            {
                // Without a current road this returns the world origin.
                if (CurrentRoad)
                {
                    return CurrentRoad.unitTransform.position;
                }
                else
                    return Vector3.zero;
            }
        }

        BaseUnit mCurrentUnit;

        /// <summary>
        /// Swapping the current unit deselects the old one and moves the event subscription to the
        /// new one. A selection highlight appears only when the new unit allows it on touch.
        /// </summary>
        public BaseUnit CurrentUnit
        {
            get
            {
                return mCurrentUnit;
            }
            set
            {
                if (mCurrentUnit != value)
                {
                    if (mCurrentUnit)
                    {
                        mCurrentUnit.OnSelected(false);
                        mCurrentUnit.UnitEventCallback -= HandleOnUnitEvent;
                    }

                    mCurrentUnit = value;

                    if (mCurrentUnit)
                    {
                        if(mCurrentUnit.ShowSelectOnTouch)
                            mCurrentUnit.OnSelected(true);

                        mCurrentUnit.UnitEventCallback += HandleOnUnitEvent;
                    }
                }
            }
        }

        void HandleOnUnitEvent(UnitEventInfo info)
        {
            // Reacts only to the unit that is selected right now. Its death or destruction clears
            // the selection through the setter, which also unsubscribes.
            if (info.sender != CurrentUnit)
                return;

            if(info.unitEvent == UnitEvent.UnitDead
                || info.unitEvent == UnitEvent.UnitDestroy)
            {
                CurrentUnit = null;
            }
        }

        public void ClearSelectUnit()
        {
            CurrentUnit = null;
        }

        #region Touch Control

        public void ClearLine()
        {
            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI)
                    t.UI.ClearLine();
            }
        }

        public void DrawLine(Vector2 touchPos)
        {
            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI)
                    t.UI.DrawLine(touchPos);
            }
        }

        public void DragTeams(bool isDragging)
        {
            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI)
                    t.UI.IsDragFromMe = isDragging;
            }
        }

        /// <summary>
        /// With bCheck set, a team that is already selected keeps the current selection untouched;
        /// otherwise it falls through to a full reselect.
        /// </summary>
        public void SelectOneTeam(Team t, bool bCheck)
        {
            if (t == null)
                return;

            if (bCheck)
            {
                if (mSelectedTeams.Contains(t.TeamId))
                    return;
            }

            SelectOneTeam(t);
        }

        public void SelectOneTeam(Team t)
        {
            // A team that cannot take tactics touches leaves the existing selection untouched.
            // Otherwise the selection is replaced by this single team and its units, and the
            // speaker is chosen again.
            if (t && t.UI && t.UI.CanTouchTactics)
            {
                ClearSelectedTeams();
                mSelectedTeams.Add(t.TeamId);
                t.UI.OnSelected();
                CacheSelectedTeamUnits(t);

                ResetAudioOnTeamChanged();
            }
        }

        public void SelectOneMoreTeam(Team t)
        {
            if (t && t.UI && t.UI.CanTouchTactics)
            {
                // Adds to the selection without clearing it, and ignores a team that is already
                // selected.
                if (mSelectedTeams.Contains(t.TeamId) == false)
                {
                    mSelectedTeams.Add(t.TeamId);
                    t.UI.OnSelected();
                    CacheSelectedTeamUnits(t);
                }
            }
        }

        public void SelectTeamsNear(Team ft)
        {
            ClearSelectedTeams();
            // Fills the selection with the starting team plus every team reachable through a chain
            // of teams each within 500 units of the last. That starting id is added even when its
            // UI cannot take touches, but only teams that can are marked and have their units
            // cached.
            GetTeamsSpreadly(ft, 500f, ref mSelectedTeams);

            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI && t.UI.CanTouchTactics)
                {
                    t.UI.OnSelected();
                    CacheSelectedTeamUnits(t);
                }
            }

            ResetAudioOnTeamChanged();
        }

        /// <summary>
        /// Recursive flood fill: with A-B and B-C each 400 apart but A-C 800 apart, starting at A
        /// collects A, B and C. The Contains check stops a team from being visited twice.
        /// </summary>
        void GetTeamsSpreadly(Team ft, float range, ref BetterList<int> results)
        {
            if (ft == null)
                return;

            List<Team> myNear = new List<Team>();
            GetTeamsInRange(ft, range, ref myNear);

            results.Add(ft.TeamId);

            foreach (Team t in myNear)
            {
                if (t && t.UI && t.UI.CanTouchTactics)
                {
                    if (results.Contains(t.TeamId))
                        continue;

                    GetTeamsSpreadly(t, range, ref results);
                }
            }
        }

        void GetTeamsInRange(Team ft, float range, ref List<Team> results)
        {
            if (ft == null)
                return;

            foreach (Team t in mTeams.Values)
            {
                // Lists only other, still-existing teams whose UI accepts tactics and that are
                // within range of ft.
                if (t && t != ft && t.UI && t.UI.CanTouchTactics && ft.IsNear(t, range))
                {
                    results.Add(t);
                }
            }
        }

        /// <summary>
        /// Deselects the UI of each team that still exists, then empties both the id list and the
        /// unit cache.
        /// </summary>
        public void ClearSelectedTeams()
        {
            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI)
                    t.UI.OnDeselected();
            }

            mSelectedTeams.Clear();
            mSelectedUnits.Clear();
        }

        void CacheSelectedTeamUnits(Team t)
        {
            // Units are appended without a duplicate check, and destroyed units in the team list
            // are skipped.
            List<Unit> units = t.TeamUnits;
            foreach (var u in units)
            {
                if (u)
                    mSelectedUnits.Add(u);
            }
        }
        BetterList<Unit> SelectedUnits
        {
            get { return mSelectedUnits; }
        }

        /// <summary>
        /// 编队合并
        /// </summary>
        public void TacticsMerge(Team t)
        {
            // Reselects the cluster around t and asks for every team in it to be merged into t at
            // t's current UI position.
            SelectTeamsNear(t);
            TacticsMerge(t.TeamId, mSelectedTeams.ToArray(), t.UI.CurrentPosition);
        }

        public void TacticsMerge(int toTeamId, int[] teams, Vector3 pos)
        {
            //触发到指定接口
            PvpEngine.CollectCommand(new CommandTeamMerge(mPlayer.id, toTeamId, teams, pos));
        }

        /// <summary>
        /// 编队分开
        /// </summary>
        public void TacticsCreate(List<Unit> units)
        {
            //触发到指定接口
            PvpEngine.CollectCommand(new CommandTeamCreate(mPlayer.id, CommandUtil.UnitsToIDs(units)));
        }

        public void TacticsCreateUnit(UnitIDEnum unitId)
        {
            PvpEngine.CollectCommand(new CommandPlayerCreateUnit(mPlayer.id, unitId));
        }

        public void TacticsPutInTeam(int index, Vector3 pos)
        {
            PvpEngine.CollectCommand(new CommandTeamPutIn(mPlayer.id, index, pos));
        }

        public void TacticsHoldOn()
        {
            // Array.Clone gives the command its own copy of the selected ids, separate from the
            // array ToArray returned.
            PvpEngine.CollectCommand(new CommandTeamHoldOn(mPlayer.id, mSelectedTeams.ToArray().Clone() as int[]));
        }
        public void TacticsForceMove(Vector3 pos)
        {
            TacticsForceMove(pos, true);
        }

        public void TacticsForceMove(Vector3 pos, bool toShow)
        {
            // With nothing selected, it can show the 'none' arrow and sends nothing. Otherwise the
            // move arrow is shown before filtering, so a filtered repeat still gets visual
            // feedback.
            if (mSelectedTeams.size <= 0)
            {
                if (toShow)
                    MouseArrow.show(MouseArrowType.none, pos);
                return;
            }
            else
            {
                if(toShow)
                    MouseArrow.show(MouseArrowType.move, pos);

                if (ShouldIgnorCommand(UnitCommandType.ForceMove, pos))
                    return;

                PvpEngine.CollectCommand(new CommandTeamForceMove(mPlayer.id, mSelectedTeams.ToArray().Clone() as int[], pos));

                // Marks the target point on each selected team's UI only after a command was
                // actually queued.
                ShowMoveStatusInMiniMap(pos);
            }
        }

        public void TacticsMoveAttack(Vector3 pos)
        {            
            if (mSelectedTeams.size <= 0)
            {
                MouseArrow.show(MouseArrowType.none, pos);
                return;
            }
            else
            {
                MouseArrow.show(MouseArrowType.attack, pos);

                if (ShouldIgnorCommand(UnitCommandType.MoveAttack, pos))
                    return;

                PvpEngine.CollectCommand(new CommandTeamMoveAttack(mPlayer.id, mSelectedTeams.ToArray().Clone() as int[], pos));

                ShowMoveStatusInMiniMap(pos);
            }
        }

        public void TacticsFocusFire(BaseUnit tar)
        {
            // Does nothing without a selection. A filtered command leaves the team UI targets
            // unchanged.
            if (mSelectedTeams.size > 0)
            {
                if (ShouldIgnorCommand(UnitCommandType.ForceAttack, tar))
                    return;

                PvpEngine.CollectCommand(new CommandTeamForceAttack(mPlayer.id, mSelectedTeams.ToArray().Clone() as int[], tar));

                ShowMoveStatusInMiniMap(tar.unitTransform.position);
            }
        }

        void ShowMoveStatusInMiniMap(Vector3 pos)
        {
            foreach (int id in mSelectedTeams)
            {
                Team t = GetTeam(id);
                if (t && t.UI)
                {
                    t.UI.SetTarget(pos);
                }
            }
        }

        #endregion

        /// <summary>
        /// Selection as it was at the last command that passed the filter, used to tell whether the
        /// player has since picked different teams.
        /// </summary>
        BetterList<int> mLastSelectedTeams = new BetterList<int>();

        void CachedLastSelectedTeams()
        {
            mLastSelectedTeams.Clear();
            for (int i = 0, size = mSelectedTeams.Count; i < size; ++i)
            {
                mLastSelectedTeams.Add(mSelectedTeams[i]);
            }
        }

        bool DiffSelectedTeams()
        {
            // Order matters: the same ids in a different order count as a changed selection.
            if (mLastSelectedTeams.Count != mSelectedTeams.Count)
                return true;

            for (int i = 0, size = mSelectedTeams.Count; i < size; ++i)
            {
                if (mSelectedTeams[i] != mLastSelectedTeams[i])
                    return true;
            }
            return false;
        }

        TouchFiltration mTouchFilter;

        private bool ShouldIgnorCommand(UnitCommandType type, Vector3 pos)
        {
            return ShouldIgnorCommand(type, pos, null);
        }

        private bool ShouldIgnorCommand(UnitCommandType type, UnityEngine.Object target)
        {
            return ShouldIgnorCommand(type, Vector3.zero, target);
        }

        private bool ShouldIgnorCommand(UnitCommandType type, Vector3 pos, UnityEngine.Object target)
        {
            // Created lazily with arguments 1f and 32 on the first command that needs filtering.
            if(mTouchFilter == null)
                mTouchFilter = new TouchFiltration(1f, 32);

            // A command is dropped only when the filter rejects it and the selection has not
            // changed. A changed selection always lets it through, and each accepted command
            // becomes the new baseline.
            bool toIgnor = mTouchFilter.ShouldIgnorCommand(type, pos, target) && !DiffSelectedTeams();
            if (!toIgnor)
            {
                CachedLastSelectedTeams();
            }
            
            return toIgnor;
        }
    }

    /// <summary>
    /// Ranks unit types for voice playback; a lower number wins, and types not listed rank
    /// int.MaxValue.
    /// </summary>
    public static class UnitDubPriorityMap
    {
        public static int GetPriority(UnitIDEnum unitID)
        {
            int nRet = int.MaxValue;
            if (m_priority.ContainsKey(unitID))
            {
                nRet = m_priority[unitID];
            }

            return nRet;
        }

        static Dictionary<UnitIDEnum, int> m_priority;
        /// <summary>
        /// Fills the table once before first use; the ranks run 1 to 9 with no repeats.
        /// </summary>
        static UnitDubPriorityMap()
        {
            m_priority = new Dictionary<UnitIDEnum, int>();
            m_priority.Add(UnitIDEnum.UU_TrialXmen, 1);
            m_priority.Add(UnitIDEnum.UU_Chief, 2);
            m_priority.Add(UnitIDEnum.UU_Fighter, 3);
            m_priority.Add(UnitIDEnum.UU_Destroyer, 4);
            m_priority.Add(UnitIDEnum.UU_Dissimilar, 5);
            m_priority.Add(UnitIDEnum.UU_WallE, 6);
            m_priority.Add(UnitIDEnum.UU_Crab, 7);
            m_priority.Add(UnitIDEnum.UU_Repair,8);
            m_priority.Add(UnitIDEnum.UU_Mitrailleur, 9);
        }
    }
}
