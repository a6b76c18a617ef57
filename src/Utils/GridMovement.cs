using UnityEngine;

/// <summary>
/// Moves item one grid step per frame on each axis the input points along (move.x on x, move.y
/// on z), keeping it within distanceLimit of origin on both axes.
/// </summary>
public class GridMovement : MonoBehaviour
{
    public Vector3 origin;
    public float distanceLimit;
    public GameObject item;
    public InputReader inputReader;

    void Update() {
        Vector3 pos = item.transform.position;
        pos.x = Mathf.Clamp(pos.x + Mathf.RoundToInt(inputReader.move.x), origin.x - distanceLimit, origin.x + distanceLimit);
        pos.z = Mathf.Clamp(pos.z + Mathf.RoundToInt(inputReader.move.y), origin.z - distanceLimit, origin.z + distanceLimit);
        item.transform.position = pos;
    }
}
