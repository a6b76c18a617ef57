using System.Linq;
using Mobs;
using Structures;
using UnityEngine;
using WorldGenerator;
using Pixel = WorldGenerator.PixelColorsProvider.PixelType;

// One terrain tile with its structures and mobs. Its corner is at index * sizeOfChunk; grid
// point [i, j] lies at (i, j) * sizeOfChunk / (dataSize - 1).
public class Chunk : MonoBehaviour
{
    const float waterLevel = 0;
    static Material terrainMaterial;

    public ChunkIndex index;
    public StructureGenerator structureGenerator;
    public MobGenerator mobGenerator;
    public int currentLodNumber = -1;
    public bool needsToRegenerate;
    private ChunkInitDTO dto;
    private ChunkData data;
    private GameObject terrain;
    private GameObject water;

    public void Init(ChunkIndex index, ChunkInitDTO dto) {
        this.index = index;
        this.dto = dto;
        structureGenerator = new StructureGenerator(this, index, dto);
        mobGenerator = new MobGenerator(this, index, dto);
    }

    // Heights from noise of the seed and world position; the biome from the height (water, sand
    // by the shore, snow high) and a second noise (grass or forest); then the flattened regions.
    public ChunkData GetOrCreateChunkData() {
        if (data == null) {
            data = new ChunkData { points = new float[dto.dataSize, dto.dataSize], colors = new Color[dto.dataSize, dto.dataSize] };
            FillData();
        }
        return data;
    }

    // Filled in place, so placements still running on this data read the new heights.
    void FillData() {
        int n = dto.dataSize, seed = WorldSupervisor.instance.seed;
        for (int i = 0; i < n; i++) {
            for (int j = 0; j < n; j++) {
                Vector3 p = GridVertex(data.points, i, j);
                float height = (Mathf.PerlinNoise(p.x * 0.03f + seed * 17.31f, p.z * 0.03f + seed * 9.13f) - 0.45f) * 30;
                bool forest = Mathf.PerlinNoise(p.x * 0.08f - seed * 5.71f, p.z * 0.08f + seed * 3.37f) > 0.5f;
                data.points[i, j] = height;
                data.colors[i, j] = PixelColorsProvider.GetColor(height < waterLevel ? Pixel.Water : height < waterLevel + 1.5f ? Pixel.Sand
                    : height > 10 ? Pixel.Snow : forest ? Pixel.Forest : Pixel.Grass);
            }
        }
        dto.sectorKeeper.Apply(index, data.points);
    }

    // worldPos is at y = 0, so an upward ray meets the terrain at its height; trianglePoint is
    // gridPos, or (-1, -1) outside the grid.
    public void GetPositionsFromGrid(int size, Vector2 gridPos, out Vector2 trianglePoint, out Vector3 worldPos) {
        float step = (float)dto.sizeOfChunk / (size - 1);
        worldPos = transform.position + new Vector3(gridPos.x * step, 0, gridPos.y * step);
        trianglePoint = gridPos.x < 0 || gridPos.y < 0 || gridPos.x > size - 1 || gridPos.y > size - 1 ? new Vector2(-1, -1) : gridPos;
    }

    // The world-space plane of the terrain triangle under a grid point; cells are split along
    // [i, j] to [i + 1, j + 1], as in the mesh.
    public Plane GetTriangleHit(float[,] values, Vector2 point) {
        int last = values.GetLength(0) - 1;
        int i = Mathf.Clamp(Mathf.FloorToInt(point.x), 0, last - 1), j = Mathf.Clamp(Mathf.FloorToInt(point.y), 0, last - 1);
        Vector3 a = GridVertex(values, i, j), c = GridVertex(values, i + 1, j + 1);
        return point.y - j > point.x - i ? new Plane(a, GridVertex(values, i, j + 1), c) : new Plane(a, c, GridVertex(values, i + 1, j));
    }

    Vector3 GridVertex(float[,] values, int i, int j) {
        float step = (float)dto.sizeOfChunk / (values.GetLength(0) - 1);
        return transform.position + new Vector3(i * step, values[i, j], j * step);
    }

    // The first or a forced call builds data, terrain and water and flattens the structures'
    // regions; otherwise only the level of detail changes.
    public void CreateChunk(int lod, bool force) {
        bool built = terrain != null;
        currentLodNumber = lod;
        if (!built || force) {
            if (data != null)
                FillData();
            BuildTerrain();
        }
        structureGenerator.UpdateStructures(data, lod);
        if (!built || force)
            ApplyRegions();
        // A new terrain places the mobs again on it.
        if (built && !force)
            mobGenerator.UpdateMobs(lod);
        else
            mobGenerator.UpdateMobs(data, lod);
        terrain.GetComponent<MeshCollider>().enabled = lod <= 1;
        mobGenerator.OnChunkColliderEnable(lod <= 1);
    }

    // Structures get their height while placed, one per frame, so the regions are checked every
    // frame and the terrain rebuilt once one changed.
    void Update() => ApplyRegions();

    void ApplyRegions() {
        structureGenerator.ApplyStructureData();
        if (needsToRegenerate) {
            // A region may reach over the edge, so the built neighbours take it up too.
            foreach (ChunkIndex neighbour in index.neighboursGrid)
                WorldSupervisor.instance.chunkCreator.TryToGetChunk(neighbour)?.Rebuild();
            Rebuild();
        }
    }

    // New data and terrain, with the structures and mobs placed again on it.
    void Rebuild() {
        needsToRegenerate = false;
        FillData();
        BuildTerrain();
        structureGenerator.UpdateStructures(data, currentLodNumber);
        mobGenerator.UpdateMobs(data, currentLodNumber);
    }

    void BuildTerrain() {
        ChunkData chunkData = GetOrCreateChunkData();
        Mesh mesh = new MeshCreator().GetStandardClassicalGridMesh(dto.sizeOfChunk, chunkData.points, chunkData.colors).CreateMesh();
        if (terrain == null) {
            terrain = new GameObject("Terrain", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
            terrain.layer = LayerConst.Terrain;
            terrain.transform.SetParent(transform, false);
            terrainMaterial = terrainMaterial ?? new Material(Shader.Find("Standard"));
            terrain.GetComponent<MeshRenderer>().sharedMaterial = terrainMaterial;
        }
        terrain.GetComponent<MeshFilter>().sharedMesh = mesh;
        terrain.GetComponent<MeshCollider>().sharedMesh = mesh;
        if (water == null && chunkData.colors.Cast<Color>().Contains(PixelColorsProvider.GetColor(Pixel.Water))) {
            water = WorldSupervisor.instance.waterSolution.GetWaterFragment();
            water.transform.SetParent(transform, false);
            water.transform.localPosition = new Vector3(0, waterLevel, 0);
        }
    }
}
