using System;
using System.IO;
using System.Reflection;
using Menu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as the example's host does, each run in a data folder of its own.
    /// </summary>
    public static class GameRun
    {
        public static void Start(bool freshData = true)
        {
            Clear();
            if (freshData)
                Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
            new GameObject("Game").AddComponent<GameStart>();
            Engine.Steps(60);
        }

        /// <summary>Starts with the remote settings read from the given model file's JSON.</summary>
        public static void StartWithModel(string json)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, json);
            Environment.SetEnvironmentVariable("GAME_MODEL_FILE", file);
            try { Start(); }
            finally { Environment.SetEnvironmentVariable("GAME_MODEL_FILE", null); File.Delete(file); }
        }

        public static void Clear()
        {
            Engine.Reset();
            // The world prefs and the placing modes keep statics across starts in one process.
            typeof(WorldPlayerPrefs).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            StructurePlacerModule.isActive = false;
            FurniturePlacingModule.isActive = false;
        }

        /// <summary>Saves as quitting does and starts again on the same data.</summary>
        public static void Reload()
        {
            Engine.Quit();
            Start(false);
        }

        public static GameplayState Gameplay => GameplayState.GetGameplayIfCurrent();
        public static PlayerController Player => WorldSupervisor.instance.GetPlayerScript();

        public static void Press(GameplayButtons button) => Gameplay.GetButton(button).GetComponent<Button>().onClick.Invoke();
    }
}
