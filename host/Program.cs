// The start: plays Unity's part for the game. It points the engine stand-in at the Resources and
// persistent-data folders, loads the start scene with the object that carries GameMgr, and runs
// frames until the game quits or the frame limit is reached.
using System;
using System.IO;
using UnityEngine;
using valriren;

namespace Host
{
    public static class Program
    {
        /// <summary>
        /// Usage: host [--resources DIR] [--persistent DIR] [--frames N]. The folders default to
        /// Resources and persistent under the working directory; without --frames the run lasts
        /// until Application.Quit.
        /// </summary>
        public static int Main(string[] args)
        {
            string resources = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            string persistent = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
            int frames = int.MaxValue;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--resources":
                        resources = args[i + 1];
                        break;
                    case "--persistent":
                        persistent = args[i + 1];
                        break;
                    case "--frames":
                        frames = int.Parse(args[i + 1]);
                        break;
                    default:
                        Console.Error.WriteLine("usage: host [--resources DIR] [--persistent DIR] [--frames N]");
                        return 2;
                }
            }

            EngineHost.Configure(resources, persistent);
            EngineHost.LoadScene(SiegeConfig.StartScene);
            new GameObject("GameMgr").AddComponent<GameMgr>();
            int run = EngineHost.RunFrames(frames);
            Console.WriteLine("{0} frames ran{1}", run, EngineHost.QuitRequested ? " (Application.Quit)" : string.Empty);
            return 0;
        }
    }
}
