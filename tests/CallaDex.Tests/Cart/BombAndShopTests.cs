/*
 * Checks that a bomb from the destruction cart, once handed to a player and set down, explodes
 * after its fuse and depletes only the resource node inside its footprint. The advance link's
 * authority holds the run, the bomb and the clock. Frames run on the player loop until the bomb is
 * gone.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Resource;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;
using RunMode = CallaDex.Network.Proto.RunMode;

namespace CallaDex.Tests.Cart
{
    [Collection("Engine")]
    public class BombAndShopTests
    {
        /// <summary>
        /// Builds an axe-gathered wood node under the stage root. SetParent keeps the local values,
        /// so the world position is set again afterwards, and the node is given its runtime id.
        /// </summary>
        static ResourceNode Tree(GameObject root, int id, Vector3 position)
        {
            var node = Resource.GatherTests.Node("Tree" + id, ResourceType.Wood, ToolType.Axe, 3, 1, position);
            node.transform.SetParent(root.transform, false);
            node.transform.position = position;
            node.gameObject.SetActive(true);
            node.ConfigureRuntimeId(id);
            return node;
        }

        [Fact]
        public void LitBombFromTheDestructionCartBlastsTheTreeInItsFootprint()
        {
            CoreFixture.Reset();
            // The self-installing bomb services, as after the first scene load.
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);
            IAdvanceLink link = AdvanceLink.Current;
            var stage = Stage.StageFlowTests.StageRoot(out var session, out _);
            var root = stage.gameObject;
            // A zero countdown lets the stage go InProgress as soon as the only player is ready,
            // with no frames run in between.
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            // One tree 2 units from the blast point and one 20 units away.
            var near = Tree(root, 11, new Vector3(2f, 0f, 0f));
            var far = Tree(root, 12, new Vector3(20f, 0f, 0f));
            PlayerLoopHost.ActivateSceneObjects(root);
            var authority = link.Authority;
            // The run begins with seed 42 and is always ended in finally, so a failed assertion
            // does not leave it running for later tests.
            authority.BeginRun(RunMode.Campaign, false, 42UL);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
                session.SetReady(0, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);

                // The destruction cart's charge makes a bomb; the player takes it and sets it down, which lights it.
                var bomb = authority.ProduceBomb((ulong)CartKind.Destruction, (uint)DestructionCartRules.Current.radiusCells);
                // The bomb goes to player 1, and a frame runs before the player releases it.
                Assert.True(authority.Bombs.HandToPlayer(bomb.InstanceId, 1UL));
                PlayerLoopHost.RunFrames(1);
                // Releasing it at the origin lights the fuse, so its explode time lies ahead of
                // Now.
                Assert.True(authority.Bombs.Release(bomb.InstanceId, 1UL, Vector3.zero, null, authority.Now));
                Assert.True(authority.Bombs.Get(bomb.InstanceId).ExplodeAt > authority.Now);

                // Halfway through the fuse the near tree is still intact.
                PlayerLoopHost.RunSeconds(DestructionCartRules.Current.fuseSeconds * 0.5);
                Assert.False(near.IsDepleted);
                // The bomb is removed once it explodes; the near tree is then depleted and the far
                // one lies outside radiusCells.
                Assert.True(PlayerLoopHost.RunUntil(() => authority.Bombs.Get(bomb.InstanceId) == null, 600));
                Assert.True(near.IsDepleted);
                Assert.False(far.IsDepleted);
            }
            finally { authority.EndRun(); }
        }
    }
}
