// Stand-in for UnityEngine.PlayerPrefs: kept in memory and saved as JSON to Application.persistentDataPath/PlayerPrefs.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null) Load();
                return s_Values;
            }
        }

        // File form: {"ints":{"key":1}, "floats":{"key":1.5}, "strings":{"key":"text"}}
        static void Load()
        {
            s_Values = new Dictionary<string, object>();
            string path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                JObject root = JObject.Parse(File.ReadAllText(path));
                foreach (JProperty p in Section(root, "ints")) s_Values[p.Name] = (int)p.Value;
                foreach (JProperty p in Section(root, "floats")) s_Values[p.Name] = (float)p.Value;
                foreach (JProperty p in Section(root, "strings")) s_Values[p.Name] = (string)p.Value;
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message);
            }
        }

        static IEnumerable<JProperty> Section(JObject root, string name)
        {
            JObject o = root[name] as JObject;
            return o != null ? o.Properties() : new JProperty[0];
        }

        /// <summary>Forgets unsaved values and reads the file again (EngineHost.Reset, or after persistentDataPath changes).</summary>
        public static void Reload() { s_Values = null; }

        /// <summary>
        /// Only this call writes the file, and nothing saves on quit. Unity, by contrast, writes
        /// preferences to disk when the application quits. Values set here without calling Save are
        /// lost on Reload or exit.
        /// </summary>
        public static void Save()
        {
            JObject ints = new JObject(), floats = new JObject(), strings = new JObject();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                if (kv.Value is int i) ints[kv.Key] = i;
                else if (kv.Value is float f) floats[kv.Key] = f;
                else strings[kv.Key] = (string)kv.Value;
            }
            JObject root = new JObject { ["ints"] = ints, ["floats"] = floats, ["strings"] = strings };
            File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
        }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
    }
}
