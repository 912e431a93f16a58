/*
 * Validates, sends and delivers WebRTC voice signaling messages (offers, answers, ICE candidates
 * and hang-ups) under UTF-8 byte limits. Send picks one transport: an Envelope through the
 * dedicated client when a dedicated session is active, otherwise an RPC on the lobby roster.
 * Deliver raises Received only for messages that pass IsValid.
 */
using System;
using System.Text;
using CallaDex.Network.Dedicated;
using UnityEngine;
using CallaDex.Network.Proto;

namespace CallaDex.Network
{
    /// <summary>Voice WebRTC signaling transport and bounded decoding.</summary>
    public static class VoiceSignal
    {
        public const int MaxSdpBytes = 16 * 1024;
        public const int MaxCandidateBytes = 1024;
        public const int MaxSdpMidBytes = 64;
        public const int MaxPerSecond = 64;

        public static event Action<VoiceSignalMessage> Received;

        /// <summary>
        /// Clears subscribers at subsystem registration, so handlers from an earlier play session
        /// are dropped even when domain reload is disabled.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset() => Received = null;

        public static bool IsValid(in VoiceSignalMessage signal)
        {
            switch (signal.Kind)
            {
                case VoiceSignalKind.Offer:
                case VoiceSignalKind.Answer:
                    // Needs a non-empty SDP of at most 16384 UTF-8 bytes: 16384 ASCII characters
                    // pass, but 8193 two-byte characters (16386 bytes) fail.
                    return Fits(signal.Sdp, MaxSdpBytes);
                case VoiceSignalKind.IceCandidate:
                    // The candidate must be non-empty and the m-line index non-negative; a null
                    // SdpMid counts as zero bytes.
                    return Fits(signal.Candidate, MaxCandidateBytes) && signal.SdpMLineIndex >= 0 &&
                           Encoding.UTF8.GetByteCount(signal.SdpMid ?? string.Empty) <= MaxSdpMidBytes;
                case VoiceSignalKind.HangUp:
                    return true;
                // Kinds outside the known values are rejected, including integers cast in by
                // FromWire.
                default:
                    return false;
            }
        }

        public static bool Send(ulong targetClientId, in VoiceSignalMessage signal)
        {
            IRoomSession session = RoomSession.Current;
            // Invalid messages, inactive sessions and sends addressed to the local client all
            // fail.
            if (!IsValid(signal) || !session.IsActive || targetClientId == session.LocalClientId) return false;
            if (NetworkAuthority.Dedicated?.IsSessionActive == true)
            {
                DedicatedSessionClient client = DedicatedSessionClient.Active;
                // Until the dedicated client is welcomed, sending fails rather than falling back
                // to the roster.
                if (client == null || !client.IsWelcomed) return false;
                client.Send(new Envelope { VoiceSignalRequest = ToRequest(targetClientId, signal) });
                return true;
            }

            // Non-dedicated sessions also fail when the roster is not a LobbyRoster.
            if (!(session.Roster is LobbyRoster roster)) return false;
            roster.SendVoiceSignalRpc(targetClientId, (int)signal.Kind, signal.Sdp, signal.Candidate, signal.SdpMid,
                signal.SdpMLineIndex);
            return true;
        }

        public static void Deliver(in VoiceSignalMessage message)
        {
            if (IsValid(message)) Received?.Invoke(message);
        }

        public static VoiceSignalRequest ToRequest(ulong targetClientId, in VoiceSignalMessage signal) =>
            new VoiceSignalRequest
            {
                TargetClientId = targetClientId,
                Kind = (Proto.VoiceSignalKind)signal.Kind,
                Sdp = signal.Sdp ?? string.Empty,
                Candidate = signal.Candidate ?? string.Empty,
                SdpMid = signal.SdpMid ?? string.Empty,
                SdpMlineIndex = signal.SdpMLineIndex
            };

        public static VoiceSignalMessage FromWire(Proto.VoiceSignalMessage message) => new VoiceSignalMessage(
            message.FromClientId, (VoiceSignalKind)message.Kind, message.Sdp, message.Candidate,
            message.SdpMid, message.SdpMlineIndex);

        private static bool Fits(string text, int limit) =>
            !string.IsNullOrEmpty(text) && Encoding.UTF8.GetByteCount(text) <= limit;
    }
}
