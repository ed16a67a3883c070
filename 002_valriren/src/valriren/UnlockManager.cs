/*
 * Turns the unit, team leader and player skill unlock tables into two indexes for each kind: id to
 * required main level, and main level to the ids it unlocks. Init must fill these before GetUnits,
 * GetUnlockLv, Unlock or Lock can find anything. Unlock and Lock switch the active flags in
 * GameMgr.Data for every id indexed at a level. UnlockAll and LockAll use the full static id lists
 * instead of the index. The GetDefault methods read the tables directly for level 0.
 */
using System.Collections.Generic;
using valriren.Guide;

namespace valriren
{
    public static class UnlockManager
    {
        // 单位解锁信息
        private static Dictionary<UnitIDEnum, int> m_unitsUnlockLv = new Dictionary<UnitIDEnum, int>();
        // leader解锁信息
        private static Dictionary<TeamLeaderID, int> m_leadersUnlockLv = new Dictionary<TeamLeaderID, int>();
        // skill解锁信息
        private static Dictionary<SkillIDEnum, int> m_skillsUnlockLv = new Dictionary<SkillIDEnum, int>();
        // 单位分级信息
        private static Dictionary<int, List<UnitIDEnum>> m_unitsPerLv = new Dictionary<int, List<UnitIDEnum>>();
        // leader分级信息
        private static Dictionary<int, List<TeamLeaderID>> m_leadersPerLv = new Dictionary<int, List<TeamLeaderID>>();
        // skill分级信息
        private static Dictionary<int, List<SkillIDEnum>> m_skillsPerLv = new Dictionary<int, List<SkillIDEnum>>();

        // 从配置中构建解锁信息分级集合
        public static void Init()
        {
            // Nothing is cleared first, so each per-level list holds an id only once if Init runs
            // only once; the id-to-level maps are simply overwritten.
            foreach (UnitUnlockData d in UnitUnlockData.GetAll(false).Values)
            {
                // 单位解锁信息
                m_unitsUnlockLv[d.ID] = d.UnlockMainLv;
                // The list is created on the first id met for a level, e.g. the first entry with
                // UnlockMainLv 3 creates the list under key 3.
                if (!m_unitsPerLv.ContainsKey(d.UnlockMainLv))
                    m_unitsPerLv[d.UnlockMainLv] = new List<UnitIDEnum>();
                m_unitsPerLv[d.UnlockMainLv].Add(d.ID);
            }

            foreach (TeamLeaderUnlockData d in TeamLeaderUnlockData.GetAll(false).Values)
            {
                // leader解锁信息
                m_leadersUnlockLv[d.ID] = d.UnlockMainLv;
                if (!m_leadersPerLv.ContainsKey(d.UnlockMainLv))
                    m_leadersPerLv[d.UnlockMainLv] = new List<TeamLeaderID>();
                m_leadersPerLv[d.UnlockMainLv].Add(d.ID);
            }

            foreach (PlayerSkillUnlockData d in PlayerSkillUnlockData.GetAll(false).Values)
            {
                // skill 解锁信息
                m_skillsUnlockLv[d.ID] = d.UnlockMainLv;
                if (!m_skillsPerLv.ContainsKey(d.UnlockMainLv))
                    m_skillsPerLv[d.UnlockMainLv] = new List<SkillIDEnum>();
                m_skillsPerLv[d.UnlockMainLv].Add(d.ID);
            }

        }

        // 获取初始软件包里的unit
        public static List<UnitIDEnum> GetDefaultUnits()
        {
            // Reads the config table directly rather than the index, so it works before Init.
            List<UnitIDEnum> all_units = new List<UnitIDEnum>();
            foreach (UnitUnlockData d in UnitUnlockData.GetAll(false).Values)
            {
                if (d.UnlockMainLv == 0)
                {
                    all_units.Add(d.ID);
                }
            }

            return all_units;
        }

        // 获取初始软件包里的leader
        public static List<TeamLeaderID> GetDefaultLeaders()
        {
            List<TeamLeaderID> all_leaders = new List<TeamLeaderID>();
            foreach (TeamLeaderUnlockData d in TeamLeaderUnlockData.GetAll(false).Values)
            {
                if (d.UnlockMainLv == 0)
                {
                    all_leaders.Add(d.ID);
                }
            }

            return all_leaders;
        }

        // 获取初始软件包里的skill
        public static List<SkillIDEnum> GetDefaultSkills()
        {
            List<SkillIDEnum> all_skills = new List<SkillIDEnum>();
            foreach (PlayerSkillUnlockData d in PlayerSkillUnlockData.GetAll(false).Values)
            {
                if (d.UnlockMainLv == 0)
                {
                    all_skills.Add(d.ID);
                }
            }

            return all_skills;
        }

        // 获取某一特定等级的units
        public static List<UnitIDEnum> GetUnits(int lv)
        {
            // Returns the stored list itself, so changing it changes the index; null for a level
            // with no entries.
            if (m_unitsPerLv.ContainsKey(lv))
                return m_unitsPerLv[lv];
            else
                return null;
        }

