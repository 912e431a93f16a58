using System.Reflection;
using CallaDex.Core;
using CallaDex.Items;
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
        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void DonateStepCompletesWhenTheKingTakesTributeWhileTheTutorialHoldsPrepare()
        {
            CoreFixture.Reset();
            var root = new GameObject("Stage");
            root.SetActive(false);
            var session = root.AddComponent<PlayerSessionManager>();
            var king = root.AddComponent<KingManager>();
            var stage = root.AddComponent<StageManager>();
            SetField(stage, "playerSessionManager", session);
            SetField(stage, "kingManager", king);
            SetField(stage, "autoStartWhenReady", false);
            var items = root.AddComponent<ItemManager>();
            SetField(items, "kingManager", king);
            var tribute = new GameObject("King tribute").AddComponent<TributeDonationPoint>();
            tribute.transform.SetParent(root.transform, false);

            var player = new GameObject("Player");
            player.AddComponent<PlayerLook>();
            var loot = player.AddComponent<PlayerLootCarry>();
            var director = root.AddComponent<TutorialDirector>();
            SetField(director, "steps", new[]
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

            var crown = ScriptableObject.CreateInstance<ItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"category\":" + (int)ItemCategory.Loot + "}", crown);
            Assert.True(loot.TryStore(crown));
            Assert.Equal(0, director.CurrentStepIndex);
            Assert.True(tribute.Interact(player));
            Assert.True(loot.IsEmpty);
            PlayerLoopHost.RunFrames(2);
            Assert.Equal(1, director.CurrentStepIndex);
        }
    }
}
