/*
 * Builds the HUD and menu state prefabs from blank GameObjects and registers them with the state
 * machine manager passed in. The gameplay state gets a connector child holding one button per
 * GameplayButtons value and its other named controls, plus four gameplay modules made by small
 * builder methods. Every control is a named child GameObject carrying one component, made by
 * Child, and the builders write straight into the public fields of the states and modules. The
 * bag, pause and popup states are wired the same way, and the catalog and wait states are added
 * bare.
 */
using System.Collections.Generic;
using Common.GameUI;
using Common.Managers;
using Common.Managers.States;
using Menu;
using UnityEngine;
using UnityEngine.UI;

// The HUD's prefabs, blank placeholder art: the gameplay state with its connector and modules,
// and the menu states.
public static class HudContent {
    public static void Fill(StateMachineManager sm) {
        GameplayState gameplay = Engine.CreatePrefab("GameplayState").AddComponent<GameplayState>();
        GameplayStateConnector connector = Child<GameplayStateConnector>(gameplay.gameObject, "Connector");
        // Buttons are appended in the order the enum declares its values, and each child
        // GameObject is named after its value.
        foreach (GameplayButtons type in System.Enum.GetValues(typeof(GameplayButtons))) {
            connector.buttons.Add(Child<Button>(connector.gameObject, type.ToString()));
        }
        connector.pauseButton = Child<Button>(connector.gameObject, "Pause");
        connector.teleportPanel = Child<Image>(connector.gameObject, "TeleportPanel").gameObject;
        connector.fpsPanel = Child<Text>(connector.gameObject, "FpsPanel").gameObject;
        connector.eventEater = Child<Image>(connector.gameObject, "EventEater").gameObject;
        connector.flySlider = Child<Slider>(connector.gameObject, "FlySlider");
        gameplay.connector = connector;
        // One module per GameplayModules value, each tagged with its value by Module.
        gameplay.possibleGamePlaymodules = new List<GameplayModule> {
            FurnitureModule(), StructureModule(), MobInteraction(), MobRiding()
        };

        BagState bag = Engine.CreatePrefab("BagState").AddComponent<BagState>();
        bag.closeButton = Child<Button>(bag.gameObject, "Close");
        PauseState pause = Engine.CreatePrefab("PauseState").AddComponent<PauseState>();
        pause.resumeButton = Child<Button>(pause.gameObject, "Resume");
        GenericPopupState popup = Engine.CreatePrefab("GenericPopupState").AddComponent<GenericPopupState>();
        popup.text = Child<Text>(popup.gameObject, "Text");
        popup.confirmButton = Child<Button>(popup.gameObject, "Confirm");
        popup.cancelButton = Child<Button>(popup.gameObject, "Cancel");
        // Everything goes into statePrefabs. Only the catalog and wait states get no child
        // controls here.
        sm.statePrefabs.AddRange(new BaseState[] {
            gameplay, bag, pause, popup,
            Engine.CreatePrefab("CatalogState").AddComponent<CatalogState>(),
            Engine.CreatePrefab("WaitState").AddComponent<WaitState>()
        });
    }

    /// <summary>
    /// Passing false to SetParent keeps the child's local position, rotation and scale rather than
    /// its world pose. The method returns the new component, not the GameObject, so callers use
    /// .gameObject when they need the object.
    /// </summary>
    static T Child<T>(GameObject parent, string name) where T : Component {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }

    // RectTransform first: CreateModule reads it.
    static T Module<T>(GameplayModules type) where T : GameplayModule {
        GameObject root = Engine.CreatePrefab(typeof(T).Name);
        root.AddComponent<RectTransform>();
        T module = root.AddComponent<T>();
        module.moduleType = type;
        return module;
    }

    /// <summary>
    /// Shared by both placing modules. The out parameters let callers pass the module's own fields,
    /// so the four buttons land directly on the module.
    /// </summary>
    static void PlacingButtons(GameObject go, out SimpleRepeatButton clockwise, out SimpleRepeatButton counterClockwise, out Button cancel, out Button apply) {
        clockwise = Child<SimpleRepeatButton>(go, "RotateClockwise");
        counterClockwise = Child<SimpleRepeatButton>(go, "RotateCounterClockwise");
        cancel = Child<Button>(go, "Cancel");
        apply = Child<Button>(go, "Apply");
    }

    static GameplayModule FurnitureModule() {
        FurniturePlacingModule module = Module<FurniturePlacingModule>(GameplayModules.FurniturePlacing);
        PlacingButtons(module.gameObject, out module.rotateClockwise, out module.rotateCounterClockwise, out module.cancel, out module.apply);
        return module;
    }

    static GameplayModule StructureModule() {
        StructurePlacerModule module = Module<StructurePlacerModule>(GameplayModules.StructurePlacer);
        PlacingButtons(module.gameObject, out module.rotateClockwise, out module.rotateCounterClockwise, out module.cancel, out module.apply);
        // Unlike the grid and the visualization, the placement cube is a bare prefab with no mesh
        // or renderer.
        module.placementCube = Engine.CreatePrefab("PlacementCube");
        module.placementGrid = CubePrefab("PlacementGrid");
        module.cubeVisualizationPrefab = CubePrefab("CubeVisualization");
        return module;
    }

    static GameplayModule MobInteraction() {
        MobInteractionModule module = Module<MobInteractionModule>(GameplayModules.MobInteraction);
        module.snapToModel = true;
        // The module snaps with its own RectTransform, which Module added before the module
        // component.
        module.transformToSnapToModel = module.GetComponent<RectTransform>();
        module.petButton = Child<SimpleRepeatButton>(module.gameObject, "Pet");
        module.rideButton = Child<Button>(module.gameObject, "Ride");
        module.followButton = Child<Button>(module.gameObject, "Follow");
        module.chatButton = Child<Button>(module.gameObject, "Chat");
        // The icon is a child of the follow button, not of the module root.
        module.mobFollowIcon = Child<Image>(module.followButton.gameObject, "Icon");
        // Follow and unfollow get two separate blank 1x1 sprites.
        module.mobFollowSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        module.mobUnfollowSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        return module;
    }

    static GameplayModule MobRiding() {
        MobRidingModule module = Module<MobRidingModule>(GameplayModules.MobRiding);
        module.dismountButton = Child<Button>(module.gameObject, "Dismount");
        return module;
    }

    // The root holds a unit cube mesh and its renderer, no collider.
    static GameObject CubePrefab(string name) {
        GameObject prefab = Engine.CreatePrefab(name);
        // The primitive is made only to borrow its shared cube mesh and is destroyed once the mesh
        // has been assigned.
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        prefab.AddComponent<MeshFilter>().sharedMesh = cube.GetComponent<MeshFilter>().sharedMesh;
        // Each prefab gets its own material, built from the shader that Shader.Find returns for
        // that name.
        prefab.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Particles/Additive"));
        Object.Destroy(cube);
        return prefab;
    }
}
