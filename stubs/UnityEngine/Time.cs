// Stand-in for the Unity engine: Time, the clock that StandInEngine.Frame advances.
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds of the current frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get; internal set; }

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get; private set; }

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; }

        public static float fixedDeltaTime { get; set; }

        internal static void BeginFrame(float unscaledDeltaTime)
        {
            frameCount++;
            // Uncapped here; Unity caps deltaTime at Time.maximumDeltaTime.
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            time = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
