using System;
using UnityEngine;
using Loginito;
using ZenneRex.DataAnalytics.Client;
using ZenneRex.DataAnalytics.EventModel;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;

namespace valriren
{
    /// <summary>
    /// The root of the game: the MonoBehaviour of the start scene, kept across scenes. It holds the
    /// global data and assets, creates the global managers and the SubSysMgr that runs the game's
    /// modes, forwards the engine's callbacks to it, and keeps the state of the current game and of
    /// the login.
    /// </summary>
    public class GameMgr : MonoBehaviour
    {
        private static GameMgr s_instance;

        private SubSysMgr m_subSysMgr;
        private ConsoleMgr m_console;
        private AnalyticsServiceAgent m_analyticsAgent;

        public static GameMgr Instance
        {
            get { return s_instance; }
        }

        public static bool InstanceExist()
        {
            return s_instance != null;
        }

        /// <summary>
        /// Creates the root object when no start scene made one (a battle scene opened directly).
        /// </summary>
        public static void Init()
        {
            if (s_instance == null)
            {
                new GameObject("GameMgr").AddComponent<GameMgr>();
            }
        }

        #region Global state
        public static GlobalData Data;
        public static AssetsMgr Assets;
        public static bool isTestMode;

        public static string GameVersion
        {
            get { return UGUnityPlugins.GameShortVersion(); }
        }

        public static SubSysPara CurSysPara
        {
            get { return s_instance != null ? s_instance.m_subSysMgr.CurSysPara : null; }
        }

        public static void SwitchSys(SubSysPara para)
        {
            s_instance.m_subSysMgr.ChangeSubSys(para);
        }
        #endregion

        #region Entering the modes
        /// <summary>
        /// Callers that set gameType for the world map themselves pass false to keep it.
        /// </summary>
        public static void EnterEarthMemu(bool resetGameType)
        {
            if (resetGameType)
            {
                gameType = GameType.None;
            }
            SwitchSys(new EarthSysPara());
        }

        public static void EnterHomeLand(int baseId)
        {
            Data.currentBaseId = baseId;
            SwitchSys(new HomelandSysPara());
        }

        public static void EnterAsyncPvp(string levelName, PlayerBattleData playerData, AsyncPvpData pvpData)
        {
            SwitchSys(new ASyncPvPBattlePara(levelName, playerData, pvpData));
        }

        public static void EnterSandBox()
        {
            SwitchSys(new SandBoxBattlePara());
        }
        #endregion

        #region Game state
        public static GameType gameType;
        public static GameState gameState;
        public static bool isGameOver;
        public static bool isWin;
        /// <summary>
        /// Seconds played in the current level, counted while the game is in the Playing state.
        /// </summary>
        public static float levelTime;
        public static string ReplayID;

        public static event Action GameOverCallback;

        public static bool isReplay()
        {
            return gameType == GameType.AsyncPVP_Replay || gameType == GameType.SyncPVP_Replay
                || gameType == GameType.PVE_MiniLv_Replay;
        }

        /// <summary>
        /// A win or loss state ends the game; any other state is only kept.
        /// </summary>
        public static void SetGameState(GameState state)
        {
            if (state == GameState.GameWin || state == GameState.GameLost)
            {
                GameOver(state == GameState.GameWin);
            }
            else
            {
                gameState = state;
            }
        }

        /// <summary>
        /// Ends the current game once; later calls are ignored until the next level is loaded.
        /// </summary>
        public static void GameOver(bool win)
        {
            if (isGameOver)
            {
                return;
            }
            isGameOver = true;
            isWin = win;
            gameState = win ? GameState.GameWin : GameState.GameLost;
            if (GameOverCallback != null)
            {
                GameOverCallback();
            }
        }

        public static void GamePause()
        {
            gameState = GameState.Paused;
            Time.timeScale = 0f;
            PvpEngine.Paused = true;
        }

        public static void GameResume()
        {
            if (gameState == GameState.Paused)
            {
                gameState = GameState.Playing;
            }
            Time.timeScale = 1f;
            PvpEngine.Paused = false;
        }

        /// <summary>
        /// Enters the current mode again with its parameter, which reloads the level.
        /// </summary>
        public static void GameRestart()
        {
            GameResume();
            SwitchSys(CurSysPara);
        }

        /// <summary>
        /// Saves the replay of the battle that has just ended under a new id, which the result
        /// request then names.
        /// </summary>
        public static void UploadRecord(bool win, System.Collections.Generic.List<int> lootStat)
        {
            ReplayID = Guid.NewGuid().ToString("N");
            UniLog.LogFormat("UploadRecord {0} win:{1}", ReplayID, win);
            ReplayManager.SaveAndUploadGameRecord(ReplayID, GameVersion, null);
        }

