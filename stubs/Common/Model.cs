// Replacement of the studio's shared framework: typed settings by key and the model description.
using System;
using System.Collections.Generic;

namespace Common.Model
{
    // Float, int and string values by key; a missing key gives the default.
    public class Settings
    {
        // Parallel key/value lists, for JSON.
        [Serializable]
        public class SerializableSettings
        {
            public List<string> floatKeys = new List<string>();
            public List<float> floatValues = new List<float>();
            public List<string> intKeys = new List<string>();
            public List<int> intValues = new List<int>();
            public List<string> stringKeys = new List<string>();
            public List<string> stringValues = new List<string>();
        }

        protected Dictionary<string, float> floats = new Dictionary<string, float>();
        protected Dictionary<string, int> ints = new Dictionary<string, int>();
        protected Dictionary<string, string> strings = new Dictionary<string, string>();

        public float GetFloat(string key, float defaultValue = 0) => floats.TryGetValue(key, out float v) ? v : defaultValue;
        public void SetFloat(string key, float value) { floats[key] = value; }
        public int GetInt(string key) => ints.TryGetValue(key, out int v) ? v : 0;
        public void SetInt(string key, int value) { ints[key] = value; }
        public string GetString(string key) => strings.TryGetValue(key, out string v) ? v : null;
        public void SetString(string key, string value) { strings[key] = value; }
        public bool HasString(string key) => strings.ContainsKey(key);

        public SerializableSettings ToSerializableSettings()
        {
            SerializableSettings s = new SerializableSettings();
            s.floatKeys.AddRange(floats.Keys); s.floatValues.AddRange(floats.Values);
            s.intKeys.AddRange(ints.Keys); s.intValues.AddRange(ints.Values);
            s.stringKeys.AddRange(strings.Keys); s.stringValues.AddRange(strings.Values);
            return s;
        }

        public static Settings FromSerializableSettings(SerializableSettings s)
        {
            Settings settings = new Settings();
            Fill(settings.floats, s.floatKeys, s.floatValues);
            Fill(settings.ints, s.intKeys, s.intValues);
            Fill(settings.strings, s.stringKeys, s.stringValues);
            return settings;
        }

        // Copies every value of other over this one's.
        public void AppendSettingsFrom(Settings other)
        {
            Copy(other.floats, floats);
            Copy(other.ints, ints);
            Copy(other.strings, strings);
        }

        static void Copy<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            foreach (KeyValuePair<string, T> entry in from)
                to[entry.Key] = entry.Value;
        }

        static void Fill<T>(Dictionary<string, T> to, List<string> keys, List<T> values)
        {
            for (int i = 0; i < keys.Count; i++)
                to[keys[i]] = values[i];
        }
    }

    // The keys a model module reads, with their defaults.
    public class ModelDescription
    {
        internal readonly Dictionary<string, float> defaults = new Dictionary<string, float>();

        public void AddDescription(string key, float defaultValue) { defaults[key] = defaultValue; }
    }
}
