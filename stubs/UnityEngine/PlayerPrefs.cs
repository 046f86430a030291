// Stand-in for UnityEngine.PlayerPrefs: int, float and string values kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store store
        {
            get
            {
                if (_store == null)
                    _store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                return _store;
            }
        }

        internal static void Reload() { _store = null; }

        public static bool HasKey(string key) { return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return store.ints.TryGetValue(key, out var v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return store.floats.TryGetValue(key, out var v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return store.strings.TryGetValue(key, out var v) ? v : defaultValue; }

        /// <summary>
        /// Each setter, like DeleteKey and DeleteAll, writes the whole file at once; Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { DeleteKey(key, false); store.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { DeleteKey(key, false); store.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { DeleteKey(key, false); store.strings[key] = value; Save(); }

        public static void DeleteKey(string key) { DeleteKey(key, true); }

        private static void DeleteKey(string key, bool save)
        {
            var removed = store.ints.Remove(key) | store.floats.Remove(key) | store.strings.Remove(key);
            if (removed && save) Save();
        }

        public static void DeleteAll()
        {
            _store = new Store();
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(store)); }
    }
}
