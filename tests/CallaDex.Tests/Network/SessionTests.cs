/*
 * Exercises ConnectionManager sessions end to end inside one process. Each peer is a GameObject
 * carrying a UnityTransport, a NetworkManager and a ConnectionManager, and NewPeer builds it;
 * peers connect to each other over localhost ports. Asynchronous host and join tasks are completed
 * by pumping the player loop in Await. Tests cover direct and relay joins, character seats in the
 * LobbyRoster, kicking, cart state replication, version refusal and the four-player limit. Each
 * test uses its own port and tears down in finally through Close, so a failed assertion still
 * leaves the process clean for the next test in the Engine collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CallaDex.Cart;
using CallaDex.Network;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class SessionTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor resets the fixture
        /// before each one.
        /// </summary>
        public SessionTests() => CallaDex.Tests.Core.CoreFixture.Reset();

        /// <summary>
        /// Steps an enumerator to its end synchronously; a nested enumerator it yields is returned
        /// as a value and is not stepped into, so only the top-level routine runs.
        /// </summary>
        static void Drain(IEnumerator routine)
        {
            while (routine.MoveNext()) { }
        }

        internal static T Await<T>(Task<T> task)
        {
            // The task is advanced by pumping the player loop until it reports completion, with a
            // limit of 600. Result is read only after that, so the read never blocks on an
            // unfinished task; if the limit runs out, the assertion fails with this message
            // instead.
            Assert.True(PlayerLoopHost.RunUntil(() => task.IsCompleted, 600), "the session task did not finish");
            return task.Result;
        }

        /// <summary>
        /// Holds the three handles a test needs from one peer: the root to destroy in teardown, the
        /// NetworkManager for client ids and connection counts, and the ConnectionManager for
        /// session calls.
        /// </summary>
        internal sealed class Peer
        {
            public GameObject Root;
            public NetworkManager Netcode;
            public ConnectionManager Connection;
        }

        /// <summary>A NetworkManager with its transport and a ConnectionManager, as the PersistentRuntime holds them.</summary>
        internal static Peer NewPeer(string name, ushort port, NetworkObject sessionRoot = null)
        {
            var root = new GameObject(name);
            // The root stays inactive while components are added and fields are written, because
            // Unity runs Awake and OnEnable of components on an inactive object only when it is
            // activated; ActivateSceneObjects does that once everything is set.
            root.SetActive(false);
            var transport = root.AddComponent<UnityTransport>();
            var netcode = root.AddComponent<NetworkManager>();
            // The NetworkManager is bound to this peer's transport by hand; host and client peers
            // of a test are given the same port so the client's join address reaches the host.
            netcode.NetworkConfig.NetworkTransport = transport;
            var connection = root.AddComponent<ConnectionManager>();
            // ConnectionManager's fields are written by their string names, so renaming netcode,
            // directPort or sessionRootPrefab breaks these tests at run time rather than at
            // compile time.
            CoreFixture.Set(connection, "netcode", netcode);
            CoreFixture.Set(connection, "directPort", port);
            // Only a peer that hosts needs a session root prefab; callers pass one for the host
            // and none for clients.
            if (sessionRoot != null) CoreFixture.Set(connection, "sessionRootPrefab", sessionRoot);
            PlayerLoopHost.ActivateSceneObjects(root);
            // Initialize is an enumerator; draining it here finishes the connection's setup before
            // the peer is handed back.
            Drain(connection.Initialize());
            return new Peer { Root = root, Netcode = netcode, Connection = connection };
        }

        /// <summary>The session root prefab ConnectionManager spawns: the waiting room roster and its director.</summary>
        internal static NetworkObject NewSessionRoot()
        {
            // The prefab gets a NetworkObject together with the director and the roster, and that
            // NetworkObject is what NewPeer stores as the prefab ConnectionManager spawns.
            GameObject prefab = PlayerLoopHost.CreatePrefab("SessionRoot");
            NetworkObject networkObject = prefab.AddComponent<NetworkObject>();
            prefab.AddComponent<SessionDirector>();
            prefab.AddComponent<LobbyRoster>();
            return networkObject;
        }

        internal static void Close(params Peer[] peers)
        {
            // Peers leave in reverse order, so a host passed first leaves after its guests; null
            // entries are skipped so a test whose setup failed part way can still call this.
            for (int i = peers.Length - 1; i >= 0; i--)
                if (peers[i] != null) peers[i].Connection.Leave();
            // Two frames let the leaves take effect before the roots are destroyed, and one more
            // frame follows the destruction before the next test starts.
            PlayerLoopHost.RunFrames(2);
            foreach (Peer peer in peers)
                if (peer != null) Object.DestroyImmediate(peer.Root);
            PlayerLoopHost.RunFrames(1);
        }

        [Fact]
        public void DirectHostAndClientJoinOneRoomAndEachCharacterHasOneSeat()
        {
            // ConnectionManager retires a newcomer while another one holds a session, so every peer
            // of this process exists before the host opens the room.
            Peer host = NewPeer("Host", 7791, NewSessionRoot());
            Peer client = NewPeer("Client", 7791);
            try
            {
                SessionResult hosted = Await(host.Connection.HostAsync(SessionMode.Direct));
                Assert.True(hosted.Success, hosted.Error);
                // A direct join code ends with the port the host listens on, here 7791.
                Assert.EndsWith(":7791", hosted.JoinCode);
                Assert.Equal(SessionState.Room, host.Connection.State);

                SessionResult joined = Await(client.Connection.JoinAsync("127.0.0.1:7791", SessionMode.Direct, awaitApproval: true));
                Assert.True(joined.Success, joined.Error);
                Assert.Equal(SessionState.Room, client.Connection.State);
                // Two connected ids: the host's own client plus the one guest.
                Assert.Equal(2, host.Netcode.ConnectedClientsIds.Count);

                LobbyRoster roster = Object.FindAnyObjectByType<LobbyRoster>();
                Assert.NotNull(roster);
                // Two frames are pumped after the join before the roster count is read.
                PlayerLoopHost.RunFrames(2);
                Assert.Equal(2, roster.Count);
                ulong guest = client.Netcode.LocalClientId;
                Assert.True(roster.TryGet(NetworkManager.ServerClientId, out PlayerLobbyState hostEntry));
                Assert.True(roster.TryGet(guest, out PlayerLobbyState guestEntry));
                // Each member starts with a character of its own, so the host's and the guest's
                // differ.
                Assert.NotEqual(hostEntry.Character, guestEntry.Character);

                // The guest asks for the host's character: refused, it keeps its own.
                roster.RequestCharacterRpc(hostEntry.Character, new RpcReceiveParams { SenderClientId = guest });
                Assert.True(roster.TryGet(guest, out guestEntry));
                Assert.NotEqual(hostEntry.Character, guestEntry.Character);
                // TryGetOwner maps a character back to the client holding it; after the refused
                // request that is still the server's client id.
                Assert.True(roster.TryGetOwner((CharacterId)hostEntry.Character, out ulong owner));
                Assert.Equal(NetworkManager.ServerClientId, owner);

                // A character nobody holds is granted.
                int free = 0;
                while (free == hostEntry.Character || free == guestEntry.Character) free++;
                roster.RequestCharacterRpc(free, new RpcReceiveParams { SenderClientId = guest });
                Assert.True(roster.TryGet(guest, out guestEntry));
                Assert.Equal(free, guestEntry.Character);
            }
            finally
            {
                Close(host, client);
            }
        }

        [Fact]
        public void AKickedGuestLeavesWithTheKickMessageAndTheHostKeepsTheRoom()
        {
            Peer host = NewPeer("KickHost", 7798, NewSessionRoot());
            Peer client = NewPeer("KickClient", 7798);
            string ended = null;
            // The handler records the reason string the client's session ended with, so the test
            // can wait for it and compare it with the kick message.
            client.Connection.OnSessionEnded += reason => ended = reason;
            try
            {
                Assert.True(Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(Await(client.Connection.JoinAsync("127.0.0.1:7798", SessionMode.Direct, awaitApproval: true)).Success);
                ulong guest = client.Netcode.LocalClientId;
                LobbyRoster roster = Object.FindAnyObjectByType<LobbyRoster>();
                PlayerLoopHost.RunFrames(2);
                Assert.Equal(2, roster.Count);

                // Kicking the server's own client id returns false; only the guest's id is
                // accepted.
                Assert.False(host.Connection.KickClient(NetworkManager.ServerClientId, DisconnectReasonMapper.Kicked));
                Assert.True(host.Connection.KickClient(guest, DisconnectReasonMapper.Kicked));
                // Waits, with a limit of 120, for the client's session-ended event to deliver its
                // reason.
                Assert.True(PlayerLoopHost.RunUntil(() => ended != null, 120));

                Assert.Equal(DisconnectReasonMapper.Kicked, ended);
                Assert.Equal(SessionState.Offline, client.Connection.State);
                Assert.Equal(SessionState.Room, host.Connection.State);
                PlayerLoopHost.RunFrames(2);
                // Two frames after the kick, the host's roster has dropped the guest's entry and
                // holds only the host.
                Assert.Equal(1, roster.Count);
                Assert.False(roster.TryGet(guest, out _));
            }
            finally
            {
                Close(host, client);
            }
        }

        [Fact]
        public void HostReplicatesATrainCartsStateToItsListeners()
        {
            // The CartNetworkState sits on its own NetworkObject, built inactive and activated
            // before hosting, so it already exists when the session starts.
            var world = new GameObject("CartNetworkState");
            world.SetActive(false);
            world.AddComponent<NetworkObject>();
            CartNetworkState state = world.AddComponent<CartNetworkState>();
            PlayerLoopHost.ActivateSceneObjects(world);
            // This peer hosts without a session root prefab, so no lobby objects are spawned in
            // this test.
            Peer host = NewPeer("CartHost", 7795);
            var cartObject = new GameObject("Cart");
            cartObject.SetActive(false);
            TrainCart cart = cartObject.AddComponent<TrainCart>();
            var replicated = new List<CartStateEntry>();
            try
            {
                Assert.True(Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(state.IsSpawned);
                // Hosting spawns the state, and CartReplication.Current then refers to this same
                // instance.
                Assert.Same(state, CartReplication.Current);
                // The listener is attached only after the spawn, so the list records only what the
                // cart's activation produces.
                state.OnCartStateReplicated += replicated.Add;

                // An enabled cart publishes its inventory to the host's list, and the list's change
                // reaches the listeners.
                PlayerLoopHost.ActivateSceneObjects(cartObject);
                Assert.Single(replicated);
                // The first cart published gets index 0.
                Assert.Equal(0, replicated[0].CartIndex);
                Assert.True(state.TryGetCartState(cart, out CartStateEntry entry));
                Assert.Equal(replicated[0], entry);

                // Clearing the list carries no cart state.
                state.ClearCarts();
                // After ClearCarts the count is still one, since clearing adds no new replicated
                // entry, and the lookup for the cart now fails.
                Assert.Single(replicated);
                Assert.False(state.TryGetCartState(cart, out _));
            }
            finally
            {
                // Teardown removes the handler first, then destroys the cart, then closes the
                // host, and destroys the state's object last.
                state.OnCartStateReplicated -= replicated.Add;
                Object.DestroyImmediate(cartObject);
                Close(host);
                Object.DestroyImmediate(world);
            }
        }

        [Fact]
        public void RelayClientJoinsByTheLobbyCodeTheHostShows()
        {
            Peer host = NewPeer("RelayHost", 7792);
            Peer client = NewPeer("RelayClient", 7792);
            Peer stranger = NewPeer("Stranger", 7792);
            try
            {
                SessionResult hosted = Await(host.Connection.HostAsync(SessionMode.Relay));
                Assert.True(hosted.Success, hosted.Error);
                // Classify must recognise the hosted code as a relay code, and it hands back the
                // bare code through its out parameter.
                Assert.Equal(JoinCodeKind.RelayCode, JoinCodeParser.Classify(hosted.JoinCode, out string code));

                // Joining with the lower-case form checks that the code is matched regardless of
                // case.
                SessionResult joined = Await(client.Connection.JoinAsync(code.ToLowerInvariant(), SessionMode.Relay, awaitApproval: true));
                Assert.True(joined.Success, joined.Error);
                Assert.Equal(2, host.Netcode.ConnectedClientsIds.Count);

                // An unknown code fails the join and leaves the stranger offline, while the host
                // keeps its two connections.
                SessionResult unknown = Await(stranger.Connection.JoinAsync("ZZZZZ9", SessionMode.Relay, awaitApproval: true));
                Assert.False(unknown.Success);
                Assert.Equal(SessionState.Offline, stranger.Connection.State);
            }
            finally
            {
                Close(host, client, stranger);
            }
        }

        [Fact]
        public void ClientOfAnotherDataVersionIsRefusedWithTheGameMessage()
        {
            Peer host = NewPeer("VersionHost", 7793);
            // The old build is a bare NetworkManager with no ConnectionManager, so its address and
            // connection payload are written by hand.
            var root = new GameObject("OldBuild");
            root.SetActive(false);
            var transport = root.AddComponent<UnityTransport>();
            var old = root.AddComponent<NetworkManager>();
            old.NetworkConfig.NetworkTransport = transport;
            PlayerLoopHost.ActivateSceneObjects(root);
            try
            {
                Assert.True(Await(host.Connection.HostAsync(SessionMode.Direct)).Success);

                transport.SetConnectionData("127.0.0.1", 7793);
                // The payload carries the current protocol version but a data version with a
                // suffix, so only the data version differs from the host's.
                old.NetworkConfig.ConnectionData = LanJoinPayload.Encode(
                    LanJoinPayload.LocalProtocolVersion, LanJoinPayload.LocalDataVersion + "-old", "옛판");
                Assert.True(old.StartClient());
                // The refusal ends the client; the test waits, with a limit of 120, until IsClient
                // turns false.
                Assert.True(PlayerLoopHost.RunUntil(() => !old.IsClient, 120));

                // The disconnect reason left on the old client maps to the version-mismatch
                // message, and the host still counts only its own client.
                Assert.Equal(DisconnectReasonMapper.VersionMismatch, DisconnectReasonMapper.ToUserMessage(old.DisconnectReason));
                Assert.Single(host.Netcode.ConnectedClientsIds);
            }
            finally
            {
                // Shutdown is called only while the old client is still listening or connected.
                if (old.IsListening || old.IsClient) old.Shutdown();
                Object.DestroyImmediate(root);
                Close(host);
            }
        }

        [Fact]
        public void TheFifthPlayerIsRefusedBecauseTheRoomIsFull()
        {
            Peer host = NewPeer("FullHost", 7794);
            var guests = new List<Peer>();
            // All four guests are built before hosting; three join to fill the room with the host,
            // and the fourth is the fifth player.
            for (int i = 0; i < 4; i++) guests.Add(NewPeer("Guest" + i, 7794));
            try
            {
                Assert.True(Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                for (int i = 0; i < 3; i++)
                {
                    Peer guest = guests[i];
                    SessionResult joined = Await(guest.Connection.JoinAsync("127.0.0.1:7794", SessionMode.Direct, awaitApproval: true));
                    Assert.True(joined.Success, joined.Error);
                }
                // Four ids: the host plus three guests.
                Assert.Equal(4, host.Netcode.ConnectedClientsIds.Count);

                Peer fifth = guests[3];
                SessionResult refused = Await(fifth.Connection.JoinAsync("127.0.0.1:7794", SessionMode.Direct, awaitApproval: true));
                Assert.False(refused.Success);
                // The refusal must carry this exact room-full text.
                Assert.Equal("방이 가득 찼다(4명).", refused.Error);
                Assert.Equal(SessionState.Offline, fifth.Connection.State);
                // The refused join leaves the host's count at four.
                Assert.Equal(4, host.Netcode.ConnectedClientsIds.Count);
            }
            finally
            {
                // The host is placed first so that Close, leaving in reverse order, has the guests
                // leave before the host.
                var all = new List<Peer> { host };
                all.AddRange(guests);
                Close(all.ToArray());
            }
        }
    }
}
