// Stand-in for the Unity engine (UnityEngine.Time): the stand-in's own clock, advanced by the host's frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            unscaledTime += delta;
            // realtimeSinceStartup advances by the step the host passes in, unlike Unity, where it
            // follows wall-clock time and does not depend on frame deltas.
            realtimeSinceStartup += delta;
            deltaTime = delta * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
