/*
 * Builds upgrade views for units and traps. The TechDetailInfo subclasses fill a feature-to-value
 * map from config rows for one id and level, logging an error and leaving the map empty when a row
 * is missing. UnitLevelUpInfo and TrapLevelUpInfo pair the player's saved level record from
 * GameMgr.Data with per-level config to compute crystal cost, upgrade durations, diamond prices
 * and prerequisites, and move the record between idle and upgrading through StartLevelUp,
 * CancelLevelUp and LevelUpImmediately. Remaining time is measured in ServerTimeMgr seconds, so
 * the stored start stamp and the current reading share one baseline.
 */
namespace valriren
{

    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using valriren.UI;

    //军事科技细节
    public class TechDetailInfo
    {
        /// <summary>
        /// Keyed by feature; Dictionary.Add throws on a repeated key, so each constructor adds
        /// every feature once, and the map stays empty when config lookup fails.
        /// </summary>
        public Dictionary<FeatureType, float> m_data;

        public TechDetailInfo()
        {
            m_data = new Dictionary<FeatureType, float>();
        }
    }

    // 军事科技详情-单位
    public class UnitDetailInfo : TechDetailInfo
    {
        /// <summary>
        /// Needs both the unit's base row and its per-level row. Several entries reuse one source:
        /// Atk, AtkGround and Treatment all come from data.Atk, and the generic and ground range
        /// and attack speed share the base values.
        /// </summary>
        public UnitDetailInfo(UnitIDEnum u, int level)
            : base()
        {
            UnitData uData = UnitData.Get(u);
            UnitLevelData data = UnitLevelData.Get(u, level);

            if (uData != null && data != null)
            {
                m_data.Add(FeatureType.Hp, data.Hp);//生命值 
                m_data.Add(FeatureType.Atk, data.Atk);//攻击力
                m_data.Add(FeatureType.AtkGround, data.Atk);//针对地面的攻击力
                m_data.Add(FeatureType.AtkSky, data.Atk2);//攻击力-天空
                m_data.Add(FeatureType.Range, uData.Range);//攻击距离
                m_data.Add(FeatureType.RangeGround, uData.Range);//攻击陆地攻击距离
                m_data.Add(FeatureType.RangeSky, uData.Range2);//攻击天空攻击距离
                m_data.Add(FeatureType.AtkSpeed, uData.AtkSpeed);//攻击速度
                m_data.Add(FeatureType.AtkSpeedGround, uData.AtkSpeed);//地面攻击速度
                m_data.Add(FeatureType.AtkSpeedSky, uData.AtkSpeed2);//攻击天空速度
                m_data.Add(FeatureType.MoveSpeed, uData.MoveSpeed);// 移动速度
                m_data.Add(FeatureType.Treatment, data.Atk);// 治疗量（攻击力）
                m_data.Add(FeatureType.Population, uData.Population);//人口
                m_data.Add(FeatureType.ProductionTime, data.Time);//制造时间
                // Only the first element of the level's Cost array is shown.
                m_data.Add(FeatureType.Cost, data.Cost[0]);
                m_data.Add(FeatureType.Exp, data.Exp);// 获得经验
                m_data.Add(FeatureType.UnitSkillLevel, data.UnitSkillLevel);// 技能等级
            }
            else
            {
                UniLog.LogError("UnitDetailInfo: " + u + "  " + level);
            }
        }
    }

