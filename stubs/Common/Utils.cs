// Replacement of the studio's shared framework: timestamps, a JsonUtility-friendly dictionary, JSON and renderer bounds.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Common.Utils
{
    public static class Misc
    {
        // Unix time now, in seconds.
        public static double GetTimeStampDouble() => (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;

        public static DateTime UnixTimeStampToDateTimeDouble(double timestamp) => DateTime.UnixEpoch.AddSeconds(timestamp);
    }

    // JsonUtility stores it as its keys and values lists.
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : ISerializationCallbackReceiver
    {
        public List<TKey> keys = new List<TKey>();
        public List<TValue> values = new List<TValue>();
        Dictionary<TKey, TValue> dict = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get => dict[key];
            set => dict[key] = value;
        }

        public bool Contains(TKey key) => dict.ContainsKey(key);

        public Dictionary<TKey, TValue> GetDict() => dict;

        public void OnBeforeSerialize()
        {
            keys = new List<TKey>(dict.Keys);
            values = new List<TValue>(dict.Values);
        }

        public void OnAfterDeserialize()
        {
            dict = new Dictionary<TKey, TValue>();
            for (int i = 0; i < keys.Count; i++)
                dict[keys[i]] = values[i];
        }
    }

    public static class JSONHelper
    {
        // Newtonsoft.Json; depth is not used.
        public static string ToJSON(object obj, int depth, bool pretty) => JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None);

        public static T Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public static class RenderersBounds
    {
        // Encloses every renderer under the object, centred relative to the object's position (its
        // callers use the centre as an offset from the object); without one, zero size at it.
        public static Bounds MaximumBounds(GameObject obj)
        {
            Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(Vector3.zero, Vector3.zero);
            Bounds bounds = renderers[0].bounds;
            foreach (Renderer renderer in renderers)
                bounds.Encapsulate(renderer.bounds);
            bounds.center -= obj.transform.position;
            return bounds;
        }
    }
}
