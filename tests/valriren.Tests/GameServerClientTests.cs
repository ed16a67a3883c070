/*
 * Drives the game-server client over WebSocket against StandInServer, inside the Engine collection
 * so these tests do not run in parallel with the other engine tests. The constructor starts the
 * server on a fresh, empty Resources folder and resets the engine onto it. Each test logs in with
 * a fixed token, sends one game command and pumps frames until a callback fires. Dispose logs out,
 * stops the server, resets the engine and deletes the folder. One test matches a command's answer
 * against the logged-in player; the other checks that an unknown command name comes back through
 * the error callback.
 */
using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using valriren.GameServer;
using Xunit;
using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The job "game-server client": GameServerAPI.Client over WebSocket against the stand-in
    /// server (stubs/GameServer) on a free 127.0.0.1 port, with Unity frames run by EngineHost.
    /// </summary>
    [Collection("Engine")]
    public class GameServerClientTests : IDisposable
    {
        /// <summary>
        /// The server answers this command name with BadRequest, ret 2 and a message naming the
        /// request, as the error test asserts.
        /// </summary>
        private sealed class NoSuchCommand : GameCommand<NoSuchResponse>
        {
            protected override string CommandName => "no-such-command";
        }

        private sealed class NoSuchResponse : GameCommandResponse
        {
        }

        private readonly StandInServer m_server;
        private readonly string m_folder = NewFolder("gameserver");

        public GameServerClientTests()
        {
            string resources = Path.Combine(m_folder, "Resources");
            // The folder holds only the gameserver.json that StartServer writes; no repository
            // Resources are copied for these tests.
            Directory.CreateDirectory(resources);
            m_server = StartServer(resources);
            EngineHost.Reset();
            EngineHost.Configure(resources, Path.Combine(m_folder, "persistent"));
        }

        public void Dispose()
        {
            // Every test in this class logs in, so Dispose always asks for a logout before the
            // server stops.
            StopServer(m_server, true);
            EngineHost.Reset();
            Directory.Delete(m_folder, true);
        }

        private static LoginResponse LogIn()
        {
            LoginResponse login = null;
            // The answer arrives asynchronously; RunFramesUntil pumps frames until the callback
            // has set login, and fails the test if it never does.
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
            // The success callback fails the test if it runs, so only the error path may complete
            // the wait below.
            GameServerAPI.Client.Game(new NoSuchCommand(), response => Assert.Fail("no response expected"), e => error = e);
            RunFramesUntil(() => error != null);

            Assert.Equal(GameServerErrorCode.BadRequest, error.ErrorCode);
            Assert.Equal(2, error.ret);
            Assert.Contains("RequestName:no-such-command", error.message);
        }
    }
}
