/*
 * Serializable record of one mob placed in a chunk, the unit that gets saved per chunk. Its name
 * ties it back to its MobInfo.
 */
using System;
using UnityEngine;

namespace Mobs
{
	[Serializable]
	public class MobInstanceData
	{
		public string prefabID;
		/// <summary>
		/// A private field marked SerializeField, so JsonUtility writes it. JsonUtility ignores
		/// properties.
		/// </summary>
		[SerializeField] private Vector2 _placePosition;
		public WorldGenerator.PixelColorsProvider.PixelType biom;
		public Vector3 positionOffset;
		public float yRot;
		public float yPosition = -3000;

		public MobInstanceData(string name, Vector2 placePosition, Vector3 positionOffset, float yRot,
			WorldGenerator.PixelColorsProvider.PixelType biom)
		{
			prefabID = name;
			this.placePosition = placePosition;
			this.positionOffset = positionOffset;
			this.yRot = yRot;
			this.biom = biom;
		}

		public Vector2 placePosition
		{
			get => _placePosition;
			set => _placePosition = value;
		}

		public MobInfo ProvideInfo()
		{
			// Returns null if no registered kind has this name.
			return WorldSupervisor.instance.mobSupervisor.GetInfoByName(prefabID);
		}
	}
}
