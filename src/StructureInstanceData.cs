/*
 * Records one placed structure instance (prefab name, grid position, offset, rotation, scale,
 * biome and owner) and can look up its StructureInfo through the world's structure supervisor. The
 * serialization callbacks carry the nullable height through Unity serialization by mirroring it
 * into a plain float field.
 */
using System;
using Common;
using Structures;
using UnityEngine;
using WorldGenerator;

[Serializable]
public class StructureInstanceData : ISerializationCallbackReceiver
{
    public string prefabID;
    public Vector2 _placePosition;
    public Vector2 placePosition {
        get {
            return _placePosition;
        }
        set {
            _placePosition = value;
        }
    }
    public PixelColorsProvider.PixelType biom;
    public Vector3 positionOffset;
    public string owner;
    public float? yPosition;
    public float yRot;
    public Vector3 scale;
    public bool shouldSave;
    public float savedYPosition = float.MinValue;

    public StructureInstanceData(string name, Vector2 placePosition, Vector3 positionOffset, float yRot, PixelColorsProvider.PixelType biom, Vector3 scale, bool shouldSave, string owner = null)
    {
        this.prefabID = name;
        this.placePosition = placePosition;
        this.positionOffset = positionOffset;
        this.yRot = yRot;
        this.biom = biom;
        this.scale = scale;
        this.shouldSave = shouldSave;
        this.owner = owner;
    }

    public Rect? GetStructureAffectedPositions() {
        StructureInfo info = ProvideInfo();
        if (info == null) {
            return null;
        }
        // Only FlattenRect structures report an area, and the rect is centred on placePosition;
        // e.g. position (10,20) with ranges 4 and 6 gives Rect(8,17,4,6).
        if (info.terrainEffect == TerrainEffect.FlattenRect) {
            return new Rect(placePosition.x - info.xRange * 0.5f, placePosition.y - info.yRange * 0.5f, info.xRange, info.yRange); 
        }
        return null;
    }

    public StructureInfo ProvideInfo() {
        return WorldSupervisor.instance.structureSupervisor.GetInfoByName(prefabID);
    }

	public void OnBeforeSerialize()
	{
		// float.MinValue marks "no height", so a missing value and a real float.MinValue are saved
		// the same way.
		if (yPosition.HasValue) {
            savedYPosition = yPosition.Value;
        } else {
            savedYPosition = float.MinValue;
        }
	}

	public void OnAfterDeserialize()
	{
		// A saved sentinel leaves yPosition as it was instead of clearing it.
		if (savedYPosition != float.MinValue) {
			yPosition = savedYPosition;
		}
	}
}