        public void OnLevelWasLoaded()
        {
            LevelSingleton<ErrorCatch>.CreateInstance();
            isGameOver = false;
            isWin = false;
            levelTime = 0f;
        }
        #endregion

        #region Login
        public static LoginState loginState = LoginState.Logout;
        public static GameServerDisconnectCode disconnectCode;
        public static event Action<LoginState, string> LoginStateChangeCallback;

        private static void SetLoginState(LoginState state, string message)
        {
            loginState = state;
            if (LoginStateChangeCallback != null)
            {
                LoginStateChangeCallback(state, message);
            }
        }

        /// <summary>
        /// Signs the account in with the account service, then logs in to the game server with
        /// its token and loads the player that the server hands back.
        /// </summary>
        public static void Login()
        {
            SetLoginState(LoginState.Logining, string.Empty);
            if (LoginitoAPI.IsLoggedIn)
            {
                LoginGameServer();
                return;
            }
            LoginitoAPI.LoginWithDevice(LoginWithDeviceRequest.Default,
                response => LoginGameServer(),
                error => SetLoginState(LoginState.LoginFailed, error.Message));
        }

        private static void LoginGameServer()
        {
            LoginRequest request = new LoginRequest
            {
                token = GlobalManager.Instance.UserIdentity.LoginToken,
            };
            GameServerAPI.Client.Login(request, OnLoginResponse,
                error => SetLoginState(LoginState.LoginFailed, error.message));
        }

        private static void OnLoginResponse(LoginResponse response)
        {
            GameServer.Models.Player player = EasyJson.ToObject<GameServer.Models.Player>(response.playerData);
            Data.LoadData(player);
            GlobalManager.Instance.SetUserLoginResult(true);
            AnalyticsContext.Instance.UserId = GlobalManager.Instance.UserIdentity.Name;
            SetLoginState(LoginState.Logined, response.name);
        }

        /// <summary>
        /// Goes back to the login mode, which signs in again.
        /// </summary>
        public static void Relogin()
        {
            SetLoginState(LoginState.Relogin, string.Empty);
            SwitchSys(new LoginSysPara());
        }

        private static void OnDisconnect(object sender, GameServerDisconnectEventArgs args)
        {
            disconnectCode = (GameServerDisconnectCode)args.Code;
        }
        #endregion

        #region Engine callbacks
        private void Awake()
        {
            if (s_instance != null)
            {
                Destroy(gameObject);
                return;
            }
            s_instance = this;
            gameObject.DontDestroyOnLoad();
            gameState = GameState.StartScene;

            // The data reads its tables through the assets.
            Assets = new AssetsMgr();
            Data = GlobalData.Load();
            GameServerAPI.Client.OnDisconnect += OnDisconnect;
            gameObject.AddComponent<PvpEngine>();
            ReconnectManager.CreateInstance();
            ReplayManager.CreateInstance();
            GlobalManager.Instance.GameStart();
            // The saved settings (sound, music, language) are applied at the start.
            _ = GlobalManager.Instance.UserPreference;
            // With no event level the agent is not started: its send intervals would be zero.
            GlobalConfig config = GlobalManager.Instance.Config;
            if (config.AnalyticsEventLevel != AnalyticsEventLevel.None)
            {
                m_analyticsAgent = AnalyticsServiceStarter.Start(config.AnalyticsEventLevel,
                    config.AnalyticsDataMinSendInterval, config.AnalyticsDataMaxSendInterval, config.AnalyticsServiceLingerTime,
                    AnalyticsServiceStarter.ReadFirehoseConfig(),
                    CloudDataService.Instance != null ? CloudDataService.Instance.AWSCredentials : null);
            }
            LevelSingleton<ErrorCatch>.CreateInstance();

            m_console = new ConsoleMgr();
            m_subSysMgr = new SubSysMgr(gameObject);
        }

        private void Update()
        {
            if (gameState == GameState.Playing)
            {
                levelTime += Time.deltaTime;
            }
            m_subSysMgr.GameUpdate(Time.time);
        }

        private void FixedUpdate()
        {
            m_subSysMgr.FixedUpdate();
        }

        private void OnGUI()
        {
            m_subSysMgr.OnGUI();
            m_console.OnGUI();
        }

        private void OnApplicationPause(bool pause)
        {
            m_subSysMgr.OnApplicationPause(pause);
        }

        private void OnApplicationQuit()
        {
            m_subSysMgr.OnApplicationQuit();
            if (m_analyticsAgent != null)
            {
                m_analyticsAgent.Stop();
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                m_subSysMgr.OnDestroy();
                s_instance = null;
            }
        }
        #endregion
    }
}
