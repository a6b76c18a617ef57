/*
 * Holds the one world instance, set in Awake, through which chunks, ChunkCreator and BiomChecker
 * reach the config, seed, player and supervisors. Init must run after Awake, once the fields are
 * assigned: it sets the save folder, loads saved regions and mob data, builds the ChunkInitDTO
 * shared by the water and every chunk, then builds the chunks around the player.
 */
using System.IO;
using Common.Managers;
using UnityEngine;

// Owns the world: config, supervisors, keepers and the chunk creator.
public class WorldSupervisor : MonoBehaviour
{
    public static WorldSupervisor instance;
    public static string directory;
    public string worldName = "world";
    public int seed = 1;
    public WorldConfig worldConfig = new WorldConfig();
    public GameObject player;
    public MobsSupervisor mobSupervisor;
    public StructureSupervisor structureSupervisor;
    public WaterSolution waterSolution;
    public ChunkCreator chunkCreator;
    public SectorKeeper sectorKeeper;
    public Mobs.MobDataKeeper mobDataKeeper;

    void Awake() => instance = this;

    // Called once the content, the player and the components above are assigned; builds the
    // chunks around the player at once.
    public void Init() {
        // directory is static and SectorKeeper builds its file path from it, so it must be set
        // before the Load below.
        directory = Path.Combine(Application.persistentDataPath, "Worlds", worldName);
        Directory.CreateDirectory(directory);
        mobSupervisor.Init();
        structureSupervisor.Init();
        sectorKeeper = new SectorKeeper();
        // Loaded before any chunk exists, so the first FillData already flattens the saved
        // regions.
        sectorKeeper.Load();
        mobDataKeeper = new Mobs.MobDataKeeper();
        Mobs.ChunkMobDataProvider mobProvider = new Mobs.ChunkMobDataProvider();
        mobProvider.Init(mobDataKeeper, mobSupervisor);
        // One DTO for the water and all chunks, so they share these providers and the same
        // sectorKeeper.
        ChunkInitDTO dto = new ChunkInitDTO {
            mobProvider = mobProvider,
            mobSpawner = mobSupervisor,
            structureProvider = new Structures.StructureDataProvider(structureSupervisor),
            structureSpawner = structureSupervisor,
            sectorKeeper = sectorKeeper,
            dataSize = worldConfig.dataSize,
            sizeOfChunk = worldConfig.sizeOfChunk
        };
        waterSolution.resolution = Mathf.Max(waterSolution.resolution, 2);
        waterSolution.waterMaterial = waterSolution.waterMaterial ?? new Material(Shader.Find("Standard"));
        waterSolution.Init(new MeshCreator(), dto);
        mobDataKeeper.LoadFromFile();
        // Set before CreateAround, which hands it to each new chunk's Init and sets the center
        // that ChunkCreator.Update waits for.
        chunkCreator.dto = dto;
        chunkCreator.CreateAround(GetPlayerPosition());
    }

    public void SaveWorld() {
        // Transforms are saved only when that exact manager type is registered.
        if (Manager.Contains<SaveTransformManager>())
            Manager.Get<SaveTransformManager>().Save();
        WorldPlayerPrefs.get.Save();
    }

    void OnApplicationQuit() => SaveWorld();

    public GameObject GetPlayerObject() => player;
    public Vector3 GetPlayerPosition() => player.transform.position;
    public PlayerController GetPlayerScript() => player?.GetComponent<PlayerController>();
}
