/*
 * Manages the structures of one chunk. On its first call, UpdateStructures fetches the chunk's
 * instance records from the structure provider and maps every record that flattens terrain to an
 * AffectedRegion. It then runs a coroutine that spawns, shows and places the structures at the
 * requested level of detail. Spawned structures live in a dictionary keyed by their record's hash
 * code, which the add, remove and query methods share. Placement puts each structure on the
 * terrain plane the chunk returns and stores the height in its region, which ApplyStructureData
 * hands to the sector keeper. UpdateStructures must run first, because it creates both the record
 * list and the region map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using UnityEngine;
using Structures;

namespace Structures
{
	public class StructureGenerator
	{
		private List<StructureInstanceData> chunkStructures;
		/// <summary>
		/// Holds only records whose terrain effect is FlattenRect; GetStructureAffectedVertices
		/// builds it and AddStructure extends it.
		/// </summary>
		private Dictionary<StructureInstanceData, AffectedRegion> structureAffectedRects;
		public Dictionary<int, BasicStructure> structures;
		private ChunkInitDTO dto;
		private ChunkIndex index;
		Chunk chunk;
		MonoBehaviour coroutineProvider;
		Coroutine updating;

		public StructureGenerator(MonoBehaviour coroutineProvider, ChunkIndex index, ChunkInitDTO dto) {
			this.coroutineProvider = coroutineProvider;
			chunk = coroutineProvider.GetComponent<Chunk>();
			this.dto = dto;
			this.index = index;
			this.structures = new Dictionary<int, BasicStructure>();
		}

		/// <summary>
		/// The structure list and affected regions are fetched once per generator; later calls only
		/// rerun placement for the given level of detail, stopping a placement still under way.
		/// </summary>
		public void UpdateStructures(ChunkData data, int lod) {
			if (chunkStructures == null) {
				chunkStructures = dto.structureProvider.GetOrCreateStructuresForData(index, data.colors, dto.dataSize);
				GetStructureAffectedVertices();
			}
			if (updating != null) {
				// Stopping the running pass keeps two coroutines from placing the same structures
				// at different levels of detail.
				coroutineProvider.StopCoroutine(updating);
			}
			updating = coroutineProvider.StartCoroutine(UpdateStructuresCoroutine(data, lod));
		}

		public void ApplyStructureData() {
			foreach(KeyValuePair<StructureInstanceData, AffectedRegion> kvp in structureAffectedRects) {
				if (!kvp.Value.wasPosSet) {
					continue;
				}
				bool changed = dto.sectorKeeper.UseAffectedRegion(index, kvp.Value);
				// The flag is only ever raised here and never cleared, so one changed region is
				// enough to regenerate the chunk.
				if (!chunk.needsToRegenerate && changed) {
					chunk.needsToRegenerate = true;
				}
			}
		}

		public void AddStructure(AffectedRegion region, Bounds bounds, bool remove, params StructureInstanceData[] instanceData) {
			if (remove) {
				List<StructureInstanceData> toRemove = new List<StructureInstanceData>();
				// The first pass removes spawned structures whose bounds touch the new bounds;
				// records that are not yet spawned are skipped here.
				foreach(StructureInstanceData data in chunkStructures) {
					if (structures.ContainsKey(data.GetHashCode())) {
						BasicStructure structure = structures[data.GetHashCode()];
						if (structure.bounds.Intersects(bounds)) {
							toRemove.Add(data);
						}
					}
				}
				// The second pass removes any record whose place position lies inside the region,
				// spawned or not. A record caught by both passes is listed twice, and its second
				// removal finds nothing.
				foreach(StructureInstanceData data in chunkStructures) {
					if (region.region.Contains(data.placePosition)) {
						toRemove.Add(data);
					}
				}	
				RemoveStructures(toRemove);
			}

			// Only the first record is checked and mapped to the region; Dictionary.Add throws if
			// that record is already mapped.
			if (instanceData[0].GetStructureAffectedPositions().HasValue) {
				structureAffectedRects.Add(instanceData[0], region);
			}
			chunkStructures.AddRange(instanceData);
			// The chunk's records are saved after every addition, including any removals made in
			// the same call.
			dto.structureProvider.SaveStructureKeeper(index);
		}

		private void RemoveStructures(List<StructureInstanceData> toRemove) {
			toRemove.ForEach((StructureInstanceData item) => {
				chunkStructures.Remove(item);
				structureAffectedRects.Remove(item);
				if (structures.ContainsKey(item.GetHashCode())) {
					if (structures[item.GetHashCode()] != null) {
						GameObject.Destroy(structures[item.GetHashCode()].gameObject);
					}
					structures.Remove(item.GetHashCode());
				}
			});
		}

		public void ForcePlaceStructure(StructureInstanceData structureData) {
			ChunkData data = chunk.GetOrCreateChunkData();
			// Only unspawned records are created, and they are placed at level of detail 0 at once
			// instead of waiting for the coroutine; an existing structure is left where it is.
			if (!structures.ContainsKey(structureData.GetHashCode())) {
				CreateStructure(data.points, structureData, 0);
				structures[structureData.GetHashCode()].gameObject.SetActive(true);
				structures[structureData.GetHashCode()].LoadLod(0);
				PlaceStructure(structures[structureData.GetHashCode()], data.points, structureData.placePosition, structureData.positionOffset, structureData.scale);
			}
		}

		public bool DoesRegionContainsStructures(Bounds bounds, string owner) {
			foreach (StructureInstanceData item in chunkStructures) {
				// Only spawned records with a non-empty owner equal to the given one count.
				if (!string.IsNullOrEmpty(item.owner) && owner.Equals(item.owner) && structures.ContainsKey(item.GetHashCode())) {
					BasicStructure structure = structures[item.GetHashCode()];
					if (structure.bounds.Intersects(bounds)) {
						return true;
					}
				}
			}
			return false;
		}
		
		public IEnumerator UpdateStructuresCoroutine(ChunkData data, int lod) {
			if (chunkStructures == null) {
				yield break;
			}
			int i = 0;
			while (i < chunkStructures.Count) {
				// Above level 3, spawned structures are only hidden, missing ones are not created,
				// and no frame is yielded.
				if (lod > 3) {
					if (structures.ContainsKey(chunkStructures[i].GetHashCode()))
						structures[chunkStructures[i].GetHashCode()].gameObject.SetActive(false);
				} else {
					if (!structures.ContainsKey(chunkStructures[i].GetHashCode())) {
						CreateStructure(data.points, chunkStructures[i], lod);
					}
						structures[chunkStructures[i].GetHashCode()].gameObject.SetActive(true);
						structures[chunkStructures[i].GetHashCode()].LoadLod(lod);
						PlaceStructure(structures[chunkStructures[i].GetHashCode()], data.points, chunkStructures[i].placePosition, chunkStructures[i].positionOffset, chunkStructures[i].scale);
					// Yielding once per placed structure spreads the spawning across frames.
					yield return new WaitForEndOfFrame();
				}
				i++;
			}
		}

		private void PlaceStructure(BasicStructure obj, float[,] values, Vector2 placePos, Vector3 offset, Vector3 scale) {
			Vector2 smallerPosition = Vector2.zero;
			Vector3 worldPosition = Vector3.zero;

			obj.gameObject.transform.SetParent(chunk.transform);
			// values.GetLength(0) gives the grid resolution used to turn placePos into grid and
			// world coordinates.
			chunk.GetPositionsFromGrid(values.GetLength(0), placePos, out smallerPosition, out worldPosition);
			PlaceStructureOnTerrain(obj, values, smallerPosition, worldPosition + offset, scale);
		}

		private void PlaceStructureInWorld(BasicStructure obj, Vector3 worldPosition, Vector3 scale) {
			obj.Place(worldPosition.WithY(obj.runtimeData.yRot), false, default(Plane), scale);
		}

		private void PlaceStructureOnTerrain(BasicStructure obj, float[,] values, Vector2 smallerPosition, Vector3 worldPosition, Vector3 scale) {
			// A negative grid coordinate leaves the structure unplaced.
			if (smallerPosition.x < 0 || smallerPosition.y < 0) {
				return;
			}
			Plane terrainPlane = chunk.GetTriangleHit(values, smallerPosition);
			float hitDist = 0;
			// A stored yPosition takes precedence over the terrain. Otherwise an upward ray from
			// the point is cast at the plane, the Raycast result flag is ignored, and the distance
			// it outputs becomes the placement height via WithY.
			if (!obj.runtimeData.yPosition.HasValue) {
				terrainPlane.Raycast(new Ray(worldPosition, Vector3.up), out hitDist);
			} else {
				hitDist = obj.runtimeData.yPosition.Value;
			}
			if (this.structureAffectedRects.ContainsKey(obj.runtimeData)) {
				// The height is recorded in the structure's terrain region for ApplyStructureData.
				this.structureAffectedRects[obj.runtimeData].posY = hitDist;
			}
			obj.Place(worldPosition.WithY(hitDist), false, terrainPlane, scale);
		}

		private BasicStructure CreateStructure(float[,] values, StructureInstanceData data, int lod) {
			BasicStructure structure = dto.structureSpawner.GetStructureToPlace(data.prefabID);
			structure.Init(data, lod);
			// Registering under the record's hash code overwrites any older entry for that record.
			structures[data.GetHashCode()] = structure;
			return structure;
		}

		public void GetStructureAffectedVertices () {
			if (chunkStructures == null) {
				return;
			}
			// The map is rebuilt from scratch, so it holds only the records present at the time of
			// the call.
			structureAffectedRects = new Dictionary<StructureInstanceData, AffectedRegion>();
			foreach (var item in chunkStructures) {
				Rect? pos = item.GetStructureAffectedPositions();
				if (pos.HasValue) {
					AffectedRegion region = new AffectedRegion(item, pos.Value);
					structureAffectedRects.Add(item, region);
				} 
			}
		}
	}

}
