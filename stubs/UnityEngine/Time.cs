// Stand-in for the Unity engine's Time: simulated time that EngineLoop advances by a fixed step each frame.
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime;
        internal static bool s_InFixedStep;

        public static float time { get; private set; }
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            // Real time here is the sum of the simulated steps, not the wall clock that Unity's
            // realtimeSinceStartup reads.
            realtimeSinceStartup += step;
            s_DeltaTime = step * timeScale;
            time += s_DeltaTime;
        }

        internal static void Reset()
        {
            time = realtimeSinceStartup = fixedTime = s_DeltaTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            s_InFixedStep = false;
        }
    }
}
