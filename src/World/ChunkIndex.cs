using System.Linq;
using UnityEngine;

// A chunk's place in the chunk grid (y is always 0); equal coordinates are the same index.
public class ChunkIndex : IVector3Index
{
    public int x { get; }
    public int y { get; }
    public int z { get; }

    public ChunkIndex(int x, int y, int z) {
        this.x = x; this.y = y; this.z = z;
    }

    public static ChunkIndex GetFromPosition(Vector3 worldPos, int sizeOfChunk) {
        return new ChunkIndex(Mathf.FloorToInt(worldPos.x / sizeOfChunk), 0, Mathf.FloorToInt(worldPos.z / sizeOfChunk));
    }

    // Grid coordinates of a world position in this chunk: 0 at its corner, dataSize - 1 at the
    // far edge; positions outside the chunk give values outside that range.
    public Vector2 RealPositionToGrid(Vector3 worldPos, int sizeOfChunk, int dataSize) {
        float scale = (dataSize - 1f) / sizeOfChunk;
        return new Vector2((worldPos.x - x * sizeOfChunk) * scale, (worldPos.z - z * sizeOfChunk) * scale);
    }

    // The eight chunks around this one.
    public ChunkIndex[] neighboursGrid =>
        Enumerable.Range(0, 9).Where(i => i != 4).Select(i => new ChunkIndex(x + i % 3 - 1, y, z + i / 3 - 1)).ToArray();

    public override bool Equals(object obj) => obj is ChunkIndex other && other.x == x && other.y == y && other.z == z;
    public override int GetHashCode() => (x * 397 ^ y) * 397 ^ z;
    public override string ToString() => $"{x}_{y}_{z}"; // used in file names
}
