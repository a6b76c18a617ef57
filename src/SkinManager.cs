/*
 * Loads the list of skins from a prefab at startup and hands out skins by index, at random, or at
 * random within a biome.
 */
using Common.Managers;
using Skins;
using UnityEngine;
using WorldGenerator;

public class SkinManager : Manager
{
    [HideInInspector]
    public SkinList skinListInstance;
    public GameObject skinListPrefab;
    public Texture brdfTexture;
    public int skinsUnlockedOnStart = 1;

    public override void Init()
    {
        // Init has to run before the getters, which all read this instance.
        skinListInstance = Object.Instantiate(skinListPrefab, transform).GetComponent<SkinList>();
    }

    #region Public
    /// <summary>
    /// An index past the end is reset to 0 and written back through the ref. With 3 skins, an index
    /// of 5 becomes 0 and returns the first skin.
    /// </summary>
    public Skin GetSkinByIndex(ref int index)
    {
        index = index > skinListInstance.possibleSkins.Count - 1 ? 0 : index;
        return skinListInstance.possibleSkins[index];
    }

    public Skin GetRandomSkin()
    {
        return skinListInstance.GetRandomSkin();
    }

    public Skin GetRandomSkin(PixelColorsProvider.PixelType biom)
    {
        return skinListInstance.GetRandomSkin(biom);
    }
    #endregion
}
