// Stand-in for the Unity engine: meshes, renderers, materials, textures and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Mesh : Object
{
    Vector3[] verts = new Vector3[0];
    public int[] triangles = new int[0];
    public Color[] colors = new Color[0];
    public Bounds bounds;
    public Vector3[] vertices { get => verts; set { verts = value; RecalculateBounds(); } }
    /// <summary>
    /// Empty here; Unity computes vertex normals from the triangles.
    /// </summary>
    public void RecalculateNormals() { }
    public void RecalculateBounds()
    {
        bounds = new Bounds(verts.Length > 0 ? verts[0] : Vector3.zero, Vector3.zero);
        foreach (var v in verts) bounds.Encapsulate(v);
    }

    internal static Mesh Cube() => new Mesh
    {
        name = "Cube",
        vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f)).ToArray(),
        triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 },
    };
}

public class MeshFilter : Component
{
    public Mesh sharedMesh;
    /// <summary>
    /// Gives the shared mesh itself; Unity's mesh getter hands back a copy owned by the filter.
    /// </summary>
    public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
}

public class Renderer : Component
{
    public bool enabled { get; set; } = true;
    public Material sharedMaterial;
    // The renderer's own instance, made on first access like Unity.
    public Material material
    {
        get
        {
            if (sharedMaterial != null && sharedMaterial.owner != this) sharedMaterial = new Material(sharedMaterial) { owner = this };
            return sharedMaterial;
        }
        set { sharedMaterial = value; if (value != null) value.owner = this; }
    }
    public Bounds bounds
    {
        get
        {
            var m = GetComponent<MeshFilter>()?.sharedMesh;
            return m == null ? new Bounds(transform.position, Vector3.zero) : Bounds.Through(transform, m.bounds.center, m.bounds.size);
        }
    }
}

public class MeshRenderer : Renderer { }

public class Shader : Object
{
    /// <summary>
    /// Always makes a new Shader, where Unity returns null for a name it cannot find.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
    internal Renderer owner;
    Dictionary<string, Color> colors = new Dictionary<string, Color>();
    Dictionary<string, float> floats = new Dictionary<string, float>();
    public Shader shader;
    public Material(Shader shader) { this.shader = shader; name = shader?.name; }
    public Material(Material source)
    {
        shader = source.shader;
        name = source.name;
        colors = new Dictionary<string, Color>(source.colors);
        floats = new Dictionary<string, float>(source.floats);
    }
    public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
    public void SetColor(string name, Color value) => colors[name] = value;
    public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    public void SetFloat(string name, float value) => floats[name] = value;
}

public class Texture : Object { }

public class Texture2D : Texture
{
    public Texture2D(int width, int height) { }
}

public class Sprite : Object
{
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
}

public class Camera : Behaviour
{
    public float fieldOfView = 60, aspect = 16f / 9, orthographicSize = 5;
    public bool orthographic;

    /// <summary>
    /// Takes the first enabled camera on an active object; Unity's main is the enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.Active().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        float h = orthographic ? orthographicSize : l.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
    }
}
