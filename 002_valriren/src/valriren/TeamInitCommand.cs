/*
 * Builds a team and gives it an initial TeamCommand, either from the Unit children already under
 * this GameObject (Start) or from units spawned from TeamInitData (SetByTeamInitData,
 * SetDefenseTeam). Both paths obtain the team from the owning player's teamManager and choose
 * patrol, area-defend, follow-protect or random-building-patrol from m_command. The spawning paths
 * set m_initiateFinished, so Start returns early when they run before it. OnDestroy stops the team
 * and hands it back to teamManager, and GetTeamData turns the current setup back into a
 * TeamInitData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class TeamInitCommand : MonoBehaviour
    {
        /// <summary>
        /// Chooses the command in Start and CreateCommand; CreateCommand overwrites it with the
        /// type it is given.
        /// </summary>
        public TeamCommandType m_command;
        public GameObject m_followTarget = null;
        /// <summary>
        /// Offsets from this transform; Start adds the transform's x and y to each one and drops z
        /// when it builds m_points.
        /// </summary>
        public List<Vector3> m_targets = new List<Vector3>();
        /// <summary>
        /// Start clamps this to 50–1000 and m_addEnemyDistance to 10–1000.
        /// </summary>
        public float m_protectedDistance = 500;
        public float m_addEnemyDistance = 200;
        public float m_patrolStayTime = 1f; //巡逻停留时间

        protected Player m_player;
        /// <summary>
        /// World-space 2D points; the TeamInitData paths assign the caller's list itself rather
        /// than a copy.
        /// </summary>
        protected List<Vector2> m_points = new List<Vector2>();
        /// <summary>
        /// First team member; the other methods reach the team through its Team reference.
        /// </summary>
        protected Unit teamUnit;
        protected bool m_initiateFinished = false;

        public bool canTactics = true;

        // Use this for initialization
        void Start()
        {
            // Returns early when a TeamInitData path has already built the team.
            if (m_initiateFinished == true)
                return;

            Unit[] teammembers = this.GetComponentsInChildren<Unit>();
            if (teammembers == null || teammembers.Length == 0)
            {
                UniLog.Log("TeamInitCommand Init Fail ,  teammembers.Length == 0");
                return;
            }
            for (int i = 0; i < m_targets.Count; i++)
            {
                // Example: an offset of (100, 0, 0) with the transform at (500, 200) gives the
                // point (600, 200).
                m_points.Add(new Vector2(m_targets[i].x + transform.position.x, m_targets[i].y + transform.position.y));
            }

            teamUnit = teammembers[0];
            m_player = teamUnit.playerOwner;
            if (m_player == null)
            {
                UniLog.LogError("m_player == null");
                // Removes only this component and leaves the units in place.
                GameObject.Destroy(this);
                return;
            }
            teamUnit.Team = m_player.teamManager.CreateTeam(new List<Unit>(teammembers));
            teamUnit.Team.CanTouchTactics = canTactics;

            m_protectedDistance = Mathf.Clamp(m_protectedDistance, 50, 1000);
            m_addEnemyDistance = Mathf.Clamp(m_addEnemyDistance, 10, 1000);

            TeamCommand com = null;
            // AreaDefend needs at least one point and FollowProtect needs a follow target; when no
            // command is built, nothing is sent.
            switch (m_command)
            {
                case TeamCommandType.Patrol://巡逻命令
                    com = new TeamCommand_Patrol(m_points, m_patrolStayTime);
                    break;
                case TeamCommandType.AreaDefend://守卫命令
                    if (m_points.Count > 0)
                    {
                        com = new TeamCommand_AreaDefend(m_points[0], m_protectedDistance, m_addEnemyDistance);
                    }
                    break;
                case TeamCommandType.FollowProtect://守卫命令
                    if (m_followTarget != null)
                    {
                        com = new TeamCommand_FollowProtect(m_followTarget, m_protectedDistance, m_addEnemyDistance);
                    }
                    break;
                case TeamCommandType.RandomBuildingPatrol:
                    {
                        List<Vector2> paths = GetRandomPatrolPath(m_player);
                        if (paths != null && paths.Count > 0)
                        {
                            com = new TeamCommand_Patrol(paths, m_patrolStayTime);
                        }
                    }
                    break;
            }

            //发送
            if (com != null)
            {
                teamUnit.Team.Command(com);
            }
        }

        /// <summary>
        /// Puts the team on hold before teamManager destroys it, and only when the player, the unit
        /// and the team still exist.
        /// </summary>
        void OnDestroy()
        {
            if (m_player && teamUnit && teamUnit.Team)
            {
                teamUnit.Team.HoldOn();
                m_player.teamManager.DestroyTeam(teamUnit.Team);
            }
            teamUnit = null;
        }
        /// <summary>
        /// Unlike Start, it uses fixed values (distances 800 and 300, stay time 1f) and has no
        /// FollowProtect case. Members are reset in rotation and scale only when at least one point
        /// exists, and are teleported to random spots within 30 of the first point only when
        /// bTeleport is true.
        /// </summary>
        void CreateCommand(List<Unit> teamMemmbers, TeamCommandType cmdType, bool bTeleport)
        {
            if (teamMemmbers == null || teamMemmbers.Count <= 0)
            {
                return;
            }

            teamUnit = teamMemmbers[0];
            m_player = teamUnit.playerOwner;
            if (m_player == null)
            {
                UniLog.Log("TeamInitCommand : m_player == null");
                return;
            }
            teamUnit.Team = m_player.teamManager.CreateTeam(teamMemmbers);
            m_command = cmdType;

            if (m_points.Count > 0 )
            {
                //士兵就位
                for (int i = 0; i < teamMemmbers.Count; ++i)
                {
                    Transform t = teamMemmbers[i].transform;
                    if (bTeleport)
                    {
                        teamMemmbers[i].Teleport(Util2D.RandomUnitPosition(m_points[0], 30));
                    }
                    t.localRotation = Quaternion.identity;
                    t.localScale = Vector3.one;
                }
            }

            //发布团队命令
            TeamCommand com = null;
            if (m_command == TeamCommandType.Patrol)
            {
                com = new TeamCommand_Patrol(m_points, 1f);
            }
            else if (m_command == TeamCommandType.AreaDefend)
            {
                if (m_points.Count > 0)
                {
                    com = new TeamCommand_AreaDefend(m_points[0], 800, 300);
                }
            }
            else if (m_command == TeamCommandType.RandomBuildingPatrol)
            {
                List<Vector2> paths = GetRandomPatrolPath(m_player);
                if (paths != null && paths.Count > 0)
                {
                    com = new TeamCommand_Patrol(paths, 1f);
                }
            }
            if (com != null)
            {
                teamUnit.Team.Command(com);
            }
        }

        /// <summary>
        /// 为指定的Unit创建一个战斗首领, 并将Unit加入战斗首领团队
        /// </summary>
        public void SetByTeamInitData(Unit u)
        {
            // The teleport inside CreateCommand happens only if m_points already holds a point.
            if (u == null)
            {
                return;
            }

            List<Unit> teamMemmbers = new List<Unit>();
            teamMemmbers.Add(u);
            CreateCommand(teamMemmbers,TeamCommandType.RandomBuildingPatrol,true);
        }

        public void SetByTeamInitData(TeamInitData initData)
        {
            m_initiateFinished = true;

            // With the transform at the origin with identity rotation and unit scale, spawned
            // children keep the same numbers in local and world coordinates.
            this.transform.position = Vector3.zero;
            this.transform.rotation = Quaternion.identity;
            this.transform.localScale = Vector3.one;

            m_points = initData.m_points;
            List<UnitIDEnum> allUnits = initData.GetAllUnits();
            if (allUnits == null || allUnits.Count <= 0)
            {
                return;
            }

            //生成战士
            int n = allUnits.Count;
            // Swaps each position with one picked by PseudoRandom.Range(0, n), which hands every
            // unit a shuffled grid slot.
            int[] _seq = new int[n];
            for (int i = 0; i < n; ++i)
            {
                _seq[i] = i;
            }
            for (int i = 0; i < n; ++i)
            {
                int r = PseudoRandom.Range(0, n);
                int t = _seq[r];
                _seq[r] = _seq[i];
                _seq[i] = t;
            }

            List<Unit> teamMemmbers = new List<Unit>();
            // Lays the units on an m×m grid with a spacing of 100, centred on initData.position.
            // For n=5, m=3: slot 0 (column 0, row 0) goes to centre+100 on both axes, and slot 4
            // (column 1, row 1) goes to the centre.
            int m = Mathf.CeilToInt(Mathf.Sqrt(n));
            float space = 100;
            Vector3 pos = initData.position;
            pos.x = pos.x + m * 0.5f * space;
            pos.y = pos.y + m * 0.5f * space;
            Vector3 uPos = pos;
            for (int i = 0; i < n; i++)
            {
                uPos.x = pos.x - ((_seq[i] % m) + 0.5f) * space;
                uPos.y = pos.y - ((_seq[i] / m) + 0.5f) * space;
                // Spawns under this GameObject's tag; failed spawns are skipped, so the team can
                // be smaller than n.
                Unit u = SpawnUnitManager.Spawn(allUnits[i], uPos, tag);
                if (u)
                {
                    u.transform.SetParent(transform);
                    teamMemmbers.Add(u);
                }
            }

            // bTeleport is false, so the units keep their grid positions.
            CreateCommand(teamMemmbers,initData.m_command,false);
        }

        //防守命令创建角色
        public void SetDefenseTeam(TeamInitData initData)
        {
            m_initiateFinished = true;

            this.transform.position = Vector3.zero;
            this.transform.rotation = Quaternion.identity;
            this.transform.localScale = Vector3.one;

            m_points = initData.m_points;

            // The string forms are used so that StopCoroutine can cancel a spawn run started
            // earlier by name before a new one begins.
            StopCoroutine("CreateUnitsCommand");
            StartCoroutine("CreateUnitsCommand",initData);
        }

        /// <summary>
        /// Uses the same shuffled grid as SetByTeamInitData but waits 0.1 s after each spawned unit
        /// and 2 s before the team is built; with four units, that is about 2.4 s in total.
        /// </summary>
        IEnumerator CreateUnitsCommand(TeamInitData initData)
        {
            //生成战士
            List<UnitIDEnum> UnitIDs = initData.GetAllUnits();
            if (UnitIDs == null || UnitIDs.Count <= 0)
            {
                yield break;
            }
            int n = UnitIDs.Count;
            int[] _seq = new int[n];
            for (int i = 0; i < n; ++i)
            {
                _seq[i] = i;
            }
            for (int i = 0; i < n; ++i)
            {
                int r = PseudoRandom.Range(0, n);
                int t = _seq[r];
                _seq[r] = _seq[i];
                _seq[i] = t;
            }

            List<Unit> teamMemmbers = new List<Unit>();
            int m = Mathf.CeilToInt(Mathf.Sqrt(n));
            float space = 100;
            Vector3 pos = initData.position;
            pos.x = pos.x + m * 0.5f * space;
            pos.y = pos.y + m * 0.5f * space;
            Vector3 uPos = pos;
            for (int i = 0; i < n; i++)
            {
                uPos.x = pos.x - ((_seq[i] % m) + 0.5f) * space;
                uPos.y = pos.y - ((_seq[i] / m) + 0.5f) * space;
                Unit u = SpawnUnitManager.Spawn(UnitIDs[i], uPos, tag);
                if (u)
                {
                    u.transform.SetParent(transform);
                    teamMemmbers.Add(u);
                    yield return new WaitForSeconds(.1f);
                }
            }

            yield return new WaitForSeconds(2f);

            CreateCommand(teamMemmbers, initData.m_command, false);
        }

        /// <summary>
        /// Depends on teamUnit having been set by Start or CreateCommand.
        /// </summary>
        public List<Unit> GetTeamMembers()
        {
            return teamUnit.Team.TeamUnits;
        }

        /// <summary>
        /// Copies the points into a new list and counts the Unit children currently under this
        /// object by unitID; three children of type A give {A: 3}.
        /// </summary>
        public TeamInitData GetTeamData()
        {
            TeamInitData td = new TeamInitData();
            td.m_command = m_command;
            td.m_points = new List<Vector2>();
            for(int i = 0; i < m_points.Count; i++)
            {
                td.m_points.Add(m_points[i]);
            }
            td.m_teammembers = new Dictionary<UnitIDEnum, int>();
            Unit[] teammembers = this.GetComponentsInChildren<Unit>();
            for (int i = 0; i < teammembers.Length; i++)
            {
                if (td.m_teammembers.ContainsKey(teammembers[i].unitID))
                {
                    td.m_teammembers[teammembers[i].unitID] += 1;
                }
                else
                {
                    td.m_teammembers.Add(teammembers[i].unitID, 1);
                }
            }
            return td;
        }

        /// <summary>
        /// Draws the targets as a closed loop (with three targets: 0–1, 1–2, 2–0), plus the protect
        /// radius and the protect-plus-add-enemy radius around the first target or the follow
        /// target.
        /// </summary>
        void OnDrawGizmos()
        {
            if (m_targets.Count > 1)
            {
                for (int i = 0; i < m_targets.Count - 1; i++)
                {
                    Gizmos.DrawLine(m_targets[i] + transform.position, m_targets[i + 1] + transform.position);
                }
                Gizmos.DrawLine(m_targets[m_targets.Count - 1] + transform.position, m_targets[0] + transform.position);
            }

            if (m_command == TeamCommandType.AreaDefend && m_targets.Count > 0)
            {
                Gizmos.DrawWireSphere(m_targets[0] + transform.position, m_protectedDistance);
                Gizmos.DrawWireSphere(m_targets[0] + transform.position, m_protectedDistance + m_addEnemyDistance);
            }
            else if (m_command == TeamCommandType.FollowProtect && m_followTarget != null)
            {
                Gizmos.DrawWireSphere(m_followTarget.transform.position, m_protectedDistance);
                Gizmos.DrawWireSphere(m_followTarget.transform.position, m_protectedDistance + m_addEnemyDistance);
            }
        }

        public void ClearUnits()
        {
        }

        /// <summary>
        /// Acts only for Patrol: it replaces m_points with the given list and resends a patrol that
        /// uses a stay time of 1f instead of m_patrolStayTime.
        /// </summary>
        public void ResetPoints(List<Vector2> points)
        {
            if (m_command == TeamCommandType.Patrol)
            {
                m_points = points;
                TeamCommand com = new TeamCommand_Patrol(m_points, 1f);
                if (com != null)
                {
                    teamUnit.Team.Command(com);
                }
            }
        }

        /// <summary>
        /// Picks buildings in random order from the list returned by playerBuildings, taking each
        /// picked one out of that list, so each appears once and the loop ends when the list is
        /// empty.
        /// </summary>
        protected List<Vector2> GetRandomPatrolPath(Player p)
        {
            if (p == null)
            {
                return null;
            }
            List<Building> bs = p.playerBuildings;
            if (bs == null || bs.Count == 0)
            {
                return null;
            }
            List<Vector2> ps = new List<Vector2>();
            while (bs.Count > 0)
            {
                int idx = PseudoRandom.Range(0, bs.Count);
                Building b = bs[idx];
                Vector2 v = new Vector2(b.transform.position.x, b.transform.position.y);
                ps.Add(v);
                bs.RemoveAt(idx);
            }
            UniLog.Log(string.Format("GetRandomPatrolPath , Points Count = {0}", ps.Count));
            return ps;
        }
    }
}
