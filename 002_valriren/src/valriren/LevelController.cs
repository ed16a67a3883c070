/*
 * Scene-level component that picks one AbstractLevelController by GameMgr.gameType and forwards
 * Unity's lifecycle calls to it. When a scene is started without a GameMgr instance, it
 * initialises one in test mode and guesses the game type from the scene name.
 */
using UnityEngine;

namespace valriren
{
    public sealed class LevelController : PvpBehaviour
    {
        private AbstractLevelController controller;

        public LevelController()
        {
            // This component opts out of the base class's sync through NeedSync.
            NeedSync = false;
        }

        protected override void RealAwake()
        {
            Profiler.maxNumberOfSamplesPerFrame = -1;
            InitTestMode();
            // InitTestMode must run first so gameType is set when the controller is chosen.
            controller = CreateController(GameMgr.gameType);
            controller.OnInit();
            if (GameMgr.isTestMode)
            {
                // In test mode the loaded hook is called directly, so the controller receives
                // OnLevelLoaded before OnStart.
                OnLevelWasLoaded();
            }
        }

        void Update()
        {
            // Frames that the PvpEngine marks as skipped do not advance the level controller.
            if (PvpEngine.SkipUnityFrame)
            {
                return;
            }

            controller.OnLevelUpdate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            controller.OnLevelQuit();
            controller = null;
        }

        void OnLevelWasLoaded()
        {
            controller.OnLevelLoaded();
        }

        void Start()
        {
            controller.OnStart();
        }

        private AbstractLevelController CreateController(GameType gt)
        {
            switch (gt)
            {
                case GameType.PVE:
                    return new PveBaseLevelController();
                case GameType.SyncPVP:
                    return new SyncPvpBaseLevelController();
                case GameType.SyncPVP_Replay:
                    return new SyncPvpReplayBaseLevelController();
                case GameType.SyncPVP_Prepare:
                    return new SyncPvpPrepareController();
                case GameType.ASyncPVP:
                    return new AsyncPvpBaseLevelController();
                case GameType.AsyncPVP_EditMode:
                    return new AsyncPvpEditorBaseLevelController();
                case GameType.AsyncPVP_Scout:
                    return new AsyncPvpScoutBaseLevelController();
                case GameType.AsyncPVP_Replay:
                    return new AsyncPvpReplayBaseLevelController();
                case GameType.PVE_MiniLv:
                    return new MiniPveBaseLevelController();
                case GameType.PVE_MiniLv_Replay:
                    return new MiniPveReplayBaseLevelController();
                case GameType.PVE_MiniLv_Scout:
                // Both scout types share one controller; any type not listed falls through to
                // BaseLevelController.
                case GameType.PVE_Scout:
                    return new MiniPveBaseLevelScoutController();
                 case GameType.VisitHomeland:
                    return new VisitHomelandeController();
                 case GameType.SandBox:
                    return new SandboxLevelController();
                default:
                    return new BaseLevelController();
            }
        }

        private void InitTestMode()
        {
            if (!GameMgr.InstanceExist())
            {
                GameMgr.gameType = GetGameTypeByLevelName(Application.loadedLevelName);
                GameMgr.Init();
                GameMgr.isTestMode = true;
                ConsoleMgr.showConsole = true;
                UniLog.enableAll = true;
            }
        }

        private GameType GetGameTypeByLevelName(string levelName)
        {
            if (levelName == SiegeConfig.SyncPvpMenuScene)
            {
                return GameType.SyncPVP_Prepare;
            }
            // Order matters: a name containing both "PVP" and "PVE" counts as ASyncPVP, and
            // "PVE_Ran" is tested before "PVE" because every such name also contains "PVE". For
            // example, "PVE_Ran03" gives PVE_MiniLv.
            if (levelName.Contains("PVP"))
            {
                return GameType.ASyncPVP;
            }
            if (levelName.Contains("PVE_Ran"))
            {
                return GameType.PVE_MiniLv;
            }
            if (levelName.Contains("PVE"))
            {
                return GameType.PVE;
            }
            if (levelName.Contains("SandBox"))
            {
                return GameType.SandBox;
            }

            return GameType.PVE;
        }
    }
}
