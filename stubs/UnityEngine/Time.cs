// Stand-in for UnityEngine.Time: the clock of the frames that PlayerLoop runs; each frame is EngineHost.FrameStep long, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;
        internal static double s_LevelLoadTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;
        internal const float kFixedDeltaTime = 0.02f;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_InFixedStep ? kFixedDeltaTime : s_DeltaTime; }
        }

        /// <summary>The frame step, whatever timeScale is.</summary>
        public static float unscaledDeltaTime
        {
            get { return EngineHost.FrameStep; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(s_Time - s_LevelLoadTime); }
        }

        /// <summary>Starts a frame: one step of game time, scaled by timeScale.</summary>
        internal static void Advance()
        {
            s_FrameCount++;
            s_DeltaTime = EngineHost.FrameStep * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
            s_LevelLoadTime = 0;
            s_InFixedStep = false;
            s_TimeScale = 1f;
        }
    }
}
