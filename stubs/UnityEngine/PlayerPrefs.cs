// Stand-in for the Unity engine: PlayerPrefs, kept in the JSON file playerprefs.json (key: integer, float or
// string) in the folder that the environment variable PLAYERPREFS_DIR names (default: the user's local
// application data folder, "game-player"). Written at the end of each frame that changed it and on Save.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static bool dirty;

        public static string FilePath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PLAYERPREFS_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-player");
                return Path.Combine(dir, "playerprefs.json");
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                loadedFrom = FilePath;
                if (File.Exists(loadedFrom))
                    foreach (var p in JObject.Parse(File.ReadAllText(loadedFrom)).Properties())
                        values[p.Name] = p.Value.Type == JTokenType.Integer ? (object)p.Value.Value<int>()
                            : p.Value.Type == JTokenType.Float ? p.Value.Value<float>() : (object)p.Value.Value<string>();
                return values;
            }
        }

        /// <summary>Stand-in control: forgets the values in memory, so the next read loads the file again.</summary>
        public static void Reload()
        {
            values = null;
            dirty = false;
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            dirty = true;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) dirty = true; }
        public static void DeleteAll() { Values.Clear(); dirty = true; }

        public static void Save()
        {
            dirty = true;
            Flush();
        }

        internal static void Flush()
        {
            if (!dirty || values == null) return;
            dirty = false;
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
