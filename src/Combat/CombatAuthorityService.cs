/*
 * Runs combat judging for whichever advance link currently holds authority, and keeps it in step
 * with the stage and the run ledger. A single persistent instance is created after the first scene
 * load. While simulation time advances, each Update rebinds when the link changes or gains or
 * loses authority, follows the scene's StageManager to begin and end stages, and resets the
 * authority when the ledger names a new attempt. It then drives pursuit and ticking on the link's
 * clock. Binding publishes the authority's player rows and alive check into CombatStateHub and
 * routes incoming attack requests to it, and the static helpers give other code a view of the
 * current authority that tolerates its absence.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Combat
{
    [DefaultExecutionOrder(70)]
    public sealed class CombatAuthorityService : MonoBehaviour
    {
        private static CombatAuthorityService instance;
        private IAdvanceLink boundLink;
        private CombatAuthority authority;
        private SceneCombatWorld world;
        private uint ledgerVersion;
        private StageManager watchedStage;
        private uint ledgerRunId;
        private uint ledgerAttemptId;
        /// <summary>
        /// Decides whether a ledger version change should wipe combat state. Outside an active
        /// challenge run every change resets; inside one, only a different run id or attempt id
        /// does. Example: a challenge run with run 4 attempt 2 before and after gives false, while
        /// attempt 2 becoming attempt 3 gives true.
        /// </summary>
        public static bool ShouldResetForLedgerChange(
            bool challengeRun,
            uint previousRun,
            uint previousAttempt,
            uint currentRun,
            uint currentAttempt)
        {
            return !challengeRun || previousRun != currentRun ||
                previousAttempt != currentAttempt;
        }
        /// <summary>
        /// With no authority bound, every player counts as alive.
        /// </summary>
        public static bool IsCombatAlive(ulong playerId)
        {
            return instance?.authority == null ||
                instance.authority.IsCombatAlive(playerId);
        }
        public static bool TryResolveBanditAttack(
            ulong banditId,
            ulong playerId,
            double hitAt,
            double aimYaw,
            out HitOutcome outcome)
        {
            if (instance?.authority != null) return instance.authority
                .TryResolveBanditAttack(banditId, playerId, hitAt, aimYaw, out outcome);
            // With no authority the attack is not resolved: the outcome is default and the result
            // is false.
            outcome = default;
            return false;
        }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            // Clearing at subsystem registration keeps a play session started with domain reload
            // disabled from seeing a destroyed service.
            instance = null;
        }
        /// <summary>
        /// Uses Unity's object truthiness, so a destroyed service reads as having no authority.
        /// </summary>
        public static CombatAuthority Current => instance ? instance.authority : null;
        public static bool IsMaintenanceActive()
        {
            GameManager game = GameManager.Instance;
            // Maintenance counts when the game reports a maintenance phase or when the current
            // additive scene is the maintenance scene.
            return game != null && (game.IsMaintenancePhase ||
                game.SceneFlow != null &&
                game.SceneFlow.CurrentAdditiveScene == SceneId.Maintenance);
        }
        /// <summary>
        /// Pushes the latest weapon stages to the current authority, if there is one.
        /// </summary>
        public static void ApplyWeaponStages(WeaponStages stages)
        {
            if (Current != null) Current.WeaponStages = stages;
        }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // Install is also reached from PrepareStage, so an existing instance stops a second
            // root from being made.
            if (instance != null) return;
            GameObject root = new GameObject("CombatAuthorityService");
            DontDestroyOnLoad(root);
            // AddComponent runs Awake at once, which sets instance before Install returns.
            root.AddComponent<CombatAuthorityService>();
        }
        private void Awake()
        {
            instance = this;
        }
        private void OnDestroy()
        {
            Unbind();
            if (instance == this) instance = null;
        }
        private void Update()
        {
            // Nothing runs while simulation time is not advancing.
            if (!SimulationTime.Advancing) return;
            IAdvanceLink link = AdvanceLink.Current;
            // Rebinding also happens when the same link gains or loses authority, so an authority
            // exists exactly while CanJudge holds.
            if (!ReferenceEquals(link, boundLink) ||
                CanJudge(link) != (authority != null)) Bind(link);
            if (authority == null) return;

            // The scene is searched only when no stage is watched, including after the watched one
            // is destroyed; the handler moves from the old stage to the new one so stage events
            // reach a single subscription.
            StageManager current = watchedStage != null
                ? watchedStage : SceneObjects<StageManager>.FindAny();
            if (current != watchedStage)
            {
                if (watchedStage != null)
                    watchedStage.OnStageStateChanged -= StageChanged;
                watchedStage = current;
                if (current != null) current.OnStageStateChanged += StageChanged;
            }
            AdvanceLedger ledger = link.Authority.Ledger;
            // The version works as a change marker; run and attempt ids are stored on every change
            // so the next comparison is against the latest context.
            if (ledger.Version != ledgerVersion)
            {
                AdvanceContext context = ledger.Context;
                bool replacedAttempt = ShouldResetForLedgerChange(
                    ledger.IsRunActive &&
                    ledger.ToRunState().Mode == RunMode.Challenge,
                    ledgerRunId, ledgerAttemptId, context.RunId, context.AttemptId);
                ledgerVersion = ledger.Version;
                ledgerRunId = context.RunId;
                ledgerAttemptId = context.AttemptId;
                if (replacedAttempt) authority.Reset();
            }
            // Pursuit targets from CombatStateHub are refreshed before the tick, and both use the
            // link's authoritative time.
            double now = link.Authority.Now;
            authority.UpdatePursuit(now, CombatStateHub.Pursuits?.Invoke());
            authority.Tick(now);
        }
        /// <summary>
        /// A link can judge combat only when it is the authority and exposes its authority object.
        /// </summary>
        private static bool CanJudge(IAdvanceLink link)
        {
            return link != null && link.IsAuthority && link.Authority != null;
        }
        private void Bind(IAdvanceLink link)
        {
            // Unbinding first releases the previous authority's stage, hub hooks and request
            // handler before anything new is attached.
            Unbind();
            // The link is recorded even when it cannot judge, so Update does not rebind it on
            // every frame.
            boundLink = link;
            if (!CanJudge(link)) return;
            world = new SceneCombatWorld(link);
            authority = new CombatAuthority(
                link.Authority.Ledger,
                world,
                link.SendTo,
                link.Broadcast,
                CombatStateHub.Compose,
                IsMaintenanceActive);
            world.PrepareArrowData();
            authority.WeaponStages = TeamUpgradeService.CurrentWeaponStages;
            authority.Stuns = link.Authority;
            // The hub hooks published here are removed in Unbind only while they still point at
            // this authority.
            CombatStateHub.Players = authority.PlayerRows;
            CombatStateHub.IsPlayerAlive = authority.IsCombatAlive;
            // Snapshotting the ledger version, run and attempt here stops the first Update after
            // binding from treating the existing ledger as a change and resetting the new
            // authority.
            ledgerVersion = link.Authority.Ledger.Version;
            AdvanceContext context = link.Authority.Ledger.Context;
            ledgerRunId = context.RunId;
            ledgerAttemptId = context.AttemptId;
            link.RequestReceived += HandleRequest;
        }
        /// <summary>
        /// Prepares the authority's scene view before late snapshots are applied.
        /// A reward-stage start can arrive before this service's Unity Update.
        /// </summary>
        public static void PrepareStage()
        {
            // Outside play mode there is no service to prepare.
            if (!Application.isPlaying) return;
            Install();
            IAdvanceLink link = AdvanceLink.Current;
            // This is the same rebind rule as Update, applied immediately so the world exists
            // before late snapshots are applied.
            if (!ReferenceEquals(instance.boundLink, link) ||
                CanJudge(link) != (instance.authority != null)) instance.Bind(link);
            instance.world?.PrepareArrowData();
        }
        private void Unbind()
        {
            if (watchedStage != null)
                watchedStage.OnStageStateChanged -= StageChanged;
            watchedStage = null;
            authority?.EndStage();
            // Delegates compare by target and method, so each hub entry is cleared only while it
            // still points at this authority; hooks published by other code stay in place.
            if (authority != null && CombatStateHub.Players ==
                new System.Func<IEnumerable<PlayerCombat>>(authority.PlayerRows))
                CombatStateHub.Players = null;
            if (authority != null && CombatStateHub.IsPlayerAlive ==
                new System.Func<ulong, bool>(authority.IsCombatAlive))
                CombatStateHub.IsPlayerAlive = null;
            // Detaching here keeps a replaced link from delivering requests to a discarded
            // authority.
            if (boundLink != null) boundLink.RequestReceived -= HandleRequest;
            boundLink = null;
            authority = null;
            world = null;
        }
        private void StageChanged(StageStateType state)
        {
            // Any state other than InProgress ends the stage on the authority.
            if (state != StageStateType.InProgress) authority?.EndStage();
            else authority?.BeginStage();
        }
        private void HandleRequest(ulong playerId, Envelope envelope)
        {
            // Only attack requests are handled; other payloads, and any request arriving with no
            // authority, are dropped.
            if (authority == null || envelope == null ||
                envelope.PayloadCase != Envelope.PayloadOneofCase.AttackRequest) return;
            authority.HandleRequest(playerId, envelope.AttackRequest, boundLink.Authority.Now);
        }
    }
}
