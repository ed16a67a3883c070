// Stand-in for the game server (ZenneRex.GameServerSDK's other end) and the replay server: a plain
// console program on 127.0.0.1 that takes the logins, answers the game commands and keeps the replay
// records (credentials from Resources/Config/ReplayConfig.json under the working directory); see
// StandInServer and RecordStore.
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// Usage: GameServer &lt;port&gt; [&lt;resPort&gt; [&lt;resFolder&gt;]]. With resPort, the update
        /// server res.example answers as an HTTP proxy on that port, serving the files of resFolder.
        /// Runs until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port> [<resPort> [<resFolder>]]");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            var server = new StandInServer(port, "Resources");
            server.Start();
            Console.WriteLine("Game server stand-in on 127.0.0.1:{0} (WebSocket {1}, HTTP /api, replays /record)", port, StandInServer.WebSocketPath);
            ResServer resServer = null;
            if (args.Length >= 2)
            {
                resServer = new ResServer(int.Parse(args[1]), UGUnityPlugins.GameShortVersion(), args.Length >= 3 ? args[2] : null);
                resServer.Start();
                Console.WriteLine("Update server stand-in ({0}) as HTTP proxy on 127.0.0.1:{1}", ResServer.Host, resServer.Port);
            }
            stopped.WaitOne();
            server.Stop();
            if (resServer != null)
            {
                resServer.Stop();
            }
            return 0;
        }
    }
}
