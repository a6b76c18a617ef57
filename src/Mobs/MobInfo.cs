/*
 * Asset describing one kind of mob, with a copy constructor and a list extension that picks a kind
 * by spawn probability.
 */
using System.Collections.Generic;
using WorldGenerator;
using UnityEngine;

namespace Mobs
{
	[CreateAssetMenu(fileName = "Mob", menuName = "World/Mob", order = 2)]
	public class MobInfo : ScriptableObject
	{
		[HideInInspector] public string mobName;
		public Vector2 placePosition;
		public GameObject prefab;
		/// <summary>
		/// MobsSupervisor tests these flags bitwise against each terrain kind.
		/// </summary>
		public PixelColorsProvider.PixelType biomFlags;
		public int limitPerChunk;
		[Range(0f, 1f)] public float spawnProbability;
		[Range(0f, 1f)] public float groupingProbability;
		public MobLogic movementLogic;
		public float moveSpeed;

		public int minimalGroupSize = 3;

		public MobInfo(MobInfo info)
		{
			mobName = info.mobName;
			placePosition = info.placePosition;
			prefab = info.prefab;
			biomFlags = info.biomFlags;
			limitPerChunk = info.limitPerChunk;
			spawnProbability = info.spawnProbability;
			groupingProbability = info.groupingProbability;
			movementLogic = info.movementLogic;
			moveSpeed = info.moveSpeed;
			minimalGroupSize = info.minimalGroupSize;
		}
	}

	public static class MobInfoExtension
	{
		/// <summary>
		/// Draws one threshold in [0,1] and returns the first entry whose probability is above it,
		/// so list order matters. With [0.3, 0.8], a threshold of 0.5 gives the second entry and
		/// 0.2 gives the first. The result is null when nothing passes or the list is empty.
		/// </summary>
		public static MobInfo GetRandomMobByProbability(this List<MobInfo> list)
		{
			var probToPass = 1f - Random.Range(0f, 1f);
			foreach (var info in list)
			{
				if (info.spawnProbability > probToPass)
				{
					return info;
				}
			}

			return null;
		}
	}
}
