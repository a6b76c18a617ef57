/*
 * Runs the program entry point with console output captured, then checks the managers it set up
 * and the printed world: 25 chunks of 11 by 11 terrain points, structures, mobs, the gameplay
 * state and the walking HUD buttons.
 */
using System;
using System.IO;
using System.Linq;
using Common.Managers;
using Equipment;
using Menu;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void ExampleStartsTheWorldWithTheWalkingHud()
        {
            GameRun.Clear();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            // Console.Out is restored in finally, so a throwing Main does not leave other tests
            // writing into the captured buffer.
            try { Program.Main(new string[0]); }
            finally { Console.SetOut(console); }

            Assert.NotNull(Manager.Get<ItemManager>().playerItems);
            Assert.NotNull(Manager.Get<ModelManager>().resourcesSettings.settings);
            string text = output.ToString();
            // 25 chunks match the 5 by 5 set the world tests count. 121 points is an 11 by 11
            // height grid per chunk.
            Assert.Equal(25, text.Split('\n').Count(line => line.StartsWith("chunk ") && line.Contains("terrain 121 points")));
            Assert.Contains("  structure ", text);
            Assert.Contains("  mob ", text);
            Assert.Contains("state: GameplayState", text);
            Assert.Contains("HUD buttons: BagMenu, Fly, Jump, Catalog", text);
        }
    }
}
