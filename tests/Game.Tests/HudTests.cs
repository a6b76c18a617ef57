/*
 * Drives the gameplay HUD through GameRun: each test starts a fresh run, presses buttons, moves
 * the player or steps the engine, then checks which GameplayButtons are active, which modules are
 * spawned and which state is current. Shown lists the active buttons in the enum's value order, so
 * every expected string has to follow that order.
 */
using System;
using System.IO;
using System.Linq;
using Common.Behaviours;
using Common.Managers;
using Common.Managers.States;
using Menu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HudTests
    {
        /// <summary>
        /// The list while walking with developer mode off; most tests expect to return to it after
        /// closing whatever they opened.
        /// </summary>
        const string Walking = "BagMenu, Fly, Jump, Catalog";

        static BaseState Current => Manager.Get<StateMachineManager>().currentState;

        /// <summary>
        /// Uses each button's activeSelf; with BagMenu, Fly and Catalog active it gives "BagMenu,
        /// Fly, Catalog", and with none active the empty string.
        /// </summary>
        static string Shown() => string.Join(", ", Enum.GetValues<GameplayButtons>().Where(b => GameRun.Gameplay.GetButton(b).activeSelf));

        [Fact]
        public void HudFollowsMovementAndWhatThePlayerIsNear()
        {
            GameRun.Start();
            GameplayState g = GameRun.Gameplay;
            PlayerController player = GameRun.Player;
            // One press starts flying, which drops Jump; without a model file the flying time is
            // expected to be 300.
            GameRun.Press(GameplayButtons.Fly);
            Assert.Equal("BagMenu, Fly, Catalog", Shown());
            Assert.Equal(300, player.movement.flyTime);
            GameRun.Press(GameplayButtons.Fly);
            Assert.Equal(Walking, Shown());

            // Putting the player on a collectable and stepping once is expected to add Interact,
            // which falls between BagMenu and Fly in enum order.
            player.transform.position = UnityEngine.Object.FindObjectOfType<Equipment.CollectableInteractable>().transform.position;
            Engine.Step();
            Assert.Equal("BagMenu, Interact, Fly, Jump, Catalog", Shown());

            // A mob's panel spawns once, then the same panel is hidden and shown again.
            ModuleOnHover mob = UnityEngine.Object.FindObjectsOfType<ModuleOnHover>().OrderBy(m => Vector3.Distance(m.transform.position, player.transform.position)).First();
            player.transform.position = mob.transform.position;
            Engine.Step();
            Assert.True(g.IsSpawnedAndActive(GameplayModules.MobInteraction));
            MobInteractionModule panel = g.connector.GetComponentInChildren<MobInteractionModule>();
            player.transform.position += Vector3.up * 20;
            Engine.Step();
            Assert.False(g.IsSpawnedAndActive(GameplayModules.MobInteraction));
            Assert.Equal(Walking, Shown());
            player.transform.position = mob.transform.position;
            Engine.Step();
            Assert.True(g.IsSpawnedAndActive(GameplayModules.MobInteraction));
            // Single over all children, inactive ones included, together with Same shows that
            // showing the panel again reused it rather than spawning a second one.
            Assert.Same(panel, Assert.Single(g.connector.GetComponentsInChildren<MobInteractionModule>(true)));
        }

        [Fact]
        public void MenuButtonsOpenStatesOverTheGameplayAndPopBack()
        {
            GameRun.Start();
            GameplayState g = GameRun.Gameplay;
            // The bag opens as the current state with items listed and the event eater active; its
            // close button returns the same GameplayState and hides the eater.
            GameRun.Press(GameplayButtons.BagMenu);
            BagState bag = Assert.IsType<BagState>(Current);
            Assert.NotEmpty(bag.shownItems);
            Assert.True(g.connector.eventEater.activeSelf);
            bag.closeButton.onClick.Invoke();
            Assert.Same(g, Current);
            Assert.False(g.connector.eventEater.activeSelf);

            g.connector.pauseButton.onClick.Invoke();
            PauseState pause = Assert.IsType<PauseState>(Current);
            // Pausing is expected to stop time and keep the event eater up; resuming brings back
            // time scale 1 and the same gameplay state.
            Engine.Steps(5);
            Assert.Equal(0, Time.timeScale);
            Assert.True(g.connector.eventEater.activeSelf);
            pause.resumeButton.onClick.Invoke();
            Engine.Step();
            Assert.Equal(1, Time.timeScale);
            Assert.Same(g, Current);

            GameRun.Press(GameplayButtons.Catalog);
            Assert.IsType<CatalogState>(Current).closeButton.onClick.Invoke();
            Assert.Same(g, Current);
            Assert.Equal(Walking, Shown());
        }

        [Fact]
        public void OpeningTheCatalogFirstClosesAPlacingMode()
        {
            GameRun.Start();
            GameplayState g = GameRun.Gameplay;
            // Runs first for furniture, group false, then for structures, group true, each time
            // picking the first shown catalog item whose IsometricPlacement matches.
            foreach (bool group in new[] { false, true })
            {
                GameplayModules module = group ? GameplayModules.StructurePlacer : GameplayModules.FurniturePlacing;
                GameRun.Press(GameplayButtons.Catalog);
                CatalogState catalog = (CatalogState)Current;
                // FindIndex gives -1 when nothing matches and the indexer would then throw, so the
                // catalog must offer both kinds of item.
                catalog.itemButtons[catalog.shownItems.FindIndex(s => s.IsometricPlacement() == group)].onClick.Invoke();
                Engine.Step();
                Assert.True(g.IsSpawnedAndActive(module));
                // Structures leave only Catalog and switch to the isometric camera; furniture
                // keeps Fly, Jump and Catalog with the third-person camera.
                Assert.Equal(group ? "Catalog" : "Fly, Jump, Catalog", Shown());
                Assert.Equal(group ? CameraType.Isometric : CameraType.ThirdPerson, GameRun.Player.currentCameraType);

                // Opening the catalog again must end the placing mode, so after closing it the
                // module is gone, the walking list is back and the camera is third-person.
                GameRun.Press(GameplayButtons.Catalog);
                Assert.IsType<CatalogState>(Current).closeButton.onClick.Invoke();
                Assert.False(g.IsSpawnedAndActive(module));
                Assert.Equal(Walking, Shown());
                Assert.Equal(CameraType.ThirdPerson, GameRun.Player.currentCameraType);
            }
        }

        [Fact]
        public void CameraButtonsOnlyInDeveloperModeAndNeverIsometric()
        {
            GameRun.Start();
            GameplayState g = GameRun.Gameplay;
            Assert.False(g.connector.teleportPanel.activeSelf);
            // Developer mode shows the teleport panel and adds CameraFirst, IsometricCamera,
            // DebugFly and Walk to the list.
            DeveloperModeBehaviour.get.Activate();
            Assert.True(g.connector.teleportPanel.activeSelf);
            Assert.Equal("BagMenu, CameraFirst, IsometricCamera, Fly, Jump, Catalog, DebugFly, Walk", Shown());
            GameRun.Press(GameplayButtons.CameraFirst);
            Assert.Equal("BagMenu, CameraThird, IsometricCamera, Fly, Jump, Catalog, DebugFly, Walk", Shown());
            // In the isometric camera both camera buttons and Jump leave the list, while the
            // developer buttons stay.
            GameRun.Press(GameplayButtons.IsometricCamera);
            Assert.Equal(CameraType.Isometric, GameRun.Player.currentCameraType);
            Assert.Equal("BagMenu, Fly, Jump, Catalog, DebugFly, Walk", Shown());
        }

        [Fact]
        public void RidingShowsTheDismountPanelUntilDismount()
        {
            GameRun.Start();
            GameplayState g = GameRun.Gameplay;
            Rideable mount = UnityEngine.Object.FindObjectOfType<Rideable>();
            // Mount is called on the rideable directly; after two steps only BagMenu remains and
            // the riding panel replaces the interaction panel.
            mount.Mount();
            Engine.Steps(2);
            Assert.Equal("BagMenu", Shown());
            Assert.True(g.IsSpawnedAndActive(GameplayModules.MobRiding));
            Assert.False(g.IsSpawnedAndActive(GameplayModules.MobInteraction));
            Assert.True(Vector3.Distance(mount.transform.position + Vector3.up, GameRun.Player.transform.position) < 0.5f);

            g.connector.GetComponentInChildren<MobRidingModule>().dismountButton.onClick.Invoke();
            Assert.False(mount.isMounted);
            Assert.Equal(PlayerMovement.MovementMode.Walking, GameRun.Player.currentMovementModeInformation.mode);
            Assert.False(g.IsSpawnedAndActive(GameplayModules.MobRiding));
            Assert.Equal(Walking, Shown());
        }

        [Fact]
        public void FlyingEndsAfterTheFlyingTimeUnlessUnlimited()
        {
            // The model sets the flying time to 1, so the fly slider is expected near half after
            // 25 steps and flying to be over after 55 steps, with the slider hidden.
            GameRun.StartWithModel("{\"promo.flyingtime\": 1}");
            GameplayState g = GameRun.Gameplay;
            GameRun.Press(GameplayButtons.Fly);
            Engine.Steps(25);
            Assert.InRange(g.connector.flySlider.value, 0.4f, 0.6f);
            Assert.Equal("BagMenu, Fly, Catalog", Shown());
            Engine.Steps(30);
            Assert.Equal(Walking, Shown());
            Assert.False(g.connector.flySlider.gameObject.activeSelf);

            DeveloperModeBehaviour.get.Activate();
            GameRun.Press(GameplayButtons.DebugFly);
            Engine.Steps(60);
            Assert.Equal(PlayerMovement.MovementMode.Flying, GameRun.Player.currentMovementModeInformation.mode);
            Assert.False(g.connector.flySlider.gameObject.activeSelf);
        }
    }
}
