/*
 * Checks three UI rules: purchase gating in the upgrade shop at the wallet boundary and while
 * busy, MVP selection by weighted stat categories, and a tutorial step that counts team signals up
 * to its required count before advancing. The first two call rule methods on hand-built rows; the
 * tutorial test builds a director inactive, injects its steps and feeds signals through
 * TeamSignal.Deliver between frames.
 */
using System.Reflection;
using CallaDex.Network;
using CallaDex.Network.Proto;
using CallaDex.Tests.Core;
using CallaDex.Tutorial;
using CallaDex.UI;
using UnityEngine;
using Xunit;
using TeamSignalMessage = CallaDex.Network.TeamSignalMessage;

namespace CallaDex.Tests.UI
{
    [Collection("Engine")]
    public class UiRulesTests
    {
        [Fact]
        public void UpgradeShopRefusesAPurchaseAboveTheWallet()
        {
            var row = new TeamUpgradeStage { Kind = TeamUpgradeKind.Pickaxe, Pending = 1, Confirmed = 1 };
            // The price is read from a presentation with a wallet of 1000, then reused to test one
            // below it, exactly it, and it while busy.
            int price = PlayerUpgradeShopRules.Present(row, 1000).Cost.Value;

            PlayerUpgradeShopItem poor = PlayerUpgradeShopRules.Present(row, price - 1);
            Assert.False(poor.CanBuy);
            Assert.Equal("도토리 부족", poor.Hint);
            Assert.True(PlayerUpgradeShopRules.Present(row, price).CanBuy);
            // Busy refuses the purchase even when the wallet covers the price exactly.
            Assert.False(PlayerUpgradeShopRules.Present(row, price, busy: true).CanBuy);
        }

        [Fact]
        public void MvpIsTheRowThatTopsTheMostWeightedCategories()
        {
            var gatherer = new PlayerRunStats { Seat = 0, Stone = 9, Carried = 1, RoadsPlaced = 1 };
            var builder = new PlayerRunStats { Seat = 1, Stone = 2, Carried = 5, RoadsPlaced = 4 };
            var walker = new PlayerRunStats { Seat = 2, DistanceMoved = 500f };

            Assert.True(MvpSelector.TrySelect(new[] { gatherer, builder, walker }, MvpSelector.Weights.Default, out PlayerRunStats mvp));
            Assert.Equal(1, mvp.Seat);
            // A tie in score goes to the higher values, whatever the list order.
            Assert.True(MvpSelector.TrySelect(new[] { builder, gatherer }, new MvpSelector.Weights { Gathered = 1f, Carried = 1f }, out mvp));
            Assert.Equal(0, mvp.Seat);
            // A row with every stat at its default gives no MVP, so TrySelect returns false.
            Assert.False(MvpSelector.TrySelect(new[] { new PlayerRunStats() }, MvpSelector.Weights.Default, out _));
        }

        [Fact]
        public void TutorialStepCountsSignalsToItsRequiredCount()
        {
            CoreFixture.Reset();
            var player = new GameObject("Player");
            player.AddComponent<CallaDex.Player.PlayerLook>();
            var host = new GameObject("Tutorial");
            host.SetActive(false);
            TutorialDirector director = host.AddComponent<TutorialDirector>();
            var steps = new[]
            {
                new TutorialStep { Trigger = TutorialTrigger.SendPing, RequiredCount = 2, HoldSeconds = 0f },
                new TutorialStep { Trigger = TutorialTrigger.SendEmoji, HoldSeconds = 0f },
            };
            // The private steps field is set by reflection while the host is still inactive, so
            // the director wakes with these two steps.
            typeof(TutorialDirector).GetField("steps", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(director, steps);
            PlayerLoopHost.ActivateSceneObjects(host);
            PlayerLoopHost.RunFrames(2);

            TeamSignal.Deliver(new TeamSignalMessage(0, 0, TeamSignalKind.Ping, Vector3.zero));
            Assert.Equal(0, director.CurrentStepIndex);
            Assert.Equal(1, director.CurrentProgress);
            // After one of two required pings the step sits at progress 1 and is not satisfied;
            // the second ping satisfies it, but the index moves on only once frames run.
            Assert.False(director.IsCurrentStepSatisfied);
            TeamSignal.Deliver(new TeamSignalMessage(0, 0, TeamSignalKind.Ping, Vector3.zero));
            Assert.True(director.IsCurrentStepSatisfied);
            PlayerLoopHost.RunFrames(2);
            Assert.Equal(1, director.CurrentStepIndex);

            // The second step's trigger is SendEmoji, and a Stone signal is what completes it
            // here.
            TeamSignal.Deliver(new TeamSignalMessage(0, 0, TeamSignalKind.Stone, Vector3.zero));
            PlayerLoopHost.RunFrames(2);
            Assert.True(director.StepsDone);
        }
    }
}
