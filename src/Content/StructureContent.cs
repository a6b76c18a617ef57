/*
 * Defines four structures, a camp group built from them, and the catalog list with its category
 * sprites. Info creates each structure with ground placement, no rotation or scaling and a cube
 * prefab, and Fill then changes per-structure settings afterwards. The structures and the group go
 * to the structure supervisor's list holder, and the catalog manager gets one list holding all
 * five entries and three category sprites.
 */
using System.Collections.Generic;
using Structures;
using UnityEngine;
using Pixel = WorldGenerator.PixelColorsProvider.PixelType;

/// <summary>
/// The structures, the structure group and the catalog, with blank cubes as placeholder art.
/// </summary>
public static class StructureContent
{
    public static void Fill(StructureSupervisor s, CatalogManager c) {
        // The last argument is the per-chunk limit, so at most 6 trees per chunk.
        StructureInfo tree = Info("Tree", Structures.Type.Nature, CatalogTypes.Wooden, new Vector3(1, 3, 1), Color.green, Pixel.Grass | Pixel.Forest, 6);
        // Trees get full rotation and uniform XYZ scaling between 0.8 and 1.3. These settings
        // override the defaults that Info sets.
        tree.rotationMode = RotationMode.Full;
        tree.scaleMode = Structures.ScaleMode.XYZ;
        tree.scaleMin = 0.8f;
        tree.scaleMax = 1.3f;
        StructureInfo rock = Info("Rock", Structures.Type.Nature, CatalogTypes.Stony, new Vector3(1, 1, 1), Color.gray, Pixel.Sand | Pixel.Grass | Pixel.Snow, 4);
        rock.scaleMode = Structures.ScaleMode.XYZ;
        rock.scaleMin = 0.7f;
        rock.scaleMax = 1.2f;
        StructureInfo hut = Info("Hut", Structures.Type.Building, CatalogTypes.Buildings, new Vector3(3, 2, 3), Color.yellow, Pixel.Grass | Pixel.Forest | Pixel.Snow, 1);
        // The hut flattens a rectangle of terrain, with both ranges set to 4.
        hut.terrainEffect = TerrainEffect.FlattenRect;
        hut.xRange = hut.yRange = 4;
        StructureInfo crate = Info("Crate", Structures.Type.Furniture, CatalogTypes.Wooden, new Vector3(1, 1, 1), Color.red, Pixel.Sand | Pixel.Grass, 2);

        // The camp's name and structName are set to the same value, as Info does for single
        // structures.
        StructureGroup camp = ScriptableObject.CreateInstance<StructureGroup>();
        camp.name = camp.structName = "Camp";
        camp.catalogType = CatalogTypes.Buildings;
        camp.size = new Vector3(8, 2, 8);
        camp.allowedBioms = Pixel.Grass | Pixel.Forest;
        // The four lists hold three entries each, and entry i goes with entry i in the other
        // lists. The hut sits at the centre, one crate sits at (3,0) turned 90 degrees, and a
        // second crate sits at (-3,1).
        camp.structuresUsed = new List<StructureInfo> { hut, crate, crate };
        camp.positionsFromCenter = new List<Vector2> { Vector2.zero, new Vector2(3, 0), new Vector2(-3, 1) };
        camp.yRotations = new List<float> { 0, 90, 0 };
        camp.scales = new List<Vector3> { Vector3.one, Vector3.one, Vector3.one };

        StructureListHolder holder = new GameObject("StructureListHolder").AddComponent<StructureListHolder>();
        // This list is the content the structure supervisor reads through listHolder. The catalog
        // below is a separate list.
        holder.structures = new List<StructureInfo> { tree, rock, hut, crate };
        holder.structuresGroup = new List<StructureGroup> { camp };
        s.listHolder = holder;

        BaseStructureList catalogList = new GameObject("CatalogList").AddComponent<BaseStructureList>();
        // The catalog shows the camp group alongside the four single structures.
        catalogList.items = new List<BaseStructure> { camp, hut, tree, crate, rock };
        c.lists = new List<BaseStructureList> { catalogList };
        c.spriteForCategory = new Sprite[3];
        // Sprite i is named after the CatalogTypes value numbered i, so the loop covers values 0
        // to 2.
        for (int i = 0; i < 3; i++) {
            c.spriteForCategory[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            c.spriteForCategory[i].name = ((CatalogTypes)i).ToString();
        }
    }

    /// <summary>
    /// A structure on ground with no rotation or scaling; its prefab is a root with BasicStructure
    /// and a cube of the given size standing on the root's pivot.
    /// </summary>
    static StructureInfo Info(string name, Structures.Type type, CatalogTypes catalogType, Vector3 size, Color color, Pixel bioms, int limit) {
        StructureInfo info = ScriptableObject.CreateInstance<StructureInfo>();
        info.name = info.structName = name;
        info.type = type;
        info.catalogType = catalogType;
        info.size = size;
        info.biomFlags = bioms;
        info.limitPerChunk = limit;
        info.rotationMode = RotationMode.Fixed;
        info.scaleMode = Structures.ScaleMode.None;
        info.placeMode = PlacingPlace.Ground;
        info.terrainEffect = TerrainEffect.AlwaysUp;
        info.prefab = Engine.CreatePrefab(name);
        info.prefab.AddComponent<BasicStructure>();
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.transform.SetParent(info.prefab.transform);
        // The cube is raised by half its height so that its base sits on the prefab's pivot.
        cube.transform.localPosition = new Vector3(0, size.y * 0.5f, 0);
        cube.transform.localScale = size;
        cube.GetComponent<MeshRenderer>().material.color = color;
        return info;
    }
}
