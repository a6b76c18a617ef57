/// <summary>
/// Catalog categories; the values index CatalogManager.spriteForCategory, so they run from 0.
/// </summary>
public enum CatalogTypes { Buildings, Wooden, Stony }

namespace Structures
{
	public enum SizeClass { Small, Medium, Large }
	public enum Type { Nature, Building, Furniture }
	public enum ScaleMode { None, XYZ }
	public enum RotationMode { None, Full, Fixed }
	public enum PlacingPlace { Ground, Water }
	public enum TerrainEffect { AlwaysUp, FlattenRect }
}
