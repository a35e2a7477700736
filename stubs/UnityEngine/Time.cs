// Stand-in of the Unity engine (UnityEngine): Time, driven by the frame loop with a fixed step, so runs repeat exactly.
namespace UnityEngine
{
    public static class Time
    {
        internal static double t, ut;   // scaled and unscaled time since start
        static float dt, udt, scale = 1f;
        static int frames;

        public static float time => (float)t;
        public static float deltaTime => dt;
        public static float smoothDeltaTime => dt;
        public static float unscaledDeltaTime => udt;
        public static float unscaledTime => (float)ut;
        /// Unscaled time accumulated by the frame loop (not the wall clock).
        public static float realtimeSinceStartup => (float)ut;
        public static int frameCount => frames;
        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }

        internal static void Advance(float step)
        {
            frames++;
            udt = step;
            dt = step * scale;
            ut += udt;
            t += dt;
        }

        internal static void Clear() { t = ut = 0; dt = udt = 0; scale = 1f; frames = 0; }
    }
}
