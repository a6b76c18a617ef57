// Stand-in for the Unity engine: objects, components, transforms, coroutines and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    internal bool destroyed;
    string _name;
    public virtual string name { get => _name; set => _name = value; }

    // A destroyed object equals null, like Unity.
    public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    internal static object New(Type t) =>
        t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        if (original is GameObject g) return (T)(Object)Engine.Copy(g, parent, map);
        if (original is Component c) { Engine.Copy(c.go, parent, map); return (T)map[c]; }
        // Any other Object is copied with a shallow MemberwiseClone, so the copy shares its lists,
        // arrays and other reference fields with the original. Unity's Instantiate copies the
        // serialized data instead.
        var o = (Object)original.MemberwiseClone();
        o.name = original.name + "(Clone)";
        return (T)o;
    }

    /// <summary>
    /// Destruction happens at once here: OnDisable and OnDestroy run, and the object reads as null
    /// as soon as this call returns. Unity's Destroy waits until the end of the current frame. A
    /// Transform is silently left alone, where Unity logs an error. Any other Object, such as a
    /// ScriptableObject, is only marked destroyed, without the OnDisable and OnDestroy calls that
    /// Unity makes.
    /// </summary>
    public static void Destroy(Object obj)
    {
        if (obj is null || obj.destroyed) return;
        if (obj is GameObject g) { g.transform._parent?.children.Remove(g.transform); Engine.Kill(g); }
        else if (obj is Component c) { if (c is Transform) return; Engine.Finish(c); c.go.comps.Remove(c); }
        else obj.destroyed = true;
    }

    public static T[] FindObjectsOfType<T>() where T : Object => Engine.Active().SelectMany(g => g.comps).OfType<T>().ToArray();
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject
    {
        var s = (T)New(typeof(T));
        s.name = "";
        Engine.Call(s, "Awake");
        Engine.Call(s, "OnEnable");
        return s;
    }
}

public class Component : Object
{
    internal GameObject go;
    internal bool awoke, started;
    internal int addedFrame;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    bool _enabled = true;
    public bool enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;
            _enabled = value;
            if (awoke && go.Live && go.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        var co = new Coroutine { owner = this, frame = Time.frameCount };
        co.stack.Push(routine);
        if (co.Run()) Engine.routines.Add(co);
        return co;
    }
    public void StopCoroutine(Coroutine routine) { if (routine == null) return; routine.done = true; Engine.routines.Remove(routine); }
    public void StopAllCoroutines() { foreach (var c in Engine.routines.Where(c => c.owner == this).ToList()) StopCoroutine(c); }
}

public class YieldInstruction { }
/// <summary>
/// Yielding this is handled like yielding null, because Coroutine.Run waits only on nested
/// Coroutines. The routine resumes in the next Step, after Update, whereas Unity resumes it at the
/// end of the same frame.
/// </summary>
public sealed class WaitForEndOfFrame : YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal Stack<IEnumerator> stack = new();
    internal int frame;
    internal bool done;
    Coroutine waitFor;

    // Runs to the next yield; false once finished. Nested IEnumerators run as sub-coroutines.
    internal bool Run()
    {
        if (waitFor is { done: false }) return true;
        while (stack.Count > 0)
        {
            var top = stack.Peek();
            if (!top.MoveNext()) { stack.Pop(); continue; }
            if (top.Current is IEnumerator sub) { stack.Push(sub); continue; }
            waitFor = top.Current as Coroutine;
            return true;
        }
        return !(done = true);
    }
}

public enum PrimitiveType { Cube }

public sealed class GameObject : Object
{
    internal List<Component> comps = new();
    internal bool hold, active = true;
    public int layer;

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        comps.Add(new Transform { go = this });
        Engine.objects.Add(this);
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => (Transform)comps[0];
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform._parent == null || transform._parent.go.activeInHierarchy);
    // In the scene: not destroyed and not under a prefab.
    internal bool Live { get { var t = transform; while (t._parent != null) t = t._parent; return !destroyed && !t.go.hold; } }

    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var g = new GameObject(type.ToString());
        g.AddComponent<MeshFilter>().mesh = Mesh.Cube();
        g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        g.AddComponent<BoxCollider>();
        return g;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return SwapTransform();
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.type) == null) AddComponent(r.type);
        var c = (Component)New(type);
        c.go = this;
        c.addedFrame = Time.frameCount;
        comps.Add(c);
        if (Live && activeInHierarchy) Engine.Awake(c);
        return c;
    }

    // AddComponent<RectTransform>() replaces the plain Transform.
    Transform SwapTransform()
    {
        var old = transform;
        if (old is RectTransform) return old;
        var r = new RectTransform { go = this, lp = old.lp, lr = old.lr, ls = old.ls, _parent = old._parent, children = old.children };
        foreach (var ch in r.children) ch._parent = r;
        if (r._parent != null) r._parent.children[r._parent.children.IndexOf(old)] = r;
        return (Transform)(comps[0] = r);
    }

    public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public T GetComponentInParent<T>()
    {
        for (var t = transform; t != null; t = t._parent) if (t.go.GetComponent<T>() is T c) return c;
        return default;
    }
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        void Collect(GameObject g) { if (!includeInactive && !g.activeInHierarchy) return; list.AddRange(g.comps.OfType<T>()); g.transform.children.ForEach(c => Collect(c.go)); }
        Collect(this);
        return list.ToArray();
    }

    public void SetActive(bool value)
    {
        if (value == active) return;
        bool on = Live && activeInHierarchy;
        active = value;
        if (on) Engine.Each(this, c => { if (c.awoke && c is Behaviour { enabled: true }) Engine.Call(c, "OnDisable"); (c as MonoBehaviour)?.StopAllCoroutines(); });
        if (!Live || !activeInHierarchy) return;
        Engine.Each(this, c => { if (c.awoke && c is Behaviour { enabled: true }) Engine.Call(c, "OnEnable"); });
        Wake();
    }

    // Awake (and OnEnable) for the components not yet awake, once live and active.
    internal void Wake()
    {
        if (!Live || !activeInHierarchy) return;
        foreach (var c in comps.ToArray()) if (!c.awoke && !c.destroyed) Engine.Awake(c);
        foreach (var ch in transform.children.ToArray()) ch.go.Wake();
    }
}