    // 军事科技详情-陷阱
    public class TrapDetailInfo : TechDetailInfo
    {
        /// <summary>
        /// Damage and InnerDamage both take the level's Atk, OuterDamage takes Atk2, while range
        /// and move speed come from the trap's base unit row.
        /// </summary>
        public TrapDetailInfo(UnitIDEnum u, int level)
            : base()
        {
            UnitData uData = UnitData.Get(u);
            BuildingTrapLevelData data = BuildingTrapLevelData.Get(u, level);

            if (uData != null && data != null)
            {
                m_data.Add(FeatureType.Hp, data.Hp);//生命值 
                m_data.Add(FeatureType.Damage, data.Atk);//伤害
                m_data.Add(FeatureType.InnerDamage, data.Atk);//内部伤害
                m_data.Add(FeatureType.OuterDamage, data.Atk2);// 外部伤害
                m_data.Add(FeatureType.Vertigotime, data.Vertigotime);// 眩晕时间
                m_data.Add(FeatureType.EffectRange, uData.Range);//效果范围                 
                m_data.Add(FeatureType.MoveSpeed, uData.MoveSpeed);//运动速度
                m_data.Add(FeatureType.Exp, data.Exp);// 获得经验
            }
            else
            {
                UniLog.LogError("TrapDetailInfo: " + u + "  " + level);
            }
        }
    }

    // 技能详情
    public class PlayerSkillDetailInfo : TechDetailInfo
    {
        public PlayerSkillDetailInfo(SkillIDEnum s, int level)
            : base()
        {
            // Hp and Atk come from the SubmachineGun defense-building row at the same level,
            // whatever skill s is; all three rows must exist or nothing is added.
            BuildingDefLevelData data2 = BuildingDefLevelData.Get(UnitIDEnum.SubmachineGun, level);
            PlayerSkillLevelData data = PlayerSkillLevelData.Get(s, level);
            PlayerSkillData pData = PlayerSkillData.Get(s);

            if (data2 != null && data != null && pData != null)
            {
                m_data.Add(FeatureType.Hp, data2.Hp);
                m_data.Add(FeatureType.Atk, data2.Atk);//攻击力
                m_data.Add(FeatureType.Damage, data.Damage);//伤害
                m_data.Add(FeatureType.EffectRange, pData.Scope);// 影响范围
                m_data.Add(FeatureType.Exp, data.Exp);// 获得经验
                m_data.Add(FeatureType.Treatment, data.Damage);// 治疗量（攻击力）
                m_data.Add(FeatureType.InitialValue, pData.InitialValue);// 初始值
                m_data.Add(FeatureType.Duration, data.Duration);// 时间
            }
            else
            {
                UniLog.LogError("PlayerSkillDetailInfo: " + s + "  " + level);
            }
        }
    }

    //兵种升级详情
    public class UnitLevelUpInfo : ILevelUpInfo
    {
        /// <summary>
        /// Stays null when the player has no saved record for this unit; CurLevel, LevelUping and
        /// the upgrade actions read it directly and so need it to exist.
        /// </summary>
        public readonly UnitIDEnum m_unitID;
        private UnitLevelInfo m_unitLevelInfo;
        /// <summary>
        /// Stays 0 when no config exists, which makes NeedCrystal and LevelUpWholeTime return 0 and
        /// CanLevelUp report MaxLevel once a level row is found.
        /// </summary>
        private int m_maxLevel = 0;

        public UnitLevelUpInfo(UnitIDEnum unitID)
        {
            m_unitID = unitID;
            if (GameMgr.Data.unitData.m_unitLevel.ContainsKey(unitID))
                m_unitLevelInfo = GameMgr.Data.unitData.m_unitLevel[unitID];
            UnitLevelData configInfo = UnitLevelData.Get(unitID);
            if (configInfo != null)
            {
                m_maxLevel = configInfo.MaxLevel;
            }
        }

        public int UnitID
        {
            get { return (int)m_unitID; }
        }

        public bool Actived
        {
            get
            {
                // The config lookup is skipped when the record is missing, because CurLevel would
                // dereference it; active means a record, a level above 0 and a config row for that
                // level.
                UnitLevelData config = m_unitLevelInfo == null ? null : UnitLevelData.Get(m_unitID, CurLevel);
                return m_unitLevelInfo != null &&
                        m_unitLevelInfo.m_level > 0 &&
                        config != null;
            }
        }

        public int CurLevel
        {
            get { return m_unitLevelInfo.m_level; }
        }

        public int MAX_LEVEL
        {
            get { return m_maxLevel; }
        }

        public bool LevelUping
        {
            get { return m_unitLevelInfo.m_state == UnitLevelUpState.LevelUp; }
        }

