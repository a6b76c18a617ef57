/*
 * Holds the possible skins and picks one at random, preferring skins whose biome matches the
 * request.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

namespace Skins
{
    public class SkinList : MonoBehaviour
    {
        public List<Skin> possibleSkins = new List<Skin>();

        public Skin GetRandomSkin()
        {
            return possibleSkins.GetRandomItem();
        }

        /// <summary>
        /// A random skin made for the biome, else any.
        /// </summary>
        public Skin GetRandomSkin(PixelColorsProvider.PixelType biom)
        {
            // biom works as bit flags: a skin matches when it shares any flag with the request. A
            // request of zero matches none, so any skin can be picked.
            List<Skin> matching = possibleSkins.FindAll(s => (s.biom & biom) != 0);
            return matching.Count > 0 ? matching.GetRandomItem() : GetRandomSkin();
        }
    }
}
