// Stand-in for UnityEngine's bundle cache (Caching, Cache, CachedAssetBundle, Hash128): downloaded bundle versions kept as <cache>/<bundle name>/<hash>/__data under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Hash128 : IEquatable<Hash128>
    {
        private readonly uint u0, u1, u2, u3;

        public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }

        /// <summary>Reads up to 32 hex digits, each word's bytes low first, as ToString writes them.</summary>
        public static Hash128 Parse(string hashString)
        {
            var hex = (hashString ?? "").PadRight(32, '0');
            var words = new uint[4];
            for (var i = 0; i < 16; i++)
            {
                byte.TryParse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b);
                words[i / 4] |= (uint)b << (8 * (i % 4));
            }
            return new Hash128(words[0], words[1], words[2], words[3]);
        }

        public override string ToString()
        {
            var text = new StringBuilder(32);
            foreach (var w in new[] { u0, u1, u2, u3 })
                for (var i = 0; i < 4; i++) text.Append(((w >> (8 * i)) & 0xFF).ToString("x2", CultureInfo.InvariantCulture));
            return text.ToString();
        }

        public bool Equals(Hash128 other) { return u0 == other.u0 && u1 == other.u1 && u2 == other.u2 && u3 == other.u3; }
        public override bool Equals(object obj) { return obj is Hash128 h && Equals(h); }
        public override int GetHashCode() { return (int)(u0 ^ u1 * 31 ^ u2 * 961 ^ u3 * 29791); }
    }

    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
        public string name { get; set; }
        public Hash128 hash { get; set; }
    }

    public struct Cache : IEquatable<Cache>
    {
        private readonly string _path;
        internal Cache(string path) { _path = path; }

        public string path { get { return _path; } }
        public bool valid { get { return _path != null && Directory.Exists(_path); } }

        /// <summary>Seconds a bundle version may stay unused before the cache deletes it (at most 150 days).</summary>
        public int expirationDelay
        {
            // Every Cache here reads and writes the single static Caching.expirationDelay, whereas
            // in Unity each cache keeps its own delay.
            get { return Caching.expirationDelay; }
            set { Caching.expirationDelay = Mathf.Clamp(value, 1, Caching.MaxExpirationDelay); }
        }

        public bool Equals(Cache other) { return _path == other._path; }
        public override bool Equals(object obj) { return obj is Cache c && Equals(c); }
        public override int GetHashCode() { return _path?.GetHashCode() ?? 0; }
    }

    public static class Caching
    {
        internal const int MaxExpirationDelay = 12960000;
        internal static int expirationDelay = MaxExpirationDelay;
        private static readonly object gate = new object();

        private static string root { get { return Path.Combine(Application.persistentDataPath, "UnityCache", "Shared"); } }

        /// <summary>
        /// This is fixed at 1 in this stub, which has no way to add caches, while Unity counts the
        /// caches in its list, including those added with Caching.AddCache.
        /// </summary>
        public static int cacheCount { get { return 1; } }

        public static Cache GetCacheAt(int cacheIndex)
        {
            if (cacheIndex != 0) throw new ArgumentException("Cache index " + cacheIndex + " is out of bounds.");
            Directory.CreateDirectory(root);
            return new Cache(root);
        }

        public static bool IsVersionCached(CachedAssetBundle cachedBundle)
        {
            lock (gate)
            {
                Expire();
                return File.Exists(DataFile(cachedBundle.name, cachedBundle.hash));
            }
        }

        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            lock (gate)
            {
                Expire();
                outCachedVersions.Clear();
                var dir = Path.Combine(root, Key(assetBundleName));
                if (!Directory.Exists(dir)) return;
                outCachedVersions.AddRange(Directory.GetDirectories(dir).Where(d => File.Exists(Path.Combine(d, "__data")))
                    .Select(d => Hash128.Parse(Path.GetFileName(d))));
            }
        }

        /// <summary>The cache's name for a bundle: the last part of its URL or path, without a query.</summary>
        internal static string Key(string nameOrUrl)
        {
            var name = (nameOrUrl ?? "").Split('?', '#')[0].TrimEnd('/');
            return name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }

        private static string DataFile(string name, Hash128 hash) { return Path.Combine(root, Key(name), hash.ToString(), "__data"); }

        /// <summary>A kept version's bytes (marking it used), or null.</summary>
        internal static byte[] Read(string name, Hash128 hash)
        {
            lock (gate)
            {
                Expire();
                var file = DataFile(name, hash);
                if (!File.Exists(file)) return null;
                Directory.SetLastWriteTimeUtc(Path.GetDirectoryName(file), DateTime.UtcNow);
                return File.ReadAllBytes(file);
            }
        }

        internal static void Store(string name, Hash128 hash, byte[] bytes)
        {
            lock (gate)
            {
                var file = DataFile(name, hash);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, bytes);
                Directory.SetLastWriteTimeUtc(Path.GetDirectoryName(file), DateTime.UtcNow);
            }
        }

        /// <summary>Deletes the versions unused for longer than the expiration delay.</summary>
        private static void Expire()
        {
            if (!Directory.Exists(root)) return;
            var oldest = DateTime.UtcNow.AddSeconds(-expirationDelay);
            foreach (var version in Directory.GetDirectories(root).SelectMany(Directory.GetDirectories))
                if (Directory.GetLastWriteTimeUtc(version) < oldest) Directory.Delete(version, true);
        }
    }
}
