/*
 * Keeps the defense base's building catalogue, the buildable count for each building type, the
 * single-instance buildings and the one build in progress, and sends each build, upgrade, move,
 * collect and ruin action to the game server. On Awake it records the current base id and loads
 * the building, trap and level tables into four per-type lists. Later lookups, quantity limits and
 * unlock queries read those lists and the quantity-limit table against the command center's level.
 * Units entering or leaving the scene pass through AddBuilding and RemoveBuilding, which keep
 * per-id counts and indexes and register the command center, whose upgrade event triggers a
 * recount. Most player actions change local resources or state first and then send a request whose
 * response is not handled here.
 */
using System;
using System.Collections.Generic;
using ZenneRex.DataManager;
using ZenneRex.GameServerSDK;
using UnityEngine;
using valriren.GameServer;

namespace valriren
{
    /// <summary>
    /// Scene component reached through the static Instance. All state lives on the instance and is
    /// rebuilt each time a new one wakes.
    /// </summary>
    public class DefenseManager : MonoBehaviour
    {
        private const string configFile = "Config/DefenseConfig";

        /// <summary>
        /// Null until Awake runs and again after OnDestroy, so callers that may run outside the
        /// defense scene must check it.
        /// </summary>
        public static DefenseManager Instance { get { return mInstance; } }
        private static DefenseManager mInstance;

        private void Awake()
        {
            // The instance and base id are set before the tables load, so every request built
            // later carries the base that was current when the scene woke.
            mInstance = this;
            mBaseId = GameMgr.Data.currentBaseId;
            InitBuildingData();
        }

        private void OnDestroy()
        {
            mInstance = null;
            mCachedBuildingKey = null;
            mBuildingItems = null;
            // Assigning through the property, not the field, removes the upgrade handler from the
            // old command center.
            CommandCenter = null;
        }

        #region building item data

        // 建筑数据表中所有建筑的Key，以及UnitData中Trap为SiegeConfig.TRUE的单位的Key
        // this.key = BuildingData.ID
        private List<UnitIDEnum> mCachedBuildingKey;
        // 不同BuildingType对应BuildingInfo
        private Dictionary<DefenseBuildingType, DefenseBuildingTypeItem> mBuildingItems;
        /// <summary>
        /// Sent as baseId in every server request below.
        /// </summary>
        private int mBaseId;

        /// <summary>
        /// Starts as an empty lambda, so RefreshBuildingCount can invoke it even when no listener
        /// has subscribed.
        /// </summary>
        public Action<int> OnBuildingCountChanged = (a) => { };

        /// <summary>
        /// Builds one list per DefenseBuildingType from the building table, then adds traps from
        /// the unit table. Every type key is inserted up front, so indexing mBuildingItems by any
        /// of the four types later cannot miss.
        /// </summary>
        private void InitBuildingData()
        {
            mCachedBuildingKey = new List<UnitIDEnum>();
            mBuildingItems = new Dictionary<DefenseBuildingType, DefenseBuildingTypeItem>();
            mBuildingItems.Add(DefenseBuildingType.Atk, new DefenseBuildingTypeItem());
            mBuildingItems.Add(DefenseBuildingType.Trap, new DefenseBuildingTypeItem());
            mBuildingItems.Add(DefenseBuildingType.Res, new DefenseBuildingTypeItem());
            mBuildingItems.Add(DefenseBuildingType.Func, new DefenseBuildingTypeItem());

            var table = BuildingData.GetAll();
            foreach (var kvp in table)
            {
                var row = kvp.Value;
                if (row == null)
                {
                    continue;
                }
                var data = new DefenseUnitData();
                data.id = row.ID;  // = UnitIDEnum
                // The table's numeric Type is cast straight to the enum, so its values must match
                // Atk, Trap, Res and Func.
                data.type = (DefenseBuildingType)row.Type;
                data.isBuildable = row.IsBuild == SiegeConfig.TRUE;
                // Only attack and resource buildings read their level-1 time and cost. Other types
                // keep the defaults of DefenseUnitData.
                if (data.type == DefenseBuildingType.Atk)
                {
                    var costData = BuildingDefLevelData.Get(data.id, 1);
                    if (costData != null)
                    {
                        data.time = costData.Time;
                        data.cost = costData.Cost;
                    }
                }
                else if (data.type == DefenseBuildingType.Res)
                {
                    var costData = BuildingResLevelData.Get(data.id, 1);
                    if (costData != null)
                    {
                        data.time = costData.Time;
                        data.cost = costData.Cost;
                    }
                    // A resource building flagged IsFunc is filed under Func, not Res.
                    // GetDefenseData(BaseUnit) repeats this remapping so both lookups agree.
                    if (row.IsFunc == SiegeConfig.TRUE)
                    {
                        data.type = DefenseBuildingType.Func;
                    }
                }

                mBuildingItems[data.type].Add(data);
                // Every non-null row's id is cached, buildable or not, for GetUnlockBuildings to
                // scan.
                mCachedBuildingKey.Add(row.ID);
            }

            // Runs after the building rows, so trap entries follow the attack buildings in the Atk
            // list.
            InitTrapData();
        }

