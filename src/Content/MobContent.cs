/*
 * Defines three mob kinds and builds a cube prefab for each, then stores them in the mobs
 * supervisor's mob list. Create fills a MobInfo with the spawn settings and builds a prefab: a
 * root box collider, a coloured body cube and a hidden red indicator. It adds the mob, hover,
 * petting, riding and chat components, and the prefab takes the kind's name.
 */
using System.Collections.Generic;
using Menu;
using Mobs;
using UnityEngine;
using Biom = WorldGenerator.PixelColorsProvider.PixelType;

/// <summary>
/// Three mob kinds with cube prefabs named after them (pets are spawned back by prefab name).
/// </summary>
public static class MobContent
{
    public static void Fill(MobsSupervisor s)
    {
        s.mobList = ScriptableObject.CreateInstance<MobInfoList>();
        s.mobList.possibleMobs = new List<MobInfo>
        {
            // The first kind whose spawnProbability beats the roll wins, so rarer kinds go first.
            Create("Dog", Biom.Grass | Biom.Sand | Biom.Snow, MobLogic.FOLLOW_PLAYER, 0.1f, 1, 0f, 1, 2.5f, Color.yellow),
            Create("Sheep", Biom.Grass | Biom.Forest, MobLogic.WANDER, 0.3f, 4, 0.5f, 3, 1f, Color.white),
            Create("Penguin", Biom.Snow | Biom.Sand, MobLogic.WANDER, 0.4f, 5, 0.6f, 2, 0.8f, Color.black),
        };
    }

    /// <summary>
    /// The arguments map one to one onto the MobInfo fields. For example, Sheep spawns in grass or
    /// forest, is limited to 4 per chunk and groups at 50% with a minimum group size of 3.
    /// </summary>
    static MobInfo Create(string name, Biom bioms, MobLogic logic, float spawnProbability, int limitPerChunk,
        float groupingProbability, int minimalGroupSize, float moveSpeed, Color color)
    {
        var info = ScriptableObject.CreateInstance<MobInfo>();
        info.mobName = name;
        info.biomFlags = bioms;
        info.movementLogic = logic;
        info.spawnProbability = spawnProbability;
        info.limitPerChunk = limitPerChunk;
        info.groupingProbability = groupingProbability;
        info.minimalGroupSize = minimalGroupSize;
        info.moveSpeed = moveSpeed;

        var prefab = Engine.CreatePrefab(name);
        // The root's box matches the body cube, a unit cube standing on the pivot, so it is the
        // only collider for the whole mob.
        var box = prefab.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = Vector3.one;
        Cube(prefab, new Vector3(0, 0.5f, 0), Vector3.one).GetComponent<Renderer>().material.color = color;
        // The small indicator floats above the body. It starts hidden, and Pettable is given it as
        // the tamed indicator.
        var indicator = Cube(prefab, new Vector3(0, 1.5f, 0), Vector3.one * 0.3f);
        indicator.GetComponent<Renderer>().material.color = Color.red;
        indicator.SetActive(false);

        prefab.AddComponent<Mob>();
        // Hovering a mob brings up the MobInteraction module.
        prefab.AddComponent<ModuleOnHover>().moduleToShow = GameplayModules.MobInteraction;
        prefab.AddComponent<Pettable>().tamedIndicator = indicator;
        prefab.AddComponent<Rideable>();
        prefab.AddComponent<Chattable>();
        info.prefab = prefab;
        return info;
    }

    /// <summary>
    /// A visual cube; only the prefab's own collider is found on the interactable layer.
    /// </summary>
    static GameObject Cube(GameObject parent, Vector3 position, Vector3 scale)
    {
        var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // Disabling the primitive's own collider leaves only the root's BoxCollider to be hit.
        cube.GetComponent<Collider>().enabled = false;
        cube.transform.SetParent(parent.transform, false);
        cube.transform.localPosition = position;
        cube.transform.localScale = scale;
        return cube;
    }
}
