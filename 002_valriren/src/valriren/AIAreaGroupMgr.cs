/*
 * Keeps every live area group in one static instance, keyed by a ushort id; GetInstance returns
 * null until CreateInstance runs and again after DestroyInstance. New groups take the lowest id
 * not in use, so ids freed by DestroyGroup are handed out again. Update runs group logic at most
 * once per 0.2 s of PvpTime, and only for groups created for an active team. DestroyGroup runs the
 * group's own teardown before dropping it from the table.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
    /// <summary>
    /// 场景动态格子(移动队伍， 攻击目标组)管理器
    /// </summary>
    public class AIAreaGroupMgr
    {
        private static AIAreaGroupMgr m_instance;
        private Dictionary<ushort, AIAreaGroup> m_groups;
        /// <summary>
        /// A negative value means no update has run yet, so the first Update call always does its
        /// work.
        /// </summary>
        private float m_lastUpdateTime = -1;

        private AIAreaGroupMgr()
        {
            m_groups = new Dictionary<ushort, AIAreaGroup>();
        }

        /// <summary>
        /// Calling it again while an instance exists keeps the existing instance and its groups.
        /// </summary>
        public static void CreateInstance()
        {
            if (m_instance == null)
            {
                m_instance = new AIAreaGroupMgr();
            }
        }

        public static AIAreaGroupMgr GetInstance()
        {
            return m_instance;
        }

        public static void DestroyInstance()
        {
            if (m_instance != null)
            {
                m_instance.m_groups.Clear();
                m_instance.m_lastUpdateTime = -1;
                m_instance = null;
            }
        }

        public AIAreaGroup CreateGroup(bool isInActiveTeam)
        {
            AIAreaGroup newAIAreaGroup = null;
            // The id comes from a scan of the current table, so with 0, 1 and 3 in use the new
            // group gets 2.
            ushort id = GenerateGroupID(m_groups);
            newAIAreaGroup = new AIAreaGroup(id, isInActiveTeam);
            m_groups.Add(id, newAIAreaGroup);
            return newAIAreaGroup;
        }

        //获取一个没有在使用的groupID(在m_groups中不存在)
        public static ushort GenerateGroupID(Dictionary<ushort, AIAreaGroup> lastGroups)
        {
            // Scans 0 up to 65534 and stops at the first free id; if every id in that range is
            // taken the result stays 0.
            ushort retGroupID = 0; 
            for (ushort i = 0; i < ushort.MaxValue; ++i)
            {
                if (!lastGroups.ContainsKey(i))
                {
                    retGroupID = i;
                    break;
                }
            }
            return retGroupID;
        }

        public void Update()
        {
            float time = PvpTime.time;
            // Throttle: with the last run at 1.0, a call at 1.15 does nothing and a call at 1.25
            // runs and becomes the new reference time.
            if (m_lastUpdateTime < 0 || time - m_lastUpdateTime > 0.2f)
            {
                m_lastUpdateTime = time;
                foreach (var groupID in m_groups.Keys)
                {
                    //Only do active team group logic
                    if (m_groups[groupID].m_isInActiveTeam)
                        m_groups[groupID].Update();
                }
            }    
        }

        public void DestroyGroup(ushort groupID)
        {
            if (m_groups.ContainsKey(groupID))
            {
                // The group's teardown runs while it is still in the table, then its id becomes
                // free for CreateGroup.
                m_groups[groupID].DestroyAIAreaGroup();
                m_groups.Remove(groupID);
            }
        }

        /// <summary>
        /// Returns null for an id that is not registered, including one already destroyed.
        /// </summary>
        public AIAreaGroup GetAIGroup(ushort groupID)
        {
            AIAreaGroup aiGroup = null;
            if (m_groups.ContainsKey(groupID))
            {
                aiGroup = m_groups[groupID];
            }
            return aiGroup;
        }
    }
}
