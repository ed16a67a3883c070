/*
 * Creates, tracks and removes defense teams for outposts and for individual units, and shows
 * edit-mode or battle-mode objects depending on the game type. Each team is a GameObject with a
 * TeamInitCommand, placed under a shared "Defend Teams" root. Init creates that root and both
 * lookup tables lazily, and every creation method calls it first. Outpost teams are keyed by
 * leader id, so a leader gets at most one team. Patrol teams are keyed by their unit. TeamInitData
 * carries the route, command, leader, spawn position and member counts that configure a team.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZenneRex.EasyJson;
using ZenneRex;

namespace valriren
{
    /// <summary>
    /// Route points, command, leader and member counts are serialized; position is excluded and is
    /// set at runtime from the outpost's position.
    /// </summary>
    [Serializable]
	public class TeamInitData {
		public int m_teamID;
		/// <summary>
		/// Maps each unit type to how many of that unit the team holds.
		/// </summary>
		public Dictionary<UnitIDEnum, int> m_teammembers;
		public TeamLeaderID m_leader;
		public TeamCommandType m_command;
		public List<Vector2> m_points = new List<Vector2>();
		[EasyJsonExclude]
		public Vector3 position;

		/// <summary>
		/// Starts with no members, no route points and command None, so an unfilled team spawns
		/// nothing.
		/// </summary>
		public TeamInitData() {
			this.m_teammembers = new Dictionary<UnitIDEnum, int>();
			this.m_command = TeamCommandType.None;
			this.m_points = new List<Vector2>();
		}

		/// <summary>
		/// Expands the member counts into one entry per unit. Example: {A: 2, B: 1} gives [A, A,
		/// B], in the dictionary's enumeration order. A count of 0 or less adds nothing.
		/// </summary>
		public List<UnitIDEnum> GetAllUnits()
		{
			List<UnitIDEnum> res = new List<UnitIDEnum>();

			foreach(KeyValuePair<UnitIDEnum, int> m in this.m_teammembers)
			{
				for(int i = 0; i < m.Value; ++i)
				{
					res.Add(m.Key);
				}
			}
			
			return res;
		}
	}

	public class DefenseSceneManager : LevelSingleton<DefenseSceneManager>
	{
		public GameObject m_editModeGO;
		public GameObject m_battleModeGO;

		/// <summary>
		/// Outpost teams keyed by leader id; ClearTeam(TeamLeaderID) removes entries.
		/// </summary>
		private Dictionary<TeamLeaderID, TeamInitCommand> mTeams;
		private Transform mTeamsRoot;

		/// <summary>
		/// Per-unit patrol teams keyed by the unit they were created for.
		/// </summary>
		private Dictionary<Unit, TeamInitCommand> mMineTeam;

        /// <summary>
        /// Both objects are hidden first, so a game type not listed below leaves both off.
        /// </summary>
        void Start()
        {
            if (m_editModeGO)
                m_editModeGO.SetActive(false);
            if (m_battleModeGO)
                m_battleModeGO.SetActive(false);
            switch(GameMgr.gameType)
            {
                case GameType.AsyncPVP_EditMode:
                    if(m_editModeGO)
                        m_editModeGO.SetActive(true);
                    break;
                case GameType.ASyncPVP:
                case GameType.AsyncPVP_Replay:
                case GameType.VisitHomeland:
                    if (m_battleModeGO)
                        m_battleModeGO.SetActive(true);
                    break;
                case GameType.AsyncPVP_Scout:
                case GameType.PVE_MiniLv_Scout:
                case GameType.PVE_Scout:
                    if (m_battleModeGO)
                        m_battleModeGO.SetActive(true);
                    break;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Only the outpost-team table is dropped; a later Init call creates it again.
        /// </summary>
        protected override void CleanUp()
        {
            mTeams = null;
            base.CleanUp();
        }

        /// <summary>
        /// Can be called any number of times; it only creates what is still null.
        /// </summary>
        private void Init()
        {
            if(mTeams == null)
            {
                mTeams = new Dictionary<TeamLeaderID, TeamInitCommand>();
            }

            if(mMineTeam == null)
            {
                mMineTeam = new Dictionary<Unit, TeamInitCommand>();
            }

            if(mTeamsRoot == null)
            {
                GameObject go = new GameObject();
                mTeamsRoot = go.transform;
                mTeamsRoot.name = "Defend Teams";
                mTeamsRoot.parent = this.transform;
            }
        }
        /// <summary>
        /// A unit that already has a patrol team is ignored. The team is configured from the unit
        /// itself through SetByTeamInitData(u).
        /// </summary>
        public void CreateRandomBuildingPatrolTeam(Unit u, string _tag)
        {
            Init();
            if (mMineTeam.ContainsKey(u))
                return;

            TeamLeaderID leader = TeamLeaderID.Undefine;

            // create team root
            GameObject go = new GameObject();
            go.name = "team";
            go.transform.SetParent(mTeamsRoot);
            go.transform.localPosition = Vector3.zero;
            TeamInitCommand defenseTeam = go.AddComponent<TeamInitCommand>();
            defenseTeam.tag = _tag;

            // set the data to command, spawn units there
            TeamInitData data = new TeamInitData();
            data.m_command = TeamCommandType.RandomBuildingPatrol;
            data.m_leader = leader;

            defenseTeam.SetByTeamInitData(u);

            mMineTeam.Add(u, defenseTeam);

        }
        /// <summary>
        /// Uses the player's own leaders from GameMgr.Data. The team object is registered under its
        /// leader id before the leader is looked up, so a missing or null leader leaves an empty
        /// team that still occupies that id.
        /// </summary>
        public void CreateTeam(BaseUnit u, string _tag) {
			Init();

		    GlobalData dm = GameMgr.Data;
		    dm.leaderData.GetCurData();

			// The unit's cacheData.outpost must already be set; it supplies the leader id, route
			// and command.
			OutpostTeam outpostTeam = u.cacheData.outpost;
			if(!mTeams.ContainsKey(outpostTeam.teamLeaderId))
			{
				// create team root
				GameObject go = new GameObject();
				go.name = "team";
				go.transform.SetParent(mTeamsRoot);
				go.transform.localPosition = Vector3.zero;
				TeamInitCommand defenseTeam = go.AddComponent<TeamInitCommand>();
				mTeams.Add(outpostTeam.teamLeaderId, defenseTeam);

				// set the data to command, spawn units there
				TeamInitData data = new TeamInitData();
				data.m_points.AddRange(outpostTeam.route);
				data.m_command = outpostTeam.command;
				data.m_leader = outpostTeam.teamLeaderId;
				if(dm.leaderData.leaders.ContainsKey(data.m_leader)) {
				    TeamLeader leader = dm.leaderData.leaders[data.m_leader];
				    if (leader != null) {
				        //get current assigned units
				        data.m_teammembers = leader.GetCurrentAssignedUnits();
				        defenseTeam.tag = _tag;

				        data.position = u.unitTransform.position;
				        defenseTeam.SetDefenseTeam(data);
				    }
				}
			}
		}

		/// <summary>
		/// Follows the same steps as CreateTeam, but takes leaders from the table passed in and
		/// configures the team with SetByTeamInitData instead of SetDefenseTeam.
		/// </summary>
		public void CreateAsyncPvpOutpostTeam(BaseUnit u, string _tag, Dictionary<TeamLeaderID, TeamLeader> _leaders)
		{
			Init();

			GlobalData dm = GameMgr.Data;
			dm.leaderData.GetCurData();

			OutpostTeam outpostTeam = u.cacheData.outpost;
			if (!mTeams.ContainsKey(outpostTeam.teamLeaderId))
			{
				// create team root
				GameObject go = new GameObject();
				go.name = "team";
				go.transform.SetParent(mTeamsRoot);
				go.transform.localPosition = Vector3.zero;
				TeamInitCommand defenseTeam = go.AddComponent<TeamInitCommand>();
				mTeams.Add(outpostTeam.teamLeaderId, defenseTeam);

				// set the data to command, spawn units there
				TeamInitData data = new TeamInitData();
				data.m_points.AddRange(outpostTeam.route);
				data.m_command = outpostTeam.command;
				data.m_leader = outpostTeam.teamLeaderId;
				if (_leaders.ContainsKey(data.m_leader))
				{
					TeamLeader leader = _leaders[data.m_leader];
					if (leader != null)
					{
						//get current assigned units
						data.m_teammembers = leader.GetCurrentAssignedUnits();
						defenseTeam.tag = _tag;

						// The team's spawn position is the outpost building's position.
						data.position = u.unitTransform.position;
                        defenseTeam.SetByTeamInitData(data);
					}
				}
			}
		}

		/// <summary>
		/// Linear search that must match both unit id and index, so two outposts of the same type
		/// are told apart by index. A null list or no match returns null.
		/// </summary>
		public static OutpostTeam FindOutpostTeam(List<OutpostTeam> teams, UnitIDEnum id, int index)
		{
			if (teams == null) return null;

			for (int i =0, imax = teams.Count; i < imax; ++i) {
				if (teams[i] != null && teams[i].id == id && teams[i].index == index) {
					return teams[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Destroys the team's object and removes the id, so a new team can be created for that
		/// leader. mTeams must already exist, which means Init has run.
		/// </summary>
		public void ClearTeam(TeamLeaderID id)
		{
			if (mTeams.ContainsKey(id)) {
				Destroy(mTeams[id].gameObject);
				mTeams.Remove(id);
			}
		}

		/// <summary>
		/// Unlike the overload that takes a leader id, this one returns quietly if the unit or the
		/// table is null.
		/// </summary>
		public void ClearTeam(Unit u)
		{
            if (u == null)
                return;
            if (mMineTeam == null)
                return;
			if(mMineTeam.ContainsKey(u))
			{
				Destroy(mMineTeam[u].gameObject);
				mMineTeam.Remove(u);
			}
		}

		/// <summary>
		/// Only existing teams whose object has not been destroyed get the new route; the Unity
		/// bool check skips destroyed ones.
		/// </summary>
		public void ResetCommandTeam(TeamLeaderID id, List<Vector2> points)
		{
			Init();

			if (mTeams.ContainsKey(id) && mTeams[id])
				mTeams[id].ResetPoints(points);
		}
	}
}
