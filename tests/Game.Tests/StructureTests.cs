using System.IO;
using System.Linq;
using System.Text;
using Common.Managers;
using Common.GameUI;
using Menu;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StructureTests
    {
        static StringBuilder sb = new StringBuilder();
        static void P(string s) => sb.AppendLine(s);
        static string C(Color c) => $"({c.r},{c.g},{c.b},{c.a})";
        static float G(float x, float z) { Physics.Raycast(new Vector3(x, 200, z), Vector3.down, out RaycastHit h, 300, LayerConst.GetFurnitureMask()); return h.point.y; }
        static void Pick(string name) {
            GameRun.Press(GameplayButtons.Catalog);
            var c = (CatalogState)Manager.Get<StateMachineManager>().currentState;
            c.itemButtons[c.shownItems.FindIndex(s => s.structName == name)].onClick.Invoke();
            Engine.Step();
        }
        [Fact]
        public void Explore2()
        {
            GameRun.Start();
            var w = WorldSupervisor.instance;
            var pl = GameRun.Player;
            pl.transform.position = new Vector3(19, 7, 10);
            Engine.Steps(5);
            Pick("Camp");
            var grid = Object.FindObjectOfType<GridMovement>();
            var sm = Object.FindObjectOfType<StructurePlacerModule>();
            pl.inputReader.move = new Vector2(1, 0);
            Engine.Steps(6);
            pl.inputReader.move = Vector2.zero;
            P("cube " + grid.transform.position + " chunks " + w.chunkCreator.chunkIndexToChunk.Count);
            try { sm.apply.onClick.Invoke(); P("ok"); } catch (System.Exception e) { P("EXC " + e.GetType() + " " + e.StackTrace); }
            P("active " + StructurePlacerModule.isActive + " state " + Manager.Get<StateMachineManager>().currentState);
            // lod
            GameRun.Start();
            pl = GameRun.Player;
            var ch0 = w.chunkCreator.TryToGetChunk(new ChunkIndex(0,0,0));
            w = WorldSupervisor.instance;
            ch0 = w.chunkCreator.TryToGetChunk(new ChunkIndex(0,0,0));
            pl.transform.position += new Vector3(80, 0, 0);
            Engine.Step();
            P("lod " + ch0.currentLodNumber + " active " + string.Join(",", ch0.structureGenerator.structures.Values.Select(s => s.gameObject.activeSelf)));
            Engine.Steps(3);
            P("lod " + ch0.currentLodNumber + " active " + string.Join(",", ch0.structureGenerator.structures.Values.Select(s => s.gameObject.activeSelf)));
            pl.transform.position -= new Vector3(80, 0, 0);
            Engine.Step();
            P("lod " + ch0.currentLodNumber + " active " + string.Join(",", ch0.structureGenerator.structures.Values.Select(s => s.gameObject.activeSelf)));
            Engine.Steps(10);
            P("lod " + ch0.currentLodNumber + " active " + string.Join(",", ch0.structureGenerator.structures.Values.Select(s => s.gameObject.activeSelf)));
            File.WriteAllText("/tmp/st/explore.txt", sb.ToString());
        }
    }
}
