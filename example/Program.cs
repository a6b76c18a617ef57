using System;
using System.IO;
using System.Linq;
using Common.Managers;
using Menu;
using UnityEngine;

// The host's part: what Unity does for this game. It points the data folder at its own place, adds
// the start component to an empty GameObject, steps frames and prints what the scene then holds.
public static class Program
{
    public static void Main(string[] args)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "data"));
        new GameObject("Game").AddComponent<GameStart>();
        Engine.Steps(args.Length > 0 ? int.Parse(args[0]) : 120);

        foreach (Chunk chunk in WorldSupervisor.instance.chunkCreator.chunkIndexToChunk.Values)
        {
            Console.WriteLine($"chunk {chunk.index} lod {chunk.currentLodNumber}: terrain {chunk.GetOrCreateChunkData().points.Length} points");
            foreach (BasicStructure structure in chunk.structureGenerator.structures.Values)
                Console.WriteLine($"  structure {structure.runtimeData.prefabID} at {structure.transform.position}");
            foreach (Mobs.Mob mob in chunk.mobGenerator.mobs.Values)
                Console.WriteLine($"  mob {mob.runtimeData.prefabID} at {mob.transform.position}");
        }
        Console.WriteLine($"state: {Manager.Get<StateMachineManager>().currentState.GetType().Name}");
        GameplayState gameplay = GameplayState.GetGameplayIfCurrent();
        var shown = Enum.GetValues(typeof(GameplayButtons)).Cast<GameplayButtons>().Where(b => gameplay.GetButton(b).activeSelf);
        Console.WriteLine($"HUD buttons: {string.Join(", ", shown)}");
    }
}
