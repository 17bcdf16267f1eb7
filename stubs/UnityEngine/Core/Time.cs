// Stand-in for Unity's UnityEngine.Time: all clocks are driven by EngineLoop.Step, never by the wall clock.
namespace UnityEngine
{
    /// <summary>
    /// Sums the steps given to Advance into the clocks, so realtimeSinceStartup is not real elapsed
    /// time; Reset restores all start values.
    /// </summary>
    public static class Time
    {
        static float scaledDelta, unscaledDelta;
        internal static bool inFixed;

        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get { return unscaledDelta; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDelta = dt;
            scaledDelta = dt * timeScale;
            unscaledTime += dt;
            time += scaledDelta;
            timeSinceLevelLoad += scaledDelta;
        }

        internal static void Reset()
        {
            time = unscaledTime = timeSinceLevelLoad = scaledDelta = unscaledDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixed = false;
        }
    }
}