        /// <summary>
        /// 加载陷阱类型Unit数据
        /// </summary>
        private void InitTrapData()
        {
            // Adds each unit whose Trap flag equals SiegeConfig.TRUE to the Atk list, not to Trap,
            // always as buildable, with build time 0 and its level-1 trap cost.
            var table = UnitData.GetAll();
            foreach (var kvp in table)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                if (kvp.Value.Trap == SiegeConfig.TRUE)
                {
                    var row = kvp.Value;
                    var data = new DefenseUnitData();
                    data.id = row.ID;
                    data.isBuildable = true;
                    data.type = DefenseBuildingType.Atk;
                    var costData = BuildingTrapLevelData.Get(data.id, 1);
                    // A trap with no level-1 cost row is left out of the Atk list, yet its id is
                    // still cached below, so it can still appear in GetUnlockBuildings.
                    if (costData != null)
                    {
                        data.time = 0;
                        data.cost = costData.Cost;
                        mBuildingItems[data.type].Add(data);
                    }
                    mCachedBuildingKey.Add(row.ID);
                }
            }
        }

        /// <summary>
        /// 获取指定类型的建筑数据列表
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<DefenseUnitData> GetList(DefenseBuildingType type)
        {
            // Returns null both before Awake and after OnDestroy, when the lists have been
            // dropped.
            if (mInstance == null || mBuildingItems == null)
            {
                return null;
            }

            // All four types are added in InitBuildingData, so this branch only fails for a value
            // outside those four.
            if (mBuildingItems.ContainsKey(type))
            {
                return mBuildingItems[type].Data;
            }
            else
            {
                UniLog.LogError("ERROR: buildings[" + type + "] 's data not load.");
            }
            return null;
        }

