/*
 * Tests that one player can lift a downed teammate's body, carry it, drop it and bring it to a
 * revive cart on a host session, and that a body lying too far away cannot be lifted. A shared
 * helper builds the stage, the session root and two spawned players, then queues a combat death
 * for the teammate before it returns the host. Each test closes the host in a finally block, so
 * the engine collection is left without a running session for the next test.
 */
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Network;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Player
{
    [Collection("Engine")]
    public class CorpseTests
    {
        /// <summary>
        /// A host seating the host player (seat 0) and a teammate of client 1 (seat 1) around the
        /// session root, with the stage's session, replicated stage state and revival carts.
        /// </summary>
        static SessionTests.Peer HostWithTwoPlayers(out NetworkPlayer carrier, out NetworkPlayer teammate, out RevivalCartManager revival)
        {
            // FieldWithInput resets the engine and loads the Field scene, so it must run before
            // any object below is created.
            GameObject input = PlayerControlTests.FieldWithInput();
            var stage = new GameObject("Stage");
            // The stage starts inactive, so its components only wake in ActivateSceneObjects,
            // after the revival manager is bound to the session.
            stage.SetActive(false);
            stage.AddComponent<NetworkObject>();
            stage.AddComponent<StageNetworkState>();
            var session = stage.AddComponent<PlayerSessionManager>();
            revival = stage.AddComponent<RevivalCartManager>();
            revival.BindPlayerSession(session);
            PlayerLoopHost.ActivateSceneObjects(input, stage);
            GameObject root = PlayerLoopHost.CreatePrefab("SessionRoot");
            NetworkObject sessionRoot = root.AddComponent<NetworkObject>();
            NetworkObject prefab = PlayerControlTests.PlayerPrefab();
            // Every player spawned from this prefab can be downed, be carried as a body and carry
            // one.
            prefab.gameObject.AddComponent<PlayerExecutionState>();
            prefab.gameObject.AddComponent<PlayerCorpse>();
            prefab.gameObject.AddComponent<PlayerCorpseCarrier>();
            // The director spawns from this extended prefab, which is set through its playerPrefab
            // field.
            CoreFixture.Set(root.AddComponent<PlayerSpawnDirector>(), "playerPrefab", prefab);
            SessionTests.Peer host = SessionTests.NewPeer("Host", 7796, sessionRoot);
            // Hosting must succeed before the director can spawn anyone.
            Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);

            var director = Object.FindAnyObjectByType<PlayerSpawnDirector>();
            // The carrier is the host's own player, client 0 in seat 0; the teammate is client 1
            // in seat 1.
            carrier = director.SpawnFor(new PlayerLobbyState { ClientId = 0, Seat = 0, DisplayName = "a" }).GetComponent<NetworkPlayer>();
            teammate = director.SpawnFor(new PlayerLobbyState { ClientId = 1, Seat = 1, DisplayName = "b" }).GetComponent<NetworkPlayer>();
            // Five frames let both spawns settle before the death is queued.
            PlayerLoopHost.RunFrames(5);
            // The teammate (advance id 2, client 1) falls in combat.
            CombatDeathFlow.Queue(2, CombatDeathCause.Combat);
            // Two frames let the queued death take effect; the tests then expect the teammate to
            // be dead and executed.
            PlayerLoopHost.RunFrames(2);
            return host;
        }

        [Fact]
        public void ATeammateCarriesTheDownedBodyDropsItAndBringsItToTheReviveCart()
        {
            SessionTests.Peer host = HostWithTwoPlayers(out NetworkPlayer carrier, out NetworkPlayer teammate, out RevivalCartManager revival);
            try
            {
                var body = teammate.GetComponent<PlayerCorpse>();
                var hands = carrier.GetComponent<PlayerCorpseCarrier>();
                Assert.False(teammate.IsAlive);
                Assert.True(body.ExecutionState.IsExecuted);

                // Interacting with the body as the carrier asks to lift it. One frame later the
                // replicated carrier seat is the carrier's seat 0, and the body and the hands
                // reference each other.
                Assert.True(body.Interact(carrier.gameObject));
                PlayerLoopHost.Frame();
                Assert.Equal(0, teammate.CorpseCarrierSeat);
                Assert.Same(body, hands.CarriedCorpse);
                Assert.Same(hands, body.Carrier);

                Vector3 lifted = body.transform.position;
                // Walking forward on W for 30 frames moves the carrier along +z. The body must
                // travel more than 1 m with it and stay within 0.5 m of the hands' corpse
                // position.
                PlayerControlTests.Hold(Key.W, 30);
                Assert.True(body.transform.position.z - lifted.z > 1f);
                Assert.True(Vector3.Distance(body.transform.position, hands.CorpsePosition) < 0.5f);

                // A successful release returns a non-null result. After one frame the carrier seat
                // goes back to -1, which means no carrier, and the body can be interacted with
                // again.
                Assert.NotNull(hands.Release());
                PlayerLoopHost.Frame();
                Assert.Equal(-1, teammate.CorpseCarrierSeat);
                Assert.False(hands.IsCarrying);
                Assert.True(body.IsInteractable);
                // The drop point is compared on x and z only, so the body's height above the floor
                // does not count against the 0.5 m limit.
                Assert.True(Vector2.Distance(new Vector2(body.transform.position.x, body.transform.position.z),
                    new Vector2(carrier.transform.position.x, carrier.transform.position.z)) < 0.5f);

                // The body is lifted again so that the cart has a carried body to take.
                Assert.True(body.Interact(carrier.gameObject));
                PlayerLoopHost.Frame();
                var cart = new GameObject("ReviveCart").AddComponent<ReviveCart>();
                // The cart stands 1 m to the carrier's side, close enough to interact with.
                cart.transform.position = carrier.transform.position + new Vector3(1f, 0f, 0f);
                // Using the cart while carrying stores the body, empties the hands and starts a
                // revival. The revival is looked up by 1, which is both the teammate's client id
                // and its seat.
                Assert.True(cart.Interact(carrier.gameObject));
                PlayerLoopHost.Frame();
                Assert.True(body.IsStored);
                Assert.False(hands.IsCarrying);
                Assert.True(revival.IsReviving(1));

                // After 16 seconds the revival has finished: the teammate is alive, no longer
                // executed, and no longer listed as reviving.
                PlayerLoopHost.RunSeconds(16f);
                Assert.True(teammate.IsAlive);
                Assert.False(body.ExecutionState.IsExecuted);
                Assert.False(revival.IsReviving(1));
            }
            finally
            {
                SessionTests.Close(host);
            }
        }

        [Fact]
        public void TheHostLiftsNoBodyLyingFartherThanThreeMetres()
        {
            // This test does not need the revival manager, so it is discarded.
            SessionTests.Peer host = HostWithTwoPlayers(out NetworkPlayer carrier, out NetworkPlayer teammate, out _);
            try
            {
                var body = teammate.GetComponent<PlayerCorpse>();
                // The downed body is moved 3.5 m ahead of the carrier, past the three metres the
                // test name gives as the reach.
                body.ExecutionState.MoveDownedTo(carrier.transform.position + new Vector3(0f, 0f, 3.5f));
                // The return value is ignored; after a frame the test checks that the seat is
                // still -1 and the carrier holds nothing.
                body.Interact(carrier.gameObject);
                PlayerLoopHost.Frame();
                Assert.Equal(-1, teammate.CorpseCarrierSeat);
                Assert.False(carrier.GetComponent<PlayerCorpseCarrier>().IsCarrying);
            }
            finally
            {
                SessionTests.Close(host);
            }
        }
    }
}
