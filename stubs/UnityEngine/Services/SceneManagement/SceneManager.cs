// Stand-in for UnityEngine.SceneManagement: scenes that the host registers by name, each built in code; LoadScene swaps them at the start of the next frame and raises Unity's events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists in this stub; Unity's LoadSceneMode also has Additive, so the Additive
    /// branches in Load are never taken.
    /// </summary>
    public enum LoadSceneMode { Single = 0 }

    /// <summary>
    /// Unity's Scene also offers path, isLoaded, IsValid and GetRootGameObjects; this stub only
    /// answers name and buildIndex, both looked up by handle.
    /// </summary>
    public struct Scene : IEquatable<Scene>
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }

        /// <summary>Null once the scene is unloaded, as in Unity.</summary>
        public string name { get { return SceneManager.Loaded(handle)?.name; } }
        public int buildIndex { get { return SceneManager.Loaded(handle)?.buildIndex ?? -1; } }

        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal sealed class Entry { public string name; public int buildIndex; }

        private static readonly List<KeyValuePair<string, Action>> buildSettings = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<int, Entry> loaded = new Dictionary<int, Entry>();
        private static int lastHandle, activeHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            EngineHost.Resetting += Reset;
            Reset();
        }

        /// <summary>Back to an untitled scene with nothing registered and no handlers (the player starts again).</summary>
        private static void Reset()
        {
            buildSettings.Clear();
            loaded.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            activeHandle = ++lastHandle;
            loaded[activeHandle] = new Entry { name = "", buildIndex = -1 };
        }

        /// <summary>Stand-in only: adds a scene to the build settings (its build index is the order of registration) with the code that creates its objects.</summary>
        public static int Register(string name, Action build)
        {
            buildSettings.Add(new KeyValuePair<string, Action>(name, build));
            return buildSettings.Count - 1;
        }

        public static int sceneCountInBuildSettings { get { return buildSettings.Count; } }

        public static Scene GetActiveScene() { return new Scene(activeHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var index = buildSettings.FindIndex(s => s.Key == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            LoadScene(index, mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildSettings.Count)
            {
                Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + sceneBuildIndex);
                return;
            }
            EngineHost.After(1, () => Load(sceneBuildIndex, mode));
        }

        /// <summary>Unity's order: the old scene's objects get OnDisable/OnDestroy, sceneUnloaded, the new objects Awake/OnEnable, activeSceneChanged, sceneLoaded, then Start.</summary>
        private static void Load(int buildIndex, LoadSceneMode mode)
        {
            var previous = new Scene(activeHandle);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var root in EngineHost.Roots().Where(r => !r.persistent)) EngineHost.DestroyNow(root);
                foreach (var handle in loaded.Keys.ToArray())
                {
                    sceneUnloaded?.Invoke(new Scene(handle));
                    loaded.Remove(handle);
                }
                Time.levelLoadTime = Time.timeAsDouble;
            }
            var scene = new Scene(++lastHandle);
            loaded[scene.handle] = new Entry { name = buildSettings[buildIndex].Key, buildIndex = buildIndex };
            if (mode == LoadSceneMode.Single) activeHandle = scene.handle;
            // A scene's objects come from its registered code rather than a scene file, as Unity
            // would use; an exception is logged and the load goes on to raise the events.
            try { buildSettings[buildIndex].Value?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(previous, scene);
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static Entry Loaded(int handle) { return loaded.TryGetValue(handle, out var e) ? e : null; }
    }
}

namespace UnityEngine
{
    public static partial class Application
    {
        [Obsolete("Use SceneManager.GetActiveScene")]
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
    }
}
