/*
 * Checks that a gather request sent for a guest reaches the host's WorldNetworkState and is
 * applied only when the guest's player object holds a tool. Before hosting, the test builds a
 * scene-placed state object, a stone node with runtime id 7, two peers and an inactive guest body
 * carrying a ResourceGatherer. After the guest joins, the body is spawned as its player object,
 * and the RPC handler is called directly with the guest as sender. A successful gather raises the
 * node's count, puts the node in the replicated list and fires the change event once.
 */
using CallaDex.Resource;
using CallaDex.Network;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class WorldStateTests
    {
        [Fact]
        public void GuestGatherRequestReachesTheHostAndTheReplicatedCountRaisesTheChange()
        {
            PlayerLoopHost.Reset();
            // WorldNetworkState is scene-placed: the server spawns it when the session starts.
            var worldObject = new GameObject("WorldNetworkState");
            worldObject.SetActive(false);
            worldObject.AddComponent<NetworkObject>();
            WorldNetworkState world = worldObject.AddComponent<WorldNetworkState>();
            PlayerLoopHost.ActivateSceneObjects(worldObject);
            ResourceNode node = Resource.GatherTests.StoneNode();
            // The node is given runtime id 7 before hosting, and the requests below name it by its
            // NodeId.
            node.ConfigureRuntimeId(7);
            SessionTests.Peer host = SessionTests.NewPeer("WorldHost", 7797);
            SessionTests.Peer client = SessionTests.NewPeer("WorldClient", 7797);
            var body = new GameObject("GuestPlayer");
            body.SetActive(false);
            NetworkObject bodyObject = body.AddComponent<NetworkObject>();
            ResourceGatherer gatherer = body.AddComponent<ResourceGatherer>();
            int changes = 0;
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(SessionTests.Await(client.Connection.JoinAsync("127.0.0.1:7797", SessionMode.Direct, awaitApproval: true)).Success);
                ulong guest = client.Netcode.LocalClientId;
                PlayerLoopHost.ActivateSceneObjects(body);
                // The body is spawned as the guest's player object, which gives the guest's
                // requests a gatherer and a held tool.
                bodyObject.SpawnAsPlayerObject(guest);
                world.OnResourceNodesChanged += () => changes++;
                var fromGuest = new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guest } };

                // Bare hands gather nothing.
                world.RequestGatherRequest(node.NodeId, fromGuest);
                Assert.Equal(0, node.GatheredCount);
                // The refused gather leaves the replicated list untouched, so no change event
                // fires.
                Assert.Equal(0, changes);

                gatherer.HeldTool = ToolType.Pickaxe;
                world.RequestGatherRequest(node.NodeId, fromGuest);
                Assert.Equal(1, node.GatheredCount);
                // The node enters the replicated list at index 0, carrying the count of 1 the host
                // applied.
                Assert.Equal(1, world.ResourceNodeCount);
                Assert.Equal(node.NodeId, world.GetResourceNode(0).NodeId);
                Assert.Equal(1, world.GetResourceNode(0).GatheredCount);
                Assert.Equal(1, changes);
            }
            finally
            {
                // Teardown destroys the guest body first, then closes both peers, then destroys
                // the node and the world state.
                Object.DestroyImmediate(body);
                SessionTests.Close(host, client);
                Object.DestroyImmediate(node.gameObject);
                Object.DestroyImmediate(worldObject);
            }
        }
    }
}
