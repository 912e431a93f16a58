using System.Collections.Generic;
using System.Reflection;
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Resource
{
    [Collection("Engine")]
    public class GatherTests
    {
        /// <summary>A stone node needing the pickaxe, one unit ahead of the origin.</summary>
        internal static ResourceNode StoneNode(int yieldPerGather = 2)
        {
            var definition = ScriptableObject.CreateInstance<ResourceNodeDefinition>();
            JsonUtility.FromJsonOverwrite("{\"resourceType\":0,\"requiredTool\":1,\"gatherDuration\":0.5,\"gatherCount\":3,\"yieldPerGather\":" + yieldPerGather + "}", definition);
            var host = new GameObject("Stone");
            host.SetActive(false);
            host.transform.position = new Vector3(0f, 0f, 1.5f);
            host.AddComponent<BoxCollider>();
            var node = host.AddComponent<ResourceNode>();
            typeof(ResourceNode).GetField("definition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(node, definition);
            host.AddComponent<ResourceNodeInteraction>();
            host.SetActive(true);
            return node;
        }

        [Fact]
        public void GatherWithTheRightToolYieldsTheResourceAndTheWrongToolIsRefused()
        {
            PlayerLoopHost.Reset();
            var node = StoneNode();
            var gatherer = new GameObject("Gatherer").AddComponent<ResourceGatherer>();
            var yields = new List<GatherYield>();
            gatherer.OnYieldProduced += yields.Add;
            gatherer.SetTarget(node);

            gatherer.HeldTool = ToolType.Axe;
            Assert.False(gatherer.TryStartGather());
            Assert.Equal(GatherBlockReason.WrongTool, gatherer.LastBlockReason);
            gatherer.Tick(1f);
            Assert.Empty(yields);

            gatherer.HeldTool = ToolType.Pickaxe;
            Assert.True(gatherer.TryStartGather());
            gatherer.Tick(0.4f);
            gatherer.Tick(0.4f);
            var produced = Assert.Single(yields);
            Assert.Equal(ResourceType.Stone, produced.ResourceType);
            Assert.Equal(2, produced.Amount);
            Assert.Equal(1, node.GatheredCount);
        }
    }
}
