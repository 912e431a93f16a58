/*
 * Chooses which link carries Advance traffic and provides a loopback link for play without a room.
 * Current prefers the dedicated link while its session is active, then the NGO link while it is
 * active, and otherwise the single StandaloneAdvanceLink. The standalone link plays both roles:
 * its requests go straight to RequestReceived as player Solo, and its broadcasts update its own
 * AdvanceSession before they reach Received.
 */
using System;
using CallaDex.Network;
using CallaDex.Network.Proto;
using CallaDex.Core;

namespace CallaDex.Network.Advance
{
    public static class AdvanceLink
    {
        // 独奏（未组房）兜底，永不返回 null，调用方始终可 += 订阅
        static readonly StandaloneAdvanceLink Standalone = new();
        public static DedicatedAdvanceLink Dedicated { get; set; }
        public static NgoAdvanceLink Ngo { get; set; }
        /// <summary>专用会话胜过服务器托管；两者都没起码退到单机。</summary>
        public static IAdvanceLink Current
        {
            get
            {
                // The dedicated link also needs NetworkAuthority.Dedicated to report an active
                // session. A dedicated link that is set but idle falls through to the next check.
                if (Dedicated != null && NetworkAuthority.Dedicated is { IsSessionActive: true }) return Dedicated;
                if (Ngo is { IsActive: true }) return Ngo;
                return Standalone;
            }
        }
        public static AdvanceSession Session => Current.Session;
        sealed class StandaloneAdvanceLink : IAdvanceLink
        {
            readonly AdvanceAuthority authority;
            /// <summary>
            /// The authority wraps this link and is given a clock that reads
            /// SimulationTime.timeAsDouble.
            /// </summary>
            public StandaloneAdvanceLink() => authority = new AdvanceAuthority(this, () => SimulationTime.timeAsDouble);
            public AdvanceSession Session { get; } = new();
            public bool IsAuthority => true;
            public ulong LocalPlayerId => AdvancePlayerId.Solo;
            public AdvanceAuthority Authority => authority;
            public event Action<ulong, Envelope> RequestReceived;
            public event Action<Envelope> Received;
            // 自己即服务器：请求进权威，权威向己播推送
            public void SendToAuthority(Envelope envelope)
            { if (envelope != null && AdvancePayloads.IsRequest(envelope.PayloadCase)) RequestReceived?.Invoke(AdvancePlayerId.Solo, envelope); }
            public void Broadcast(Envelope envelope)
            {
                if (envelope == null || !AdvancePayloads.IsFromAuthority(envelope.PayloadCase)) return;
                // RunState is forwarded even when Session.Apply rejects it. The four payloads
                // below stop here if their session update fails.
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.RunState) Session.Apply(envelope.RunState);
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.ChallengeProgress && !Session.ApplyChallengeProgress(envelope.ChallengeProgress)) return;
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.EffectsState && !Session.ApplyEffects(envelope.EffectsState)) return;
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.KingMoodEffects && !Session.ApplyKingMoodEffects(envelope.KingMoodEffects)) return;
                // Pardon receipt time uses unscaled time, not the authority's clock.
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.PardonState && !Session.ApplyPardons(envelope.PardonState, SimulationTime.unscaledTimeAsDouble)) return;
                Received?.Invoke(envelope);
            }
            /// <summary>
            /// Only the solo player exists here, so any other player id is dropped.
            /// </summary>
            public void SendTo(ulong playerId, Envelope envelope) { if (playerId == AdvancePlayerId.Solo) Broadcast(envelope); }
        }
    }
}
