/*
 * Indexes the structure and group assets from the list holder into lookup tables by name, by type,
 * by biome, and by biome combined with type or size class. It then serves lookups and random picks
 * from those tables. Init must run first: it builds every table with an empty list per enum value,
 * initializes the groups so their size class is known, and then files each asset. Biome membership
 * is a bitwise test of an asset's flags against each PixelType value. Random picks either index
 * with a supplied generator or use the GetRandomItem list helper.
 */
using System.Collections.Generic;
using RandomNumbers;
using Structures;
using UnityEngine;
using WorldGenerator;

public class StructureSupervisor : MonoBehaviour
{
    public StructureListHolder listHolder;
    Dictionary<PixelColorsProvider.PixelType, List<StructureToPlace>> structuresForBioms;
    Dictionary<Type, List<StructureToPlace>> structuresByType;
    Dictionary<int, List<StructureToPlace>> structuresByBiomAndType;
    Dictionary<string, StructureInfo> nameToInfo;
    Dictionary<PixelColorsProvider.PixelType, List<StructureGroup>> groupsForBioms;
    Dictionary<int, List<StructureGroup>> groupsByBiomsAndSize;

    public List<StructureInfo> possibleStructures {
        get {
            return listHolder.structures;
        }
    }

    public List<StructureGroup> possibleGroups {
        get {
            return listHolder.structuresGroup;
        }
    }

    private void InitDictionaries() {
        nameToInfo = new Dictionary<string, StructureInfo>();
        structuresForBioms = new Dictionary<PixelColorsProvider.PixelType, List<StructureToPlace>>();
        structuresByType = new Dictionary<Type, List<StructureToPlace>>();
        groupsForBioms = new Dictionary<PixelColorsProvider.PixelType, List<StructureGroup>>();
        groupsByBiomsAndSize = new Dictionary<int, List<StructureGroup>>();
        structuresByBiomAndType = new Dictionary<int, List<StructureToPlace>>();
        // Every PixelType value gets an empty list in each biome table, plus one list per size
        // class and per type in the combined tables. Later indexing by any enum value therefore
        // finds a list instead of throwing.
        foreach (PixelColorsProvider.PixelType colorType in System.Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            structuresForBioms.Add(colorType, new List<StructureToPlace>());
            groupsForBioms.Add(colorType, new List<StructureGroup>());
            foreach (SizeClass size in System.Enum.GetValues(typeof(SizeClass))) {
                groupsByBiomsAndSize.Add(GetBiomSizeIdentifier(colorType, size), new List<StructureGroup>());
            }
            foreach (Type type in System.Enum.GetValues(typeof(Type))) {
                structuresByBiomAndType.Add(GetBiomTypeIdentifier(colorType, type), new List<StructureToPlace>());
            }
        }
        // structuresByType is filled separately because it does not depend on the biome.
        foreach (Type type in System.Enum.GetValues(typeof(Type))) {
            structuresByType[type] = new List<StructureToPlace>();
        }
    }

    int GetBiomSizeIdentifier(PixelColorsProvider.PixelType pixelType, SizeClass size) {
        // Combines the two enums into one key, e.g. pixel type 4 with size class 2 gives 4 + 630 =
        // 634. Keys for different pairs stay distinct only while pixel type values stay within 0
        // to 314.
        return (int)pixelType + (int)size * 315;
    }

    int GetBiomTypeIdentifier(PixelColorsProvider.PixelType pixelType, Type sType) {
        // Uses the same scheme as GetBiomSizeIdentifier; the two key spaces never mix because they
        // index separate dictionaries.
        return (int)pixelType + (int)sType * 315;
    }

    public void Init() {
        InitDictionaries();
        // Groups are initialized before they are filed, because Init computes the sizeClass that
        // AddGroupToDictionaries uses as part of its key.
        InitGroups();
        possibleStructures.ForEach(AddStructureToDictionaries);
        possibleGroups.ForEach(AddGroupToDictionaries);
    }

    private void AddGroupToDictionaries(StructureGroup structureGroup)
    {
        if (structureGroup == null) {
            return;
        }
        foreach(PixelColorsProvider.PixelType colorType in System.Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            // A group joins each PixelType value that shares at least one flag bit with
            // allowedBioms, so a value combining several flags also collects it.
            if (ShouldAddToBiom(structureGroup.allowedBioms, colorType)) {
                groupsByBiomsAndSize[GetBiomSizeIdentifier(colorType, structureGroup.sizeClass)].Add(structureGroup);
                groupsForBioms[colorType].Add(structureGroup);
            }
        }
    }

    void InitGroups() {
        foreach (StructureGroup groupObj in possibleGroups) {
            if (groupObj != null) {
                groupObj.Init();
            }
        }
    }

    private void AddStructureToDictionaries(StructureInfo structure)
    {
        if (structure == null) {
            return;
        }
        // Every non-null structure is listed by type regardless of biome. A duplicate structName
        // overwrites the earlier entry in the name lookup.
        structuresByType[structure.type].Add(new StructureToPlace(structure));
        nameToInfo[structure.structName] = structure;
        foreach(PixelColorsProvider.PixelType colorType in System.Enum.GetValues(typeof(PixelColorsProvider.PixelType))) {
            if (ShouldAddToBiom(structure.biomFlags, colorType)) {
                // For each matching biome, one entry goes to both the biome list and the
                // biome-and-type list.
                StructureToPlace placeStructure = new StructureToPlace(structure);
                structuresForBioms[colorType].Add(placeStructure);
                structuresByBiomAndType[GetBiomTypeIdentifier(colorType, structure.type)].Add(placeStructure);
            }
        }
    }

