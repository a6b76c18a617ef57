// What the HUD needs to know about the player right now.
public class RuntimePlayerState {
    public Interactable activeInteractable;
    public ModuleOnHover activeModule;
    public PlayerMode playerMode;
    public PlayerMovement.MovementMode moveMode;
    public CameraType cameraType;
}
