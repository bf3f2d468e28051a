// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): key/value settings kept in a JSON file (EngineHost.PrefsPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static bool _dirty;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    Load();
                }
                return _values;
            }
        }

        /// <summary>Reads the file: an object of key -> [ "int" | "float" | "string", value ].</summary>
        internal static void Load()
        {
            _values = new Dictionary<string, object>();
            _dirty = false;
            string path = EngineHost.PrefsPath;
            if (!File.Exists(path))
            {
                return;
            }
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                string kind = p.Value[0].GetString();
                JsonElement v = p.Value[1];
                switch (kind)
                {
                    case "int":
                        _values[p.Name] = v.GetInt32();
                        break;
                    case "float":
                        _values[p.Name] = v.GetSingle();
                        break;
                    default:
                        _values[p.Name] = v.GetString();
                        break;
                }
            }
        }

        internal static void Flush()
        {
            if (_dirty)
            {
                Save();
            }
        }

        /// <summary>Writes the file whole (a new file moved over the old one, so that a reader never sees half of it).</summary>
        public static void Save()
        {
            if (_values == null)
            {
                return;
            }
            using MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in _values)
                {
                    w.WriteStartArray(kv.Key);
                    switch (kv.Value)
                    {
                        case int i:
                            w.WriteStringValue("int");
                            w.WriteNumberValue(i);
                            break;
                        case float f:
                            w.WriteStringValue("float");
                            w.WriteNumberValue(f);
                            break;
                        default:
                            w.WriteStringValue("string");
                            w.WriteStringValue((string)kv.Value);
                            break;
                    }
                    w.WriteEndArray();
                }
                w.WriteEndObject();
            }
            string path = EngineHost.PrefsPath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            string temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllBytes(temp, stream.ToArray());
            // Writes a JSON file here, where Unity writes to the platform's own store, such as the
            // registry or a plist.
            File.Move(temp, path, true);
            _dirty = false;
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            _dirty = true;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                _dirty = true;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }
    }
}
