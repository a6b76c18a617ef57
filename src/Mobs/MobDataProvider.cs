/*
 * Base for objects that hand out a chunk's mob list. Init stores the keeper and supervisor for
 * subclasses. The default methods return new empty lists, so a provider that overrides nothing
 * gives chunks no mobs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mobs
{
	public abstract class MobDataProvider
	{
		protected MobDataKeeper dataKeeper;
		protected MobsSupervisor supervisor;

		protected MobDataProvider()
		{
		}
		
		public virtual void Init(MobDataKeeper dataKeeper, MobsSupervisor supervisor)
		{
			this.dataKeeper = dataKeeper;
			this.supervisor = supervisor;
		}
		
		public virtual List<MobInstanceData> GetMobsForIndex(ChunkIndex index)
		{
			return new List<MobInstanceData>();
		}

		public virtual List<MobInstanceData> GetOrCreateMobsForData(ChunkIndex index, Color[,] biomData, int sizeReal)
		{
			return new List<MobInstanceData>();
		}
	}
}
