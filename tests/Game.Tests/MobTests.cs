/*
 * Drives a running game through its mob features and asserts what comes out: generation and
 * placement per chunk, hiding and showing by detail, saving and reloading, roaming and following,
 * and the panel's pet, follow, ride and chat buttons. Each test starts the game through GameRun,
 * moves the player transform and advances frames with Engine.Step or Engine.Steps, then reads
 * state back from scene objects found by type. The static helpers keep no state of their own. They
 * read WorldSupervisor.instance and the player on every call, so they work only after a GameRun
 * start has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.ChatBot;
using Menu;
using Mobs;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Biom = WorldGenerator.PixelColorsProvider.PixelType;

namespace Game.Tests
{
    public class MobTests
    {
        static WorldSupervisor World => WorldSupervisor.instance;
        static Transform Player => GameRun.Player.transform;

        /// <summary>
        /// Index 0 is the sheep nearest the player, because Mobs sorts by distance, and Sheep(1) is
        /// the second nearest; an index past the count throws.
        /// </summary>
        static Mob Sheep(int i = 0) => Mobs("Sheep")[i];
        /// <summary>
        /// Searches every active Mob in the scene, keeps those whose info name matches exactly, and
        /// orders them by straight-line distance to the player.
        /// </summary>
        static Mob[] Mobs(string name) => Object.FindObjectsOfType<Mob>().Where(m => m.info.mobName == name)
            .OrderBy(m => Vector3.Distance(m.transform.position, Player.position)).ToArray();

        static T Panel<T>() where T : Component => Object.FindObjectOfType<T>();

        /// <summary>
        /// Puts the player on the mob and runs two frames so the interaction panel can appear
        /// before it is looked up; if no panel object exists the result is null.
        /// </summary>
        static MobInteractionModule Near(Mob mob)
        {
            Player.position = mob.transform.position;
            Engine.Steps(2);
            return Panel<MobInteractionModule>();
        }

        /// <summary>
        /// Holds pet for thirty frames, which the hold test below shows is enough to tame a fresh
        /// mob, then releases it so that a later press starts a new hold.
        /// </summary>
        static MobInteractionModule Tame(Mob mob)
        {
            var panel = Near(mob);
            panel.petButton.pressed = true;
            Engine.Steps(30);
            panel.petButton.pressed = false;
            return panel;
        }

        static bool Tamed(Mob mob) => mob.GetComponent<Pettable>().isTamed;
        static bool Shown(Component c) => c.gameObject.activeSelf;
        /// <summary>
        /// Joins each entry's prefab ID and its place position's text with commas, so equality
        /// checks catch changes in content and in order, e.g. "Dog(1.00, 1.00),".
        /// </summary>
        static string Keys(List<MobInstanceData> mobs) => string.Join(",", mobs.Select(d => d.prefabID + d.placePosition));

        [Fact]
        public void MobsAreGeneratedPlacedShownByDetailAndReadBack()
        {
            GameRun.Start();
            var chunks = World.chunkCreator.chunkIndexToChunk;
            // Every mob in chunks with detail number 1 or lower must be in a biome its info
            // allows. A ray cast down from height 1000 over its home, against the terrain layer
            // only, must hit at the home's height to two decimals.
            foreach (Mob mob in chunks.Values.Where(c => c.currentLodNumber <= 1).SelectMany(c => c.mobGenerator.mobs.Values))
            {
                Assert.NotEqual(0, (int)(mob.info.biomFlags & mob.runtimeData.biom));
                Physics.Raycast(mob.home.WithY(1000), Vector3.down, out RaycastHit hit, 2000, 1 << LayerConst.Terrain);
                Assert.Equal(hit.point.y, mob.home.y, 2);
            }
            var index = new ChunkIndex(0, 0, 0);
            var home = chunks[index].mobGenerator.mobs.Values;
            Assert.NotEmpty(home);
            // A nearer detail still being shown mob by mob gives way to the far one that follows.
            Player.position = new Vector3(50, 0, 10);
            // One frame at x 50 starts a nearer detail. Moving to x 230 must hide every mob of
            // chunk (0, 0, 0) within five frames, and coming back near the origin must show them
            // all within thirty.
            Engine.Step();
            Player.position = new Vector3(230, 0, 10);
            Engine.Steps(5);
            Assert.All(home, m => Assert.False(m.gameObject.activeSelf));
            Player.position = new Vector3(10, 0, 10);
            Engine.Steps(30);
            Assert.All(home, m => Assert.True(m.gameObject.activeSelf));

            // An added mob comes back only if the file is read.
            World.mobDataKeeper.SaveMobsForIndex(new List<MobInstanceData> { new MobInstanceData("Dog", Vector2.one, Vector3.zero, 0, Biom.Grass) }, index, true);
            // The list is read before the reload, so the equality checks that the file holds the
            // added dog and the earlier entries in the same order. The chunk must then hold
            // exactly one mob more than at start.
            string saved = Keys(World.mobDataKeeper.LoadMobsForIndex(index));
            GameRun.Reload();
            Assert.Equal(saved, Keys(World.mobDataKeeper.LoadMobsForIndex(index)));
            Assert.Equal(home.Count + 1, World.chunkCreator.chunkIndexToChunk[index].mobGenerator.mobs.Count);
        }

        [Fact]
        public void WanderingMobRoamsAndDogWalksToThePlayer()
        {
            // A fixed seed makes the sheep's wander repeat from run to run, so the 100-frame move
            // and the 7.1 distance from home are always checked against the same path.
            UnityEngine.Random.InitState(3);
            GameRun.Start();
            Mob sheep = Sheep(), dog = Mobs("Dog")[0];
            Vector3 start = sheep.transform.position;
            Engine.Steps(100);
            Assert.NotEqual(start, sheep.transform.position);
            Assert.True(Vector3.Distance(sheep.home, sheep.transform.position) < 7.1f);

            // The player stands 8 units along x from the dog. After 200 frames their ground-plane
            // gap must be between 1.9 and 2.1, with height ignored.
            Player.position = dog.transform.position + new Vector3(8, 0, 0);
            Engine.Steps(200);
            Vector3 gap = Player.position - dog.transform.position;
            Assert.InRange(new Vector2(gap.x, gap.z).magnitude, 1.9f, 2.1f);
        }

        [Fact]
        public void PetFollowRideAndChatFromTheMobPanel()
        {
            // This model setting turns the web chat bot on; the plain start in the next test
            // leaves the chat button hidden.
            GameRun.StartWithModel("{\"chatbot.web.enabled\": 1}");
            Mob mob = Sheep();
            var panel = Near(mob);
            Assert.True(Shown(panel.petButton) && Shown(panel.chatButton));
            Assert.False(Shown(panel.followButton) || Shown(panel.rideButton));
            // Chat must add the mob's last answer, prefixed with "bot: ", as the last line of the
            // shared conversation.
            panel.chatButton.onClick.Invoke();
            Assert.Equal("bot: " + mob.GetComponent<Chattable>().lastAnswer, WebChatBot.conversation.Last());

            // Taming hides pet and shows follow and ride. Follow toggles, and while the mob
            // follows, the icon shows the unfollow sprite.
            Tame(mob);
            Assert.True(Tamed(mob) && mob.GetComponent<Pettable>().tamedIndicator.activeSelf);
            Assert.False(Shown(panel.petButton));
            Assert.True(Shown(panel.followButton) && Shown(panel.rideButton));

            panel.followButton.onClick.Invoke();
            Assert.True(mob.isFollowingPlayer);
            Assert.Same(panel.mobUnfollowSprite, panel.mobFollowIcon.sprite);
            panel.followButton.onClick.Invoke();
            Assert.False(mob.isFollowingPlayer);

            // Mounting must also hide the ride button.
            panel.rideButton.onClick.Invoke();
            Assert.True(mob.GetComponent<Rideable>().isMounted);
            Assert.False(Shown(panel.rideButton));
        }

        [Fact]
        public void HeldPetTamesOncePerIntervalAndChatIsOffByDefault()
        {
            GameRun.Start();
            Mob first = Sheep(), second = Sheep(1);
            var panel = Near(first);
            Assert.False(Shown(panel.chatButton));
            // The button stays pressed from here on. Ten frames do not tame the first sheep but
            // thirty do, and moving to the second sheep restarts the count: 5 frames are too few
            // and 30 are enough.
            panel.petButton.pressed = true;
            Engine.Steps(10);
            Assert.False(Tamed(first));
            Engine.Steps(20);
            Assert.True(Tamed(first));

            Near(second).petButton.pressed = true;
            Engine.Steps(5);
            Assert.False(Tamed(second));
            Engine.Steps(25);
            Assert.True(Tamed(second));
        }

        [Fact]
        public void PickByOrderLimitsAndKeeperAppendAndFiles()
        {
            MobInfo rare = ScriptableObject.CreateInstance<MobInfo>(), common = ScriptableObject.CreateInstance<MobInfo>();
            (rare.spawnProbability, common.spawnProbability) = (0.3f, 0.8f);
            // Copies the list and draws from it 999 times, one call per draw.
            List<MobInfo> Picks(params MobInfo[] list) => Enumerable.Range(0, 999).Select(_ => list.ToList().GetRandomMobByProbability()).ToList();
            Assert.DoesNotContain(rare, Picks(common, rare));
            Assert.Contains(null, Picks(common, rare));
            Assert.Contains(rare, Picks(rare, common));

            GameRun.Start();
            var keeper = new MobDataKeeper();
            var provider = new ChunkMobDataProvider();
            provider.Init(keeper, World.mobSupervisor);
            // An 11 by 11 grid of nothing but the grass colour, given with size 11. With seed 5 at
            // chunk (-50, 0, 50), the provider must make exactly one dog and four sheep.
            var grass = new Color[11, 11];
            for (int i = 0; i < 121; i++)
                grass[i / 11, i % 11] = WorldGenerator.PixelColorsProvider.GetColor(Biom.Grass);
            UnityEngine.Random.InitState(5);
            var index = new ChunkIndex(-50, 0, 50);
            var mobs = provider.GetOrCreateMobsForData(index, grass, 11);
            Assert.Equal(1, mobs.Count(m => m.prefabID == "Dog"));
            Assert.Equal(4, mobs.Count(m => m.prefabID == "Sheep"));

            // Saving one snow dog with the last argument true puts it in front of the list the
            // keeper already holds, as the expected string shows. A second keeper reading the file
            // must then give the same list.
            keeper.SaveMobsForIndex(new List<MobInstanceData> { new MobInstanceData("Dog", Vector2.one, Vector3.zero, 0, Biom.Snow) }, index, true);
            Assert.Equal("Dog(1.00, 1.00)," + Keys(mobs), Keys(keeper.LoadMobsForIndex(index)));
            var read = new MobDataKeeper();
            read.LoadFromFile();
            Assert.Equal(Keys(keeper.LoadMobsForIndex(index)), Keys(read.LoadMobsForIndex(index)));
        }

        [Fact]
        public void TamedPetComesBackWithItsLevelInItsChunk()
        {
            // After taming, the pet level is set to 4 and the game reloads. The prefs text must
            // contain PetLevel, exactly one tamed pet must come back with level 4, and it must be
            // in its own chunk's mob table under its runtime data's hash code.
            GameRun.Start();
            Mob mob = Sheep();
            Tame(mob);
            mob.GetComponent<Pettable>().petLevel = 4;
            GameRun.Reload();
            Assert.Contains("PetLevel", new FilesLoader().LoadWorldPlayerPrefsJSONText());

            Pettable pet = Object.FindObjectsOfType<Pettable>().Single(p => p.isTamed);
            Assert.Equal(4, pet.petLevel);
            Mob back = pet.GetComponent<Mob>();
            Assert.Same(back, World.chunkCreator.chunkIndexToChunk[back.chunkIndex].mobGenerator.mobs[back.runtimeData.GetHashCode()]);
        }
    }
}
