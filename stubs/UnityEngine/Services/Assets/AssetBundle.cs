// Stand-in for UnityEngine.AssetBundle: a bundle file is a zip whose entries are its assets by path (what each kind of entry gives: see AssetFiles); assets are made when first loaded.
// A bundle shipped as plain files is the folder <file>.bundle beside where the file would be (the storage server's convention): its files by relative path.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();
        private readonly Dictionary<string, KeyValuePair<string, byte[]>> entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
        private readonly Dictionary<string, List<Object>> made = new Dictionary<string, List<Object>>();

        static AssetBundle()
        {
            EngineHost.Resetting += () => { foreach (var b in loadedBundles.ToArray()) b.Unload(true); };
        }

        /// <summary>A bundle made with new has nothing loaded behind it, so it equals null, as in Unity.</summary>
        public AssetBundle() { destroyed = true; }

        private AssetBundle(string name, Dictionary<string, KeyValuePair<string, byte[]>> entries)
        {
            this.name = name;
            this.entries = entries;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                if (Directory.Exists(path + ".bundle")) return FromFolder(path + ".bundle", Path.GetFileName(path));
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(path), 0, Path.GetFileName(path));
        }

        private static AssetBundle FromFolder(string folder, string name)
        {
            var entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                var path = Path.GetRelativePath(folder, file).Replace('\\', '/');
                entries[path.ToLowerInvariant()] = new KeyValuePair<string, byte[]>(path, File.ReadAllBytes(file));
            }
            return Loaded(name, entries);
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loadedBundles.ToArray(); }

        /// <summary>Reads a bundle; null (with the engine's error) when it is no zip, fails its CRC-32 (0: not checked) or is loaded already.</summary>
        internal static AssetBundle FromBytes(byte[] bytes, uint crc, string name)
        {
            if (crc != 0 && Crc32(bytes) != crc)
            {
                Debug.LogError("CRC Mismatch. Provided " + crc.ToString("x") + ", calculated " + Crc32(bytes).ToString("x") + " from data. Will not load AssetBundle '" + name + "'");
                return null;
            }
            var entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries.Where(e => !e.FullName.EndsWith("/")))
                        using (var data = new MemoryStream())
                        {
                            using (var s = entry.Open()) s.CopyTo(data);
                            entries[entry.FullName.ToLowerInvariant()] = new KeyValuePair<string, byte[]>(entry.FullName, data.ToArray());
                        }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Unable to read header from archive file: " + name);
                return null;
            }
            return Loaded(name, entries);
        }

        private static AssetBundle Loaded(string name, Dictionary<string, KeyValuePair<string, byte[]>> entries)
        {
            if (name.Length > 0 && loadedBundles.Any(b => b.name == name))
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle(name, entries);
            loadedBundles.Add(bundle);
            return bundle;
        }

        /// <summary>The assets' paths in lower case, as Unity lists them.</summary>
        public string[] GetAllAssetNames() { return entries.Keys.ToArray(); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>By full path or by file name (with or without extension), case-insensitive; null when no entry gives that type.</summary>
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (destroyed) return null;
            var key = name.ToLowerInvariant();
            foreach (var path in entries.Keys.Where(p => p == key || Path.GetFileName(p) == key || AssetFiles.BaseName(p) == key))
            {
                if (!made.TryGetValue(path, out var list)) made[path] = list = new List<Object>();
                var found = list.FirstOrDefault(o => o && type.IsInstanceOfType(o)) ?? AssetFiles.Create(entries[path].Key, entries[path].Value, type, LoadAsset);
                if (found == null) continue;
                if (!list.Contains(found)) list.Add(found);
                return found;
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest(() => LoadAsset(name, type)); }

        /// <summary>Frees the bundle (it then equals null); with true the assets made from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loadedBundles.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var asset in made.Values.SelectMany(l => l)) DestroyImmediate(asset);
            made.Clear();
            destroyed = true;
        }

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return ~crc;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private Func<Object> load;
        private Object result;

        /// <summary>Loads on the next frame; reading asset before then loads at once, as Unity does.</summary>
        internal ResourceRequest(Func<Object> load)
        {
            this.load = load;
            EngineHost.After(1, Finish);
        }

        public Object asset { get { Finish(); return result; } }

        private void Finish()
        {
            if (load == null) return;
            var l = load;
            load = null;
            result = l();
            isDone = true;
        }
    }

    public class AssetBundleRequest : ResourceRequest
    {
        internal AssetBundleRequest(Func<Object> load) : base(load) { }
    }
}
