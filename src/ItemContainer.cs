/*
 * Holds the item definitions grouped in the inspector and builds caches over them: items by type,
 * items by name, collectables by biome, and each collectable's sprite by item name. Init has to
 * run before GetItem, because the name cache is only created there. The sprite map is created with
 * the object and Init never clears it, so calling Init again only adds to it or overwrites
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;
using Equipment;

public class ItemContainer : MonoBehaviour
{
    public ItemPack startingItem;
    public List<ItemGroup> itemGroups;

    /// <summary>
    /// Filled during Init with one entry per collectable, keyed by item name.
    /// </summary>
    public Dictionary<string, Sprite> resourcesSprites = new Dictionary<string, Sprite>();
    
    //caches
    private Dictionary<PixelColorsProvider.PixelType, HashSet<Collectable>> collectableForBiom; 
    private Dictionary<ItemTypes, HashSet<Item>> itemsForType;
    private Dictionary<string, Item> nameToItem;

    public void Init()
    {
        collectableForBiom = new Dictionary<PixelColorsProvider.PixelType, HashSet<Collectable>>();
        itemsForType = new Dictionary<ItemTypes, HashSet<Item>>();
        nameToItem = new Dictionary<string, Item>();
        foreach (ItemGroup group in itemGroups)
            foreach (Item item in group.items)
                CheckAndAddItem(item);
    }

    public Sprite GetResourceSprite(string name)
    {
        if (resourcesSprites.ContainsKey(name))
            return resourcesSprites[name];
        return null;
    }

    #region Cache

    /// <summary>
    /// Every item goes into the type and name caches, and items that are also Collectable go into
    /// the biome and sprite caches.
    /// </summary>
    private void CheckAndAddItem(Item item)
    {
        CheckAndAddItemType(item);
        CheckAndAddCollectable(item);
    }

    /// <summary>
    /// The HashSet ignores the same item instance added twice. For the name map, a later item with
    /// a duplicate itemName replaces the earlier one.
    /// </summary>
    private void CheckAndAddItemType(Item item)
    {
        if (!itemsForType.ContainsKey(item.type))
            itemsForType[item.type] = new HashSet<Item>();
        itemsForType[item.type].Add(item);
        nameToItem[item.itemName] = item;
    }

    /// <summary>
    /// Items that are not Collectable return here and get no biome or sprite entry.
    /// </summary>
    private void CheckAndAddCollectable(Item item)
    {
        Collectable collectable = item as Collectable;
        if (collectable == null)
            return;

        if (!collectableForBiom.ContainsKey(collectable.biom))
            collectableForBiom[collectable.biom] = new HashSet<Collectable>();

        collectableForBiom[collectable.biom].Add(collectable);

        // Cache Resource sprites;
        resourcesSprites[item.itemName] = collectable.graphic;
    }
    #endregion

    #region Public

    /// <summary>
    /// Returns null for unknown names instead of throwing.
    /// </summary>
    public Item GetItem(string name)
    {
        if (nameToItem.ContainsKey(name))
            return nameToItem[name];
        return null;
    }
    #endregion
}
