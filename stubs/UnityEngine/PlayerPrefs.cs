// Stand-in for UnityEngine.PlayerPrefs: one JSON file (PlayerPrefs.json) under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static Store store;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // loaded lazily, again when persistentDataPath changes
        static Store S
        {
            get
            {
                string p = FilePath;
                if (store != null && p == loadedFrom) return store;
                loadedFrom = p;
                try { store = File.Exists(p) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(p), opts) : null; }
                catch (JsonException) { store = null; }
                return store ??= new Store();
            }
        }

        static void Set<T>(Dictionary<string, T> d, string key, T v)
        {
            DeleteKey(key, false);
            d[key] = v;
            Save();
        }

        static void DeleteKey(string key, bool save)
        {
            Store s = S;
            s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key);
            if (save) Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => S.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(S.ints, key, value);
        public static void SetFloat(string key, float value) => Set(S.floats, key, value);
        public static void SetString(string key, string value) => Set(S.strings, key, value ?? "");
        public static bool HasKey(string key) { Store s = S; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
        public static void DeleteKey(string key) => DeleteKey(key, true);
        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S, opts));
    }
}
