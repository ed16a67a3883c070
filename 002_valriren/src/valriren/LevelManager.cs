/*
 * A single LevelManager, built by the static constructor, indexes map levels by area and runs the
 * level lifecycle. LevelStart, LevelPause/LevelResume, one of the LevelComplete variants and
 * LevelEnd move Status and raise LevelEventType events to registered handlers. Entry methods set
 * GameMgr.gameType and GameMgr.Data.levelData before switching the game system. Invasion methods
 * update land data from game-server responses and redraw the earth view. LevelProgressInfo and
 * LevelState keep a playing-level string and per-level codes in a local JSON file.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenneRex.DataManager;
using valriren;
using ZenneRex.GameServerSDK;  
using valriren.GameServer;
using valriren.GameServer.Models;
using System;
using valriren.UI;
using valriren.Guide;

namespace valriren
{
    public class LevelManager
    {
        /// <summary>
        /// Assigned once by the static constructor; the private setter keeps callers from replacing
        /// it.
        /// </summary>
        public static LevelManager Instance { get; private set; }

        /// <summary>
        /// Set by PVELevelStart and only read back through IsFirstCompletePVELevel.
        /// </summary>
        bool isFirstCompleteLevel;

        private LevelsSettlementConfig _settlementConfig;
        private LevelSummaryStat _summaryStat;
        private LevelSettlement _settlement;
        private LevelHistoryRecords _historyRecords;
        private LevelProgressInfo _progressInfo;

        #region event handle...
        private static LevelEventHandler s_eventHandler;

        /// <summary>
        /// The delegate starts with an empty lambda, so it is never null and can be invoked even
        /// after every registered handler is removed again.
        /// </summary>
        private LevelEventHandler _onHandleEvent = (LevelEventType a) => { };
        #endregion


        /// <summary>
        /// Building the area index here means the map-level tables are read the first time any
        /// LevelManager member is touched.
        /// </summary>
        public LevelManager()
        {
             this.Status = LevelStatus.NotStart;

            InitData();
        }
        static LevelManager()
        {

            Instance = new LevelManager();
        }

        /// <summary>
        /// Keyed by big-map area ID; InitData rebuilds it from the level tables.
        /// </summary>
        public Dictionary<int, AreaInfo> area_dic = new Dictionary<int, AreaInfo>();
        /// <summary>
        /// Stays -1 until MiniLevelStart stores the mini level being played.
        /// </summary>
        private int playing_level = -1;

        /// <summary>
        /// First makes one AreaInfo per big-map area, then files each map level into its area. Type
        /// 0 or 1 (any value up to 1) goes to main, type 3 to branch, and type 2 to neither. Levels
        /// whose Area is not a known area are skipped. A duplicate area ID, or a duplicate level ID
        /// within one bucket, makes Dictionary.Add throw.
        /// </summary>
        void InitData()
        {
            area_dic.Clear();
            foreach(BigMapLevelData data in BigMapLevelData.GetAll().Values){
                AreaInfo info;
                info = new AreaInfo();
                info.id = data.ID;
                area_dic.Add(data.ID, info);
            }
			foreach(MapLevelData data in MapLevelData.GetAll().Values){
				if(area_dic.ContainsKey(data.Area)==true){
					if(data.Type <= 1) area_dic[data.Area].main.Add(data.ID,new LevelInfo(data.ID));
					if(data.Type == 3) area_dic[data.Area].branch.Add(data.ID,new LevelInfo(data.ID));
					// Unlock points are collected for every level type; a null or empty array adds
					// nothing.
					if(data.UnlockPoints!=null&&data.UnlockPoints.Length>0){
						area_dic[data.Area].small.AddRange(data.UnlockPoints);
					}
				}
			}
        }
        #region ONGUI SPECIAL



        /// <summary>
        /// NotStart until LevelStart, then NotComplete, Pause, Win or Fail, and back to NotStart in
        /// LevelEnd.
        /// </summary>
        public LevelStatus Status{ get; private set;}

        /// <summary>
        /// Created on first use and kept across levels; LevelStart calls Start on it and LevelEnd
        /// calls End.
        /// </summary>
        public LevelSummaryStat SummaryStat
        {
            get
            {
                if (this._summaryStat == null)
                {
                    this._summaryStat = new LevelSummaryStat();
                }

                return this._summaryStat;
            }
        }

        /// <summary>
        /// One instance is reused for every level; LevelEnd calls Reset on it rather than replacing
        /// it.
        /// </summary>
        public LevelSettlement Settlement
        {
            get
            {
                if (this._settlement == null)
                {
                    this._settlement = new LevelSettlement();
                }

                return this._settlement;
            }
        }

        /// <summary>
        /// LevelSettlement.Compute throws when this is null. After a non-local MiniLevelStart it
        /// reads "-1".
        /// </summary>
        public string LevelId
        {
            get
            {
                return this.SettingConfig != null? this.SettingConfig.LevelId.ToString() : null;
            }
        }

        public LevelConfigData SettingConfig
        {
            // Nothing is cached here, so the value always reflects the levelData last assigned by
            // PVELevelStart or PVELevelScout.
            get { return GameMgr.Data.levelData; }
        }

        private List<SkillIDEnum> m_selectedSkills = new List<SkillIDEnum>();
        public List<SkillIDEnum> selectedSkills
        {
            get{ return m_selectedSkills;}
            // The setter copies into the existing list, so callers holding the list see the new
            // contents. A null value throws from AddRange after the list is already cleared.
            set
            { 
                m_selectedSkills.Clear();
                m_selectedSkills.AddRange(value);
            }
        }
        #endregion

        #region Data Read OR Write

        private readonly string _SETTLEMENT_CONFIG_FILE_NAME = "Config/LevelSettlementConfig";
        public LevelsSettlementConfig SettlementConfig
        {
            get
            {
               
                if (this._settlementConfig == null)
                {
                    // Read once from resources as UTF-8 JSON and cached. A null result is retried
                    // on the next access.
                    this._settlementConfig = ResourceDataReader.ReadJson<LevelsSettlementConfig>(this._SETTLEMENT_CONFIG_FILE_NAME, System.Text.Encoding.UTF8);
                }

                return this._settlementConfig;
            }
        }

        public LevelHistoryRecords HistoryRecords
        {
            get
            {
                if (this._historyRecords == null)
                {
                    this._historyRecords = new LevelHistoryRecords();
                    // Init runs only once, when the records are first created.
                    this._historyRecords.Init();
                }

                return this._historyRecords;
            }
        }

        #endregion

        #region Level Progress Loader
        public LevelProgressInfo ProgressInfo
        {
            get
            {
                if (this._progressInfo == null)
                {
                    this._progressInfo = new LevelProgressInfo();
                    // The first access runs Init, which loads the saved file and registers the
                    // object with DataManager.
                    this._progressInfo.Init();
                }

                return this._progressInfo;
            }
        }
        #endregion
        #region Read Config...

        #region field

        public int Playing_level
        {
            get { return playing_level;}
            set { playing_level = value;}
        }

        /// <summary>
        /// One controller is shared by ShowEarth, HideEarth and both invasion callbacks.
        /// </summary>
        EarthController earthController = new EarthController();
        #endregion
        public void ShowEarth()
        {
            earthController.Show();
        }

        public void HideEarth()
        {
            earthController.Hide();
        }

        public bool IsMainLevel(int level_id)
        {
            // Unknown IDs return false. The type test matches the main bucket built in InitData.
            MapLevelData data = MapLevelData.Get(level_id);
            if (data == null)
            {
                return false;
            }
            return data.Type <= 1;
        }
        #endregion

        #region level complete ,first...

        public void LevelStart()
        {
            // The text-preparation step is skipped when the charset config is missing or has no
            // string.
            var charset = ResourceDataReader.ReadJson<nguicharset>("Config/NGUICharSet", System.Text.Encoding.UTF8);
            if(charset!=null&&charset.NGUISTR!=null)
            {
                NGUIText.Prepare(charset.NGUISTR);
            }
            this.SummaryStat.Start();
            // Handlers run before Status changes, so during the Start event they still see
            // NotStart.
            this._onHandleEvent(LevelEventType.Start);

            this.Status = LevelStatus.NotComplete;
        }

        public void EnterEarth()
        {
            // A positive battle level ID resumes that battle. Otherwise, a user who has not
            // finished the FirstBattle guide goes to the home land, and everyone else goes to the
            // earth menu.
            int battle_level_id = GameMgr.Data.userLevels.BattleMainLevel();
            if (battle_level_id > 0)
            {
                PVELevelStart(battle_level_id);
            }
            else
            {
                if (!GuideController.IsDone(GuideIDEnum.FirstBattle))
                {
                    GameMgr.EnterHomeLand(1);
                }
                else
                {
                    GameMgr.EnterEarthMemu(true);
                }
            }
        }

        public void PVELevelStart(int levelid, PlayerBattleData data = null)
        {
            GameMgr.gameType = GameType.PVE;
            // gameType and levelData are assigned before SwitchSys, so LevelId and SettingConfig
            // already refer to this level when the new system starts.
            GameMgr.Data.levelData = new LevelConfigData(levelid);

            GameMgr.SwitchSys(new PveBattlePara(GameMgr.Data.levelData.LevelName, data));
            
            // True when MainContains(levelid) was false at the time of this call.
            isFirstCompleteLevel = !GameMgr.Data.userLevels.MainContains(levelid);
        }

        /// <summary>
        /// 不进入关卡,从关卡地图摧毁后进入战斗场景
        /// </summary>
        /// <param name="levelid"></param>
        public void PVELevelScout(int levelid)
        {
            GameMgr.gameType = GameType.PVE_Scout;
            GameMgr.Data.levelData = new LevelConfigData(levelid);

            MapLevelData data = MapLevelData.Get(levelid);


            // levelid must exist in MapLevelData, because data is used without the null check that
            // IsMainLevel makes. A non-empty Animation shows the opening instead of the scout
            // battle.
            if (data.Animation.Length > 0)
            {
                ShowOpening();
            }
            else
            {
                GameMgr.SwitchSys(new ScoutMiniPveSysPara(GameMgr.Data.levelData.LevelName, levelid));
            }
        }

        public bool IsFirstCompletePVELevel()
        {
            // Returns the flag from the most recent PVELevelStart, or false if none has run.
            return isFirstCompleteLevel;
        }

        public void MiniLevelStart(MiniLVResultConfig cfg, PlayerBattleData _playerData, int level_id)
        {
            // Both branches store level_id for MiniLevelSave. Only the non-local branch also
            // overwrites the current level data's ID with -1.
            if (!GameMgr.Data.userLevels.IsLocalMode())
            {
                playing_level = level_id;
                GameMgr.Data.levelData.LevelId = -1;
                GameMgr.SwitchSys(new MiniPveBattlePara(cfg.MapName, cfg, _playerData));
            }
            else
            {
                playing_level = level_id;

                GameMgr.SwitchSys(new MiniPveBattlePara(cfg.MapName, cfg, _playerData));
            }


		}

        public void ShowOpening()
        {
            GameMgr.SwitchSys(new OpeningSysPara());
        }

        public void MiniLevelSocut(MiniLVResultConfig cfg, PlayerBattleData _playerData, int level_id)
        {
            // A null config leaves the current system running.
            if (cfg == null)
            {
                return;
            }
            GameMgr.SwitchSys(new ScoutMiniPveSysPara(cfg.MapName, cfg, _playerData, level_id));
        }

        public void MiniLevelSave(bool iswin, Action receiveRewardsCallback = null)
        {
            if (iswin)
            {
                // Reports playing_level, the ID stored by the last MiniLevelStart, or -1 if none
                // was started.
                GameMgr.Data.userLevels.FinishSmallLevel(playing_level, true,receiveRewardsCallback);
            }
            else
            {
                GameMgr.Data.userLevels.FinishSmallLevel(playing_level, false,receiveRewardsCallback);
            }
		}
        /// <summary>
        /// 相对于大地图 完成关卡
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void LevelSave(int id, UserLevels.LevelStar stars = UserLevels.LevelStar.Star1, Action callback = null)
        {
            // Types 0, 1 and 3 all go to FinishNormalLevel with the given stars. Other types, such
            // as 2, record nothing. An ID missing from MapLevelData is saved as a won small level.
            MapLevelData data = MapLevelData.Get(id);
            if (data != null)
            {
                if (data.Type == 0)
                {
                    GameMgr.Data.userLevels.FinishNormalLevel(data.ID, stars, callback);
                }
                else if (data.Type == 1)
                {
                    GameMgr.Data.userLevels.FinishNormalLevel(data.ID, stars, callback);
                }
                else if (data.Type == 3)
                {
                    GameMgr.Data.userLevels.FinishNormalLevel(data.ID, stars, callback);
                }
            }
            else
            {
                GameMgr.Data.userLevels.FinishSmallLevel(id, true, callback);
            }
        }

        /// <summary>
        /// 相对于小地图 完成关卡
        /// </summary>
        /// <param name="id">Identifier.</param>
        public void LevelSave(int id, bool victory, Action callback = null)
        {
            // A bool second argument selects this overload; LevelSave(id) with no other argument
            // picks the star overload above.
            GameMgr.Data.userLevels.FinishSmallLevel(id,victory, callback);
        }

        public void RefreshInvasion()
        {
			// The server is queried only once the stored refresh time has been reached, and the
			// response sets the next one.
			if (VerTool.NowTicks() >= GameMgr.Data.userLevels.GetRefreshTime())
            {

				GetPossibleInvasionsRequest request = new GetPossibleInvasionsRequest();

				GameServerAPI.Client.Game<GetPossibleInvasionsResponse> (request, 
                (GetPossibleInvasionsResponse response) =>
                {
                    GameMgr.Data.userLevels.SetRefreshTime(response.nextPossibleInvasion);
                    //update new landdata
                    if (response.invasions != null)
                    {
						for(int i = 0, count = response.invasions.Count; i < count; i++)
						{
							GameMgr.Data.userLevels.SetLand(response.invasions[i].id, response.invasions[i]);
							// medalsLost is negated, so 12 medals lost becomes AddRating(-12).
							GameMgr.Data.userAsset.AddRating(-response.invasions[i].invader.medalsLost);
						}

                        //刷新大地图

                        if (response.invasions.Count > 0 && UI_3DEarthLevel.Instance != null)
                        {
                            // The earth is redrawn only when at least one invasion arrived and the
                            // 3D earth UI exists.
                            earthController.Show();
                        }
					}
				}
				, null
                );
            }
		}

        public void ChangeInvasionPlayer(int land_Id)
        {
            // Asks the server for a new opponent on the given land.
            var request = new FindNewOpponentRequest
            {
                landId = land_Id
            };
            GameServerAPI.Client.Game<FindNewOpponentResponse>(request, 
                (FindNewOpponentResponse response) =>
                {
                    if(response.ret == 0)
                    {
                        // The land entry is stored under the ID in the response's opponent, not
                        // under land_Id. Any non-zero ret shows a tip with the error code's enum
                        // name.
                        GameMgr.Data.userLevels.SetLand(response.opponent.id, response.opponent);

                        earthController.Show();
                    }
                    else
                    {
                        valriren.UI.Framework.UIAlert.ShowTip(string.Empty, ((GameCommandErrorCode)response.ret).ToString());
                    }
                }
            );
        }
        #endregion

        #region Level Progress Change:Complete OR Start ?

        public void LevelComplete(bool win)
        {
            // Game time and gold balance are recorded for both outcomes.
            this.SummaryStat.GameTime = (int)GameMgr.levelTime;
            this.SummaryStat.Economy.Balance = (int)PlayerManager.localPlayer.gold;
            if (win){
                LevelHistoryRecord record = this.HistoryRecords.GetRecord(this.LevelId);
                if (record == null)
                {
                    record = new LevelHistoryRecord();
                    // A new record is added before Refresh, so it stays in memory even when
                    // Refresh returns false and nothing is saved.
                    this.HistoryRecords.SetRecord(this.LevelId, record);
                }

                // History is written to disk only when Refresh reports a change. Refresh reads
                // Settlement as it stands; this method does not run Compute.
                if (record.Refresh(this.Settlement))
                {
                    this.HistoryRecords.Save();
                }

                var manager = GlobalManager.Instance.AchievementManager;
                manager.Process();

                // The Win or Fail event fires before Status changes, so handlers still see
                // NotComplete.
                this._onHandleEvent(LevelEventType.Win);
                this.Status = LevelStatus.Win;
            }
            else//如果失利
            {
                this._onHandleEvent(LevelEventType.Fail);
                this.Status = LevelStatus.Fail;
            }
		
			UI_CommSummary.Show(win, null);

        }

        /// <summary>
        /// Records only game time and shows the summary; it leaves Status and events untouched.
        /// </summary>
        public void LevelCompleteMiniPVE(bool win)
        {
            UniLog.Log("LevelCompleteMiniPVE");
            this.SummaryStat.GameTime = (int)GameMgr.levelTime;

            UI_CommSummary.Show(win,null);
        }

        /// <summary>
        /// Achievements are processed on both outcomes; Status is not changed and no level event is
        /// raised.
        /// </summary>
        public void LevelCompleteAPVP(bool win)
        {
            this.SummaryStat.GameTime = (int)GameMgr.levelTime;
            this.SummaryStat.Economy.Balance = (int)PlayerManager.localPlayer.gold;

            if (win)
            {
                this.Settlement.ComputeAPVP();
            }
            var manager = GlobalManager.Instance.AchievementManager;
            manager.Process();
            UniLog.Log("LevelCompleteAPVP");
            UI_CommSummary.Show(win, null);
        }

        public void LevelCompleteSPVP(bool win)
        {
            // The win flag is not read; the sync-PVP summary is shown in every case.
            UniLog.Log("LevelCompleteSPVP");


            UI_SyncPVPSummary.Show(null, true);
        }

        public void LevelPause()
        {
            // The event is raised before Status becomes Pause.
            this._onHandleEvent(LevelEventType.Pause);
            this.Status = LevelStatus.Pause; 
        }

        /// <summary>
        /// 关卡继续(已暂停)
        /// </summary>
        public void LevelResume()
        {
            this._onHandleEvent(LevelEventType.Resume);
            this.Status = LevelStatus.NotComplete;
        }

        /// <summary>
        /// 关卡结束(已完成 or 未完成)
        /// </summary>
        public void LevelEnd()
        {
            // The early return means a second LevelEnd after the first reset does nothing.
            if(this.Status == LevelStatus.NotStart)
            {
                return;
            }
            this.SummaryStat.End();
            this.Settlement.Reset();

            if (this.Status == LevelStatus.Win)
            {
                // Only a level that ended through LevelComplete(true) triggers the global save.
                DataManager.Save();
            }

            this._onHandleEvent(LevelEventType.End);
            this.Status = LevelStatus.NotStart;
        }

        #endregion

        #region Event Handle
        public void RegisterEventHandler(LevelEventHandler h)
        {
            // Multicast semantics apply: registering the same handler twice invokes it twice, and
            // each unregister removes one occurrence.
            this._onHandleEvent += h;
        }

        public void UnregisterEventHandler(LevelEventHandler h)
        {
            this._onHandleEvent -= h;
        }

        #endregion
    }

    /// <summary>
    /// Keeps a LevelState in a local JSON file and registers with DataManager in Init. Playing and
    /// done checks parse the level ID as an int and ask the user's level data.
    /// </summary>
    public class LevelProgressInfo : IDataOwner
    {
        #region Constants

        private const string kLevelStatusB = "_B_";
        private const string kLevelStatus = "_M_";

        /// <summary>
        /// Per-level codes stored in LevelState; AllLevelActive writes cDONE.
        /// </summary>
        private const int cWILL = 0;
        private const int cPASS = 1;
        private const int cDONE = 2;

        #endregion

        #region Fields
        private readonly string __LEVEL_STAT_FILE_NAME = "LevelState.dat";
        private LevelState mLevelState;
        /// <summary>
        /// -1 marks the limit as not yet read.
        /// </summary>
        private int mMLL = -1;

        #endregion

        #region Properties
        private int MainLevelLimit
        {
            get
            {
                // A negative MainLimit is never cached, so it is read again on every access.
                if (this.mMLL < 0)
                {
                    this.mMLL = LevelConfigDataSource.MainLimit;
                }

                return this.mMLL;
            }
        }

        #endregion

        #region Methods

        public void Init()
        {
            this.Reload();
            DataManager.Register(this);
        }

        public void Reload()
        {
            // A missing or unreadable file gives null and is replaced by an empty state, so
            // mLevelState is never null after Reload.
            this.mLevelState = LocalDataReader.ReadJson<LevelState>(__LEVEL_STAT_FILE_NAME, System.Text.Encoding.UTF8, false);
            if (this.mLevelState == null)
            {
                this.mLevelState = new LevelState();
                this.mLevelState.LevelPlaying = string.Empty;
            }
        }

        public void Save()
        {
            if (this.mLevelState != null)
            {
                this.mLevelState.Save(__LEVEL_STAT_FILE_NAME);
            }
        }

        /// <summary>
        /// Init or Reload must have run first. Passing false lets a caller batch several changes
        /// into one write, as AllLevelActive does.
        /// </summary>
        public void SavePlayingLevel(string s, bool bWriteToFile = true)
        {
            this.mLevelState.LevelPlaying = s;

            if (bWriteToFile)
            {
                this.Save();
            }
        }

        public void SaveLevel(LevelConfig lvl)
        {
        }

        public void SaveLevel(LevelConfigData lvl)
        {
        }

        public bool IsLevelPlaying(LevelConfig lvl)
        {
            int id = 0;
            // A non-numeric LevelId returns false; "12" asks AreaPlaying(12).
            if (int.TryParse(lvl.LevelId, out id))
            {
                return GameMgr.Data.userLevels.AreaPlaying(id);

            }
            return false;
        }

        public bool IsLevelPass(LevelConfig lvl)
        {
            return false;
        }

        public bool IsLevelDone(LevelConfig lvl)
        {
            int id = 0;
            // Parsed the same way as in IsLevelPlaying, then checked with AreaCompleted.
            if (int.TryParse(lvl.LevelId, out id))
            {
                return GameMgr.Data.userLevels.AreaCompleted(id);
            }
            return false;
        }

        public void AllLevelActive()
        {
            // The data source is cleared before the IDs are listed. Every ID is marked done, the
            // first becomes the playing level, and a single Save follows. An empty ID list throws
            // at allIDs[0].
            LevelConfigDataSource.Clear();
            string[] allIDs = LevelConfigDataSource.GetAllLevelID();
            foreach (string i in allIDs)
            {
                this.mLevelState.Set(i, cDONE);
            }

            this.SavePlayingLevel(allIDs[0], false);
            this.Save();
        }
        public void Clear()
        {
            // The local file is deleted and a fresh empty state takes its place. The object stays
            // registered with DataManager.
            this.mLevelState = null;
            DataManager.DeleteLocalFile(__LEVEL_STAT_FILE_NAME);

            this.mLevelState = new LevelState();
            this.mLevelState.LevelPlaying = string.Empty;
        }

        #endregion
    }

    /// <summary>
    /// Holds the playing level and a map from level ID to progress code. Save writes keys named
    /// exactly after these two fields.
    /// </summary>
    public class LevelState
	{
        public string LevelPlaying;
        
        public Dictionary<string, int> mLevels;
		
        public LevelState()
        {
            this.mLevels = new Dictionary<string, int>();
		}
		
        public void Set(string k, int v)
        {
            // Inserts or overwrites the code, so repeated calls keep only the last value.
            if (this.mLevels.ContainsKey(k))
            {
                this.mLevels[k] = v;
            }
            else
            {
                this.mLevels.Add(k, v);
            }
		}
		
        public int Get(string k, int dv)
        {
            // Returns the default when the key is absent; for example, Get("7", cWILL) gives 0 for
            // an unseen level.
            if (this.mLevels.ContainsKey(k))
            {
                return this.mLevels[k];
            }

            return dv;
		}

        public void Save(string path)
        {
            // The JSON is built by hand as {"LevelPlaying":…, "mLevels":{id:code,…}} and written
            // as UTF-8; the using block disposes the writer even if writing throws.
            using (DataWriter w = new LocalDataWriter(false))
            {
                w.OpenStream(path, true);

                string sResult = null;
                ZenneRex.EasyJson.EasyJsonWriter jw = new ZenneRex.EasyJson.EasyJsonWriter();
                jw.WriteObjectStart();
                jw.WriteName("LevelPlaying"); jw.WriteValue(this.LevelPlaying);
                jw.WriteName("mLevels");
                jw.WriteObjectStart();
                foreach (var item in this.mLevels)
                {
                    jw.WriteName(item.Key); jw.WriteValue(item.Value);
                }
                jw.WriteObjectEnd();
                jw.WriteObjectEnd();
                sResult = jw.ToString();
                w.WriteText(sResult, System.Text.Encoding.UTF8);
            }
        }
	}
}
