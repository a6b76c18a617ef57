/*
 * Registry of mob kinds, filled by Init from the MobInfoList asset. Init must run first, because
 * every lookup reads dictionaries that it creates. Kinds are indexed by name and by each terrain
 * flag they carry. Prefabs are instantiated by name, and random picks are made per terrain kind.
 */
using System;
using System.Collections.Generic;
using WorldGenerator;
using Mobs;
using UnityEngine;

public class MobsSupervisor : MonoBehaviour
{
	private Dictionary<PixelColorsProvider.PixelType, List<Mobs.MobInfo>>
		mobsForBioms;

	private Dictionary<string, Mobs.MobInfo> nameToInfo;

	public Mobs.MobInfoList mobList;

	public void Init()
	{
		InitDictionaries();
		// Each call rebuilds both dictionaries from scratch.
		mobList.possibleMobs.ForEach(AddMobToDictionaries);
	}

	private void InitDictionaries()
	{
		mobsForBioms = new Dictionary<PixelColorsProvider.PixelType, List<Mobs.MobInfo>>();
		nameToInfo = new Dictionary<string, Mobs.MobInfo>();
		// Every terrain kind gets a list up front, so mobsForBioms[type] always exists in
		// AddMobToDictionaries.
		foreach (PixelColorsProvider.PixelType type in Enum.GetValues(typeof(PixelColorsProvider.PixelType)))
		{
			mobsForBioms.Add(type, new List<Mobs.MobInfo>());
		}
	}

	private void AddMobToDictionaries(Mobs.MobInfo mob)
	{
		if (mob == null)
		{
			return;
		}

		// The prefab is registered with SaveTransformManager only when that manager exists.
		if (Common.Managers.Manager.Contains<SaveTransformManager>())
		{
			Common.Managers.Manager.Get<SaveTransformManager>().AddRuntimePrefab(mob.prefab);
		}

		// With duplicate names, the later kind wins here, but both stay in the terrain lists.
		nameToInfo[mob.mobName] = mob;
		foreach (PixelColorsProvider.PixelType type in Enum.GetValues(typeof(PixelColorsProvider.PixelType)))
		{
			if (ShouldAddToBiom(mob.biomFlags, type))
			{
				mobsForBioms[type].Add(mob);
			}
		}
	}

	private bool ShouldAddToBiom(PixelColorsProvider.PixelType flagsValue,
		PixelColorsProvider.PixelType enumTest)
	{
		// An enum member with value 0 never matches, because anything AND 0 is 0.
		return (flagsValue & enumTest) != 0;
	}

	public Mobs.Mob GetMobToPlace(string id)
	{
		Mobs.Mob res = null;
		if (nameToInfo.ContainsKey(id))
		{
			var mobInfo = nameToInfo[id];
			// Each call makes a new instance. The result is null if the name is unknown.
			res = Instantiate(mobInfo.prefab).GetComponent<Mobs.Mob>();
		}

		return res;
	}

	public Mobs.MobInfo GetRandomMob(PixelColorsProvider.PixelType biom)
	{
		return GetMobsPerBiom(biom).GetRandomMobByProbability();
	}

	public List<Mobs.MobInfo> GetMobsPerBiom(PixelColorsProvider.PixelType biom)
	{
		if (mobsForBioms.ContainsKey(biom))
		{
			return mobsForBioms[biom];
		}

		// An unknown key gets a fresh empty list, so GetRandomMob returns null for it.
		return new List<Mobs.MobInfo>();
	}

	public Mobs.MobInfo GetInfoByName(string name)
	{
		if (nameToInfo.ContainsKey(name))
		{
			return nameToInfo[name];
		}

		return null;
	}
}
