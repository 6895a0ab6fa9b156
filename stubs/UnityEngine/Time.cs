// Stand-in for Unity's UnityEngine.Time (engine host, not rebuilt): clocks advanced by EngineLoop.Step, scaled by timeScale as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        internal static float frameDelta;
        internal static bool inFixedStep;

        public static float time { get; private set; }
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal const float maximumDeltaTime = 0.3333333f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            // Only negative values are rejected here; Unity also rejects values above 100, as the
            // message says.
            set { if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; } scale = value; }
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = System.Math.Min(dt, maximumDeltaTime) * scale;
            time += frameDelta;
        }

        internal static void Reset()
        {
            scale = 1f; time = 0f; frameDelta = 0f; inFixedStep = false;
            unscaledDeltaTime = 0f; unscaledTime = 0f; frameCount = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
