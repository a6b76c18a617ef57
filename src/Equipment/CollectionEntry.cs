/*
 * Tracks when each collectable in the world was last gathered, so the game can tell how long
 * remains before it can be gathered again. Each gathering writes a CollectionEntry holding a
 * timestamp and refresh time under the collectable's id, and the whole map is saved to PlayerPrefs
 * as JSON right away. Init restores the map from PlayerPrefs or starts empty, and Refresh deletes
 * an entry once its cooldown is done. Because the interactable reference is not serialized,
 * entries loaded from PlayerPrefs carry only ids, names and times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Utils;
using Common.Managers;

namespace Equipment
{
    [Serializable]
    public class CollectionEntry
    {
        public string collectableId;
        public string itemName;      
        public double timestamp;
        public float refreshTime;

        /// <summary>
        /// Kept only for the running session; after a Load this field is null.
        /// </summary>
        [NonSerialized]
        public CollectableInteractable interactable;

        public CollectionEntry(string collectableId, Collectable item, double timestamp, float refreshTime, CollectableInteractable interactable)
        {
            this.collectableId = collectableId;
            this.itemName = item.itemName;            
            this.timestamp = timestamp;
            this.refreshTime = refreshTime;
            this.interactable = interactable;
        }

        #region operators

        /// <summary>
        /// Adds the refresh time to the collection timestamp and subtracts the current timestamp,
        /// in whatever unit Misc.GetTimeStampDouble returns. With a timestamp of 100 and a refresh
        /// time of 10, the value at 104 is 6. Once the refresh time has passed, the result turns
        /// negative.
        /// </summary>
        public double GetTimeLeft()
        {
            return timestamp + refreshTime - Misc.GetTimeStampDouble();
        }

        public override string ToString()
        {
            return $"[CollectionEntry]{collectableId} : {itemName} : {Misc.UnixTimeStampToDateTimeDouble(timestamp)} : {refreshTime}";
        }
        #endregion
    }

    [Serializable]
    public class CollectableKeeper
    {
        SerializableDictionary<string, CollectionEntry> entries;


        public CollectableKeeper()
        {
            entries = new SerializableDictionary<string, CollectionEntry>();
        }

        public CollectableKeeper(SerializableDictionary<string, CollectionEntry> entries)
        {
            this.entries = entries;
        }


        #region PlayerPrefs
        /// <summary>
        /// Reads the map saved under GetPrefsKey; when nothing is stored, Load returns null and an
        /// empty keeper is created.
        /// </summary>
        public static CollectableKeeper Init()
        {
            CollectableKeeper keeper = Load(GetPrefsKey());

            if (keeper == null)
                keeper = new CollectableKeeper();

            return keeper;
        }

        public static string GetPrefsKey()
        {
            return "equipment.collectablekeeper";
        }
        #endregion
        #region operators

        /// <summary>
        /// The refresh time comes from ItemManager when the collection happens and is stored in the
        /// entry. Gathering the same id again overwrites its entry and restarts the countdown.
        /// Every call saves to PlayerPrefs.
        /// </summary>
        public void OnCollection(CollectableInteractable collectable)
        {
            CollectionEntry entry = new CollectionEntry(collectable.GetId(), collectable.collectable, Misc.GetTimeStampDouble(), 
                Manager.Get<ItemManager>().GetRefreshRate(collectable.collectable), collectable);

            entries[entry.collectableId] = entry;
            Debug.LogFormat("Trying to collect: {0}", entry);
                       
            Save();
        }

        public void Refresh(string id)
        {
            entries.GetDict().Remove(id);
            Save();
        }

        /// <summary>
        /// Ids with no entry report 0, the same as an entry that has just run out.
        /// </summary>
        public double GetTimeLeft(string id)
        {
            if (entries.Contains(id))
                return entries[id].GetTimeLeft();
            else
                return 0;                
        }

        /// <summary>
        /// Gives the fraction of the cooldown that has passed. With a refresh time of 10 and 6
        /// left, the result is 1 - 0.6 = 0.4. Ids with no entry return 0, and after time runs out
        /// the result goes above 1 until Refresh removes the entry.
        /// </summary>
        public float GetPercentLeft(string id)
        {
            if (entries.Contains(id))            
                return 1 - (float)GetTimeLeft(id) / entries[id].refreshTime;
            else
                return 0;              
        }

        #endregion
        #region save/load
        public virtual void Save()
        {
            string json = JsonUtility.ToJson(entries);
            PlayerPrefs.SetString(GetPrefsKey(), json);
        }

        /// <summary>
        /// An empty or missing string yields null instead of an empty keeper, which lets Init tell
        /// that nothing was stored.
        /// </summary>
        public static CollectableKeeper Load(string key)
        {
            string json = PlayerPrefs.GetString(key, string.Empty);

            if (string.IsNullOrEmpty(json))
                return null;

            return new CollectableKeeper(JsonUtility.FromJson<SerializableDictionary<string, CollectionEntry>>(json));
        }
        #endregion
    }
}
