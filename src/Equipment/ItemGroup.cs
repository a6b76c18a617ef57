/*
 * An asset holding a list of items.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Equipment
{
    public class ItemGroup : ScriptableObject
    {
        public List<Item> items = new List<Item>();
    }
}
