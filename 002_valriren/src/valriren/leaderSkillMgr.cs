/*
 * Handles team leader level-ups. TeamLeaderLevelUpData wraps one TeamLeader to expose its level,
 * costs and skill, and to check whether it may level up. TeamLeadersLevelUpData keeps one wrapper
 * per known leader, and the singleton TeamLeaderLevelUpMgr answers UI requests. A request runs
 * CanLevelUp, spends resources from GameMgr.Data.userAsset (or diamonds to cover a shortfall),
 * levels the leader locally and, on success, sends an upgrade request to the game server. The file
 * also defines the leader skills, which give buffs to created units or report a resource bonus.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Wraps one TeamLeader entry. Its properties are computed on each read from m_data and the
    /// static level table.
    /// </summary>
    public class TeamLeaderLevelUpData
    {
        private TeamLeader m_data;

        #region 生成 
        public TeamLeaderLevelUpData(TeamLeader data)
        {
            m_data = data;
        }
        #endregion

        #region GetData 
        public int Level
        {
            get
            {
                return m_data.Level;
            }
        }
        public int CurLevelExp
        {
            get
            {
                return m_data.exp;
            }
        }
        public int Population
        {
            get
            {
                return m_data.Population;
            }
        }
        /// <summary>
        /// Uses the population of level Level + 1 when level info for it exists, otherwise the
        /// current population.
        /// </summary>
        public int PopulationNextLevel
        {
            get
            {
                int population = this.Population;
                LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, this.Level + 1);
                if (info != null)
                {
                    population = info.m_population;
                }
                return population;
            }
        }

        public bool Actived
        {
            get
            {
                return m_data.IsActived;
            }
        }
        public int CurLevelMaxExp
        {
            get
            {
                // Level-up figures come from the current level's info, not the next level's. They
                // are 0 at level 0 or at MaxLevel, where no lookup is made.
                int exp = 0;
                if (0 < m_data.Level && m_data.Level < m_data.MaxLevel)
                {
                    LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
                    exp = info.m_needExp;
                }
                return exp;
            }
        }

        public int NeedCrystal
        {
            get
            {
                int needCrystal = 0;
                if (0 < m_data.Level && m_data.Level < m_data.MaxLevel)
                {
                    LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
                    needCrystal = info.m_levelUpCost[(int)ResourceType.Crystal];
                }
                return needCrystal;
            }
        }
        public int NeedTitanium
        {
            get
            {
                int needTitanium = 0;
                if (0 < m_data.Level && m_data.Level < m_data.MaxLevel)
                {
                    LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
                    needTitanium = info.m_levelUpCost[(int)ResourceType.Titanium];
                }
                return needTitanium;
            }
        }
        public int NeedIron
        {
            get
            {
                int needIron = 0;
                if (0 < m_data.Level && m_data.Level < m_data.MaxLevel)
                {
                    LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
                    needIron = info.m_levelUpCost[(int)ResourceType.Iron];
                }
                return needIron;
            }
        }
        public int NeedUranium
        {
            get
            {
                int needUranium = 0;
                if (0 < m_data.Level && m_data.Level < m_data.MaxLevel)
                {
                    LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
                    needUranium = info.m_levelUpCost[(int)ResourceType.Uranium];
                }
                return needUranium;
            }
        }
        public SkillIDEnum TeamLeaderSkill
        {
            get
            {
                // With no skill, this property and the name and description below return fixed
                // fallbacks instead of reading m_skill.
                SkillIDEnum skillEnum = SkillIDEnum.None;
                if (m_data.m_skill != null)
                {
                    skillEnum = m_data.m_skill.m_skillType;
                }
                return skillEnum;
            }
        }
        public int SkillLevel
        {
            get
            {
                return m_data.m_skillLevel;
            }
        }
        public string LeaderName
        {
            get { return m_data.name; }
        }
        public string LeaderDescription
        {
            get { return m_data.description; }
        }
        public string SkillName
        {
            get {
                string skillName = "NoSkill";
                if (m_data.m_skill != null)
                {
                    skillName = m_data.m_skill.Name;
                }
                return skillName;
            }
        }
        public string SkillDescription
        {
            get {
                string skillDesc = "NoSkill";
                if (m_data.m_skill != null)
                {
                    skillDesc = m_data.m_skill.Description;
                }
                return skillDesc;
            }
        }
        #endregion

        /// <summary>
        /// Has no checks of its own. TeamLeadersLevelUpData.ManualLevelUp calls it only for active
        /// leaders, after the manager has charged the cost.
        /// </summary>
        public void ManualLevelUp()
        {
            m_data.ManualLevelUp();
        }
        #region 数据操作 
        public TeamLeaderLevelUpResult CanLevelUp(out List<UI.BuyResourceItem> lackResources)
        {
            // lackResources is never null on return, and it stays empty unless the result is
            // NotEnoughResource.
            lackResources = new List<UI.BuyResourceItem>();
            TeamLeaderLevelUpResult result = TeamLeaderLevelUpResult.Success;
            // The academy building is dereferenced before any check, so it must exist whatever the
            // leader's state. nextInfo is the current level's info and is read only after the
            // first three checks pass.
            LeaderLevelInfo nextInfo = LeaderStaticData.GetLeaderLevelInfo(m_data.teamLeaderID, m_data.Level);
            int milLevel = DefenseManager.Instance.GetSingleBuilding(UnitIDEnum.US_MilitaryAcademy).level;
            // The checks run in a fixed order and the first one that fails decides the result:
            // inactive, max level, experience not full, academy level too low, then resources.
            if(!m_data.IsActived)
            {
                result = TeamLeaderLevelUpResult.InValidLeader;
                return result;
            }
            if(m_data.Level >= m_data.MaxLevel)
            {
                result = TeamLeaderLevelUpResult.MaxLevel;
                return result;
            }
            if(!m_data.IsExpFull())
            {
                result = TeamLeaderLevelUpResult.LowExp;
                return result;
            }
            if (milLevel < nextInfo.m_needMiliAcademyLevel)
            {
                result = TeamLeaderLevelUpResult.LowMilitaryAcademyLevel;
                return result;
            }
            // Only the first short resource, in the order crystal, titanium, iron, uranium, is
            // reported. For example, needing 100 crystal with 40 on hand adds a Crystal item of
            // 60.
            if(GameMgr.Data.userAsset.crystal < nextInfo.m_levelUpCost[0])
            {
                result = TeamLeaderLevelUpResult.NotEnoughResource;
                UI.BuyResourceItem item = new UI.BuyResourceItem(ResourceType.Crystal, nextInfo.m_levelUpCost[0] - GameMgr.Data.userAsset.crystal);
                lackResources.Add(item);
            }
            else if (GameMgr.Data.userAsset.titanium < nextInfo.m_levelUpCost[1])
            {
                result = TeamLeaderLevelUpResult.NotEnoughResource;
                UI.BuyResourceItem item = new UI.BuyResourceItem(ResourceType.Titanium, nextInfo.m_levelUpCost[1] - GameMgr.Data.userAsset.titanium);
                lackResources.Add(item);
            }
            else if (GameMgr.Data.userAsset.iron < nextInfo.m_levelUpCost[2])
            {
                result = TeamLeaderLevelUpResult.NotEnoughResource;
                UI.BuyResourceItem item = new UI.BuyResourceItem(ResourceType.Iron, nextInfo.m_levelUpCost[2] - GameMgr.Data.userAsset.iron);
                lackResources.Add(item);
            }
            else if (GameMgr.Data.userAsset.uranium < nextInfo.m_levelUpCost[3])
            {
                result = TeamLeaderLevelUpResult.NotEnoughResource;
                UI.BuyResourceItem item = new UI.BuyResourceItem(ResourceType.Uranium, nextInfo.m_levelUpCost[3] - GameMgr.Data.userAsset.uranium);
                lackResources.Add(item);
            }
            return result;
        }
        #endregion
    }

    public class TeamLeadersLevelUpData
    {
        AllTeamLeaderLevelData m_data;
        public Dictionary<TeamLeaderID, TeamLeaderLevelUpData> m_leaders = null;

        public int LeaderEnumCount
        {
            get
            {
                return LeaderStaticData.GetEnumCount();
            }
        }

        #region 生成 
        public TeamLeadersLevelUpData(AllTeamLeaderLevelData data)
        {
            m_data = data;
            m_leaders = new Dictionary<TeamLeaderID, TeamLeaderLevelUpData>();
            ResetLeaders();
        }
        #endregion

        #region 数据接口
        /// <summary>
        /// Clears and rebuilds every wrapper. A leader gets an entry only if LeaderStaticData lists
        /// it and the saved data also contains it.
        /// </summary>
        public void ResetLeaders()
        {
            m_leaders.Clear();
            foreach (TeamLeaderID id in LeaderStaticData.GetAllLeaders())
            {
                if (m_data.leaders.ContainsKey(id))
                {
                    TeamLeaderLevelUpData levelData = new TeamLeaderLevelUpData(m_data.leaders[id]);
                    m_leaders.Add(id, levelData);
                }
            }
        }

        public void ManualLevelUp(TeamLeaderID leader)
        {
            // Unknown or inactive leaders are ignored without any report.
            if (m_leaders.ContainsKey(leader) && m_leaders[leader].Actived)
            {
                m_leaders[leader].ManualLevelUp();
            }
        }
        #endregion
    }

    public class TeamLeaderLevelUpMgr : TeamLeaderLevelUpUICallBack
    {
        /// <summary>
        /// Created lazily by GetInstance. The constructor reads GameMgr.Data.leaderData once, so it
        /// is read again only after DestroyInstance.
        /// </summary>
        private static TeamLeaderLevelUpMgr m_instance = null;
        MilitaryAcademyCtrller m_ui = null;

        TeamLeadersLevelUpData m_data = null;

        #region 生成
        private TeamLeaderLevelUpMgr()
        {
            m_data = new TeamLeadersLevelUpData(GameMgr.Data.leaderData);
        }

        #region CallBck 
        /// <summary>
        /// Leaves m_ui null. ManualLevelUp reports through m_ui, so level-up requests must arrive
        /// only while a UI is set.
        /// </summary>
        void TeamLeaderLevelUpUICallBack.QuitRequest()
        {
            m_ui = null;
        }

        void TeamLeaderLevelUpUICallBack.ManualLevelUpRequest(TeamLeaderID leaderID, bool useDiamond)
        {
            // The server is told only after the local level-up succeeded, including the diamond
            // path; failed attempts stay local.
            TeamLeaderLevelUpResult result = ManualLevelUp(leaderID, useDiamond);
            if(result == TeamLeaderLevelUpResult.Success)
            {
                LeaderLevelUpReq(leaderID);
            }
        }

        #endregion
        public static TeamLeaderLevelUpMgr GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new TeamLeaderLevelUpMgr();
            }
            return m_instance;
        }
        public static void DestroyInstance()
        {
            m_instance = null;
        }
        /// <summary>
        /// Registers this manager as the UI's callback and rebuilds the leader wrappers before
        /// handing them over, so the UI gets current data.
        /// </summary>
        public void SetUI(MilitaryAcademyCtrller ui)
        {
            m_ui = ui;
            m_ui.SetCallBack(this);
            m_data.ResetLeaders();
            m_ui.SetData(m_data);
        }
        #endregion

        public void Update()
        {
        }
        public void Destroy()
        {
        }


        TeamLeaderLevelUpResult ManualLevelUp(TeamLeaderID leaderID, bool useDiamond)
        {
            // An unknown leader keeps InValidLeader and leaves lackResources null.
            TeamLeaderLevelUpResult result = TeamLeaderLevelUpResult.InValidLeader;
            List<UI.BuyResourceItem> lackResources = null;
            if (m_data.m_leaders.ContainsKey(leaderID))
            {
                result = m_data.m_leaders[leaderID].CanLevelUp(out lackResources);
            }
            if (result == TeamLeaderLevelUpResult.Success)
            {
                // Costs are read from the info for the level before the level-up, the same entry
                // CanLevelUp checked, before m_data.ManualLevelUp raises the level.
                LeaderLevelInfo info = LeaderStaticData.GetLeaderLevelInfo(leaderID, m_data.m_leaders[leaderID].Level);
                GameMgr.Data.userAsset.crystal -= info.m_levelUpCost[(int)ResourceType.Crystal];
                GameMgr.Data.userAsset.titanium -= info.m_levelUpCost[(int)ResourceType.Titanium];
                GameMgr.Data.userAsset.iron -= info.m_levelUpCost[(int)ResourceType.Iron];
                GameMgr.Data.userAsset.uranium -= info.m_levelUpCost[(int)ResourceType.Uranium];
                m_data.ManualLevelUp(leaderID);
            }
            else if (result == TeamLeaderLevelUpResult.NotEnoughResource)
            {
                // Without useDiamond the result stays NotEnoughResource and nothing is spent.
                if (useDiamond)
                {
                    int diamondcost = 0;
                    for (int i = 0; i < lackResources.Count; ++i)
                    {
                        // The diamond price covers only the shortfall amounts in lackResources,
                        // each priced by UtilDiamond.CostOfRes.
                        diamondcost += UtilDiamond.CostOfRes(lackResources[i].type, lackResources[i].count);
                    }
                    if (diamondcost <= GameMgr.Data.userAsset.diamond)
                    {
                        for (int i = 0; i < lackResources.Count; ++i)
                        {
                            // The balance of each short resource is spent down to 0, and the
                            // change is announced through OnResValueChanged.
                            GameMgr.Data.userAsset.Res[(int)lackResources[i].type] = 0;
                            GameMgr.Data.userAsset.OnResValueChanged((ResourceType)((int)lackResources[i].type));
                        }
                        GameMgr.Data.userAsset.diamond -= diamondcost;
                        m_data.ManualLevelUp(leaderID);
                        result = TeamLeaderLevelUpResult.Success;
                    }
                    else
                    {
                        // Not enough diamonds: no resource or diamond value is changed.
                        result = TeamLeaderLevelUpResult.NotEnoughDiamond;
                    }
                }
            }
            // Every path reports to the UI, so m_ui must be set, meaning SetUI was called and no
            // QuitRequest has come since.
            m_ui.LeaderLevelUpResult(result, lackResources);
            return result;
        }

        #region 数据接口
        /// <summary>
        /// leaderID is not used; the whole leader set is returned.
        /// </summary>
        public TeamLeadersLevelUpData GetData(TeamLeaderID leaderID)
        {
            return m_data;
        }
        #endregion


        #region "网络请求"
        /// <summary>
        /// Sends the upgrade request with the leader id as an int. The call's result is not used
        /// here.
        /// </summary>
        private void LeaderLevelUpReq(TeamLeaderID leaderID)
        {
            GameServer.UpgradeTeamLeaderRequest req = new GameServer.UpgradeTeamLeaderRequest()
            {
                teamLeaderId = (int)leaderID
            };
            ZenneRex.GameServerSDK.GameServerAPI.Client.Game<GameServer.UpgradeTeamLeaderResponse>(req);
        }
        #endregion
    }

    /// <summary>
    /// Pairs a unit id with an integer end time.
    /// </summary>
    public class CreatingUnitInfo
    {
        public UnitIDEnum m_unitID;
        public int m_endTime;
    }

    /// <summary>
    /// Base class for leader skills. Each has a fixed skill type that selects its localized name
    /// and description, and two hooks that do nothing by default: OnUnitCreated, and
    /// OnGainResource, which returns 0.
    /// </summary>
    public abstract class TeamLeaderSkillBase
    {
        public readonly SkillIDEnum m_skillType;
        public float m_enhancePercent;

        /// <summary>
        /// Without an argument, the type defaults to TeamLeaderSkill_Charge.
        /// </summary>
        public TeamLeaderSkillBase()
        {
            m_skillType = SkillIDEnum.TeamLeaderSkill_Charge;
        }

        public TeamLeaderSkillBase(SkillIDEnum skillType)
        {
            m_skillType = skillType;
        }

        public string Name
        {
            get { return UtilLocalization.GetDisplayName(m_skillType); }
        }

        public string Description
        {
            get { return UtilLocalization.GetDisplayDesc(m_skillType); }
        }

        public virtual void OnUnitCreated(Unit u)
        {
        }

        public virtual float OnGainResource()
        {
            return 0f;
        }
    }

    /// <summary>
    /// The skill type is fixed by the class and only the percentage varies (0.1 by default). The
    /// copy constructor copies just that percentage.
    /// </summary>
    public class TeamLeaderEnhanceAttack : TeamLeaderSkillBase
    {
        public TeamLeaderEnhanceAttack(float enhancePercent = 0.1f)
            : base(SkillIDEnum.TeamLeaderSkill_Charge)
        {
            m_enhancePercent = enhancePercent;
        }

        public TeamLeaderEnhanceAttack(TeamLeaderEnhanceAttack other)
            : base(SkillIDEnum.TeamLeaderSkill_Charge)
        {
            m_enhancePercent = other.m_enhancePercent;
        }

        /// <summary>
        /// Builds a throwaway GameObject to host a Buff_CommonValue that carries damagePercent,
        /// passes it to the unit with AddBuff, then destroys the host. Unity defers Destroy to the
        /// end of the frame, so the component is intact during AddBuff.
        /// </summary>
        public override void OnUnitCreated(Unit u)
        {
            GameObject buffObj = new GameObject();
            buffObj.name = "TeamLeaderEnhanceAttack";
            Buff_CommonValue buff = buffObj.AddComponent<Buff_CommonValue>();
            buff.buffID = BuffIdEnum.TeamLeader_EnhanceDamage;
            buff.buffValue.damagePercent = m_enhancePercent;
            buff.lastTime = -1f;
            u.AddBuff(buff, null);
            UnityEngine.Object.Destroy(buffObj);
        }
    }

    public class TeamLeaderEnhanceFullHp : TeamLeaderSkillBase
    {
        public TeamLeaderEnhanceFullHp(float enhancePercent = 0.1f)
            : base(SkillIDEnum.TeamLeaderSkill_Tenacity)
        {
            m_enhancePercent = enhancePercent;
        }

        public TeamLeaderEnhanceFullHp(TeamLeaderEnhanceFullHp other)
            : base(SkillIDEnum.TeamLeaderSkill_Tenacity)
        {
            m_enhancePercent = other.m_enhancePercent;
        }

        /// <summary>
        /// Same pattern as the attack skill, but sets the buff's hp value.
        /// </summary>
        public override void OnUnitCreated(Unit u)
        {
            GameObject buffObj = new GameObject();
            buffObj.name = "TeamLeaderEnhanceFullHp";
            Buff_CommonValue buff = buffObj.AddComponent<Buff_CommonValue>();
            buff.buffID = BuffIdEnum.TeamLeader_EnhanceFullHp;
            buff.buffValue.hp = m_enhancePercent;
            buff.lastTime = -1f;
            u.AddBuff(buff, null);
            UnityEngine.Object.Destroy(buffObj);
        }
    }

    public class TeamLeaderEnhanceBuffTime : TeamLeaderSkillBase
    {
        public TeamLeaderEnhanceBuffTime(float enhancePercent = 0.25f)
            : base(SkillIDEnum.TeamLeaderSkill_Durability)
        {
            m_enhancePercent = enhancePercent;
        }

        public TeamLeaderEnhanceBuffTime(TeamLeaderEnhanceBuffTime other)
            : base(SkillIDEnum.TeamLeaderSkill_Durability)
        {
            m_enhancePercent = other.m_enhancePercent;
        }

        /// <summary>
        /// Same pattern, but sets buffTimeFactor (0.25 by default).
        /// </summary>
        public override void OnUnitCreated(Unit u)
        {
            GameObject buffObj = new GameObject();
            buffObj.name = "TeamLeaderEnhanceBuffTime";
            Buff_CommonValue buff = buffObj.AddComponent<Buff_CommonValue>();
            buff.buffID = BuffIdEnum.TeamLeader_EnhanceBuffTime;
            buff.buffValue.buffTimeFactor = m_enhancePercent;
            buff.lastTime = -1f;
            u.AddBuff(buff, null);
            UnityEngine.Object.Destroy(buffObj);
        }
    }

    public class TeamLeaderEnhanceResources : TeamLeaderSkillBase
    {
        public TeamLeaderEnhanceResources(float enhancePercent = 0.5f)
            : base(SkillIDEnum.TeamLeaderSkill_Plunder)
        {
            m_enhancePercent = enhancePercent;
        }

        public TeamLeaderEnhanceResources(TeamLeaderEnhanceResources other)
            : base(SkillIDEnum.TeamLeaderSkill_Plunder)
        {
            m_enhancePercent = other.m_enhancePercent;
        }

        /// <summary>
        /// Adds no buff; its only effect is reporting its percentage (0.5 by default) through this
        /// hook.
        /// </summary>
        public override float OnGainResource()
        {
            return m_enhancePercent;
        }
    }
}
