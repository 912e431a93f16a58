/*
 * Runs a campaign from a finished stage through the maintenance scene into the next stage. The
 * first test uses one local player. Departure waits until that player stands in the ready zone,
 * and then the stage index goes from 1 to 2 and the maintenance scene unloads. The second test
 * opens a hosted room with a guest. The two networked bodies spawned for the first stage survive
 * maintenance and end at their seats in Stage2.
 */
using System;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using CallaDex.Tests.Network;
using CallaDex.Tests.Player;
using Unity.Netcode;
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
            // RunUntil caps the wait in frames and returns false on timeout, so a scene that never
            // settles fails the assertion.
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, stages[0].SceneId), 600));
            new GameObject("StageContext").AddComponent<StageContext>();
            manager.PlayerSession.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "A" });
            manager.EnterMaintenance();
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance), 600));

            // The maintenance scene's ready zone with its departure context, and the player.
            Scene maintenance = SceneManager.GetSceneByName("IntermissionSandbox");
            var zone = new GameObject("ReadyZone");
            // The zone, context and player are built inactive so the context's readyZone is set
            // before any of them enable.
            zone.SetActive(false);
            zone.AddComponent<BoxCollider>().size = new Vector3(6f, 4f, 6f);
            var readyZone = zone.AddComponent<ReadyZone>();
            var context = new GameObject("Maintenance");
            context.SetActive(false);
            CoreFixture.Set(context.AddComponent<MaintenanceContext>(), "readyZone", readyZone);
            var player = new GameObject("Player");
            player.SetActive(false);
            player.AddComponent<PlayerCarry>().AssignPlayerId(0);
            // The zone's box is 6 wide around the origin and reaches 3 units each way, so a player
            // at x = 20 is well outside it.
            player.transform.position = new Vector3(20f, 0f, 0f);
            // Moving the objects into the maintenance scene ties them to it, so they unload with
            // it at departure.
            foreach (GameObject placed in new[] { zone, context, player })
                SceneManager.MoveGameObjectToScene(placed, maintenance);
            PlayerLoopHost.ActivateSceneObjects(zone, context, player);

            // Outside the zone the crew waits however long the countdown would take.
            PlayerLoopHost.RunSeconds(6f);
            Assert.True(CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance));
            Assert.Equal(1, manager.CurrentStageIndex);

            player.transform.position = Vector3.zero;
            // Stepping onto the origin puts the player inside the zone. The 900-frame cap covers
            // the countdown and the load of the second stage.
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, stages[1].SceneId), 900));
            Assert.Equal(2, manager.CurrentStageIndex);
            Assert.False(SceneManager.GetSceneByName("IntermissionSandbox").isLoaded);
            Assert.False(manager.AwaitingMaintenanceDeparture);
        }

        [Fact]
        public void AHostedCrewKeepsItsTwoBodiesFromTheClearedStageThroughMaintenanceToTheirSeatsOfTheNextStage()
        {
            GameManager manager = null;
            SessionTests.Peer guest = null;
            // The player seats the stage scenes and Maintenance hold; Maintenance's lie in its ready zone.
            Action<Scene, LoadSceneMode> seats = (scene, _) =>
            {
                // The seat x for each scene: Stage1 gives 0 × 20 − 20 = −20, IntermissionSandbox
                // gives 0 and Stage2 gives 20. Any other name has index −1, which gives −40, and
                // is skipped. Seats lie at x and x + 2 on z = 1, so Stage2's seats are at 20 and
                // 22.
                float x = Array.IndexOf(new[] { "Stage1", "IntermissionSandbox", "Stage2" }, scene.name) * 20f - 20f;
                if (x < -20f) return;
                for (int seat = 0; seat < 2; seat++)
                {
                    var marker = new GameObject("PlayerSpawn" + seat).AddComponent<StageSpawnMarker>();
                    marker.Configure(StageSpawnMarker.MarkerKind.Player, seat.ToString(), Vector2Int.zero);
                    marker.transform.position = new Vector3(x + 2f * seat, 0f, 1f);
                    SceneManager.MoveGameObjectToScene(marker.gameObject, scene);
                }
            };
            // The handler is subscribed before the room opens so every scene loaded later gets its
            // seats, and it is unsubscribed in finally.
            SceneManager.sceneLoaded += seats;
            try
            {
                SessionDirector director = WaitingRoomTests.OpenRoomWithGuest(out manager, out guest);
                // The character prefab the catalog would name: a body the server moves, with hands.
                NetworkObject prefab = PlayerControlTests.PlayerPrefab();
                prefab.gameObject.AddComponent<PlayerCarry>();
                prefab.gameObject.AddComponent<ValidatedPlayerTransform>();
                // The spawn director is given this prefab to spawn the crew's bodies.
                CoreFixture.Set(director.GetComponent<PlayerSpawnDirector>(), "playerPrefab", prefab);
                // The ground under every scene's seats.
                var floor = new GameObject("Floor").AddComponent<BoxCollider>();
                floor.size = new Vector3(200f, 1f, 200f);
                floor.transform.position = new Vector3(0f, -0.5f, 0f);
                // The floor spans 200 × 200 with its top at y = 0 and survives scene loads, so the
                // bodies have ground in every scene.
                UnityEngine.Object.DontDestroyOnLoad(floor.gameObject);

                ulong guestId = guest.Netcode.LocalClientId;
                // The guest's ready toggle arrives as if sent from the guest's client id, carrying
                // the roster's current settings version.
                director.Roster.RequestReadyToggleRpc(true, director.Roster.SettingsVersion,
                    new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guestId } });
                Assert.True(director.BeginDeparture());
                Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Gameplay)
                    && director.CurrentPhase == RoomPhase.Stage, 600));
                NetworkSpawnManager spawns = director.NetworkManager.SpawnManager;
                // Both bodies are kept now so the end of the test can check that the very same
                // objects are still the players.
                NetworkObject hostBody = spawns.GetPlayerNetworkObject(NetworkManager.ServerClientId);
                NetworkObject guestBody = spawns.GetPlayerNetworkObject(guestId);
                Assert.NotNull(hostBody);
                Assert.NotNull(guestBody);

                // The stage is cleared: the crew goes to Maintenance and gathers in its ready zone.
                new GameObject("StageContext").AddComponent<StageContext>();
                manager.EnterMaintenance();
                Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Maintenance), 600));
                var zone = new GameObject("ReadyZone");
                zone.SetActive(false);
                // A 10-wide zone around the origin covers the maintenance seats at x = 0 and 2, so
                // the bodies stand in it without being moved.
                zone.AddComponent<BoxCollider>().size = new Vector3(10f, 4f, 10f);
                var context = new GameObject("Maintenance");
                context.SetActive(false);
                CoreFixture.Set(context.AddComponent<MaintenanceContext>(), "readyZone", zone.AddComponent<ReadyZone>());
                foreach (GameObject placed in new[] { zone, context })
                    SceneManager.MoveGameObjectToScene(placed, SceneManager.GetSceneByName("IntermissionSandbox"));
                PlayerLoopHost.ActivateSceneObjects(zone, context);
                Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(manager.SceneFlow, SceneId.Stage2), 900));
                // A few extra frames let placement after the load finish before positions are
                // read.
                PlayerLoopHost.RunFrames(5);

                // The same two bodies, spawned once, alive at their seats of the new stage.
                Scene next = SceneManager.GetSceneByName("Stage2");
                Assert.Equal(2, manager.CurrentStageIndex);
                Assert.False(SceneManager.GetSceneByName("IntermissionSandbox").isLoaded);
                // Exactly two NetworkPlayer objects means no extra bodies were spawned along the
                // way.
                Assert.Equal(2, UnityEngine.Object.FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None).Length);
                foreach ((NetworkObject body, ulong owner, float seatX) in new[] { (hostBody, NetworkManager.ServerClientId, 20f), (guestBody, guestId, 22f) })
                {
                    Assert.True(body != null && body.IsSpawned);
                    Assert.Same(body, spawns.GetPlayerNetworkObject(owner));
                    Assert.True(body.GetComponent<NetworkPlayer>().IsAlive);
                    Assert.Equal(next, body.gameObject.scene);
                    Vector3 at = body.transform.position;
                    // Only x and z are compared, against seats (20, 1) and (22, 1) within 0.1. The
                    // position is printed on failure.
                    Assert.True(Vector2.Distance(new Vector2(seatX, 1f), new Vector2(at.x, at.z)) < 0.1f, at.ToString());
                }
            }
            finally
            {
                SceneManager.sceneLoaded -= seats;
                WaitingRoomTests.CloseRoom(manager, guest);
            }
        }
    }
}
