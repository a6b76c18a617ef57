/*
 * Tests world generation around the player: ground colliders, water objects, flattened huts and
 * level of detail after moving one chunk. It also covers the height keeper on and off the ground,
 * the chunk index maths, and how the sector keeper drops duplicate regions and carries them into a
 * neighbour chunk.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WorldTests
    {
        [Fact]
        public void ChunksAroundThePlayerHaveGroundWaterAndFlattenedHuts()
        {
            GameRun.Start();
            WorldSupervisor world = WorldSupervisor.instance;
            ChunkCreator creator = world.chunkCreator;
            int size = world.worldConfig.sizeOfChunk, mask = LayerConst.GetFurnitureMask(), huts = 0;
            ChunkIndex center = ChunkIndex.GetFromPosition(world.GetPlayerPosition(), size);
            // 25 loaded chunks, a 5 by 5 area around the player.
            Assert.Equal(25, creator.chunkIndexToChunk.Count);
            foreach (ChunkIndex index in center.neighboursGrid.Append(center)) {
                Chunk chunk = creator.TryToGetChunk(index);
                ChunkData data = chunk.GetOrCreateChunkData();
                // A ray from 200 above the chunk centre, limited to the furniture mask, must hit
                // the terrain collider, which is a direct child of the chunk.
                Assert.True(Physics.Raycast(chunk.transform.position + new Vector3(size / 2f, 200, size / 2f), Vector3.down, out RaycastHit hit, 300, mask));
                Assert.Same(chunk.transform, hit.collider.transform.parent);
                Color water = WorldGenerator.PixelColorsProvider.GetColor(WorldGenerator.PixelColorsProvider.PixelType.Water);
                // A chunk has one water child exactly when its colour map contains the water
                // colour, and none otherwise.
                Assert.Equal(data.colors.Cast<Color>().Contains(water) ? 1 : 0, chunk.GetComponentsInChildren<Transform>().Count(t => t.gameObject.layer == LayerConst.Water));
                // Only structures with an affected area flatten ground. Every grid point inside
                // that area must equal the hut's height to three decimals.
                foreach (BasicStructure hut in chunk.structureGenerator.structures.Values.Where(s => s.runtimeData.GetStructureAffectedPositions().HasValue)) {
                    huts++;
                    Rect rect = hut.runtimeData.GetStructureAffectedPositions().Value;
                    float posY = hut.transform.position.y; // the ground height the hut was placed at
                    for (int i = 0; i < data.points.GetLength(0); i++)
                        for (int j = 0; j < data.points.GetLength(1); j++)
                            if (rect.Contains(new Vector2(i, j)))
                                Assert.Equal(posY, data.points[i, j], 3);
                    // The ground collider under the hut matches the flattened height, not only the
                    // point data.
                    Physics.Raycast(hut.transform.position + Vector3.up * 50, Vector3.down, out hit, 300, mask);
                    Assert.Equal(posY, hit.point.y, 3);
                }
            }
            Assert.True(huts > 0);

            // Moving one chunk in x makes center.x + 1 the new centre. Chunk (x+2, z+1) is then a
            // diagonal neighbour at LOD 1, and (x-1, z) is two chunks away at LOD 2.
            world.player.transform.position += new Vector3(size, 0, 0);
            Engine.Step();
            Assert.Equal(1, creator.TryToGetChunk(new ChunkIndex(center.x + 2, 0, center.z + 1)).currentLodNumber);
            Assert.Equal(2, creator.TryToGetChunk(new ChunkIndex(center.x - 1, 0, center.z)).currentLodNumber);
        }

        [Fact]
        public void YPositionKeeperHoldsHeightAboveGroundAndRisesWhereNoGround()
        {
            GameRun.Start();
            // Three keepers: one above ground, one where no ground is hit, and one started high to
            // test the height limit.
            YPositionKeeper kept = Keeper(new Vector3(15, 30, 15)), lost = Keeper(new Vector3(500, 0, 500)), high = Keeper(new Vector3(500, 150, 500));
            Engine.Steps(10);
            Physics.Raycast(new Vector3(15, 200, 15), Vector3.down, out RaycastHit ground, 300, LayerConst.GetFurnitureMask());
            // The cube's lowest point sits the keeper's height above the ground hit below it.
            Assert.Equal(ground.point.y + kept.height, kept.GetComponentInChildren<Renderer>().bounds.min.y, 3);
            // With no ground, the object rises upSpeed each step, so 10 steps give 10 times
            // upSpeed.
            Assert.Equal(10 * lost.upSpeed, lost.transform.position.y, 3);
            float limit = WorldSupervisor.instance.worldConfig.limitHeight;
            // Rising stops at the limit height, overshooting by at most one step of upSpeed.
            Assert.InRange(high.transform.position.y, limit - 0.01f, limit + high.upSpeed + 0.01f);
        }

        static YPositionKeeper Keeper(Vector3 position)
        {
            GameObject obj = new GameObject("Kept");
            obj.transform.position = position;
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.SetParent(obj.transform, false);
            // The cube is 2 units tall and centred 1 unit up, so its bottom is exactly at the
            // parent's origin.
            cube.transform.localPosition = Vector3.up;
            cube.transform.localScale = Vector3.one * 2;
            return obj.AddComponent<YPositionKeeper>();
        }

        [Fact]
        public void ChunkIndexGridAndSectorKeeperRules()
        {
            // Indices floor x and z divided by the chunk size, and y is 0 here. -0.5 / 20 gives
            // -1, and 19.9 / 20 gives 0. In the next case, 20 gives 1 and -20.1 gives -2.
            Assert.Equal(new ChunkIndex(-1, 0, 0), ChunkIndex.GetFromPosition(new Vector3(-0.5f, 7, 19.9f), 20));
            Assert.Equal(new ChunkIndex(1, 0, -2), ChunkIndex.GetFromPosition(new Vector3(20, 0, -20.1f), 20));
            Assert.Equal("-1_0_2", new ChunkIndex(-1, 0, 2).ToString());
            // Chunk (-1, 0, 2) starts at (-20, 40). Offsets 10 and 5 over size 20, times 10 gaps
            // between 11 points, give 5 and 2.5.
            Assert.Equal(new Vector2(5, 2.5f), new ChunkIndex(-1, 0, 2).RealPositionToGrid(new Vector3(-10, 0, 45), 20, 11));

            SectorKeeper keeper = new SectorKeeper();
            ChunkIndex index = new ChunkIndex(0, 0, 0);
            Rect rect = new Rect(8, 2, 4, 4); // spills over the edge into chunk (1, 0, 0)
            // Within one chunk, a region is used once per height: a repeat returns false, and a
            // new posY counts as a new region.
            Assert.True(keeper.UseAffectedRegion(index, new AffectedRegion(null, rect) { posY = 3 }));
            Assert.False(keeper.UseAffectedRegion(index, new AffectedRegion(null, rect) { posY = 3 }));
            Assert.True(keeper.UseAffectedRegion(index, new AffectedRegion(null, rect) { posY = 4 }));
            Assert.False(keeper.UseAffectedRegion(index, new AffectedRegion(null, rect) { posY = 4 }));
            float[,] points = new float[11, 11];
            // Point (1, 5) of the neighbour chunk takes height 4 from the later region. The points
            // just past the rect's edge, (2, 5) and (1, 6), stay at 0.
            keeper.Apply(new ChunkIndex(1, 0, 0), points);
            Assert.Equal(4, points[1, 5]);
            Assert.Equal(0, points[2, 5] + points[1, 6]);
        }
    }
}
