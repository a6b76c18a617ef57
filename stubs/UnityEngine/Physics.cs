// Stand-in for the Unity engine: colliders and physics queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
    public bool enabled { get; set; } = true;
    public bool isTrigger;
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
}

public class BoxCollider : Collider
{
    public Vector3 center, size = Vector3.one;
    public override Bounds bounds => Bounds.Through(transform, center, size);
}

public class MeshCollider : Collider
{
    Mesh mesh;
    public Mesh sharedMesh { get => mesh ?? GetComponent<MeshFilter>()?.sharedMesh; set => mesh = value; }
    public override Bounds bounds => sharedMesh == null ? base.bounds : Bounds.Through(transform, sharedMesh.bounds.center, sharedMesh.bounds.size);
}

public static class Physics
{
    static IEnumerable<Collider> Colliders(int mask) =>
        Engine.Active().Where(g => (mask & 1 << g.layer) != 0).SelectMany(g => g.comps.OfType<Collider>()).Where(c => c.enabled).ToList();

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = default;
        var dir = direction.normalized;
        float best = maxDistance;
        bool any = false;
        foreach (var c in Colliders(layerMask))
        {
            // The ray in the collider's local space; its parameter stays the world distance.
            var t = c.transform;
            var o = t.InverseTransformPoint(origin);
            var d = t.InverseTransformPoint(origin + dir) - o;
            float dist;
            if (c is BoxCollider b) { if (!Slab(o, d, b.center - b.size * 0.5f, b.center + b.size * 0.5f, false, out dist)) continue; }
            else if (c is MeshCollider m && m.sharedMesh != null)
            {
                var mb = m.sharedMesh.bounds;
                if (!Slab(o, d, mb.min, mb.max, true, out _) || !Triangles(m.sharedMesh, o, d, out dist)) continue;
            }
            else continue;
            if (dist > best) continue;
            best = dist;
            any = true;
            hitInfo = new RaycastHit { point = origin + dir * dist, distance = dist, collider = c };
        }
        return any;
    }

    static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, bool inside, out float t)
    {
        float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
        t = 0;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
            float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
            if (a > b) (a, b) = (b, a);
            if (a > t0) t0 = a;
            if (b < t1) t1 = b;
            if (t0 > t1) return false;
        }
        t = t0;
        return t1 >= 0 && (inside || t0 >= 0);
    }

    static bool Triangles(Mesh mesh, Vector3 o, Vector3 d, out float t)
    {
        var v = mesh.vertices; var tr = mesh.triangles;
        t = float.MaxValue;
        for (int i = 0; i + 2 < tr.Length; i += 3)
        {
            Vector3 a = v[tr[i]], e1 = v[tr[i + 1]] - a, e2 = v[tr[i + 2]] - a, p = Vector3.Cross(d, e2);
            float det = Vector3.Dot(e1, p);
            // Only the size of det is tested, so both windings count and back faces are hit;
            // Unity's queries skip mesh back faces unless Physics.queriesHitBackfaces is set.
            if (Math.Abs(det) < 1e-12f) continue;
            float inv = 1 / det;
            var s = o - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0 || u > 1) continue;
            var q = Vector3.Cross(s, e1);
            float w = Vector3.Dot(d, q) * inv;
            if (w < 0 || u + w > 1) continue;
            float k = Vector3.Dot(e2, q) * inv;
            if (k >= 0 && k < t) t = k;
        }
        return t < float.MaxValue;
    }

    public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
    {
        var q = new Bounds(center, Vector3.zero);
        for (int i = 0; i < 8; i++)
            q.Encapsulate(center + orientation * Vector3.Scale(halfExtents, new Vector3((i & 1) * 2 - 1, (i >> 1 & 1) * 2 - 1, (i >> 2 & 1) * 2 - 1)));
        // Returns only BoxColliders and compares world-axis boxes around both shapes, so a rotated
        // box can report colliders it only comes near; Unity tests the true shapes of every
        // collider kind.
        return Colliders(layerMask).Where(c => c is BoxCollider && c.bounds.Intersects(q)).ToArray();
    }

    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
        Colliders(layerMask).Where(c =>
        {
            var b = c.bounds;
            // Tests the sphere against each collider's axis-aligned bounds, not its real shape as
            // Unity does.
            return (Vector3.Max(b.min, Vector3.Min(b.max, position)) - position).sqrMagnitude <= radius * radius;
        }).ToArray();
}