        public int NeedCrystal
        {
            get
            {
                int upCost = 0;
                // The price to leave a level sits on that level's own row, and is charged only for
                // levels 1 through max-1; with max 10, level 10 costs 0.
                if (0 < CurLevel && CurLevel < m_maxLevel)
                {
                    UnitLevelData config = UnitLevelData.Get(m_unitID, CurLevel);
                    if (config != null)
                    {
                        upCost = UtilConfig.UpCost(config);
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID + "  CurLevel: " + CurLevel);
                    }
                }

                return upCost;
            }
        }

        public float LevelUpLeftTime
        {
            get
            {
                float restTimeInSeconds = 0f;
                // Both the stored start and GetServerTime are seconds since the ServerTimeMgr
                // start. Example: UpTime 600, started at 100, now 250, so 150 have passed and 450
                // remain; an overdue upgrade clamps to 0 rather than going negative.
                if (LevelUping)
                {
                    // 当前已经过去的时间
                    float passTime = ServerTimeMgr.GetServerTime() - m_unitLevelInfo.m_startLevelUpTime;
                    UnitLevelData config = UnitLevelData.Get(m_unitID,
                                                             CurLevel);
                    if (config != null)
                    {
                        int upTime = config.UpTime;
                        restTimeInSeconds = UnityEngine.Mathf.Max(0f,
                                                     upTime - passTime);
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID
                                  + " CurLevel: "
                                  + CurLevel);
                    }
                }

                return restTimeInSeconds;
            }
        }

        /// <summary>
        /// Full duration of the next upgrade from the current level's row, whether or not one is
        /// running; 0 at max level or level 0.
        /// </summary>
        public float LevelUpWholeTime
        {
            get
            {
                float restTimeInSeconds = 0f;
                if (0 < CurLevel && CurLevel < m_maxLevel)
                {
                    UnitLevelData config = UnitLevelData.Get(m_unitID, CurLevel);
                    if (config != null)
                    {
                        restTimeInSeconds = config.UpTime;
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID
                                  + " CurLevel: "
                                  + CurLevel);
                    }
                }

                return restTimeInSeconds;
            }
        }

        public int CostDiamond
        {
            get
            {
                // Remaining time is rounded up to whole seconds before pricing, so 12.3 seconds is
                // charged as 13.
                int restTimeInSeconds = UnityEngine.Mathf.Max(0, UnityEngine.Mathf.CeilToInt(LevelUpLeftTime));
                int diamond = UtilDiamond.CostOfTime(restTimeInSeconds);
                return diamond;
            }
        }

        public int DirectLevelUpCostDiamond
        {
            get
            {
                // Price to skip both paying and waiting: the diamond value of the crystal cost
                // plus the diamond value of the full duration, e.g. at max level both inputs are
                // 0.
                int diamond = UtilDiamond.CostOfRes(ResourceType.Crystal,
                                           NeedCrystal);
                diamond += UtilDiamond.CostOfTime(
                                    UnityEngine.Mathf.CeilToInt(LevelUpWholeTime));
                return diamond;
            }
        }

        public string Name
        {
            get { return UtilLocalization.GetDisplayName(m_unitID); }
        }

        public string Description
        {
            get { return UtilLocalization.GetDisplayDesc(m_unitID); }
        }

        public string SkillName
        {
            // The localization key is the prefix followed by the enum's string form from
            // UnitSkill.
            get { return UtilLocalization.GetDisplayName("UnitSkill_" + UnitSkill); }
        }

        public string SkillDescription
        {
            get { return UtilLocalization.GetDisplayDesc("UnitSkill_" + UnitSkill); }
        }

        public int SkillLevel
        {
            get
            {
                // Falls back to level 1 when no config row exists for the current level.
                int level = 1;
                UnitLevelData config = UnitLevelData.Get(m_unitID,
                                                         CurLevel);
                if (config != null)
                {
                    level = config.UnitSkillLevel;
                }
                return level;
            }
        }

        /// <summary>
        /// The numeric unit id is cast straight to SkillIDEnum, so the two enums must share values
        /// for each unit with a skill.
        /// </summary>
        public SkillIDEnum UnitSkill
        {
            get
            {
                // Skill Id is the same as unit id
                SkillIDEnum sid = (SkillIDEnum)m_unitID;
                return sid;
            }
        }
        public TechDetailInfo DetailCurLevel
        {
            get
            {
                TechDetailInfo curInfo = new UnitDetailInfo(m_unitID,
                                                            CurLevel);
                return curInfo;
            }
        }

        public TechDetailInfo DetailNextLevel
        {
            get
            {
                // The next level is capped at MAX_LEVEL, so at max level this shows the same data
                // as DetailCurLevel.
                TechDetailInfo nextInfo = new UnitDetailInfo(m_unitID,
                                                Mathf.Min(CurLevel + 1,
                                                     MAX_LEVEL));
                return nextInfo;
            }
        }

        public int LevelUpNeedBuildLevel
        {
            get
            {
                int mainBuildingLevel = 1;
                UnitLevelData config = UnitLevelData.Get(m_unitID,
                                                         CurLevel);
                if (config != null)
                {
                    mainBuildingLevel = config.LimitBuildingLevel;
                }

                return mainBuildingLevel;
            }
        }

        public TechLevelUpResult
           CanLevelUp(out List<BuyResourceItem> lackResource)
        {
            // Checks run in a fixed order and the first failure wins: missing config, already at
            // max, required building absent or too low, then too few crystals. lackResource is
            // non-null only for NotEnoughResource and holds the shortfall; cost 500 with 320 owned
            // gives one Crystal item of 180.
            TechLevelUpResult ret = TechLevelUpResult.Success;

            UnitLevelData config = UnitLevelData.Get(m_unitID, CurLevel);
            Building techBuilding = null;
            if (config != null)
            {
                // The prerequisite building is looked up by the id stored on the current level's
                // row.
                techBuilding = DefenseManager.Instance.GetSingleBuilding(
                                    config.LimitBuildingID);
            }
            lackResource = null;
            if (config == null)
            {
                ret = TechLevelUpResult.InValidUnitOrTech;
            }
            else if (CurLevel >= m_maxLevel)
            {
                ret = TechLevelUpResult.MaxLevel;
            }
            else if (techBuilding == null
                || techBuilding.level < config.LimitBuildingLevel)
            {
                ret = TechLevelUpResult.LowTechCenterLevel;
            }
            else if (GameMgr.Data.userAsset.crystal <
                            UtilConfig.UpCost(config))
            {
                ret = TechLevelUpResult.NotEnoughResource;
                lackResource = new List<BuyResourceItem>();
                lackResource.Add(
                    new BuyResourceItem(ResourceType.Crystal,
                                        UtilConfig.UpCost(config) -
                                        GameMgr.Data.userAsset.crystal));
            }

            return ret;
        }

        public void StartLevelUp()
        {
            // Sets only the start stamp and the state; LevelUpLeftTime counts down from this
            // stamp.
            m_unitLevelInfo.m_startLevelUpTime = ServerTimeMgr.GetServerTime();
            m_unitLevelInfo.m_state = UnitLevelUpState.LevelUp;
        }

        public void CancelLevelUp()
        {
            // -1 together with None marks that no upgrade is in progress.
            m_unitLevelInfo.m_startLevelUpTime = -1f;
            m_unitLevelInfo.m_state = UnitLevelUpState.None;
        }

        public void LevelUpImmediately()
        {
            // Completion, including any level change, is handled by the level record itself.
            m_unitLevelInfo.FinishLevelUp(m_unitID);
        }

        public bool GetCurData()
        {
            return m_unitLevelInfo.GetCurData(m_unitID);
        }

        public int UnlockLevel {
            get {
                return UnlockManager.GetUnlockLv(m_unitID);
            }
        }

    }

    //陷阱升级详情
    public class TrapLevelUpInfo : ILevelUpInfo
    {
        public readonly UnitIDEnum m_unitID;
        /// <summary>
        /// Stays null when the player has no saved record for this trap; CurLevel, LevelUping and
        /// the upgrade actions read it directly.
        /// </summary>
        private TrapLevelInfo m_trapLevelInfo;
        private int m_maxLevel = 0;

        public TrapLevelUpInfo(UnitIDEnum unitID)
        {
            m_unitID = unitID;
            if (GameMgr.Data.trapData.m_trapLevel.ContainsKey(unitID))
                m_trapLevelInfo = GameMgr.Data.trapData.m_trapLevel[unitID];
            BuildingTrapLevelData configInfo
               = BuildingTrapLevelData.Get(unitID);
            if (configInfo != null)
            {
                m_maxLevel = configInfo.MaxLevel;
            }
        }

        public int UnitID
        {
            get { return (int)m_unitID; }
        }

        public bool Actived
        {
            get
            {
                // Same rule as for units: the level lookup is skipped without a record, and active
                // needs a record, a level above 0 and a matching config row.
                BuildingTrapLevelData config = m_trapLevelInfo == null ? null : BuildingTrapLevelData.Get(
                                                m_unitID, CurLevel);
                return m_trapLevelInfo != null &&
                        m_trapLevelInfo.m_level > 0 &&
                        config != null;
            }
        }

        public int CurLevel
        {
            get { return m_trapLevelInfo.m_level; }
        }

        public int MAX_LEVEL
        {
            get { return m_maxLevel; }
        }

        public bool LevelUping
        {
            get { return m_trapLevelInfo.m_state == TrapLevelUpState.LevelUp; }
        }

        public int NeedCrystal
        {
            get
            {
                int upCost = 0;
                if (0 < CurLevel && CurLevel < m_maxLevel)
                {
                    BuildingTrapLevelData config = BuildingTrapLevelData.Get(
                                                                      m_unitID,
                                                                      CurLevel);
                    if (config != null)
                    {
                        // The first UpCost entry is treated as the crystal price, the same value
                        // CanLevelUp compares with the player's crystals.
                        upCost = config.UpCost[0];
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID
                                  + "  CurLevel:  "
                                  + CurLevel);
                    }
                }

                return upCost;
            }
        }

        public float LevelUpLeftTime
        {
            get
            {
                float restTimeInSeconds = 0f;
                // Same countdown as for units: UpTime from the current level's row minus the
                // ServerTimeMgr seconds passed since the stored start, clamped at 0.
                if (LevelUping)
                {
                    // 当前已经过去的时间
                    float passTime = ServerTimeMgr.GetServerTime()
                                     - m_trapLevelInfo.m_startLevelUpTime;
                    BuildingTrapLevelData config = BuildingTrapLevelData.Get(
                                             m_unitID,
                                             CurLevel);
                    if (config != null)
                    {
                        int upTime = config.UpTime;
                        restTimeInSeconds = UnityEngine.Mathf.Max(0f,
                                                     upTime - passTime);
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID
                                  + "  CurLevel:  "
                                  + CurLevel);
                    }
                }

                return restTimeInSeconds;
            }
        }

        public float LevelUpWholeTime
        {
            get
            {
                float restTimeInSeconds = 0f;
                if (0 < CurLevel && CurLevel < m_maxLevel)
                {
                    BuildingTrapLevelData config = BuildingTrapLevelData.Get(
                                                                        m_unitID,
                                                                        CurLevel);
                    if (config != null)
                    {
                        restTimeInSeconds = config.UpTime;
                    }
                    else
                    {
                        UniLog.LogError("m_unitID: " + m_unitID
                                  + "  CurLevel: "
                                  + CurLevel);
                    }
                }

                return restTimeInSeconds;
            }
        }

        public int CostDiamond
        {
            get
            {
                int restTimeInSeconds = UnityEngine.Mathf.Max(0, UnityEngine.Mathf.CeilToInt(LevelUpLeftTime));
                int diamond = UtilDiamond.CostOfTime(restTimeInSeconds);
                return diamond;
            }
        }

        public int DirectLevelUpCostDiamond
        {
            get
            {
                // Crystal price from NeedCrystal plus the full duration, both converted to
                // diamonds and summed.
                int diamond = UtilDiamond.CostOfRes(ResourceType.Crystal,
                                           NeedCrystal);
                diamond += UtilDiamond.CostOfTime(
                                        UnityEngine.Mathf.CeilToInt(LevelUpWholeTime));
                return diamond;
            }
        }

        public string Name
        {
            get { return UtilLocalization.GetDisplayName(m_unitID); }
        }

        public string Description
        {
            get { return UtilLocalization.GetDisplayDesc(m_unitID); }
        }

        public TechDetailInfo DetailCurLevel
        {
            get
            {
                TechDetailInfo curInfo = new TrapDetailInfo(m_unitID,
                                                            CurLevel);
                return curInfo;
            }
        }

        public TechDetailInfo DetailNextLevel
        {
            get
            {
                // Capped at MAX_LEVEL so the preview never asks for a level beyond the table.
                TechDetailInfo nextInfo = new TrapDetailInfo(m_unitID,
                                               Mathf.Min(CurLevel + 1,
                                                 MAX_LEVEL));
                return nextInfo;
            }
        }

        public int LevelUpNeedBuildLevel
        {
            get
            {
                int mainBuildingLevel = 1;
                BuildingTrapLevelData config = BuildingTrapLevelData.Get(
                                                         m_unitID,
                                                         CurLevel);
                if (config != null)
                {
                    mainBuildingLevel = config.LimitBuildingLevel;
                }

                return mainBuildingLevel;
            }
        }

        public TechLevelUpResult
           CanLevelUp(out List<BuyResourceItem> lackResource)
        {
            // Same ordered checks as the unit version, but the crystal price is read straight from
            // UpCost[0] instead of through UtilConfig.
            TechLevelUpResult ret = TechLevelUpResult.Success;

            BuildingTrapLevelData config = BuildingTrapLevelData.Get(m_unitID,
                                                              CurLevel);
            Building techBuilding = null;
            if (config != null)
            {
                techBuilding = DefenseManager.Instance.GetSingleBuilding(
                                    config.LimitBuildingID
                                );
            }
            lackResource = null;
            if (config == null)
            {
                ret = TechLevelUpResult.InValidUnitOrTech;
            }
            else if (CurLevel >= m_maxLevel)
            {
                ret = TechLevelUpResult.MaxLevel;
            }
            else if (techBuilding == null
                || techBuilding.level < config.LimitBuildingLevel)
            {
                ret = TechLevelUpResult.LowTechCenterLevel;
            }
            else if (GameMgr.Data.userAsset.crystal < config.UpCost[0])
            {
                // The shortfall is the price minus the crystals owned, always positive here
                // because of the strict comparison above.
                ret = TechLevelUpResult.NotEnoughResource;
                lackResource = new List<BuyResourceItem>();
                lackResource.Add(
                    new BuyResourceItem(ResourceType.Crystal,
                                        config.UpCost[0] -
                                        GameMgr.Data.userAsset.crystal));
            }

            return ret;
        }

        public void StartLevelUp()
        {
            // Stamps the start in ServerTimeMgr seconds and marks the trap as upgrading;
            // LevelUpLeftTime measures from this value.
            m_trapLevelInfo.m_startLevelUpTime = ServerTimeMgr.GetServerTime();
            m_trapLevelInfo.m_state = TrapLevelUpState.LevelUp;
        }

        public void CancelLevelUp()
        {
            m_trapLevelInfo.m_startLevelUpTime = -1f;
            m_trapLevelInfo.m_state = TrapLevelUpState.None;
        }

        public void LevelUpImmediately()
        {
            m_trapLevelInfo.FinishLevelUp(m_unitID);
        }

        public bool GetCurData()
        {
            return m_trapLevelInfo.GetCurData(m_unitID);
        }

        public int UnlockLevel {
            get {
                // Unlike units, the unlock level for traps comes from DefenseManager rather than
                // UnlockManager.
                return DefenseManager.Instance.GetLevelForUnlock(m_unitID);
            }
        }
    }
}
