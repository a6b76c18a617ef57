using Common.Managers;
using Mobs;
using UnityEngine;

/// <summary>
/// A tamed mob is saved with its level by the STPetModule and spawned back at the next load,
/// so it leaves its chunk's generated list.
/// </summary>
public class Pettable : MonoBehaviour
{
    public bool isTamed;
    public float petLevel = 1f;
    public GameObject tamedIndicator;

    void Start()
    {
        // STPetModule.Spawn gives a pet spawned back its SaveTransform but does not register it.
        var saveTransform = GetComponent<SaveTransform>();
        if (!isTamed && saveTransform != null && saveTransform.module != null)
        {
            isTamed = true;
            saveTransform.Register();
        }
    }

    public void Tame()
    {
        isTamed = true;
        var stManager = Manager.Get<SaveTransformManager>();
        var saveTransform = gameObject.AddComponent<SaveTransform>();
        saveTransform.PrefabName = name.Replace("(Clone)", string.Empty);
        saveTransform.module = stManager.GetModuleOfType(typeof(STPetModule));
        saveTransform.Register();
        transform.SetParent(stManager.transformsParent, true);

        var mob = GetComponent<Mob>();
        var generator = WorldSupervisor.instance.chunkCreator.TryToGetChunk(mob.chunkIndex).mobGenerator;
        generator.UnregisterMobFromChunk(gameObject);
        // The chunk's list also holds the pets spawned back into it; only wild mobs are written.
        var keeper = WorldSupervisor.instance.mobDataKeeper;
        keeper.SaveMobsForIndex(keeper.LoadMobsForIndex(mob.chunkIndex).FindAll(data => data != mob.runtimeData &&
            !(generator.mobs.TryGetValue(data.GetHashCode(), out var other) && other.GetComponent<Pettable>()?.isTamed == true)),
            mob.chunkIndex);
    }

    public void ShowTamedIndicator()
    {
        tamedIndicator.SetActive(true);
    }

    public void HideTamedIndicator()
    {
        tamedIndicator.SetActive(false);
    }
}
