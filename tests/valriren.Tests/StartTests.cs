using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ZenneRex.GameServerSDK;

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
        private static readonly string s_folder = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));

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
            int port = FreePort();
            m_server = new StandInServer(port);
            m_server.Start();

            string resources = Path.Combine(s_folder, "Resources");
            CopyFolder(Path.Combine(RepositoryFolder(), "Resources"), resources);
            File.WriteAllText(Path.Combine(resources, "gameserver.json"),
                "{\"EnableDebugLog\":false,\"UseWebSocket\":true," +
                "\"Http\":{\"Host\":\"127.0.0.1\",\"Port\":" + port + ",\"UseHttps\":false,\"ReportErrorAsSuccess\":false}," +
                "\"WebSocket\":{\"URL\":\"ws://127.0.0.1:" + port + "/ws\",\"HeartbeatIntervalSeconds\":30,\"BatchRequestIntervalSeconds\":0}}");
            EngineHost.Reset();
            EngineHost.Configure(resources, Path.Combine(s_folder, "persistent"));
            EngineHost.LoadScene(SiegeConfig.StartScene);
        }

        public void Dispose()
        {
            if (m_loggedIn)
            {
                // The close is waited for, so that no socket thread reaches the engine after the reset.
                bool disconnected = false;
                GameServerAPI.Client.OnDisconnect += (sender, e) => disconnected = true;
                GameServerAPI.Client.Logout();
                RunFramesUntil(() => disconnected);
            }
            m_server.Stop();
            EngineHost.Reset();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int SetProxy()
        {
            int port = FreePort();
            HttpClient.DefaultProxy = new WebProxy("127.0.0.1", port) { BypassProxyOnLocal = true };
            return port;
        }

        /// <summary>
        /// Two folders above this source file (the build output may lie anywhere).
        /// </summary>
        private static string RepositoryFolder([CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
        }

        private static void CopyFolder(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds (at most 10 s).
        /// </summary>
        private static void RunFramesUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                EngineHost.RunFrames(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done());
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
