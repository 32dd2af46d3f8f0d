// Stand-in for UnityEngine.Time (Unity's engine is not available here): time comes from the
// simulated frames that Engine.Step runs, never from the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        static float frameDeltaTime;
        internal static bool inFixedStep;

        public static float time { get; private set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDeltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        public static float timeSinceLevelLoad { get; internal set; }

        public static float realtimeSinceStartup { get; private set; }

        public static int frameCount { get; private set; }

        internal static void Advance(float frameLength)
        {
            frameCount++;
            frameDeltaTime = frameLength * timeScale;
            time += frameDeltaTime;
            timeSinceLevelLoad += frameDeltaTime;
            // Unscaled frame lengths add up here, while Unity reads realtimeSinceStartup from the
            // real clock.
            realtimeSinceStartup += frameLength;
        }

        internal static void Reset()
        {
            time = 0f;
            frameDeltaTime = 0f;
            timeScale = 1f;
            timeSinceLevelLoad = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            inFixedStep = false;
        }
    }
}
