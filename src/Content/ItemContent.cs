/*
 * Builds the item data (collectables, structure items, a starting pack and skins) and places
 * collectable cubes in the world. Fill creates these as ScriptableObjects and hands them to the
 * item and skin managers. It also stores the resource group in a static field, which
 * PlaceCollectables later reads, so Fill has to run before PlaceCollectables.
 */
using System.Collections.Generic;
using Equipment;
using Skins;
using UnityEngine;
using WorldGenerator;
using Biom = WorldGenerator.PixelColorsProvider.PixelType;

/// <summary>
/// Four collectables (one per land biome), an item per placeable structure, a starting pack of one
/// of each structure, and three skins.
/// </summary>
public static class ItemContent
{
    /// <summary>
    /// Set by Fill. PlaceCollectables walks this group, so it fails if Fill has not run first.
    /// </summary>
    static ItemGroup resources;

    public static void Fill(ItemManager items, SkinManager skins, List<BaseStructure> placeable)
    {
        resources = ScriptableObject.CreateInstance<ItemGroup>();
        resources.items = new List<Item> { Collect("Wood", Biom.Forest), Collect("Berry", Biom.Grass),
            Collect("Shell", Biom.Sand), Collect("Stone", Biom.Snow) };
        ItemGroup structures = ScriptableObject.CreateInstance<ItemGroup>();
        structures.items = new List<Item>();
        ItemPack pack = ScriptableObject.CreateInstance<ItemPack>();
        pack.items = new List<ItemEntry>();
        // Each placeable structure becomes a Structure item named after its structName, and the
        // starting pack gets one of each.
        foreach (BaseStructure structure in placeable)
        {
            Item item = ScriptableObject.CreateInstance<Item>();
            item.itemName = structure.structName;
            item.type = ItemTypes.Structure;
            structures.items.Add(item);
            pack.items.Add(new ItemEntry(item, 1));
        }
        // The container sits on the ItemManager's own GameObject. It is assigned through the field
        // named itemContrainer, as that field is spelled.
        ItemContainer container = items.gameObject.AddComponent<ItemContainer>();
        container.itemGroups = new List<ItemGroup> { resources, structures };
        container.startingItem = pack;
        items.itemContrainer = container;

        GameObject skinList = Engine.CreatePrefab("Skins");
        // Skin biomes are bit flags combined with |, so Plain covers both grass and forest.
        skinList.AddComponent<SkinList>().possibleSkins = new List<Skin> { new Skin("Plain", Color.white, Biom.Grass | Biom.Forest),
            new Skin("Sandy", Color.yellow, Biom.Sand | Biom.Water), new Skin("Frosty", Color.cyan, Biom.Snow) };
        skins.skinListPrefab = skinList;
    }

    static Collectable Collect(string name, Biom biom)
    {
        Collectable collectable = ScriptableObject.CreateInstance<Collectable>();
        collectable.itemName = name;
        collectable.type = ItemTypes.Resource;
        collectable.biom = biom;
        collectable.graphic = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        return collectable;
    }

    /// <summary>
    /// One cube of each collectable on the ground around the point, the first 5 units away (out of
    /// reach), each next one 2 units farther.
    /// </summary>
    public static List<CollectableInteractable> PlaceCollectables(Vector3 around)
    {
        List<CollectableInteractable> placed = new List<CollectableInteractable>();
        // There is one cube per resource, in group order: Wood, Berry, Shell, Stone.
        for (int i = 0; i < resources.items.Count; i++)
        {
            // The angle steps 100 degrees and the radius grows by 2. For example, i=0 gives 5
            // units at 0°, and i=3 gives 11 units at 300°.
            float angle = i * 100 * Mathf.Deg2Rad;
            Vector3 p = around + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * (5 + 2 * i);
            RaycastHit hit;
            // The ray starts 1000 units up and casts down for 2000 units against the furniture
            // mask. On a miss, the point keeps the y of around.
            if (Physics.Raycast(p.WithY(1000), Vector3.down, out hit, 2000, LayerConst.GetFurnitureMask()))
                p.y = hit.point.y;
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The cast holds because Fill puts only Collectable instances in this group.
            Collectable collectable = (Collectable)resources.items[i];
            cube.name = collectable.itemName;
            cube.layer = LayerConst.GetInteractableLayer();
            // The cube is lifted half a unit so that the bottom of the unit cube rests on the hit
            // point.
            cube.transform.position = p + Vector3.up * 0.5f;
            cube.GetComponent<Renderer>().material.color = PixelColorsProvider.GetColor(collectable.biom);
            CollectableInteractable interactable = cube.AddComponent<CollectableInteractable>();
            interactable.collectable = collectable;
            placed.Add(interactable);
        }
        return placed;
    }
}
