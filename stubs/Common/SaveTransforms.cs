// Replacement of the studio's save-transforms plugin: transforms saved per module as JSON, spawned back on load.
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Model;
using Common.Utils;
using UnityEngine;

public interface IVector3Index
{
    int x { get; }
    int y { get; }
    int z { get; }
}

public struct TransformData
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale;
}

public abstract class AbstractSaveTransform : MonoBehaviour
{
    public AbstractSTModule module;
    public string PrefabName;

    public abstract IVector3Index chunkIndex { get; }
}

public class SaveTransformManager : Manager
{
    public List<AbstractSTModule> modules = new List<AbstractSTModule>();
    public Transform transformsParent;
    readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    readonly List<GameObject> toActivate = new List<GameObject>();

    public override void Init()
    {
        foreach (AbstractSTModule module in modules)
            module.Init(this, transformsParent);
    }

    public void AddRuntimePrefab(GameObject prefab) { prefabs[prefab.name] = prefab; }
    public bool ContainsPrefabFor(string prefabName) => prefabs.ContainsKey(prefabName);
    public GameObject GetPrefab(string prefabName) => prefabs[prefabName];
    public AbstractSTModule GetModuleOfType(Type type) => modules.Find(m => m.GetType() == type);
    // Activates the object on the next frame (Update).
    public void EnqueueToActivate(GameObject obj) { toActivate.Add(obj); }

    public void Save()
    {
        foreach (AbstractSTModule module in modules)
        {
            List<Settings.SerializableSettings> saved = new List<Settings.SerializableSettings>();
            foreach (AbstractSaveTransform t in module.transforms)
                saved.Add(module.Save(t).ToSerializableSettings());
            module.SaveJSON(module.key, JSONHelper.ToJSON(saved, 0, false));
        }
    }

    public void Load()
    {
        foreach (AbstractSTModule module in modules)
        {
            string json = module.GetJSON(module.key);
            if (json == null)
                continue;
            foreach (Settings.SerializableSettings s in JSONHelper.Deserialize<List<Settings.SerializableSettings>>(json))
                module.Spawn(Settings.FromSerializableSettings(s));
        }
    }

    void Update()
    {
        foreach (GameObject obj in toActivate)
            obj.SetActive(true);
        toActivate.Clear();
    }
}

// The base keeps prefab name, transform and chunk index, and stores the JSON in PlayerPrefs.
public abstract class AbstractSTModule : ScriptableObject
{
    const string NAME = "Name";
    public const string INDEX_X = "IndexX";
    public const string INDEX_Y = "IndexY";
    public const string INDEX_Z = "IndexZ";

    protected SaveTransformManager stManager;
    protected Transform transformsParent;
    internal List<AbstractSaveTransform> transforms;

    public string key => string.IsNullOrEmpty(name) ? GetType().Name : name;

    // Set here, not by field initialisers, which CreateInstance may skip.
    internal void Init(SaveTransformManager manager, Transform parent)
    {
        stManager = manager;
        transformsParent = parent;
        transforms = new List<AbstractSaveTransform>();
    }

    public void Register(AbstractSaveTransform t) { transforms.Add(t); }

    public void Unregister(AbstractSaveTransform t) { transforms.Remove(t); }

    protected virtual IVector3Index GetIndex(Settings settings) => null;
    protected internal virtual string GetJSON(string key) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    protected internal virtual void SaveJSON(string key, string json) { PlayerPrefs.SetString(key, json); }

    public virtual Settings Save(AbstractSaveTransform t)
    {
        Settings settings = new Settings();
        settings.SetString(NAME, t.PrefabName);
        SetVector(settings, "Pos", t.transform.position);
        SetVector(settings, "Rot", t.transform.eulerAngles);
        SetVector(settings, "Scale", t.transform.localScale);
        IVector3Index index = t.chunkIndex;
        settings.SetInt(INDEX_X, index.x); settings.SetInt(INDEX_Y, index.y); settings.SetInt(INDEX_Z, index.z);
        return settings;
    }

    public virtual GameObject Spawn(Settings settings)
    {
        GameObject instance = Instantiate(stManager.GetPrefab(GetName(settings)));
        TransformData data = GetTransform(settings);
        instance.transform.localScale = data.scale;
        instance.transform.rotation = data.rotation;
        instance.transform.position = data.position;
        instance.transform.SetParent(transformsParent, true);
        return instance;
    }

    protected string GetName(Settings settings) => settings.GetString(NAME);

    protected TransformData GetTransform(Settings settings)
    {
        Vector3 r = GetVector(settings, "Rot");
        return new TransformData { position = GetVector(settings, "Pos"), rotation = Quaternion.Euler(r.x, r.y, r.z), scale = GetVector(settings, "Scale") };
    }

    static void SetVector(Settings s, string key, Vector3 v)
    {
        s.SetFloat(key + "X", v.x); s.SetFloat(key + "Y", v.y); s.SetFloat(key + "Z", v.z);
    }

    static Vector3 GetVector(Settings s, string key) => new Vector3(s.GetFloat(key + "X"), s.GetFloat(key + "Y"), s.GetFloat(key + "Z"));
}
