// Stand-in for UnityEngine.Debug: writes to the console (warnings and errors to stderr, exceptions with their stack trace) and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else if (type == LogType.Exception)
            {
                Console.Error.WriteLine(type + ": " + text + Environment.NewLine + stackTrace);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
            }
            Application.OnLog(text, stackTrace ?? "", type);
        }

        public static void Log(object message)
        {
            // No stack trace is captured for logs, warnings or errors, so listeners get an empty
            // one; Unity can pass the caller's.
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, null);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        }
    }
}
