/*
 * Keeps the player's item counts in a dictionary keyed by item name. Init builds a bag from a
 * pack. Adds go through GetCount, so a missing name counts as zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Equipment
{
    /// <summary>
    /// The player's bag: how many of each item, by item name.
    /// </summary>
    public class PlayerItems
    {
        public Dictionary<string, int> counts = new Dictionary<string, int>();

        public static PlayerItems Init(ItemPack startingPack)
        {
            PlayerItems playerItems = new PlayerItems();
            playerItems.AddItemPack(startingPack);
            return playerItems;
        }

        public void AddItem(ItemEntry entry)
        {
            // Counts add up. A pack that lists the same item twice ends up with the sum of both
            // entries.
            counts[entry.item.itemName] = GetCount(entry.item.itemName) + entry.count;
        }

        public void AddItemPack(ItemPack pack)
        {
            foreach (ItemEntry entry in pack.items)
                AddItem(entry);
        }

        /// <summary>
        /// Never goes below zero.
        /// </summary>
        public void DecreaseItem(string itemName, int count)
        {
            // For example, holding 3 and removing 5 leaves 0. The entry stays in the dictionary
            // with a count of zero.
            counts[itemName] = Mathf.Max(0, GetCount(itemName) - count);
        }

        public int GetCount(string itemName)
        {
            return counts.TryGetValue(itemName, out int count) ? count : 0;
        }
    }
}
