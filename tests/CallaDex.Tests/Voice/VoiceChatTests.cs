extern alias server;
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Tests.Core;
using CallaDex.Voice;
using Unity.WebRTC;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using StandInServer = server::CallaDex.DedicatedServerStandIn.StandInServer;
using VoiceSignalKind = CallaDex.Network.VoiceSignalKind;
using VoiceSignalMessage = CallaDex.Network.VoiceSignalMessage;

namespace CallaDex.Tests.Voice
{
    /// <summary>
    /// The game's VoiceChatService (made by the program after the first scene loads) in a dedicated
    /// room on the server stand-in. The voice service and the room session are one per process, so
    /// the service speaks for the guest; the host's end of the call is a peer connection the test
    /// drives over the host's own session link.
    /// </summary>
    [Collection("Engine")]
    public sealed class VoiceChatTests : IDisposable
    {
        readonly StandInServer server = new StandInServer();
        /// <summary>
        /// Passed to the shared Connect helper; Dispose disconnects and destroys each client it
        /// holds.
        /// </summary>
        readonly List<DedicatedSessionClient> clients = new List<DedicatedSessionClient>();

        public VoiceChatTests()
        {
            CoreFixture.Reset();
            CoreFixture.Start();
            server.Start(0);
        }

        public void Dispose()
        {
            // Clients are disconnected and the room session cleared before the server stops; their
            // GameObjects are destroyed last.
            foreach (DedicatedSessionClient client in clients) client.Disconnect(DisconnectReason.ClientQuit);
            RoomSession.Dedicated = null;
            server.Stop();
            foreach (DedicatedSessionClient client in clients) UnityEngine.Object.DestroyImmediate(client.gameObject);
        }

        DedicatedSessionClient Connect(string name, JoinIntent intent, string code) =>
            Dedicated.DedicatedSessionTests.Connect(server, clients, name, intent, code);

        [Fact]
        public void TheVoiceServiceConnectsToTheOtherPlayerThroughTheServersSignalling()
        {
            VoiceChatService voice = VoiceChatService.Instance;
            Assert.NotNull(voice);
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            // Both sides must see two members before signalling, since each voice signal is
            // addressed to the guest's client id.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2 && guest.Room.Count == 2));

            // The host has the lower id, so its end offers; the guest's service answers.
            var remote = new RTCPeerConnection();
            remote.AddTrack(new AudioStreamTrack(new GameObject("host microphone").AddComponent<AudioSource>()));
            // Each candidate the test peer gathers is sent to the guest over the host's own
            // session; a missing m-line index becomes 0.
            remote.OnIceCandidate = candidate => host.Send(new Envelope { VoiceSignalRequest = VoiceSignal.ToRequest(guest.LocalClientId,
                VoiceSignalMessage.IceCandidate(candidate.Candidate, candidate.SdpMid, candidate.SdpMLineIndex.GetValueOrDefault())) });
            var answered = new List<VoiceSignalMessage>();
            Action<VoiceSignalMessage> received = message =>
            {
                // Only messages from the guest count: its answer becomes the test peer's remote
                // description and its candidates are added, which is what lets the two connect.
                if (message.FromClientId != guest.LocalClientId) return;
                answered.Add(message);
                if (message.Kind == VoiceSignalKind.Answer)
                {
                    var answer = new RTCSessionDescription { type = RTCSdpType.Answer, sdp = message.Sdp };
                    remote.SetRemoteDescription(ref answer);
                }
                else if (message.Kind == VoiceSignalKind.IceCandidate)
                    remote.AddIceCandidate(new RTCIceCandidate(new RTCIceCandidateInit
                        { candidate = message.Candidate, sdpMid = message.SdpMid, sdpMLineIndex = message.SdpMLineIndex }));
            };
            // Subscribed before the offer goes out, so an answer arriving in the first frames is
            // not missed.
            VoiceSignal.Received += received;
            try
            {
                RTCSessionDescription offer = remote.CreateOffer().Desc;
                remote.SetLocalDescription(ref offer);
                host.Send(new Envelope { VoiceSignalRequest = VoiceSignal.ToRequest(guest.LocalClientId,
                    VoiceSignalMessage.Description(VoiceSignalKind.Offer, offer.sdp)) });

                // Success needs both ends: the service reports one connected peer, and the test
                // peer itself reaches Connected after taking the answer.
                Assert.True(CoreFixture.RunUntilRealtime(() => voice.ConnectedPeerCount == 1), "the guest's voice link did not connect");
                Assert.Contains(answered, message => message.Kind == VoiceSignalKind.Answer);
                Assert.Equal(RTCPeerConnectionState.Connected, remote.ConnectionState);
            }
            finally
            {
                // The event is static, so the handler is removed before the peer is disposed to
                // keep it from being called in later tests.
                VoiceSignal.Received -= received;
                remote.Dispose();
            }
        }

