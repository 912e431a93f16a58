// Stand-in for Unity WebRTC: peer connections of one process negotiate with text offers, answers and ICE candidates, and connect when both ends exchanged them; no media flows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;

namespace Unity.WebRTC
{
    public enum RTCSdpType { Offer, Pranswer, Answer, Rollback }
    public enum RTCPeerConnectionState { New, Connecting, Connected, Disconnected, Failed, Closed }
    public enum RTCIceConnectionState { New, Checking, Connected, Completed, Failed, Disconnected, Closed, Max }
    public enum RTCIceGatheringState { New, Gathering, Complete }
    public enum RTCSignalingState { Stable, HaveLocalOffer, HaveLocalPrAnswer, HaveRemoteOffer, HaveRemotePrAnswer, Closed }
    public enum RTCIceTransportPolicy { Relay = 1, All = 3 }
    public enum RTCIceCredentialType { Password, OAuth }
    public enum RTCBundlePolicy { BundlePolicyBalanced, BundlePolicyMaxBundle, BundlePolicyMaxCompat }
    public enum TrackKind { Audio, Video }
    public enum TrackState { Live, Ended }
    public enum RTCErrorType { None, UnsupportedOperation, UnsupportedParameter, InvalidParameter, InvalidRange, SyntaxError, InvalidState, InvalidModification, NetworkError, ResourceExhausted, InternalError, OperationErrorWithData }
    public enum RTCIceCandidateType { Host, Srflx, Prflx, Relay }
    public enum RTCIceProtocol { Udp, Tcp }

    public struct RTCIceServer
    {
        public string[] urls;
        public string username;
        public string credential;
        public RTCIceCredentialType credentialType;
    }

    public struct RTCConfiguration
    {
        public RTCIceServer[] iceServers;
        public RTCIceTransportPolicy? iceTransportPolicy;
        public RTCBundlePolicy? bundlePolicy;
        public int? iceCandidatePoolSize;
        public bool? enableDtlsSrtp;
    }

    public struct RTCSessionDescription
    {
        public RTCSdpType type;
        public string sdp;
    }

    public struct RTCError
    {
        public RTCErrorType errorType;
        public string message;
    }

    public class RTCIceCandidateInit
    {
        public string candidate;
        public string sdpMid;
        public int? sdpMLineIndex;
    }

    public class RTCIceCandidate : IDisposable
    {
        public RTCIceCandidate(RTCIceCandidateInit candidateInfo)
        {
            if (candidateInfo == null || string.IsNullOrEmpty(candidateInfo.candidate))
                throw new ArgumentException("The candidate is empty.");
            if (candidateInfo.sdpMid == null && candidateInfo.sdpMLineIndex == null)
                throw new ArgumentException("sdpMid and sdpMLineIndex are both null");
            var text = candidateInfo.candidate.StartsWith("a=", StringComparison.Ordinal) ? candidateInfo.candidate.Substring(2) : candidateInfo.candidate;
            var parts = text.Split(' ');
            if (!text.StartsWith("candidate:", StringComparison.Ordinal) || parts.Length < 8 || parts[6] != "typ"
                || !int.TryParse(parts[5], NumberStyles.Integer, CultureInfo.InvariantCulture, out int port))
                throw new ArgumentException("Invalid candidate: " + candidateInfo.candidate);
            Candidate = candidateInfo.candidate;
            SdpMid = candidateInfo.sdpMid;
            SdpMLineIndex = candidateInfo.sdpMLineIndex;
            Foundation = parts[0].Substring("candidate:".Length);
            Protocol = parts[2].ToLowerInvariant() == "tcp" ? RTCIceProtocol.Tcp : RTCIceProtocol.Udp;
            Address = parts[4];
            Port = (ushort)port;
            Type = parts[7] switch { "srflx" => RTCIceCandidateType.Srflx, "prflx" => RTCIceCandidateType.Prflx, "relay" => RTCIceCandidateType.Relay, _ => RTCIceCandidateType.Host };
            for (int i = 8; i + 1 < parts.Length; i += 2)
            {
                if (parts[i] == "ufrag") UserNameFragment = parts[i + 1];
            }
        }

        public string Candidate { get; }
        public string SdpMid { get; }
        public int? SdpMLineIndex { get; }
        public string Foundation { get; }
        public RTCIceProtocol? Protocol { get; }
        public string Address { get; }
        public ushort? Port { get; }
        public RTCIceCandidateType? Type { get; }
        public string UserNameFragment { get; }

        public void Dispose() { }
    }

    public class AsyncOperationBase : CustomYieldInstruction
    {
        public RTCError Error { get; internal set; }
        public bool IsError { get; internal set; }
        public bool IsDone { get; internal set; }
        public override bool keepWaiting => !IsDone;

        internal void Done(string error = null)
        {
            if (error != null)
            {
                IsError = true;
                // Every failure is reported as InvalidState in this stub, whereas Unity passes on
                // the error type that the native layer reports.
                Error = new RTCError { errorType = RTCErrorType.InvalidState, message = error };
            }
            IsDone = true;
        }
    }

    public class RTCSessionDescriptionAsyncOperation : AsyncOperationBase
    {
        public RTCSessionDescription Desc { get; internal set; }
    }

    public class RTCSetSessionDescriptionAsyncOperation : AsyncOperationBase
    {
    }

    public class RTCStatsReportAsyncOperation : AsyncOperationBase
    {
        public RTCStatsReport Value { get; internal set; }
    }

