// Stand-in for UnityEngine.Time: game time advanced by EngineLoop, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        /// <summary>Game time since the last scene loaded on its own (not additively) finished loading.</summary>
        public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }

        static float levelLoadTime;

        static Time()
        {
            SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (mode == SceneManagement.LoadSceneMode.Single) levelLoadTime = time;
            };
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            levelLoadTime = 0f;
        }
    }
}
