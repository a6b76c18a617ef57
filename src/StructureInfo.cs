/*
 * Describes one placeable structure: its prefab, biome flags, type and the random rotation and
 * scale rules used when it is placed. Its constructor copies every field from another instance
 * except boundingBox.
 */
using System;
using RandomNumbers;
using UnityEngine;
using Structures;
using WorldGenerator;

[CreateAssetMenu (fileName = "Structure", menuName = "World/Structure", order = 1)]
public class StructureInfo : BaseStructure
{
	public Vector2 placePosition;
	public GameObject prefab;
	public PixelColorsProvider.PixelType biomFlags;
	public Structures.Type type;
	public RotationMode rotationMode;
	public Structures.ScaleMode scaleMode = Structures.ScaleMode.None;
	public PlacingPlace placeMode;
	public float scaleMin;
	public float scaleMax;
	public Rect boundingBox;
	public int xRange;
	public int yRange;
	public float range;
	public bool disableIfNoLod;
	public TerrainEffect terrainEffect = TerrainEffect.AlwaysUp;
	public int limitPerChunk;
	public StructureInfo(StructureInfo info) {
		structName = info.structName;
		placePosition = info.placePosition;
		prefab = info.prefab;
		biomFlags = info.biomFlags;
		terrainEffect = info.terrainEffect;
		type = info.type;
		rotationMode = info.rotationMode;
		scaleMode = info.scaleMode;
		placeMode = info.placeMode;
		scaleMin = info.scaleMin;
		scaleMax = info.scaleMax;
		xRange = info.xRange;
		yRange = info.yRange;
		range = info.range;
		disableIfNoLod = info.disableIfNoLod;
		limitPerChunk = info.limitPerChunk;
	}

	public Vector3 GetScale(RandomNumbersGenerator rng) {
        // Only the XYZ mode randomizes, and it draws a single value so all three axes scale
        // evenly; every other mode gives unit scale.
        if (scaleMode == Structures.ScaleMode.XYZ) {
			float scale = rng.Range(scaleMin, scaleMax);
	        return Vector3.one * scale;
		}
		return Vector3.one;
	}

	public float GetRandomRotation(RandomNumbersGenerator rng) {
		switch (rotationMode) {
			case RotationMode.Full:
				return rng.Range(0, 360);
			case RotationMode.Fixed:
				// Picks a multiple of 90 degrees, e.g. a draw of 3 gives 270.
				return rng.Range(0, 4) * 90;
			default:
				return 0;
		}
	}

	/// <summary>
	/// True only when a prefab is set and that prefab carries a BasicStructure component.
	/// </summary>
	public bool IsBasicOrComplex () {
		if (prefab == null) {
			return false;
		}
		if (prefab.GetComponent<BasicStructure>() != null) {
			return true;
		}
		return false;
	}


}
