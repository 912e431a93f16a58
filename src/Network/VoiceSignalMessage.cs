/*
 * Carries one voice-call signalling message, either a session description, an ICE candidate or a
 * hang-up, together with the sender's client id. Factory methods build outgoing messages with
 * sender 0. RelayedFrom rebuilds a message with the real sender id and only the fields its kind
 * uses.
 */
namespace CallaDex.Network
{
    public readonly struct VoiceSignalMessage
    {
        public readonly ulong FromClientId;
        public readonly VoiceSignalKind Kind;
        public readonly string Sdp;
        public readonly string Candidate;
        public readonly string SdpMid;
        public readonly int SdpMLineIndex;

        public VoiceSignalMessage(
            ulong fromClientId,
            VoiceSignalKind kind,
            string sdp,
            string candidate,
            string sdpMid,
            int sdpMLineIndex)
        {
            FromClientId = fromClientId;
            Kind = kind;
            // Null strings become empty, so readers never need null checks on Sdp, Candidate or
            // SdpMid.
            Sdp = sdp ?? string.Empty;
            Candidate = candidate ?? string.Empty;
            SdpMid = sdpMid ?? string.Empty;
            SdpMLineIndex = sdpMLineIndex;
        }

        public static VoiceSignalMessage Description(VoiceSignalKind kind, string sdp)
        {
            // Sender 0 is a placeholder here; RelayedFrom sets the real client id.
            return new VoiceSignalMessage(0, kind, sdp, null, null, 0);
        }

        public static VoiceSignalMessage IceCandidate(string candidate, string sdpMid, int sdpMLineIndex)
        {
            return new VoiceSignalMessage(
                0,
                VoiceSignalKind.IceCandidate,
                null,
                candidate,
                sdpMid,
                sdpMLineIndex);
        }

        public static VoiceSignalMessage HangUp()
        {
            return new VoiceSignalMessage(0, VoiceSignalKind.HangUp, null, null, null, 0);
        }

        public VoiceSignalMessage RelayedFrom(ulong sender)
        {
            // Fields that do not belong to the kind are cleared, so an offer never relays
            // candidate data and a hang-up relays nothing but its kind and sender.
            switch (Kind)
            {
                case VoiceSignalKind.Offer:
                case VoiceSignalKind.Answer:
                    return new VoiceSignalMessage(sender, Kind, Sdp, null, null, 0);
                case VoiceSignalKind.IceCandidate:
                    return new VoiceSignalMessage(
                        sender,
                        Kind,
                        null,
                        Candidate,
                        SdpMid,
                        SdpMLineIndex);
                // HangUp and any other kind keep only kind and sender.
                default:
                    return new VoiceSignalMessage(sender, Kind, null, null, null, 0);
            }
        }
    }
}
