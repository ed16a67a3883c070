using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using valriren.GameServer.Models;
using valriren.Guide;
using Xunit;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The jobs battle messages, guide, leaderboard visiting, GM console and random mini-PvE
    /// levels: GameMgr from the start scene with the repository's
    /// Resources, logged in to the game-server stand-in on a free 127.0.0.1 port, frames run by
    /// EngineHost.
    /// </summary>
    [Collection("Engine")]
    public class MetaJobsTests : IDisposable
    {
        /// <summary>
        /// One folder for the whole run: the game keeps its persistent paths in statics.
        /// </summary>
        private static readonly string s_folder = NewFolder("metajobs");

        private readonly StandInServer m_server;
        private readonly List<string> m_sent = new List<string>();
        private bool m_loggedIn;

        public MetaJobsTests()
        {
            string resources = CopyResources(s_folder);
            m_server = StartServer(resources);
            StartEngine(s_folder);
        }

        public void Dispose()
        {
            StopServer(m_server, m_loggedIn);
            EngineHost.Reset();
        }

        /// <summary>
        /// The game's start and login, with the server's player; the names of the commands sent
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
        public void ReadingADefenceReportCreditsItsDiamondsOnceAndTellsTheServer()
        {
            m_server.Player.defenceMessage.Add(new DefenceMessage
            {
                id = 7,
                isRead = false,
                attackerName = "Raider",
                reward = new Rewards { diamond = 5 },
            });
            LogIn();
            int diamonds = GameMgr.Data.userAsset.Diamond;
            int unread = -1;
            NotificationMgr notifications = NotificationMgr.GetInstance();
            notifications.SetUnreadMsgChangedCallBack(count => unread = count);
            notifications.RefreshData();
            Assert.Equal(1, notifications.UnReadCount);

            ((INotificationCallBack)notifications).ReadDefendReplay(0);

            Assert.Equal(diamonds + 5, GameMgr.Data.userAsset.Diamond);
            Assert.Equal(0, unread);
            Assert.Contains("Message.ReadBattleMessage", m_sent);

            // Read again (also after a refresh from the player's data): nothing more.
            int sent = m_sent.Count;
            notifications.RefreshData();
            ((INotificationCallBack)notifications).ReadDefendReplay(0);
            Assert.Equal(diamonds + 5, GameMgr.Data.userAsset.Diamond);
            Assert.Equal(sent, m_sent.Count);
        }

        [Fact]
        public void AnAttackReportMergesTheLossesOfItsTeamLeadersByUnit()
        {
            int unit = (int)UnitIDEnum.UU_Mitrailleur;
            m_server.Player.attackMessage.Add(new AttackMessage
            {
                id = 3,
                defencerName = "Target",
                lostTeamUnits = new List<BattledTeamLeader>
                {
                    new BattledTeamLeader { id = 1, diedUnits = new List<TeamLeaderDiedUnit> { new TeamLeaderDiedUnit { id = unit, count = 3, level = 2 } } },
                    new BattledTeamLeader { id = 2, diedUnits = new List<TeamLeaderDiedUnit> { new TeamLeaderDiedUnit { id = unit, count = 4, level = 5 } } },
                },
            });
            LogIn();

            NotificationMsg report = Assert.Single(GameMgr.Data.notificationMsg.m_attackMsg);
            TeamLeaderDiedUnit lost = Assert.Single(report.m_killedUnits);
            Assert.Equal(unit, lost.id);
            Assert.Equal(7, lost.count);
            Assert.Equal(2, lost.level);
        }

        [Fact]
        public void GuideStatesComeFromThePlayerSettingAndADoneStepComesBackAtTheNextLogin()
        {
            var tutorial = new TutorialData();
            tutorial.guides.Add(GuideIDEnum.ForceMove, GuideState.Running);
            tutorial.guides.Add(GuideIDEnum.US_Schoolfield_Build, GuideState.Active);
            m_server.Player.playerSetting = new valriren.GameServer.Models.PlayerSetting { tutorial = EasyJson.ToJson(tutorial) };
            LogIn();

            // A step left running when the game stopped is offered again.
            Assert.Equal(GuideState.Active, GuideController.Instance.GetGuideState(GuideIDEnum.ForceMove));
            Assert.True(GuideController.Instance.NeedGuide(GuideIDEnum.US_Schoolfield_Build));

            GuideController.DoneAndSave(GuideIDEnum.ForceMove);

            Assert.True(GuideController.IsDone(GuideIDEnum.ForceMove));
            Assert.Contains("Player.SaveSetting", m_sent);
            // The next login, once the server has the setting (a logout drops what is not yet sent).
            RunFramesUntil(() => m_server.Player.playerSetting.tutorial.Contains("\"ForceMove\":" + (int)GuideState.Done));
            Logout();
            LoginAndWait();
            Assert.True(GuideController.IsDone(GuideIDEnum.ForceMove));
        }

        [Fact]
        public void VisitingAPlayerSwitchesToTheVisitedHomeland()
        {
            GameMgr.Init();
            var info = new PlayerInfo { playerId = LoginAnotherPlayer("other-token"), name = "Other", level = 3 };
            // The other player took the server's first player: its smelter is marked.
            m_server.Player.bases[0].buildings[1].level = 3;
            LogIn();
            // The leaderboard's row (its prefab does not load here): its Awake hooks the visit
            // button, the one field that it reads.
            var row = new GameObject("row");
            row.SetActive(false);
            UI_Leaderboard_PlayerItem item = row.AddComponent<UI_Leaderboard_PlayerItem>();
            item.m_visitButtom = new GameObject("visit").AddComponent<UIButton>();
            row.SetActive(true);

            item.VisitHomeland(info);
            RunFramesUntil(() => LeaderboardManager.IsVisitHomelandBack);

            Assert.Contains("Invasion.VisitPlayer", m_sent);
            Assert.Same(info, GameMgr.Data.asyncPvpData.playerInfo);
            Assert.Equal(3, GameMgr.Data.asyncPvpData.playerBase.buildings[1].level);
            Assert.Equal(SubSysType.VisitHomeland, GameMgr.CurSysPara.m_targetSubSysType);
        }

        [Fact]
        public void ConsoleDiamondCheatAddsTheDiamondsOnceTheServerAccepts()
        {
            LogIn();
            int diamonds = GameMgr.Data.userAsset.Diamond;
            MethodInfo execute = typeof(ConsoleMgr).GetMethod("ExecuteCommand", BindingFlags.Instance | BindingFlags.NonPublic);

            // The line as typed in the console (the grid's buttons draw nothing here): case and
            // spaces do not matter.
            execute.Invoke(new ConsoleMgr(), new object[] { "Diamond, 10" });
            Assert.Equal(diamonds, GameMgr.Data.userAsset.Diamond);
            RunFramesUntil(() => GameMgr.Data.userAsset.Diamond != diamonds);

            Assert.Contains("cheat", m_sent);
            Assert.Equal(diamonds + 10, GameMgr.Data.userAsset.Diamond);
        }

        [Fact]
        public void AMiniLevelIsTheSameForTheSameSeed()
        {
            GameMgr.Init();
            MiniLVResultConfig first = MiniLevelGenerator.CreateMiniLevel(100, 12345, 4);
            var maps = new HashSet<string>();
            for (int seed = 1; seed <= 20; seed++)
            {
                maps.Add(MiniLevelGenerator.CreateMiniLevel(100, seed, 4).MapID);
            }
            MiniLVResultConfig again = MiniLevelGenerator.CreateMiniLevel(100, 12345, 4);

            // Strength 100 takes the shipped band of 150, whose four maps the seeds pick among.
            Assert.Subset(new HashSet<string> { "M2", "M3", "M4", "M5" }, maps);
            Assert.True(maps.Count > 1);
            Assert.Equal(first.MapID, again.MapID);
            Assert.Equal(first.MapName, again.MapName);
            Assert.Equal(12345, again.Seed);
            Assert.Equal(4, again.Lv);
        }
    }
}
