// Stand-in for Unity's Remote Settings service: key/values read from a JSON file whose path the host sets; Updated is raised on each fetch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();
        public static event UpdatedEventHandler Updated;
        public static event Action BeforeFetchFromServer;
        public static event Action<bool, bool, int> Completed;

        private static Dictionary<string, JToken> _values;
        private static string _settingsFile;

        /// <summary>Stand-in only: the JSON file (one object of key/values) that plays the server's part.</summary>
        public static string settingsFile
        {
            get { return _settingsFile; }
            set { _settingsFile = value; _values = null; }
        }

        private static Dictionary<string, JToken> values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, JToken>();
                    if (_settingsFile != null && File.Exists(_settingsFile))
                        using (var reader = new JsonTextReader(File.OpenText(_settingsFile)) { DateParseHandling = DateParseHandling.None })
                            foreach (var p in JObject.Load(reader).Properties())
                                _values[p.Name] = p.Value;
                }
                return _values;
            }
        }

        internal static void Reset()
        {
            _values = null;
        }

        internal static void FetchOnStart() { ForceUpdate(); }

        /// <summary>Reads the file again and raises the fetch events.</summary>
        public static void ForceUpdate()
        {
            // The events are raised synchronously before this returns; Unity's fetch runs in the
            // background and raises them later.
            BeforeFetchFromServer?.Invoke();
            _values = null;
            var ok = _settingsFile != null && File.Exists(_settingsFile);
            // The second argument, which Unity calls settingsChanged, is true whenever the file
            // exists, even if no value differs from before.
            Completed?.Invoke(ok, ok, ok ? 200 : 0);
            Updated?.Invoke();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) { return (int)GetLong(key, defaultValue); }

        public static long GetLong(string key, long defaultValue = 0)
        {
            if (!values.TryGetValue(key, out var v)) return defaultValue;
            if (v.Type == JTokenType.Integer) return (long)v;
            if (v.Type == JTokenType.Float) return (long)(double)v;
            return long.TryParse(Text(v), NumberStyles.Integer, CultureInfo.InvariantCulture, out var p) ? p : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            if (!values.TryGetValue(key, out var v)) return defaultValue;
            if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) return (float)v;
            return float.TryParse(Text(v), NumberStyles.Float, CultureInfo.InvariantCulture, out var p) ? p : defaultValue;
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            if (!values.TryGetValue(key, out var v)) return defaultValue;
            if (v.Type == JTokenType.Boolean) return (bool)v;
            if (v.Type == JTokenType.Integer || v.Type == JTokenType.Float) return (double)v != 0;
            return bool.TryParse(Text(v), out var p) ? p : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var v) ? Text(v) : defaultValue;
        }

        private static string Text(JToken v) { return v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None); }
    }
}
