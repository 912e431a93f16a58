/*
 * Checks in one scenario that a tribute donation point takes carried loot and raises the king's
 * mood only while the stage runs. The stage root comes from the stage flow tests' builder, with an
 * item manager added. The carrier and the donation point are separate objects, destroyed in the
 * finally block with the root.
 */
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
        [Fact]
        public void KingTakesTributeInPlayAndRefusesItOnceTheStageHasEnded()
        {
            CoreFixture.Reset();
            var stage = StageFlowTests.StageRoot(out var session, out var king);
            var root = stage.gameObject;
            root.AddComponent<ItemManager>();
            // With a zero countdown, marking the only player ready moves the stage straight into
            // InProgress, which the assertion after SetReady checks.
            CoreFixture.Set(stage, "startCountdownSeconds", 0f);
            var point = new GameObject("Tribute").AddComponent<TributeDonationPoint>();
            var player = new GameObject("Player");
            var loot = player.AddComponent<PlayerLootCarry>();
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                session.SetReady(1, true);
                Assert.Equal(StageStateType.InProgress, stage.CurrentState);
                // Mood is pinned at 40 so that a successful donation shows as any rise above that
                // value.
                king.SetMood(40f);

                Assert.True(loot.TryStore(Cart.ProductionCartTests.Item(ItemCategory.Loot)));
                Assert.True(point.Interact(player));
                Assert.True(loot.IsEmpty);
                Assert.True(king.CurrentMood > 40f);

                // Once the stage is Clear, the same donation must be refused, the item must stay
                // carried and the mood must not change.
                stage.SetState(StageStateType.Clear);
                float mood = king.CurrentMood;
                Assert.True(loot.TryStore(Cart.ProductionCartTests.Item(ItemCategory.Loot)));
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
