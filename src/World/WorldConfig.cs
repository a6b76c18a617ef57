using System;
using Structures;
using UnityEngine;

[Serializable]
public class WorldConfig
{
    public int sizeOfChunk = 20;
    public int dataSize = 11; // grid points per side; neighbours share their edge points
    public float limitHeight = 100;
    public int viewDistance = 1; // chunks built on each side of the player's chunk

    // By footprint area: up to 16 small, up to 100 medium, above that large.
    public SizeClass GetSizeClassFromRect(Rect rect) {
        float area = rect.width * rect.height;
        return area <= 16 ? SizeClass.Small : area <= 100 ? SizeClass.Medium : SizeClass.Large;
    }
}
