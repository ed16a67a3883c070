// Stand-in for the game server (ZenneRex.GameServerSDK's other end): a plain console program on
// 127.0.0.1 that takes the logins and answers the game commands; see StandInServer.
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        /// <summary>
        /// Usage: GameServer &lt;port&gt;. Runs until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer <port>");
                return 2;
            }

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };

            var server = new StandInServer(port);
            server.Start();
            Console.WriteLine("Game server stand-in on 127.0.0.1:{0} (WebSocket {1}, HTTP /api)", port, StandInServer.WebSocketPath);
            stopped.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
