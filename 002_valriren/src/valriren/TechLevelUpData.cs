/*
 * Wraps one player skill's saved level state and its per-level config rows into a view the upgrade
 * UI can query, then builds a registry of such views for every unit, trap and player skill.
 * PlayerSkillLevelUpInfo takes the saved entry for its skill once, at construction, and looks up
 * config by skill and current level on each property read, so costs and times follow the current
 * level. A skill upgrade runs as follows: CanLevelUp checks the gates, StartLevelUp stamps the
 * server time and sets the state, LevelUpLeftTime counts down from that stamp, and CancelLevelUp
 * or LevelUpImmediately end it. TechLevelUpData scans its three dictionaries to report a running
 * upgrade, and lists items whose next building gate is exactly one tech-center level above the
 * current one.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren.UI;

namespace valriren
{
/// <summary>
/// 玩家技能 升级信息
/// </summary>
public class PlayerSkillLevelUpInfo : ILevelUpInfo
{
    public readonly SkillIDEnum m_skillID;
    /// <summary>
    /// Saved per-skill entry from the player data dictionary; stays null when the skill has no
    /// saved entry. StartLevelUp and CancelLevelUp change its fields.
    /// </summary>
    private PlayerSkillLevelInfo m_playerLevelInfo;
    /// <summary>
    /// Taken from the skill's base config row; stays 0 when no row exists, and then the 0 &lt;
    /// CurLevel &lt; m_maxLevel range is empty, so every cost and time getter returns 0.
    /// </summary>
    private int m_maxLevel;

    public PlayerSkillLevelUpInfo(SkillIDEnum skillID)
    {
        m_skillID = skillID;
        // A skill missing from saved data keeps a null entry rather than throwing on the indexer.
        if (GameMgr.Data.playerSkillData.m_playerSkillLevel.ContainsKey(skillID))
        {
            m_playerLevelInfo = GameMgr.Data.playerSkillData.m_playerSkillLevel[skillID];
        }
        // The one-argument Get returns the base row, used only for MaxLevel.
        PlayerSkillLevelData data = PlayerSkillLevelData.Get(skillID);
        if (data != null)
        {
            m_maxLevel = data.MaxLevel;
        }
    }

    // implement ILevelUpInfo
    public int UnitID
    {
        get { return (int)m_skillID; }
    }

    /// <summary>
    /// 此技能是否已经解锁
    /// </summary>
    public bool Actived
    {
        get
        {
            // Returns before any use of the entry, which lets callers test Actived before reading
            // CurLevel or LevelUping.
            if (m_playerLevelInfo == null)
            {
                return false;
            }
            // A saved level with no matching config row counts as not unlocked.
            PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
            return m_playerLevelInfo != null && m_playerLevelInfo.m_level > 0 && curData != null;
        }
    }

    /// <summary>
    /// 当前等级
    /// </summary>
    public int CurLevel
    {
        // No null check here, so this needs a saved entry to exist.
        get { return m_playerLevelInfo.m_level; }
    }

    /// <summary>
    /// 最大等级
    /// </summary>
    public int MAX_LEVEL
    {
        get
        {
            return m_maxLevel;
        }
    }

    /// <summary>
    /// 是否正在升级
    /// </summary>
    public bool LevelUping
    {
        get
        {
            return m_playerLevelInfo.m_state == PlayerSkillLevelUpState.LevelUp;
        }
    }

    /// <summary>
    /// 升下一级需要晶体
    /// </summary>
    public int NeedCrystal
    {
        get
        {
            int res = 0;
            // The cost from level N to N+1 sits on the level-N row. Level 0 (locked) or the max
            // level gives 0; with max 10, level 10 gives 0 and level 3 gives Cost[0] of the
            // level-3 row.
            if (0 < CurLevel && CurLevel < m_maxLevel)
            {
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    // Cost is indexed 0 crystal, 1 titanium, 2 iron, 3 uranium, the same order
                    // CanLevelUp checks.
                    res = curData.Cost[0];
                }
                else
                {
                    // A missing row is logged and the getter returns 0.
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }
            return res;
        }
    }
    /// <summary>
    /// 升下一级需要钛
    /// </summary>
    public int NeedTitanium
    {
        get
        {
            int res = 0;
            // Same range and row as NeedCrystal, reading index 1 of Cost.
            if (0 < CurLevel && CurLevel < m_maxLevel)
            {
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    res = curData.Cost[1];
                }
                else
                {
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }
            return res;
        }
    }

    /// <summary>
    /// 升下一级需要铁
    /// </summary>
    public int NeedIron
    {
        get
        {
            int res = 0;
            // Same range and row, reading index 2 of Cost.
            if (0 < CurLevel && CurLevel < m_maxLevel)
            {
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    res = curData.Cost[2];
                }
                else
                {
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }
            return res;
        }

    }

    /// <summary>
    /// 升下一级需要铀
    /// </summary>
    public int NeedUranium
    {
        get
        {
            int res = 0;
            // Same range and row, reading index 3 of Cost.
            if (0 < CurLevel && CurLevel < m_maxLevel)
            {
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    res = curData.Cost[3];
                }
                else
                {
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }
            return res;
        }

    }

    /// <summary>
    /// 升级剩余时间（不在升级状态时为0）
    /// </summary>
    public float LevelUpLeftTime
    {
        get
        {
            float res = 0;
            // Gated only on the LevelUp state, not on the level range the cost getters use.
            if (LevelUping)
            {
                // 服务器已过去多少时间
                float pastTime = ServerTimeMgr.GetServerTime() - m_playerLevelInfo.m_startLevelUpTime;

                // The current level's row holds the duration of the running N to N+1 upgrade, the
                // same value LevelUpWholeTime reports.
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    int totalTime = curData.UpTime; 
                    // Clamped at zero once the time has run out. With UpTime 600, started 200 s
                    // ago gives 400; started 650 s ago gives 0, not -50.
                    res = Mathf.Max(0, totalTime - pastTime);
                }
                else
                {
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }
            return res;
        }
    }

    /// <summary>
    /// 升级总需时间
    /// </summary>
    public float LevelUpWholeTime
    {
        get
        {
            float res = 0;
            // Uses the same level range as the cost getters, so this gives 0 at level 0 or at max
            // level, whether or not an upgrade is running.
            if (0 < CurLevel && CurLevel < m_maxLevel)
            {
                PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
                if (curData != null)
                {
                    res = curData.UpTime;
                }
                else
                {
                    UniLog.LogError("m_skillID: " + m_skillID + "  CurLevel: " + CurLevel);
                }
            }

            return res;
        }

    }

    /// 花费钻石
    public int CostDiamond
    {
        get
        {
            // Rounds the remaining seconds up, so 12.3 s is priced as 13 s; it is 0 when no
            // upgrade is running.
            int leftTime = Mathf.Max(0, Mathf.CeilToInt(LevelUpLeftTime));
            int cost = UtilDiamond.CostOfTime(leftTime);
            return cost;
        }
    }

    /// <summary>
    /// 直接升级的钻石开销
    /// </summary>
    public int DirectLevelUpCostDiamond
    {
        get
        {
            // Prices only the crystal cost plus the full upgrade time, not the time left.
            int cost = UtilDiamond.CostOfRes(ResourceType.Crystal, NeedCrystal);
            cost += UtilDiamond.CostOfTime(Mathf.CeilToInt(LevelUpWholeTime));
            return cost;
        }
    }

    public string Name
    {
        get { return UtilLocalization.GetDisplayName(m_skillID); }
    }

    public string Description
    {
        get { return UtilLocalization.GetDisplayDesc(m_skillID); }
    }

    /// <summary>
    /// 技能当前的详细信息
    /// </summary>
    public TechDetailInfo DetailCurLevel
    {
        get
        {
            TechDetailInfo detail = null;
            // Null for a skill that is not unlocked, so callers must handle null.
            if (Actived)
            {
                detail = new PlayerSkillDetailInfo(m_skillID, this.CurLevel);
            }
            return detail;
        }
    }

    /// <summary>
    /// 技能下一等级信息
    /// </summary>
    public TechDetailInfo DetailNextLevel
    {
        get
        {
            TechDetailInfo detail = null;
            if (Actived)
            {
                // The Min keeps this at MAX_LEVEL, so at max 10 with level 10 the next-level
                // detail also shows level 10.
                detail = new PlayerSkillDetailInfo(m_skillID, Mathf.Min(CurLevel + 1, MAX_LEVEL));
            }
            return detail;
        }
    }

    /// <summary>
    /// 升到下一等级所需的建筑等级
    /// </summary>

    public int LevelUpNeedBuildLevel
    {
        get
        {
            // Defaults to 1 when the current level has no config row.
            int level = 1;
            PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
            if (curData != null)
            {
                level = curData.upgrade_limited_by_building_level;
            }
            return level;
        }
    }

    /// <summary>
    /// 是否可以升级
    /// </summary>
    public TechLevelUpResult CanLevelUp(out List<BuyResourceItem> lackResource)
    {
        TechLevelUpResult res = TechLevelUpResult.Success;
        PlayerSkillLevelData curData = PlayerSkillLevelData.Get(m_skillID, CurLevel);
        Building upgradeBuild = null;
        if (curData != null)
        {
            // The gating building comes from the row's building ID, so it is looked up only when
            // the row exists.
            upgradeBuild = DefenseManager.Instance.GetSingleBuilding(curData.upgrade_limited_by_building_id);
        }
        // Always non-null, and it holds at most one item, because the else-if chain stops at the
        // first shortfall. Crystal is reported before titanium even when both are short.
        lackResource = new List<BuyResourceItem>();
        if (curData == null)
        {
            res = TechLevelUpResult.InValidUnitOrTech;
        }
        else if (CurLevel >= m_maxLevel)
        {
            res = TechLevelUpResult.MaxLevel;
        }
        else if (upgradeBuild == null || upgradeBuild.level < curData.upgrade_limited_by_building_level)
        {
            res = TechLevelUpResult.LowTechCenterLevel;
        }
        else if (GameMgr.Data.userAsset.crystal < curData.Cost[0])
        {
            res = TechLevelUpResult.NotEnoughResource;
            // Records only the amount still missing; needing 500 crystal with 300 held adds
            // Crystal 200.
            lackResource.Add(new BuyResourceItem(ResourceType.Crystal, curData.Cost[0] - GameMgr.Data.userAsset.crystal));
        }
        else if (GameMgr.Data.userAsset.titanium < curData.Cost[1])
        {
            res = TechLevelUpResult.NotEnoughResource;
            lackResource.Add(new BuyResourceItem(ResourceType.Titanium, curData.Cost[1] - GameMgr.Data.userAsset.titanium));
        }
        else if (GameMgr.Data.userAsset.iron < curData.Cost[2])
        {
            res = TechLevelUpResult.NotEnoughResource;
            lackResource.Add(new BuyResourceItem(ResourceType.Iron, curData.Cost[2] - GameMgr.Data.userAsset.iron));
        }
        else if (GameMgr.Data.userAsset.uranium < curData.Cost[3])
        {
            res = TechLevelUpResult.NotEnoughResource;
            lackResource.Add(new BuyResourceItem(ResourceType.Uranium, curData.Cost[3] - GameMgr.Data.userAsset.uranium));
        }
        return res;
    }

    /// <summary>
    /// 开始升级
    /// </summary>
    public void StartLevelUp()
    {
        // LevelUpLeftTime measures elapsed time from this server timestamp.
        m_playerLevelInfo.m_startLevelUpTime = ServerTimeMgr.GetServerTime();
        m_playerLevelInfo.m_state = PlayerSkillLevelUpState.LevelUp;
    }

    /// <summary>
    /// 取消升级
    /// </summary>
    public void CancelLevelUp()
    {
        // With the state back to None, LevelUping is false and LevelUpLeftTime falls back to 0.
        m_playerLevelInfo.m_startLevelUpTime = -1;
        m_playerLevelInfo.m_state = PlayerSkillLevelUpState.None;
    }

    public void LevelUpImmediately()
    {
        // Completion is left to the saved entry; this object keeps no other state to update.
        m_playerLevelInfo.FinishLevelUp(m_skillID);
    }

    public bool GetCurData()
    {
        {
            // Delegates to the saved entry with this skill's ID.
            return m_playerLevelInfo.GetCurData(m_skillID);
        }
    }

    public int UnlockLevel
    {
        get
        {
            return UnlockManager.GetUnlockLv(m_skillID);
        }
    }
}




/// <summary>
///  科技升级数据：单位、陷阱和玩家技能
/// </summary>
public class TechLevelUpData
{
    public Dictionary<UnitIDEnum, UnitLevelUpInfo> m_units;     // 所有单位的升级信息
    public Dictionary<UnitIDEnum, TrapLevelUpInfo> m_traps;     // 所有陷阱的升级信息
    public Dictionary<SkillIDEnum, PlayerSkillLevelUpInfo> m_skills;   // 玩家技能升级信息

    /// <summary>
    /// Adds one entry per ID in each static list, in list order; Dictionary.Add throws if a list
    /// repeats an ID.
    /// </summary>
    public TechLevelUpData()
    {
        m_units = new Dictionary<UnitIDEnum, UnitLevelUpInfo>();
        // GetAllUnits is called on each iteration, for the bound and again for the element.
        for (int i = 0; i < UnitStaticData.GetAllUnits().Count; ++i)
        {
            UnitIDEnum unitType = UnitStaticData.GetAllUnits()[i];
            m_units.Add(unitType, new UnitLevelUpInfo(unitType));
        }
        m_traps = new Dictionary<UnitIDEnum, TrapLevelUpInfo>();
        for (int i = 0; i < TrapStaticData.GetAllTraps().Count; ++i)
        {
            UnitIDEnum trapType = TrapStaticData.GetAllTraps()[i];
            m_traps.Add(trapType, new TrapLevelUpInfo(trapType));
        }


        // Each skill view takes its saved entry now, so skills added to saved data later are not
        // picked up by this instance.
        m_skills = new Dictionary<SkillIDEnum, PlayerSkillLevelUpInfo>();
        for (int i = 0; i < PlayerSkillStaticData.GetAllPlayerSkills().Count; ++i)
        {
            SkillIDEnum skillType = PlayerSkillStaticData.GetAllPlayerSkills()[i];
            m_skills.Add(skillType, new PlayerSkillLevelUpInfo(skillType));
        }
    }

    /// <summary>
    /// True if any unit, trap or unlocked skill is upgrading; each scan is skipped once an earlier
    /// one has found a match.
    /// </summary>
    public bool LevelUping
    {
        get
        {
            bool res = false;
            foreach (UnitIDEnum unitType in m_units.Keys)
            {
                if (m_units[unitType].LevelUping)
                {
                    res = true;
                    break;
                }
            }
            if (!res)
            {
                foreach (UnitIDEnum unitType in m_traps.Keys)
                {
                    if (m_traps[unitType].LevelUping)
                    {
                        res = true;
                        break;
                    }
                }
            }

            if (!res)
            {
                foreach (SkillIDEnum skillType in m_skills.Keys)
                {
                    // Actived is read first, and && short-circuits, so LevelUping is never read
                    // for a skill with no saved entry.
                    if (m_skills[skillType].Actived && m_skills[skillType].LevelUping)
                    {
                        res = true;
                        break;
                    }
                }
            }

            return res;
        }
    }

    /// <summary>
    /// Returns the first match, checking units, then skills, then traps, which differs from the
    /// unit, trap, skill order in LevelUping.
    /// </summary>
    public UI_UnitType GetLevelUpingUnit(out int unitID)
    {
        foreach (UnitIDEnum unitType in m_units.Keys)
        {
            if (m_units[unitType].LevelUping)
            {
                unitID = (int)unitType;
                return UI_UnitType.Unit;
            }
        }
        foreach (SkillIDEnum skillType in m_skills.Keys)
        {
            if (m_skills[skillType].Actived && m_skills[skillType].LevelUping)
            {
                unitID = (int)skillType;
                return UI_UnitType.Skill;
            }
        }
        foreach (UnitIDEnum trapType in m_traps.Keys)
        {
            if (m_traps[trapType].LevelUping)
            {
                unitID = (int)trapType;
                return UI_UnitType.Mine;
            }
        }
        // The out parameter must be set on every path, so 0 pairs with None when nothing is
        // upgrading.
        unitID = 0;
        return UI_UnitType.None;
    }

    /// <summary>
    /// 所有科技中心等级限制的兵种列表
    /// </summary>
    public List<UnitIDEnum> unitsLimitByTechCenterLevel
    {
        get
        {
            // Walks levels 1 to MaxLevel of each unit and adds the unit if any level requires
            // exactly tech-center level + 1. With the center at 4, a unit whose level 6 needs
            // building level 5 is included; units gated only at other levels are not.
            List<UnitIDEnum> units = new List<UnitIDEnum>();
            var unitEnums = UnitStaticData.GetAllUnits();
            // The tech center is fetched once per call and its level is read inside the loop.
            Building tcBld = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_TechCenter);
            for (int i = 0; i < unitEnums.Count; ++i)
            {
                UnitIDEnum unitType = unitEnums[i];
                UnitLevelData unitData = UnitLevelData.Get(unitType);
                if (unitData != null)
                {
                    int max = unitData.MaxLevel;
                    for (int j = 0; j < max; ++j)
                    {
                        // Config levels start at 1, hence j + 1.
                        unitData = UnitLevelData.Get(unitType, j + 1);
                        if (unitData != null)
                        {
                            if (tcBld.level + 1 == unitData.LimitBuildingLevel)
                            {
                                units.Add(unitType);
                                // The break keeps each unit in the list at most once.
                                break;
                            }
                        }
                    }
                }
            }

            return units;
        }
    }

    /// <summary>
    /// 所有科技中心等级限制的陷阱列表
    /// </summary>
    public List<UnitIDEnum> trapsLimitByTechCenterLevel
    {
        get
        {
            List<UnitIDEnum> traps = new List<UnitIDEnum>();
            // Same scan as for units, using the trap level table and its LimitBuildingLevel.
            var trapEnums = TrapStaticData.GetAllTraps();
            Building tcBld = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_TechCenter);
            for (int i = 0; i < trapEnums.Count; ++i)
            {
                UnitIDEnum trapType = trapEnums[i];
                BuildingTrapLevelData trapData = BuildingTrapLevelData.Get(trapType);
                if (trapData != null)
                {
                    int max = trapData.MaxLevel;
                    for (int j = 0; j < max; ++j)
                    {
                        trapData = BuildingTrapLevelData.Get(trapType, j + 1);
                        if (trapData != null)
                        {
                            if (tcBld.level + 1 == trapData.LimitBuildingLevel)
                            {
                                traps.Add(trapType);
                                break;
                            }
                        }
                    }
                }
            }

            return traps;
        }
    }

    /// <summary>
    /// 所有科技中心等级限制的技能列表
    /// </summary>
    public List<SkillIDEnum> skillsLimitByTechCenterLevel
    {
        get
        {
            List<SkillIDEnum> skills = new List<SkillIDEnum>();
            // Same scan, but skill rows are compared by upgrade_limited_by_building_level alone
            // against the tech center, whereas CanLevelUp looks up the building named in each row.
            var skillEnums = PlayerSkillStaticData.GetAllPlayerSkills();
            Building tcBld = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_TechCenter);
            for (int i = 0; i < skillEnums.Count; ++i)
            {
                SkillIDEnum skillType = skillEnums[i];
                PlayerSkillLevelData skillData = PlayerSkillLevelData.Get(skillType);
                if (skillData != null)
                {
                    int max = skillData.MaxLevel;
                    for (int j = 0; j < max; ++j)
                    {
                        skillData = PlayerSkillLevelData.Get(skillType, j + 1);
                        if (skillData != null)
                        {
                            if (tcBld.level + 1 == skillData.upgrade_limited_by_building_level)
                            {
                                skills.Add(skillType);
                                break;
                            }
                        }
                    }
                }
            }

            return skills;
        }
    }
}
}
