/*
 * An asset holding item entries handed out together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Equipment
{
    public class ItemPack : ScriptableObject
    {
        public List<ItemEntry> items = new List<ItemEntry>();
    }
}
