/*
 * Base data asset for every item: a name and a kind.
 */
using UnityEngine;

namespace Equipment
{
    public class Item : ScriptableObject
    {
        public string itemName;
        public ItemTypes type;
    }
}
