/*
 * Holds a set of units keyed by networkID and splits them into area groups taken from
 * AIAreaGroupMgr, which must exist before a team is built because the constructor captures it.
 * Each mapped member sits in one group, tracked through m_membersToGroupMap and m_groups; a newly
 * added unit gets a fresh one-member group. ResetGroup moves units that are far from all their
 * groupmates into new groups and merges groups of the same area that have nearby units of the same
 * flying state, while ResetAreaID rebuilds all groups from each unit's AreaID. The last command is
 * kept and re-sent to every group created or rebuilt later. DestroyAITeam hands all groups back to
 * the manager and nulls the maps.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 攻击、防御队伍
    /// </summary>
    public class AITeam
    {

        /// <summary>
        /// Cap on a merge in ResetGroup: two groups combine only when their member counts add up to
        /// at most 30.
        /// </summary>
        public const int AREA_GROUP_MAX_NUMBER = 30;
        #region PROPERTY
        private int m_ID = -1;
        /// <summary>
        /// Public so AITeamMgr can enumerate a team's units when moving them between teams.
        /// </summary>
        public Dictionary<int, GameObject> m_allMembers;          //networkID -> unit.gameObject
        /// <summary>
        /// HasUnit checks this map, not m_allMembers, so a unit counts as a member only while it is
        /// mapped to a group.
        /// </summary>
        protected Dictionary<int, ushort> m_membersToGroupMap; //networkID -> groupID
        protected Dictionary<ushort, AIAreaGroup> m_groups;     //groupID -> aiAreaGroup
        protected AIAreaGroupMgr m_groupMgr;    //分队管理器        
        /// <summary>
        /// Passed to every group this team creates; the group manager runs logic only for groups
        /// created with true.
        /// </summary>
        public readonly bool m_isAcitveTeam;
        /// <summary>
        /// Last command given; replayed to groups created later and cleared when the team loses its
        /// last mapped member.
        /// </summary>
        TeamCommand m_command;
        protected TeamCommand m_curCommand
        {
            get { return m_command; }
            set { m_command = value; }
        }
        protected GameObject m_targetObject = null;  //forceAttack/followProtect          
        protected Vector3 m_targetPosition;   //forceMove/moveAttack/areaDefend
        #endregion

        /// <summary>
        /// Scratch collections for ResetGroup, cleared at the start of each use and kept only to
        /// reuse their storage between calls.
        /// </summary>
        List<int> invalidMembers = new List<int>();
        Dictionary<ushort, AIAreaGroup> groups = new Dictionary<ushort, AIAreaGroup>();
        List<ushort> needToRemoveGroups = new List<ushort>();
        #region Construct
        public AITeam(int ID, bool isActiveTeam)
        {
            m_isAcitveTeam = isActiveTeam;

            m_curCommand = null;

            m_membersToGroupMap = new Dictionary<int, ushort>();
            m_groups = new Dictionary<ushort, AIAreaGroup>();
            m_allMembers = new Dictionary<int, GameObject>();
            // Captured once here, so AIAreaGroupMgr.CreateInstance has to have run before any team
            // is constructed.
            m_groupMgr = AIAreaGroupMgr.GetInstance();

            m_ID = ID;

        }

        public void DestroyAITeam()
        {

            if (m_groups != null)
            {
                // Each group is destroyed through the manager so its id is released there as well,
                // not just dropped from this team.
                foreach (ushort id in m_groups.Keys)
                    m_groupMgr.DestroyGroup(id);

                m_groups.Clear();
            }

            if (m_membersToGroupMap != null)
                m_membersToGroupMap.Clear();

            if (m_allMembers != null)
                m_allMembers.Clear();

            m_allMembers = null;
            m_membersToGroupMap = null;
            m_groups = null;

            m_curCommand = null;
            m_targetObject = null;

            m_groups = null;
        }
        /// <summary>
        /// True only while at least one unit is mapped and one group exists; it must not be called
        /// after DestroyAITeam, which nulls both maps.
        /// </summary>
        public bool CheckValid()
        {
            return m_membersToGroupMap.Count > 0 && m_groups.Count > 0;
        }
        #endregion

        #region Methods

        public virtual void AddUnit(GameObject unit)
        {
            // Null objects and units already mapped are ignored.
            if (unit != null && !HasUnit(unit))
            {
                Unit u = UnitManager.GetUnit(unit) as Unit;
                // A unit not yet known to UnitManager is dropped and not remembered, so it has to
                // be added again later.
                if (u == null)
                {
                    //Unit not init, but team already created
                    return;
                }
                m_allMembers.Add(u.networkID, unit);

                // Every new unit starts alone in its own group with the current command;
                // ResetGroup merges it with nearby groups later.
                UnitJoinNewGroup(unit);
            }
        }

        public void RemoveUnit(GameObject unit)
        {
            // After DestroyAITeam the map is null, so HasUnit is false and the removal does
            // nothing.
            if (unit != null && HasUnit(unit))
            {
                Unit u = UnitManager.GetUnit(unit) as Unit;
                ushort groupID = m_membersToGroupMap[u.networkID];
                AIAreaGroup aiGroup = m_groups[groupID];
                aiGroup.RemoveUnit(unit);
                m_membersToGroupMap.Remove(u.networkID);

                // A group emptied by this removal is dropped from the team and destroyed in the
                // manager, so its id can be reused.
                if (aiGroup.GetGroupMembers().Count == 0)
                {
                    m_groups.Remove(groupID);
                    m_groupMgr.DestroyGroup(groupID);
                }
                m_allMembers.Remove(u.networkID);
            }


            // With no mapped members left the command is forgotten, so a later unit does not
            // inherit it.
            if (m_membersToGroupMap != null && m_membersToGroupMap.Count == 0)
            {
                m_curCommand = null;
            }
        }

        //根据m_allMembers中的成员的位置将其划分成小的组
        public void ResetAreaID()
        {
            // Rebuilds every group from scratch so that units with the same AreaID share one
            // group; it does nothing when the team has no members or groups.
            if (CheckValid())
            {
                //确定区域
                Dictionary<uint, List<int>> newAreaIDMembers = new Dictionary<uint, List<int>>();
                foreach (int networkID in m_allMembers.Keys)
                {
                    Unit unit = UnitManager.GetUnit(networkID) as Unit;
                    // Units no longer found by networkID are skipped and end up in no group,
                    // though they stay in m_allMembers.
                    if (!unit)
                        continue;
                    unit.ResetAreaID();
                    uint areaID = unit.AreaID;
                    if (!newAreaIDMembers.ContainsKey(areaID))
                    {
                        newAreaIDMembers.Add(areaID, new List<int>());
                    }
                    newAreaIDMembers[areaID].Add(networkID);
                }

                //清空所有groups 重新创建group
                foreach (ushort groupID in m_groups.Keys)
                {
                    // Old groups are destroyed before new ones are created, so the new groups can
                    // reuse the freed ids.
                    m_groupMgr.DestroyGroup(groupID);
                }

                m_membersToGroupMap.Clear();
                m_groups.Clear();

                //重新创建group
                foreach (uint areaID in newAreaIDMembers.Keys)
                {
                    // One group per distinct area: members in areas 5, 5 and 9 give two groups,
                    // one holding the two units from area 5.
                    AIAreaGroup aiGroup = m_groupMgr.CreateGroup(m_isAcitveTeam);
                    aiGroup.teamID = m_ID;
                    m_groups.Add(aiGroup.m_groupID, aiGroup);
                    List<int> areaMembers = newAreaIDMembers[areaID];

                    //add units
                    foreach (int networkID in areaMembers)
                    {
                        GameObject unit = m_allMembers[networkID];
                        aiGroup.AddUnit(unit);
                        m_membersToGroupMap.Add(networkID, aiGroup.m_groupID);
                    }
                }

                //执行当前命令
                foreach (AIAreaGroup aiGroup in m_groups.Values)
                {

                    // Each rebuilt group recomputes its own area before the stored command, if
                    // any, is sent to it.
                    aiGroup.ResetAreaID();
                    if (m_curCommand != null)
                        aiGroup.Command(m_curCommand);
                }

            }
        }

        //根据距离重新分组
        public void ResetGroup(float groupDistance = 8800f)
        {

            // Members whose GameObject has been destroyed compare equal to null and are purged
            // from both maps before any distance checks.
            invalidMembers.Clear();
            foreach (int networkID in m_allMembers.Keys)
            {
                GameObject unit = m_allMembers[networkID];
                if (unit == null)
                {
                    invalidMembers.Add(networkID);
                }
            }
            foreach (int networkID in invalidMembers)
            {
                m_allMembers.Remove(networkID);
                m_membersToGroupMap.Remove(networkID);
            }

            //将原来不满足条件的unit 从原groud移除 进入新的group
            foreach (int networkID in m_allMembers.Keys)
            {
                GameObject unit = m_allMembers[networkID];
                Unit unit1 = UnitManager.GetUnit(unit) as Unit;
                // Only units that are still mapped to a group of this team are checked for
                // splitting.
                if (m_membersToGroupMap.ContainsKey(networkID) && m_groups.ContainsKey(m_membersToGroupMap[networkID]))
                {
                    AIAreaGroup groupA = m_groups[m_membersToGroupMap[networkID]];

                    //单个group只有一个成员的话 不重新分组
                    Dictionary<int, GameObject> members = groupA.GetGroupMembers();
                    // A group with a single member is never split, so a lone unit keeps its group
                    // however far it is.
                    if (members.Count > 1)
                    {
                        bool needToRemove = true;
                        foreach (int tid in members.Keys)
                        {
                            GameObject tmember = members[tid];
                            Unit unit2 = UnitManager.GetUnit(tmember) as Unit;
                            // A unit stays if at least one other member is within groupDistance
                            // and has the same flying state; with the default 8800, a ground unit
                            // 9000 away from all others, or close only to flyers, is split off.
                            if (tmember != unit && unit2 != null && unit1 != null && Util2D.Distance2DLogic(tmember.transform.position, unit.transform.position, false) < groupDistance && unit1.isFlyUnit == unit2.isFlyUnit)
                            {
                                needToRemove = false;
                                break;
                            }
                        }
                        if (needToRemove)
                        {
                            // The old group had at least two members, so it still holds at least
                            // one after this removal and is not destroyed here.
                            groupA.RemoveUnit(unit);
                            m_membersToGroupMap.Remove(networkID);
                            UnitJoinNewGroup(unit);
                        }
                    }
                }

            }

            // The group table is copied and removals are deferred to the end, so the dictionaries
            // being enumerated are not changed during the pair scan.
            groups.Clear();
            //删除多余的groups
            foreach (ushort groupid in m_groups.Keys)
            {
                groups.Add(groupid, m_groups[groupid]);
            }
            needToRemoveGroups.Clear();
            foreach (ushort groupA in groups.Keys)
            {
                foreach (ushort groupB in groups.Keys)
                {
                    // Every ordered pair of distinct groups with the same AreaID is tried; a group
                    // already marked as absorbed is skipped on both sides, while an absorbing
                    // group can keep absorbing in later pairs.
                    if (groupA != groupB && m_groups[groupA].AreaID == m_groups[groupB].AreaID && !needToRemoveGroups.Contains(groupA) && !needToRemoveGroups.Contains(groupB))
                    {
                        Dictionary<int, GameObject> membersA = groups[groupA].GetGroupMembers();
                        Dictionary<int, GameObject> membersB = groups[groupB].GetGroupMembers();
                        bool needToRemove = false;
                        // Size check first: 20 members plus 10 can merge, 20 plus 11 cannot.
                        if (membersA.Count + membersB.Count <= AREA_GROUP_MAX_NUMBER)
                        {
                            foreach (int aid in membersA.Keys)
                            {
                                GameObject a;
                                if (!m_allMembers.TryGetValue(aid, out a))
                                    continue;
                                Unit ua = UnitManager.GetUnit(a) as Unit;
                                if (ua == null)
                                    continue;
                                foreach (int bid in membersB.Keys)
                                {
                                    GameObject b;
                                    if (!m_allMembers.TryGetValue(bid, out b))
                                        continue;
                                    Unit ub = UnitManager.GetUnit(b) as Unit;
                                    if (ub == null)
                                        continue;
                                    // One pair of units within groupDistance and with the same
                                    // flying state is enough to merge the whole of B into A.
                                    if (a == b || Util2D.Distance2DLogic(a.transform.position, b.transform.position, false) < groupDistance)
                                    {
                                        if (ub.isFlyUnit == ua.isFlyUnit)
                                        {
                                            needToRemove = true;
                                            break;
                                        }
                                    }
                                }
                                if (needToRemove)
                                    break;
                            }
                        }
                        if (needToRemove)
                        {
                            //Combine groupB to groupA
                            foreach (int id in membersB.Keys)
                            {
                                GameObject unit;
                                if (!m_allMembers.TryGetValue(id, out unit))
                                    continue;
                                // Each of B's units moves into A and its mapping is repointed; A's
                                // member count therefore grows for the pairs that follow.
                                m_groups[groupA].AddUnit(unit);
                                m_membersToGroupMap[id] = groupA;
                            }
                            // B is only marked here; it is destroyed after the scan so the
                            // enumeration over groups stays valid.
                            needToRemoveGroups.Add(groupB);
                        }
                    }
                }
            }

            foreach (ushort removeGroupID in needToRemoveGroups)
            {
                // The group's teamID is cleared before it leaves this team and is destroyed in the
                // manager.
                m_groups[removeGroupID].teamID = -1;
                m_groups.Remove(removeGroupID);
                m_groupMgr.DestroyGroup(removeGroupID);
            }
        }

        #region Command

        public void Command(TeamCommand command)
        {
            // The command is stored even when null, which clears it for future groups without
            // telling the existing ones.
            m_curCommand = command;
            if (m_curCommand == null)
                return;
            // The target is read from the subclass that matches CommandType; a type not listed
            // keeps the old targets and is still sent to the groups.
            switch (m_curCommand.CommandType)
            {
                case TeamCommandType.ForceMove:
                    TeamCommand_ForceMove tcforceMove = (TeamCommand_ForceMove)command;
                    m_targetPosition = tcforceMove.m_target;
                    break;
                case TeamCommandType.ForceAttack:
                    TeamCommand_ForceAttack tcforceAttack = (TeamCommand_ForceAttack)command;
                    m_targetObject = tcforceAttack.m_target;
                    break;
                case TeamCommandType.MoveAttack:
                    TeamCommand_MoveAttack tcmoveAttack = (TeamCommand_MoveAttack)command;
                    m_targetPosition = tcmoveAttack.m_target;
                    break;
                case TeamCommandType.AreaDefend:
                    TeamCommand_AreaDefend tcareaDefend = (TeamCommand_AreaDefend)command;
                    m_targetPosition = tcareaDefend.m_target;
                    break;
                case TeamCommandType.FollowProtect:
                    TeamCommand_FollowProtect tcfollowProtect = (TeamCommand_FollowProtect)command;
                    m_targetObject = tcfollowProtect.m_target;
                    break;
            }
            // Every current group gets the same command; groups created later get it from
            // m_curCommand.
            foreach (AIAreaGroup aigroup in m_groups.Values)
            {
                aigroup.Command(m_curCommand);
            }
        }
        #endregion

        protected bool HasUnit(GameObject unitObject)
        {
            // Returns false for objects UnitManager does not know, even if the same object was
            // added earlier.
            Unit unit = UnitManager.GetUnit(unitObject) as Unit;
            if (unit == null)
                return false;
            return (m_membersToGroupMap != null && m_membersToGroupMap.ContainsKey(unit.networkID));
        }

        /// <summary>
        /// Creates a one-member group for the unit, registers it in both maps and gives it the
        /// current command; unknown units are ignored.
        /// </summary>
        protected void UnitJoinNewGroup(GameObject unitGO)
        {
            Unit unit = UnitManager.GetUnit(unitGO) as Unit;
            if (unit == null)
            {
                return;
            }
            AIAreaGroup aiGroup = m_groupMgr.CreateGroup(m_isAcitveTeam);
            aiGroup.teamID = m_ID;
            m_groups.Add(aiGroup.m_groupID, aiGroup);
            aiGroup.AddUnit(unitGO);
            m_membersToGroupMap.Add(unit.networkID, aiGroup.m_groupID);

            if (m_curCommand != null)
                aiGroup.Command(m_curCommand);
        }
        #endregion

    }
}
