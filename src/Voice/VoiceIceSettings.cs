/*
 * Keeps the latest unexpired ICE server config and turns it into a WebRTC RTCConfiguration. Apply
 * stores a copy. Build always includes a fixed public STUN server and adds TURN or TURNS URLs from
 * the stored config only when dedicated is true.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;
using Unity.WebRTC;

namespace CallaDex.Voice
{
public sealed class VoiceIceSettings
{
    private VoiceIceConfig current;

    public bool Apply(VoiceIceConfig config, long nowUnix)
    {
        // Returns false for null or expired input. A negative clock is clamped to 0 before the
        // unsigned comparison.
        if (config is null || config.ExpiresAtUnix <= (ulong)Math.Max(0, nowUnix)) return false;
        // An equal config is not replaced, so the false result lets callers skip rebuilding.
        if (current is not null && current.Equals(config)) return false;
        // The clone keeps later edits to the caller's message from changing the stored config.
        current = config.Clone();
        return true;
    }

    public void Reset() => current = null;

    public RTCConfiguration Build(bool dedicated, bool relayOnly, long nowUnix)
    {
        var servers = new List<RTCIceServer>
        {
            new RTCIceServer { urls = new[] { "stun:stun.l.google.com:19302" } }
        };
        // A config that has expired since Apply is dropped here, and Build falls back to STUN
        // only.
        if (current is not null && current.ExpiresAtUnix <= (ulong)Math.Max(0, nowUnix)) current = null;
        if (dedicated && current is not null)
        {
            foreach (var server in current.Servers)
            {
                var urls = new List<string>();
                foreach (var url in server.Urls)
                    if (url.StartsWith("turn:", StringComparison.Ordinal) ||
                        url.StartsWith("turns:", StringComparison.Ordinal)) urls.Add(url);
                // Servers without any TURN URL are left out entirely.
                if (urls.Count == 0) continue;
                servers.Add(new RTCIceServer
                {
                    urls = urls.ToArray(),
                    username = server.Username,
                    credential = server.Credential
                });
            }
        }
        // relayOnly is ignored unless dedicated is true.
        return new RTCConfiguration
        {
            iceServers = servers.ToArray(),
            iceTransportPolicy = dedicated && relayOnly
                ? RTCIceTransportPolicy.Relay
                : RTCIceTransportPolicy.All
        };
    }
}
}
