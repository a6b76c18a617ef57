/*
 * Sets up the player's inventory, the collectable cooldown tracker and the item definition
 * container, and turns a gathering action into both a cooldown entry and inventory items. Init
 * prepares the container first and then builds the inventory from its starting pack. Gather and
 * refresh times are read from the resources settings on ModelManager.
 */
using Common.Behaviours;
using Common.Managers;
using UnityEngine;
using WorldGenerator;

namespace Equipment
{
    public class ItemManager : Manager
    {
        [HideInInspector]
        public PlayerItems playerItems;

        [HideInInspector]
        public CollectableKeeper collectableKeeper;

        public ItemContainer itemContrainer;

        #region Manager

        public override void Init()
        {
            itemContrainer.Init();
            playerItems = PlayerItems.Init(itemContrainer.startingItem);
            collectableKeeper = CollectableKeeper.Init();

            // Every activation of developer mode grants the starting pack 15 more times through
            // GetStuff.
            DeveloperModeBehaviour.get.AddOnActivatedCallback(() => { GetStuff(); });
        }

        #endregion

        #region Public

        public float GetRefreshRate(Collectable collectable)
        {
            return Manager.Get<ModelManager>().resourcesSettings.GetResourcesRefresh();
        }

        public float GetGatherTime(Collectable collectable)
        {
            return Manager.Get<ModelManager>().resourcesSettings.GetResourcesGatherTime();
        }

        public float GetCollectionDistance()
        {
            return 3f;
        }

        /// <summary>
        /// The cooldown is recorded before the items are added, and the two steps stay in that
        /// order on every call.
        /// </summary>
        public void CollectItem(CollectableInteractable source, Item item, int count)
        {
            collectableKeeper.OnCollection(source);
            playerItems.AddItem(new ItemEntry(item, count));            
        }

        public void GetStuff()
        {
            // Adds the starting pack once per pass, 15 times in total.
            for (int i = 0; i < 15; i++)
                playerItems.AddItemPack(itemContrainer.startingItem);
        }

        #endregion
    }
}
