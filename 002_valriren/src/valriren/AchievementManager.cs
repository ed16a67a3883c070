/*
 * Runs the achievement system. Init loads the config table and the saved progress dictionary,
 * joins each config entry with its progress record and processor into an AchievementItem, and
 * files the item by category into the completed or not-completed lists; it also queues items that
 * are not yet notified. Process checks every not-completed item against the current level stats
 * and queues those that advanced. NotifyAndReward pays their awards, moves fully completed items
 * to the completed lists and saves. Init must run first, since Reload and the other methods use
 * the config table it loads.
 */
using System.Text;
using System.Collections.Generic;
using ZenneRex.DataManager;
using ZenneRex.EasyJson;

namespace valriren
{
    /// <summary>
    /// 成就管理器，用于管理和监听成就。
    /// <para>注意：文件的写入，需要通过LocalDataWriter类；文件的读取通过ResourceDataReader和LocalDataReader类。</para>
    /// </summary>
    public class AchievementManager : IDataOwner
    {
        /// <summary>
        /// These processor names are matched against each config's Processor field. Init and Reload
        /// accept only the names registered in the constructor and throw for any other.
        /// </summary>
        public static readonly string KILL_ENEMY = "KillEnemy";
        public static readonly string KILL_ENEMY_ID = "KillEnemyID";
        public static readonly string KILL_BUILDING = "KillBuilding";
        public static readonly string KILL_BUILDING_ID = "KillBuildingID";
        public static readonly string WIN_ASYNCPVP = "WinAsyncPVP";
        public static readonly string WIN_SYNCPVP = "WinSyncPVP";
        public static readonly string USE_SKILL = "UseSkill";
        public static readonly string USE_SKILL_ID = "UseSkillID";
        public static readonly string USER_VALUE = "UserValue";

        /// <summary>
        /// Starts as an empty lambda, so the delegate is still non-null after every registered
        /// handler has been removed.
        /// </summary>
        private static OnAchievementComplete __AchievementCompleteHander = (AchievementItem item) => { };

        private static readonly string __ACHIEVEMENT_DATA_FILE_NAME = "AchievementData.dat";
        private static readonly string __ACHIEVEMENT_CONFIG_FILE_NAME = "Config/AchievementConfig";

        private AchievementsConfig _achievementsConfig = null;
        /// <summary>
        /// Maps achievement ID to progress record and is the object Save serializes. Items hold
        /// references to its values, which is why Reload rebuilds every item after replacing it.
        /// </summary>
        private Dictionary<string, AchievementData> _achievementsData = null;
        private Dictionary<string, AchievementProcessor> _processorDict;

        #region public
        public AchievementManager()
        {
            this.NotCompletedAchievement = new Dictionary<string, List<AchievementItem>>();
            this.CompletedAchievement = new Dictionary<string, List<AchievementItem>>();
            this.NotNotifiedAchievement = new List<AchievementItem>();

            this._processorDict = new Dictionary<string, AchievementProcessor>();

            this._processorDict[KILL_ENEMY] = new KillEnemyAchv();
            this._processorDict[KILL_ENEMY_ID] = new KillEnemyIDAchv();
            this._processorDict[USE_SKILL] = new CastSkillAchv();
            this._processorDict[USE_SKILL_ID] = new UseSkillIDAchv();
            this._processorDict[KILL_BUILDING] = new DestroyBuildingAchv();
            this._processorDict[KILL_BUILDING_ID] = new DestroyBuildingIDAchv();
            this._processorDict[USER_VALUE] = new UserValueAchv();
        }

        public static void RegisterAchievementCompleteHandler(OnAchievementComplete handler)
        {
            __AchievementCompleteHander += handler;
        }

        public static void UnregisterAchievementCompleteHandler(OnAchievementComplete handler)
        {
            __AchievementCompleteHander -= handler;
        }

        public Dictionary<string, List<AchievementItem>> NotCompletedAchievement
        {
            get;
            private set;
        }

        public Dictionary<string, List<AchievementItem>> CompletedAchievement
        {
            get;
            private set;
        }

        public List<AchievementItem> NotNotifiedAchievement
        {
            get;
            private set;
        }


