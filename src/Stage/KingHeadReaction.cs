/*
 * Detects, on the network authority, whether any live player is standing on the king's head, turns
 * that contact into mood loss through a pressure accumulator, and keeps a feedback record of
 * attempt, contact count and mood loss that is published to replicated stage state and read back
 * on clients. LateUpdate samples contact first, then calls the king's TickDecayingMood with itself
 * as the source. KingManager then calls CalculateMoodLoss and CommitMoodLoss during that tick, so
 * standingOnHead must be set before the tick. Non-authorities never compute loss. Every feedback
 * path passes through feedbackReader before OnHeadFeedbackChanged is raised.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Order 30 runs this after KingManager (order -10) within each frame phase.
    /// </summary>
    [DefaultExecutionOrder(30)]
    public sealed class KingHeadReaction : MonoBehaviour
    {
        /// <summary>
        /// Accumulates contact over time and converts it into mood loss in Tick. ResetPressure
        /// clears it.
        /// </summary>
        readonly KingHeadPressure pressure = new KingHeadPressure();
        readonly List<PlayerExecutionState> players = new List<PlayerExecutionState>();

        /// <summary>
        /// Per-player movement and animator lookups. RefreshReferences rebuilds it, and Grounded
        /// patches entries that are missing or null.
        /// </summary>
        readonly Dictionary<PlayerExecutionState, (PlayerMovement movement, PlayerLocomotionAnimator animator)> components =
            new Dictionary<PlayerExecutionState, (PlayerMovement, PlayerLocomotionAnimator)>();

        private KingManager king;
        private StageManager stage;
        /// <summary>
        /// Unscaled time at which RefreshReferences next runs, so scene searches happen every 0.5 s
        /// rather than every frame.
        /// </summary>
        private float nextLookup;
        private bool standingOnHead;
        /// <summary>
        /// The previous tick's contact state, so ContactCount grows only on the frame contact
        /// begins.
        /// </summary>
        private bool previousContact;
        /// <summary>
        /// False until the first ResetAttempt, which keeps the current attempt number instead of
        /// incrementing it.
        /// </summary>
        private bool attemptStarted;
        /// <summary>
        /// Ensures the attempt number is seeded from replicated state at most once per enable.
        /// </summary>
        private bool networkAttemptSeeded;
        private bool boundAsAuthority;
        private IStageNetworkState boundNetworkState;
        /// <summary>
        /// Only authority code mutates this. It starts at attempt 1 with zero contacts and zero
        /// loss.
        /// </summary>
        private KingHeadFeedbackState authoritativeFeedback = new KingHeadFeedbackState(1, 0, 0);
        private readonly KingHeadFeedbackReader feedbackReader = new KingHeadFeedbackReader();
        public event System.Action<KingHeadLossFeedback> OnHeadFeedbackChanged;
        public KingHeadFeedbackState Feedback => feedbackReader.Current;
        public bool FeedbackAvailable => feedbackReader.HasBaseline;


        private void OnEnable()
        {
            // Binds the king before the network state, so the first published feedback follows an
            // established king binding.
            RefreshReferences();
            ResetPressure();
            TryBindNetworkState();
        }

        private void OnDisable()
        {
            // Unsubscribes from OnKingReset and unbinds from the king, so the king falls back to
            // ticking mood in its own LateUpdate.
            BindKing(null);
            UnbindNetworkState();
            feedbackReader.Reset();
            ResetPressure();
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;

            TryBindNetworkState();
            // Refresh is throttled on unscaled time, so pausing or time scaling does not stall the
            // searches.
            if (Time.unscaledTime >= nextLookup)
            {
                nextLookup = Time.unscaledTime + 0.5f;
                RefreshReferences();
            }
            // While no loss can apply, the pressure is cleared but the king is still ticked
            // through this source, because KingManager skips its own tick while this component is
            // active.
            if (!CanApplyLoss)
            {
                ResetPressure();
                king?.TickDecayingMood(SimulationTime.deltaTime, this);
                return;
            }

            // Contact is recomputed from scratch each frame. A single qualifying player is enough,
            // so the loop stops at the first one.
            standingOnHead = false;
            foreach (PlayerExecutionState player in players)
            {
                if (player == null || !player.gameObject.activeInHierarchy || player.IsExecuted) continue;
                bool grounded = Grounded(player);
                // Converts the position into this transform's local space, so the config's contact
                // volume is measured relative to the head.
                Vector3 point = transform.InverseTransformPoint(player.transform.position);
                if (!KingHeadPressureConfig.Current.Contains(point, grounded)) continue;
                standingOnHead = true; break;
            }
            // CanApplyLoss has already confirmed that king is not null here.
            king.TickDecayingMood(SimulationTime.deltaTime, this);
        }

        /// <summary>
        /// Loss applies only on the authority, with a bound king whose mood is still above zero and
        /// a stage in progress. Once mood reaches 0, pressure stops accumulating.
        /// </summary>
        private bool CanApplyLoss =>
            isActiveAndEnabled && NetworkAuthority.IsAuthority &&
            king != null && king.CurrentMood > 0f &&
            stage != null && stage.CurrentState == StageStateType.InProgress;

        private void RefreshReferences()
        {
            if (king == null) BindKing(SceneObjects<KingManager>.FindAny());
            if (stage == null) stage = SceneObjects<StageManager>.FindAny();
            SceneObjects<PlayerExecutionState>.CopyActiveTo(players);

            components.Clear();
            foreach (PlayerExecutionState player in players)
                components.Add(player, (player.GetComponent<PlayerMovement>(), player.GetComponent<PlayerLocomotionAnimator>()));
        }

        private bool Grounded(PlayerExecutionState player)
        {
            // A player missing from the cache yields a default tuple with both fields null. Both
            // components are then fetched and stored back.
            components.TryGetValue(player, out var cached);
            if (cached.movement == null) cached.movement = player.GetComponent<PlayerMovement>();
            if (cached.animator == null) cached.animator = player.GetComponent<PlayerLocomotionAnimator>();
            components[player] = cached;

            // An active PlayerMovement is preferred: the player counts as grounded only when not
            // moving upward, so rising through the head during a jump does not count. Otherwise
            // the animator's flag is used. With neither component, the result is false.
            return cached.movement != null && cached.movement.isActiveAndEnabled
                ? cached.movement.IsGrounded && cached.movement.VerticalVelocity <= 0f
                : cached.animator != null && cached.animator.AnimatorGrounded;
        }

        /// <summary>
        /// Does nothing when rebinding the same king. Otherwise it moves the reset subscription and
        /// the head-reaction registration from the old king to the new one.
        /// </summary>
        private void BindKing(KingManager manager)
        {
            if (king == manager) return;
            if (king != null)
            {
                king.OnKingReset -= ResetAttempt;
                king.UnbindHeadReaction(this);
            }

            king = manager;
            if (king == null) return;
            king.BindHeadReaction(this);
            king.OnKingReset += ResetAttempt;
        }

        /// <summary>
        /// Called by KingManager.TickMoodDecay. Contacts are counted on rising edges and saturate
        /// at uint.MaxValue. For example, a contact sequence of false, true, true, false, true adds
        /// 2.
        /// </summary>
        public float CalculateMoodLoss(float deltaTime)
        {
            if (!CanApplyLoss)
            {
                ResetPressure();
                return 0f;
            }

            if (standingOnHead && !previousContact && authoritativeFeedback.ContactCount < uint.MaxValue)
                authoritativeFeedback.ContactCount++;
            previousContact = standingOnHead;
            return pressure.Tick(standingOnHead, deltaTime);
        }

        /// <summary>
        /// Receives only the part of the head loss that the king's mood could still absorb after
        /// base decay. It publishes on every call, even when the loss is zero.
        /// </summary>
        internal void CommitMoodLoss(float loss)
        {
            if (!NetworkAuthority.IsAuthority) return;
            if (loss > 0f) authoritativeFeedback.MoodLoss += loss;
            PublishFeedback();
        }

        /// <summary>
        /// Runs on the king's OnKingReset. The first reset keeps the current attempt (1, or the
        /// seeded value), and later resets add 1. Contact count and loss are zeroed either way.
        /// </summary>
        private void ResetAttempt()
        {
            if (!NetworkAuthority.IsAuthority) return;
            ResetPressure();
            uint attempt = authoritativeFeedback.Attempt;
            if (attemptStarted && attempt < uint.MaxValue) attempt++;
            attemptStarted = true;
            authoritativeFeedback = new KingHeadFeedbackState(attempt, 0, 0);
            PublishFeedback();
        }

        /// <summary>
        /// Rebinds only when the replication object or this peer's authority role changes.
        /// Resetting the reader makes the next read act as a fresh baseline.
        /// </summary>
        private void TryBindNetworkState()
        {
            IStageNetworkState state = StageReplication.Current;
            bool authority = NetworkAuthority.IsAuthority;
            if (ReferenceEquals(state, boundNetworkState) && authority == boundAsAuthority) return;

            UnbindNetworkState();
            boundNetworkState = state;
            boundAsAuthority = authority;
            feedbackReader.Reset();
            if (state != null) state.OnKingHeadFeedbackReplicated += HandleReplicatedFeedback;

            if (authority)
            {
                // A new authority continues numbering past what clients have already seen. For
                // example, replicated attempt 3 with local attempt 1 becomes 4, saturating at
                // uint.MaxValue.
                if (state != null && !networkAttemptSeeded)
                {
                    if (state.KingHeadFeedbackAvailable &&
                        state.KingHeadFeedback.Attempt >= authoritativeFeedback.Attempt)
                        authoritativeFeedback.Attempt =
                            state.KingHeadFeedback.Attempt < uint.MaxValue
                            ? state.KingHeadFeedback.Attempt + 1u : uint.MaxValue;
                    networkAttemptSeeded = true;
                }
                PublishFeedback();
            }
            else if (state != null && state.KingHeadFeedbackAvailable)
                ReadFeedback(state.KingHeadFeedback);
        }

        private void UnbindNetworkState()
        {
            if (boundNetworkState != null)
                boundNetworkState.OnKingHeadFeedbackReplicated -= HandleReplicatedFeedback;
            boundNetworkState = null;
            boundAsAuthority = false;
        }

        /// <summary>
        /// Pushes the state to the network when bound, then reads it locally, so the authority
        /// raises the same events that clients do.
        /// </summary>
        private void PublishFeedback()
        {
            boundNetworkState?.PublishKingHeadFeedback(authoritativeFeedback);
            ReadFeedback(authoritativeFeedback);
        }

        /// <summary>
        /// The authority ignores echoes of its own feedback. When replicated feedback is
        /// unavailable, clients clear the reader and raise a KingHeadLossFeedback built from
        /// default state with both flags true.
        /// </summary>
        private void HandleReplicatedFeedback(KingHeadFeedbackState sample)
        {
            if (NetworkAuthority.IsAuthority) return;
            if (boundNetworkState == null || !boundNetworkState.KingHeadFeedbackAvailable)
            {
                feedbackReader.Reset();
                OnHeadFeedbackChanged?.Invoke(new KingHeadLossFeedback(default, 0, 0, true, true));
                return;
            }
            ReadFeedback(sample);
        }

        /// <summary>
        /// The reader decides whether a sample produces an event. Samples it rejects raise nothing.
        /// </summary>
        private void ReadFeedback(KingHeadFeedbackState sample)
        {
            if (feedbackReader.TryRead(sample, out KingHeadLossFeedback feedback))
                OnHeadFeedbackChanged?.Invoke(feedback);
        }

        /// <summary>
        /// Also called by KingManager.ResetForNewAttempt before mood is restored.
        /// </summary>
        public void ResetPressure()
        {
            pressure.Reset();
            standingOnHead = false;
            previousContact = false;
        }
    }
}
