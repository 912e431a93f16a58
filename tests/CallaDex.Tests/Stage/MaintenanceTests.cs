using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CallaDex.Tests.Stage
{
    [Collection("Engine")]
    public class MaintenanceTests
    {
        [Fact]
        public void TheCrewInTheReadyZoneDepartsForTheNextStageWhenTheCountdownRunsOut()
        {
            CoreFixture.Reset();
            var stages = StageDefinitionRegistry.LoadDefault().ActiveStages;
            GameManager manager = CoreFixture.Start();
            CampaignSaveSession.BeginNew("행차 1");
            manager.RequestState(GameStateType.Gameplay);
            Assert.True(manager.SceneFlow.LoadScene(stages[0].SceneId));
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, stages[0].SceneId), 600));
            new GameObject("StageContext").AddComponent<StageContext>();
            manager.PlayerSession.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "A" });
            manager.EnterMaintenance();
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance), 600));

            // The maintenance scene's ready zone with its departure context, and the player.
            Scene maintenance = SceneManager.GetSceneByName("IntermissionSandbox");
            var zone = new GameObject("ReadyZone");
            zone.SetActive(false);
            zone.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 6f);
            var readyZone = zone.AddComponent<ReadyZone>();
            var context = new GameObject("Maintenance");
            context.SetActive(false);
            CoreFixture.Set(context.AddComponent<MaintenanceContext>(), "readyZone", readyZone);
            var player = new GameObject("Player");
            player.SetActive(false);
            player.AddComponent<PlayerCarry>().AssignPlayerId(0);
            player.transform.position = new Vector3(20f, 0f, 0f);
            foreach (GameObject placed in new[] { zone, context, player })
                SceneManager.MoveGameObjectToScene(placed, maintenance);
            PlayerLoopHost.ActivateSceneObjects(zone, context, player);

            // Outside the zone the crew waits however long the countdown would take.
            PlayerLoopHost.RunSeconds(6f);
            Assert.True(CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance));
            Assert.Equal(1, manager.CurrentStageIndex);

            player.transform.position = Vector3.zero;
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, stages[1].SceneId), 900));
            Assert.Equal(2, manager.CurrentStageIndex);
            Assert.False(SceneManager.GetSceneByName("IntermissionSandbox").isLoaded);
            Assert.False(manager.AwaitingMaintenanceDeparture);
        }
    }
}
