/*
 * Sorts each Unity log message into one of three bounded lists that the console reads. Initialize
 * subscribes to Unity's log callback and CleanUp unsubscribes, so an instance stops receiving
 * messages once it is cleaned up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// Keeps the game's log messages of the level, by kind, for the GM console (ConsoleMgr): the
    /// newest MaxLogCount of each; errors and exceptions with their stack trace.
    /// </summary>
    public class ErrorCatch : LevelSingleton<ErrorCatch>
    {
        public const int MaxLogCount = 200;

        public readonly List<string> errorLog = new List<string>();
        public readonly List<string> warningLog = new List<string>();
        public readonly List<string> normalLog = new List<string>();

        public bool hasErrorLog
        {
            get { return errorLog.Count > 0; }
        }

        public void ClearLog()
        {
            errorLog.Clear();
            warningLog.Clear();
            normalLog.Clear();
        }

        protected override void Initialize()
        {
            base.Initialize();
            Application.logMessageReceived += OnLogMessage;
        }

        protected override void CleanUp()
        {
            Application.logMessageReceived -= OnLogMessage;
            base.CleanUp();
        }

        private void OnLogMessage(string condition, string stackTrace, LogType type)
        {
            switch (type)
            {
            case LogType.Error:
            case LogType.Exception:
            // Asserts are filed with errors and keep their stack trace too.
            case LogType.Assert:
                Add(errorLog, condition + "\n" + stackTrace);
                break;
            case LogType.Warning:
                Add(warningLog, condition);
                break;
            // Plain logs, and any other log type, go to the normal list without a trace.
            default:
                Add(normalLog, condition);
                break;
            }
        }

        private static void Add(List<string> log, string message)
        {
            // Drops the oldest entry first: with 200 entries, index 0 is removed and the new
            // message is appended, so the count stays at 200.
            if (log.Count >= MaxLogCount)
            {
                log.RemoveAt(0);
            }
            log.Add(message);
        }
    }
}
