/*
 * Exercises building placement through the catalog in a running game: single furniture,
 * three-piece groups with a movable ghost, a confirm popup before replacing player structures,
 * restoring modes on cancel, and biome-driven generation per chunk. Helpers open the catalog with
 * GameRun.Press, read the current state from the state machine manager, click the item whose
 * struct name matches, then step a frame before finding the placing module in the scene.
 * Assertions read item counts from the item manager, tints from the _TintColor material property,
 * and structures from each chunk's structure generator, filtered by the owner in their runtime
 * data. Several tests reload the game to check that placements are kept.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Behaviours;
using Common.GameUI;
using Common.Managers;
using Equipment;
using Menu;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Move = PlayerMovement.MovementMode;

namespace Game.Tests
{
    public class StructureTests
    {
        static PlayerController Player => GameRun.Player;
        /// <summary>
        /// Callers cast this to the state they expect, so a different state throws and fails the
        /// test.
        /// </summary>
        static object Current => Manager.Get<StateMachineManager>().currentState;
        static int Count(string item) => Manager.Get<ItemManager>().playerItems.GetCount(item);
        static Color Tint(Component c) => c.GetComponent<MeshRenderer>().material.GetColor("_TintColor");
        /// <summary>
        /// Scans the structures of every loaded chunk. Passing null selects those whose owner is
        /// null, as the furniture placed in the first test is, and "Player" selects those applied
        /// from a group.
        /// </summary>
        static IEnumerable<BasicStructure> Owned(string owner) => WorldSupervisor.instance.chunkCreator.chunkIndexToChunk.Values
            .SelectMany(c => c.structureGenerator.structures.Values).Where(s => s.runtimeData.owner == owner);

        /// <summary>
        /// The group ghost is the object carrying GridMovement. Its child at index 3 carries the
        /// tint read for the allowed, colliding and disabled states.
        /// </summary>
        static Transform Ghost => Object.FindObjectOfType<GridMovement>().transform;
        static Color GhostTint => Tint(Ghost.GetChild(3));

        static T Pick<T>(string name) where T : Component
        {
            GameRun.Press(GameplayButtons.Catalog);
            CatalogState catalog = (CatalogState)Current;
            // If no shown item has the name, FindIndex gives -1 and the button lookup throws. The
            // frame step after the click lets the placing module appear before it is searched for.
            catalog.itemButtons[catalog.shownItems.FindIndex(s => s.structName == name)].onClick.Invoke();
            Engine.Step();
            return Object.FindObjectOfType<T>();
        }

        // Picks the group and moves its ghost right for the given frames.
        static StructurePlacerModule PickCamp(int right)
        {
            var module = Pick<StructurePlacerModule>("Camp");
            // Each frame of input moves the ghost one unit along x, as the next test shows with x
            // plus 3 after three frames. The extra frame with no input lets it settle.
            Player.inputReader.move = Vector2.right;
            Engine.Steps(right);
            Player.inputReader.move = Vector2.zero;
            Engine.Step();
            return module;
        }

        [Fact]
        public void FurnitureTurnsIsBlockedByOverlapAndApplyAddsItToTheChunkForGood()
        {
            GameRun.Start();
            var module = Pick<FurniturePlacingModule>("Crate");
            Transform preview = Player.GetComponentInChildren<BasicStructure>().transform;
            // Ten frames of clockwise turning must keep the preview straight ahead of the player,
            // at local x 0 and z between 1 and 2. Placed later expects the crate at a yaw of 10.
            module.rotateClockwise.pressed = true;
            Engine.Steps(10);
            module.rotateClockwise.pressed = false;
            Assert.Equal(0, preview.localPosition.x);
            Assert.InRange(preview.localPosition.z, 1, 2);

            // A cube one unit above the preview overlaps its trigger box and turns the tint
            // disabled, so apply is refused and the module stays active. Destroying the cube
            // restores the allowed colour within three frames.
            GameObject blocker = GameObject.CreatePrimitive(PrimitiveType.Cube);
            blocker.transform.position = preview.position + Vector3.up;
            Engine.Steps(3);
            var box = preview.GetComponentInChildren<TriggerIndicator>();
            Assert.Equal(module.disabledColor, Tint(box));
            module.apply.onClick.Invoke();
            Assert.True(FurniturePlacingModule.isActive);
            Object.Destroy(blocker);
            Engine.Steps(3);
            Assert.Equal(module.allowedColor, Tint(box));
            // The position is taken before the final apply. Placed looks in the chunk found from
            // it with size 20 for a saved crate at that spot with yaw 10, both now and after the
            // reload.
            Vector3 at = preview.position;
            module.apply.onClick.Invoke();
            Assert.False(module.gameObject.activeSelf);
            Assert.Equal(0, Count("Crate"));
            bool Placed() => WorldSupervisor.instance.chunkCreator.TryToGetChunk(ChunkIndex.GetFromPosition(at, 20)).structureGenerator.structures.Values.Any(s =>
                s.runtimeData.prefabID == "Crate" && s.runtimeData.shouldSave && Vector3.Distance(at, s.transform.position) < 0.01f && Mathf.Abs(s.transform.eulerAngles.y - 10) < 0.01f);
            Assert.True(Placed());
            // A hut flattens the ground under its whole footprint, three grid points a side.
            Player.transform.position += new Vector3(-4, 0, 0);
            // Four units left of the crate, the hut is applied right after it is picked, with no
            // turning.
            module = Pick<FurniturePlacingModule>("Hut");
            Engine.Steps(3);
            module.apply.onClick.Invoke();
            Engine.Steps(5);
            BasicStructure hut = Owned(null).Single(s => s.runtimeData.prefabID == "Hut" && s.runtimeData.shouldSave);
            float[,] points = WorldSupervisor.instance.chunkCreator.TryToGetChunk(ChunkIndex.GetFromPosition(hut.transform.position, 20)).GetOrCreateChunkData().points;
            // Counts the height points of the hut's chunk that are within 0.001 of the hut's y.
            // Exactly nine must match, so no point outside the footprint sits at that height.
            Assert.Equal(9, points.Cast<float>().Count(p => Mathf.Abs(p - hut.transform.position.y) < 0.001f));
            GameRun.Reload();
            Assert.True(Placed());
        }

        [Fact]
        public void GroupGhostMovesWithinItsLimitAndApplyWritesTheGroupOnFlatGround()
        {
            GameRun.Start();
            // Near the chunk's edge, so the group lands in the next chunk and its far neighbours are rebuilt.
            Player.transform.position += new Vector3(7, 0, 0);
            // Five frames let the move settle before x is read as the base for the ghost's
            // offsets.
            Engine.Steps(5);
            float x = Player.transform.position.x;
            var module = PickCamp(3);
            Transform ghost = Ghost;
            Assert.Equal(x + 3, ghost.position.x);
            // Holding right and counter-clockwise for 90 more frames adds only two units, stopping
            // the ghost at x plus 5, and turns it to a yaw of 270.
            Player.inputReader.move = Vector2.right;
            module.rotateCounterClockwise.pressed = true;
            Engine.Steps(90);
            Assert.Equal(x + 5, ghost.position.x);
            Assert.Equal(270, ghost.eulerAngles.y, 0.01f);
            Player.inputReader.move = Vector2.zero;
            module.rotateCounterClockwise.pressed = false;
            Assert.Equal(module.allowedColor, GhostTint);

            // The ground-plane positions of the first three children are recorded before apply.
            // Index 0 must become the hut, and indices 1 and 2 crates, at those spots.
            var planned = Enumerable.Range(0, 3).Select(i => ghost.GetChild(i).position.WithY(0)).ToList();
            module.apply.onClick.Invoke();
            // After sixty frames the placer must be closed, the camera back in third person, the
            // camp count at zero, and the player more than 5 units from the hut spot.
            Engine.Steps(60);
            Assert.False(StructurePlacerModule.isActive);
            Assert.Equal(CameraType.ThirdPerson, Player.currentCameraType);
            Assert.Equal(0, Count("Camp"));
            Assert.True(Vector3.Distance(planned[0], Player.transform.position.WithY(0)) > 5);
            var placed = Owned("Player").ToList();
            Assert.Equal(3, placed.Count);
            // Casts down from height 200 against the furniture mask. The hit must be at the
            // structure's own height within 0.01, so it rests on what lies below it.
            void OnGround(Vector3 at) {
                Physics.Raycast(at.WithY(200), Vector3.down, out RaycastHit hit, 300, LayerConst.GetFurnitureMask());
                Assert.Equal(hit.point.y, at.y, 0.01f);
            }
            for (int i = 0; i < 3; i++) {
                Assert.Contains(placed, s => s.runtimeData.prefabID == (i == 0 ? "Hut" : "Crate") && Vector3.Distance(planned[i], s.transform.position.WithY(0)) < 0.01f);
                OnGround(placed[i].transform.position);
            }

            // After a restart the group stands where it was placed, on the ground flattened for it.
            var positions = placed.Select(s => s.transform.position).OrderBy(p => p.z).ToList();
            GameRun.Reload();
            // Both sides are sorted by z, so the order of the chunk tables does not matter, and
            // positions are compared within 0.001.
            Assert.Equal(positions, Owned("Player").Select(s => s.transform.position).OrderBy(p => p.z), (a, b) => Vector3.Distance(a, b) < 0.001f);
            positions.ForEach(OnGround);
        }

        [Fact]
        public void GroupApplyIsBlockedOnBadGroundAndAsksBeforeReplacingPlayerStructures()
        {
            GameRun.Start();
            // The counts checked below, 15 and then 14, follow from developer mode being on and
            // one camp group already placed at five frames right.
            DeveloperModeBehaviour.get.Activate();
            PickCamp(5).apply.onClick.Invoke();
            Engine.Steps(5);
            var first = Owned("Player").ToList();
            var module = PickCamp(5);
            // A second camp moved the same five frames overlaps the first group, so the ghost
            // shows the colliding colour, not the disabled one.
            Assert.Equal(module.collidingColor, GhostTint);

            // A thin terrain-layer pillar, 12 high and centred 4 up, stands under the ghost.
            // Raising the ghost 11 onto it must turn the tint disabled, and apply must leave the
            // game in gameplay with no popup.
            GameObject pillar = GameObject.CreatePrimitive(PrimitiveType.Cube);
            pillar.layer = LayerConst.Terrain;
            pillar.transform.localScale = new Vector3(0.4f, 12, 0.4f);
            pillar.transform.position = Ghost.position + Vector3.up * 4;
            Ghost.position += Vector3.up * 11; // on the pillar, its corners far above the ground
            Engine.Steps(2);
            Assert.Equal(module.disabledColor, GhostTint);
            module.apply.onClick.Invoke();
            Assert.Same(GameRun.Gameplay, Current);
            Object.Destroy(pillar);
            Engine.Steps(5);

            // With the pillar gone, apply over the first group opens a popup. Cancel keeps the
            // placer, the first group and a count of 15. Confirm closes the placer, spends one
            // camp and leaves three player structures, none from the first group.
            module.apply.onClick.Invoke();
            ((GenericPopupState)Current).cancelButton.onClick.Invoke();
            Assert.Same(GameRun.Gameplay, Current);
            Assert.True(StructurePlacerModule.isActive);
            Assert.Equal(first, Owned("Player"));
            Assert.Equal(15, Count("Camp"));

            module.apply.onClick.Invoke();
            ((GenericPopupState)Current).confirmButton.onClick.Invoke();
            Engine.Steps(2);
            Assert.False(StructurePlacerModule.isActive);
            Assert.Equal(14, Count("Camp"));
            Assert.Equal(3, Owned("Player").Count());
            Assert.Empty(Owned("Player").Intersect(first));
        }

        [Fact]
        public void CatalogListsByCategoryPicksTheModeAndCancelRestoresTheSavedModes()
        {
            GameRun.Start();
            // Fly is pressed first, so each cancel can be checked to restore flying and the very
            // same player mode object.
            GameRun.Press(GameplayButtons.Fly);
            PlayerMode mode = Player.currentPlayerMode;
            GameRun.Press(GameplayButtons.Catalog);
            CatalogState catalog = (CatalogState)Current;
            var content = Manager.Get<CatalogManager>().GetCatalogContent();
            // The catalog must show the manager's categories in order and all their items
            // flattened in that same order.
            Assert.Equal(content.Keys, catalog.shownCategories);
            Assert.Equal(content.Values.SelectMany(l => l), catalog.shownItems);
            catalog.closeButton.onClick.Invoke();

            var furniture = Pick<FurniturePlacingModule>("Crate");
            Assert.False(StructurePlacerModule.isActive);
            furniture.cancel.onClick.Invoke();
            Assert.Equal(Move.Flying, Player.currentMovementModeInformation.mode);
            Assert.Same(mode, Player.currentPlayerMode);

            var module = Pick<StructurePlacerModule>("Camp");
            // Picking a group turns off both player movement and the furniture module. Cancel must
            // give back movement, flying, the third-person camera and the saved mode.
            Assert.False(FurniturePlacingModule.isActive || Player.movement.enabled);
            module.cancel.onClick.Invoke();
            Assert.Equal(Move.Flying, Player.currentMovementModeInformation.mode);
            Assert.Equal(CameraType.ThirdPerson, Player.currentCameraType);
            Assert.Same(mode, Player.currentPlayerMode);
            Assert.True(Player.movement.enabled);
            Assert.Equal(2, Count("Crate") + Count("Camp")); // nothing spent
        }

        [Fact]
        public void ChunkStructuresFollowTheBiomeAndStandOnTheTerrainByDetail()
        {
            GameRun.Start();
            WorldSupervisor world = WorldSupervisor.instance;
            StructureGroup camp = world.structureSupervisor.possibleGroups[0];
            int groups = 0;
            // Regenerates each loaded chunk's list from its colours with size 11 and requires
            // every cell to be within 0 to 10. Entries whose biome differs from the camp's allowed
            // bioms must match their cell's biome and their info's flags. A Hut entry with the
            // camp's bioms starts a group, and the next two entries sit at the camp's offsets 1
            // and 2 from it. When placed is true, each structure must stand at its cell's height
            // within 0.01.
            void Check(bool placed) {
                foreach (Chunk chunk in world.chunkCreator.chunkIndexToChunk.Values) {
                    ChunkData data = chunk.GetOrCreateChunkData();
                    var list = world.chunkCreator.dto.structureProvider.GetOrCreateStructuresForData(chunk.index, data.colors, 11);
                    for (int i = 0; i < list.Count; i++) {
                        StructureInstanceData d = list[i];
                        int x = (int)d.placePosition.x, y = (int)d.placePosition.y;
                        Assert.True(Mathf.Min(x, y) >= 0 && Mathf.Max(x, y) <= 10, d.prefabID + " off the grid");
                        var at = WorldGenerator.PixelColorsProvider.ColorToPixelType(data.colors[x, y]);
                        if (d.biom != camp.allowedBioms) {
                            Assert.Equal(at, d.biom);
                            Assert.NotEqual(0, (int)(d.ProvideInfo().biomFlags & at));
                        } else if (d.prefabID == "Hut") {
                            groups++;
                            Assert.NotEqual(0, (int)(camp.allowedBioms & at));
                            for (int k = 1; k < 3; k++)
                                Assert.Equal(d.placePosition + camp.positionsFromCenter[k], list[i + k].placePosition);
                        }
                        if (placed)
                            Assert.Equal(data.points[x, y], chunk.structureGenerator.structures[d.GetHashCode()].transform.position.y, 0.01f);
                    }
                }
            }
            Check(true);
            Assert.True(groups > 0);
            // An empty slot in the group list is passed over.
            world.structureSupervisor.possibleGroups.Add(null);
            world.structureSupervisor.Init();
            // After Init with the null entry added, asking for grass and the camp's size class
            // must still return the camp itself.
            Assert.Same(camp, world.structureSupervisor.GetRandomGroup(WorldGenerator.PixelColorsProvider.PixelType.Grass, camp.sizeClass));

            // Far off, more chunks are made and the first ones' structures hidden, then shown again;
            // a nearer detail still being placed structure by structure gives way to the far one.
            var home = world.chunkCreator.TryToGetChunk(new ChunkIndex(0, 0, 0)).structureGenerator.structures.Values;
            // Two moves of 40 with one frame between them start a nearer detail and then a farther
            // one. Thirty frames later every structure of chunk (0, 0, 0) must be hidden, and ten
            // frames after moving back they must all be shown.
            Player.transform.position += new Vector3(40, 0, 0);
            Engine.Step();
            Player.transform.position += new Vector3(40, 0, 0);
            Engine.Steps(30);
            Assert.All(home, s => Assert.False(s.gameObject.activeSelf));
            Player.transform.position -= new Vector3(80, 0, 0);
            Engine.Steps(10);
            Assert.All(home, s => Assert.True(s.gameObject.activeSelf));
            // False skips the height check, so only the layout rules are checked again after the
            // chunks were remade.
            Check(false);
        }
    }
}
