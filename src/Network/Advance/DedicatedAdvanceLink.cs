/*
 * Feeds server messages into the local AdvanceSession. Deliver drops envelopes whose payload is
 * not an authority payload, lets the session apply state payloads, and raises Received only when
 * the session accepts them. Outgoing requests go through the session client, while broadcast calls
 * only log a warning.
 */
using System;
using CallaDex.Core;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    // The installed game talking to a dedicated server.
    //
    // The dedicated server is the authority here: the client sends its advance requests
    // to the server and only applies what the server sends back.
    public sealed class DedicatedAdvanceLink : IAdvanceLink
    {
        /// <summary>
        /// Static, so the warning is logged once across all instances, and Reset does not re-arm
        /// it.
        /// </summary>
        static bool warnedBroadcast;
        public AdvanceSession Session { get; } = new AdvanceSession();

        readonly DedicatedSessionClient client;

        public DedicatedAdvanceLink(DedicatedSessionClient client) => this.client = client;

        public bool IsAuthority => false;
        /// <summary>
        /// Reports 0 when constructed without a client.
        /// </summary>
        public ulong LocalPlayerId => client != null ? client.LocalClientId : 0UL;
        public AdvanceAuthority Authority => null;

#pragma warning disable CS0067   // the server is the only place that receives requests here
        /// <summary>
        /// The empty accessors discard subscriptions, so handlers attached here never run.
        /// </summary>
        public event Action<ulong, Envelope> RequestReceived { add { } remove { } }
#pragma warning restore CS0067

        public event Action<Envelope> Received;

        public void SendToAuthority(Envelope envelope)
        {
            // The envelope is dropped silently when it or the client is null.
            if (envelope == null || client == null) return;
            client.Send(envelope);
        }

        public void Broadcast(Envelope envelope) => WarnNotAuthority(envelope);
        public void SendTo(ulong playerId, Envelope envelope) => WarnNotAuthority(envelope);

        public void Deliver(Envelope envelope)
        {
            if (envelope == null || !AdvancePayloads.IsFromAuthority(envelope.PayloadCase)) return;
            // A RunState is applied and passed on unconditionally; the next four kinds stop here
            // if their apply call returns false, and any other authority payload goes straight to
            // Received.
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.RunState)
                Session.Apply(envelope.RunState);
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.ChallengeProgress &&
                !Session.ApplyChallengeProgress(envelope.ChallengeProgress))
                return;
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.EffectsState &&
                !Session.ApplyEffects(envelope.EffectsState))
                return;
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.KingMoodEffects &&
                !Session.ApplyKingMoodEffects(envelope.KingMoodEffects))
                return;
            if (envelope.PayloadCase == Envelope.PayloadOneofCase.PardonState &&
                !Session.ApplyPardons(envelope.PardonState, SimulationTime.unscaledTimeAsDouble))
                return;
            Received?.Invoke(envelope);
        }

        public void Reset() => Session.Clear();

        static void WarnNotAuthority(Envelope envelope)
        {
            if (warnedBroadcast || envelope == null) return;
            warnedBroadcast = true;
            Debug.LogWarning($"{nameof(DedicatedAdvanceLink)}: 전용 서버 클라이언트는 고도화 상태를 " +
                $"보내지 않는다({envelope.PayloadCase}). 서버가 권위다.");
        }
    }
}
