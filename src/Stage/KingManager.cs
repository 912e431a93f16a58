/*
 * Holds the king's mood on the network authority and replicates it to clients. Each tick subtracts
 * three losses: base decay (from config or an override, scaled by player count and cart upgrades),
 * head-standing loss from KingHeadReaction, and enemy loss from the advance authority and
 * MammothEncounter. SetMood clamps the result to [0, MaxMood] and publishes it. Clients change
 * mood only through HandleMoodReplicated, which briefly permits SetMood. Ticking runs from this
 * component's LateUpdate, or from a bound and active KingHeadReaction calling TickDecayingMood, so
 * decay is applied once per frame. SetDecaying gates all decay.
 */
using System;
using CallaDex.Boss;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Order -10 runs this before KingHeadReaction (order 30) within each frame phase.
    /// </summary>
    [DefaultExecutionOrder(-10)]
    public class KingManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private KingConfig config;
        [Header("Scene overrides")]
        [Tooltip("음수면 공통 설정 사용. 발표 시연의 시작 기분만 별도로 지정한다.")]
        [SerializeField] private float initialMoodOverride = -1f;
        [Tooltip("음수면 공통 인원별 감소율 사용. 지정하면 인원수와 무관한 초당 감소량이다.")]
        [SerializeField] private float moodDecayOverride = -1f;

        [Header("Runtime")]
        [Tooltip("현재 기분. 스테이지 시작 시 KingConfig 의 최대치에서 출발한다 — 인스펙터에서 고쳐도 덮어써진다.")]
        [SerializeField] private float currentMood;

        private CartUpgradeManager upgrades;
        private PlayerSessionManager playerSession;
        private KingHeadReaction headReaction;
        private bool isDecaying;
        private bool moodDepletedNotified;
        private IStageNetworkState boundNetworkState;
        private bool boundAsAuthority;
        private bool applyingReplicatedMood;
        /// <summary>
        /// The -1 sentinel makes the first replicated sample count as a change of maximum.
        /// </summary>
        private float lastReplicatedMaxMood = -1f;

        /// <summary>
        /// The advance-authority part counts as 0 when no authority is linked. The MammothEncounter
        /// loss is always added.
        /// </summary>
        private float AdvanceEnemyMoodLoss()
        {
            AdvanceAuthority authority = AdvanceLink.Current.Authority;
            return (authority?.AdvanceKingExplosionMood(authority.Now) ?? 0f) +
                   MammothEncounter.TakeKingMoodLoss();
        }

        /// <summary>
        /// Returns false unless this peer is the authority, the component is enabled, mood is
        /// decaying, and an advance authority exists.
        /// </summary>
        public bool TryBeginKingExplosion(AdvanceContext context, ulong explosionId, double explodedAt)
        {
            if (!HasAuthority || !isActiveAndEnabled || !isDecaying) return false;
            return AdvanceLink.Current.Authority?.BeginKingExplosionMood(
                context, explosionId, explodedAt) ?? false;
        }

        public void CompleteEnemyMood()
        {
            if (!HasAuthority || !isActiveAndEnabled || !isDecaying) return;
            float enemyLoss = AdvanceEnemyMoodLoss();
            if (enemyLoss > 0f) ApplyMoodDelta(-enemyLoss);
        }

        public void ConfirmRoyalExecution()
        {
            if (HasAuthority) EndEnemyMoodEffects("royal_execution");
        }

        /// <summary>
        /// The third argument is true for every reason except "royal_execution".
        /// </summary>
        private void EndEnemyMoodEffects(string reason)
        {
            AdvanceAuthority authority = AdvanceLink.Current.Authority;
            authority?.CancelKingExplosionMood(authority.Now, reason, reason != "royal_execution");
        }

        /// <summary>
        /// For example, an override of 150 with a MaxMood of 100 gives 100, and an override of -1
        /// gives 100.
        /// </summary>
        public float InitialMood =>
            initialMoodOverride >= 0f ? Mathf.Min(initialMoodOverride, MaxMood) : MaxMood;

        public float MaxMood
        {
            // 서버는 config.asset.MaxMood 를 그대로 읽는다. Start 순서와 무관.
            get => HasAuthority || boundNetworkState == null ? (config != null ? config.MaxMood : 100f) : boundNetworkState.KingMaxMood;
        }

        public float CurrentMood => currentMood;
        /// <summary>
        /// Returns 0 instead of dividing when MaxMood is 0 or less.
        /// </summary>
        public float MoodRatio => MaxMood > 0f ? Mathf.Clamp01(currentMood / MaxMood) : 0f;
        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        public event Action<float> OnMoodChanged;
        public event Action OnMoodDepleted;
        public event Action OnKingArrived;
        public event Action OnOverturnRisk;
        public event Action OnKingReset;
        public KingHeadReaction HeadReaction => headReaction;

        public void BindUpgrades(CartUpgradeManager cartUpgrades)
        {
            upgrades = cartUpgrades;
        }

        public void BindPlayerSession(PlayerSessionManager session)
        {
            playerSession = session;
        }

        public void BindHeadReaction(KingHeadReaction reaction)
        {
            headReaction = reaction;
        }

        public void UnbindHeadReaction(KingHeadReaction reaction)
        {
            if (headReaction == reaction) headReaction = null;
        }

        private void Awake()
        {
            SceneObjects<KingManager>.Register(this);
            // On a client, SetMood returns early here, so mood keeps its serialized value until
            // the first replicated sample arrives.
            SetMood(InitialMood);
        }

        private void OnEnable()
        {
            TryBindNetworkState();
            if (config == null)
                Debug.LogWarning($"{nameof(KingManager)}: KingConfig 가 연결되지 않아 코드 기본값(최대치 {100f}, " +
                                 $"초당 감소 {1f})으로 동작한다. 밸런싱 값이 반영되지 않는다.", this);
        }

        public void SetDecaying(bool active)
        {
            // Turning decay off on the authority also ends enemy mood effects with the reason
            // "segment_ended".
            if (!active && isDecaying && HasAuthority) EndEnemyMoodEffects("segment_ended");
            isDecaying = active;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            TryBindNetworkState();
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            // An active head reaction drives ticking through TickDecayingMood instead, which
            // prevents decay from being applied twice in one frame.
            if (headReaction != null && headReaction.isActiveAndEnabled) return;
            TickDecayingMood(SimulationTime.deltaTime);
        }

        internal void TickDecayingMood(float deltaTime, KingHeadReaction source = null)
        {
            if (!isActiveAndEnabled || !HasAuthority || !isDecaying) return;
            // Only the currently bound head reaction may drive a tick.
            if (source != null && source != headReaction) return;
            TickMoodDecay(deltaTime);
        }

        private void OnDisable()
        {
            UnbindNetworkState();
        }

        private void OnDestroy()
        {
            SceneObjects<KingManager>.Unregister(this);
            UnbindNetworkState();
        }

        private void UnbindNetworkState()
        {
            if (boundNetworkState == null) return;
            boundNetworkState.OnKingMoodReplicated -= HandleMoodReplicated;
            boundNetworkState = null;
            lastReplicatedMaxMood = -1f;
        }

        private void TryBindNetworkState()
        {
            IStageNetworkState state = StageReplication.Current;
            bool authority = HasAuthority;
            if (ReferenceEquals(state, boundNetworkState) && boundAsAuthority == authority) return;

            UnbindNetworkState();
            boundAsAuthority = authority;
            if (state == null) return;
            boundNetworkState = state;
            boundNetworkState.OnKingMoodReplicated += HandleMoodReplicated;
            // The authority pushes its current value. A client adopts the present replicated mood
            // immediately.
            if (authority) boundNetworkState.PublishKingMood(currentMood, MaxMood);
            else HandleMoodReplicated(state.KingMood);
        }

        private void HandleMoodReplicated(float mood)
        {
            if (HasAuthority) return;
            // When the maximum changes but the mood number does not, SetMood raises nothing, so
            // OnMoodChanged is raised here to let listeners recompute the ratio. For example, mood
            // 50 with the maximum going from 100 to 200 moves the ratio from 0.5 to 0.25.
            bool maxChanged = lastReplicatedMaxMood != MaxMood;
            lastReplicatedMaxMood = MaxMood;
            float before = currentMood;
            applyingReplicatedMood = true;
            // The finally block closes the client write window even if a listener throws.
            try { SetMood(mood); }
            finally { applyingReplicatedMood = false; }
            if (maxChanged && before == currentMood) OnMoodChanged?.Invoke(currentMood);
        }

        public void TickMoodDecay(float deltaTime)
        {
            if (!HasAuthority || deltaTime <= 0f) return;
            float headLoss = headReaction != null ? headReaction.CalculateMoodLoss(deltaTime) : 0f;
            float baseLoss = Mathf.Max(0f, CalculateMoodDecay(deltaTime));
            float enemyLoss = AdvanceEnemyMoodLoss();
            // Only the part of the head loss that remains after base decay is reported. For
            // example, mood 10, base loss 4 and head loss 8 commits min(8, 6) = 6. The full delta
            // of -(4 + 8 + enemy) still clamps mood at 0.
            float representedHeadLoss = Mathf.Min(headLoss,
                Mathf.Max(0f, currentMood - baseLoss));
            headReaction?.CommitMoodLoss(representedHeadLoss);
            ApplyMoodDelta(-(baseLoss + headLoss + enemyLoss));
        }

        public float CalculateMoodDecay(float deltaTime)
        {
            // An override is a fixed rate per second regardless of player count. Otherwise the
            // config rate for the member count is used, with 1 member when no session resolves and
            // 1 per second without a config, and upgrades then adjust it.
            if (deltaTime <= 0f) return 0f;
            if (moodDecayOverride >= 0f) return moodDecayOverride * deltaTime;

            if (playerSession == null) playerSession = PlayerSessionManager.Resolve();
            int memberCount = playerSession != null ? playerSession.Players.Count : 1;
            float decay = (config != null ? config.GetMoodDecayFor(memberCount) : 1f) * deltaTime;
            if (upgrades != null) decay = upgrades.GetEffectiveValue(CartUpgradeEffect.MoodDecayRate, decay);
            return decay;
        }

        /// <summary>값을 저장하고 OnMoodChanged 로 알린다.</summary>
        public void SetMood(float value)
        {
            if (!HasAuthority && !applyingReplicatedMood) return;
            // Clamping means repeated losses at 0 produce no change and no extra publish.
            float clamped = Mathf.Clamp(value, 0f, MaxMood);
            bool changed = clamped != currentMood;
            currentMood = clamped;

            if (changed)
            {
                OnMoodChanged?.Invoke(currentMood);
                if (HasAuthority && boundNetworkState != null) boundNetworkState.PublishKingMood(currentMood, MaxMood);
            }

            // Depletion is latched: OnMoodDepleted fires once, on the authority, when mood reaches
            // 0. The latch re-arms only after mood rises above 0 again.
            if (currentMood > 0f)
            {
                moodDepletedNotified = false;
                return;
            }

            if (!moodDepletedNotified && HasAuthority)
            {
                moodDepletedNotified = true;
                OnMoodDepleted?.Invoke();
            }
        }

        public void ApplyMoodDelta(float delta)
        {
            SetMood(currentMood + delta);
        }

        public void ResetMoodToFull()
        {
            SetMood(MaxMood);
        }

        /// <summary>플레이어 1명 처형 후, 남은 동료들이 왕을 지키는 덕에 기분이 회복된다.</summary>
        public void RecoverAfterExecution()
        {
            // Sets an absolute value rather than adding one. The fallback of 50 is still clamped
            // to MaxMood.
            SetMood(config != null ? config.MoodAfterExecution : 50f);
        }

        public void ResetForNewAttempt()
        {
            // Head pressure is cleared and mood restored before OnKingReset, so the head
            // reaction's attempt reset runs against the restored mood.
            headReaction?.ResetPressure();
            SetMood(InitialMood);
            OnKingReset?.Invoke();
        }

        public void NotifyArrivedAtDestination()
        {
            OnKingArrived?.Invoke();
        }

        public void NotifyOverturnRisk()
        {
            OnOverturnRisk?.Invoke();
        }
    }
}
