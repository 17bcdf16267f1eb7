// Stand-in for Unity's UnityEngine.PlayerPrefs: kept in Application.persistentDataPath/playerprefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Holds prefs in a dictionary read once from a JSON file, each value tagged int, float or
    /// string; every set rewrites the file, where Unity writes by default on quit or Save.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, object> Data
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return cache;
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonProperty v = p.Value.EnumerateObject().First();
                    cache[p.Name] = v.Name == "int" ? v.Value.GetInt32() : v.Name == "float" ? v.Value.GetSingle() : (object)v.Value.GetString();
                }
                return cache;
            }
        }

        static void Set(string key, object value)
        {
            Data[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var file = Data.ToDictionary(p => p.Key, p => new Dictionary<string, object> { { p.Value is int ? "int" : p.Value is float ? "float" : "string", p.Value } });
            File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void DeleteAll() { Data.Clear(); Save(); }
    }
}
