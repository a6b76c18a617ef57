using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WorldGenerator;

namespace WorldGenerator
{
    // Biome kinds and the colours that stand for them in ChunkData.colors and on the terrain mesh.
    public class PixelColorsProvider
    {
        [Flags]
        public enum PixelType { None = 0, Water = 1, Sand = 2, Grass = 4, Forest = 8, Snow = 16 }

        static readonly Dictionary<PixelType, Color> colors = new Dictionary<PixelType, Color> {
            { PixelType.Water, new Color(0.2f, 0.4f, 0.9f) },
            { PixelType.Sand, new Color(0.9f, 0.85f, 0.55f) },
            { PixelType.Grass, new Color(0.4f, 0.8f, 0.3f) },
            { PixelType.Forest, new Color(0.15f, 0.5f, 0.2f) },
            { PixelType.Snow, new Color(0.95f, 0.95f, 1f) }
        };

        // Black for None or a combination of kinds.
        public static Color GetColor(PixelType type) => colors.TryGetValue(type, out Color color) ? color : Color.black;

        // None for a colour that is no biome's.
        public static PixelType ColorToPixelType(Color color) => colors.FirstOrDefault(kvp => kvp.Value == color).Key;
    }
}

public static class BiomChecker
{
    // The biome of the nearest grid point of the chunk under the position, None without a chunk.
    public static PixelColorsProvider.PixelType WorldPositionToBiom(Vector3 position) {
        WorldConfig config = WorldSupervisor.instance.worldConfig;
        ChunkIndex index = ChunkIndex.GetFromPosition(position, config.sizeOfChunk);
        Chunk chunk = WorldSupervisor.instance.chunkCreator.TryToGetChunk(index);
        if (chunk == null) {
            return PixelColorsProvider.PixelType.None;
        }
        Vector2 grid = index.RealPositionToGrid(position, config.sizeOfChunk, config.dataSize);
        return PixelColorsProvider.ColorToPixelType(chunk.GetOrCreateChunkData().colors[Mathf.RoundToInt(grid.x), Mathf.RoundToInt(grid.y)]);
    }
}
