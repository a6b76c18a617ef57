using CameraUtils;
using Menu;
using UnityEngine;

// The player: its modes, camera and movement, and what it hovers for the gameplay HUD.
public class PlayerController : MonoBehaviour {
    // How near a hovered mob or an interactable must be.
    public float reach = 3;
    public InputReader inputReader;
    public CameraController cameraController;
    public PlayerMovement movement;
    public Rideable mount;

    public PlayerMode currentPlayerMode = PlayerMode.GetDefaultMode();
    public PlayerMovement.MovementModeInformation currentMovementModeInformation =
        PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Walking);
    public CameraType currentCameraType = CameraType.ThirdPerson;

    // The state the HUD last showed.
    RuntimePlayerState shown = new RuntimePlayerState();

    void Awake() {
        inputReader = new InputReader();
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.transform.SetParent(transform, false);
        cameraObject.AddComponent<Camera>();
        cameraController = cameraObject.AddComponent<CameraController>();
        cameraController.player = transform;
        movement = gameObject.AddComponent<PlayerMovement>();
        movement.controller = this;
    }

    // Updates the HUD when the hovered module or interactable, the movement or the camera changed
    // since it was last shown (a module's OnSetActive changes them during a HUD update).
    void Update() {
        RuntimePlayerState state = GetPlayerState();
        if (!ReferenceEquals(state.activeModule, shown.activeModule) || !ReferenceEquals(state.activeInteractable, shown.activeInteractable)
            || state.moveMode != shown.moveMode || state.cameraType != shown.cameraType) {
            TryToUpdateGameplay();
        }
    }

    // The nearest T among the hits, leaving out the mount.
    T Nearest<T>(Collider[] hits) where T : Component {
        T best = null;
        foreach (Collider hit in hits) {
            T found = hit.GetComponentInParent<T>();
            if (found != null && (mount == null || found.gameObject != mount.gameObject) && (best == null
                || Vector3.Distance(found.transform.position, transform.position) < Vector3.Distance(best.transform.position, transform.position))) {
                best = found;
            }
        }
        return best;
    }

    public void ChangePlayerMode(PlayerMode mode) {
        currentPlayerMode = mode;
    }

    public void ChangeMovementType(PlayerMovement.MovementModeInformation info) {
        currentMovementModeInformation = info;
        movement.OnModeChanged(info);
    }

    public void ChangeCameraType(CameraType cameraType, IsoCamera.IsoCameraInfo info) {
        currentCameraType = cameraType;
        cameraController.ChangeCameraType(cameraType, info);
    }

    public void TryToUpdateGameplay() {
        GameplayState gameplay = GameplayState.GetGameplayIfCurrent();
        if (gameplay != null) {
            shown = GetPlayerState();
            gameplay.UpdateBasedOnPlayerState(shown);
        }
    }

    public void Reinitialize() {
        ChangePlayerMode(PlayerMode.GetDefaultMode());
        ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Walking));
        TryToUpdateGameplay();
    }

    public RuntimePlayerState GetPlayerState() {
        Collider[] hits = Physics.OverlapSphere(transform.position, reach, 1 << LayerConst.GetInteractableLayer());
        return new RuntimePlayerState {
            activeModule = Nearest<ModuleOnHover>(hits),
            activeInteractable = Nearest<Interactable>(hits),
            playerMode = currentPlayerMode,
            moveMode = currentMovementModeInformation.mode,
            cameraType = currentCameraType
        };
    }

    // Shows or hides the player's children (a model), never the camera.
    public void EnableAllChildren(bool enable) {
        for (int i = 0; i < transform.childCount; i++) {
            if (transform.GetChild(i) != cameraController.transform) {
                transform.GetChild(i).gameObject.SetActive(enable);
            }
        }
    }

    public void EnableMovement(bool enable) {
        movement.enabled = enable;
    }

    // The player rides along on the mount, with the dismount panel shown.
    public void StartRiding(Rideable mount) {
        this.mount = mount;
        ChangePlayerMode(PlayerMode.GetRidingMode(mount.gameObject));
        ChangeMovementType(PlayerMovement.MovementModeInformation.GetSimpleType(PlayerMovement.MovementMode.Riding));
        TryToUpdateGameplay();
    }

    public void StopRiding() {
        mount = null;
        Reinitialize();
    }
}
