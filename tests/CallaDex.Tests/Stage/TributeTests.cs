using System.Reflection;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class TributeTests
    {
        static ItemDefinition Loot()
        {
            var item = ScriptableObject.CreateInstance<ItemDefinition>();
            typeof(ItemDefinition).GetField("category", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, ItemCategory.Loot);
            return item;
        }

        [Fact]
        public void KingTakesTributeInPlayAndRefusesItOnceTheStageHasEnded()
        {
            CoreFixture.Reset();
            var root = new GameObject("Stage");
            root.SetActive(false);
            var session = root.AddComponent<PlayerSessionManager>();
            var king = root.AddComponent<KingManager>();
            var stage = root.AddComponent<StageManager>();
            root.AddComponent<ItemManager>();
            typeof(StageManager).GetField("playerSessionManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stage, session);
            typeof(StageManager).GetField("kingManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stage, king);
            typeof(StageManager).GetField("startCountdownSeconds", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stage, 0f);
            var point = new GameObject("Tribute").AddComponent<TributeDonationPoint>();
            var player = new GameObject("Player");
            var loot = player.AddComponent<PlayerLootCarry>();
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                session.SetReady(1, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);
                king.SetMood(40f);

                Assert.True(loot.TryStore(Loot()));
                Assert.True(point.Interact(player));
                Assert.True(loot.IsEmpty);
                Assert.True(king.CurrentMood > 40f);

                stage.SetState(StageStateType.Clear);
                float mood = king.CurrentMood;
                Assert.True(loot.TryStore(Loot()));
                Assert.False(point.Interact(player));
                Assert.Equal(1, loot.Count);
                Assert.Equal(mood, king.CurrentMood);
            }
            finally
            {
                Object.DestroyImmediate(player);
                Object.DestroyImmediate(point.gameObject);
                Object.DestroyImmediate(root);
            }
        }
    }
}