public class Transform : Component
{
    internal Transform _parent;
    internal List<Transform> children = new();
    internal Vector3 lp, ls = Vector3.one;
    internal Quaternion lr = Quaternion.identity;

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Vector3 position { get => _parent == null ? lp : _parent.TransformPoint(lp); set => lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
    public Quaternion rotation { get => _parent == null ? lr : _parent.rotation * lr; set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
    public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Transform parent { get => _parent; set => SetParent(value); }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 wp = position, ws = lossyScale, ps = p == null ? Vector3.one : p.lossyScale;
        var wr = rotation;
        _parent?.children.Remove(this);
        (_parent = p)?.children.Add(this);
        if (worldPositionStays) { position = wp; rotation = wr; ls = new(ws.x / ps.x, ws.y / ps.y, ws.z / ps.z); }
        go.Wake();
    }

    public Vector3 TransformPoint(Vector3 p) { var l = lp + lr * Vector3.Scale(ls, p); return _parent == null ? l : _parent.TransformPoint(l); }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        var l = Quaternion.Inverse(lr) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - lp);
        return new(l.x / ls.x, l.y / ls.y, l.z / ls.z);
    }
    public void Rotate(float x, float y, float z) => lr *= Quaternion.Euler(x, y, z);
    public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position);
    /// <summary>
    /// For a root object, this method and SetAsFirstSibling do nothing, while Unity reorders the
    /// root objects of the scene.
    /// </summary>
    public void SetAsLastSibling() { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Add(this); }
    public void SetAsFirstSibling() { if (_parent == null) return; _parent.children.Remove(this); _parent.children.Insert(0, this); }
}

public sealed class RectTransform : Transform { public Vector2 anchorMin, anchorMax, anchoredPosition; }

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static int frameCount { get; internal set; }
    public static float timeScale { get; set; } = 1;
}

public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }
public sealed class SerializeField : Attribute { }
public sealed class HideInInspector : Attribute { }
/// <summary>
/// This attribute keeps neither bound, while Unity's RangeAttribute exposes them as its min and max
/// fields.
/// </summary>
public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute { public Type type; public RequireComponent(Type type) { this.type = type; } }

