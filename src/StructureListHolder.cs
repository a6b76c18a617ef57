/*
 * Holds the structure and group asset lists that the supervisor indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class StructureListHolder : MonoBehaviour
{
    public List<StructureInfo> structures;
    public List<StructureGroup> structuresGroup;
}
