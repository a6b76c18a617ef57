/*
 * A named colour for a biome type. SkinList picks among these, and Serializable lets its list show
 * in the inspector.
 */
using System;
using UnityEngine;
using WorldGenerator;

namespace Skins
{
    [Serializable]
    public class Skin
    {
        public string name;
        public Color color;
        public PixelColorsProvider.PixelType biom;

        public Skin(string name, Color color, PixelColorsProvider.PixelType biom)
        {
            this.name = name;
            this.color = color;
            this.biom = biom;
        }
    }
}
