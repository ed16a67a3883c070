using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;

namespace valriren.Tests
{
    /// <summary>
    /// What the engine tests share: a test folder with a copy of the repository's Resources, the
    /// game-server stand-in on a free 127.0.0.1 port, the engine started on the folder, frames run
    /// by EngineHost until a condition holds, and the login and logout.
    /// </summary>
    internal static class GameHarness
    {
        /// <summary>
        /// A new folder under the temporary folder (not yet made), named after the tests.
        /// </summary>
        public static string NewFolder(string name)
        {
            return Path.Combine(Path.GetTempPath(), name + "-test-" + Guid.NewGuid().ToString("N"));
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Two folders above this source file (the build output may lie anywhere).
        /// </summary>
        public static string RepositoryFolder([CallerFilePath] string source = null)
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
        }

        /// <summary>
        /// Copies the repository's Resources into the folder's Resources, which it returns.
        /// </summary>
        public static string CopyResources(string folder)
        {
            string from = Path.Combine(RepositoryFolder(), "Resources");
            string to = Path.Combine(folder, "Resources");
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            return to;
        }

        /// <summary>
        /// Starts the game-server stand-in on a free port and writes the game's gameserver.json
        /// for it into the Resources folder; Config/ReplayConfig.json, where there is one, is
        /// pointed at it too.
        /// </summary>
        public static StandInServer StartServer(string resources)
        {
            int port = FreePort();
            var server = new StandInServer(port, resources);
            server.Start();
            File.WriteAllText(Path.Combine(resources, "gameserver.json"),
                "{\"EnableDebugLog\":false,\"UseWebSocket\":true," +
                "\"Http\":{\"Host\":\"127.0.0.1\",\"Port\":" + port + ",\"UseHttps\":false,\"ReportErrorAsSuccess\":false}," +
                "\"WebSocket\":{\"URL\":\"ws://127.0.0.1:" + port + "/ws\",\"HeartbeatIntervalSeconds\":30,\"BatchRequestIntervalSeconds\":0}}");
            string replayConfig = Path.Combine(resources, "Config", "ReplayConfig.json");
            if (File.Exists(replayConfig))
            {
                File.WriteAllText(replayConfig, File.ReadAllText(replayConfig).Replace("127.0.0.1:47100", "127.0.0.1:" + port));
            }
            return server;
        }

        /// <summary>
        /// A start of the program: the engine reset onto the folder's Resources and persistent
        /// folders, and the scene loaded.
        /// </summary>
        public static void StartEngine(string folder, string scene = SiegeConfig.StartScene)
        {
            EngineHost.Reset();
            EngineHost.Configure(Path.Combine(folder, "Resources"), Path.Combine(folder, "persistent"));
            EngineHost.LoadScene(scene);
        }

        /// <summary>
        /// Runs frames until the condition holds (at most 10 s).
        /// </summary>
        public static void RunFramesUntil(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(10))
            {
                EngineHost.RunFrames(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>
        /// The game's login, with frames run until the server's player is in.
        /// </summary>
        public static void LoginAndWait()
        {
            GameMgr.Login();
            RunFramesUntil(() => GameMgr.loginState == LoginState.Logined);
        }

        /// <summary>
        /// A login with another token through the game-server client, and its logout, so that the
        /// stand-in keeps a second player (the first login of the server takes Player); hands
        /// back that player's id.
        /// </summary>
        public static string LoginAnotherPlayer(string token)
        {
            LoginResponse login = null;
            GameServerAPI.Client.Login(new LoginRequest { token = token }, response => login = response, null);
            RunFramesUntil(() => login != null);
            Logout();
            return EasyJson.ToObject<valriren.GameServer.Models.Player>(login.playerData).id;
        }

        /// <summary>
        /// Stops the server; a client that logged in logs out first and the close is waited for,
        /// so that no socket thread reaches the engine after the reset.
        /// </summary>
        public static void StopServer(StandInServer server, bool loggedIn)
        {
            if (loggedIn)
            {
                Logout();
            }
            server.Stop();
        }

        /// <summary>
        /// The client's logout, with frames run until the close is done.
        /// </summary>
        public static void Logout()
        {
            bool disconnected = false;
            GameServerAPI.Client.OnDisconnect += (sender, e) => disconnected = true;
            GameServerAPI.Client.Logout();
            RunFramesUntil(() => disconnected);
        }
    }
}
