using System.Collections.Generic;
using UnityEngine;
using WorldGenerator;

namespace Mobs
{
	/// <summary>
	/// Returns a chunk's mobs from the keeper, else generates them from the biome colours and
	/// saves them, so each later call returns the same list.
	/// </summary>
	public class ChunkMobDataProvider : MobDataProvider
	{
		/// <summary>
		/// Spawn points tried per chunk side.
		/// </summary>
		public int pointsPerSide = 4;

		public override List<MobInstanceData> GetMobsForIndex(ChunkIndex index)
		{
			return dataKeeper.LoadMobsForIndex(index);
		}

		public override List<MobInstanceData> GetOrCreateMobsForData(ChunkIndex index, Color[,] biomData, int sizeReal)
		{
			var mobs = dataKeeper.LoadMobsForIndex(index);
			if (mobs.Count > 0)
				return mobs;

			int seed = WorldSupervisor.instance.seed;
			foreach (char c in index.ToString())
				seed = seed * 31 + c;
			var rng = new System.Random(seed);
			var counts = new Dictionary<string, int>();
			int size = biomData.GetLength(0);
			int step = Mathf.Max(1, sizeReal / pointsPerSide);
			for (int x = 0; x < size; x += step)
			{
				for (int y = 0; y < size; y += step)
				{
					int px = Mathf.Min(x + rng.Next(step), size - 1);
					int py = Mathf.Min(y + rng.Next(step), size - 1);
					var biom = PixelColorsProvider.ColorToPixelType(biomData[px, py]);
					var info = supervisor.GetRandomMob(biom);
					if (info == null)
						continue;
					counts.TryGetValue(info.mobName, out int count);
					// A group stands on neighbouring grid points.
					int groupSize = rng.NextDouble() < info.groupingProbability ? info.minimalGroupSize : 1;
					for (int i = 0; i < groupSize && count < info.limitPerChunk; i++, count++)
					{
						var gridPos = new Vector2(Mathf.Min(px + i % 2, size - 1), Mathf.Min(py + i / 2, size - 1));
						mobs.Add(new MobInstanceData(info.mobName, gridPos, Vector3.zero, rng.Next(360), biom));
					}
					counts[info.mobName] = count;
				}
			}

			dataKeeper.SaveMobsForIndex(mobs, index);
			return mobs;
		}
	}
}
