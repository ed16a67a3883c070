/*
 * Keeps the player's level progress: cleared main levels with star counts, land entries keyed by
 * id, a refresh time and per-area animation flags. The constructor fills these from a server
 * player model, or switches to local mode when none is given. In both cases it then loads a JSON
 * config file from persistent storage. The Finish methods send a result request through the
 * network alert UI. In the success handler they update the dictionaries and apply rewards to
 * GameMgr.Data before invoking the caller's callback; error handlers only invoke the callback.
 * Query methods check area and level progress against LevelManager and the config tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using valriren.GameServer;
using valriren.GameServer.Models;
using ZenneRex.GameServerSDK;
using ZenneRex.EasyJson;


namespace valriren
{
    public class UserLevels
    {
        #region 关卡状态

        public enum LevelState
        {
            Unlocked,
            Occupied,
            Invaded
        }
        /// <summary>
        /// Cast from the server's integer star count, so 0 to 3 map to None to Star3 by position.
        /// </summary>
        public enum LevelStar
        {
            None,
            Star1,
            Star2,
            Star3
        }

        #endregion

        #region 关卡信息
        public struct MainStruct
        {
            public int id;
            public LevelStar stars;
        }

        public struct SmallStruct
        {
            public int id;
            public LevelState state;
        }

        //-------------------当是本地模式的时候，保存这些信息到本地-------------------
        public class LevelLocalData
        {
            public Dictionary<int, MainStruct> main_dic;
            public Dictionary<int, SmallStruct> small_dic;
            public Dictionary<int, Invader> lands_dic;
            public long refresh_time;
        }
        public class LevelDetailsLocalData
        {
            public Dictionary<int, MiniLVResultConfig> small_config_dic;
        }
        #endregion


        //用于管理本地和服务器的异同
        private bool isLocalMode = false; 

        //用于表现
        public Dictionary<int, bool> AreaPlayAnimation = new Dictionary<int, bool>();

        /// <summary>
        /// Cleared main levels keyed by id. Entries come from the server list in Load or from
        /// SetMainLevel.
        /// </summary>
        private Dictionary<int, MainStruct> main_dic = new Dictionary<int, MainStruct>();

        /// <summary>
        /// 新的Land结构
        /// </summary>
        private Dictionary<int, Land> lands_dic = new Dictionary<int, Land>();
        /// <summary>
        /// Returns the live dictionary, so a caller's changes affect this object.
        /// </summary>
        public Dictionary<int, Land> AllInvadera { get { return lands_dic; } }

    
        private Dictionary<int, SmallStruct> small_dic = new Dictionary<int, SmallStruct>();
        /// <summary>
        /// -1 means no refresh time has been set.
        /// </summary>
        private long refresh_time = -1;
        public UserLevels(GameServer.Models.Player playerdata)
        {
            Load(playerdata);
        }
        private void Load(GameServer.Models.Player playerdata)
        {
            AreaPlayAnimation.Clear();
            main_dic.Clear();
            lands_dic.Clear();
            small_dic.Clear();
            refresh_time = -1;
            if(null != playerdata)
            {
                //=>解析主线关卡
                for (int i = 0, max = playerdata.levels.normal.Count; i < max; i++)
                {
                    int id = playerdata.levels.normal[i].id;
                    int stars = playerdata.levels.normal[i].stars;
                    MainStruct str;
                    str.id = id;
                    str.stars = (LevelStar)stars;
                    // Dictionary.Add throws on a repeated id, so the server list must not contain
                    // the same level twice.
                    main_dic.Add(id, str);
                }

                //=>解析小关卡
                for (int i = 0, max = playerdata.lands.Count; i < max; i++)
                {
                    // The same rule applies to lands: a duplicate id throws.
                    lands_dic.Add(playerdata.lands[i].id, playerdata.lands[i]);
                }

                SetRefreshTime(playerdata.nextInvasion);
                // This runs after main_dic is filled because AreaCompleted reads it. An area gets
                // true while any of its main levels is uncleared.
                foreach (AreaInfo area in LevelManager.Instance.area_dic.Values)
                {
                    AreaPlayAnimation.Add(area.id, !AreaCompleted(area.id));
                }
            }
            else
            {
                // Local mode is entered only here. LoadFromLocal has an empty body, so local mode
                // starts with empty dictionaries.
                this.isLocalMode = true;
               LoadFromLocal();
            }

            // Runs in both modes. The path field it uses is set by its initializer before the
            // constructor body calls Load.
            LoadConfigsFromLocal();
        }

        public bool IsLocalMode()
        {
            return isLocalMode;
        }
        private void Save()
        {
            SaveToLocal();
        }

        //过了通关关卡，暂时只是PVE第一关
        public void FinishNormalLevel(int level_id, LevelStar level_stars, Action callback = null)
        {
            // In local mode this returns without invoking callback, unlike FinishSmallLevel.
            if (IsLocalMode())
            {
                return;
            }

            var req = new NormalLevelFinishedRequest()
            {
                levelId = level_id,
                stars = (int)level_stars,
                battledTeamLeaders = !PlayerManager.localPlayer ? null : PlayerManager.localPlayer.GetTeamLeadersLost() //参加本对战的所有英雄输赢情况
            };

            UniLog.Log("NormalLevelFinishedRequest : " + level_id + " , " + (int)level_stars);
            valriren.UI.UI_AlertNetwork.ShowConnectingServer<NormalLevelFinishedResponse>(req, delegate (valriren.GameServer.NormalLevelFinishedResponse response)
            {
                UniLog.Log("NormalLevelFinishedResponse : " + response.ret);
                // The stars are recorded and new lands merged whenever this handler runs, whatever
                // response.ret holds.
                SetMainLevel(level_id, level_stars);
                if(null != response.newLands)
                {
                    for(int i = 0; i < response.newLands.Count; i++)
                    {
                        SetLand(response.newLands[i].id, response.newLands[i]);
                    }
                }
                // Rewards go both to the level summary and, through HandleRewards, into the
                // player's assets.
                LevelManager.Instance.SummaryStat.rewards = response.rewards;
                HandleRewards(response.rewards);

                if (null != callback)
                {
                    callback.Invoke();
                }

            }, delegate (GameServerError error)
            {
                // On error no local state changes, and the callback is still invoked.
                UniLog.Log("NormalLevelFinishedResponse错误！ : " + level_id);
                if (null != callback)
                {
                    callback.Invoke();
                }
            });
        }

        public void FinishSmallLevel(int level_id, bool isWin, Action callback = null)
        {
            if (IsLocalMode())
            {
                // Local mode stores a null Land under the id, so the key stays present but
                // GetResourceLands skips it. Save ends in SaveToLocal, whose body is empty.
                SetLand(level_id, null);
                Save();
                if (null != callback)
                {
                    callback.Invoke();
                }
                return;
            }
            // Online, the request type follows the current game type; any other type skips the
            // server and just invokes callback.
            switch (GameMgr.gameType)
            {
                case GameType.PVE_MiniLv:
                    FinishMiniPveLevel(level_id, isWin, callback);
                    break;
                case GameType.ASyncPVP:
                    FinishAsyncPvpLevel(level_id, isWin, callback);
                    break;
                default:
                    if (null != callback)
                    {
                        callback.Invoke();
                    }
                    break;
            }
        }

        //处理完成pve随机小关卡关卡
        public void FinishMiniPveLevel(int level_id , bool isWin , Action receiveRewardsCallback = null)
        {
            // The reward multiplier falls back to 1.0 when no VictoryPointManager instance exists.
            // The int cast truncates the attack time to whole seconds.
            var pveReq = new AttackNpcFinishedRequest()
            {
                landId = level_id,
                victory = isWin,
                rewardMultiply = LevelSingleton<VictoryPointManager>.Instance == null ? 1.0f : LevelSingleton<VictoryPointManager>.Instance.GetBounsMultiply(),
                result = LevelSingleton<VictoryPointManager>.Instance.Phase,
                battleDuration = (int)LevelSummaryStat.attackTimeLen //战斗时效，单位为秒
            };

            if (PlayerManager.localPlayer)
            {
                pveReq.battledTeamLeaders = PlayerManager.localPlayer.GetTeamLeadersLost(); //参加本对战的所有英雄输赢情况
            }

            UniLog.Log("随机小关卡结算Request : " + level_id);
            valriren.UI.UI_AlertNetwork.ShowConnectingServer<AttackNpcFinishedResponse>(pveReq, delegate (valriren.GameServer.AttackNpcFinishedResponse response)
            {
                UniLog.Log("随机小关卡结算Response : " + response.ret);
                // Only a zero ret together with a win replaces the land with a fresh Land whose
                // invader is null; a loss leaves the entry as it was. Rewards below are applied
                // whatever ret is.
                if(response.ret == 0)
                {
                    Land newLand = new Land();
                    newLand.invader = null;
                    if (isWin)
                    {
                        SetLand(level_id, newLand);
                    }
                }
                else
                {
                    UniLog.Log("随机小关卡结算Response[Error] ,ret != 0");
                }
                HandleRewards(response.rewards);
                if (null != receiveRewardsCallback)
                {
                    receiveRewardsCallback.Invoke();
                }

            }, delegate (GameServerError error)
            {
                UniLog.Log("随机小关卡错误！ : " + level_id);
                if (null != receiveRewardsCallback)
                {
                    receiveRewardsCallback.Invoke();
                }
            });
        }


        //异步战斗结算
        public void FinishAsyncPvpLevel(int level_id, bool isWin, Action receiveRewardsCallback = null)
        {
            var pvpReq = new AttackPlayerFinishedRequest()
            {
                landId = level_id,
                victory = isWin,
                time = UtilTime.Now,  //玩家攻击时间
                result = LevelSingleton<VictoryPointManager>.Instance.Phase,
                battleDuration = (int)LevelSummaryStat.attackTimeLen, //战斗的时长(单位为秒)
                replayId = GameMgr.ReplayID
            };

            if(PlayerManager.localPlayer)
            {
                pvpReq.battledTeamLeaders = PlayerManager.localPlayer.GetTeamLeadersLost(); //参加本对战的所有英雄输赢情况
            }

            
            // baseId and the attacked resource buildings are filled only when the current system
            // parameters are an async PvP battle; otherwise this code leaves them unset.
            var battlePara = GameMgr.CurSysPara as ASyncPvPBattlePara;
            if(battlePara != null)
            {
                pvpReq.baseId = battlePara.pvpData.playerBase.baseId;
                if (LevelSingleton<AsyncPvpSceneManager>.Instance)
                {
                    pvpReq.attackedResourceBuildings = LevelSingleton<AsyncPvpSceneManager>.Instance.AttackedBuildings;
                }
            }

            UniLog.Log("异步PVP结算Request : " + level_id);
            valriren.UI.UI_AlertNetwork.ShowConnectingServer<AttackPlayerFinishedResponse>(pvpReq, delegate (AttackPlayerFinishedResponse response)
            {
                UniLog.LogWarning("异步PVP结算Response : " + response.ret);
                if (response.ret == 0)
                {
                    Land newLand = new Land();
                    newLand.invader = null;
                    if (isWin)
                    {
                        SetLand(level_id, newLand);
                    }
                }
                else
                {
                    UniLog.LogError("异步PVP结算Response[Error] ,ret != 0");
                }

                HandleRewards(response.rewards);
                if (null != receiveRewardsCallback)
                {
                    receiveRewardsCallback.Invoke();
                }

                // The attack message is queued only after the callback has run.
                GameMgr.Data.m_notificationMsg.AddMsg(response.attackMessage);

            }, delegate (GameServerError error)
            {
                UniLog.LogError("异步PVP结算 错误！ : " + level_id);
                if (null != receiveRewardsCallback)
                {
                    receiveRewardsCallback.Invoke();
                }

            });
        }

        protected void HandleRewards(Rewards rewards)
        {
            // This is assigned before the null check, so a null reward also replaces the previous
            // levelRewards.
            GameMgr.Data.levelRewards = rewards;
            if(rewards != null)
            {
                GameMgr.Data.userAsset.AddRating(rewards.medal);
                // Resources are positional: entry i is added as ResourceType i, so index 0 goes to
                // the resource whose enum value is 0.
                for (int i = 0; i < rewards.resources.Count; i++)
                {
                    GameMgr.Data.userAsset.AddResource((ResourceType) i, rewards.resources[i]);
                }
                GameMgr.Data.userAsset.AddDiamond(rewards.diamond);

                //更新战争英雄经验
                if(!!PlayerManager.localPlayer) //有可能在某些场景下没有PlayerManager
                {
                    // Each selected team leader found in leaderData gets the full teamLeaderExp;
                    // ids with no leader are skipped.
                    foreach (TeamLeaderID teamLeaderID in PlayerManager.localPlayer.selectedTeamLeaders)
                    {
                        //现存英雄直接更新经验值
                        TeamLeader teamLeader = GameMgr.Data.leaderData.GetTeamLeader(teamLeaderID);
                        if (null != teamLeader)
                        {
                            teamLeader.AddExp(rewards.teamLeaderExp);
                        }
                    }
                }
            }
        }

        public void SaveConfigs(int level_id)
        {
           // level_id is ignored, and the whole config dictionary is written.
           SaveConfigsToLocal();
        }

        //-------------------------------------------------------
        //主动重置关卡状态
        public void Reset()
        {
            // Local mode deletes both save files but leaves the in-memory dictionaries as they
            // are.
            if (IsLocalMode())
            {
                if (File.Exists(SAVE_BASEDATE_PATH))//有本地基础信息存档
                {
                    File.Delete(SAVE_BASEDATE_PATH);
                }
                if (File.Exists(SAVE_DETAILSDATE_PATH))//有本地详细信息存档
                {
                    File.Delete(SAVE_DETAILSDATE_PATH);
                }
            }
            else
            {
                //在线模式向服务器发送关卡初始化消息
                var req = new ResetLevelsRequest();
                // Sent with no response handler, so nothing here changes local state.
                GameServerAPI.Client.Game<ResetLevelsResponse>(req);
            }
        }

        //-------------------------------------------------------
        public long GetRefreshTime()
        {
            return refresh_time;
        }
        public void SetRefreshTime(DateTime time)
        {
            // The epoch is converted to local time, so subtracting it from a local DateTime gives
            // seconds since the Unix epoch. For example, a time 90.7 seconds after that local
            // epoch gives 90, because the int cast truncates.
            DateTime timeZone = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            refresh_time = (int)(time - timeZone).TotalSeconds;
        }
        public void SetRefreshTime(long value)
        {
            refresh_time = value;
        }
        #region 关卡操作

        //-------------------大关卡部分-------------------
        public bool AreaEnable(int area_id)
        {
            BigMapLevelData configInfoBigMap = BigMapLevelData.Get(area_id);
            // A PreviousArea of 0 or less means no prerequisite. Otherwise every main level of the
            // previous area must be cleared, and that area id must exist in area_dic or the
            // indexer throws.
            if (configInfoBigMap.PreviousArea > 0)
            {
                foreach (LevelInfo level in LevelManager.Instance.area_dic[configInfoBigMap.PreviousArea].main.Values)
                {
                    if (!MainContains(level.id))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public bool AreaCompleted(int area_id)
        {
            // An area with no main levels counts as completed.
            foreach (LevelInfo level in LevelManager.Instance.area_dic[area_id].main.Values)
            {
                if (!MainContains(level.id))
                {
                    return false;
                }
            }
            return true;
        }
        public bool AreaPlaying(int area_id)
        {
            // For example, an area whose predecessor is fully cleared but which still has one
            // uncleared main level is playing.
            return !AreaCompleted(area_id) && AreaEnable(area_id);
        }

        //-------------------常规关卡部分-------------------
        //判断是否击败了某个关卡
        public bool MainContains(int id)
        {
            return main_dic.ContainsKey(id);
        }
        public MainStruct GetMainLevel(int id)
        {
            // Throws KeyNotFoundException for an id that is not present, so check MainContains
            // first.
            return main_dic[id];
        }

        public MainStruct GetLastCompletedLevel()
        {
            MainStruct ret = new MainStruct();
            ret.id = -1; //起始ID
            ret.stars = LevelStar.None;

			// Keeps the last entry of Type 0 or 1 in the dictionary's enumeration order, not the
			// highest id. If there is no such entry, it returns id -1 with no stars.
			foreach (MainStruct item in main_dic.Values)
			{
				if (MapLevelData.Get(item.id).Type <= 1)
				{
					ret = item;
				}
			}

            return ret;
        }
        //让某个关卡被通关
        public void SetMainLevel(int id, LevelStar stars)
        {
            // A result with no stars is not recorded here.
            if(stars == LevelStar.None)
            {
                return;
            }
            if (!main_dic.ContainsKey(id))
            {
                MainStruct value;
                value.id = id;
                value.stars = stars;
                main_dic.Add(id, value);
            }
            else
            {
                // MainStruct is a value type, so it is copied out, changed and written back. The
                // new star count replaces the old one even when it is lower.
                MainStruct value = main_dic[id];
                value.stars = stars;
                main_dic[id] = value;
            }
        }
        public int MainCount()
        {
            int count = 0;
            foreach (MainStruct item in main_dic.Values)
            {
                // Counts only levels whose config Type is 0 or 1, the same filter
                // GetLastCompletedLevel uses.
                if (MapLevelData.Get(item.id).Type <= 1)
                {
                    count++;
                }
            }
            return count;
        }
        public int BattleMainLevel()
        {
            // Returns the first Type 0 level, in GetAll's enumeration order, that is not yet in
            // main_dic, or -1 when all of them are cleared.
            foreach (MapLevelData mapLevelData in MapLevelData.GetAll(false).Values)
            {
                if (mapLevelData.Type == 0)
                {
                    if (main_dic.ContainsKey(mapLevelData.ID) == false)
                    {
                        return mapLevelData.ID;
                    }
                }
            }
            return -1;
        }

        //-------------------小关卡部分-------------------
        //判断是否能抢占/没被抢占
        public bool LandsContains(int id)
        {
            return lands_dic.ContainsKey(id);
        }
        public Land GetLand(int id)
        {
            return lands_dic[id];
        }
        //让某个关卡进行操作
        //不同类型的关卡设置不同的状态
        public void SetLand(int id, Land value)
        {
            // Adds or replaces the entry, and accepts a null value.
            if (lands_dic.ContainsKey(id))
            {
                lands_dic[id] = value;
            }
            else
            {
                lands_dic.Add(id, value);
            }
        }
        //将某个小关卡标记为查看过
        public void SetLandNew(int id)
        {
            // Throws if the id is absent or its Land is null. The flag is cleared only in the
            // server's success callback, so until then repeated calls send the request again.
            if(lands_dic[id].isNew)
            {
                var req = new MarkLandRequest()
                {
                    id = id
                };
                GameServerAPI.Client.Game<MarkLandResponse>(req, response =>
                {
                    lands_dic[id].isNew = false;
                });
            }
        }

        public void SetLandScout(int id)
        {
            lands_dic[id].isScouted = true;
        }

        //获取当前资源小关卡
        public List<Land> GetResourceLands()
        {
            List<Land> OutputLand = new List<Land>();
            foreach (Land land in lands_dic.Values)
            {
                // Null entries, such as those local mode stores, are skipped; only lands with a
                // freeVillage count as resource lands.
                if (null != land && null != land.freeVillage)
                {
                    OutputLand.Add(land);
                }
            }
            return OutputLand;
        }

        //检查资源小关卡是否可以领取
        private bool CheckResLandCollectable(Land land)
        {
            // Collectable when UtilTime.Seconds of the last collect is strictly greater than
            // resourceLandCollectInterval (600): a value of 601 passes and 600 does not.
            return null != land
                && null != land.freeVillage
                && UtilTime.Seconds(land.freeVillage.building.lastCollect) > resourceLandCollectInterval;
        }

        public List<ResourceType> GetCollectableResourceLandType()
        {
            List<ResourceType> collectableResourceType = new List<ResourceType>();

            // Reads lands through GameMgr.Data.userLevels rather than through this instance.
            List<Land> resourceLands = GameMgr.Data.userLevels.GetResourceLands();
            if(null == resourceLands || resourceLands.Count == 0)
            {
                return collectableResourceType;
            }

            for(int i = 0; i < resourceLands.Count; i++)
            {
                Land land = resourceLands[i];
                if(CheckResLandCollectable(land))
                {
					ResourceType type = (ResourceType)land.freeVillage.resourceType;
                    // Each resource type appears once, however many lands of that type are ready.
                    if (!collectableResourceType.Contains(type))
                    {
                        collectableResourceType.Add(type);
                    }
                }
            }

            return collectableResourceType;
        }

        #endregion

        #region Local Function
        private float resourceLandCollectInterval = 600f; 
        private Dictionary<int, MiniLVResultConfig> small_config_dic = new Dictionary<int, MiniLVResultConfig>();

        private readonly string SAVE_BASEDATE_PATH = Application.persistentDataPath + "/LevelSave.dat";
        private readonly string SAVE_DETAILSDATE_PATH = Application.persistentDataPath + "/LevelConfigs.dat";

        private void SaveToLocal()
        {
            
        }

        private void LoadFromLocal()
        {
          
        }

        private void SaveConfigsToLocal()
        {
            LevelDetailsLocalData localData = new LevelDetailsLocalData();
            localData.small_config_dic = small_config_dic;
            string str = EasyJson.ToJson(localData);
            // File.CreateText overwrites any existing file. The JSON is written as a single line,
            // which is what LoadConfigsFromLocal reads back.
            StreamWriter writer = File.CreateText(SAVE_DETAILSDATE_PATH);
            writer.WriteLine(str);
            writer.Close();
        }

        private void LoadConfigsFromLocal()
        {
            if (File.Exists(SAVE_DETAILSDATE_PATH))//有本地存档
            {
                StreamReader reader = File.OpenText(SAVE_DETAILSDATE_PATH);
                // Only the first line is read, matching the single-line write in
                // SaveConfigsToLocal.
                string jsonString = reader.ReadLine();

                LevelDetailsLocalData localData = EasyJson.ToObject<LevelDetailsLocalData>(jsonString);

                small_config_dic = localData.small_config_dic;

                reader.Close();
            }
            else
            {
                // With no file yet, the dictionary as it stands at construction, still empty, is
                // written so that the file exists for later loads.
                SaveConfigsToLocal();
            }
        }

        #endregion

        
    }
}
