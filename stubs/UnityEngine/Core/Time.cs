// Stand-in for UnityEngine.Time (Unity's core module): every clock advances by the host's frames
// (StandIn.Host.Frame), so time is deterministic; deltaTime is the frame's time times timeScale.
namespace UnityEngine
{
    public class Time
    {
        private static float s_deltaTime;
        private static float s_unscaledDeltaTime;
        private static double s_time;
        private static double s_unscaledTime;
        private static double s_realtime;
        private static double s_fixedTime;
        private static double s_fixedUnscaledTime;
        private static double s_levelLoadTime;
        private static float s_smoothDeltaTime;
        private static float s_fixedUnscaledDeltaTime;
        private static float s_timeScale = 1f;
        private static float s_fixedDeltaTime = 0.02f;

        // Inside FixedUpdate deltaTime and time read the fixed step, as in Unity.
        public static bool inFixedTimeStep { get; private set; }

        public static float deltaTime => inFixedTimeStep ? s_fixedDeltaTime : s_deltaTime;

        public static float unscaledDeltaTime => inFixedTimeStep ? s_fixedUnscaledDeltaTime : s_unscaledDeltaTime;

        public static float smoothDeltaTime => s_smoothDeltaTime;

        public static float time => (float)timeAsDouble;

        public static double timeAsDouble => inFixedTimeStep ? s_fixedTime : s_time;

        public static float unscaledTime => (float)unscaledTimeAsDouble;

        public static double unscaledTimeAsDouble => inFixedTimeStep ? s_fixedUnscaledTime : s_unscaledTime;

        /// <summary>
        /// Advances by the host's frame times here, not by wall-clock time as in Unity, so it
        /// stands still while no frames are run.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_realtime;

        public static double realtimeSinceStartupAsDouble => s_realtime;

        public static float timeSinceLevelLoad => (float)timeSinceLevelLoadAsDouble;

        public static double timeSinceLevelLoadAsDouble => s_time - s_levelLoadTime;

        public static float fixedTime => (float)s_fixedTime;

        public static double fixedTimeAsDouble => s_fixedTime;

        public static float fixedUnscaledTime => (float)s_fixedUnscaledTime;

        public static double fixedUnscaledTimeAsDouble => s_fixedUnscaledTime;

        public static float fixedUnscaledDeltaTime => s_fixedUnscaledDeltaTime;

        public static float fixedDeltaTime
        {
            get => s_fixedDeltaTime;
            set => s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f;
        }

        public static float timeScale
        {
            get => s_timeScale;
            set
            {
                if (value < 0f)
                {
                    Debug.LogError("Time.timeScale cannot be negative.");
                    return;
                }
                s_timeScale = value;
            }
        }

        /// <summary>
        /// Only stored here: neither Advance nor NextFixedStep caps anything by it, while Unity
        /// limits a frame's deltaTime to this value.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static int frameCount { get; private set; }

        // ---- stand-in internals (StandIn.Host) ----

        internal static void Advance(float deltaTime)
        {
            frameCount++;
            s_unscaledDeltaTime = deltaTime;
            s_deltaTime = deltaTime * s_timeScale;
            s_unscaledTime += deltaTime;
            s_realtime += deltaTime;
            s_time += s_deltaTime;
            s_smoothDeltaTime = frameCount == 1 ? s_deltaTime : s_smoothDeltaTime + (s_deltaTime - s_smoothDeltaTime) * 0.2f;
        }

        // True while another fixed step fits before the frame's time.
        internal static bool NextFixedStep()
        {
            if (s_fixedTime + s_fixedDeltaTime > s_time + 1e-6)
            {
                inFixedTimeStep = false;
                return false;
            }
            s_fixedTime += s_fixedDeltaTime;
            s_fixedUnscaledDeltaTime = s_timeScale > 0f ? s_fixedDeltaTime / s_timeScale : s_fixedDeltaTime;
            s_fixedUnscaledTime += s_fixedUnscaledDeltaTime;
            inFixedTimeStep = true;
            return true;
        }

        internal static void EndFixedSteps() => inFixedTimeStep = false;

        internal static void MarkLevelLoad() => s_levelLoadTime = s_time;

        internal static void ResetClocks()
        {
            s_deltaTime = s_unscaledDeltaTime = s_smoothDeltaTime = s_fixedUnscaledDeltaTime = 0f;
            s_time = s_unscaledTime = s_realtime = s_fixedTime = s_fixedUnscaledTime = s_levelLoadTime = 0d;
            s_timeScale = 1f;
            s_fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            frameCount = 0;
            inFixedTimeStep = false;
        }
    }
}
