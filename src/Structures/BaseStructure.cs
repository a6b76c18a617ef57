using UnityEngine;

/// <summary>
/// Anything the catalog offers: a single structure (StructureInfo) or a group (StructureGroup).
/// </summary>
public class BaseStructure : ScriptableObject
{
	public string structName;
	public CatalogTypes catalogType;
	public Vector3 size;

	/// <summary>
	/// True for items placed in the isometric structure mode, false for furniture placing.
	/// </summary>
	public virtual bool IsometricPlacement () {
		return false;
	}
}
