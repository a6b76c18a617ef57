/*
 * Sets up the game in Awake, in a fixed order. It creates the manager components and the world
 * components and fills the content. It then calls each manager's Init, creates the player and
 * initialises the world. After that it loads the saves, places the collectables and pushes the
 * gameplay state. Each step depends on the previous ones: item content needs the catalog that
 * catalog.Init built, the supervisor needs its player before Init, and loading happens after
 * everything exists.
 */
using System.Collections.Generic;
using Common.Behaviours;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;

/// <summary>
/// The start component: the host adds it to an empty GameObject. It makes the managers, the content,
/// the world and the player, loads the saved world and pushes the gameplay state.
/// </summary>
public class GameStart : MonoBehaviour
{
    public Vector3 playerStart = new Vector3(10, 0, 10);

    void Awake()
    {
        GameObject managers = new GameObject("Managers");
        StateMachineManager states = managers.AddComponent<StateMachineManager>();
        managers.AddComponent<TranslationsManager>();
        ModelManager model = managers.AddComponent<ModelManager>();
        ItemManager items = managers.AddComponent<ItemManager>();
        SkinManager skins = managers.AddComponent<SkinManager>();
        CatalogManager catalog = managers.AddComponent<CatalogManager>();
        SaveTransformManager saveTransforms = managers.AddComponent<SaveTransformManager>();
        // The saved transforms are handled by one module, the pet module.
        saveTransforms.modules = new List<AbstractSTModule> { ScriptableObject.CreateInstance<STPetModule>() };
        DeveloperModeBehaviour developer = DeveloperModeBehaviour.get;

        GameObject world = new GameObject("World");
        WorldSupervisor supervisor = world.AddComponent<WorldSupervisor>();
        supervisor.mobSupervisor = world.AddComponent<MobsSupervisor>();
        supervisor.structureSupervisor = world.AddComponent<StructureSupervisor>();
        supervisor.waterSolution = world.AddComponent<WaterSolution>();
        supervisor.chunkCreator = world.AddComponent<ChunkCreator>();

        // Content fills come before each manager's Init, so the managers start from filled data.
        HudContent.Fill(states);
        StructureContent.Fill(supervisor.structureSupervisor, catalog);
        MobContent.Fill(supervisor.mobSupervisor);
        model.Init();
        catalog.Init();
        // The catalog's categories are flattened into one list, and each entry becomes a structure
        // item.
        List<BaseStructure> placeable = new List<BaseStructure>();
        foreach (List<BaseStructure> category in catalog.GetCatalogContent().Values)
            placeable.AddRange(category);
        ItemContent.Fill(items, skins, placeable);
        items.Init();
        skins.Init();
        saveTransforms.Init();

        supervisor.player = new GameObject("Player");
        supervisor.player.transform.position = playerStart;
        supervisor.player.AddComponent<PlayerController>();
        supervisor.Init();
        // The world prefs and saved transforms are loaded only after the world and its managers
        // are initialised.
        WorldPlayerPrefs.get.Load();
        saveTransforms.Load();
        // Collectables are placed around the start point after the world exists, since their
        // placement raycasts against it.
        ItemContent.PlaceCollectables(playerStart);
        states.PushState<GameplayState>(new GameplayStateStartParameter());
    }
}
