using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServerStandIn;
using UnityEngine;
using valriren.GameServer;
using Xunit;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;

namespace valriren.Tests
{
    /// <summary>
    /// The job "game-server client": GameServerAPI.Client over WebSocket against the stand-in
    /// server (stubs/GameServer) on a free 127.0.0.1 port, with Unity frames run by EngineHost.
    /// </summary>
    [Collection("Engine")]
    public class GameServerClientTests : IDisposable
    {
        private sealed class NoSuchCommand : GameCommand<NoSuchResponse>
        {
            protected override string CommandName => "no-such-command";
        }

        private sealed class NoSuchResponse : GameCommandResponse
        {
        }

        private readonly StandInServer m_server;
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "gameserver-test-" + Guid.NewGuid().ToString("N"));

        public GameServerClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            m_server = new StandInServer(port);
            m_server.Start();

            string resources = Path.Combine(m_folder, "Resources");
            Directory.CreateDirectory(resources);
            File.WriteAllText(Path.Combine(resources, "gameserver.json"),
                "{\"EnableDebugLog\":false,\"UseWebSocket\":true," +
                "\"Http\":{\"Host\":\"127.0.0.1\",\"Port\":" + port + ",\"UseHttps\":false,\"ReportErrorAsSuccess\":false}," +
                "\"WebSocket\":{\"URL\":\"ws://127.0.0.1:" + port + "/ws\",\"HeartbeatIntervalSeconds\":30,\"BatchRequestIntervalSeconds\":0}}");
            EngineHost.Reset();
            EngineHost.Configure(resources, Path.Combine(m_folder, "persistent"));
        }

        public void Dispose()
        {
            // The close is waited for, so that no socket thread reaches the engine after the reset.
            bool disconnected = false;
            GameServerAPI.Client.OnDisconnect += (sender, e) => disconnected = true;
            GameServerAPI.Client.Logout();
            RunFramesUntil(() => disconnected);
            m_server.Stop();
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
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

        private static LoginResponse LogIn()
        {
            LoginResponse login = null;
            GameServerAPI.Client.Login(new LoginRequest { token = "test-token" }, response => login = response);
            RunFramesUntil(() => login != null);
            return login;
        }

        [Fact]
        public void LoginThenCommand_ReturnsThePlayerKeptByTheServer()
        {
            LoginResponse login = LogIn();
            var player = EasyJson.ToObject<GameServer.Models.Player>(login.playerData);
            Assert.False(string.IsNullOrEmpty(login.session));
            Assert.Equal(player.name, login.name);

            ResetDataResponse reset = null;
            GameServerAPI.Client.Game(new ResetDataRequest(), response => reset = response);
            RunFramesUntil(() => reset != null);

            Assert.Equal(0, reset.ret);
            Assert.Equal(player.id, reset.data.id);
        }

        [Fact]
        public void ErrorReply_ReachesOnErrorWithItsError()
        {
            LogIn();
            GameServerError error = null;
            GameServerAPI.Client.Game(new NoSuchCommand(), response => Assert.Fail("no response expected"), e => error = e);
            RunFramesUntil(() => error != null);

            Assert.Equal(GameServerErrorCode.BadRequest, error.ErrorCode);
            Assert.Equal(2, error.ret);
            Assert.Contains("RequestName:no-such-command", error.message);
        }
    }
}
