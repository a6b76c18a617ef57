using System;
using Structures;
using UnityEngine;

[Serializable]
public class WorldConfig
{
    public int sizeOfChunk = 20;
    public int dataSize = 11; // grid points per side; neighbours share their edge points
    public float limitHeight = 100;
    // Chunks built on each side of the player's chunk: with 2, every chunk next to the player's
    // has all its neighbours, which a placement there rebuilds.
    public int viewDistance = 2;

    // By footprint area: up to 16 small, up to 100 medium, above that large.
    public SizeClass GetSizeClassFromRect(Rect rect) {
        float area = rect.width * rect.height;
        return area <= 16 ? SizeClass.Small : area <= 100 ? SizeClass.Medium : SizeClass.Large;
    }
}
