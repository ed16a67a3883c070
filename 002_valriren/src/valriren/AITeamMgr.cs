/*
 * Keeps original teams, made with isActiveTeam false so their groups are never ticked, and active
 * teams whose groups run logic, with each original mapped to one active team. Every unit added to
 * an original team is also added to its active team. Commanding several original teams reuses
 * their active team when it was formed for exactly that set, and otherwise moves their units into
 * a new active team. Active teams no longer mapped from any original are pruned from the list, and
 * Update regroups each listed active team at most once per second of PvpTime.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    public class AITeamMgr
    {
        private static AITeamMgr m_instance;

        //Only for search
        private List<AITeam> m_originalTeams;

        /// <summary>
        /// The teams Update regroups; only active teams are added here.
        /// </summary>
        private List<AITeam> m_activeTeams;

        /// <summary>
        /// Each original team maps to one active team, while one active team can serve several
        /// originals after a joint command.
        /// </summary>
        private Dictionary<AITeam, AITeam> m_originalTeamToActiveTeamMap;
        /// <summary>
        /// Number of original teams an active team was built for; Command compares it with the size
        /// of the given list.
        /// </summary>
        private Dictionary<AITeam, int> m_activeTeamToOriginalCountMap;

        private AITeamMgr()
        {
            m_originalTeams = new List<AITeam>();
            m_activeTeams = new List<AITeam>();

            m_originalTeamToActiveTeamMap = new Dictionary<AITeam, AITeam>();
            m_activeTeamToOriginalCountMap = new Dictionary<AITeam, int>();
        }

        public static void CreateInstance()
        {
            if (m_instance == null)
            {
                m_instance = new AITeamMgr();
            }
        }

        public static AITeamMgr GetInstance()
        {
            return m_instance;
        }

        public static void DestroyInstance()
        {
            if (m_instance != null)
            {
                m_instance.m_originalTeams.Clear();
                m_instance.m_activeTeams.Clear();
                m_instance.m_originalTeamToActiveTeamMap.Clear();
                m_instance.m_activeTeamToOriginalCountMap.Clear();
                m_instance.m_lastUpdateTime = -1;
                m_instance = null;
            }
        }

        float m_lastUpdateTime = -1;
        public void Update()
        {
            float time = PvpTime.time;
            // Regrouping runs at most once per second, less often than the 0.2 s group ticks.
            if (m_lastUpdateTime < 0 || time - m_lastUpdateTime > 1f)
            {
                m_lastUpdateTime = time;
                for (int i = 0; i < m_activeTeams.Count; i++)
                    m_activeTeams[i].ResetGroup();
            }
        }

        int baseID = 0;
        /// <summary>
        /// Each read increments the counter, so ids start at 1 and are never handed out twice.
        /// </summary>
        int newID { get { return ++baseID; } }

        public AITeam CreateOriginalAITeam()
        {
            // The two reads give the original and its active team different ids, for example 1 and
            // 2.
            AITeam t = new AITeam(newID, false);
            m_originalTeams.Add(t);
            AITeam activeTeam = new AITeam(newID, true);
            m_activeTeams.Add(activeTeam);
            m_originalTeamToActiveTeamMap.Add(t, activeTeam);
            m_activeTeamToOriginalCountMap.Add(activeTeam, 1);
            return t;
        }

        public void DestroyAITeam(AITeam t)
        {
            if (m_originalTeams.Contains(t))
                m_originalTeams.Remove(t);
            if (m_originalTeamToActiveTeamMap.ContainsKey(t))
            {
                AITeam activeTeam = m_originalTeamToActiveTeamMap[t];
                //remove from active team
                foreach (int id in t.m_allMembers.Keys)
                {
                    activeTeam.RemoveUnit(t.m_allMembers[id]);
                }
                if (m_originalTeamToActiveTeamMap.ContainsKey(t))
                    m_originalTeamToActiveTeamMap.Remove(t);
                // The active team leaves the list only if no other original still maps to it.
                RemoveInvalidActiveTeam();
                t.DestroyAITeam();
                // An active team shared with other originals keeps running; otherwise its groups
                // are released.
                if (!m_originalTeamToActiveTeamMap.ContainsValue(activeTeam))
                    activeTeam.DestroyAITeam();
            }
        }



        public void AddUnit(AITeam t, GameObject unitGO)
        {
            //If the original team is not created
            //We create original team and, it should not be done here
            if (!m_originalTeams.Contains(t))
            {
                m_originalTeams.Add(t);
                AITeam activeTeam = new AITeam(newID, true);

                m_activeTeams.Add(activeTeam);
                m_originalTeamToActiveTeamMap.Add(t, activeTeam);
                m_activeTeamToOriginalCountMap.Add(activeTeam, 1);
            }

            t.AddUnit(unitGO);
            // The unit now joins the active team too; the repeated call below finds it already
            // mapped and does nothing.
            m_originalTeamToActiveTeamMap[t].AddUnit(unitGO);
            AITeam activeTeam1 = m_originalTeamToActiveTeamMap[t];
            if (t != activeTeam1)
            {
                activeTeam1.AddUnit(unitGO);
            }
        }

        public void RemoveUnit(AITeam t, GameObject unitGO)
        {
            // Unregistered teams are registered first so the lookup in the map below cannot fail.
            if (!m_originalTeams.Contains(t))
            {
                m_originalTeams.Add(t);
                AITeam activeTeam = new AITeam(newID, true);

                m_activeTeams.Add(activeTeam);
                m_originalTeamToActiveTeamMap.Add(t, activeTeam);
                m_activeTeamToOriginalCountMap.Add(activeTeam, 1);
            }
            t.RemoveUnit(unitGO);
            // The unit also leaves the active team; the repeated call below finds it no longer
            // mapped and does nothing.
            m_originalTeamToActiveTeamMap[t].RemoveUnit(unitGO);
            AITeam activeTeam1 = m_originalTeamToActiveTeamMap[t];
            if (t != activeTeam1)
            {
                activeTeam1.RemoveUnit(unitGO);
            }
        }

        public void Command(List<AITeam> teams, TeamCommand command)
        {
            if (teams.Count > 0)
            {
                // Every team in the list must be registered, as the lookups use the indexer and
                // throw for unknown keys.
                AITeam checkActiveTeam = m_originalTeamToActiveTeamMap[teams[0]];
                // Example: A and B both map to active X whose count is 2, so X is regrouped and
                // commanded; if X had been built for three originals, or B mapped elsewhere, a
                // split follows.
                bool needToSplit = m_activeTeamToOriginalCountMap[checkActiveTeam] != teams.Count;
                if (!needToSplit)
                {
                    for (int i = 1; i < teams.Count; i++)
                    {
                        AITeam t = teams[i];

                        if (m_originalTeamToActiveTeamMap[t] != checkActiveTeam)
                        {
                            needToSplit = true;
                            break;
                        }
                    }
                }

                if (!needToSplit)
                {
                    checkActiveTeam.ResetGroup();
                    checkActiveTeam.Command(command);
                }
                else
                {
                    // The new active team has no command yet, so units moved into it get plain
                    // one-member groups until the command below.
                    AITeam newActiveTeam = new AITeam(newID, true);
                    //暂定保持不解散原team

                    for (int i = 0; i < teams.Count; i++)
                    {
                        AITeam t = teams[i];
                        AITeam originalActiveTeam = m_originalTeamToActiveTeamMap[t];

                        List<GameObject> members = new List<GameObject>();
                        //原活动队伍移除该队伍 扔进新的队伍
                        foreach (int id in t.m_allMembers.Keys)
                        {
                            GameObject unitGo = t.m_allMembers[id];
                            members.Add(unitGo);
                        }
                        // Members are copied to a list first, as RemoveUnit and AddUnit would
                        // otherwise run while t.m_allMembers is being enumerated.
                        for (int mIndex = 0; mIndex < members.Count; mIndex++)
                        {
                            originalActiveTeam.RemoveUnit(members[mIndex]);
                            newActiveTeam.AddUnit(members[mIndex]);
                        }
                        m_originalTeamToActiveTeamMap[t] = newActiveTeam;
                        // The count equals the size of the list, so commanding the same set again
                        // takes the no-split path.
                        m_activeTeamToOriginalCountMap[newActiveTeam] = teams.Count;

                        m_activeTeams.Add(newActiveTeam);
                    }
                    // Regrouping before the command merges the one-member groups, so the command
                    // reaches the merged groups.
                    newActiveTeam.ResetGroup();
                    newActiveTeam.Command(command);
                    // Old active teams left with no original mapped to them are dropped from the
                    // list and from the count map.
                    RemoveInvalidActiveTeam();
                }
            }
        }

        private void RemoveInvalidActiveTeam()
        {
            // Teams are collected first and removed afterwards, so m_activeTeams is not changed
            // while it is scanned.
            List<AITeam> tobeRemoved = new List<AITeam>();
            for (int i = 0; i < m_activeTeams.Count; i++)
            {
                if (!m_originalTeamToActiveTeamMap.ContainsValue(m_activeTeams[i]))
                    tobeRemoved.Add(m_activeTeams[i]);
            }
            for (int i = 0; i < tobeRemoved.Count; i++)
            {
                m_activeTeams.Remove(tobeRemoved[i]);
                m_activeTeamToOriginalCountMap.Remove(tobeRemoved[i]);
            }
        }
    }
}
