using System.Reflection;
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
        static readonly BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;

        static T Asset<T>(string json) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            JsonUtility.FromJsonOverwrite(json, asset);
            return asset;
        }

        [Fact]
        public void FelledTreeInAnAutumnStageDropsAnAcornThatRegrowthWithdraws()
        {
            PlayerLoopHost.Reset();
            var scene = SceneManager.CreateScene("Stage5");
            SceneManager.SetActiveScene(scene);

            var acornPrefab = PlayerLoopHost.CreatePrefab("Acorn");
            acornPrefab.AddComponent<Item>();
            acornPrefab.AddComponent<ItemPickup>();
            var acorn = Asset<ItemDefinition>("{\"category\":4}");
            typeof(ItemDefinition).GetField("worldPrefab", Field).SetValue(acorn, acornPrefab);
            var catalog = ScriptableObject.CreateInstance<ItemCatalog>();
            typeof(ItemCatalog).GetField("definitions", Field).SetValue(catalog, new[] { acorn });
            var spawnerHost = new GameObject("Spawner");
            spawnerHost.SetActive(false);
            typeof(ItemSpawner).GetField("catalog", Field).SetValue(spawnerHost.AddComponent<ItemSpawner>(), catalog);

            var tree = new GameObject("Tree");
            tree.SetActive(false);
            tree.transform.position = new Vector3(0f, 0f, 1.5f);
            tree.AddComponent<BoxCollider>();
            var node = tree.AddComponent<ResourceNode>();
            typeof(ResourceNode).GetField("definition", Field).SetValue(node, Asset<ResourceNodeDefinition>(
                "{\"resourceType\":2,\"requiredTool\":3,\"gatherDuration\":0.5,\"gatherCount\":1,\"yieldPerGather\":1}"));
            tree.AddComponent<ResourceNodeInteraction>();
            PlayerLoopHost.ActivateSceneObjects(spawnerHost, tree);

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
            do { Random.InitState(++seed); } while (Random.Range(0, AutumnTreeDropRules.TicketCount) >= 20);
            Random.InitState(seed);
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
