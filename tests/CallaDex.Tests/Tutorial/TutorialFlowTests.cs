/*
 * Drives the tutorial director through scripted steps and checks that game signals advance it. The
 * first test builds a stage that never starts on its own and wires the item manager to the king,
 * then checks that a tribute donation made during Prepare completes a Donate step. The second
 * checks that a step whose required count is zero is satisfied by a single ping. In both tests the
 * step index is read only after frames have run, because it moves forward on a later update and
 * not at the moment of the signal.
 */
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.Tutorial;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Tutorial
{
    [Collection("Engine")]
    public class TutorialFlowTests
    {
        [Fact]
        public void DonateStepCompletesWhenTheKingTakesTributeWhileTheTutorialHoldsPrepare()
        {
            CoreFixture.Reset();
            var stage = Stage.StageFlowTests.StageRoot(out var session, out var king);
            var root = stage.gameObject;
            // With auto-start off, the stage stays in Prepare after the solo player is ready,
            // which is the state the test asserts before donating.
            CoreFixture.Set(stage, "autoStartWhenReady", false);
            var items = root.AddComponent<ItemManager>();
            CoreFixture.Set(items, "kingManager", king);
            var tribute = new GameObject("King tribute").AddComponent<TributeDonationPoint>();
            tribute.transform.SetParent(root.transform, false);

            var player = new GameObject("Player");
            player.AddComponent<PlayerLook>();
            var loot = player.AddComponent<PlayerLootCarry>();
            var director = root.AddComponent<TutorialDirector>();
            // Zero hold seconds let a satisfied step advance within the two frames run after it,
            // and the second step gives the index somewhere to move to.
            CoreFixture.Set(director, "steps", new[]
            {
                new TutorialStep { Trigger = TutorialTrigger.Donate, HoldSeconds = 0f },
                new TutorialStep { Trigger = TutorialTrigger.SendPing, HoldSeconds = 0f },
            });
            PlayerLoopHost.ActivateSceneObjects(root);
            PlayerLoopHost.RunFrames(2);
            session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "Solo" });
            session.SetReady(0, true);
            PlayerLoopHost.RunFrames(2);
            Assert.Equal(StageStateType.Prepare, stage.CurrentState);

            var crown = Cart.ProductionCartTests.Item(ItemCategory.Loot);
            Assert.True(loot.TryStore(crown));
            Assert.Equal(0, director.CurrentStepIndex);
            Assert.True(tribute.Interact(player));
            Assert.True(loot.IsEmpty);
            PlayerLoopHost.RunFrames(2);
            Assert.Equal(1, director.CurrentStepIndex);
        }

        [Fact]
        public void AStepWithARequiredCountOfZeroCompletesOnItsFirstSignal()
        {
            CoreFixture.Reset();
            new GameObject("Player").AddComponent<PlayerLook>();
            var host = new GameObject("Tutorial");
            // The host starts inactive so the steps field is set before the director activates.
            host.SetActive(false);
            var director = host.AddComponent<TutorialDirector>();
            CoreFixture.Set(director, "steps", new[]
            {
                new TutorialStep { Trigger = TutorialTrigger.SendPing, RequiredCount = 0, HoldSeconds = 0f },
                new TutorialStep { Trigger = TutorialTrigger.SendEmoji, HoldSeconds = 0f },
            });
            PlayerLoopHost.ActivateSceneObjects(host);
            PlayerLoopHost.RunFrames(2);

            // Deliver hands over a Ping message directly, with no network session. The step reads
            // as satisfied at once, but the index only moves after frames run.
            TeamSignal.Deliver(new TeamSignalMessage(0, 0, TeamSignalKind.Ping, Vector3.zero));
            Assert.True(director.IsCurrentStepSatisfied);
            PlayerLoopHost.RunFrames(2);
            Assert.Equal(1, director.CurrentStepIndex);
        }
    }
}
