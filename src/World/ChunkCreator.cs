using System.Collections.Generic;
using UnityEngine;

// Keeps the chunks around the player. A chunk's level of detail is its distance in chunks from
// the player's chunk (0 there, 1 next to it, ...).
public class ChunkCreator : MonoBehaviour
{
    public Dictionary<ChunkIndex, Chunk> chunkIndexToChunk = new Dictionary<ChunkIndex, Chunk>();
    public ChunkInitDTO dto;
    private ChunkIndex center;

    public Chunk TryToGetChunk(ChunkIndex index) {
        chunkIndexToChunk.TryGetValue(index, out Chunk chunk);
        return chunk;
    }

    // Builds every missing chunk within the view distance at once and updates the level of
    // detail of the others.
    public void CreateAround(Vector3 position) {
        WorldConfig config = WorldSupervisor.instance.worldConfig;
        center = ChunkIndex.GetFromPosition(position, config.sizeOfChunk);
        foreach (Chunk chunk in chunkIndexToChunk.Values) {
            if (GetLod(chunk.index) != chunk.currentLodNumber)
                chunk.CreateChunk(GetLod(chunk.index), false);
        }
        int side = config.viewDistance * 2 + 1;
        for (int k = 0; k < side * side; k++) {
            ChunkIndex index = new ChunkIndex(center.x + k % side - config.viewDistance, 0, center.z + k / side - config.viewDistance);
            if (chunkIndexToChunk.ContainsKey(index))
                continue;
            GameObject obj = new GameObject("Chunk " + index);
            obj.transform.SetParent(transform);
            obj.transform.position = new Vector3(index.x * config.sizeOfChunk, 0, index.z * config.sizeOfChunk);
            Chunk chunk = obj.AddComponent<Chunk>();
            chunk.Init(index, dto);
            chunkIndexToChunk[index] = chunk;
            chunk.CreateChunk(GetLod(index), false);
        }
    }

    int GetLod(ChunkIndex index) => Mathf.Max(Mathf.Abs(index.x - center.x), Mathf.Abs(index.z - center.z));

    void Update() {
        // Nothing is built before WorldSupervisor.Init.
        if (center != null && !center.Equals(ChunkIndex.GetFromPosition(WorldSupervisor.instance.GetPlayerPosition(), dto.sizeOfChunk)))
            CreateAround(WorldSupervisor.instance.GetPlayerPosition());
    }
}
