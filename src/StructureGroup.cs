/*
 * Expands a group asset into its member structures, using parallel lists read at the same index as
 * structuresUsed for each member's offset from the centre, its Y rotation and its scale.
 * AddDataToSpawn emits spawn records for a rotated, resized placement. SpawnToParent instantiates
 * the member prefabs under a parent.
 */
using System.Collections.Generic;
using Structures;
using UnityEngine;
using WorldGenerator;

[CreateAssetMenu (fileName = "StructureGroup", menuName = "World/StructureGroup", order = 1)]
public class StructureGroup : BaseStructure {
	public SizeClass sizeClass;
	public PixelColorsProvider.PixelType allowedBioms;
	public List<StructureInfo> structuresUsed;
	public List<Vector2> positionsFromCenter;
	public List<float> yRotations;
	public List<Vector3> scales;

	public virtual void Init () {
		sizeClass = WorldSupervisor.instance.worldConfig.GetSizeClassFromRect(new Rect(0, 0, size.x, size.z));
	}

	public virtual void AddDataToSpawn (List<StructureInstanceData> list, Vector2 structurePosition, float resize, float yRot) {
		int i = 0;
		foreach (StructureInfo info in structuresUsed) {
			Vector3 rotPositionFromCenter =  Quaternion.AngleAxis(yRot, Vector3.up) * new Vector3(positionsFromCenter[i].x, 0, positionsFromCenter[i].y);
			// Only the offset is turned and scaled, e.g. position (10,4) plus offset (2,0) at resize
			// 2 and yRot 0 gives (14,4).
			Vector2 actualPosition = structurePosition + new Vector2(rotPositionFromCenter.x, rotPositionFromCenter.z) * resize;
			// The record's rotation is the member's own angle plus the group's, e.g. 90 plus 45
			// gives 135; it takes the group's biome flags and gets no position offset.
			list.Add(new StructureInstanceData(info.structName, actualPosition, Vector3.zero, yRotations[i] + yRot, allowedBioms, scales[i], false));
			i++;
		}
	}

	public List<GameObject> SpawnToParent (Transform parent, Vector3 offset) {
		List<GameObject> spawned = new List<GameObject>();
		for (int i = 0; i < structuresUsed.Count; i++) {
			var obj = GameObject.Instantiate(structuresUsed[i].prefab);
			var structure = obj.GetComponent<BasicStructure>();
			obj.transform.SetParent(parent);
			obj.transform.localPosition = new Vector3(positionsFromCenter[i].x, 0, positionsFromCenter[i].y).DiffEveryAxis(parent.localScale) - offset;
			// This runs after the local position is set, so the ground correction is subtracted in
			// world space.
			obj.transform.position -= structure.GetGroundPositionDiff();
			obj.transform.eulerAngles = new Vector3(0, yRotations[i], 0);
			obj.transform.localScale = scales[i].DiffEveryAxis(parent.localScale);
			spawned.Add(obj);
		}
		return spawned;
	}

	public override bool IsometricPlacement () {
		return true;
	}
}
