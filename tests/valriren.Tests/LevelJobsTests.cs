using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using valriren.GameServer.Models;
using valriren.UI;
using valriren.UI.Framework;
using Xunit;
using ZenneRex.GameServerSDK;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The level jobs: main menu start, opening, world map level start, async PvP opponent panel,
    /// scout, raid and its end and the sandbox, through GameMgr from the start scene with the
    /// repository's Resources (one main level: 101, map "Level_101"), logged in
    /// to the game-server stand-in on a free 127.0.0.1 port. The modes that load a scene stop at the
    /// missing loading-screen prefab (no prefab is written), so the tests check what the mode switch
    /// sets up to that point, and make in code the scene objects and prefabs that a level's end needs.
    /// </summary>
    [Collection("Engine")]
    public class LevelJobsTests : IDisposable
    {
        private readonly string m_folder = NewFolder("leveljobs");
        private readonly StandInServer m_server;
        private readonly List<string> m_sent = new List<string>();
        private bool m_loggedIn;

        public LevelJobsTests()
        {
            string resources = CopyResources(m_folder);
            m_server = StartServer(resources);
            StartEngine(m_folder);
        }

        public void Dispose()
        {
            StopServer(m_server, m_loggedIn);
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// The game's start and login with the server's player; the names of the commands sent
        /// afterwards are kept in m_sent.
        /// </summary>
        private void LogIn()
        {
            GameMgr.Init();
            m_loggedIn = true;
            LoginAndWait();
            GameServerAPI.Client.OnRequestEvent += m_sent.Add;
        }

        [Fact]
        public void AReturningPlayerWithTheMainLevelsDoneStartsInTheHomeland()
        {
            UserIdentity.SaveSecret(UserIdentity.DeviceId, "secret");
            m_server.Player.levels.normal.Add(new NormalLevel { id = 101, stars = 3 });
            LogIn();

            new GameObject("Start").AddComponent<UI_BtnStartScene>().OnBtnStart();

            Assert.IsType<HomelandSysPara>(GameMgr.CurSysPara);
            Assert.Equal(SiegeConfig.MainBaseId, GameMgr.Data.currentBaseId);
        }

        [Fact]
        public void ANewPlayerStartsWithTheOpeningOfTheFirstMainLevel()
        {
            LogIn();

            new GameObject("Start").AddComponent<UI_BtnStartScene>().OnBtnStart();

            Assert.IsType<OpeningSysPara>(GameMgr.CurSysPara);
            Assert.Equal(GameType.Opening, GameMgr.gameType);
            Assert.Equal(101, GameMgr.Data.levelData.LevelId);
        }

        [Fact]
        public void AMainLevelStartedFromTheMapEntersItsPveBattleAndStarts()
        {
            LogIn();

            LevelManager.Instance.PVELevelStart(101);

            var para = Assert.IsType<PveBattlePara>(GameMgr.CurSysPara);
            Assert.Equal("Level_101", para.m_levelName);
            Assert.Equal(GameType.PVE, GameMgr.gameType);
            Assert.Equal(101, GameMgr.Data.levelData.LevelId);
            Assert.True(LevelManager.Instance.IsFirstCompletePVELevel());

            // The level scene's local side and level controller: the PvE setup starts the level and
            // hooks its game over.
            var side = new GameObject("Player");
            side.tag = PlayerTag.Player.ToString();
            side.AddComponent<Player>();
            new GameObject("Level").AddComponent<LevelController>();

            Assert.Equal(LevelStatus.NotComplete, LevelManager.Instance.Status);
            Assert.Equal(GameState.Playing, GameMgr.gameState);
        }

        [Fact]
        public void AnotherPlayerIsListedPutOnALandScoutedAndRaidedOnTheDefenceMapWithItsBaseAndTheRaidsEndReported()
        {
            GameMgr.Init();
            string rival = LoginAnotherPlayer("rival-token");
            // The rival took the server's first player: its smelter is marked.
            m_server.Player.bases[0].buildings[1].level = 3;
            LogIn();
            LevelSingleton<AsyncPVPManager>.CreateInstance();
            AsyncPVPManager manager = LevelSingleton<AsyncPVPManager>.Instance;
            List<Opponent> listed = null;
            AsyncPVPManager.OpponentsChangeCallback = list => listed = list;

            manager.UpdateAsyncOpponents();
            RunFramesUntil(() => listed != null);
            Assert.Equal(rival, Assert.Single(listed).player.playerId);

            // The world map's "change opponent" on a land, then its "scout" on the land's invader.
            LevelManager.Instance.ChangeInvasionPlayer(501);
            RunFramesUntil(() => GameMgr.Data.userLevels.LandsContains(501));
            PlayerInfo opponent = GameMgr.Data.userLevels.GetLand(501).invader.player;
            Assert.Equal(rival, opponent.playerId);
            manager.ScoutPlayer(opponent, 501);
            RunFramesUntil(() => GameMgr.CurSysPara is ScoutSysPara);

            Assert.True(GameMgr.Data.userLevels.GetLand(501).isScouted);
            AsyncPvpData scouted = GameMgr.Data.asyncPvpData;
            Assert.Same(opponent, scouted.playerInfo);
            Assert.Equal(501, scouted.opponentLandId);
            Assert.Equal(3, scouted.playerBase.buildings[1].level);

            // The raid button (AsyncPVPUIManager.OnClickBtnEnter) asks for the selected opponent's
            // defense.
            manager.SelectOpponent(new Opponent { player = opponent });
            manager.RaidSelectedOpponent();
            RunFramesUntil(() => m_sent.Contains("09-16.RaidPlayer"));

            // The army pick's Go (UI_GroupList.OnGo) enters the raid with the scouted data.
            PlayerBattleData army = GameMgr.Data.playerBattleData;
            GameMgr.EnterAsyncPvp(SiegeConfig.MainBaseDefenseMap, army, scouted);

            var para = Assert.IsType<ASyncPvPBattlePara>(GameMgr.CurSysPara);
            Assert.Equal(SiegeConfig.MainBaseDefenseMap, para.m_levelName);
            Assert.Same(scouted, para.pvpData);
            Assert.Same(army, para.playerData);
            Assert.Equal(GameType.ASyncPVP, GameMgr.gameType);
            // What the attack's end (UserLevels.FinishAsyncPvpLevel) reports as the attacked base.
            Assert.Equal(SiegeConfig.MainBaseId, para.pvpData.playerBase.baseId);

            // The raid scene's local side, level controller and UI root, and the waiting alert's
            // prefabs: the won game's end sends the result behind that alert, and its answer
            // frees the land.
            var side = new GameObject("Player");
            side.tag = PlayerTag.Player.ToString();
            side.AddComponent<Player>();
            new GameObject("Level").AddComponent<LevelController>();
            MakeUIRootAndAlertPrefabs();
            GameMgr.GameOver(true);
            RunFramesUntil(() => GameMgr.Data.userLevels.GetLand(501).invader == null);
            Assert.Contains("Invasion.AttackPlayerFinished", m_sent);
        }

        [Fact]
        public void TheOpponentPanelShowsEachPickedOpponent()
        {
            GameMgr.Init();
            LoginAnotherPlayer("rival-token");
            LoginAnotherPlayer("second-token");
            LogIn();
            LevelSingleton<AsyncPVPManager>.CreateInstance();
            List<Opponent> listed = null;
            AsyncPVPManager.OpponentsChangeCallback = list => listed = list;

            // The map's opponent panel as the scene holds it; its Start asks for the opponents.
            var panel = new GameObject("AsyncPVPUI");
            panel.SetActive(false);
            AsyncPVPUIManager ui = panel.AddComponent<AsyncPVPUIManager>();
            ui.m_AsyncEnemyName = Child(panel, "Name").AddComponent<UILabel>();
            ui.m_TitleBG = Child(panel, "Title").AddComponent<UISprite>();
            ui.m_enterButton = Child(panel, "Enter").AddComponent<UIButton>();
            ui.m_changeButton = Child(panel, "Change").AddComponent<UIButton>();
            ui.m_explorerButton = Child(panel, "Explore").AddComponent<UIButton>();
            ui.m_root = Child(panel, "Root");
            panel.SetActive(true);
            RunFramesUntil(() => listed != null);
            Assert.Equal(2, listed.Count);

            // The enemy points' picks (UI_AsEnemyPoint.OnSelected).
            foreach (Opponent picked in listed)
            {
                LevelSingleton<AsyncPVPManager>.Instance.SelectOpponent(picked);
                Assert.Equal(string.Format("{0} (Lv{1})", picked.player.name, picked.player.level), ui.m_AsyncEnemyName.text);
                Assert.True(ui.m_enterButton.isEnabled);
                Assert.True(ui.m_root.activeSelf);
            }
        }

        [Fact]
        public void AnOpponentDeselectedAndPickedAgainIsSelectedAgain()
        {
            LevelSingleton<AsyncPVPManager>.CreateInstance();
            AsyncPVPManager manager = LevelSingleton<AsyncPVPManager>.Instance;
            var picked = new Opponent { player = new PlayerInfo { playerId = "rival" } };
            var selections = new List<bool>();
            AsyncPVPManager.SelectOpponentCallback = (opponent, selected) => selections.Add(selected);

            manager.SelectOpponent(picked);
            manager.SelectOpponent(null);
            Assert.Null(manager.GetCurrentOpponent());
            manager.SelectOpponent(picked);

            Assert.Equal(new[] { true, false, true }, selections);
        }

        private static UI_3DEarthTouch Globe()
        {
            var globe = new GameObject("Earth");
            globe.SetActive(false);
            UI_3DEarthTouch touch = globe.AddComponent<UI_3DEarthTouch>();
            touch.m_camera = Child(globe, "Camera").AddComponent<Camera>();
            touch.e_camera = Child(globe, "EarthCamera").AddComponent<Camera>();
            touch.m_cameraMax = 60;
            touch.MoveValue = new[] { 1f, 1f };
            globe.SetActive(true);
            return touch;
        }

        [Fact]
        public void TheGlobeShownAgainKeepsItsYawAndTilt()
        {
            // The first focus is at yaw -93.5 and pitch -41.457; a swipe turns the yaw to 0.
            UI_3DEarthTouch first = Globe();
            first.On_Swipe(new Gesture { deltaPosition = new Vector2(93.5f, 0) });
            UnityEngine.Object.DestroyImmediate(first.gameObject);

            UI_3DEarthTouch second = Globe();

            Assert.Equal(0f, second.m_currentRotat.x, 2);
            Assert.Equal(-41.457f, second.m_currentRotat.y, 2);
        }

        /// <summary>
        /// What the scenes and prefabs hold for UI_AlertNetwork: a UI root with the UI camera, and
        /// the prefabs UI/Framework/UIAlertNetwork (content label, alert prefab) and
        /// UI/Framework/UIAlert1 (panel, backdrop, content, close button, title), built inactive
        /// so that none of their scripts wakes.
        /// </summary>
        private static void MakeUIRootAndAlertPrefabs()
        {
            var root = new GameObject("UI Root");
            root.AddComponent<UIRoot>();
            var camera = new GameObject("Camera");
            camera.transform.parent = root.transform;
            camera.AddComponent<Camera>();
            camera.AddComponent<UICamera>();

            var alert = new GameObject("UIAlert1");
            alert.SetActive(false);
            UIAlert ui = alert.AddComponent<UIAlert>();
            ui.m_panel = alert.AddComponent<UIPanel>();
            ui.m_content = Child(alert, "Content");
            GameObject background = Child(alert, "ModalBg");
            background.AddComponent<UISprite>();
            ui.m_modalBg = background.AddComponent<UI_ModalBg>();
            ui.m_closeButton = Child(alert, "Close").AddComponent<UIButton>();
            ui.m_titleLabel = Child(alert, "Title").AddComponent<UILabel>();
            EngineHost.AddResource("UI/Framework/UIAlert1", alert);

            var network = new GameObject("UIAlertNetwork");
            network.SetActive(false);
            UI_AlertNetwork content = network.AddComponent<UI_AlertNetwork>();
            content.m_contentLabel = Child(network, "Content").AddComponent<UILabel>();
            content.m_alertPrefab = alert;
            EngineHost.AddResource("UI/Framework/UIAlertNetwork", network);
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        [Fact]
        public void TheSandboxIsABattleOnTheSandboxScene()
        {
            LogIn();

            GameMgr.EnterSandBox();

            var para = Assert.IsType<SandBoxBattlePara>(GameMgr.CurSysPara);
            Assert.Equal(SiegeConfig.SandBoxScene, para.m_levelName);
            Assert.Equal(GameType.SandBox, GameMgr.gameType);
        }
    }
}
