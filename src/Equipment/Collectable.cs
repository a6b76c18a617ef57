using UnityEngine;
using WorldGenerator;

namespace Equipment
{
    /// <summary>
    /// A resource gathered in the world, growing in one biome.
    /// </summary>
    public class Collectable : Item
    {
        public PixelColorsProvider.PixelType biom;
        public Sprite graphic;
    }
}