    public class RTCStats
    {
        internal RTCStats(string id, string type)
        {
            Id = id;
            Type = type;
            Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;
        }

        public string Id { get; }
        public string Type { get; }
        public long Timestamp { get; }
    }

    public class RTCTransportStats : RTCStats
    {
        internal RTCTransportStats(string id) : base(id, "transport") { }
        public string selectedCandidatePairId { get; internal set; }
        public string dtlsState { get; internal set; }
    }

    public class RTCIceCandidatePairStats : RTCStats
    {
        internal RTCIceCandidatePairStats(string id) : base(id, "candidate-pair") { }
        public string localCandidateId { get; internal set; }
        public string remoteCandidateId { get; internal set; }
        public string state { get; internal set; }
        public bool nominated { get; internal set; }
    }

    public class RTCIceCandidateStats : RTCStats
    {
        internal RTCIceCandidateStats(string id, string type) : base(id, type) { }
        public string address { get; internal set; }
        public int port { get; internal set; }
        public string protocol { get; internal set; }
        public string candidateType { get; internal set; }
        public string relayProtocol { get; internal set; }
    }

    public class RTCStatsReport : IDisposable
    {
        private readonly Dictionary<string, RTCStats> stats = new Dictionary<string, RTCStats>();

        public IDictionary<string, RTCStats> Stats => stats;
        public bool TryGetValue(string id, out RTCStats stat) => stats.TryGetValue(id ?? string.Empty, out stat);
        internal void Add(RTCStats stat) => stats[stat.Id] = stat;
        public void Dispose() => stats.Clear();
    }

    public class MediaStreamTrack : IDisposable
    {
        private static int nextId;

        internal MediaStreamTrack(TrackKind kind)
        {
            Kind = kind;
            Id = "track-" + System.Threading.Interlocked.Increment(ref nextId);
        }

        public string Id { get; }
        public TrackKind Kind { get; }
        /// <summary>
        /// Setting this has no other effect in this stub, while in Unity a disabled track stops
        /// carrying its media.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public TrackState ReadyState { get; private set; } = TrackState.Live;
        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
            ReadyState = TrackState.Ended;
        }
    }

    /// <summary>An audio track; a local one names the AudioSource it would capture, a remote one carries nothing.</summary>
    public class AudioStreamTrack : MediaStreamTrack
    {
        public AudioStreamTrack() : base(TrackKind.Audio) { }

        public AudioStreamTrack(AudioSource source) : base(TrackKind.Audio)
        {
            Source = source;
        }

        public AudioSource Source { get; }
    }

    public class MediaStream : IDisposable
    {
        /// <summary>
        /// Unity's MediaStream also exposes an id and its tracks, but this stub only collects them.
        /// </summary>
        private readonly List<MediaStreamTrack> tracks = new List<MediaStreamTrack>();

        public bool AddTrack(MediaStreamTrack track) { if (tracks.Contains(track)) return false; tracks.Add(track); return true; }
        public void Dispose() => tracks.Clear();
    }

    public class RTCRtpSender : IDisposable
    {
        internal RTCRtpSender(MediaStreamTrack track) { Track = track; }
        public MediaStreamTrack Track { get; internal set; }
        public void Dispose() { }
    }

    public class RTCRtpReceiver : IDisposable
    {
        internal RTCRtpReceiver(MediaStreamTrack track) { Track = track; }
        public MediaStreamTrack Track { get; }
        public void Dispose() { }
    }

    public class RTCRtpTransceiver : IDisposable
    {
        internal RTCRtpTransceiver(RTCRtpSender sender, RTCRtpReceiver receiver) { Sender = sender; Receiver = receiver; }
        public RTCRtpSender Sender { get; }
        public RTCRtpReceiver Receiver { get; }
        public void Dispose() { }
    }

    public class RTCTrackEvent
    {
        internal RTCTrackEvent(RTCRtpTransceiver transceiver, MediaStream stream)
        {
            Transceiver = transceiver;
            Streams = new[] { stream };
        }

        public MediaStreamTrack Track => Transceiver.Receiver.Track;
        public RTCRtpTransceiver Transceiver { get; }
        public IEnumerable<MediaStream> Streams { get; }
    }

    public delegate void DelegateOnIceCandidate(RTCIceCandidate candidate);
    public delegate void DelegateOnIceConnectionChange(RTCIceConnectionState state);
    public delegate void DelegateOnConnectionStateChange(RTCPeerConnectionState state);
    public delegate void DelegateOnIceGatheringStateChange(RTCIceGatheringState state);
    public delegate void DelegateOnNegotiationNeeded();
    public delegate void DelegateOnTrack(RTCTrackEvent e);

    public static class AudioSourceExtension
    {
        private static readonly ConditionalWeakTable<AudioSource, AudioStreamTrack> Tracks = new ConditionalWeakTable<AudioSource, AudioStreamTrack>();

        /// <summary>Points the source at a received track; the stand-in's tracks carry no samples.</summary>
        public static void SetTrack(this AudioSource source, AudioStreamTrack track)
        {
            // Unity's SetTrack routes the received audio into the source's playback, but here the
            // pairing is only stored and nothing plays.
            Tracks.Remove(source);
            if (track != null) Tracks.Add(source, track);
        }
    }

    internal sealed class WebRTCPump : MonoBehaviour
    {
        private void Update() => RTCPeerConnection.Pump();
    }
}
