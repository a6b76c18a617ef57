using UnityEngine;

/// <summary>
/// Active while the BoxCollider on this object overlaps another collider, leaving out the whole
/// hierarchy it sits in (e.g. the player holding the preview), the terrain (mesh colliders) and
/// water.
/// </summary>
public class TriggerIndicator : MonoBehaviour
{
    public bool active;
    BoxCollider box;

    void Start() {
        box = GetComponent<BoxCollider>();
    }

    void Update() {
        Bounds b = box.bounds;
        active = false;
        foreach (Collider col in Physics.OverlapBox(b.center, b.extents, Quaternion.identity, ~(1 << LayerConst.GetWaterLayer()))) {
            if (!(col is MeshCollider) && Root(col.transform) != Root(transform)) {
                active = true;
            }
        }
    }

    static Transform Root(Transform t) {
        while (t.parent != null) {
            t = t.parent;
        }
        return t;
    }
}
