using System.Reflection;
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
        static readonly BindingFlags Field = BindingFlags.Instance | BindingFlags.NonPublic;

        static ResourceNode Tree(GameObject root, int id, Vector3 position)
        {
            var definition = ScriptableObject.CreateInstance<ResourceNodeDefinition>();
            JsonUtility.FromJsonOverwrite("{\"resourceType\":2,\"requiredTool\":3,\"gatherDuration\":0.5,\"gatherCount\":3,\"yieldPerGather\":1}", definition);
            var tree = new GameObject("Tree" + id);
            tree.transform.SetParent(root.transform, false);
            tree.transform.position = position;
            var node = tree.AddComponent<ResourceNode>();
            typeof(ResourceNode).GetField("definition", Field).SetValue(node, definition);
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
            var root = new GameObject("Stage");
            root.SetActive(false);
            var session = root.AddComponent<PlayerSessionManager>();
            var stage = root.AddComponent<StageManager>();
            typeof(StageManager).GetField("playerSessionManager", Field).SetValue(stage, session);
            typeof(StageManager).GetField("startCountdownSeconds", Field).SetValue(stage, 0f);
            var near = Tree(root, 11, new Vector3(2f, 0f, 0f));
            var far = Tree(root, 12, new Vector3(20f, 0f, 0f));
            PlayerLoopHost.ActivateSceneObjects(root);
            var authority = link.Authority;
            authority.BeginRun(RunMode.Campaign, false, 42UL);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
                session.SetReady(0, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);

                // The destruction cart's charge makes a bomb; the player takes it and sets it down, which lights it.
                var bomb = authority.ProduceBomb((ulong)CartKind.Destruction, (uint)DestructionCartRules.Current.radiusCells);
                Assert.True(authority.Bombs.HandToPlayer(bomb.InstanceId, 1UL));
                PlayerLoopHost.RunFrames(1);
                Assert.True(authority.Bombs.Release(bomb.InstanceId, 1UL, Vector3.zero, null, authority.Now));
                Assert.True(authority.Bombs.Get(bomb.InstanceId).ExplodeAt > authority.Now);

                PlayerLoopHost.RunSeconds(DestructionCartRules.Current.fuseSeconds * 0.5);
                Assert.False(near.IsDepleted);
                Assert.True(PlayerLoopHost.RunUntil(() => authority.Bombs.Get(bomb.InstanceId) == null, 600));
                Assert.True(near.IsDepleted);
                Assert.False(far.IsDepleted);
            }
            finally { authority.EndRun(); }
        }
    }
}