        [Fact]
        public void ACandidateThatComesBeforeTheOfferStillReachesTheAnsweringLink()
        {
            VoiceChatService voice = VoiceChatService.Instance;
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2 && guest.Room.Count == 2));

            // The host's end sends its candidate ahead of its offer and takes none of the guest's.
            var remote = new RTCPeerConnection();
            remote.AddTrack(new AudioStreamTrack(new GameObject("host microphone").AddComponent<AudioSource>()));
            RTCIceCandidate gathered = null;
            // Candidates are only captured here, never sent as they are gathered, so exactly one
            // is forwarded by hand.
            remote.OnIceCandidate = candidate => gathered = candidate;
            Action<VoiceSignalMessage> received = message =>
            {
                if (message.FromClientId != guest.LocalClientId || message.Kind != VoiceSignalKind.Answer) return;
                var answer = new RTCSessionDescription { type = RTCSdpType.Answer, sdp = message.Sdp };
                remote.SetRemoteDescription(ref answer);
            };
            VoiceSignal.Received += received;
            try
            {
                RTCSessionDescription offer = remote.CreateOffer().Desc;
                remote.SetLocalDescription(ref offer);
                // The offer is set locally first so gathering starts; the test waits for the first
                // candidate, then sends it ahead of the offer.
                Assert.True(CoreFixture.RunUntilRealtime(() => gathered != null));
                host.Send(new Envelope { VoiceSignalRequest = VoiceSignal.ToRequest(guest.LocalClientId,
                    VoiceSignalMessage.IceCandidate(gathered.Candidate, gathered.SdpMid, gathered.SdpMLineIndex.GetValueOrDefault())) });
                host.Send(new Envelope { VoiceSignalRequest = VoiceSignal.ToRequest(guest.LocalClientId,
                    VoiceSignalMessage.Description(VoiceSignalKind.Offer, offer.sdp)) });

                // With no other candidates from the host, the link can connect only if the guest's
                // service kept the candidate that came before the offer.
                Assert.True(CoreFixture.RunUntilRealtime(() => voice.ConnectedPeerCount == 1, 5), "the early candidate was lost with the replaced link");
            }
            finally
            {
                VoiceSignal.Received -= received;
                remote.Dispose();
            }
        }

        [Fact]
        public void TheMicrophoneKeyReachesTheRoomAndComesBackThroughTheRoster()
        {
            VoiceChatService voice = VoiceChatService.Instance;
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            // The microphone starts disabled, so a true value afterwards shows the key took
            // effect.
            Assert.False(voice.IsMicrophoneEnabled);

            Keyboard.current.Press(Key.T);
            PlayerLoopHost.Frame();
            Keyboard.current.Release(Key.T);

            // The state is checked first in the host's own room entry and then on the service.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.TryGet(host.LocalClientId, out PlayerLobbyState self) && self.IsMicrophoneEnabled));
            Assert.True(CoreFixture.RunUntilRealtime(() => voice.IsMicrophoneEnabled));
        }
    }
}
