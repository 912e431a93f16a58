/*
 * Checks the host's relay of team signals through LobbyRoster. A room with one guest is opened,
 * and a signal sent while still in the waiting room is refused. The room then departs to the
 * stage, and player objects are spawned for the host and the guest. Signals from the local host
 * and from the guest then reach every TeamSignal.Received listener, tagged with the sender's
 * client id and seat. A guest's signal is placed at its own player object rather than the position
 * it sent, and a second signal within a second is dropped.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class TeamSignalRelayTests
    {
        /// <summary>
        /// The body is built inactive so its position and NetworkObject are in place before
        /// activation; it is then spawned as the given client's player object, giving each sender a
        /// body the relay can place signals at.
        /// </summary>
        static NetworkObject SpawnPlayer(string name, Vector3 position, ulong owner)
        {
            var body = new GameObject(name);
            body.SetActive(false);
            body.transform.position = position;
            NetworkObject networkObject = body.AddComponent<NetworkObject>();
            PlayerLoopHost.ActivateSceneObjects(body);
            networkObject.SpawnAsPlayerObject(owner);
            return networkObject;
        }

        [Fact]
        public void DuringTheStageTheHostRelaysTeamSignalsToEveryoneUnderTheSendersSeat()
        {
            GameManager manager = null;
            SessionTests.Peer guest = null;
            var received = new List<TeamSignalMessage>();
            System.Action<TeamSignalMessage> onSignal = received.Add;
            try
            {
                SessionDirector director = WaitingRoomTests.OpenRoomWithGuest(out manager, out guest);
                LobbyRoster roster = director.Roster;
                ulong guestId = guest.Netcode.LocalClientId;
                Assert.True(roster.TryGet(guestId, out PlayerLobbyState guestEntry));
                Assert.True(roster.TryGet(NetworkManager.ServerClientId, out PlayerLobbyState hostEntry));
                TeamSignal.Received += onSignal;

                // In the waiting room the host's own player sends nothing.
                NetworkObject hostBody = SpawnPlayer("HostPlayer", Vector3.zero, NetworkManager.ServerClientId);
                Assert.False(TeamSignal.Send(TeamSignalKind.Ping, Vector3.zero));
                hostBody.Despawn(true);

                var fromGuest = new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guestId } };
                // The guest is marked ready against the current settings version before the
                // departure begins.
                roster.RequestReadyToggleRpc(true, roster.SettingsVersion, fromGuest);
                Assert.True(director.BeginDeparture());
                Assert.True(PlayerLoopHost.RunUntil(() => director.CurrentPhase == RoomPhase.Stage
                    && !manager.SceneFlow.IsTransitioning, 600));
                hostBody = SpawnPlayer("HostPlayer", Vector3.zero, NetworkManager.ServerClientId);
                NetworkObject guestBody = SpawnPlayer("GuestPlayer", new Vector3(4f, 0f, 2f), guestId);
                // The host body's scene name is sent along with the guest's signal.
                string scene = hostBody.gameObject.scene.name;

                // The local player's ping goes through the roster and comes back to every listener.
                Assert.True(TeamSignal.Send(TeamSignalKind.Ping, new Vector3(1f, 0f, 1f)));
                // The host's own signal comes back as exactly one message, at the position it was
                // sent from.
                TeamSignalMessage own = Assert.Single(received);
                Assert.Equal(NetworkManager.ServerClientId, own.ClientId);
                Assert.Equal(hostEntry.Seat, own.Seat);
                Assert.Equal(new Vector3(1f, 0f, 1f), own.Position);

                // A guest's signal reaches everyone under its seat, placed at its own player.
                roster.SendTeamSignalRpc((int)TeamSignalKind.Help, new Vector3(90f, 0f, 90f), new FixedString128Bytes(scene), fromGuest);
                Assert.Equal(2, received.Count);
                Assert.Equal(guestId, received[1].ClientId);
                Assert.Equal(guestEntry.Seat, received[1].Seat);
                Assert.Equal(TeamSignalKind.Help, received[1].Kind);
                // The guest sent (90, 0, 90), but the message carries the guest body's position,
                // (4, 0, 2).
                Assert.Equal(guestBody.transform.position, received[1].Position);
                // A second signal from the same sender within a second is dropped.
                roster.SendTeamSignalRpc((int)TeamSignalKind.Help, Vector3.zero, new FixedString128Bytes(scene), fromGuest);
                Assert.Equal(2, received.Count);
            }
            finally
            {
                // The handler is removed from the static event so later tests do not add to this
                // list.
                TeamSignal.Received -= onSignal;
                WaitingRoomTests.CloseRoom(manager, guest);
            }
        }
    }
}
