/*
 * Holds the player's game state: the data received from the server, lazily created
 * sub-collections, and a local JSON save file. LoadData fills the bases, assets, units, traps,
 * leaders, skills and notifications from a server player record. GetCurData then advances
 * time-based upgrades, which can send notice requests and grant experience. The leader, skill and
 * battle helpers read static tables, through static classes that build their lists once, and copy
 * current levels into a PlayerBattleData snapshot for battle. Save and Load move the instance to
 * and from GlobalDataConfig.dat, and Load resets fields that are not meant to carry over between
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using System.Linq;
using ZenneRex;
using ZenneRex.DataManager;
using ZenneRex.GameServerSDK;
using ZenneRex.EasyJson;
using valriren.GameServer;
using Models = valriren.GameServer.Models;
using valriren.Guide;

namespace valriren
{
    /// <summary>
    /// Aggregate of all per-player data; most members are reached through GameMgr.Data elsewhere in
    /// this code, and lazily creating getters keep every collection non-null when read.
    /// </summary>
    public class GlobalData
    {
        /// <summary>
        /// Shared by Save and Load, so both always address the same local file; changing it makes
        /// Load read a different file than earlier saves used.
        /// </summary>
        [EasyJsonExclude]
        private const string configFile = "GlobalDataConfig.dat";

        #region 这些Data是安全的，需要通过服务器来赋值。

        [EasyJsonExclude]
        protected UserAssets m_userAsset;

        /// <summary>
        /// Only the fields marked EasyJsonInclude among the protected ones are written by Save; the
        /// fields marked EasyJsonExclude are rebuilt from server data or reset in Load.
        /// </summary>
        [EasyJsonInclude]
        protected AllTeamLeaderLevelData m_leaderData;

        [EasyJsonInclude]
        protected AllUnitLevelData m_unitData;

        [EasyJsonInclude]
        protected AllTrapLevelData m_trapData;

        [EasyJsonInclude]
        protected AllPlayerSkillLevelData m_playerSkillData;

        [EasyJsonExclude]
        protected ZeppelinData m_zeppelinData;

        [EasyJsonExclude]
        public LevelConfigData levelData;

        [EasyJsonExclude]
        public AsyncPvpData asyncPvpData;
        [EasyJsonExclude]
        public Models.Rewards levelRewards;

        [EasyJsonExclude]
        public AllNotificationMsg m_notificationMsg;

        /// <summary>
        /// Created on first read of battleDataContainer rather than in the constructor.
        /// </summary>
        protected BattleDataContainer m_battleDataContainer;
        #endregion

        [EasyJsonExclude]
        protected UserLevels m_userLevels;

        /// <summary>
        /// Every construction, including the fallback instances made in Save and Load, calls
        /// ServerTimeMgr.SynTime before building the empty collections.
        /// </summary>
        public GlobalData()
        {
            ServerTimeMgr.SynTime();

            // The collection constructors read the static leader and skill tables, so building a
            // GlobalData also triggers those static initialisers.
            m_unitData = new AllUnitLevelData();
            m_leaderData = new AllTeamLeaderLevelData();
            m_trapData = new AllTrapLevelData();
            m_playerSkillData = new AllPlayerSkillLevelData();
            m_zeppelinData = new ZeppelinData();
            m_notificationMsg = new AllNotificationMsg();
        }

        public static bool UpdateResource = true;

        // 只在服务器提供数据进行战斗的时候才会用到
        [EasyJsonExclude]
        public PlayerBattleData playerBattleData
        {
            get
            {
                // A new snapshot is built on each read, so callers should keep the result instead
                // of reading the property repeatedly.
                PlayerBattleData playerBattleData = new PlayerBattleData();
				// SetTeamLeaderData must run first: it creates the units and traps lists that
				// SetUnitData and SetTrapData then clear and fill.
				playerBattleData.SetTeamLeaderData (leaderData.GetAllLeaderList());
				playerBattleData.SetUnitData (unitData);
                playerBattleData.SetTrapData(trapData);
                playerBattleData.playerInfo = new Models.PlayerInfo()
                {
                   playerId = GlobalManager.Instance.UserIdentity.Name,
                   name = GlobalManager.Instance.UserIdentity.DisplayName,
                    medal = userAsset.Medal,
                    level = userAsset.Level,
                };
                return playerBattleData;
            }
        }

        [EasyJsonExclude]
        public BattleDataContainer battleDataContainer
        {
            get
            {
                // Lazy creation means the container exists on first use even when Load produced
                // this object from JSON.
                if (m_battleDataContainer == null)
                {
                    m_battleDataContainer = new BattleDataContainer();
                }
                return m_battleDataContainer;
            }
        }

        /// <summary>
        /// Builds userAsset and the base dictionary from the server record, then hands the player
        /// settings to the guide controller.
        /// </summary>
        void InitBases(Models.Player playerdata)
        {
            // On a null record or base list nothing is changed, so bases and the previous
            // userAsset stay as they were.
            if (playerdata == null || playerdata.bases == null)
            {
                UniLog.LogError("playerdata or playerdata.bases is NULL.");
                return;
            }

            // userAsset is replaced before any base is cached, because CachedBuildings and
            // InitResBuildings act on this new instance.
            m_userAsset = UserAssets.Load(playerdata);

            // The dictionary is rebuilt from scratch, so bases missing from the server record
            // disappear from the cache.
            bases = new Dictionary<int, CachedSceneData>();
            for (int i = 0, count = playerdata.bases.Count; i < count; i++)
            {
                if (playerdata.bases[i] == null)
                {
                    continue;
                }
                // With duplicate ids the first entry wins; e.g. two entries with baseId 3 keep
                // only the earlier one and log an error for the second.
                if (bases.ContainsKey(playerdata.bases[i].baseId))
                {
                    UniLog.LogError("playerdata.bases id repeat : " + playerdata.bases[i].baseId);
                    continue;
                }
                CachedSceneData newData = new CachedSceneData(playerdata.bases[i]);
                bases.Add(playerdata.bases[i].baseId, newData);
                m_userAsset.CachedBuildings(newData);
            }
            // Runs once after every base is cached, so resource buildings are set up from the
            // complete building set.
            m_userAsset.InitResBuildings();
            GuideController.Instance.Load(playerdata.playerSetting);
        }

        [EasyJsonExclude]
        public UserLevels userLevels
        {
            get
            {
                if (m_userLevels == null)
                {
                    // Before LoadData runs, reads get an instance built from a null player record.
                    m_userLevels = new UserLevels(null);
                }
                return m_userLevels;
            }
        }

        [EasyJsonExclude]
        public UserAssets userAsset
        {
            get
            {
                // Creates an empty asset object when no server data has been loaded yet; the
                // setter can replace it.
                if (m_userAsset == null)
                {
                    m_userAsset = new UserAssets();
                }
                return m_userAsset;
            }
            set
            {
                m_userAsset = value;
            }
        }

        [EasyJsonExclude]
        public AllTeamLeaderLevelData leaderData
        {
            get
            {
                if (m_leaderData == null)
                {
                    m_leaderData = new AllTeamLeaderLevelData();
                }
                return m_leaderData;
            }
        }

        [EasyJsonExclude]
        public AllUnitLevelData unitData
        {
            get
            {
                if (m_unitData == null)
                {
                    m_unitData = new AllUnitLevelData();
                }
                return m_unitData;
            }
        }

        [EasyJsonExclude]
        public AllTrapLevelData trapData
        {
            get
            {
                if (m_trapData == null)
                {
                    m_trapData = new AllTrapLevelData();
                }
                return m_trapData;
            }
        }

        [EasyJsonExclude]
        public AllPlayerSkillLevelData playerSkillData
        {
            get
            {
                if (m_playerSkillData == null)
                {
                    m_playerSkillData = new AllPlayerSkillLevelData();
                }
                return m_playerSkillData;
            }
        }

        [EasyJsonExclude]
        public ZeppelinData zeppelinData
        {
            get
            {
                if (m_zeppelinData == null)
                {
                    m_zeppelinData = new ZeppelinData();
                }
                return m_zeppelinData;
            }
        }

        [EasyJsonExclude]
        public AllNotificationMsg notificationMsg
        {
            get
            {
                if (m_notificationMsg == null)
                {
                    m_notificationMsg = new AllNotificationMsg();
                }
                return m_notificationMsg;
            }
        }

        /// <summary>
        /// Entry point for a full server refresh; InitBases runs before the collection loads so
        /// userAsset is in place first.
        /// </summary>
        public void LoadData(Models.Player playerdata)
        {
            m_userLevels = new UserLevels(playerdata);
            InitBases(playerdata);
            // These calls use the fields directly instead of the lazy getters, so they rely on the
            // constructor or deserialisation having created them.
            m_unitData.LoadByServer(playerdata);
            m_leaderData.LoadByServer(playerdata);
            m_trapData.LoadByServer(playerdata);
            m_playerSkillData.LoadByServer(playerdata);
            m_notificationMsg.LoadByServer(playerdata);
        }

        /// <summary>
        /// Advances units, leaders, traps and skills to the current server time; each collection
        /// may finish upgrades and notify the server as a side effect.
        /// </summary>
        public void GetCurData()
        {
            m_unitData.GetCurData();
            m_leaderData.GetCurData();
            m_trapData.GetCurData();
            m_playerSkillData.GetCurData();
        }

        /// <summary>
        /// Copies the server balance into userAsset; only resource slots whose value differs raise
        /// OnResValueChanged.
        /// </summary>
        public void SetByBalence(Models.Balance balance)
        {
            if (balance != null)
            {
                // The diamond value is applied before the length check, so on a count mismatch
                // diamonds are updated but resources are not.
                if (userAsset.diamond != balance.diamond)
                {
                    userAsset.diamond = balance.diamond;
                }
                if (balance.resources.Count != userAsset.Res.Length)
                {
                    UniLog.LogError("balance.resources.Count: " + balance.resources.Count + "  userAsset.Res.Length: " + userAsset.Res.Length);
                    return;
                }
                for (int i = 0; i < balance.resources.Count; i++)
                {
                    // The list index is cast to ResourceType, so slot i of the server list must
                    // line up with enum value i.
                    if (userAsset.Res[i] != balance.resources[i])
                    {
                        userAsset.Res[i] = balance.resources[i];
                        userAsset.OnResValueChanged((ResourceType)i);
                    }
                }
            }
            else
            {
                UniLog.LogError("balance == null");
            }
        }

        /// <summary>
        /// Builds a balance from the current diamonds and the first four resource slots of
        /// m_userAsset, read directly without the lazy getter.
        /// </summary>
        public Models.Balance GetBalance()
        {
            Models.Balance result = new Models.Balance();
            result.diamond = m_userAsset.Diamond;
            result.resources = new List<int>();
            for (int i = 0; i < 4; i++)
            {
                result.resources.Add(m_userAsset.Res[i]);
            }
            return result;
        }

        [EasyJsonExclude]
        public int currentBaseId;

        [EasyJsonExclude]
        public Dictionary<int, CachedSceneData> bases;

        /// <summary>
        /// bases is only created by InitBases, so this lookup needs LoadData to have run with a
        /// valid record; an unknown id logs a warning and returns null.
        /// </summary>
        public CachedSceneData GetBase(int baseId)
        {
            if (bases.ContainsKey(baseId))
            {
                return bases[baseId];
            }
            UniLog.LogWarning("Land[" + baseId + "]'s defense data NOT FOUND !!!");
            return null;
        }

        [EasyJsonExclude]
        public CachedSceneData Mainbase
        {
            // Looks up the base whose id is SiegeConfig.MainBaseId, so it is null until that base
            // has been loaded.
            get { return GetBase(SiegeConfig.MainBaseId); }
        }

        /// <summary>
        /// Dispatches by id kind through GameMgr.Data rather than this instance; ids that are
        /// neither unit nor trap report level 1.
        /// </summary>
        public int GetUnitLevel(UnitIDEnum id)
        {
            if (UnitStaticData.IsUnit(id))
            {
                return GameMgr.Data.unitData.GetUnitLevel(id);
            }
            else if (TrapStaticData.IsTrap(id))
            {
                return GameMgr.Data.trapData.GetTrapLevel(id);
            }
            return 1;
        }

        // Save and Load ...
        public static void Save(GlobalData data)
        {
            // A null argument still produces a file, written from a freshly constructed default
            // instance.
            if (data == null)
            {
                data = new GlobalData();
            }
            using (LocalDataWriter writer = new LocalDataWriter(false))
            {
                writer.OpenStream(configFile, true);
                // The extension controller is registered before each serialisation so ToJson can
                // handle the project's custom types.
                EasyJsonExtend.RegisterExtendController();
                string jsonData = ZenneRex.EasyJson.EasyJson.ToJson(data);
                writer.WriteText(jsonData, Encoding.UTF8);
            }
        }

        public static GlobalData Load()
        {
            // A missing or unreadable file yields null here and is replaced by a default instance,
            // so Load never returns null.
            GlobalData result = LocalDataReader.ReadJson<GlobalData>(configFile, Encoding.UTF8, false);
            if (result == null)
            {
                result = new GlobalData();
            }
            // Async PvP data is recreated on each load rather than restored from the file.
            result.asyncPvpData = new AsyncPvpData();
            // 每次载入的时候重设, 不用存储
            result.levelData = new LevelConfigData();
            // 每次重启都要reset所有leader的member，明确战斗部队的的部队编制就是每次重启之间的部队编制
            result.leaderData.ResetLeaders();

            // Runs after the data is ready so the unlock state is set up once per load.
            UnlockManager.Init();

            return result;
        }
    }

    // 每一等级的队长数据
    public class LeaderLevelInfo
    {
        // 战场人口
        public int m_population;
        // 升级需要经验值
        public int m_needExp;
        // 升级成功所需训练数
        public int m_levelUpTrainingCount;
        // 升级需要资源
        public int[] m_levelUpCost;
        // 升级需要军工厂等级
        public int m_needMiliAcademyLevel;

        // 构造函数
        public LeaderLevelInfo()
        {
            // Defaults used when no table row applies; the cost array always has six slots.
            m_population = 12;
            m_needExp = 0;
            m_levelUpTrainingCount = 0;
            m_levelUpCost = new int[6];
            m_needMiliAcademyLevel = 0;
        }

        /// <summary>
        /// Fills one level's values from a table row; with a null row every field keeps its type
        /// default, including a null cost array, not the values of the parameterless constructor.
        /// </summary>
        public LeaderLevelInfo(TeamLeaderLevelData data)
        {
            if (data != null)
            {
                m_population = data.Population;
                m_needExp = data.Value;
                m_levelUpTrainingCount = 0;
                m_levelUpCost = new int[6];
                // Copies into a fixed six-slot array, so a row with more than six costs throws;
                // shorter rows leave the remaining slots at 0.
                for (int i = 0; i < data.Cost.Length; i++)
                {
                    this.m_levelUpCost[i] = data.Cost[i];
                }
                this.m_needMiliAcademyLevel = data.MiliAcademyLevel;
            }
        }
    }

    /// <summary>
    /// Static cache of open leader ids and their per-level info, built once on first access to the
    /// class.
    /// </summary>
    public static class LeaderStaticData
    {
        private static List<TeamLeaderID> m_allLeaders;
        private static Dictionary<TeamLeaderID, List<LeaderLevelInfo>> m_allLeaderLevelInfo;
        private static int m_leaderEnumCount = 0;

        /// <summary>
        /// Reads the leader tables once; the level lists are indexed by level minus one.
        /// </summary>
        static LeaderStaticData()
        {
            m_allLeaders = new List<TeamLeaderID>();
            foreach (TeamLeaderData i in TeamLeaderData.GetAll().Values)
            {
                // Only leaders with IsOpen equal to 1 are kept, and each id is added once even if
                // the table repeats it.
                if (!m_allLeaders.Contains(i.ID) && i.IsOpen == 1)
                {
                    m_allLeaders.Add(i.ID);
                }
            }
            // Sorting by enum value gives every consumer the same leader order.
            m_allLeaders.Sort();
            m_allLeaderLevelInfo = new Dictionary<TeamLeaderID, List<LeaderLevelInfo>>();
            for (int i = 0; i < m_allLeaders.Count; i++)
            {
                List<LeaderLevelInfo> leaderLevelInfoList = new List<LeaderLevelInfo>();
                TeamLeaderLevelData tlld = TeamLeaderLevelData.Get(m_allLeaders[i]);
                if (tlld != null)
                {
                    int maxLevel = tlld.MaxLevel;
                    // Level j+1 is stored at index j; e.g. MaxLevel 3 fills indices 0,1,2 with
                    // levels 1,2,3.
                    for (int j = 0; j < maxLevel; j++)
                    {
                        tlld = TeamLeaderLevelData.Get(m_allLeaders[i], j + 1);
                        LeaderLevelInfo llInfo = new LeaderLevelInfo(tlld);
                        leaderLevelInfoList.Add(llInfo);
                    }
                    m_allLeaderLevelInfo.Add(m_allLeaders[i], leaderLevelInfoList);
                }
            }
            // Number of enum values minus one, never below zero; an enum with 5 values gives 4,
            // one with no values gives 0.
            m_leaderEnumCount = Math.Max(0, Enum.GetValues(typeof(TeamLeaderID)).Length - 1);
        }

        public static int GetEnumCount()
        {
            return m_leaderEnumCount;
        }

        /// <summary>
        /// Returns the cached list itself, so callers share and could change it.
        /// </summary>
        public static List<TeamLeaderID> GetAllLeaders()
        {
            return m_allLeaders;
        }

        /// <summary>
        /// Out-of-range levels are clamped rather than rejected: with MaxLevel 10, level 0 reads
        /// index 0 and level 15 reads index 9; unknown leaders return null.
        /// </summary>
        public static LeaderLevelInfo GetLeaderLevelInfo(TeamLeaderID leaderID, int level)
        {
            LeaderLevelInfo result = null;
            TeamLeaderLevelData tlld = TeamLeaderLevelData.Get(leaderID);
            if (tlld != null)
            {
                level = Mathf.Clamp(level, 1, tlld.MaxLevel);
                if (m_allLeaderLevelInfo.ContainsKey(leaderID))
                {
                    result = m_allLeaderLevelInfo[leaderID][level - 1];
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Per-player leader state keyed by leader id, seeded with every open leader from
    /// LeaderStaticData.
    /// </summary>
    public class AllTeamLeaderLevelData
    {
        public Dictionary<TeamLeaderID, TeamLeader> leaders;

        public AllTeamLeaderLevelData()
        {
            leaders = new Dictionary<TeamLeaderID, TeamLeader>();
            List<TeamLeaderID> leaderIDs = LeaderStaticData.GetAllLeaders();
            foreach (TeamLeaderID item in leaderIDs)
            {
                if (!leaders.ContainsKey(item))
                {
                    leaders.Add(item, new TeamLeader(item));
                }
            }
        }

        /// <summary>
        /// Builds a new list on each read holding only leaders whose IsActived is true.
        /// </summary>
        [EasyJsonExclude]
        public List<TeamLeader> AllActivedLeaders
        {
            get
            {
                List<TeamLeader> result = new List<TeamLeader>();
                foreach (TeamLeader i in this.leaders.Values)
                {
                    if (i.IsActived)
                    {
                        result.Add(i);
                    }
                }
                return result;
            }
        }

        public void LoadByServer(Models.Player playerdata)
        {
            // 先把队长列表清楚再根据服务器数据填充
            List<TeamLeaderID> leaderIDs = LeaderStaticData.GetAllLeaders();
            // Every open leader is recreated inactive, so any leader absent from the server list
            // ends up inactive with fresh state.
            leaders.Clear();
            for (int i = 0; i < leaderIDs.Count; i++)
            {
                leaders.Add(leaderIDs[i], new TeamLeader(leaderIDs[i]));
                leaders[leaderIDs[i]].SetActive(false);
            }

            //遍历服务器传来的队长信息字段来确定激活
            for (int i = 0; i < playerdata.teamLeaders.Count; i++)
            {
                Models.TeamLeader item = playerdata.teamLeaders[i];
                TeamLeaderID tleader = (TeamLeaderID)item.id;
                // Server ids that are not among the open leaders are ignored.
                if (leaders.ContainsKey(tleader))
                {
                    leaders[tleader].SetActive(true);
                    leaders[tleader].SetByServerData(item);
                }
            }
            // Advances timers through GameMgr.Data rather than this instance, so the update
            // reaches this object only when it is the one held there.
            GameMgr.Data.leaderData.GetCurData();
        }

        // 取得所有从属单位的CurData
        public bool GetCurData()
        {
            bool levelupFinished = false;
            foreach (TeamLeader item in leaders.Values)
            {
                levelupFinished |= item.GetCurCreatingUnitData();
                item.GetCurSkillData();
            }
            if (levelupFinished)
            {
                // A single request is sent per call, however many leaders finished.
                CreateUnitFinishedReq();
            }
            return levelupFinished;
        }

        /// <summary>
        /// Discards all runtime leader state and rebuilds the default entries, as the constructor
        /// does.
        /// </summary>
        public void ResetLeaders()
        {
            leaders.Clear();
            List<TeamLeaderID> temp = LeaderStaticData.GetAllLeaders();
            foreach (TeamLeaderID item in temp)
            {
                if (!leaders.ContainsKey(item))
                {
                    leaders.Add(item, new TeamLeader(item));
                }
            }
        }

        public void SetLeaderActive(TeamLeaderID l, bool active)
        {
            if (leaders.ContainsKey(l))
            {
                leaders[l].SetActive(active);
            }
        }

        /// <summary>
        /// Experience is only given to leaders that exist and are active; other calls do nothing.
        /// </summary>
        public void AddLeaderExp(TeamLeaderID l, int exp)
        {
            if (leaders.ContainsKey(l) && leaders[l].IsActived)
            {
                leaders[l].AddExp(exp);
            }
        }

        /// <summary>
        /// Returns null for an id not in the dictionary.
        /// </summary>
        public TeamLeader GetTeamLeader(TeamLeaderID id)
        {
            TeamLeader leader = null;
            leaders.TryGetValue(id, out leader);
            return leader;
        }

        public void ResetLeaderLevelForGmTools(TeamLeaderID l, int level)
        {
            if (this.leaders.ContainsKey(l))
            {
                TeamLeader leader = this.leaders[l];
                leader.SetLevel(level);
            }
        }


        /// <summary>
        /// Refreshes member lists first, then keeps only leaders with level above zero; iteration
        /// follows the dictionary's order.
        /// </summary>
        public List<TeamLeader> GetAllLeaderList()
        {
            UpdateLeaderMember();
            List<TeamLeader> result = new List<TeamLeader>();
            foreach (TeamLeaderID key in leaders.Keys)
            {
                if (leaders[key].Level > 0)
                {
                    result.Add(leaders[key]);
                }
            }
            UniLog.LogWarning("leaders: " + this.leaders.Count);
            return result;
        }

        public bool Contains(TeamLeader tl)
        {
            // Compares whole TeamLeader values and returns false when the dictionary is null.
            return this.leaders != null && this.leaders.ContainsValue(tl);
        }

        /// <summary>
        /// Writes through GameMgr.Data's leader data, not this instance; unknown ids are ignored.
        /// </summary>
        public void SetDefend(TeamLeaderID id, bool isDefend)
        {
            if (GameMgr.Data.leaderData.leaders.ContainsKey(id))
            {
                GameMgr.Data.leaderData.leaders[id].isDefend = isDefend;
            }
        }

        public void UpdateLeaderMember()
        {
            // Iterates over a copy of the keys rather than enumerating the dictionary's key
            // collection directly.
            TeamLeaderID[] leaderIDs = new TeamLeaderID[leaders.Keys.Count];
            leaders.Keys.CopyTo(leaderIDs, 0);
            foreach (TeamLeaderID id in leaderIDs)
            {
                leaders[id].UpdateMember();
            }
        }

        /// <summary>
        /// Applies member losses to every leader, then re-runs GetCurData through GameMgr.Data.
        /// </summary>
        public void SaveLeaderMember()
        {
            TeamLeaderID[] leaderIDs = new TeamLeaderID[leaders.Keys.Count];
            leaders.Keys.CopyTo(leaderIDs, 0);
            foreach (TeamLeaderID id in leaderIDs)
            {
                leaders[id].ApplyMemberLost();
            }
            GameMgr.Data.leaderData.GetCurData();
        }

        private void CreateUnitFinishedReq()
        {
            // Sent with null callbacks, so the result of the request is not handled here.
            GameServerAPI.Client.Game<UnitTrainingFinishedResponse>(new UnitTrainingFinishedRequest(), null, null);
        }
    }

    /// <summary>
    /// Reads typed values from the game parameter table by id.
    /// </summary>
    public class ParameterConfig
    {
        public class Info
        {
            public int Int;
            public float Float;
            public string String;

            public int[] ArrayInt;
            public float[] ArrayFloat;
            public string[] ArrayString;
        }

        /// <summary>
        /// One shared instance is returned by every Get; each call overwrites only the field
        /// matching the row's type, so other fields keep values from earlier calls.
        /// </summary>
        private static Info info = new Info();

        /// <summary>
        /// Parses the row's text according to its Type; e.g. Type "int[]" with Value "1,2,3" sets
        /// ArrayInt to {1,2,3}.
        /// </summary>
        public static Info Get(string ID)
        {
            GameParameterData data = GameParameterData.Get(ID);
            switch (data.Type)
            {
                case "int":
                    info.Int = int.Parse(data.Value);
                    break;
                case "float":
                    info.Float = float.Parse(data.Value);
                    break;
                case "string":
                    info.String = data.Value;
                    break;
                case "int[]":
                    // Each comma-separated element is parsed on its own, so an element that is not
                    // a number makes Parse throw.
                    info.ArrayInt = Array.ConvertAll(data.Value.Split(','), s => int.Parse(s));
                    break;
                case "float[]":
                    info.ArrayFloat = Array.ConvertAll(data.Value.Split(','), s => float.Parse(s));
                    break;
                case "string[]":
                    info.ArrayString = data.Value.Split(',');
                    break;
                // An unrecognised type leaves every field unchanged.
                default:
                    break;
            }
            return info;
        }
    }

    [System.Serializable]
    public class PlayerBattleData
    {
        public List<SkillIDEnum> skills;
        public List<TeamLeader> leaders;
        public List<TeamLeaderID> selectedLeaders;
        public List<BattleUnitData> units;
        public List<BattleUnitData> traps;
        public Models.PlayerInfo playerInfo;

        public PlayerBattleData()
        {

        }

		/// <summary>
		/// Also resets the unit, trap, skill and selection lists, so it must be called before
		/// SetUnitData or SetTrapData.
		/// </summary>
		public void SetTeamLeaderData( List<TeamLeader> data )
		{
            units = new List<BattleUnitData>();
            traps = new List<BattleUnitData>();
            skills = new List<SkillIDEnum>();
            selectedLeaders = new List<TeamLeaderID>();
            leaders = new List<TeamLeader>();
            // A null argument leaves the leader list empty instead of failing.
            if (data != null)
            {
                leaders.AddRange(data);
            }
            UpdateLeaderMember();
		}

        public void SetUnitData( AllUnitLevelData unitData )
        {
            // Advances upgrade timers first so the recorded levels are current, which may send
            // server notices.
            unitData.GetCurData();
            units.Clear();
            List<UnitIDEnum> allUnits = UnitStaticData.GetAllUnits();
            for( int i = 0, count = allUnits.Count; i < count; i++ )
            {
                int level = unitData.GetUnitLevel( allUnits[i] );
                // Only units at level 1 or above are recorded; level 0 units are left out.
                if( level > 0 )
                {
                    units.Add( new BattleUnitData() { id = allUnits[i], level = level } );
                }
            }
        }

        public void SetTrapData( AllTrapLevelData trapData )
        {
            trapData.GetCurData();
            traps.Clear();
            List<UnitIDEnum> allTraps = TrapStaticData.GetAllTraps();
            for( int i = 0, count = allTraps.Count; i < count; i++ )
            {
                int level = trapData.GetTrapLevel( allTraps[i] );
                if( level > 0 )
                {
                    traps.Add( new BattleUnitData() { id = allTraps[i], level = level } );
                }
            }
        }

        public void UpdateLeaderMember()
        {
            foreach (TeamLeader item in leaders)
            {
                item.UpdateMember();
            }
        }

        /// <summary>
        /// Scans the whole list with no early exit, so with duplicate ids the last match is
        /// returned; null if none matches.
        /// </summary>
        public TeamLeader GetTeamLeaderByID(TeamLeaderID teamLeaderID)
        {
            TeamLeader result = null;
            for (int i = 0; i < leaders.Count; i++)
            {
                if (leaders[i].teamLeaderID == teamLeaderID)
                {
                    result = leaders[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Traps and other non-unit ids always report level 1 here.
        /// </summary>
        public int GetLevel(UnitIDEnum id)
        {
            if (UnitStaticData.IsUnit(id))
            {
                return GetUnitLevel(id);
            }
            return 1;
        }

        private int GetUnitLevel(UnitIDEnum id)
        {
            if (this.units != null)
            {
                for (int i = 0, unitCount = this.units.Count; i < unitCount; i++)
                {
                    if (id == this.units[i].id)
                    {
                        return this.units[i].level;
                    }
                }
            }
            // Units not in the snapshot, or a null list, also report level 1.
            return 1;
        }
    }

    // 每一等级的玩家技能数据
    public class PlayerSkillLevelInfo
    {
        // 技能等级
        public int m_level;
        // 技能状态
        public PlayerSkillLevelUpState m_state;

        // 技能加速开始时间
        public float m_startLevelUpTime = -1f;

        public PlayerSkillLevelInfo()
        {
        }

        // 发现升级完成，放回true
        public bool GetCurData(SkillIDEnum s)
        {
            // Finishes an upgrade when the server time is strictly past start plus UpTime; e.g.
            // start 100, UpTime 30: time 131 completes, time 130 does not.
            bool levelupFinished = false;
            PlayerSkillLevelData sld = PlayerSkillLevelData.Get(s, m_level);
            // Skills already at MaxLevel never complete, even in the LevelUp state.
            if (m_state == PlayerSkillLevelUpState.LevelUp && sld != null && m_level < sld.MaxLevel
                    && ServerTimeMgr.GetServerTime() > m_startLevelUpTime + sld.UpTime)
            {
                m_state = PlayerSkillLevelUpState.None;
                // The clamp keeps the new level between 1 and MaxLevel; e.g. level 3 with MaxLevel
                // 5 becomes 4.
                m_level = Mathf.Clamp(m_level + 1, 1, sld.MaxLevel);
                m_startLevelUpTime = -1;
                levelupFinished = true;

                // The server is told about the completion with the local current time, and the
                // reward experience comes from the row for the level before the upgrade.
                NoticeUpgradeSkillRequest nusr = new NoticeUpgradeSkillRequest()
                {
                    id = (int)s,
                    time = UtilTime.Now,
                };
                SendNoticeUpgradeSkillRequest(nusr);
                GameMgr.Data.userAsset.AddExp(sld.Exp);
            }
            return levelupFinished;
        }

        /// <summary>
        /// Converts the server upgrade start into the same time scale that GetCurData compares
        /// against.
        /// </summary>
        public void SetByServerData(Models.PlayerSkillInfo serverUnit)
        {
            this.m_level = serverUnit.level;
            this.m_state = (PlayerSkillLevelUpState)serverUnit.state;
            this.m_startLevelUpTime = ServerTimeMgr.GetServerTime(serverUnit.upgradeStartedAt);
        }

        /// <summary>
        /// Completes an upgrade at once without the time check, without notifying the server and
        /// without granting experience.
        /// </summary>
        public void FinishLevelUp(SkillIDEnum s)
        {
            PlayerSkillLevelData sld = PlayerSkillLevelData.Get(s, this.m_level);
            if (this.m_state == PlayerSkillLevelUpState.LevelUp && sld != null && this.m_level < sld.MaxLevel)
            {
                this.m_state = PlayerSkillLevelUpState.None;
                this.m_level = Mathf.Clamp(this.m_level + 1, 1, sld.MaxLevel);
                this.m_startLevelUpTime = -1;
            }
        }

        private void SendNoticeUpgradeSkillRequest(NoticeUpgradeSkillRequest req)
        {
            GameServerAPI.Client.Game<NoticeUpgradeSkillResponse>(req, null, null);
        }
    }

    /// <summary>
    /// Static list of open player skill ids, built once on first access.
    /// </summary>
    public static class PlayerSkillStaticData
    {
        private static List<SkillIDEnum> m_allSkills;

        static PlayerSkillStaticData()
        {
            m_allSkills = new List<SkillIDEnum>();
            foreach (PlayerSkillData i in PlayerSkillData.GetAll().Values)
            {
                // Keeps only ids whose enum name starts with "Skill_" and whose IsOpen is 1, each
                // once.
                if (!m_allSkills.Contains(i.ID) && i.ID.ToString().StartsWith("Skill_") && i.IsOpen == 1)
                {
                    m_allSkills.Add(i.ID);
                }
            }
            m_allSkills.Sort();
        }

        public static List<SkillIDEnum> GetAllPlayerSkills()
        {
            return m_allSkills;
        }
    }

    // 玩家技能
    public class AllPlayerSkillLevelData
    {
        /// <summary>
        /// One entry per open skill; a level above zero is what counts as active.
        /// </summary>
        public Dictionary<SkillIDEnum, PlayerSkillLevelInfo> m_playerSkillLevel;

        public AllPlayerSkillLevelData()
        {
            m_playerSkillLevel = new Dictionary<SkillIDEnum, PlayerSkillLevelInfo>();
            List<SkillIDEnum> playerSkills = PlayerSkillStaticData.GetAllPlayerSkills();
            for (int i = 0; i < playerSkills.Count; i++)
            {
                m_playerSkillLevel.Add(playerSkills[i], new PlayerSkillLevelInfo());
            }
        }

        [EasyJsonExclude]
        public Dictionary<SkillIDEnum, int> ActivedSkillLevel
        {
            // Calls GetCurData first, so reading this property can complete upgrades and send
            // server notices.
            get
            {
                Dictionary<SkillIDEnum, int> result = new Dictionary<SkillIDEnum, int>();
                GetCurData();
                foreach (SkillIDEnum item in this.m_playerSkillLevel.Keys)
                {
                    if (this.m_playerSkillLevel[item].m_level > 0)
                    {
                        result.Add(item, this.m_playerSkillLevel[item].m_level);
                    }
                }
                return result;
            }
        }

        public void LoadByServer(Models.Player playerdata)
        {
            // Clears and reseeds every open skill with default info, so skills missing from the
            // server list end up at level 0.
            m_playerSkillLevel.Clear();
            // 先把玩家技能列表清楚再根据服务器数据填充
            List<SkillIDEnum> skillIDs = PlayerSkillStaticData.GetAllPlayerSkills();
            for (int i = 0; i < skillIDs.Count; i++)
            {
                m_playerSkillLevel.Add(skillIDs[i], new PlayerSkillLevelInfo());
            }

            // A null server skill list leaves all skills at their defaults; unknown ids are
            // skipped.
            if (playerdata.playerSkills != null)
            {
                //遍历服务器传来的玩家技能信息字段来确定激活
                for (int i = 0; i < playerdata.playerSkills.Count; i++)
                {
                    Models.PlayerSkillInfo item = playerdata.playerSkills[i];
                    if (m_playerSkillLevel.ContainsKey((SkillIDEnum)item.id))
                    {
                        m_playerSkillLevel[(SkillIDEnum)item.id].SetByServerData(item);
                    }
                }
            }
        }

        // 发现有升级完成的返回true
        public bool GetCurData()
        {
            bool levelupFinished = false;
            foreach (SkillIDEnum item in m_playerSkillLevel.Keys)
            {
                // |= keeps evaluating every skill, so all due upgrades complete in one call.
                levelupFinished |= m_playerSkillLevel[item].GetCurData(item);
            }
            return levelupFinished;
        }

        public void SetSkillActive(SkillIDEnum s, bool active)
        {
            if (active)
            {
                // Activation only raises level 0 or below to 1; a higher level is kept.
                if (m_playerSkillLevel.ContainsKey(s) && m_playerSkillLevel[s].m_level <= 0)
                {
                    m_playerSkillLevel[s].m_level = 1;
                }
            }
            else
            {
                // Deactivation sets the level to 0; unknown ids are ignored either way.
                if (m_playerSkillLevel.ContainsKey(s))
                {
                    m_playerSkillLevel[s].m_level = 0;
                }
            }
        }

        public bool GetSkillActive(SkillIDEnum s)
        {
            bool result = false;
            if (m_playerSkillLevel.ContainsKey(s))
            {
                // Active means level above zero; unknown skills report false.
                result = m_playerSkillLevel[s].m_level > 0;
            }
            return result;
        }

        public int GetSkillLevel(SkillIDEnum id)
        {
            if (m_playerSkillLevel.ContainsKey(id))
            {
                return m_playerSkillLevel[id].m_level;
            }
            // Unknown skills report level 0, unlike unit lookups, which default to 1.
            return 0;
        }
    }

}
