// Stand-in for UnityEngine.PlayerPrefs: typed key/value pairs kept in PlayerPrefs.json under
// Application.persistentDataPath, read on first use and written on every change and on Save.
// EngineLoop.Reset drops the in-memory copy, so the next use reads the file again.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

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

        static Store store;

        static PlayerPrefs()
        {
            EngineLoop.ResetHooks += () => store = null;
        }

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Store Prefs
        {
            get
            {
                if (store != null) return store;
                var path = FilePath;
                store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                return store;
            }
        }

        static void Set<T>(Dictionary<string, T> map, string key, T value)
        {
            Prefs.ints.Remove(key);
            Prefs.floats.Remove(key);
            Prefs.strings.Remove(key);
            map[key] = value;
            Save();
        }

        static T Get<T>(Dictionary<string, T> map, string key, T defaultValue)
        {
            T value;
            return map.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(Prefs.ints, key, value); }
        public static void SetFloat(string key, float value) { Set(Prefs.floats, key, value); }
        public static void SetString(string key, string value) { Set(Prefs.strings, key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(Prefs.ints, key, defaultValue); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(Prefs.floats, key, defaultValue); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(Prefs.strings, key, defaultValue); }

        public static bool HasKey(string key)
        {
            return Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.floats.Remove(key);
            Prefs.strings.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        }
    }
}
