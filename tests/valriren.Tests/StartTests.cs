using System;
using System.Net;
using System.Net.Http;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ZenneRex.GameServerSDK;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The jobs "start" and "login" and the update flow's version check: GameMgr from the start
    /// scene, with the repository's Resources, the game-server stand-in on a free 127.0.0.1 port
    /// and the update server's stand-in reached as the HTTP proxy, frames run by EngineHost.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// One folder for the whole run: the game keeps its persistent paths in statics
        /// (VerConfig), as Unity's persistentDataPath never changes while the game runs.
        /// </summary>
        private static readonly string s_folder = NewFolder("start");

        /// <summary>
        /// The port of the update server's stand-in. The engine's WWW keeps one HttpClient for the
        /// process, so the proxy is set once, before the first request; requests to 127.0.0.1 (the
        /// other tests' servers) bypass it.
        /// </summary>
        private static readonly int s_resPort = SetProxy();

        private readonly StandInServer m_server;
        private bool m_loggedIn;

        public StartTests()
        {
            m_server = StartServer(CopyResources(s_folder));
            StartEngine(s_folder);
        }

        public void Dispose()
        {
            StopServer(m_server, m_loggedIn);
            EngineHost.Reset();
        }

        private static int SetProxy()
        {
            int port = FreePort();
            HttpClient.DefaultProxy = new WebProxy("127.0.0.1", port) { BypassProxyOnLocal = true };
            return port;
        }

        [Fact]
        public void StartCreatesTheGlobalsAndEntersLogin()
        {
            GameMgr.Init();

            Assert.NotNull(GameMgr.Data);
            Assert.NotNull(GameMgr.Assets);
            Assert.NotNull(GameMgr.Instance.GetComponent<PvpEngine>());
            Assert.True(ReplayManager.IsInstanceExist);
            Assert.Equal(SubSysType.Login, GameMgr.CurSysPara.m_targetSubSysType);
        }

        [Fact]
        public void LoginLoadsThePlayerThatTheServerHandsBack()
        {
            m_server.Player.diamond = 123;
            GameMgr.Init();

            GameMgr.Login();
            m_loggedIn = true;

            RunFramesUntil(() => GameMgr.loginState == LoginState.Logined);
            Assert.Equal(123, GameMgr.Data.userAsset.Diamond);
            // The server knows the player by the account name, as the leaderboard looks it up.
            Assert.Equal(GlobalManager.Instance.UserIdentity.Name, m_server.Player.id);
        }

        [Fact]
        public void UpdateStopsOnAServedVersionThatDiffers()
        {
            var resServer = new ResServer(s_resPort, "0.0.1", null);
            resServer.Start();
            try
            {
                GameMgr.Init();
                VerConfig.ServerConfig = new ServerConfigInfo();

                // What LoginSys does on the main menu while GlobalData.UpdateResource holds (the
                // menu is a scene, which the stand-in does not hold).
                GameMgr.SwitchSys(new UpdateSysPara());

                RunFramesUntil(() => VerConfig.ServerConfig.version == "0.0.1");
                EngineHost.RunFrames(10);
                Assert.Equal(SubSysType.Update, GameMgr.CurSysPara.m_targetSubSysType);
                Assert.True(GlobalData.UpdateResource);
                // The box offers Quit or the new package.
                CommonDialog.Instance.LeftAction("Quit");
                Assert.True(EngineHost.QuitRequested);
            }
            finally
            {
                resServer.Stop();
            }
        }
    }
}