        /// <summary>
        /// 根据UnitIDEnum，从所有类型中取出DefenseUnitData。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DefenseUnitData GetDefenseData(UnitIDEnum id)
        {
            // none is rejected first, so an unset id never matches a stray entry.
            if (id == UnitIDEnum.none)
            {
                return null;
            }
            // Linear scan over every type's list that returns the first entry with a matching id.
            // It does not use the unit's type, unlike the BaseUnit overload.
            foreach (var buildingItem in mBuildingItems.Values)
            {
                if (buildingItem == null || buildingItem.Data == null)
                {
                    continue;
                }
                for (int i = 0, length = buildingItem.Data.Count; i < length; i++)
                {
                    if (buildingItem.Data[i] != null && buildingItem.Data[i].id == id)
                    {
                        return buildingItem.Data[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Narrows the search to one list. A Building is filed by its table type, with IsFunc
        /// resource buildings moved to Func, and any other unit is assumed to be a trap in Atk. A
        /// Building missing from the table yields null.
        /// </summary>
        public DefenseUnitData GetDefenseData(BaseUnit b)
        {
            DefenseBuildingType type;
            if (b is Building)
            {
                var bdData = BuildingData.Get(b.unitID);
                if (bdData == null)
                {
                    return null;
                }
                type = (DefenseBuildingType)bdData.Type;
                if (type == DefenseBuildingType.Res && bdData.IsFunc == SiegeConfig.TRUE)
                {
                    type = DefenseBuildingType.Func;
                }
            }
            else
            {
                type = DefenseBuildingType.Atk;
            }
            var datas = GetList(type);
            if (datas != null)
            {
                // Here i holds the count and j is the index, the reverse of the loops elsewhere in
                // this class.
                for (int i = datas.Count, j = 0; j < i; j++)
                {
                    if (datas[j].id == b.unitID)
                    {
                        return datas[j];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 指挥中心升级时重新计算建筑数量
        /// </summary>
        /// <param name="b"></param>
        private void HandleOnUpgradeCallback(BaseUnit b)
        {
            // Subscribed through the CommandCenter setter, so only the current command center's
            // upgrades reach here. Upgrades of other ids are ignored.
            if (b.unitID == UnitIDEnum.US_CommandCenter)
            {
                ResetBuildingNumber();
            }
        }

        /// <summary>
        /// 重新计算所有类型的可建造数量
        /// </summary>
        public void ResetBuildingNumber()
        {
            // Each type item recalculates its own number through Calc, given this manager. The
            // total is then broadcast once, after every type has finished.
            foreach (var item in mBuildingItems)
            {
                item.Value.Calc(this);
            }
            RefreshBuildingCount();
        }

        /// <summary>
        /// The type must be one of the four keys, or the indexer throws. For example, StartBuild
        /// passes -1 and a cancelled build passes +1, and each change fires OnBuildingCountChanged
        /// with the new total.
        /// </summary>
        public void ChangeBuildingNumber(DefenseBuildingType type, int n)
        {
            mBuildingItems[type].ChangeNumber(n);
            RefreshBuildingCount();
        }

        public int GetBuildingNumber(DefenseBuildingType type)
        {
            return mBuildingItems[type].number;
        }

        private void RefreshBuildingCount()
        {
            // The total is the sum of the four types' numbers. For example, 2 Atk, 0 Trap, 1 Res
            // and 1 Func gives 4.
            int sum = 0;
            foreach (var type in mBuildingItems)
            {
                sum += type.Value.number;
            }
            OnBuildingCountChanged(sum);
        }

        #endregion

        #region 突击队

        /// <summary>
        /// Built lazily by GetOutpostTeams and never rebuilt, so leaders activated after the first
        /// read are not added.
        /// </summary>
        private List<UIDBOutpostTeam> mOutpostTeams;

        public List<UIDBOutpostTeam> GetOutpostTeams
        {
            get
            {
                // On the first read, each non-null active leader is wrapped in a team, and leader
                // member data is then synced once.
                if (mOutpostTeams == null)
                {
                    mOutpostTeams = new List<UIDBOutpostTeam>();
                    var leaders = GameMgr.Data.leaderData.AllActivedLeaders;
                    for (int i = 0, length = leaders.Count; i < length; i++)
                    {
                        if (leaders[i] == null)
                        {
                            continue;
                        }
                        mOutpostTeams.Add(new UIDBOutpostTeam(leaders[i]));
                    }
                    GameMgr.Data.leaderData.UpdateLeaderMember();
                }
                return mOutpostTeams;
            }
        }

        /// <summary>
        /// Links the first team whose leader has this id to the outpost building and asks the scene
        /// manager to spawn that team as the player's. A null building or an id with no team does
        /// nothing.
        /// </summary>
        public void SetOuputTeam(TeamLeaderID id, Building b)
        {
            if (b == null)
            {
                return;
            }
            var teams = GetOutpostTeams;
            for (int i = 0, length = teams.Count; i < length; i++)
            {
                if (teams[i].TeamLeader.teamLeaderID == id)
                {
                    teams[i].Building = b;
                    LevelSingleton<DefenseSceneManager>.Instance.CreateTeam(b, PlayerTag.Player.ToString());
                    break;
                }
            }
        }

        /// <summary>
        /// Only unlinks the building. No scene or server call is made here.
        /// </summary>
        public void CleartOuputTeam(TeamLeaderID id)
        {
            var teams = GetOutpostTeams;
            for (int i = 0, length = teams.Count; i < length; i++)
            {
                if (teams[i].TeamLeader.teamLeaderID == id)
                {
                    teams[i].Building = null;
                    break;
                }
            }
        }

        /// <summary>
        /// 根据TeamLeaderId获取TeamLeader数据，并每次同步人员数据.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TeamLeader GetTeamLeader(TeamLeaderID id)
        {
            // Leader members are synced before each lookup, so the returned leader reflects the
            // latest data. An unknown id returns null.
            GameMgr.Data.leaderData.UpdateLeaderMember();
            if (GameMgr.Data.leaderData.leaders.ContainsKey(id))
            {
                return GameMgr.Data.leaderData.leaders[id];
            }
            return null;
        }

        #endregion

        #region 数量限制

        /// <summary>
        /// Level whose result currently fills mCachedUnlockLevelOfUnits. A repeat call for the same
        /// level returns the list without rescanning.
        /// </summary>
        private int mCachedUnlockLevelOfUnitsAtLevel;
        private List<UnitIDEnum> mCachedUnlockLevelOfUnits = new List<UnitIDEnum>();

        /// <summary>
        /// Returns units whose level row has LimitBuildingLevel equal to the given level, each id
        /// once. The same list object is cleared and refilled when a different level is asked for,
        /// so a caller holding it sees its contents change.
        /// </summary>
        public List<UnitIDEnum> GetUnlockUnits(int level)
        {
            if (mCachedUnlockLevelOfUnitsAtLevel == level)
            {
                return mCachedUnlockLevelOfUnits;
            }
            mCachedUnlockLevelOfUnitsAtLevel = level;
            mCachedUnlockLevelOfUnits.Clear();
            Dictionary<string, int> cache = new Dictionary<string, int>();
            var table = UnitLevelData.GetAll();
            foreach (var kvp in table)
            {
                var row = kvp.Value;
                if (row == null)
                {
                    continue;
                }
                if (row.LimitBuildingLevel == level)
                {
                    string key = EasyCsv.Key(row.ID);
                    // Several level rows of one unit can share the same LimitBuildingLevel. Only
                    // the first row per id key is kept, and the stored level value is never read.
                    if (cache.ContainsKey(key))
                    {
                        continue;
                    }
                    cache.Add(key, row.Level);
                    mCachedUnlockLevelOfUnits.Add(row.ID);
                }
            }
            return mCachedUnlockLevelOfUnits;
        }

        private Building mCommandCenter;
        /// <summary>
        /// Highest command center level, read from its level-1 resource row. It bounds the searches
        /// in GetLevelForBuildMore and keeps its old value if that row is missing.
        /// </summary>
        private int mCommandCenterMaxLevel;

        public Building CommandCenter
        {
            get
            {
                return mCommandCenter;
            }

            set
            {
                // The handler is detached from the old command center before the swap, so a
                // replaced or cleared center no longer triggers recounts.
                if (mCommandCenter)
                {
                    mCommandCenter.OnUpgradeCallback -= HandleOnUpgradeCallback;
                }
                mCommandCenter = value;
                if (mCommandCenter)
                {
                    mCommandCenter.OnUpgradeCallback += HandleOnUpgradeCallback;

                    var cc = BuildingResLevelData.Get(mCommandCenter.unitID, 1);
                    if (cc == null)
                    {
                        UniLog.LogError("CommandCenter Level Data NULL.");
                    }
                    else
                    {
                        mCommandCenterMaxLevel = cc.MaxLevel;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when no command center is registered, which makes CheckCommandCenterLevelLimit
        /// block any required level of 1 or more.
        /// </summary>
        public int CommandCenterLevel
        {
            get
            {
                if (mCommandCenter)
                {
                    return mCommandCenter.level;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses CommandCenter.level directly, so a command center must be registered first.
        /// </summary>
        public int GetLimit(UnitIDEnum id)
        {
            return GetLimit(id, CommandCenter.level);
        }

        /// <summary>
        /// Searches from command center level 1 for the first level whose limit is above 0. For
        /// example, with limits {0,0,1}, the result is 3.
        /// </summary>
        public int GetLevelForUnlock(UnitIDEnum id)
        {
            return GetLevelForBuildMore(id, 0, 1);
        }

        /// <summary>
        /// Searches levels above the current command center for the first whose limit exceeds
        /// currentLimit.
        /// </summary>
        public int GetLevelForBuildMore(UnitIDEnum id, int currentLimit)
        {
            return GetLevelForBuildMore(id, currentLimit, CommandCenterLevel + 1);
        }

        private int GetLevelForBuildMore(UnitIDEnum id, int currentLimit, int commandCenterSearchFromLevel)
        {
            // For example, with limits {1,1,2}, currentLimit 1 and search start 2, level 2 gives
            // 1, which is not more, and level 3 gives 2, so the result is 3. The result is 0 when
            // no level up to mCommandCenterMaxLevel raises the limit.
            for (int i = commandCenterSearchFromLevel; i <= mCommandCenterMaxLevel; i++)
            {
                if (GetLimit(id, i) > currentLimit)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the quantity limit of an id at a command center level from the table's Values
        /// array. Levels below 1, ids without a row, and levels past the array's end all give 0.
        /// </summary>
        private int GetLimit(UnitIDEnum id, int lvl)
        {
            if (lvl < 1)
            {
                return 0;
            }
            var outpostLimit = BuildingQuantityLimitData.Get(id);
            // Level 1 maps to Values[0], so level 3 reads Values[2].
            var index = lvl - 1;
            if (outpostLimit != null && outpostLimit.Values != null && index < outpostLimit.Values.Length)
            {
                return outpostLimit.Values[index];
            }
            return 0;
        }

        /// <summary>
        /// Command center level that mCachedUnlockBuildings was computed for. The list is rebuilt
        /// only when the level differs.
        /// </summary>
        private int mCachedUnlockBuildingsAtLevel;
        // 建筑的Key，数量为目标等级比当前等级增长
        private List<BuildingUnlockItem> mCachedUnlockBuildings = new List<BuildingUnlockItem>();

        /// <summary>
        /// 获取新解锁的建筑
        /// </summary>
        /// <returns></returns>
        public List<BuildingUnlockItem> GetUnlockBuildings()
        {
            // The cache is keyed only by command center level, so table or catalogue changes at
            // the same level are not picked up.
            if (mCachedUnlockBuildingsAtLevel == CommandCenterLevel)
            {
                return mCachedUnlockBuildings;
            }
            mCachedUnlockBuildingsAtLevel = CommandCenterLevel;
            mCachedUnlockBuildings.Clear();
            // For each cached building or trap id, the count is how many more the next command
            // center level allows. For example, at level 2 with limits {1,2,4}, the count is 4 - 2
            // = 2, and ids with no gain are left out.
            for (int i = 0, length = mCachedBuildingKey.Count; i < length; i++)
            {
                UnitIDEnum key = mCachedBuildingKey[i];
                if (key == UnitIDEnum.none)
                {
                    continue;
                }

                // 新限制 - 老限制 = 数量
                var count = GetLimit(key, mCachedUnlockBuildingsAtLevel + 1) - GetLimit(key, mCachedUnlockBuildingsAtLevel);
                if (count > 0)
                {
                    mCachedUnlockBuildings.Add(new BuildingUnlockItem(key, count));
                }
            }
            return mCachedUnlockBuildings;
        }

        // 是否受等级限制（返回true表示不能建造或升级）
        public bool CheckLevelLimit(UnitIDEnum id, int level)
        {
            // The command center itself is limited by the user's asset level. Every other id is
            // limited by the command center level. True means the action is blocked.
            if (id == UnitIDEnum.US_CommandCenter)
            {
                return GameMgr.Data.userAsset.CheckLevelLimit(level);
            }
            else
            {
                return CheckCommandCenterLevelLimit(level);
            }
        }

        /// <summary>
        /// Blocked when the command center is below the required level. For example, level 3
        /// against a requirement of 4 returns true.
        /// </summary>
        public bool CheckCommandCenterLevelLimit(int level)
        {
            return CommandCenterLevel < level;
        }

        /// <summary>
        /// Only one build or upgrade can run at a time, so any progressing unit blocks every
        /// upgrade. Next comes the level requirement, and last the resource check.
        /// </summary>
        public bool CheckLevelUpgradeable(BaseUnit u)
        {
            if (isProgressing)
            {
                return false;
            }
            if (CheckLevelLimit(u.unitID, u.UpgradeLimitBuildingLevel))
            {
                return false;
            }
            return UI_DB_CostRes.IsEnough(u.UpgradeCost);
        }

        #endregion

        #region 数量级

        /// <summary>
        /// Per unit id, the index that the next new unit of that id will receive.
        /// </summary>
        private Dictionary<UnitIDEnum, int> mNextIndex = new Dictionary<UnitIDEnum, int>();

        public void AddBuilding(BaseUnit b)
        {
            var data = b.DefenseData;
            if (data != null)
            {
                data.count++;
                // A unit that is new (index below 0) takes the index after the highest one seen for
                // its id, so the first of its type gets index 0. Loaded units keep their saved index,
                // which is sent to the server with every request.
                int next;
                mNextIndex.TryGetValue(b.unitID, out next);
                if (b.cacheData.index < 0)
                {
                    b.cacheData.index = next;
                }
                // For example, if next is 3, a new unit with index -1 gets 3 and next becomes 4. A
                // loaded unit with index 7 keeps 7 and raises next to 8.
                mNextIndex[b.unitID] = Math.Max(next, b.cacheData.index + 1);
            }

            // Runs even when the unit has no defense data. The cast gives null for non-Building
            // units, and CachedSingleBuilding skips null.
            CachedSingleBuilding(b as Building);
        }

        public void RemoveBuilding(BaseUnit b)
        {
            var data = b.DefenseData;
            if (data != null)
            {
                // The count drops but indexes are never reused or compacted. A later new unit
                // therefore takes an index above every one seen so far.
                data.count--;
            }

            // The per-id next index is not lowered here, so removed units leave gaps.
            RemoveSingleBuilding(b as Building);
        }

        /// <summary>
        /// One slot per function building id, keyed by the id's string. It is null until the first
        /// add or remove.
        /// </summary>
        Dictionary<string, Building> mSingleBuildings;

        /// <summary>
        /// Each slot starts as null. SiegeConfig.FunctionBuildings must hold no repeats, because
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        void InitSingleBuilding()
        {
            if (mSingleBuildings == null)
            {
                mSingleBuildings = new Dictionary<string, Building>();

                var allowSingle = SiegeConfig.FunctionBuildings;
                for (int i = 0, length = allowSingle.Count; i < length; i++)
                {
                    mSingleBuildings.Add(allowSingle[i].ToString(), null);
                }
            }
        }

        void CachedSingleBuilding(Building b)
        {
            InitSingleBuilding();

            if (b)
            {
                string key = b.unitID.ToString();
                if (mSingleBuildings.ContainsKey(key))
                {
                    // Only ids with a slot are tracked. A second unit of the same id overwrites
                    // the first, and placing the command center also registers it.
                    mSingleBuildings[key] = b;
                    if (b.unitID == UnitIDEnum.US_CommandCenter)
                    {
                        CommandCenter = b;
                    }
                }
            }
        }

        void RemoveSingleBuilding(Building b)
        {
            InitSingleBuilding();

            if (b == null)
            {
                return;
            }
            string key = b.unitID.ToString();
            if (mSingleBuildings.ContainsKey(key))
            {
                // The slot is cleared for the id even if it held a different unit of that id.
                // Removing the command center unregisters it and detaches its upgrade handler.
                mSingleBuildings[key] = null;
                if (b.unitID == UnitIDEnum.US_CommandCenter)
                {
                    CommandCenter = null;
                }
            }
        }

        /// <summary>
        /// Returns null for untracked ids, for empty slots, and before any unit has been added or
        /// removed.
        /// </summary>
        public Building GetSingleBuilding(UnitIDEnum id)
        {
            if (mSingleBuildings == null)
            {
                return null;
            }
            string key = id.ToString();
            if (mSingleBuildings.ContainsKey(key))
            {
                return mSingleBuildings[key];
            }
            return null;
        }

        #endregion

        #region Profile Function

        /// <summary>
        /// The single unit whose build or upgrade is running. isProgressing and
        /// CheckLevelUpgradeable read it.
        /// </summary>
        private BaseUnit mProgressBuilding;
        public BaseUnit progressBuilding { get { return mProgressBuilding; } }
        public int progressTime { get; set; }

        public void ClearProgress()
        {
            mProgressBuilding = null;
        }

        public void StartProgress(BaseUnit b)
        {
            mProgressBuilding = b;
        }

        public bool isProgressing { get { return progressBuilding != null; } }

        /// <summary>
        /// A unit being built refunds its build cost and returns one to its type's buildable count,
        /// undoing StartBuild's -1. An upgrading unit refunds its upgrade cost. A unit in any other
        /// state gets no refund or request, but is still cleared if it is the progress unit.
        /// </summary>
        public void CancelProgress(BaseUnit u)
        {
            if (u.cacheData.state == DefenseBuildingState.Building)
            {
                var cost = u.BuildCost;
                if (UI_Defense.Instance && UI_Defense.Instance.UserInfo)
                {
                    UI_Defense.Instance.UserInfo.ShowReturnResource(cost, u.unitTransform.position);
                }
                GameMgr.Data.userAsset.ReturnRes(cost);
                // The count is restored before the cancel request is sent, so listeners see the
                // new total at once.
                ChangeBuildingNumber(u.DefenseData.type, 1);
                CancelAddBuildingRequest(u);
            }
            else if (u.cacheData.state == DefenseBuildingState.Upgrading)
            {
                // The refund is shown and credited locally before CancelUpgradeBuildingRequest
                // checks the cost.
                var cost = u.UpgradeCost;
                if (UI_Defense.Instance && UI_Defense.Instance.UserInfo)
                {
                    UI_Defense.Instance.UserInfo.ShowReturnResource(cost, u.unitTransform.position);
                }
                GameMgr.Data.userAsset.ReturnRes(cost);
                CancelUpgradeBuildingRequest(u);
            }

            // Only clears progress if this unit is the one in progress. Cancelling another unit
            // leaves the current progress intact.
            if (u == progressBuilding)
            {
                ClearProgress();
            }
        }

        public void StartBuild(BaseUnit u, bool bInstant)
        {
            // The type's buildable count drops before the request goes out. Both StartBuild and
            // CancelProgress rely on u.DefenseData being set.
            ChangeBuildingNumber(u.DefenseData.type, -1);

            AddBuildingRequest(u, bInstant);
        }

        /// <summary>
        /// Diamonds are deducted locally first. Any state other than Building is treated as an
        /// upgrade.
        /// </summary>
        public void FinishInstantly(BaseUnit u, int diamond)
        {
            GameMgr.Data.userAsset.CostDiamond(diamond);
            if (u.cacheData.state == DefenseBuildingState.Building)
            {
                FinishAddBuildingRequest(u, diamond);
            }
            else
            {
                FinishUpgradeuildingRequest(u, diamond);
            }
        }

        public void FinishNormally(BaseUnit u)
        {
            // Progress is cleared before the state check, so even the error branch frees the
            // progress slot.
            ClearProgress();

            if (u.cacheData.state == DefenseBuildingState.Building)
            {
                NoticeFinishAddRequest(u);
            }
            else if (u.cacheData.state == DefenseBuildingState.Upgrading)
            {
                NoticeFinishUpgradeRequest(u);
            }
            else
            {
                UniLog.LogError(" Building In Progress State ERROR:" + u.cacheData.state);
            }
        }

        public void CollectResource(ResourceBuilding rb, int amount, string debugInfo = null)
        {
            // The resource is credited locally at once, and the server is told afterwards. The
            // request sends the unit's lastCollect and storage as they stand at this call.
            GameMgr.Data.userAsset.AddResource(rb.resourceType, amount);
            Instance.CollectResourceRequest(rb, amount, debugInfo);  // 本地立即结算，后台调用
        }

        /////////////////////////////////////////

        public void UpgradeBuilding(BaseUnit u, bool bInstant)
        {
            // No local cost or state change happens here. Only the request is sent.
            UpgradeBuildingRequest(u, bInstant);
        }

        /// <summary>
        /// Only a resource building flagged as a smelter collects. Other units are ignored.
        /// </summary>
        public void DoCollectByUpgradeButton(BaseUnit u)
        {
            var smelter = u as ResourceBuilding;
            if (smelter && smelter.isSmelter)
            {
                smelter.DoCollectByUpgradeButton();
            }
        }

        public void RemoveRuin(LevelElement_Ruin ruin, CostData data, List<int> cost, int diamond)
        {
            // Crystal is deducted locally using cost[0], so cost needs at least one element. The
            // server request carries data.res and data.diamond instead.
            GameMgr.Data.userAsset.AddResource(ResourceType.Crystal, -cost[0]);
            GameMgr.Data.userAsset.CostDiamond(diamond);
            RemoveRuinRequest(ruin, data);
        }

        #endregion

        /// <summary>
        /// Loads the default scene data for a map id. The overload below picks the map by the name
        /// of the loaded scene.
        /// </summary>
        public static CachedSceneData LoadDefaultConfig(int mapId)
        {
            return UtilProfileLoader.Load<CachedSceneData>(SiegeConfig.GetDefenseMapConfigFiles(mapId));
        }

        public static CachedSceneData LoadDefaultConfig()
        {
            return UtilProfileLoader.Load<CachedSceneData>(SiegeConfig.GetDefenseMapConfigFiles(Application.loadedLevelName));
        }

        private string mProfileId = string.Empty;
        /// <summary>
        /// File name built from mProfileId inside the DefenseProfile_ pattern.
        /// </summary>
        private string profileFile { get { return string.Format("DefenseProfile_{0}.txt", mProfileId); } }

        private CachedSceneData mSceneData;
        /// <summary>
        /// Write-only. SaveBuildings and SaveRuins create the object if none was set and fill its
        /// lists.
        /// </summary>
        public CachedSceneData SceneData { set { mSceneData = value; } }

        /// <summary>
        /// Comes from UI_TouchOnDefense, which must exist when this is read.
        /// </summary>
        public List<BaseUnit> AllBuildings
        {
            get
            {
                return UI_TouchOnDefense.Instance.AllBuildings;
            }
        }

        /// <summary>
        /// Calls the callback synchronously with the stored data for the base id recorded in Awake.
        /// </summary>
        public void LoadSceneData(Action<CachedSceneData> callback)
        {
            UniLog.Log("LoadSceneData...");
            {
                UniLog.Log("LoadSceneData normally...");

                callback(GameMgr.Data.GetBase(mBaseId));
            }
        }

        /// <summary>
        /// Deserialises a JSON string into scene data without storing it in mSceneData.
        /// </summary>
        public CachedSceneData Parse(string defense)
        {
            return LocalDataReader.ReadJsonByString<CachedSceneData>(defense);
        }

        /// <summary>
        /// A null or empty list returns early, leaving any earlier saved buildings and teams in
        /// place. Otherwise both lists are cleared and rebuilt.
        /// </summary>
        public void SaveBuildings(List<BaseUnit> buildings)
        {
            if (buildings == null || buildings.Count <= 0)
            {
                return;
            }

            if (mSceneData == null)
            {
                mSceneData = new CachedSceneData();
            }
            if (mSceneData.buildings == null)
            {
                mSceneData.buildings = new List<CachedBuilding>();
            }
            else
            {
                mSceneData.buildings.Clear();
            }
            if (mSceneData.teams == null)
            {
                mSceneData.teams = new List<OutpostTeam>();
            }
            else
            {
                mSceneData.teams.Clear();
            }
            var buildingList = mSceneData.buildings;
            var teams = mSceneData.teams;
            // Tile coordinates are taken from each unit's current world position, so a moved
            // building saves at its new tile.
            tk2dTileMap map = Util2D.GetTileMap();

            for (int i = 0, length = buildings.Count; i < length; i++)
            {
                var building = buildings[i];
                if (building != null && building.cacheData != null)
                {
                    map.GetTileAtPosition(building.transform.position, out building.cacheData.x, out building.cacheData.y);
                    building.cacheData.id = building.unitID;
                    building.cacheData.level = building.level;
                    // The unit's own cacheData object is stored after its x, y, id and level are
                    // updated, so the saved entry and the unit share that object.
                    buildingList.Add(building.cacheData);

                    // Only outposts with a leader assigned add their team entry.
                    if (building.unitID == UnitIDEnum.US_Outpost && building.cacheData.outpost != null && building.cacheData.outpost.teamLeaderId != TeamLeaderID.Undefine)
                    {
                        teams.Add(building.cacheData.outpost);
                    }
                }
            }
        }

        /// <summary>
        /// A null map returns without touching saved ruins. An empty map clears them. Otherwise the
        /// ruins of every id are flattened into one list.
        /// </summary>
        public void SaveRuins(Dictionary<RuinIDEnum, List<LevelElement_Ruin>> ruins)
        {
            if (ruins == null)
            {
                return;
            }

            if (mSceneData == null)
            {
                mSceneData = new CachedSceneData();
            }
            if (mSceneData.ruins == null)
            {
                mSceneData.ruins = new List<CachedRuinInfo>();
            }
            else
            {
                mSceneData.ruins.Clear();
            }
            if (ruins.Count <= 0)
            {
                return;
            }
            var cachedRuins = mSceneData.ruins;
            foreach (var dic in ruins)
            {
                if (dic.Value != null && dic.Value.Count > 0)
                {
                    for (int i = 0, length = dic.Value.Count; i < length; i++)
                    {
                        var riun = dic.Value[i];
                        var cached = new CachedRuinInfo(riun);
                        if (cached != null)
                        {
                            cachedRuins.Add(cached);
                        }
                    }
                }
            }
        }

        #region response


        #region AddBuilding

        /// <summary>
        /// Sends a new unit's id, index, tile, cost and diamond from its cacheData, with the
        /// current time and the instant flag.
        /// </summary>
        private void AddBuildingRequest(BaseUnit u, bool instant)
        {
            UniLog.LogFormat("*************AddBuildingRequest:" + "{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}", mBaseId, (int)u.unitID, u.cacheData.index, u.cacheData.x, u.cacheData.y, u.cacheData.cost, u.cacheData.diamond, UtilTime.Now);

            IGameClient client = GameServerAPI.Client;
            var cmd = new AddBuildingRequest();
            cmd.baseId = this.mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.x = u.cacheData.x;
            cmd.y = u.cacheData.y;
            cmd.cost = u.cacheData.cost;
            cmd.diamond = u.cacheData.diamond;
            cmd.time = UtilTime.Now;
            cmd.instant = instant;
            // Both remaining arguments are null, so nothing in this class reacts to the response.
            // The same holds for every request below.
            client.Game<AddBuildingResponse>(cmd, null, null);
        }

        private void FinishAddBuildingRequest(BaseUnit u, int diamond)
        {
            UniLog.Log("*************FinishAddBuildingRequest:" + diamond);

            // The completion time is stamped on the unit and sent as the request time, so local
            // and server collection start from the same moment.
            u.cacheData.lastCollect = UtilTime.Now;

            IGameClient client = GameServerAPI.Client;
            var cmd = new FinishAddBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.diamond = diamond;
            cmd.time = u.cacheData.lastCollect;
            client.Game<FinishAddBuildingResponse>(cmd, null, null);
        }

        /// <summary>
        /// Reports a build that completed on its timer, using the same lastCollect stamping as the
        /// instant finish.
        /// </summary>
        private void NoticeFinishAddRequest(BaseUnit u)
        {
            UniLog.Log("*************NoticeFinishAddBuildingRequest:" + UtilTime.Now);

            u.cacheData.lastCollect = UtilTime.Now;

            IGameClient client = GameServerAPI.Client;
            var cmd = new NoticeFinishAddRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.time = u.cacheData.lastCollect;
            client.Game<NoticeFinishAddResponse>(cmd, null, null);
        }

        private void CancelAddBuildingRequest(BaseUnit u)
        {
            if (u == null)
            {
                UniLog.LogError("CancelAddBuildingRequest: unit is NULL");
                return;
            }
            // The refund is sent as a new list copied from the unit's build cost.
            var refund = new List<int>();
            refund.AddRange(u.BuildCost);
            IGameClient client = GameServerAPI.Client;
            var cmd = new CancelAddBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.returned = refund;
            client.Game<CancelAddBuildingResponse>(cmd, null, null);
        }

        #endregion

        #region UpgradeBuilding

        /// <summary>
        /// Public, so callers can send an upgrade directly. UpgradeBuilding is a thin wrapper
        /// around it.
        /// </summary>
        public void UpgradeBuildingRequest(BaseUnit u, bool bInstant)
        {
            UniLog.LogFormat("UpgradeBuildingRequest:\n{0}\n{1}\n{2}\n{3}\n{4}", u.unitID.ToString(), (int)u.unitID, u.cacheData.cost, u.cacheData.diamond, UtilTime.Now);
            IGameClient client = GameServerAPI.Client;
            var cmd = new UpgradeBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.instant = bInstant;
            // An instant upgrade sends no resource cost, only diamonds.
            cmd.cost = bInstant ? null : u.cacheData.cost;
            cmd.diamond = u.cacheData.diamond;
            cmd.time = UtilTime.Now;
            client.Game<UpgradeBuildingResponse>(cmd, null, null);
        }

        /// <summary>
        /// Stamps lastCollect with the finish time and sends that stamp along with the diamonds
        /// spent.
        /// </summary>
        private void FinishUpgradeuildingRequest(BaseUnit u, int diamond)
        {
            UniLog.LogFormat("FinishUpgradeuildingRequest:\n{0}\n{1}\n{2}\n{3}", u.unitID.ToString(), (int)u.unitID, diamond, UtilTime.Now);
            u.cacheData.lastCollect = UtilTime.Now;

            IGameClient client = GameServerAPI.Client;
            var cmd = new FinishUpgradeBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.diamond = diamond;
            cmd.time = u.cacheData.lastCollect;
            client.Game<FinishUpgradeBuildingResponse>(cmd, null, null);
        }

        /// <summary>
        /// Reports an upgrade that completed on its timer.
        /// </summary>
        private void NoticeFinishUpgradeRequest(BaseUnit u)
        {
            UniLog.LogFormat("FinishUpgradeuildingRequest:\n{0}\n{1}\n{2}", u.unitID.ToString(), (int)u.unitID, UtilTime.Now);
            u.cacheData.lastCollect = UtilTime.Now;

            IGameClient client = GameServerAPI.Client;
            var cmd = new NoticeFinishUpgradeRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.time = u.cacheData.lastCollect;
            client.Game<NoticeFinishUpgradeResponse>(cmd, null, null);
        }

        private void CancelUpgradeBuildingRequest(BaseUnit u)
        {
            if (u == null)
            {
                UniLog.LogError("CancelAddBuildingRequest: unit is NULL");
                return;
            }
            int[] cost = u.UpgradeCost;
            // When the unit has no upgrade cost, the request is not sent and only an error is
            // logged.
            if (cost == null)
            {
                UniLog.LogError("CancelAddBuildingRequest: UpgradeCost is NULL");
                return;
            }

            u.cacheData.lastCollect = UtilTime.Now;
            IGameClient client = GameServerAPI.Client;
            var cmd = new CancelUpgradeBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            // The refund is sent as a list copied from the upgrade cost array.
            cmd.returned = new List<int>(cost);
            cmd.time = u.cacheData.lastCollect;
            client.Game<CancelUpgradeBuildingResponse>(cmd, null, null);
        }

        #endregion

        /// <summary>
        /// Units not yet instantiated are skipped. The caller supplies the tile, and cacheData is
        /// not changed here.
        /// </summary>
        public void MoveBuildingRequest(BaseUnit u, int x, int y)
        {
            if (!u.HasInstantiated) { return; }
            IGameClient client = GameServerAPI.Client;
            var cmd = new MoveBuildingRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)u.unitID;
            cmd.index = u.cacheData.index;
            cmd.x = x;
            cmd.y = y;
            client.Game<MoveBuildingResponse>(cmd, null, null);
        }

        private void CollectResourceRequest(BaseUnit u, int amount, string debugInfo)
        {
            UniLog.LogFormat("CollectResourceRequest:\n{0}", debugInfo);
            var b = u.cacheData;

            IGameClient client = GameServerAPI.Client;
            var cmd = new CollectResourceRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)b.id;
            cmd.index = b.index;
            // The time and storage sent come from cacheData unchanged, so they reflect the unit's
            // last collection state.
            cmd.time = b.lastCollect;
            cmd.storage = b.storage;
            cmd.amount = amount;
            cmd.debugInfo = debugInfo;
            client.Game<CollectResourceResponse>(cmd, null, null);
        }

        public void ChangeOutpostTeamRequest(OutpostTeam team)
        {
            IGameClient client = GameServerAPI.Client;
            var cmd = new ChangeOutpostTeamRequest();
            cmd.baseId = mBaseId;
            // Enum fields are cast to int for the server's team model, and the route is passed as
            // is.
            cmd.team = new GameServer.Models.OutpostTeam()
            {
                teamLeaderId = (int)team.teamLeaderId,
                id = (int)team.id,
                index = team.index,
                command = (int)team.command,
                route = team.route
            };
            client.Game<ChangeOutpostTeamResponse>(cmd, null, null);
        }
        #endregion

        #region RemoveRuin

        /// <summary>
        /// The ruin is identified by its id and tile. Cost resources and diamonds come from the
        /// CostData passed by RemoveRuin.
        /// </summary>
        private void RemoveRuinRequest(LevelElement_Ruin ruin, CostData cost)
        {
            UniLog.LogFormat("(*************RemoveRuinRequest:\n{0}\n{1}\n{2}", ruin.ID, ruin.x, ruin.y);
            IGameClient client = GameServerAPI.Client;
            var cmd = new RemoveRuinRequest();
            cmd.baseId = mBaseId;
            cmd.id = (int)ruin.ID;
            cmd.x = ruin.x;
            cmd.y = ruin.y;
            cmd.cost = cost.res;
            cmd.diamond = cost.diamond;
            client.Game<RemoveRuinResponse>(cmd, null, null);
        }

        #endregion
    }
}
