/*
 * Lays three pickaxe stone nodes with chunk components in a row, builds one mineral outcrop over
 * the scene, and mines the first node's face until the node is depleted. After the first gather
 * some of the face's pieces are gone but not all of them. Once the node is depleted no pieces
 * remain, the face's collider is off and the neighbouring face is still whole.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CallaDex.Tests.Resource
{
    [Collection("Engine")]
    public class OutcropTests
    {
        [Fact]
        public void APickaxeMinesAnOutcropFaceDownToNothingAndYieldsStone()
        {
            PlayerLoopHost.Reset();
            // MineralOutcrop.Build works on a scene, so a fresh scene is made active and new
            // GameObjects land in it.
            var scene = SceneManager.CreateScene("Stage1");
            SceneManager.SetActiveScene(scene);

            // Three stone nodes in a row of road cells: one continuous outcrop.
            var nodes = new List<ResourceNode>();
            var hosts = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                // The nodes sit at x = 1, 3 and 5 on z = 1, two units apart, and each allows 3
                // gathers of 1 stone.
                var node = GatherTests.Node("Stone" + i, ResourceType.Stone, ToolType.Pickaxe, 3, 1, new Vector3(1f + 2f * i, 0f, 1f));
                var host = node.gameObject;
                host.AddComponent<ResourceNodeChunks>();
                nodes.Add(node);
                hosts.Add(host);
            }
            PlayerLoopHost.ActivateSceneObjects(hosts.ToArray());

            // What the scene-loaded hook does.
            Assert.Equal(3, MineralOutcrop.Build(scene, false));
            MineralOutcropPatch face = nodes[0].GetComponent<ResourceNodeChunks>().Outcrop;
            Assert.NotNull(face);
            int pieces = face.PieceCount;
            Assert.True(pieces > 0);
            Assert.Equal(pieces, face.RemainingPieces);

            var gatherer = new GameObject("Gatherer").AddComponent<ResourceGatherer>();
            var yields = new List<GatherYield>();
            gatherer.OnYieldProduced += yields.Add;
            gatherer.HeldTool = ToolType.Pickaxe;
            gatherer.SetTarget(nodes[0]);
            Assert.True(gatherer.TryStartGather());
            // 0.6 seconds exceeds the 0.5 gather duration, so each tick finishes one gather.
            gatherer.Tick(0.6f);
            Assert.Single(yields);
            int afterOne = face.RemainingPieces;
            Assert.InRange(afterOne, 1, pieces - 1);

            // The cap of 5 yields ends the loop if the node never depletes, so the count assertion
            // fails instead of the test hanging.
            while (!nodes[0].IsDepleted && yields.Count < 5)
            {
                gatherer.TryStartGather();
                gatherer.Tick(0.6f);
            }
            Assert.True(nodes[0].IsDepleted);
            Assert.Equal(3, yields.Count);
            Assert.All(yields, y => Assert.Equal(ResourceType.Stone, y.ResourceType));
            Assert.Equal(0, face.RemainingPieces);
            Assert.False(face.GetComponent<MeshCollider>().enabled);
            // The neighbouring faces of the outcrop stay whole.
            var next = nodes[1].GetComponent<ResourceNodeChunks>().Outcrop;
            Assert.Equal(next.PieceCount, next.RemainingPieces);
        }
    }
}
