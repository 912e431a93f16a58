/*
 * Tests that felling a tree in a stage named Stage5 drops one acorn through the AutumnTreeReward
 * attached to the scene, and that regrowing the node withdraws the drop. The engine's random
 * generator is seeded so the drop roll wins, and items come from a spawner built by the chest
 * tests.
 */
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CallaDex.Tests.Resource
{
    [Collection("Engine")]
    public class AutumnTreeTests
    {
        [Fact]
        public void FelledTreeInAnAutumnStageDropsAnAcornThatRegrowthWithdraws()
        {
            PlayerLoopHost.Reset();
            // The new Stage5 scene is made active before any object is created.
            var scene = SceneManager.CreateScene("Stage5");
            SceneManager.SetActiveScene(scene);

            ItemSpawner spawner = Items.ChestTests.Spawner(Items.ChestTests.Definition("{\"category\":4}"));
            // The tree node stands 1.5 m ahead of the origin, where the gatherer is created.
            var node = GatherTests.Node("Tree", ResourceType.Wood, ToolType.Axe, 1, 1, new Vector3(0f, 0f, 1.5f));
            var tree = node.gameObject;
            PlayerLoopHost.ActivateSceneObjects(spawner.gameObject, tree);

            // What the scene-loaded hook does for an autumn stage.
            AutumnTreeReward.AttachToScene(scene);
            var reward = tree.GetComponent<AutumnTreeReward>();
            Assert.NotNull(reward);

            var gatherer = new GameObject("Gatherer").AddComponent<ResourceGatherer>();
            gatherer.SetTarget(node);
            gatherer.HeldTool = ToolType.Axe;
            Assert.True(gatherer.TryStartGather());
            // A seed whose first ticket is a winning one (20 of 100).
            int seed = 0;
            // Seeds are tried from 1 upward until the first draw from the ticket range falls below
            // 20.
            do { Random.InitState(++seed); } while (Random.Range(0, AutumnTreeDropRules.TicketCount) >= 20);
            // The winning seed is set again so that the gather tick replays that same first draw.
            Random.InitState(seed);
            // A one-second tick with the axe fells the node, which has 1 of wood.
            gatherer.Tick(1f);

            Assert.True(node.IsDepleted);
            Assert.NotNull(reward.DroppedAcorn);
            Assert.Equal(ItemCategory.Acorn, reward.DroppedAcorn.Definition.Category);
            Assert.Equal(1, reward.DroppedAcorn.Amount);

            // The tree regrows: its drop is withdrawn.
            node.ResetNode();
            Assert.Null(reward.DroppedAcorn);
        }
    }
}
