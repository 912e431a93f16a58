using System.Reflection;
using CallaDex.Core;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class StageFlowTests
    {
        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        [Fact]
        public void StageStartsWhenAllPlayersAreReadyAndClearsWhenTheKingArrives()
        {
            CoreFixture.Reset();
            var root = new GameObject("Stage");
            root.SetActive(false);
            var session = root.AddComponent<PlayerSessionManager>();
            var king = root.AddComponent<KingManager>();
            var stage = root.AddComponent<StageManager>();
            SetField(stage, "playerSessionManager", session);
            SetField(stage, "kingManager", king);
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                session.AddPlayer(new PlayerInfo { PlayerId = 1, DisplayName = "A" });
                session.AddPlayer(new PlayerInfo { PlayerId = 2, DisplayName = "B" });
                Assert.Equal(StageStateType.Prepare, stage.CurrentState);

                session.SetReady(1, true);
                PlayerLoopHost.RunFrames(5);
                Assert.Equal(StageStateType.Prepare, stage.CurrentState);
                Assert.Equal(0f, stage.CountdownRemaining);

                session.SetReady(2, true);
                Assert.True(stage.CountdownRemaining > 0f);
                Assert.True(PlayerLoopHost.RunUntil(() => stage.CurrentState == StageStateType.InProgress,
                    (int)(stage.StartCountdownSeconds * 60) + 120));

                king.NotifyArrivedAtDestination();
                Assert.Equal(StageStateType.Clear, stage.CurrentState);
            }
            finally
            {
                Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void CarriageGetsTheBonusForEachPlayerPastTheSecond()
        {
            var config = ScriptableObject.CreateInstance<KingConfig>();
            float two = config.GetMoveSpeedFor(2, 1);
            Assert.Equal(config.MoveSpeed, two, 5);
            Assert.Equal(config.SoloMoveSpeed, config.GetMoveSpeedFor(1, 1), 5);
            Assert.Equal(two * (1f + config.SpeedBonusPerExtraPlayer), config.GetMoveSpeedFor(3, 1), 5);
            Assert.Equal(two * (1f + 2f * config.SpeedBonusPerExtraPlayer), config.GetMoveSpeedFor(4, 1), 5);
        }
    }
}
