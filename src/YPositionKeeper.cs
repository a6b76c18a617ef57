/*
 * Each frame casts a ray straight down from every raycast point against the furniture layers, then
 * moves the object. It rises by upSpeed while any ray misses; otherwise it snaps to the highest
 * hit plus height, corrected by its renderer bounds. The height limit is read from the world
 * config at Start.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
public class YPositionKeeper : MonoBehaviour
{
    public List<Vector3> raycastPoints = new List<Vector3>() { Vector3.zero };
    public float heightLimit = 250;
    public float height = 5;
    public float lowestValue = float.MinValue;
    public bool keepAtGround = true;
    public float upSpeed = 0.1f;
    private Bounds bounds;
    // Start is called before the first frame update
    void Start()
    {
        heightLimit = WorldSupervisor.instance.worldConfig.limitHeight;
        bounds =  Common.Utils.RenderersBounds.MaximumBounds(gameObject);
    }

    void PerformRaycasts(out float highest, out bool hitAll ) {
        highest = float.MinValue;
        hitAll = true;
        // lowestValue is reset each frame and ends up holding the longest hit distance.
        lowestValue = float.MinValue;
            foreach (var point in raycastPoints)
            {
                var transformed = transform.TransformPoint(point);
                RaycastHit hit;
                if (Physics.Raycast(transformed, Vector3.down, out hit, 300, LayerConst.GetFurnitureMask()))
                {
                    if (hit.point.y > highest) {
                        highest = hit.point.y;
                    }
                    if (hit.distance > lowestValue){
                        lowestValue = hit.distance;
                    }
                } else {
                    hitAll = false;

                }
            }    
    }

    void ChangeTargetPosition(bool hitAll, float highest) {
        if (transform.position.y > heightLimit) {
            // Above the limit the object is pulled just under it, so a following miss step lands
            // exactly on the limit, e.g. 260 becomes 249.9 and then 250.
            transform.position = transform.position.WithY(heightLimit - upSpeed);
        }
        if (!hitAll) {
            transform.position = transform.position.Add(0 , upSpeed, 0);
        } else if (keepAtGround) {
            // For example, highest hit 10, bounds centre Y 3, extent Y 1 and height 5 give Y = 10
            // − 3 + 1 + 5 = 13.
            transform.position = transform.position.WithY(highest - bounds.center.y + bounds.extents.y) + new Vector3(0, height, 0);
        }
    }

    void Update()
    {
        float highest;
        bool hitAll;
        PerformRaycasts(out highest, out hitAll);
        ChangeTargetPosition(hitAll, highest);
    }
}
