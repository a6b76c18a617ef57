using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Keeps the flattened regions of each chunk, in that chunk's grid coordinates, and their file in
// the world's folder.
public class SectorKeeper
{
    [Serializable]
    public class SavedRegion {
        public int x, y, z;
        public Rect region;
        public float posY;
    }

    [Serializable]
    public class SavedRegionList {
        public List<SavedRegion> items = new List<SavedRegion>();
    }

    private Dictionary<ChunkIndex, List<AffectedRegion>> regions = new Dictionary<ChunkIndex, List<AffectedRegion>>();

    // Records a copy of the region; false when the same rect at the same height was already known.
    public bool UseAffectedRegion(ChunkIndex index, AffectedRegion region) {
        if (!regions.TryGetValue(index, out List<AffectedRegion> list))
            regions[index] = list = new List<AffectedRegion>();
        AffectedRegion known = list.Find(r => r.region.Equals(region.region));
        if (known != null && known.posY == region.posY)
            return false;
        if (known == null)
            list.Add(known = new AffectedRegion(null, region.region));
        known.posY = region.posY;
        return true;
    }

    // Sets the heights of the grid points inside the regions of this chunk and of its neighbours,
    // so that edits across chunk edges match.
    public void Apply(ChunkIndex index, float[,] points) {
        int n = points.GetLength(0);
        for (int k = 0; k < 9; k++) {
            int dx = k % 3 - 1, dz = k / 3 - 1;
            if (!regions.TryGetValue(new ChunkIndex(index.x + dx, index.y, index.z + dz), out List<AffectedRegion> list))
                continue;
            foreach (AffectedRegion region in list) {
                Rect rect = region.region;
                rect.x += dx * (n - 1);
                rect.y += dz * (n - 1);
                for (int i = 0; i < n; i++)
                    for (int j = 0; j < n; j++)
                        if (rect.Contains(new Vector2(i, j)))
                            points[i, j] = region.posY;
            }
        }
    }

    string FilePath => $"{WorldSupervisor.directory}/Regions.json";

    public void Save() {
        SavedRegionList list = new SavedRegionList();
        foreach (KeyValuePair<ChunkIndex, List<AffectedRegion>> kvp in regions)
            foreach (AffectedRegion region in kvp.Value)
                list.items.Add(new SavedRegion { x = kvp.Key.x, y = kvp.Key.y, z = kvp.Key.z, region = region.region, posY = region.posY });
        File.WriteAllText(FilePath, JsonUtility.ToJson(list));
    }

    public void Load() {
        if (!File.Exists(FilePath))
            return;
        foreach (SavedRegion saved in JsonUtility.FromJson<SavedRegionList>(File.ReadAllText(FilePath)).items)
            UseAffectedRegion(new ChunkIndex(saved.x, saved.y, saved.z), new AffectedRegion(null, saved.region) { posY = saved.posY });
    }
}
