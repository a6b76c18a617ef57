/*
 * Adds the pet level to the mob save data. After spawning, it gives the pet a SaveTransform bound
 * to this module type, so the pet can be saved again.
 */
using Common.Model;
using Common.Managers;
using UnityEngine;

[CreateAssetMenu(fileName = "STPetModule", menuName = "SaveTransformsModule/STPetModule")]
public class STPetModule : STMobModule
{
    public const string PET_LEVEL_KEY = "PetLevel";

    public override Settings Save(AbstractSaveTransform controller)
    {
        Settings settings = base.Save(controller);
        settings.SetFloat(PET_LEVEL_KEY, controller.GetComponent<Pettable>().petLevel);
        return settings;
    }

    public override GameObject Spawn(Settings settings)
    {
        GameObject go = base.Spawn(settings);
        if (go == null)
        {
            return null;
        }
        // Pets saved without a level key start at level 1.
        go.GetComponent<Pettable>().petLevel = settings.GetFloat(PET_LEVEL_KEY, 1f);
        SaveTransform saveTransform = go.AddComponent<SaveTransform>();
        // Unity appends "(Clone)" to instantiated names, so removing it gives back the prefab name
        // used for lookups.
        saveTransform.PrefabName = go.name.Replace("(Clone)", string.Empty);
        // When no SaveTransformManager is registered, the new SaveTransform keeps no module.
        if (Manager.Contains<SaveTransformManager>())
        {
            saveTransform.module = Manager.Get<SaveTransformManager>().GetModuleOfType(typeof(STPetModule));
        }
        return go;
    }
}