        /// <summary>
        /// 获取成就的总数量。
        /// </summary>
        public int TotalCount
        {
            get
            {
                // Requires Init to have run, because _achievementsConfig is only assigned there. A
                // table with no Config dictionary counts as 0.
                if (this._achievementsConfig.Config != null)
                {
                    return this._achievementsConfig.Config.Count;
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 获取已完成成就的数量（阶段都完成的算在内）
        /// </summary>
        public int CompletedCount
        {
            get {
                var count = 0;
                // An item enters these lists only at Init or Reload, or after NotifyAndReward. An
                // item whose phases are all done but whose rewards are unpaid is therefore not
                // counted yet.
                foreach (var value in this.CompletedAchievement.Values)
                {
                    count += value.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// 完成成就管理器的初始化。
        /// </summary>
        public void Init()
        {
            this._achievementsConfig = ResourceDataReader.ReadJson<AchievementsConfig>(__ACHIEVEMENT_CONFIG_FILE_NAME, Encoding.UTF8);
            // A null result is replaced with an empty dictionary, so every config entry below gets
            // a fresh record.
            this._achievementsData = LocalDataReader.ReadJson<Dictionary<string, AchievementData>>(__ACHIEVEMENT_DATA_FILE_NAME, Encoding.UTF8, true);
            if (this._achievementsData == null)
            {
                this._achievementsData = new Dictionary<string, AchievementData>();
            }
            foreach (var kv in this._achievementsConfig.Config)
            {
                // IDs come from the table's keys. InitID must run before the item is built,
                // because the validation messages and the name and description lookups use ID.
                kv.Value.InitID(kv.Key);
                AchievementData data = null;
                // An achievement with no saved record gets a fresh reset record. It is stored back
                // into the dictionary so Save persists it.
                if (!this._achievementsData.TryGetValue(kv.Key, out data))
                {
                    data = new AchievementData();
                    data.Reset();
                    this._achievementsData[kv.Key] = data;
                }
                AchievementProcessor processor = null;
                // An unknown processor name aborts the whole initialization with
                // AchievementConfigException. item.Validate does the same when the processor
                // cannot compute a value for this config, for example when the Subject cannot be
                // parsed.
                if (!this._processorDict.TryGetValue(kv.Value.Processor, out processor))
                {
                    throw new AchievementConfigException(kv.Value.Processor + " is not a supported processor name");
                }
                var item = new AchievementItem(kv.Value, data, processor);
                item.Validate();

                List<AchievementItem> list = null;
                // Both category lists are created for every category seen, even if one stays
                // empty. Later code can then index either dictionary by any item's category
                // without checking.
                if (!this.CompletedAchievement.TryGetValue(item.Category, out list))
                {
                    list = new List<AchievementItem>();
                    this.CompletedAchievement[item.Category] = list;
                }
                List<AchievementItem> ncList = null;
                if (!this.NotCompletedAchievement.TryGetValue(item.Category, out ncList))
                {
                    ncList = new List<AchievementItem>();
                    this.NotCompletedAchievement[item.Category] = ncList;
                }

                if(item.Completed) {
                    list.Add(item);
                }
                else {
                    ncList.Add(item);
                }

                // Items left by a previous session with completed but unpaid phases are queued, so
                // the next NotifyAndReward pays them.
                if (!item.Notified)
                {
                    this.NotNotifiedAchievement.Add(item);
                }
            }
            DataManager.Register(this);
        }

        /// <summary>
        /// 从本地存档（文件）重新加载进度数据。
        /// </summary>
        public void Reload()
        {
            // Only progress is reloaded; the config table and the IDs set during Init are reused.
            // Records missing from the file are recreated as reset records.
            this._achievementsData = LocalDataReader.ReadJson<Dictionary<string, AchievementData>>(__ACHIEVEMENT_DATA_FILE_NAME, Encoding.UTF8, true);

            if (this._achievementsData == null)
            {
                this._achievementsData = new Dictionary<string, AchievementData>();
            }

            // The collections are cleared rather than replaced, so references callers got from
            // these properties stay valid and show the rebuilt contents.
            this.CompletedAchievement.Clear();
            this.NotCompletedAchievement.Clear();
            this.NotNotifiedAchievement.Clear();

            foreach (var kv in this._achievementsConfig.Config)
            {
                AchievementData data = null;
                if (!this._achievementsData.TryGetValue(kv.Key, out data))
                {
                    data = new AchievementData();
                    data.Reset();
                    this._achievementsData[kv.Key] = data;
                }
                AchievementProcessor processor = null;
                if (!this._processorDict.TryGetValue(kv.Value.Processor, out processor))
                {
                    throw new AchievementConfigException(kv.Value.Processor + " is not a supported processor name");
                }
                var item = new AchievementItem(kv.Value, data, processor);
                item.Validate();

                List<AchievementItem> list = null;
                if (!this.CompletedAchievement.TryGetValue(item.Category, out list))
                {
                    list = new List<AchievementItem>();
                    this.CompletedAchievement[item.Category] = list;
                }
                List<AchievementItem> ncList = null;
                if (!this.NotCompletedAchievement.TryGetValue(item.Category, out ncList))
                {
                    ncList = new List<AchievementItem>();
                    this.NotCompletedAchievement[item.Category] = ncList;
                }

                if(item.Completed) {
                    list.Add(item);
                }
                else {
                    ncList.Add(item);
                }

                if (!item.Notified)
                {
                    this.NotNotifiedAchievement.Add(item);
                }
            }
        }

        /// <summary>
        /// 保存当前的进度到本地文件中。
        /// </summary>
        public void Save()
        {
            using (var writer = new LocalDataWriter(true))
            {
                writer.OpenStream(__ACHIEVEMENT_DATA_FILE_NAME, true);
                string json = this._achievementsData.ToJson();
                writer.WriteText(json, Encoding.UTF8);
            }

        }

        /// <summary>
        /// 清除所有成就进度。
        /// </summary>
        public void Clear() {
            foreach(var data in this._achievementsData.Values) {
                data.Reset();
            }
			
            this.NotNotifiedAchievement.Clear();
			
            // Every completed item moves back to its category's not-completed list, and then the
            // completed lists are emptied. The second loop can index CompletedAchievement with
            // NotCompletedAchievement's keys because both lists are created for every category.
            foreach(var kv in this.CompletedAchievement) {
                this.NotCompletedAchievement[kv.Key].AddRange(kv.Value);
            }
            foreach(var key in this.NotCompletedAchievement.Keys) {
                this.CompletedAchievement[key].Clear();
            }
				
            // The save file is deleted rather than rewritten. The reset records stay in memory
            // until the next Save.
            DataManager.DeleteLocalFile(__ACHIEVEMENT_DATA_FILE_NAME);
        }

        /// <summary>
        /// 处理未完成成就的进度，并保存。
        /// </summary>
        public void Process()
        {
            // Only not-completed items are processed. An item that reached its last phase but is
            // not yet rewarded is still in these lists; its processor finds no phase left and
            // returns -1.
            foreach(var list in this.NotCompletedAchievement.Values)
            {
                foreach(var achv in list)
                {
                    // Any non-negative result queues the item once.
                    if (achv.Process() >= 0 && !this.NotNotifiedAchievement.Contains(achv))
                    {
                        this.NotNotifiedAchievement.Add(achv);
                    }
                }
            }
            // Saves after every pass, including accumulated Current values, even when no phase
            // advanced.
            this.Save();
        }

        /// <summary>
        /// 通知玩家尚未提示的成就并发放奖励。
        /// </summary>
        public void NotifyAndReward() { 
            foreach(var achv in this.NotNotifiedAchievement)
            {
                // NotifyAndAward sets Completed only when every phase is done. At that point the
                // item moves from its category's not-completed list to its completed list.
                achv.NotifyAndAward();

                if(achv.Completed) {
                    this.NotCompletedAchievement[achv.Category].Remove(achv);
                    this.CompletedAchievement[achv.Category].Add(achv);
                }
            }
            // Every queued item has now been paid up to its last completed phase, so the queue is
            // emptied and the new NotifiedPhase values are saved.
            this.NotNotifiedAchievement.Clear();
            this.Save();
        }
        #endregion
    }
}
