/*
 * Runs the team upgrade authority for whichever link is current and authoritative, and answers
 * upgrade queries for the rest of the game. Each frame, Update compares the live link and its
 * authority role with what is bound, and rebinds on any change. Bind builds a TeamUpgradeAuthority
 * wired to the upgrade wallet, the maintenance check and the link's send calls, then publishes
 * state and applies effects. Player requests and new attempts flow into the authority, and its
 * weapon stages and tribute level are pushed into combat and the link. With no bound authority,
 * the static queries read TeamUpgradesHub's received copy instead.
 */
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.QA.Runtime;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    // Survives scene loads and installs itself from code.
    [DefaultExecutionOrder(68)]
    public sealed class TeamUpgradeService : MonoBehaviour
    {
        private static TeamUpgradeService instance;

        private IAdvanceLink link;
        private TeamUpgradeAuthority authority;

        public static WeaponStages CurrentWeaponStages =>
            instance?.authority?.WeaponStages ?? default;

        /// <summary>
        /// The authority side reads the bound authority's stage; everyone else falls back to the
        /// hub's received state.
        /// </summary>
        public static uint ConfirmedStage(TeamUpgradeKind kind)
        {
            return instance?.authority == null
                ? TeamUpgradesHub.Stage(kind).Confirmed
                : instance.authority.Stage(kind).Confirmed;
        }

        public static bool Unlocked(TeamUpgradeKind kind)
        {
            return instance?.authority == null
                ? TeamUpgradesHub.Unlocked(kind)
                : instance.authority.Unlocked(kind);
        }

        /// <summary>
        /// Clears the static before scenes load, so a play session started without a domain reload
        /// doesn't keep a destroyed instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            instance = null;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            if (instance != null)
            {
                return;
            }

            var go = new GameObject(nameof(TeamUpgradeService));
            DontDestroyOnLoad(go);
            // AddComponent runs Awake at once, and Awake also sets instance.
            instance = go.AddComponent<TeamUpgradeService>();
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            Bind(null);
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            var current = AdvanceLink.Current;
            // Rebinds when the link object changed, or when "is authority with an Authority" no
            // longer matches whether one is bound. For example, a link that becomes authority
            // after binding gets its authority on the next frame.
            if (!ReferenceEquals(current, link)
                || (current != null && current.IsAuthority && current.Authority != null)
                != (authority != null))
            {
                Bind(current);
            }
        }

        private static UpgradePointWallet Wallet =>
            GameManager.Instance != null
                ? GameManager.Instance.UpgradePoints
                : CartUpgradeManager.Active?.Wallet;

        private static bool MaintenanceOpen()
        {
            if (Wallet == null)
            {
                return false;
            }

            if (GameManager.Instance != null)
            {
                return GameManager.Instance.AwaitingMaintenanceDeparture
                    && GameManager.Instance.SceneFlow != null
                    && !GameManager.Instance.SceneFlow.IsTransitioning;
            }

            // Without a GameManager, maintenance counts as open only while an active
            // MaintenanceContext exists in the scene and isn't departing.
            var context = Object.FindFirstObjectByType<MaintenanceContext>();
            return context != null && context.isActiveAndEnabled && !context.IsDeparting;
        }

        private void Bind(IAdvanceLink current)
        {
            if (link != null)
            {
                link.RequestReceived -= HandleRequest;
                if (link.Authority != null)
                {
                    link.Authority.AttemptBegan -= OnAttempt;
                }
            }

            link = current;
            authority = null;
            if (current == null || !current.IsAuthority || current.Authority == null)
            {
                return;
            }

            // The wallet callback reads the sign of the delta: a negative delta spends its
            // magnitude (-3 spends 3), and any other delta is refunded.
            authority = new TeamUpgradeAuthority(
                current.Authority.Ledger,
                () => Wallet?.Balance ?? 0,
                delta =>
                {
                    if (delta < 0)
                    {
                        Wallet.TrySpend(-delta);
                    }
                    else
                    {
                        Wallet.Refund(delta);
                    }
                },
                MaintenanceOpen,
                current.SendTo,
                current.Broadcast);

            current.RequestReceived += HandleRequest;
            current.Authority.AttemptBegan += OnAttempt;
            // Publishing and applying right after binding hands the fresh state to the link and to
            // combat without waiting for a request.
            authority.Publish();
            ApplyEffects();
        }

        private void HandleRequest(ulong playerId, Envelope envelope)
        {
            if (envelope?.PayloadCase == Envelope.PayloadOneofCase.TeamUpgradeRequest)
            {
                authority?.HandleRequest(playerId, envelope.TeamUpgradeRequest);
            }
        }

        private void OnAttempt(uint runId, uint segment)
        {
            authority?.BeginAttempt(runId, segment, QaGameplayGate.Blocked(null));
            ApplyEffects();
        }

        private void ApplyEffects()
        {
            if (authority == null || link?.Authority == null)
            {
                return;
            }

            CombatAuthorityService.ApplyWeaponStages(authority.WeaponStages);
            link.Authority.CommittedTributeLevel = (int)authority.TributeLevel;
        }

        public static void CommitDeparture()
        {
            if (instance == null)
            {
                return;
            }

            // Calling Update first makes the commit reach the authority for the current link, even
            // if Update hasn't run since the link changed.
            instance.Update();
            instance.authority?.Commit();
            instance.ApplyEffects();
        }

        public static void ResetRun()
        {
            if (instance == null)
            {
                return;
            }

            instance.Update();
            instance.authority?.ResetRun();
            instance.ApplyEffects();
        }
    }
}
