using UnityEngine;

// One chunk's grid, indexed [x, z]: biome colours and heights.
public class ChunkData
{
    public Color[,] colors;
    public float[,] points;
}

public class ChunkInitDTO
{
    public Mobs.MobDataProvider mobProvider;
    public MobsSupervisor mobSpawner;
    public Structures.StructureDataProvider structureProvider;
    public StructureSupervisor structureSpawner;
    public SectorKeeper sectorKeeper;
    public int dataSize;
    public int sizeOfChunk;
}

// A rect of grid points to flatten to posY; it counts only once posY was set.
public class AffectedRegion
{
    public StructureInstanceData source;
    public Rect region;
    public bool wasPosSet { get; private set; }
    private float _posY;
    public float posY { get => _posY; set { _posY = value; wasPosSet = true; } }

    public AffectedRegion(StructureInstanceData source, Rect region) {
        this.source = source;
        this.region = region;
    }
}
