// Replacement of the studio's shared framework: its extension methods on engine and system types.
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
    {
        T component = obj.GetComponent<T>();
        return component != null ? component : obj.AddComponent<T>();
    }

    public static float BiggestAxis(this Vector3 v) => Mathf.Max(v.x, Mathf.Max(v.y, v.z));
    public static float SmallestAxis(this Vector3 v) => Mathf.Min(v.x, Mathf.Min(v.y, v.z));
    public static Vector3 WithY(this Vector3 v, float y) => new Vector3(v.x, y, v.z);
    public static Vector3 Add(this Vector3 v, float x, float y, float z) => new Vector3(v.x + x, v.y + y, v.z + z);

    // Component-wise division.
    public static Vector3 DiffEveryAxis(this Vector3 v, Vector3 by) => new Vector3(v.x / by.x, v.y / by.y, v.z / by.z);

    public static void ChangeAlphaOfThisAndChildren(this GameObject obj, float alpha)
    {
        foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
        {
            Color color = renderer.material.color;
            color.a = alpha;
            renderer.material.color = color;
        }
    }

    public static bool IsActive(this GameObject obj) => obj.activeInHierarchy;
    public static void AddOrReplace<K, V>(this Dictionary<K, V> dict, K key, V value) { dict[key] = value; }

    // A random element, or default for an empty list.
    public static T GetRandomItem<T>(this List<T> list) => list.Count == 0 ? default : list[Random.Range(0, list.Count)];
}
