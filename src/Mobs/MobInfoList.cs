/*
 * Asset listing the mob kinds that MobsSupervisor.Init registers. Null entries are skipped there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mobs
{
	[CreateAssetMenu(fileName = "MobList", menuName = "World/MobList", order = 3)]
	public class MobInfoList : ScriptableObject
	{
		public List<MobInfo> possibleMobs;
	}
}