// The host's side: the frame loop and the scene.
public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<Coroutine> routines = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();

    internal static IEnumerable<GameObject> Active() => objects.ToList().Where(g => g.Live && g.activeInHierarchy);

    // A lifecycle method of the object's own classes (any access), exceptions logged like Unity.
    internal static object Call(Object o, string name)
    {
        var t = o.GetType();
        if (!methods.TryGetValue((t, name), out var m))
            for (var b = t; m == null && b.Assembly != typeof(Object).Assembly; b = b.BaseType)
                methods[(t, name)] = m = b.GetMethod(name, Object.All, null, Type.EmptyTypes, null);
        try { return m?.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null); }
        catch (Exception e) { Debug.LogException(e); return null; }
    }

    internal static void Awake(Component c)
    {
        c.awoke = true;
        Call(c, "Awake");
        if (c is Behaviour { enabled: true } && !c.destroyed) Call(c, "OnEnable");
    }

    internal static void Each(GameObject g, Action<Component> a)
    {
        if (!g.active) return;
        foreach (var c in g.comps.ToArray()) a(c);
        foreach (var ch in g.transform.children.ToArray()) Each(ch.go, a);
    }

    internal static void Finish(Component c)
    {
        if (c.awoke && c is Behaviour { enabled: true } && c.go.activeInHierarchy) Call(c, "OnDisable");
        if (c.awoke) Call(c, "OnDestroy");
        (c as MonoBehaviour)?.StopAllCoroutines();
        c.destroyed = true;
    }

    internal static void Kill(GameObject g)
    {
        foreach (var c in g.comps.ToArray()) Finish(c);
        foreach (var ch in g.transform.children.ToArray()) Kill(ch.go);
        g.destroyed = true;
    }

    // Copies a hierarchy: all component fields, inner references pointed at the copies, events left empty; then wakes it.
    internal static GameObject Copy(GameObject src, Transform parent, Dictionary<object, object> map)
    {
        var pairs = new List<(Component, Component)>();
        var g = Clone(src, map, pairs);
        // Every instance field up the class chain is copied, including private non-serialized
        // ones, onto copies that were created without running constructors or field initialisers.
        // Unity's Instantiate copies only serialized fields and leaves the rest at the values the
        // constructor gives.
        foreach (var (s, d) in pairs)
            for (var t = s.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
                foreach (var f in t.GetFields(Object.All)) f.SetValue(d, Remap(f.GetValue(s), map));
        g.name = src.name + "(Clone)";
        g.hold = false;
        if (parent != null) g.transform.SetParent(parent, false);
        else { g.transform.lp = src.transform.position; g.transform.lr = src.transform.rotation; }
        g.Wake();
        return g;
    }

    static GameObject Clone(GameObject s, Dictionary<object, object> map, List<(Component, Component)> pairs)
    {
        var g = new GameObject(s.name) { hold = true, layer = s.layer, active = s.active };
        var st = s.transform;
        var gt = st is RectTransform ? g.AddComponent<RectTransform>() : g.transform;
        (gt.lp, gt.lr, gt.ls, map[s]) = (st.lp, st.lr, st.ls, g);
        foreach (var c in s.comps)
        {
            var d = c is Transform ? gt : (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
            if (d != gt) { d.go = g; d.addedFrame = Time.frameCount; g.comps.Add(d); }
            map[c] = d;
            pairs.Add((c, d));
        }
        foreach (var ch in st.children)
        {
            var cg = Clone(ch.go, map, pairs);
            cg.hold = false;
            cg.transform._parent = gt;
            gt.children.Add(cg.transform);
        }
        return g;
    }

    static object Remap(object v, Dictionary<object, object> map)
    {
        switch (v)
        {
            case Object o: return map.TryGetValue(o, out var n) ? n : o;
            // A UnityEvent comes out as a new, empty one, so its persistent listeners are lost
            // too. Unity's Instantiate keeps the serialized (persistent) listeners and drops only
            // those added at runtime.
            case UnityEngine.Events.UnityEventBase e: return Activator.CreateInstance(e.GetType());
            case Array a:
                var na = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType) for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            case IList l when v.GetType().IsGenericType:
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(Remap(x, map));
                return nl;
            case IDictionary d when v.GetType().IsGenericType:
                var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry x in d) nd[x.Key] = Remap(x.Value, map);
                return nd;
        }
        return v;
    }

    // One frame: Start (first time), Update, coroutines, LateUpdate. Components added during a frame begin next frame.
    public static void Step(float deltaTime = 0.02f)
    {
        objects.RemoveAll(g => g.destroyed);
        int frame = ++Time.frameCount;
        Time.deltaTime = deltaTime * Time.timeScale;
        var list = Active().SelectMany(g => g.comps.OfType<MonoBehaviour>()).Where(c => c.awoke && c.addedFrame < frame).ToList();
        bool Runs(MonoBehaviour c) => !c.destroyed && c.enabled && c.go.Live && c.go.activeInHierarchy;
        foreach (var c in list)
            if (!c.started && Runs(c) && (c.started = true) && Call(c, "Start") is IEnumerator e) c.StartCoroutine(e);
        foreach (var c in list) if (Runs(c)) Call(c, "Update");
        foreach (var co in routines.ToList())
        {
            var o = co.owner;
            if (co.done || co.frame >= frame || o.destroyed || !o.go.Live || !o.go.activeInHierarchy) continue;
            try { if (!co.Run()) routines.Remove(co); }
            catch (Exception ex) { o.StopCoroutine(co); Debug.LogException(ex); }
        }
        foreach (var c in list) if (Runs(c)) Call(c, "LateUpdate");
    }

    public static void Steps(int frames, float deltaTime = 0.02f) { for (int i = 0; i < frames; i++) Step(deltaTime); }

    // A GameObject kept out of the frame loop; Instantiate gives live copies.
    public static GameObject CreatePrefab(string name) => new(name) { hold = true };

    public static void Quit() { foreach (var g in Active()) foreach (var c in g.comps.ToArray()) if (c.awoke) Call(c, "OnApplicationQuit"); }

    public static void Reset()
    {
        SceneRoots().ForEach(Object.Destroy);
        objects.RemoveAll(g => g.destroyed);
        routines.Clear();
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Time.deltaTime = Time.frameCount = 0;
    }

    public static List<GameObject> SceneRoots() => objects.Where(g => g.transform._parent == null && g.Live).ToList();
}
