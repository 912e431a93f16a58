/*
 * Hosts the slot and stop cart authorities on a persistent, self-installed object. On each Update
 * while the simulation advances, it rebinds when the link object changes or the peer's ability to
 * judge changes. It resets both authorities when the run or attempt id moves on, then ticks both
 * with the authority clock. Both authorities share one request gate. Incoming cart requests are
 * routed by kind: 7 goes to the stop cart, everything else to the slot cart.
 */
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>Advances and interrupts slot and stop cart uses. Inert on every peer but the
    /// authority.</summary>
    public sealed class SlotAuthorityService : MonoBehaviour
    {
        /// <summary>
        /// Guards against installing a second object; ResetStatics clears it at subsystem
        /// registration, so a play session without a domain reload installs afresh.
        /// </summary>
        private static SlotAuthorityService instance;
        private IAdvanceLink boundLink;
        private SlotAuthority authority;
        private StopCartAuthority stopAuthority;
        private uint runId;
        private uint attemptId;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() => instance = null;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            if (instance != null) return;
            var carrier = new GameObject("SlotAuthorityService");
            // Keeps the service alive across scene loads.
            DontDestroyOnLoad(carrier);
            carrier.AddComponent<SlotAuthorityService>();
        }

        private void Awake() => instance = this;
        private void OnDestroy() { Unbind(); if (instance == this) instance = null; }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            var link = AdvanceLink.Current;
            // Rebinds when the link instance differs from the bound one, or when being able to
            // judge no longer matches having authorities.
            if (!ReferenceEquals(link, boundLink) || CanJudge(link) != (authority != null)) Bind(link);
            if (authority == null) return;
            // The boundary is checked before ticking, so state from a previous run or attempt is
            // cleared first.
            ObserveBoundary();
            authority.Tick(link.Authority.Now);
            stopAuthority.Tick(link.Authority.Now);
        }

        private void ObserveBoundary()
        {
            var ledger = boundLink.Authority.Ledger;
            if (ledger.Context.RunId != runId || ledger.Context.AttemptId != attemptId)
            {
                runId = ledger.Context.RunId;
                attemptId = ledger.Context.AttemptId;
                authority.Reset();
                stopAuthority.Reset();
            }
        }

        /// <summary>
        /// Judging requires a link that is the authority and exposes an authority object.
        /// </summary>
        private static bool CanJudge(IAdvanceLink link) => link != null && link.IsAuthority && link.Authority != null;

        private void Bind(IAdvanceLink link)
        {
            Unbind();
            boundLink = link;
            if (!CanJudge(link)) return;
            var advance = link.Authority;
            // One gate serves both carts.
            var requests = new CartActionRequestGate();
            authority = new SlotAuthority(advance.Ledger, new SceneSlotWorld(link),
                link.SendTo, link.Broadcast, () => advance.Random, requests,
                advance.ApplySlotMovementBuff);
            stopAuthority = new StopCartAuthority(advance.Ledger, new SceneStopCartWorld(link),
                link.SendTo, link.Broadcast, requests);
            // The current ids are recorded so that the first ObserveBoundary does not reset right
            // after binding.
            runId = advance.Ledger.Context.RunId;
            attemptId = advance.Ledger.Context.AttemptId;
            link.RequestReceived += HandleRequest;
        }

        private void Unbind()
        {
            // Unsubscribing prevents an old link from delivering requests to this service.
            if (boundLink != null) boundLink.RequestReceived -= HandleRequest;
            boundLink = null;
            authority = null;
            stopAuthority = null;
        }

        private void HandleRequest(ulong playerId, Envelope envelope)
        {
            if (authority == null || envelope == null
                || envelope.PayloadCase != Envelope.PayloadOneofCase.CartActionRequest) return;
            // Requests can arrive between Updates, so the boundary is checked here as well.
            ObserveBoundary();
            // Kind 7 goes to the stop cart; every other kind goes to the slot authority, which
            // rejects anything but 6 as Unsupported.
            if (envelope.CartActionRequest.CartKind == 7)
                stopAuthority.HandleRequest(playerId, envelope.CartActionRequest, boundLink.Authority.Now);
            else
                authority.HandleRequest(playerId, envelope.CartActionRequest, boundLink.Authority.Now);
        }
    }
}
