// Stand-in for the Unity engine's PlayerPrefs; not the real engine. Kept in memory, read from and saved to
// EngineLoop.DataRoot/playerprefs.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Only int and string values can be read or written here, although the store also holds
    /// floats; Unity's PlayerPrefs also has GetFloat, SetFloat, HasKey and DeleteKey.
    /// </summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store sStore;
        private static string sPath;

        private static string FilePath => Path.Combine(EngineLoop.DataRoot, "playerprefs.json");

        /// <summary>Loaded on first use and again whenever DataRoot changed.</summary>
        private static Store S
        {
            get
            {
                string path = FilePath;
                if (sStore == null || sPath != path)
                {
                    sPath = path;
                    sStore = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                }
                return sStore;
            }
        }

        /// <summary>Stand-in only (EngineLoop.Reset): drops unsaved values; the file is read again on next use.</summary>
        internal static void Reload() { sStore = null; }

        private static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; }
        public static void DeleteAll() { sStore = new Store(); sPath = FilePath; }

        public static void Save()
        {
            Store s = S;
            Directory.CreateDirectory(EngineLoop.DataRoot);
            File.WriteAllText(sPath, JsonSerializer.Serialize(s));
        }
    }
}
