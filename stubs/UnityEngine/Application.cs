// Stand-in for UnityEngine.Application: level loading through PlayerLoop, the data folders that EngineHost sets, the quit request and the log event.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel;
        internal static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
        internal static string s_DataPath = Directory.GetCurrentDirectory();
        internal static bool s_QuitRequested;

        public static event LogCallback logMessageReceived;

        internal static void OnLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get { return s_PersistentDataPath; }
        }

        public static string dataPath
        {
            get { return s_DataPath; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static string loadedLevelName
        {
            get { return s_LoadedLevelName; }
        }

        public static int loadedLevel
        {
            get { return s_LoadedLevel; }
        }

        /// <summary>Loads the level at the end of the frame: a level is empty apart from what the code creates.</summary>
        public static void LoadLevel(string name)
        {
            PlayerLoop.RequestLoad(name);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return PlayerLoop.RequestLoad(levelName);
        }

        /// <summary>Asks the host to stop after this frame.</summary>
        public static void Quit()
        {
            s_QuitRequested = true;
        }

        /// <summary>Opens nothing: no browser here.</summary>
        public static void OpenURL(string url)
        {
        }
    }
}
