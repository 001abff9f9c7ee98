// Stand-in for UnityEngine.Time (Unity engine): the clock that EngineLoop.Step advances frame by frame.
// Real time is the stepped clock too (realtimeSinceStartup grows by the unscaled frame time), so runs
// are repeatable.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_DeltaTime;
        private static float s_FrameDeltaTime;
        private static float s_UnscaledDeltaTime;
        private static bool s_InFixed;

        private static float s_Time;
        public static float time { get { return s_InFixed ? fixedTime : s_Time; } private set { s_Time = value; } }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int captureFramerate { get; set; }
        public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// No smoothing happens: this is the last scaled frame time, while Unity returns a smoothed
        /// average over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static bool inFixedTimeStep { get { return s_InFixed; } }

        private static float s_LevelLoadTime;

        internal static void BeginFrame(float dt)
        {
            if (captureFramerate > 0) dt = 1f / captureFramerate;
            if (dt < 0f) dt = 0f;
            frameCount++;
            s_UnscaledDeltaTime = dt;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            float scaled = (dt > maximumDeltaTime ? maximumDeltaTime : dt) * timeScale;
            s_DeltaTime = scaled;
            s_FrameDeltaTime = scaled;
            s_Time += scaled;
        }

        internal static void BeginFixed()
        {
            fixedTime += fixedDeltaTime;
            s_InFixed = true;
        }

        internal static void EndFixed() { s_InFixed = false; }

        internal static void EndFrame() { }

        internal static void MarkLevelLoad() { s_LevelLoadTime = s_Time; }

        internal static void ResetClock()
        {
            time = 0f; unscaledTime = 0f; realtimeSinceStartup = 0f; fixedTime = 0f; frameCount = 0;
            s_DeltaTime = 0f; s_FrameDeltaTime = 0f; s_UnscaledDeltaTime = 0f; s_InFixed = false; s_LevelLoadTime = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 1f / 3f; captureFramerate = 0;
        }
    }
}
