/*
 * Runs a real host and guest over Netcode for GameObjects on the loopback address, and checks what
 * crosses NgoAdvanceLink and StageNetworkState. A guest's team-upgrade request must reach the host
 * authority and get its result back; in a QA run, a request stamped with a stale epoch must be
 * dropped. A guest whose first message from the host is the run state must still get the king mood
 * baseline. A place-body request must reach the host's stage state tagged with the guest's client
 * id. Each test uses its own port and closes both peers in finally.
 */
using System.Collections.Generic;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.QA.Runtime;
using CallaDex.Tests.Core;
using Google.Protobuf;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class NgoLinkTests
    {
        /// <summary>
        /// A pickaxe purchase from stage 0 to 1. The authority rejects it as Locked in these tests,
        /// and that reply is enough to prove the round trip.
        /// </summary>
        static TeamUpgradeRequest Purchase(uint id, AdvanceContext context) => new TeamUpgradeRequest
        {
            RequestId = id, Context = context, Kind = TeamUpgradeKind.Pickaxe,
            Action = TradeAction.Purchase, ExpectedStage = 0, TargetStage = 1
        };

        [Fact]
        public void GuestRequestCrossesTheNgoLinkToTheHostAuthorityAndOnlyTheCurrentQaEpochIsAnswered()
        {
            PlayerLoopHost.Reset();
            SessionTests.Peer host = SessionTests.NewPeer("LinkHost", 7799);
            SessionTests.Peer guest = SessionTests.NewPeer("LinkGuest", 7799);
            // Left inactive until the host link is made current below.
            var service = new GameObject("TeamUpgradeService");
            service.SetActive(false);
            service.AddComponent<TeamUpgradeService>();
            var results = new List<TradeResult>();
            NgoAdvanceLink guestLink = null;
            void Capture(Envelope envelope)
            {
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.TradeResult) results.Add(envelope.TradeResult);
            }
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(SessionTests.Await(guest.Connection.JoinAsync("127.0.0.1:7799", SessionMode.Direct, awaitApproval: true)).Success);
                NgoAdvanceLink hostLink = NgoAdvanceLink.For(host.Netcode);
                guestLink = NgoAdvanceLink.For(guest.Netcode);
                // The host's link is the authority and the guest's is not, so the guest's sends
                // travel over the wire.
                Assert.True(hostLink.IsAuthority);
                Assert.False(guestLink.IsAuthority);
                // In the host's process the link of its own session is the current one.
                AdvanceLink.Ngo = hostLink;
                PlayerLoopHost.ActivateSceneObjects(service);
                guestLink.Received += Capture;

                // The host's run reaches the guest's session over the wire.
                hostLink.Authority.BeginRun(RunMode.Campaign, false, 42UL);
                PlayerLoopHost.RunFrames(3);
                // Three frames let the run state reach the guest, whose session then carries the
                // host ledger's context.
                Assert.Equal(hostLink.Authority.Ledger.Context, guestLink.Session.Context);

                // In a QA run the guest's request carries its epoch before the envelope.
                CoreFixture.FreezeQaLaunch();
                guestLink.SendToAuthority(new Envelope { TeamUpgradeRequest = Purchase(5, guestLink.Session.Context) });
                PlayerLoopHost.RunFrames(3);
                // Exactly one result arrives, for request 5.
                TradeResult result = Assert.Single(results);
                Assert.Equal(5u, result.RequestId);
                Assert.Equal(TradeOutcome.Rejected, result.Outcome);
                Assert.Equal(TradeRejectReason.Locked, result.Reason);

                // The same request stamped with an earlier attempt's epoch is dropped by the host.
                byte[] bytes = new Envelope { TeamUpgradeRequest = Purchase(6, guestLink.Session.Context) }.ToByteArray();
                // Sized for the envelope bytes, the int length written ahead of the array, and a
                // ulong-sized epoch.
                using (var writer = new FastBufferWriter(bytes.Length + sizeof(int) + sizeof(ulong), Allocator.Temp))
                {
                    // One below the guest's current epoch; otherwise the layout matches the link's
                    // own QA sends.
                    writer.WriteValueSafe(QaGameplayGate.Epoch(guest.Netcode) - 1, default(FastBufferWriter.ForPrimitives));
                    writer.WriteValueSafe(bytes, default(FastBufferWriter.ForPrimitives));
                    guest.Netcode.CustomMessagingManager.SendNamedMessage(NgoAdvanceLink.MessageName, NetworkManager.ServerClientId, writer, NgoAdvanceLink.Delivery);
                }
                PlayerLoopHost.RunFrames(3);
                // Still one result: the host dropped request 6 without answering.
                Assert.Single(results);
            }
            finally
            {
                if (guestLink != null) guestLink.Received -= Capture;
                Object.DestroyImmediate(service);
                SessionTests.Close(host, guest);
                // The fixture is reset after the peers close, since this test set AdvanceLink.Ngo
                // and froze the QA launch.
                CoreFixture.Reset();
            }
        }

        [Fact]
        public void AGuestWhoseFirstHostSendIsTheRunStateGetsTheKingMoodBaselineAfterIt()
        {
            PlayerLoopHost.Reset();
            SessionTests.Peer host = SessionTests.NewPeer("WelcomeHost", 7802);
            SessionTests.Peer guest = SessionTests.NewPeer("WelcomeGuest", 7802);
            // A connect handler ahead of the link's own sends the run state first, as a resend does.
            void SendRunFirst(ulong clientId) => NgoAdvanceLink.For(host.Netcode)?.Authority?.SendRunStateTo(AdvancePlayerId.FromNgo(clientId));
            host.Netcode.OnClientConnectedCallback += SendRunFirst;
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                NgoAdvanceLink hostLink = NgoAdvanceLink.For(host.Netcode);
                hostLink.Authority.BeginRun(RunMode.Campaign, false, 42UL);
                hostLink.Authority.BeginAttempt(1);
                // The attempt has king mood effects before the guest joins, so there is a baseline
                // to send.
                Assert.NotNull(hostLink.Authority.CurrentKingMoodEffects());

                Assert.True(SessionTests.Await(guest.Connection.JoinAsync("127.0.0.1:7802", SessionMode.Direct, awaitApproval: true)).Success);
                PlayerLoopHost.RunFrames(3);
                NgoAdvanceLink guestLink = NgoAdvanceLink.For(guest.Netcode);
                Assert.Equal(hostLink.Authority.Ledger.Context, guestLink.Session.Context);
                // The guest still holds the king mood effects, even though the run state arrived
                // first.
                Assert.NotNull(guestLink.Session.KingMoodEffects);
            }
            finally
            {
                host.Netcode.OnClientConnectedCallback -= SendRunFirst;
                SessionTests.Close(host, guest);
            }
        }

        [Fact]
        public void GuestPlaceBodyRequestReachesTheHostsStageStateWithTheGuestsId()
        {
            PlayerLoopHost.Reset();
            // StageNetworkState is scene-placed: the server spawns it when the session starts.
            var stageObject = new GameObject("StageNetworkState");
            stageObject.SetActive(false);
            stageObject.AddComponent<NetworkObject>();
            StageNetworkState stage = stageObject.AddComponent<StageNetworkState>();
            PlayerLoopHost.ActivateSceneObjects(stageObject);
            SessionTests.Peer host = SessionTests.NewPeer("StageHost", 7800);
            SessionTests.Peer guest = SessionTests.NewPeer("StageGuest", 7800);
            var requests = new List<(ulong, int)>();
            void Record(ulong sender, int seat) => requests.Add((sender, seat));
            try
            {
                Assert.True(SessionTests.Await(host.Connection.HostAsync(SessionMode.Direct)).Success);
                Assert.True(SessionTests.Await(guest.Connection.JoinAsync("127.0.0.1:7800", SessionMode.Direct, awaitApproval: true)).Success);
                // Once the session starts, this stage state is the current replication target.
                Assert.Same(stage, StageReplication.Current);
                stage.OnServerPlaceBodyRequested += Record;
                ulong guestId = guest.Netcode.LocalClientId;

                // Called directly on the host with a hand-built sender id, in the form a received
                // RPC would carry it.
                stage.RequestPlaceBodyRequest(2, new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guestId } });

                // The event reports the sender taken from the RPC params, together with seat 2.
                Assert.Equal(new[] { (guestId, 2) }, requests);
            }
            finally
            {
                stage.OnServerPlaceBodyRequested -= Record;
                SessionTests.Close(host, guest);
                Object.DestroyImmediate(stageObject);
            }
        }
    }
}
