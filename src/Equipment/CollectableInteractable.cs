/*
 * Lets a world collectable be gathered over time. Interact checks that no gather is running, that
 * the regrowth timer for this collectable's id has run out and that the player is within
 * collection distance. It then starts a countdown taken from ItemManager. Update counts down each
 * frame and, when the countdown ends, hands one of the collectable to ItemManager.CollectItem.
 */
using Common.Managers;
using UnityEngine;

namespace Equipment
{
    /// <summary>
    /// A collectable in the world. Interacting within reach, once it has regrown, gathers it for the
    /// gather time and then collects one.
    /// </summary>
    public class CollectableInteractable : Interactable
    {
        public Collectable collectable;
        public bool isGathering;
        float gatherLeft;

        /// <summary>
        /// The id is the item name plus the rounded x and z. For example, Wood at (12.4, 0.5, -3.6)
        /// gives "Wood_12_-4". Two collectables of the same name that round to the same spot share
        /// one id.
        /// </summary>
        public string GetId()
        {
            Vector3 p = transform.position;
            return $"{collectable.itemName}_{Mathf.RoundToInt(p.x)}_{Mathf.RoundToInt(p.z)}";
        }

        public override void Interact()
        {
            ItemManager items = Manager.Get<ItemManager>();
            // Any one of these conditions cancels the interaction: a gather already running, the
            // regrowth timer not yet done, or the player beyond the collection distance.
            if (isGathering || items.collectableKeeper.GetTimeLeft(GetId()) > 0
                || Vector3.Distance(WorldSupervisor.instance.GetPlayerPosition(), transform.position) > items.GetCollectionDistance())
                return;
            isGathering = true;
            gatherLeft = items.GetGatherTime(collectable);
        }

        void Update()
        {
            if (!isGathering)
                return;
            // The countdown uses Time.deltaTime, so it follows the current time scale.
            gatherLeft -= Time.deltaTime;
            if (gatherLeft > 0)
                return;
            // The flag is cleared before collecting, so a new Interact is allowed again once the
            // item is collected.
            isGathering = false;
            Manager.Get<ItemManager>().CollectItem(this, collectable, 1);
        }
    }
}
