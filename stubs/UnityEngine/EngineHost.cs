// EngineHost: the one entry of the engine stand-in that is not Unity API. The host program and the tests use it to do
// Unity's part: point the stand-in at the Resources and persistent-data folders, place prefabs made in code, load a scene by name,
// and run frames.
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Drives the engine stand-in: <see cref="Configure"/> sets the Resources folder (for Resources.Load) and the
    /// persistent-data folder (Application.persistentDataPath, PlayerPrefs); <see cref="LoadScene"/> loads a scene at once
    /// (every scene is empty apart from what the code creates); <see cref="RunFrames"/> runs frames of
    /// <see cref="FrameStep"/> seconds each until the count is reached or Application.Quit was called;
    /// <see cref="Reset"/> destroys every object and sets time, scene and the quit request back (for tests).
    /// </summary>
    public static class EngineHost
    {
        /// <summary>The game time of one frame, in seconds.</summary>
        public const float FrameStep = 0.02f;

        public static void Configure(string resourcesPath, string persistentDataPath)
        {
            Resources.s_Root = Path.GetFullPath(resourcesPath);
            Application.s_DataPath = Path.GetDirectoryName(Resources.s_Root);
            Application.s_PersistentDataPath = Path.GetFullPath(persistentDataPath);
            Directory.CreateDirectory(Application.s_PersistentDataPath);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Places an object made in code at a Resources path, as a prefab of the Resources folder: Resources.Load(path) gives it
        /// and Instantiate copies it. Made inactive before its scripts were added, so that none woke, it leaves the scene (no
        /// Find, frame or level load reaches it) and counts as active again, so that its copies wake. Reset forgets it.
        /// </summary>
        public static void AddResource(string path, GameObject prefab)
        {
            PlayerLoop.TakeOut(prefab);
            prefab.m_ActiveSelf = true;
            Resources.s_Placed[path] = prefab;
        }

        public static void LoadScene(string name)
        {
            PlayerLoop.LoadLevelNow(name);
        }

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested
        {
            get { return Application.s_QuitRequested; }
        }

        /// <summary>Runs up to count frames; stops after the frame in which Application.Quit was called. Gives the frames run.</summary>
        public static int RunFrames(int count)
        {
            int run = 0;
            while (run < count && !Application.s_QuitRequested)
            {
                PlayerLoop.RunFrame();
                run++;
            }
            if (Application.s_QuitRequested)
            {
                PlayerLoop.SendQuit();
                PlayerPrefs.Save();
            }
            return run;
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            Resources.s_Placed.Clear();
            Time.Reset();
            Application.s_LoadedLevelName = "";
            Application.s_LoadedLevel = 0;
            Application.s_QuitRequested = false;
        }
    }
}
