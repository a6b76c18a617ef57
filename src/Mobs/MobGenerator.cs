/*
 * Spawns, places and changes the detail level of one chunk's mobs, one mob per frame, using
 * coroutines run on the chunk's MonoBehaviour. The mob list is fetched from the provider on the
 * first UpdateMobs call that has chunk data. Spawned Mob components are keyed by the hash code of
 * their MobInstanceData. Only one pass runs at a time, because each new pass stops the previous
 * one. A detail level above 3 hides the mobs, and the placing flag records that a full placing
 * pass is still owed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mobs
{
	public class MobGenerator
	{
		/// <summary>
		/// Stays null until the first UpdateMobs(data, lod). The coroutines and
		/// OnChunkColliderEnable do nothing while it is null.
		/// </summary>
		private List<MobInstanceData> chunkMobs;

		/// <summary>
		/// The key is GetHashCode of the mob's MobInstanceData. That class does not override it, so
		/// the key follows the object reference.
		/// </summary>
		public Dictionary<int, Mob> mobs;
		private ChunkInitDTO dto;

		private ChunkIndex index;
		private Chunk chunk;
		private MonoBehaviour coroutineProvider;
		private Coroutine updating;
		/// <summary>
		/// Set when a placing pass starts, and cleared only when the pass finishes at a level of 3
		/// or below.
		/// </summary>
		private bool placing;

		public MobGenerator(MonoBehaviour coroutineProvider, ChunkIndex index, ChunkInitDTO dto)
		{
			this.coroutineProvider = coroutineProvider;
			chunk = coroutineProvider.GetComponent<Chunk>();
			this.dto = dto;

			this.index = index;
			mobs = new Dictionary<int, Mob>();
		}

		public void OnChunkColliderEnable(bool enable)
		{
			if (chunkMobs == null)
				return;
			for (int i = 0; i < chunkMobs.Count; i++)
			{
				// Only mobs that have already been spawned get the call.
				if (mobs.ContainsKey(chunkMobs[i].GetHashCode()))
				{
					mobs[chunkMobs[i].GetHashCode()].OnChunkColliderEnable(enable);
				}
			}
		}

		public void UpdateMobs(ChunkData data, int lod)
		{
			if (chunkMobs == null)
				chunkMobs = dto.mobProvider.GetOrCreateMobsForData(index, data.colors, dto.dataSize);
			// A pass still under way is stopped, so it cannot show mobs at its older detail level.
			if (updating != null)
				coroutineProvider.StopCoroutine(updating);
			updating = coroutineProvider.StartCoroutine(UpdateMobsCoroutine(data, lod));
		}

		public void UpdateMobs(int lod)
		{
			// Only changes detail level for mobs already spawned. It creates and places nothing,
			// unless a placing pass is still under way or ran while the mobs were hidden: then
			// placing runs again at this level.
			if (placing)
			{
				UpdateMobs(chunk.GetOrCreateChunkData(), lod);
				return;
			}
			if (updating != null)
				coroutineProvider.StopCoroutine(updating);
			updating = coroutineProvider.StartCoroutine(UpdateMobLod(lod));
		}

		public IEnumerator UpdateMobsCoroutine(ChunkData data, int lod)
		{
			if (chunkMobs == null)
				yield break;
			// This is set before the loop, so an UpdateMobs(lod) call that interrupts the pass
			// will rerun placing.
			placing = true;
			for (int i = 0; i < chunkMobs.Count; i++)
			{
				if (lod > 3)
				{
					if (mobs.ContainsKey(chunkMobs[i].GetHashCode()))
					{
						mobs[chunkMobs[i].GetHashCode()].gameObject.SetActive(false);
					}

					continue;
				}

				if (!mobs.ContainsKey(chunkMobs[i].GetHashCode()))
				{
					// CreateMob stores the new mob in mobs, so the lookups below find it.
					CreateMob(data.points, chunkMobs[i], lod);
				}

				mobs[chunkMobs[i].GetHashCode()].gameObject.SetActive(true);
				mobs[chunkMobs[i].GetHashCode()].LoadLod(lod);
				PlaceMob(mobs[chunkMobs[i].GetHashCode()], data.points, chunkMobs[i].placePosition,
					chunkMobs[i].positionOffset);
				// Each mob takes one frame, so 20 mobs need 20 frames.
				yield return new WaitForEndOfFrame();
			}
			// Above LOD 3 the pass created and placed nothing, so it is still owed.
			placing = lod > 3;
		}

		public IEnumerator UpdateMobLod(int lod)
		{
			if (chunkMobs == null)
				yield break;
			for (int i = 0; i < chunkMobs.Count; i++)
			{
				if (lod > 3)
				{
					if (mobs.ContainsKey(chunkMobs[i].GetHashCode()))
					{
						mobs[chunkMobs[i].GetHashCode()].gameObject.SetActive(false);
					}

					continue;
				}

				// Mobs not spawned yet are skipped here, because only the placing pass creates
				// them.
				if (mobs.ContainsKey(chunkMobs[i].GetHashCode()))
				{
					mobs[chunkMobs[i].GetHashCode()].gameObject.SetActive(true);
					mobs[chunkMobs[i].GetHashCode()].LoadLod(lod);
				}

				yield return new WaitForEndOfFrame();
			}
		}

		public void RegisterMobToChunk(GameObject spawnedMob)
		{
			var mob = spawnedMob.GetComponent<Mob>();
			mobs.AddOrReplace(mob.runtimeData.GetHashCode(), mob);
			chunkMobs.Add(mob.runtimeData);
			// The mob is shown or hidden at once to match the chunk's current detail level.
			UpdateMobLod(mob, chunk.currentLodNumber);
		}

		private void UpdateMobLod(Mob mob, int lod)
		{
			if (lod > 3)
			{
				mob.gameObject.SetActive(false);
				return;
			}

			mob.gameObject.SetActive(true);
			mob.LoadLod(lod);
		}

		public void UnregisterMobFromChunk(GameObject spawnedMob)
		{
			var mob = spawnedMob.GetComponent<Mob>();
			mobs.Remove(mob.runtimeData.GetHashCode());
			// The mob is removed from both collections, but its GameObject is left as it is.
			chunkMobs.Remove(mob.runtimeData);
		}

		private Mob CreateMob(float[,] values, MobInstanceData data, int lod)
		{
			var m = dto.mobSpawner.GetMobToPlace(data.prefabID);
			m.Init(data, lod, index);
			mobs[data.GetHashCode()] = m;
			return m;
		}

		private void PlaceMob(Mob obj, float[,] values, Vector2 placePos, Vector3 offset)
		{
			Vector2 mobTrianglePoint = Vector2.zero;
			Vector3 mobWorldPosition = Vector3.zero;

			obj.gameObject.transform.SetParent(coroutineProvider.transform);

			// The grid size comes from the first dimension of the height array.
			chunk.GetPositionsFromGrid(values.GetLength(0), placePos, out mobTrianglePoint,
				out mobWorldPosition);
			var trianglePlane = chunk.GetTriangleHit(values, mobTrianglePoint);
			float distance = 0f;
			// The distance along the upward ray becomes the mob's Y as it stands, without adding
			// the start's Y. Unity's Plane.Raycast gives 0 when the ray is parallel to the plane,
			// and a negative distance when the plane is below the start.
			trianglePlane.Raycast(new Ray(mobWorldPosition, Vector3.up), out distance);
			obj.Place(mobWorldPosition.WithY(distance), false, trianglePlane);
		}
	}
}
