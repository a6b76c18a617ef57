/*
 * The gameplay modules, one per module built for the HUD.
 */
namespace Menu {
    public enum GameplayModules {
        FurniturePlacing,
        StructurePlacer,
        MobInteraction,
        MobRiding
    }
}
