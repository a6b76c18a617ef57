/*
 * A count of one item, used in item packs.
 */
using System;

namespace Equipment
{
    [Serializable]
    public class ItemEntry
    {
        public Item item;
        public int count;

        public ItemEntry(Item item, int count)
        {
            this.item = item;
            this.count = count;
        }
    }
}
