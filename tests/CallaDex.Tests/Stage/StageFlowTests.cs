using System.Reflection;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("UnityEngine")]
    public class StageFlowTests
    {
        static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        [Fact]
        public void StageStartsWhenAllPlayersAreReadyAndClearsWhenTheKingArrives()
        {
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
    }
}
