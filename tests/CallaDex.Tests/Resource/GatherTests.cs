/*
 * Builds resource nodes whose definition fields are written from JSON, then drives a
 * ResourceGatherer against one of them with explicit Tick calls. With the wrong tool the gather is
 * refused with a reason and produces nothing. With the right tool it produces one yield once the
 * summed ticks pass the gather duration. OutcropTests also uses Node to lay out several stone
 * nodes.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Resource;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Resource
{
    [Collection("Engine")]
    public class GatherTests
    {
        /// <summary>A resource node as its asset defines it, with its collider and interaction, left inactive.</summary>
        internal static ResourceNode Node(string name, ResourceType type, ToolType tool, int gatherCount, int yieldPerGather, Vector3 position)
        {
            var definition = ScriptableObject.CreateInstance<ResourceNodeDefinition>();
            // Enum values go into the JSON as their integer values. gatherDuration is 0.5 seconds
            // for every node built here, which is why the tests tick 0.4 twice or 0.6 once.
            JsonUtility.FromJsonOverwrite("{\"resourceType\":" + (int)type + ",\"requiredTool\":" + (int)tool + ",\"gatherDuration\":0.5,\"gatherCount\":"
                + gatherCount + ",\"yieldPerGather\":" + yieldPerGather + "}", definition);
            var host = new GameObject(name);
            // Components added to an inactive object don't get Awake or OnEnable yet, so the
            // definition is set on the node before it first runs.
            host.SetActive(false);
            host.transform.position = position;
            host.AddComponent<BoxCollider>();
            var node = host.AddComponent<ResourceNode>();
            CoreFixture.Set(node, "definition", definition);
            host.AddComponent<ResourceNodeInteraction>();
            return node;
        }

        /// <summary>A stone node needing the pickaxe, one unit ahead of the origin.</summary>
        internal static ResourceNode StoneNode(int yieldPerGather = 2)
        {
            var node = Node("Stone", ResourceType.Stone, ToolType.Pickaxe, 3, yieldPerGather, new Vector3(0f, 0f, 1.5f));
            node.gameObject.SetActive(true);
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
            // With the gather refused, a full second of ticking still yields nothing.
            gatherer.Tick(1f);
            Assert.Empty(yields);

            gatherer.HeldTool = ToolType.Pickaxe;
            Assert.True(gatherer.TryStartGather());
            gatherer.Tick(0.4f);
            // One tick of 0.4 is short of 0.5. The second brings the total to 0.8, which completes
            // one gather of the default yield of 2, the first of the node's three gathers.
            gatherer.Tick(0.4f);
            var produced = Assert.Single(yields);
            Assert.Equal(ResourceType.Stone, produced.ResourceType);
            Assert.Equal(2, produced.Amount);
            Assert.Equal(1, node.GatheredCount);
        }
    }
}
