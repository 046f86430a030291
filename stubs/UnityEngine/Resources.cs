// Stand-in for UnityEngine.Resources: assets loaded by path from the folder the host sets (Resources.root), and the objects in memory.
// Files under the root: <path>.asset.json is a ScriptableObject (its JSON applied by JsonUtility.FromJsonOverwrite), <path>.txt|.json|.xml|.bytes a TextAsset,
// <path>.png|.jpg a blank Texture2D or Sprite, <path>.wav|.ogg|.mp3 a silent AudioClip, <path>.mat a Material, <path>.prefab.json a prefab (details: AssetFiles, PrefabFile).
// A path with no file loads null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static readonly Dictionary<string, List<Object>> loaded = new Dictionary<string, List<Object>>();
        private static string _root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static Resources()
        {
            EngineHost.Resetting += () => loaded.Clear();
        }

        /// <summary>Stand-in only: the folder that plays the project's Resources folders (the start sets 002_HutongGames/Resources).</summary>
        public static string root
        {
            get { return _root; }
            set { _root = value; loaded.Clear(); }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var file in Files(Normalize(path)))
            {
                if (!loaded.TryGetValue(file, out var list)) loaded[file] = list = new List<Object>();
                var asset = list.FirstOrDefault(o => o && systemTypeInstance.IsInstanceOfType(o));
                if (asset != null) return asset;
                asset = AssetFiles.Create(file, File.ReadAllBytes(file), systemTypeInstance, Load);
                if (asset == null) continue;
                list.Add(asset);
                return asset;
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest(() => Load(path)); }

        /// <summary>Forgets the assets loaded so far (a later Load reads the file again) and collects garbage; done on the next frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            EngineHost.After(1, () =>
            {
                loaded.Clear();
                GC.Collect();
                operation.isDone = true;
            });
            return operation;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.AllObjects(true).Where(type.IsInstanceOfType).ToArray(); }

        private static string Normalize(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

        /// <summary>The files under the root named like the path, whatever their extension; folder and file names match case-insensitively.</summary>
        private static IEnumerable<string> Files(string path)
        {
            var parts = path.Split('/');
            var dir = _root;
            foreach (var part in parts.Take(parts.Length - 1))
            {
                if (dir == null || !Directory.Exists(dir)) return Enumerable.Empty<string>();
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
            }
            if (dir == null || !Directory.Exists(dir) || parts[parts.Length - 1].Length == 0) return Enumerable.Empty<string>();
            return Directory.GetFiles(dir).Where(f => string.Equals(AssetFiles.BaseName(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal);
        }
    }
}
