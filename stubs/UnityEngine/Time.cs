// Stand-in for UnityEngine.Time: the clock that the player loop advances by a fixed deltaTime each frame.
namespace UnityEngine
{
    public static class Time
    {
        private static double _time, _unscaled;
        private static float _delta, _unscaledDelta;

        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float time { get { return (float)_time; } }
        public static double timeAsDouble { get { return _time; } }
        public static double unscaledTimeAsDouble { get { return _unscaled; } }
        public static float deltaTime { get { return _delta; } }
        public static float unscaledDeltaTime { get { return _unscaledDelta; } }
        /// <summary>
        /// Unity smooths this value over recent frames; this stub returns the current frame's
        /// deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return _delta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// This is the sum of the advanced frame steps, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)_unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(_time - levelLoadTime); } }
        internal static double levelLoadTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            _unscaledDelta = dt;
            _delta = dt * timeScale;
            _unscaled += dt;
            _time += _delta;
        }

        internal static void Reset()
        {
            _time = _unscaled = levelLoadTime = 0;
            _delta = _unscaledDelta = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
