/*
 * Tests for gathering collectables, the regrow timer kept by the collectable keeper and saved to
 * prefs, the bag menu, item lookup and spending, settings read from a model file, and skin choice.
 * Most tests start a game run, move the player or press HUD buttons, then advance the engine a set
 * number of steps before checking the managers. The helpers WalkTo and Gather share the static
 * accessors for the item manager and the placed collectable. WalkTo must come before Gather, since
 * Gather presses Interact and expects the item count to change.
 */
using System;
using System.IO;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Utils;
using Equipment;
using Menu;
using UnityEngine;
using Xunit;
using Biom = WorldGenerator.PixelColorsProvider.PixelType;

namespace Game.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Read on every use, so each test sees the manager of the run it just started.
        /// </summary>
        static ItemManager Items => Manager.Get<ItemManager>();
        static CollectableInteractable Placed => UnityEngine.Object.FindObjectOfType<CollectableInteractable>();

        // Puts the player beside the collectable (out of reach at the start) till the HUD offers Interact.
        static void WalkTo(CollectableInteractable c)
        {
            // The collectable must start out of reach. Otherwise this check fails before the
            // player is moved.
            Assert.False(GameRun.Gameplay.GetButton(GameplayButtons.Interact).activeSelf);
            // One unit to the side of the collectable is within interact range. Five steps let the
            // HUD update.
            GameRun.Player.transform.position = c.transform.position + Vector3.right;
            Engine.Steps(5);
            Assert.True(GameRun.Gameplay.GetButton(GameplayButtons.Interact).activeSelf);
        }

        // Presses Interact, lets the gather time pass and gives the item's count then.
        static int Gather(CollectableInteractable c, int seconds)
        {
            GameRun.Press(GameplayButtons.Interact);
            // Allowing 50 steps per second, this stops 5 steps short of the gather time. For 4
            // seconds the count is still 0 after 195 steps, and 10 more steps (205 in all) must
            // bring it to the returned value.
            Engine.Steps(seconds * 50 - 5);
            Assert.Equal(0, Items.playerItems.GetCount(c.collectable.itemName));
            Engine.Steps(10);
            return Items.playerItems.GetCount(c.collectable.itemName);
        }

        [Fact]
        public void InteractGathersACollectableAndStartsItsTimer()
        {
            GameRun.Start();
            CollectableInteractable c = Placed;
            WalkTo(c);
            // With the default 4 second gather, one item arrives. The regrow timer then starts
            // near the default 10 seconds.
            Assert.Equal(1, Gather(c, 4));
            Assert.InRange(Items.collectableKeeper.GetTimeLeft(c.GetId()), 9.5, 10);
            // The percent value is the elapsed share of the regrow time, so just after gathering
            // it is near 0.
            Assert.InRange(Items.collectableKeeper.GetPercentLeft(c.GetId()), 0, 0.05f);
            // A keeper loaded from the prefs key holds the same timer, so gathering saved the
            // keeper state.
            Assert.InRange(CollectableKeeper.Load(CollectableKeeper.GetPrefsKey()).GetTimeLeft(c.GetId()), 9.5, 10);
            GameRun.Press(GameplayButtons.Interact);
            // 300 steps is six seconds, still inside the regrow time, so a second Interact adds no
            // item.
            Engine.Steps(300);
            Assert.Equal(1, Items.playerItems.GetCount(c.collectable.itemName));
        }

        [Fact]
        public void TimeLeftAndPercentFollowAPastTimestampAndComeBackFromPrefs()
        {
            GameRun.Clear();
            // After clearing, a keeper from Init holds no entries, and an unknown id reports 0
            // time left.
            Assert.Equal(0, CollectableKeeper.Init().GetTimeLeft("a"));
            Collectable wood = ScriptableObject.CreateInstance<Collectable>();
            double now = Misc.GetTimeStampDouble();
            var entries = new SerializableDictionary<string, CollectionEntry>();
            // The entry was collected 4 seconds ago with a 10 second regrow, so 6 seconds are left
            // and the percent is 4 / 10 = 0.4. The low bounds leave room for the clock moving
            // during the test.
            entries["a"] = new CollectionEntry("a", wood, now - 4, 10, null);
            entries["b"] = new CollectionEntry("b", wood, now - 15, 10, null);
            CollectableKeeper keeper = new CollectableKeeper(entries);
            Assert.InRange(keeper.GetTimeLeft("a"), 5.9, 6);
            Assert.InRange(keeper.GetPercentLeft("a"), 0.4f, 0.41f);
            // Entry b expired 5 seconds ago (15 - 10), and time left goes negative rather than
            // stopping at zero.
            Assert.InRange(keeper.GetTimeLeft("b"), -5.1, -5);
            Assert.Equal(0, keeper.GetPercentLeft("c"));
            keeper.Save();
            CollectableKeeper loaded = CollectableKeeper.Load(CollectableKeeper.GetPrefsKey());
            Assert.InRange(loaded.GetTimeLeft("a"), 5.9, 6);
            // After Refresh the entry reports 0 time left, and so does a fresh Init afterwards.
            loaded.Refresh("a");
            Assert.Equal(0, loaded.GetTimeLeft("a"));
            Assert.Equal(0, CollectableKeeper.Init().GetTimeLeft("a"));
        }

        [Fact]
        public void CollectableNotReadyWhileRegrowingOrOutOfReach()
        {
            GameRun.Start();
            CollectableInteractable c = Placed;
            // Out of reach, Interact starts no gathering.
            c.Interact();
            Assert.False(c.isGathering);
            WalkTo(c);
            // Marking the collectable as collected makes it regrow, so Interact still does nothing
            // even in reach. Refresh clears that and lets gathering start.
            Items.collectableKeeper.OnCollection(c);
            c.Interact();
            Assert.False(c.isGathering);
            Items.collectableKeeper.Refresh(c.GetId());
            c.Interact();
            Assert.True(c.isGathering);
        }

        [Fact]
        public void BagHoldsTheStartingPackAndFifteenMoreInDeveloperMode()
        {
            GameRun.Start();
            var names = Items.itemContrainer.startingItem.items.Select(e => e.item.itemName);
            GameRun.Press(GameplayButtons.BagMenu);
            BagState bag = (BagState)Manager.Get<StateMachineManager>().currentState;
            // Each starting item shows once. After developer mode is on, each shows 16 times.
            Assert.Equal(names.Select(n => n + " x1"), bag.shownItems);
            bag.closeButton.onClick.Invoke();
            DeveloperModeBehaviour.get.Activate();
            GameRun.Press(GameplayButtons.BagMenu);
            bag = (BagState)Manager.Get<StateMachineManager>().currentState;
            Assert.Equal(names.Select(n => n + " x16"), bag.shownItems);
        }

        [Fact]
        public void ItemsAreFoundByNameAndSpentByName()
        {
            GameRun.Start();
            ItemContainer items = Items.itemContrainer;
            string hut = items.startingItem.items[0].item.itemName;
            Assert.Equal(ItemTypes.Structure, items.GetItem(hut).type);
            // A structure has no resource sprite, while a collectable's sprite is its graphic.
            Assert.Null(items.GetResourceSprite(hut));
            Collectable wood = (Collectable)items.GetItem("Wood");
            Assert.Equal(Biom.Forest, wood.biom);
            Assert.Same(wood.graphic, items.GetResourceSprite("Wood"));
            // Spending more than the bag holds leaves the count at 0, and spending again keeps it
            // at 0.
            Items.playerItems.DecreaseItem(hut, 1);
            Assert.Equal(0, Items.playerItems.GetCount(hut));
            Items.playerItems.DecreaseItem(hut, 1);
            Assert.Equal(0, Items.playerItems.GetCount(hut));
        }

        [Fact]
        public void AModelFileSetsGatherRefreshAndFlyingTimes()
        {
            // Each JSON key overrides one default: gather 4 to 2 seconds, regrow 10 to 5 seconds,
            // flying time 300 to 60.
            GameRun.StartWithModel("{\"resources.gather\": 2, \"resources.refresh\": 5, \"promo.flyingtime\": 60}");
            CollectableInteractable c = Placed;
            WalkTo(c);
            Assert.Equal(1, Gather(c, 2));
            Assert.InRange(Items.collectableKeeper.GetTimeLeft(c.GetId()), 4.5, 5);
            GameRun.Press(GameplayButtons.Fly);
            Assert.Equal(60, GameRun.Player.movement.flyTime);
        }

        [Fact]
        public void SettingsDefaultWithoutAModelFile()
        {
            GameRun.Start();
            ModelManager model = Manager.Get<ModelManager>();
            Assert.Equal(4, model.resourcesSettings.GetResourcesGatherTime());
            Assert.Equal(10, model.resourcesSettings.GetResourcesRefresh());
            Assert.Equal(300, model.promoSettings.GetFlyingTime());
        }

        [Fact]
        public void SkinByIndexWrapsAndRandomSkinsFitTheBiome()
        {
            GameRun.Start();
            SkinManager skins = Manager.Get<SkinManager>();
            var all = skins.skinListInstance.possibleSkins;
            int index = all.Count - 1;
            // The index is passed by ref. One past the last skin wraps to the first, and the index
            // is written back as 0.
            Assert.Same(all[index], skins.GetSkinByIndex(ref index));
            index++;
            Assert.Same(all[0], skins.GetSkinByIndex(ref index));
            Assert.Equal(0, index);
            // Twenty draws check that a Snow request only yields Snow skins, and that None yields
            // any skin in the list.
            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(Biom.Snow, skins.GetRandomSkin(Biom.Snow).biom);
                Assert.Contains(skins.GetRandomSkin(Biom.None), all);
            }
        }
    }
}
