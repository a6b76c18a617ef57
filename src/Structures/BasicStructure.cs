using UnityEngine;
using Structures;

/// <summary>
/// The component on every structure prefab; StructureGenerator creates, shows and places it.
/// </summary>
public class BasicStructure : MonoBehaviour
{
	/// <summary>
	/// Level of detail up to which the renderers stay on when the info has disableIfNoLod.
	/// </summary>
	const int maxShownLod = 2;
	public StructureInstanceData runtimeData;

	/// <summary>
	/// World bounds of all its renderers.
	/// </summary>
	public Bounds bounds {
		get {
			Bounds result = Common.Utils.RenderersBounds.MaximumBounds(gameObject);
			result.center += transform.position;
			return result;
		}
	}

	public void Init (StructureInstanceData data, int lod) {
		runtimeData = data;
		transform.rotation = Quaternion.Euler(0, data.yRot, 0);
		LoadLod(lod);
	}

	public void LoadLod (int lod) {
		StructureInfo info = runtimeData.ProvideInfo();
		bool show = lod <= maxShownLod || info == null || !info.disableIfNoLod;
		foreach (Renderer rend in GetComponentsInChildren<Renderer>()) {
			rend.enabled = show;
		}
	}

	/// <summary>
	/// Structures stand upright on their yaw: AlwaysUp ones by rule, FlattenRect ones on the
	/// ground flattened under them, so the terrain plane is not used for tilting.
	/// </summary>
	public void Place (Vector3 worldPos, bool flag, Plane terrainPlane, Vector3 scale) {
		transform.position = worldPos;
		transform.rotation = Quaternion.Euler(0, runtimeData.yRot, 0);
		transform.localScale = scale;
	}

	/// <summary>
	/// Offset from the pivot down to the base (negative when the pivot sits above it), so
	/// subtracting it puts the base where the pivot was.
	/// </summary>
	public Vector3 GetGroundPositionDiff () {
		return new Vector3(0, bounds.min.y - transform.position.y, 0);
	}
}
