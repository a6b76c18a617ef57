using UnityEngine;

namespace CameraUtils
{
    /// <summary>
    /// The isometric camera; CameraController looks down at info.target from info.height.
    /// </summary>
    public class IsoCamera : MonoBehaviour
    {
        public class IsoCameraInfo
        {
            public GameObject target;
            public float height;

            public IsoCameraInfo(GameObject target, float height) {
                this.target = target;
                this.height = height;
            }
        }
    }
}
