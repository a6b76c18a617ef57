/*
 * Keeps each chunk's mob list in memory and mirrors it to one JSON file per chunk in the
 * persistent data folder, named after the current world and the chunk index. SaveMobsForIndex
 * stores a list, marks the chunk dirty, and then writes every dirty chunk before clearing the
 * marks. LoadFromFile reads the files for the current world back into memory, taking the index
 * from the file name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Mobs
{
	/// <summary>
	/// Keeps each chunk's mob list in memory and marks every chunk written through SetIndexMobs as
	/// dirty.
	/// </summary>
	public class MobDataKeeper
	{
		/// <summary>
		/// LoadMobsForIndex hands out the stored list itself, so a caller's edits change it without
		/// marking the chunk dirty.
		/// </summary>
		private Dictionary<ChunkIndex, List<MobInstanceData>> _loadedData;
		/// <summary>
		/// Only the keys are used: SaveToFile writes each one and then clears them all.
		/// </summary>
		private Dictionary<ChunkIndex, bool> dirty;

		public MobDataKeeper()
		{
			_loadedData = new Dictionary<ChunkIndex, List<MobInstanceData>>();
			dirty = new Dictionary<ChunkIndex, bool>();
		}

		private List<MobInstanceData> GetIndexMobs(ChunkIndex chunkIndex)
		{
			if (_loadedData.ContainsKey(chunkIndex))
			{
				return _loadedData[chunkIndex];
			}

			// This list for an unknown chunk is not stored, so edits to it are lost.
			return new List<MobInstanceData>();
		}

		private void SetIndexMobs(List<MobInstanceData> mobs, ChunkIndex index, bool append = false)
		{
			if (append)
			{
				// The stored entries are added to the caller's list, which then replaces the
				// stored one. For example, stored [A] with passed [B] gives [B, A].
				mobs.AddRange(LoadMobsForIndex(index));
			}
			dirty[index] = true;
			_loadedData[index] = mobs;
		}

		public void SaveMobsForIndex(List<MobInstanceData> mobs, ChunkIndex index, bool append = false)
		{
			SetIndexMobs(mobs, index, append);
			// This writes every chunk marked dirty so far, not only this index.
			SaveToFile();
		}

		public List<MobInstanceData> LoadMobsForIndex(ChunkIndex index)
		{
			return GetIndexMobs(index);
		}

		public string GetMobsFolder()
		{
			return $"{Application.persistentDataPath}/Mobs";
		}

		private void CheckAndCreateFolder()
		{
			if (!Directory.Exists(GetMobsFolder()))
			{
				Directory.CreateDirectory(GetMobsFolder());
			}
		}

		public string GetFilePath(ChunkIndex index)
		{
			return $"{GetMobsFolder()}/{WorldSupervisor.instance.worldName}_mobs_{index}.json";
		}

		public void LoadFromFile()
		{
			CheckAndCreateFolder();
			string prefix = $"{WorldSupervisor.instance.worldName}_mobs_";
			foreach (var path in Directory.GetFiles(GetMobsFolder(), prefix + "*.json"))
			{
				// The rest of the name is the index written as x_y_z.
				var xyz = Path.GetFileNameWithoutExtension(path).Substring(prefix.Length).Split('_');
				var index = new ChunkIndex(int.Parse(xyz[0]), int.Parse(xyz[1]), int.Parse(xyz[2]));
				// A file's contents replace any list already held for that index and do not mark
				// it dirty.
				_loadedData[index] = JsonUtility.FromJson<MobInstanceDataList>(File.ReadAllText(path)).mobs;
			}
		}
		
		public void SaveToFile()
		{
			CheckAndCreateFolder();
			// Each dirty key has data, because SetIndexMobs always sets both dictionaries
			// together.
			foreach (var index in dirty.Keys)
			{
				var list = new MobInstanceDataList { mobs = _loadedData[index] };
				File.WriteAllText(GetFilePath(index), JsonUtility.ToJson(list));
			}
			dirty.Clear();
		}
	}

	/// <summary>
	/// JsonUtility cannot write a bare list, so a chunk's file holds this wrapper.
	/// </summary>
	[System.Serializable]
	public class MobInstanceDataList
	{
		public List<MobInstanceData> mobs;
	}
}
