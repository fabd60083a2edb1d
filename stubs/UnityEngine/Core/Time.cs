// Stand-in for UnityEngine.Time: the clock the core's frame loop advances (60 frames a second, fixed steps,
// timeScale); inside FixedUpdate deltaTime and time read the fixed step's values as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static double frameTime;
        internal static float frameDelta;
        internal static double fixedTimeValue;
        internal static double levelLoadTime;
        internal static bool inFixedStep;
        private static float scale = 1f;
        private static float fixedDelta = 0.02f;

        internal static void Reset()
        {
            frameTime = 0f;
            frameDelta = 0f;
            fixedTimeValue = 0f;
            levelLoadTime = 0f;
            inFixedStep = false;
            scale = 1f;
            fixedDelta = 0.02f;
            maximumDeltaTime = 1f / 3f;
            unscaledTimeValue = 0;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDelta : frameDelta; }
        }

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeValue : frameTime); }
        }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value < 0.0001f ? 0.0001f : value; }
        }

        public static float fixedUnscaledDeltaTime
        {
            get { return scale > 0f ? fixedDelta / scale : fixedDelta; }
        }

        public static float unscaledDeltaTime { get; internal set; }

        internal static double unscaledTimeValue;

        public static float unscaledTime
        {
            get { return (float)unscaledTimeValue; }
        }

        /// <summary>
        /// Reads the same frame-advanced clock as unscaledTime, so its value stays fixed within a
        /// frame, unlike Unity, where realtimeSinceStartup reads the real clock and moves between
        /// calls in one frame.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)unscaledTimeValue; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)((inFixedStep ? fixedTimeValue : frameTime) - levelLoadTime); }
        }

        public static int frameCount { get; internal set; }

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

    }
}
