using System;
using System.Collections.Generic;
using System.IO;
using RandomNumbers;
using UnityEngine;
using WorldGenerator;

namespace Structures
{
	/// <summary>
	/// Gives each chunk its structure list: the saved one from the world's folder, else one
	/// generated from the biome colours with a generator seeded by the world seed and the chunk.
	/// The list is kept per chunk, so StructureGenerator's additions land in what gets saved.
	/// </summary>
	public class StructureDataProvider
	{
		[Serializable]
		public class StructureList {
			public List<StructureInstanceData> items;
		}

		const int attempts = 6;
		StructureSupervisor supervisor;
		Dictionary<string, List<StructureInstanceData>> chunkLists = new Dictionary<string, List<StructureInstanceData>>();

		public StructureDataProvider(StructureSupervisor supervisor) {
			this.supervisor = supervisor;
		}

		string GetFilePath(ChunkIndex index) {
			return $"{WorldSupervisor.directory}/Structures/{index}.json";
		}

		public List<StructureInstanceData> GetOrCreateStructuresForData(ChunkIndex index, Color[,] biomData, int dataSize) {
			string key = index.ToString();
			if (!chunkLists.ContainsKey(key)) {
				string path = GetFilePath(index);
				chunkLists[key] = File.Exists(path) ? JsonUtility.FromJson<StructureList>(File.ReadAllText(path)).items : Generate(key, biomData, dataSize);
			}
			return chunkLists[key];
		}

		/// <summary>
		/// Each attempt picks a grid point two cells off the edges; one in three tries a group there
		/// first, else a single structure of the point's biome while under its limitPerChunk.
		/// </summary>
		List<StructureInstanceData> Generate(string key, Color[,] biomData, int dataSize) {
			int seed = WorldSupervisor.instance.seed;
			foreach (char c in key) {
				seed = seed * 31 + c;
			}
			RandomNumbersGenerator rng = new RandomNumbersGenerator(seed);
			// Group picks go through UnityEngine.Random, so it is seeded too.
			UnityEngine.Random.InitState(seed);
			List<StructureInstanceData> list = new List<StructureInstanceData>();
			for (int i = 0; i < attempts; i++) {
				int x = rng.Range(2, dataSize - 2);
				int y = rng.Range(2, dataSize - 2);
				Vector2 gridPos = new Vector2(x, y);
				if (rng.Range(0, 3) == 0) {
					StructureGroup group = supervisor.GetRandomGroup(biomData[x, y], (SizeClass)rng.Range(0, 3));
					// Only when every member falls on this chunk's grid: one off it is never placed.
					if (group != null && group.positionsFromCenter.TrueForAll(p => Mathf.Min(x + p.x, y + p.y) >= 0 && Mathf.Max(x + p.x, y + p.y) <= dataSize - 1)) {
						group.AddDataToSpawn(list, gridPos, 1, 0);
						continue;
					}
				}
				PixelColorsProvider.PixelType biom = PixelColorsProvider.ColorToPixelType(biomData[x, y]);
				StructureInfo info = supervisor.GetRandomStructure(biom, rng).structureInfo;
				if (info == null || (info.limitPerChunk > 0 && list.FindAll(d => d.prefabID == info.structName).Count >= info.limitPerChunk)) {
					continue;
				}
				list.Add(new StructureInstanceData(info.structName, gridPos, Vector3.zero, info.GetRandomRotation(rng), biom, info.GetScale(rng), false));
			}
			return list;
		}

		public void SaveStructureKeeper(ChunkIndex index) {
			Directory.CreateDirectory($"{WorldSupervisor.directory}/Structures");
			File.WriteAllText(GetFilePath(index), JsonUtility.ToJson(new StructureList { items = chunkLists[index.ToString()] }));
		}
	}
}
