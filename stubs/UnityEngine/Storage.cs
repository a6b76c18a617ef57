// Stand-in for the Unity engine: PlayerPrefs, Application, JsonUtility and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine;

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in this dictionary for the process and are never written out; Unity's
    /// PlayerPrefs persist between runs.
    /// </summary>
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    public static void SetString(string key, string value) => values[key] = value;
    public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    static T Get<T>(string key, T d) => values.TryGetValue(key, out var v) && v is T t ? t : d;
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static void DeleteAll() => values.Clear();
}

public static class Application
{
    // GAME_DATA_PATH, else a folder of its own under the temp dir.
    public static string persistentDataPath
    {
        get
        {
            var p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
            if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "lowpoly-data");
            Directory.CreateDirectory(p);
            return p;
        }
    }
}

public static class JsonUtility
{
    // Unity's rules: fields only (public or [SerializeField]), no [NonSerialized], no engine objects, no dictionaries.
    class Resolver : DefaultContractResolver
    {
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || Nullable.GetUnderlyingType(t) != null) return false;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        protected override List<MemberInfo> GetSerializableMembers(Type type)
        {
            var list = new List<MemberInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType)));
            return list.Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
        {
            var p = base.CreateProperty(member, ms);
            p.Readable = p.Writable = true;
            p.Ignored = false;
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type type)
        {
            var c = base.CreateObjectContract(type);
            if (c.DefaultCreator == null && !type.IsAbstract && !type.IsInterface)
            {
                c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(type);
                c.DefaultCreatorNonPublic = false;
            }
            if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
            {
                c.OnSerializingCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                c.OnDeserializedCallbacks.Add((o, _) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
            }
            return c;
        }
    }

    static readonly JsonSerializerSettings settings = new JsonSerializerSettings
    {
        ContractResolver = new Resolver(),
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ObjectCreationHandling = ObjectCreationHandling.Replace,
    };

    public static string ToJson(object obj) => ToJson(obj, false);
    public static string ToJson(object obj, bool prettyPrint) =>
        obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
    public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
    public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
}
