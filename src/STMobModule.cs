/*
 * Saves and respawns mobs as part of the transform save system. Save adds the mob's 2D placement
 * position, its 3D offset and its biome, stored as an int, to the base transform settings. Spawn
 * instantiates the prefab registered under the saved name and applies the saved transform. It then
 * rebuilds the mob's runtime data from those keys, registers the mob with the chunk at the saved
 * index, activates it and calls Init with that chunk's current LOD.
 */
using Common.Model;
using Mobs;
using UnityEngine;
using WorldGenerator;

public class STMobModule : STModule
{
    public const string MOB_X_POS = "MobXPos";
    public const string MOB_Y_POS = "MobYPos";
    public const string MOB_X_OFFSET = "MobXOffset";
    public const string MOB_Y_OFFSET = "MobYOffset";
    public const string MOB_Z_OFFSET = "MobZOffset";
    public const string MOB_BIOM = "MobBiom";

    /// <summary>
    /// The controller's object must carry a Mob component, since its runtime data is read without a
    /// null check.
    /// </summary>
    public override Settings Save(AbstractSaveTransform controller)
    {
        Settings settings = base.Save(controller);

        Mob mob = controller.GetComponent<Mob>();

        settings.SetFloat(MOB_X_POS, mob.runtimeData.placePosition.x);
        settings.SetFloat(MOB_Y_POS, mob.runtimeData.placePosition.y);

        settings.SetFloat(MOB_X_OFFSET, mob.runtimeData.positionOffset.x);
        settings.SetFloat(MOB_Y_OFFSET, mob.runtimeData.positionOffset.y);
        settings.SetFloat(MOB_Z_OFFSET, mob.runtimeData.positionOffset.z);

        settings.SetInt(MOB_BIOM, (int)mob.runtimeData.biom);
        return settings;
    }

    /// <summary>
    /// Returns null when no prefab is registered under the saved name, and STPetModule checks for
    /// that.
    /// </summary>
    public override GameObject Spawn(Settings settings)
    {
        if (!stManager.ContainsPrefabFor(GetName(settings)))
        {
            Debug.LogError($"!!Add prefab: with name: {GetName(settings)} to engine !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            return null;
        }

        GameObject prefab = stManager.GetPrefab(GetName(settings));
        GameObject instance = GameObject.Instantiate(prefab);

        TransformData transformData = GetTransform(settings);
        instance.transform.localScale = transformData.scale;
        instance.transform.rotation = transformData.rotation;
        instance.transform.position = transformData.position;

        // Passing true keeps the world position, rotation and scale just applied while the object
        // is reparented.
        instance.transform.SetParent(transformsParent, true);

        stManager.EnqueueToActivate(instance);
        IVector3Index index = GetIndex(settings);

        // The procedure is different for mobs spawning
        Mob mobController = instance.GetComponent<Mob>();

            // Reads back the same keys Save wrote. Position and offset are rebuilt from separate
            // float entries.
            Vector2 position = new Vector2(settings.GetFloat(MOB_X_POS), settings.GetFloat(MOB_Y_POS));
            Vector3 positionOffset = new Vector3(settings.GetFloat(MOB_X_OFFSET), settings.GetFloat(MOB_Y_OFFSET), settings.GetFloat(MOB_Z_OFFSET));

            mobController.runtimeData = new MobInstanceData(
                GetName(settings),
                position,
                positionOffset, 
                0,
                (WorldGenerator.PixelColorsProvider.PixelType)settings.GetInt(MOB_BIOM));
            
            // The saved chunk index must name a chunk already present in chunkIndexToChunk.
            Chunk currentChunk = WorldSupervisor.instance.chunkCreator.chunkIndexToChunk[(ChunkIndex)index];
            currentChunk.mobGenerator.RegisterMobToChunk(instance);
            // Activation comes after the chunk registration and before Mob.Init, so Init runs on
            // an active object.
            instance.SetActive(true); // setActive on guy after his placement generation

            mobController.Init(mobController.runtimeData, currentChunk.currentLodNumber, (ChunkIndex)index);
            return instance;
    }
}
