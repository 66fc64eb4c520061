// Stand-in for UnityEngine.PlayerPrefs: key/value preferences kept in
// <persistentDataPath>/PlayerPrefs.json, written on every Set, reloaded when the path changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_Path;
        static Dictionary<string, object> s_Values;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (s_Values == null || path != s_Path)
                {
                    s_Path = path;
                    s_Values = Load(path);
                }
                return s_Values;
            }
        }

        // The file holds {"key": {"int": 1}} / {"float": 1.5} / {"string": "x"} so each value keeps its type.
        static Dictionary<string, object> Load(string path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(path)) return values;
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return values;
            }
            using (doc)
            {
                foreach (JsonProperty entry in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty typed in entry.Value.EnumerateObject())
                    {
                        if (typed.Name == "int") values[entry.Name] = typed.Value.GetInt32();
                        else if (typed.Name == "float") values[entry.Name] = typed.Value.GetSingle();
                        else if (typed.Name == "string") values[entry.Name] = typed.Value.GetString();
                    }
                }
            }
            return values;
        }

        static void Write()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
                {
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, object> pair in s_Values)
                    {
                        writer.WriteStartObject(pair.Key);
                        if (pair.Value is int i) writer.WriteNumber("int", i);
                        else if (pair.Value is float f) writer.WriteNumber("float", f);
                        else writer.WriteString("string", (string)pair.Value);
                        writer.WriteEndObject();
                    }
                    writer.WriteEndObject();
                }
                File.WriteAllBytes(s_Path, stream.ToArray());
            }
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Each Set rewrites the whole file at once; Unity keeps changes in memory and writes
            // them on Save or when the application quits.
            Write();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        // HOST: forget the cached values (PlayerLoop.Reset).
        internal static void ClearCache()
        {
            s_Values = null;
            s_Path = null;
        }
    }
}
