// Stand-in for Unity WebRTC's RTCPeerConnection: descriptions and candidates are text naming this process's connections; two that exchanged offer, answer and candidates connect.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Unity.WebRTC
{
    /// <summary>
    /// Unity WebRTC reaches other hosts over ICE, but a connection here can only pair with another
    /// one in the same process, found in Live by the ufrag in its remote description.
    /// </summary>
    public class RTCPeerConnection : IDisposable
    {
        private static readonly Dictionary<string, RTCPeerConnection> Live = new Dictionary<string, RTCPeerConnection>();
        private const int GatherFrames = 3;
        private static readonly List<(Action Action, int Frames)> Pending = new List<(Action, int)>();
        private static GameObject pumpObject;
        private static int nextPort = 50000;

        private readonly string ufrag;
        private readonly int port;
        private readonly List<RTCRtpSender> senders = new List<RTCRtpSender>();
        private readonly List<RTCRtpTransceiver> transceivers = new List<RTCRtpTransceiver>();
        private RTCConfiguration configuration;
        private string remoteUfrag;
        private bool remoteCandidateSeen;
        private bool remoteSends;
        private bool trackRaised;
        private bool disposed;

        public RTCPeerConnection()
        {
            var config = default(RTCConfiguration);
            configuration = config;
            ufrag = Guid.NewGuid().ToString("N").Substring(0, 8);
            lock (Live)
            {
                port = nextPort++;
                Live[ufrag] = this;
            }
            EnsurePump();
        }

        public RTCPeerConnection(ref RTCConfiguration configuration) : this()
        {
            this.configuration = configuration;
        }

        public DelegateOnIceCandidate OnIceCandidate { get; set; }
        public DelegateOnIceConnectionChange OnIceConnectionChange { get; set; }
        public DelegateOnConnectionStateChange OnConnectionStateChange { get; set; }
        public DelegateOnIceGatheringStateChange OnIceGatheringStateChange { get; set; }
        public DelegateOnNegotiationNeeded OnNegotiationNeeded { get; set; }
        public DelegateOnTrack OnTrack { get; set; }

        public RTCSignalingState SignalingState { get; private set; } = RTCSignalingState.Stable;
        public RTCPeerConnectionState ConnectionState { get; private set; } = RTCPeerConnectionState.New;
        public RTCIceConnectionState IceConnectionState { get; private set; } = RTCIceConnectionState.New;
        public RTCIceGatheringState GatheringState { get; private set; } = RTCIceGatheringState.New;
        public RTCSessionDescription LocalDescription { get; private set; }
        public RTCSessionDescription RemoteDescription { get; private set; }

        public RTCRtpSender AddTrack(MediaStreamTrack track, MediaStream stream = null)
        {
            if (track == null) throw new ArgumentNullException(nameof(track));
            var sender = new RTCRtpSender(track);
            senders.Add(sender);
            Queue(() => OnNegotiationNeeded?.Invoke());
            return sender;
        }

        public RTCSessionDescriptionAsyncOperation CreateOffer()
        {
            var op = new RTCSessionDescriptionAsyncOperation();
            if (disposed || SignalingState != RTCSignalingState.Stable && SignalingState != RTCSignalingState.HaveLocalOffer)
            {
                op.Done("CreateOffer called in state " + SignalingState);
                return op;
            }
            // The offer is always a single Opus audio section, whatever tracks were added, and its
            // ICE password is the ufrag repeated three times, unlike the SDP the native layer
            // builds in Unity.
            op.Desc = new RTCSessionDescription { type = RTCSdpType.Offer, sdp = BuildSdp("actpass") };
            // The operation is already done when it is returned here, while in Unity it completes
            // later, once the native layer has built the SDP.
            op.Done();
            return op;
        }

        public RTCSessionDescriptionAsyncOperation CreateAnswer()
        {
            var op = new RTCSessionDescriptionAsyncOperation();
            if (disposed || SignalingState != RTCSignalingState.HaveRemoteOffer)
            {
                op.Done("CreateAnswer can't be called before SetRemoteDescription.");
                return op;
            }
            op.Desc = new RTCSessionDescription { type = RTCSdpType.Answer, sdp = BuildSdp("active") };
            op.Done();
            return op;
        }

        public RTCSetSessionDescriptionAsyncOperation SetLocalDescription(ref RTCSessionDescription desc)
        {
            var op = new RTCSetSessionDescriptionAsyncOperation();
            if (disposed) { op.Done("The connection is closed."); return op; }
            if (ReadTag(desc.sdp, "a=ice-ufrag:") != ufrag) { op.Done("The description was not created by this connection."); return op; }
            if (desc.type == RTCSdpType.Offer && SignalingState == RTCSignalingState.Stable)
                SignalingState = RTCSignalingState.HaveLocalOffer;
            else if (desc.type == RTCSdpType.Answer && SignalingState == RTCSignalingState.HaveRemoteOffer)
                SignalingState = RTCSignalingState.Stable;
            else if (!(desc.type == RTCSdpType.Offer && SignalingState == RTCSignalingState.HaveLocalOffer))
            {
                op.Done("Failed to set local " + desc.type + " sdp: Called in wrong state: " + SignalingState);
                return op;
            }
            LocalDescription = desc;
            op.Done();
            // Gathering takes a few frames, so the description is signalled before its candidates.
            if (GatheringState == RTCIceGatheringState.New) Queue(Gather, GatherFrames);
            Queue(CheckConnected);
            return op;
        }

        public RTCSetSessionDescriptionAsyncOperation SetRemoteDescription(ref RTCSessionDescription desc)
        {
            var op = new RTCSetSessionDescriptionAsyncOperation();
            if (disposed) { op.Done("The connection is closed."); return op; }
            var remote = ReadTag(desc.sdp, "a=ice-ufrag:");
            if (desc.sdp == null || !desc.sdp.StartsWith("v=0", StringComparison.Ordinal) || string.IsNullOrEmpty(remote))
            {
                op.Done("Failed to parse SessionDescription.");
                return op;
            }
            if (desc.type == RTCSdpType.Offer && SignalingState == RTCSignalingState.Stable)
                SignalingState = RTCSignalingState.HaveRemoteOffer;
            else if (desc.type == RTCSdpType.Answer && SignalingState == RTCSignalingState.HaveLocalOffer)
                SignalingState = RTCSignalingState.Stable;
            else
            {
                op.Done("Failed to set remote " + desc.type + " sdp: Called in wrong state: " + SignalingState);
                return op;
            }
            RemoteDescription = desc;
            remoteUfrag = remote;
            remoteSends = desc.sdp.Contains("a=sendrecv") || desc.sdp.Contains("a=sendonly");
            op.Done();
            if (remoteSends && !trackRaised)
            {
                trackRaised = true;
                var receiver = new RTCRtpReceiver(new AudioStreamTrack());
                var transceiver = new RTCRtpTransceiver(senders.Count > 0 ? senders[0] : new RTCRtpSender(null), receiver);
                transceivers.Add(transceiver);
                var stream = new MediaStream();
                stream.AddTrack(receiver.Track);
                // This stub raises at most one track event, always audio and carrying no samples,
                // whatever the remote description holds, while Unity raises one for each received
                // track.
                Queue(() => OnTrack?.Invoke(new RTCTrackEvent(transceiver, stream)));
            }
            Queue(CheckConnected);
            return op;
        }

        public bool AddIceCandidate(RTCIceCandidate candidate)
        {
            if (disposed || candidate == null || remoteUfrag == null) return false;
            if (candidate.UserNameFragment != null && candidate.UserNameFragment != remoteUfrag) return false;
            remoteCandidateSeen = true;
            Queue(CheckConnected);
            return true;
        }

        public RTCStatsReportAsyncOperation GetStats()
        {
            var op = new RTCStatsReportAsyncOperation();
            var report = new RTCStatsReport();
            // Unity's report lists many kinds of stats in any state, while this stub gives an
            // empty report until it is connected and then only four entries.
            if (ConnectionState == RTCPeerConnectionState.Connected && Find(remoteUfrag) is RTCPeerConnection partner)
            {
                report.Add(new RTCTransportStats("T01") { selectedCandidatePairId = "CP" + ufrag, dtlsState = "connected" });
                report.Add(new RTCIceCandidatePairStats("CP" + ufrag) { localCandidateId = "I" + ufrag, remoteCandidateId = "I" + partner.ufrag, state = "succeeded", nominated = true });
                report.Add(new RTCIceCandidateStats("I" + ufrag, "local-candidate") { address = "127.0.0.1", port = port, protocol = "udp", candidateType = "host" });
                report.Add(new RTCIceCandidateStats("I" + partner.ufrag, "remote-candidate") { address = "127.0.0.1", port = partner.port, protocol = "udp", candidateType = "host" });
            }
            op.Value = report;
            op.Done();
            return op;
        }

        public void Close()
        {
            if (disposed) return;
            disposed = true;
            lock (Live) Live.Remove(ufrag);
            SignalingState = RTCSignalingState.Closed;
            ConnectionState = RTCPeerConnectionState.Closed;
            IceConnectionState = RTCIceConnectionState.Closed;
            var partner = Find(remoteUfrag);
            if (partner != null && partner.remoteUfrag == ufrag && partner.ConnectionState == RTCPeerConnectionState.Connected)
            {
                Queue(() => partner.SetStates(RTCIceConnectionState.Disconnected, RTCPeerConnectionState.Disconnected));
            }
        }

        public void Dispose()
        {
            Close();
            OnIceCandidate = null;
            OnIceConnectionChange = null;
            OnConnectionStateChange = null;
            OnIceGatheringStateChange = null;
            OnNegotiationNeeded = null;
            OnTrack = null;
        }

        private string BuildSdp(string setup)
        {
            var direction = senders.Count > 0 ? "sendrecv" : "recvonly";
            var sdp = new StringBuilder();
            sdp.Append("v=0\r\n");
            sdp.Append("o=- ").Append(port.ToString(CultureInfo.InvariantCulture)).Append(" 2 IN IP4 127.0.0.1\r\n");
            sdp.Append("s=-\r\nt=0 0\r\na=group:BUNDLE 0\r\n");
            sdp.Append("m=audio 9 UDP/TLS/RTP/SAVPF 111\r\nc=IN IP4 0.0.0.0\r\n");
            sdp.Append("a=ice-ufrag:").Append(ufrag).Append("\r\n");
            sdp.Append("a=ice-pwd:").Append(ufrag).Append(ufrag).Append(ufrag).Append("\r\n");
            sdp.Append("a=setup:").Append(setup).Append("\r\na=mid:0\r\n");
            sdp.Append("a=").Append(direction).Append("\r\n");
            sdp.Append("a=rtpmap:111 opus/48000/2\r\n");
            return sdp.ToString();
        }

        private static string ReadTag(string sdp, string tag)
        {
            if (sdp == null) return null;
            foreach (var line in sdp.Split('\n'))
            {
                var trimmed = line.TrimEnd('\r');
                if (trimmed.StartsWith(tag, StringComparison.Ordinal)) return trimmed.Substring(tag.Length);
            }
            return null;
        }

        private void Gather()
        {
            if (disposed || GatheringState != RTCIceGatheringState.New) return;
            GatheringState = RTCIceGatheringState.Gathering;
            OnIceGatheringStateChange?.Invoke(GatheringState);
            if (disposed) return;
            bool relayOnly = configuration.iceTransportPolicy == RTCIceTransportPolicy.Relay;
            var type = relayOnly ? "relay" : "host";
            var text = "candidate:1 1 udp " + (relayOnly ? "41885439" : "2122260223") + " 127.0.0.1 " + port.ToString(CultureInfo.InvariantCulture)
                + " typ " + type + " generation 0 ufrag " + ufrag + " network-id 1";
            OnIceCandidate?.Invoke(new RTCIceCandidate(new RTCIceCandidateInit { candidate = text, sdpMid = "0", sdpMLineIndex = 0 }));
            if (disposed) return;
            GatheringState = RTCIceGatheringState.Complete;
            OnIceGatheringStateChange?.Invoke(GatheringState);
        }

        private void CheckConnected()
        {
            if (disposed || ConnectionState == RTCPeerConnectionState.Connected) return;
            var partner = Find(remoteUfrag);
            if (partner == null || partner.disposed || partner.remoteUfrag != ufrag) return;
            // Like ICE with peer-reflexive candidates, one side holding the other's candidate is enough.
            if (!Negotiated() || !partner.Negotiated() || !remoteCandidateSeen && !partner.remoteCandidateSeen) return;
            // Checking and Connected are raised back to back in the same frame with no
            // connectivity checks, and Failed is never reached in this stub.
            SetStates(RTCIceConnectionState.Checking, RTCPeerConnectionState.Connecting);
            partner.SetStates(RTCIceConnectionState.Checking, RTCPeerConnectionState.Connecting);
            SetStates(RTCIceConnectionState.Connected, RTCPeerConnectionState.Connected);
            partner.SetStates(RTCIceConnectionState.Connected, RTCPeerConnectionState.Connected);
        }

        private bool Negotiated()
        {
            return !disposed && SignalingState == RTCSignalingState.Stable && LocalDescription.sdp != null
                && RemoteDescription.sdp != null;
        }

        private void SetStates(RTCIceConnectionState ice, RTCPeerConnectionState connection)
        {
            if (disposed) return;
            if (IceConnectionState != ice)
            {
                IceConnectionState = ice;
                OnIceConnectionChange?.Invoke(ice);
            }
            if (!disposed && ConnectionState != connection)
            {
                ConnectionState = connection;
                OnConnectionStateChange?.Invoke(connection);
            }
        }

        private static RTCPeerConnection Find(string id)
        {
            if (id == null) return null;
            lock (Live) return Live.TryGetValue(id, out var connection) ? connection : null;
        }

        private static void Queue(Action action, int frames = 0)
        {
            lock (Pending) Pending.Add((action, frames));
        }

        private static void EnsurePump()
        {
            if (pumpObject != null) return;
            pumpObject = new GameObject("WebRTC");
            pumpObject.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(pumpObject);
            pumpObject.AddComponent<WebRTCPump>();
        }

        /// <summary>Raises the events queued since the last frame (gathering, tracks, state changes).</summary>
        internal static void Pump()
        {
            var due = new List<Action>();
            lock (Pending)
            {
                for (int i = 0; i < Pending.Count; i++)
                {
                    var entry = Pending[i];
                    if (entry.Frames > 0)
                    {
                        Pending[i] = (entry.Action, entry.Frames - 1);
                        continue;
                    }
                    due.Add(entry.Action);
                    Pending.RemoveAt(i--);
                }
            }
            foreach (var action in due) action();
        }
    }
}