        // 获取某一特定等级的leaders
        public static List<TeamLeaderID> GetLeaders(int lv)
        {
            if (m_leadersPerLv.ContainsKey(lv))
                return m_leadersPerLv[lv];
            else
                return null;
        }

        // 获取某一特定等级的skills
        public static List<SkillIDEnum> GetSkills(int lv)
        {
            if (m_skillsPerLv.ContainsKey(lv))
                return m_skillsPerLv[lv];
            else
                return null;
        }

        // 获取某个unit解锁的等级
        public static int GetUnlockLv(UnitIDEnum id)
        {
            // Ids missing from the unlock config get the fixed value 1000000.
            if (m_unitsUnlockLv.ContainsKey(id))
                return m_unitsUnlockLv[id];
            else
                return 1000000;
        }

        // 获取某个skill解锁的等级
        public static int GetUnlockLv(SkillIDEnum id)
        {
            if (m_skillsUnlockLv.ContainsKey(id))
                return m_skillsUnlockLv[id];
            else
                return 1000000;
        }

        // 获取某个leader解锁的等级
        public static int GetUnlockLv(TeamLeaderID id)
        {
            if (m_leadersUnlockLv.ContainsKey(id))
                return m_leadersUnlockLv[id];
            else
                return 1000000;
        }

        public static void Unlock(int lv)
        {
            UniLog.Log("Unlock : "+lv);
            Handle(lv, true);
        }

        /// <summary>
        /// Sets the active flag for every unit, leader and skill indexed at lv, and logs each
        /// change; a level with no entries changes nothing.
        /// </summary>
        private static void Handle(int lv, bool isUnlock)
        {
            UniLog.Log("Unlock Lv:" + lv);
            List<UnitIDEnum> unit_list = GetUnits(lv);
            if (unit_list != null)
            {
                foreach (UnitIDEnum id in unit_list)
                {
                    UniLog.Log("Unlock unit: " + id);
                    GameMgr.Data.unitData.SetUnitActive(id, isUnlock);
                    // The guide call always passes true, whether or not isUnlock is set.
                    if (id == UnitIDEnum.UU_Crab)
                    {
                        GuideController.Instance.ActiveSchoolfieldUnitGuide(id, true);
                    }
                }
            }

            List<TeamLeaderID> leader_list = GetLeaders(lv);
            if (leader_list != null)
            {
                foreach (TeamLeaderID id in leader_list)
                {
                    UniLog.Log("Unlock leader: " + id);
                    GameMgr.Data.leaderData.SetLeaderActive(id, isUnlock);
                }
            }

            List<SkillIDEnum> skill_list = GetSkills(lv);
            if (skill_list != null)
            {
                foreach (SkillIDEnum id in skill_list)
                {
                    UniLog.Log("Unlock skill: " + id);
                    GameMgr.Data.playerSkillData.SetSkillActive(id, isUnlock);
                }
            }
        }

        public static void UnlockAll()
        {
            HandleAll(true);
        }

        public static void LockAll()
        {
            HandleAll(false);
        }

        /// <summary>
        /// Goes over the full static lists rather than the unlock index, so ids missing from the
        /// unlock config are also switched. Leaders come from every TeamLeaderID value except
        /// Undefine.
        /// </summary>
        private static void HandleAll(bool isUnlock)
        {
            List<UnitIDEnum> unitList = UnitStaticData.GetAllUnits();
            foreach (UnitIDEnum id in unitList)
            {
                GameMgr.Data.unitData.SetUnitActive(id, isUnlock);
            }

            foreach (TeamLeaderID id in System.Enum.GetValues(typeof(TeamLeaderID)))
            {
                if (id == TeamLeaderID.Undefine)
                {
                    continue;
                }

                GameMgr.Data.leaderData.SetLeaderActive(id, isUnlock);
            }

            {
                //玩家技能
                var skillList = PlayerSkillStaticData.GetAllPlayerSkills();
                foreach (var id in skillList)
                {
                    GameMgr.Data.playerSkillData.SetSkillActive(id, isUnlock);
                }
            }
        }

        public static void Lock(int lv)
        {
            Handle(lv, false);
        }

        /// <summary>
        /// Does nothing if either bound is negative. The bounds are put in order and the walk runs
        /// downward and includes both ends, e.g. Lock(2, 5) swaps them and locks levels 5, 4, 3 and
        /// 2.
        /// </summary>
        public static void Lock(int fromLv, int toLv)
        {
            if (fromLv < 0 || toLv < 0)
            {
                return;
            }

            if (fromLv < toLv)
            {
                int temp = toLv;
                toLv = fromLv;
                fromLv = temp;
            }

            for (int i = fromLv; i >= toLv; i--)
            {
                Handle(i, false);
            }
        }
    }
}
