/*
 * The HUD buttons, in the order their connector buttons are created.
 */
namespace Menu {
    public enum GameplayButtons {
        BagMenu,
        Interact,
        CameraThird,
        CameraFirst,
        IsometricCamera,
        Fly,
        Jump,
        Catalog,
        DebugFly,
        Walk
    }
}
