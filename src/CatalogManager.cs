/*
 * Builds lookup tables over structure definitions taken from inspector-assigned lists, and serves
 * them by category along with a sprite and a debug colour for each category. Init walks every list
 * once, fills a by-category map and a by-name map, and the getters then read those maps, so Init
 * has to run before any of them.
 */
using Common.Managers;
using System.Collections.Generic;
using UnityEngine;

public class BaseStructureList : MonoBehaviour
{
    public List<BaseStructure> items;
}

public class CatalogManager : Manager
{
    public List<BaseStructureList> lists;
    public Sprite[] spriteForCategory;

    private Dictionary<string, BaseStructure> structuresByName;
    private Dictionary<CatalogTypes, List<BaseStructure>> structuresByType;
    /// <summary>
    /// When lists is null the method returns before creating the maps, so both stay unset. Null
    /// items are skipped. If two structures share a structName, the later one in list order
    /// replaces the earlier in the name map, while both stay in their category lists.
    /// </summary>
    public override void Init()
    {
        if (lists == null)
            return;

        structuresByName = new Dictionary<string, BaseStructure>();
        structuresByType = new Dictionary<CatalogTypes, List<BaseStructure>>();

        foreach (BaseStructureList list in lists)
            foreach (BaseStructure structure in list.items)
            {
                if (structure == null)
                    continue;
                if (!structuresByType.ContainsKey(structure.catalogType))
                    structuresByType[structure.catalogType] = new List<BaseStructure>();
               
                structuresByType[structure.catalogType].Add(structure);
                structuresByName[structure.structName] = structure;
            }
    }
    
    public Dictionary<CatalogTypes, List<BaseStructure>> GetCatalogContent()
    {
        return structuresByType;
    }

    /// <summary>
    /// Returns the cached list itself, so a caller that edits it changes the catalog. An unknown
    /// category gets a new empty list that is not stored.
    /// </summary>
    public List<BaseStructure> GetItemsForCategory(CatalogTypes catalogType)
    {
        if (structuresByType.ContainsKey(catalogType))
            return structuresByType[catalogType];

        return new List<BaseStructure>();
    }

    /// <summary>
    /// The enum's integer value is the array index, so spriteForCategory must be ordered to match
    /// CatalogTypes and hold an entry for every value passed in.
    /// </summary>
    public Sprite GetSpriteForCategory(CatalogTypes type)
    {
        return spriteForCategory[(int)type];
    }


    public Color GetDebugColor(CatalogTypes type)
    {
        switch (type)
        {
            case CatalogTypes.Buildings:
                return Color.yellow;
            case CatalogTypes.Wooden:
                return Color.blue;
            case CatalogTypes.Stony:
                return Color.red;
            default:
                return Color.white;
        }
    }
}
