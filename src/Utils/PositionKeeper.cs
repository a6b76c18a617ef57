using UnityEngine;

/// <summary>
/// Keeps keptObject at its starting offset from this object: always on y, on x and z only where
/// allowed.
/// </summary>
public class PositionKeeper : MonoBehaviour
{
    public GameObject keptObject;
    public bool allowX;
    public bool allowZ;
    Vector3 offset;

    void Start() {
        offset = keptObject.transform.position - transform.position;
    }

    void LateUpdate() {
        Vector3 target = transform.position + offset;
        Vector3 pos = keptObject.transform.position;
        keptObject.transform.position = new Vector3(allowX ? target.x : pos.x, target.y, allowZ ? target.z : pos.z);
    }
}