    bool ShouldAddToBiom(PixelColorsProvider.PixelType flagsValue, PixelColorsProvider.PixelType enumTest) {
        // For example, flags 0b0101 tested against 0b0100 give 0b0100, so the structure is added;
        // a PixelType value of zero never matches.
        return (flagsValue & enumTest) != 0;
    }

    public StructureInfo GetInfoByName(string name) {
        if (nameToInfo.ContainsKey(name)) {
            return nameToInfo[name];
        }
        return null;
    }

    public BasicStructure GetStructureToPlace(string id) {
        BasicStructure structure = null;
        if (nameToInfo.ContainsKey(id)) {
            StructureInfo info = nameToInfo[id];
            // Each call instantiates a fresh copy of the prefab; an unknown id yields null.
            structure = GameObject.Instantiate(info.prefab).GetComponent<BasicStructure>();
        }
        return structure;
    }

    public StructureToPlace GetRandomStructure(Color color) {
        return GetStructuresPerBiom(color).GetRandomItem();
    }

    public StructureToPlace GetRandomStructure(PixelColorsProvider.PixelType biom) {
        return GetStructuresPerBiom(biom).GetRandomItem();
    }

    public StructureToPlace GetRandomStructure(PixelColorsProvider.PixelType biom, RandomNumbersGenerator rng) {
         List<StructureToPlace> structures = GetStructuresPerBiom(biom);
         // An empty biome gives a default StructureToPlace whose structureInfo is null, so callers
         // must check it.
         if (structures == null || structures.Count == 0) {
            return new StructureToPlace();
         }
         return structures[rng.Range(0, structures.Count)];
    }

    public StructureToPlace GetRandomStructureOfType(PixelColorsProvider.PixelType biom, Structures.Type sType, RandomNumbersGenerator rng) {
         List<StructureToPlace> structures = GetStructuresPerBiomOfType(biom, sType);
         if (structures == null || structures.Count == 0) {
            return new StructureToPlace();
         }
         return structures[rng.Range(0, structures.Count)];
    }

    public List<StructureToPlace> GetStructuresPerBiomOfType(PixelColorsProvider.PixelType biom, Structures.Type sType) {
        return structuresByBiomAndType[GetBiomTypeIdentifier(biom, sType)];
    }

    public List<StructureToPlace> GetStructuresPerBiom(Color color) {
        return GetStructuresPerBiom(PixelColorsProvider.ColorToPixelType(color));
    }

    public List<StructureToPlace> GetStructuresPerBiom(PixelColorsProvider.PixelType biom) {
        if (structuresForBioms.ContainsKey(biom)) {
            return structuresForBioms[biom];
        }
        // Biomes missing from the table get a new empty list rather than null.
        return new List<StructureToPlace>();
    }

    /// <summary>
    /// Pairs a structure asset with a placement offset; the single-argument constructor leaves the
    /// offset at zero.
    /// </summary>
    public struct StructureToPlace {
        public StructureInfo structureInfo;
        public Vector3 offset;

        public StructureToPlace(StructureInfo structureInfo, Vector3 offset)
        {
            this.structureInfo = structureInfo;
            this.offset = offset;
        }

        public StructureToPlace(StructureInfo structureInfo) {
            this.structureInfo = structureInfo;
            offset = Vector3.zero;
        }
    }

    public StructureGroup GetGroupByName(string nameToFind) {
        // Linear search by name that returns null when no group matches.
        return possibleGroups.Find((StructureGroup groupObj) => { return groupObj.structName == nameToFind; } );
    }

    public StructureGroup GetRandomGroup(PixelColorsProvider.PixelType biom, SizeClass size) {
        int id = GetBiomSizeIdentifier(biom, size);
        // Returns null for an empty bucket instead of picking from it.
        if (groupsByBiomsAndSize[id].Count > 0)
            return groupsByBiomsAndSize[id].GetRandomItem();
        return null;
    }

    public StructureGroup GetRandomGroup(Color color, SizeClass size) {
        return GetRandomGroup(PixelColorsProvider.ColorToPixelType(color), size);
    }

    public StructureGroup GetRandomGroup(Color color) {
        return GetGroupsPerBiom(color).GetRandomItem();
    }

    public StructureGroup GetRandomGroup(PixelColorsProvider.PixelType biom) {
        return GetGroupsPerBiom(biom).GetRandomItem();
    }

    public List<StructureGroup> GetGroupsPerBiom(Color color) {
        return GetGroupsPerBiom(PixelColorsProvider.ColorToPixelType(color));
    }

    public List<StructureGroup> GetGroupsPerBiom(PixelColorsProvider.PixelType biom) {
        if (structuresForBioms.ContainsKey(biom)) {
            return groupsForBioms[biom];
        }
        return new List<StructureGroup>();
    }
}
