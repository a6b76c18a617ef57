using UnityEngine;

// Layers: 0 default (structures, player), 4 water, 8 terrain, 9 interactable (mobs). The furniture
// mask holds the terrain layer only, so placing and height keeping rest on the ground.
public static class LayerConst
{
    public const int Default = 0, Water = 4, Terrain = 8, Interactable = 9;

    public static int GetFurnitureMask() => 1 << Terrain;
    public static int GetInteractableLayer() => Interactable;
    public static int GetWaterLayer() => Water;
}

public class CameraCache
{
    private static Camera cached;

    // Camera.main, looked up again once the cached one is gone.
    public static Camera mainCamera {
        get { if (cached == null) cached = Camera.main; return cached; }
    }
}
