using Common.Managers;
using UnityEngine;

// Moves the player from its input at the speed of the movement mode: on the ground when walking
// (jumps too), above it when flying (for the promo flying time unless unlimited), on the mount
// when riding.
public class PlayerMovement : MonoBehaviour {
    public enum MovementMode { Walking, Flying, Swimming, Riding, None }

    public class MovementModeInformation {
        public MovementMode mode;
        // Flying without the time limit (the developer's fly button).
        public bool unlimited;
        public MovementModeInformation movementModeToReturn;

        public static MovementModeInformation GetSimpleType(MovementMode mode, bool unlimited = false, MovementModeInformation toReturn = null) {
            return new MovementModeInformation { mode = mode, unlimited = unlimited, movementModeToReturn = toReturn };
        }
    }

    public float walkSpeed = 4, flySpeed = 10, flyHeight = 8, jumpSpeed = 6, gravity = 15;
    public float flyTime, flyTimeLeft;
    public PlayerController controller;
    float ySpeed;

    public void OnModeChanged(MovementModeInformation info) {
        if (info.mode == MovementMode.Flying) {
            flyTime = flyTimeLeft = Manager.Get<ModelManager>().promoSettings.GetFlyingTime();
        }
    }

    void Update() {
        MovementModeInformation info = controller.currentMovementModeInformation;
        Transform t = transform;
        t.rotation = Quaternion.Euler(0, controller.cameraController.yRot, 0);
        if (info.mode == MovementMode.Riding) {
            t.position = controller.mount.transform.position + Vector3.up;
        }
        if (info.mode == MovementMode.Riding || info.mode == MovementMode.None) {
            return;
        }
        bool flying = info.mode == MovementMode.Flying;
        Vector2 move = controller.inputReader.move;
        t.position += (t.forward * move.y + t.right * move.x) * (flying ? flySpeed : walkSpeed) * Time.deltaTime;
        float ground = GroundHeight();
        if (flying) {
            t.position = Vector3.MoveTowards(t.position, t.position.WithY(ground + flyHeight), flySpeed * Time.deltaTime);
            flyTimeLeft -= Time.deltaTime;
            if (!info.unlimited && flyTimeLeft <= 0) {
                controller.ChangeMovementType(MovementModeInformation.GetSimpleType(MovementMode.Walking));
                controller.TryToUpdateGameplay();
            }
            return;
        }
        if (ySpeed <= 0 && t.position.y <= ground + 0.5f) {
            // Standing (downhill too), or taking off on a jump request.
            ySpeed = controller.inputReader.jump ? jumpSpeed : 0;
            controller.inputReader.jump = false;
            t.position = t.position.WithY(ground);
        }
        ySpeed -= gravity * Time.deltaTime;
        t.position = t.position.WithY(Mathf.Max(ground, t.position.y + ySpeed * Time.deltaTime));
    }

    float GroundHeight() {
        RaycastHit hit;
        Vector3 p = transform.position;
        // From a step above the feet, else from high up when the player is below the ground.
        bool found = Physics.Raycast(p + Vector3.up, Vector3.down, out hit, 1000, LayerConst.GetFurnitureMask())
            || Physics.Raycast(p.WithY(1000), Vector3.down, out hit, 2000, LayerConst.GetFurnitureMask());
        return found ? hit.point.y : p.y;
    }
}
