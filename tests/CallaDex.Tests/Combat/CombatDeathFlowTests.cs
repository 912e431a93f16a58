/*
 * Checks that a queued combat death reaches only the seat of the client it names. A host is
 * started with NetworkManager and UnityTransport. Two players join the session at seats 0 and 2,
 * and a networked player body owned by client 4 is initialized for seat 2. Queuing id 0 and
 * completing due deaths leaves both seats alive. Queuing id 5 executes seat 2 and leaves seat 0
 * alive.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Tests.Core;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Combat
{
    [Collection("Engine")]
    public class CombatDeathFlowTests
    {
        [Fact]
        public void ADeathForAPlayerIdThatMapsToNoClientTakesNoSeat()
        {
            CoreFixture.Reset();
            // The self-installing death flow, as after the first scene load.
            PlayerLoopHost.RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);
            var host = new GameObject("Host");
            // The object stays inactive while the NetworkManager and its transport are added, so
            // the manager is configured before it wakes; ActivateSceneObjects then wakes it.
            host.SetActive(false);
            var netcode = host.AddComponent<NetworkManager>();
            netcode.NetworkConfig.NetworkTransport = host.AddComponent<UnityTransport>();
            PlayerLoopHost.ActivateSceneObjects(host);
            Assert.True(netcode.StartHost());
            try
            {
                var session = new GameObject("Session").AddComponent<PlayerSessionManager>();
                session.AddPlayer(new PlayerInfo { PlayerId = 0, DisplayName = "host" });
                session.AddPlayer(new PlayerInfo { PlayerId = 2, DisplayName = "p" });
                var body = new GameObject("Player");
                body.AddComponent<NetworkObject>();
                var player = body.AddComponent<NetworkPlayer>();
                // Client 4 owns the body, and the next call ties that client to player id 2, which
                // is how a death id can lead to seat 2.
                body.GetComponent<NetworkObject>().SpawnWithOwnership(4);
                player.ServerInitialize(2, 4, "p", Vector3.zero, 0f);
                PlayerLoopHost.RunFrames(1);

                // Advance id 0 names no client at all: no seat is executed.
                CombatDeathFlow.Queue(0, CombatDeathCause.Combat);
                // The queued death is applied here, in the same frame, so the assertions below can
                // read its effect at once.
                CombatDeathFlow.CompleteDue();
                Assert.Equal(PlayerLifeState.Alive, session.FindBySeat(0).LifeState);
                Assert.Equal(PlayerLifeState.Alive, session.FindBySeat(2).LifeState);

                // Advance id 5 is client 4, who sits in seat 2.
                CombatDeathFlow.Queue(5, CombatDeathCause.Combat);
                CombatDeathFlow.CompleteDue();
                // Seat 0 staying alive shows that only the seat mapped from the id is executed.
                Assert.Equal(PlayerLifeState.Alive, session.FindBySeat(0).LifeState);
                Assert.Equal(PlayerLifeState.Executed, session.FindBySeat(2).LifeState);
            }
            finally
            {
                // Shutting the host down in finally keeps a failed assertion from leaving it
                // running for the next test in the shared collection.
                netcode.Shutdown();
            }
        }
    }
}
