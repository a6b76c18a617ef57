using CameraUtils;
using UnityEngine;

// Places the player's camera for its type each LateUpdate; yRot is the view's turn around y.
public class CameraController : MonoBehaviour {
    public Transform player;
    public float yRot;
    public CameraType type = CameraType.ThirdPerson;
    public IsoCamera.IsoCameraInfo isoInfo;

    public void SetYRot(float y) {
        yRot = y;
    }

    public void ChangeCameraType(CameraType cameraType, IsoCamera.IsoCameraInfo info) {
        type = cameraType;
        isoInfo = info;
        LateUpdate();
    }

    void LateUpdate() {
        Quaternion turn = Quaternion.Euler(0, yRot, 0);
        if (type == CameraType.Isometric) {
            // Looks down at the target (without info, at the player from 15 up).
            Vector3 target = isoInfo != null ? isoInfo.target.transform.position : player.position;
            float height = isoInfo != null ? isoInfo.height : 15;
            transform.position = target + turn * new Vector3(0, height, -height * 0.5f);
            transform.LookAt(target);
        } else if (type == CameraType.FirstPerson) {
            transform.position = player.position + Vector3.up * 1.6f;
            transform.rotation = turn;
        } else {
            transform.position = player.position + turn * new Vector3(0, 3, -6);
            transform.LookAt(player.position + Vector3.up);
        }
    }
}
