/*
 * Keeps one revive cart either attached behind the train and active, or detached and inactive,
 * depending on player count and whether the run is a challenge run. Resolve finds the cart and its
 * follower, records the original front and gap once, and subscribes to roster join and leave
 * events. ResolveStage binds one StageManager, retrying at most once per second, and freezes the
 * player count when the stage is outside Prepare. Start, OnEnable, Update, roster events and stage
 * events all funnel into Apply, which attaches or detaches only when the current state differs
 * from ShouldBePresent. OnDisable drops every subscription so a later enable can bind again.
 */
using UnityEngine;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Stage;

namespace CallaDex.Cart
{
    /// <summary>
    /// 인원에 따라 소생 수레를 열차 뒤에 붙이거나 떼어 둔다. 만들어진 수레는 계속 있고,
    /// 열차에 연결됐는지만 바뀐다. 시도가 준비 단계를 벗어나면 그때의 인원을 굳혀 쓴다.
    /// </summary>
    [DisallowMultipleComponent]
    public class ReviveCartPresence : MonoBehaviour
    {
        /// <summary>
        /// PresentFor clamps this to at least 1 anyway, so the attribute and the clamp agree.
        /// </summary>
        [SerializeField]
        [Min(1)]
        [Tooltip("이 인원 이상일 때만 소생 수레가 열차에 있다. 단독 리허설은 1.")]
        private int minimumPlayers = 2;

        /// <summary>
        /// When left empty, PlayerSessionManager.Resolve() is asked again on every Resolve call, so
        /// a session that appears later is still picked up.
        /// </summary>
        [Tooltip("비우면 씬에서 찾는다.")]
        [SerializeField]
        private PlayerSessionManager playerSessionManager;

        [SerializeField]
        private ReviveCart reviveCart;

        /// <summary>
        /// Kept apart from the serialized field so Resolve can spot a change of session and
        /// unsubscribe the old one before subscribing the new one.
        /// </summary>
        private PlayerSessionManager        boundSession;
        private CartTrainFollower           follower;
        /// <summary>
        /// Captured once, on the first Resolve that finds a front, and used to reattach after
        /// Detach has cleared follower.Front.
        /// </summary>
        private Transform                   originalFront;
        private float                       originalGap;
        /// <summary>
        /// Set only after the cart, its follower and a non-null follower.Front are all found; Apply
        /// does nothing until then.
        /// </summary>
        private bool                        initialized;

        /// <summary>판정이 참조하는 시도.</summary>
        private StageManager boundStage;
        /// <summary>준비 단계를 벗어난 시도에서 굳힌 인원. 값이 없으면 실시간 인원을 쓴다.</summary>
        private int? fixedPlayers;
        /// <summary>시도를 다시 찾는 때(Time.unscaledTime 기준).</summary>
        private float nextStageLookup;

        /// <summary>
        /// 소생 수레가 활성화되어 열차에 연결돼 있는가.
        /// </summary>
        public bool IsPresent
        {
            get
            {
                // An active cart that is not linked to a front counts as absent, and so does a
                // linked but inactive one.
                return reviveCart != null
                    && reviveCart.gameObject.activeSelf
                    && follower != null
                    && follower.Front != null;
            }
        }

        private void Start()
        {
            // Resolve must run before Apply, because Apply returns early until initialized is set.
            // ResolveStage runs first so the first decision already uses a frozen count.
            Resolve();
            ResolveStage();
            Apply();
        }

        private void OnEnable()
        {
            // On the first enable Start has not run yet, so nothing happens here. On a re-enable
            // the subscriptions dropped in OnDisable are restored.
            if (initialized)
            {
                Resolve();
                ResolveStage();
                Apply();
            }
        }

        private void Update()
        {
            // While the simulation is paused, no late binding or stage lookup happens.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            // The non-short-circuit | makes both calls run every frame; with || a true Resolve
            // would skip the stage lookup. Apply runs only when something was newly bound, because
            // later changes arrive through events.
            if (Resolve() | ResolveStage())
            {
                Apply();
            }
        }

        /// <summary>
        /// 묶인 시도가 없으면 1초마다 시도를 찾아 상태 변화를 구독한다. 새로 묶었으면 참을 돌려준다.
        /// </summary>
        private bool ResolveStage()
        {
            // Stops lookups once a stage is bound, and throttles the scene search when none
            // exists.
            if (boundStage != null || Time.unscaledTime < nextStageLookup)
            {
                return false;
            }

            nextStageLookup = Time.unscaledTime + 1f;

            StageManager stage = FindAnyObjectByType<StageManager>();
            if (stage == null)
            {
                return false;
            }

            boundStage = stage;
            boundStage.OnStageStateChanged += HandleStageState;
            // For example, a stage already InProgress with 3 live players freezes 3 here, while a
            // stage in Prepare leaves the value null.
            fixedPlayers = FixedPlayersAfter(boundStage.CurrentState, null, LivePlayers);
            return true;
        }

        private void HandleStageState(StageStateType state)
        {
            // Passing the current value keeps an earlier freeze across later non-Prepare states.
            // For example, a count frozen at 3 stays 3 after a player leaves and the state changes
            // again, until the stage returns to Prepare.
            fixedPlayers = FixedPlayersAfter(state, fixedPlayers, LivePlayers);
            Apply();
        }

        private void UnbindStage()
        {
            if (boundStage != null)
            {
                boundStage.OnStageStateChanged -= HandleStageState;
            }

            boundStage = null;
            fixedPlayers = null;
            // A zero lookup time lets the next ResolveStage after a re-enable search at once.
            nextStageLookup = 0f;
        }

        private bool ShouldBePresent()
        {
            return PresentFor(LivePlayers, fixedPlayers, minimumPlayers, AdvanceLink.Session.IsChallengeRun);
        }

        private int LivePlayers
        {
            get
            {
                // Without a session the count is 1, so with the default minimum of 2 the cart
                // stays away.
                return boundSession != null ? boundSession.Players.Count : 1;
            }
        }

        /// <summary>
        /// 도전 회차에서는 수레를 두지 않는다. 그 밖에는 굳힌 인원(없으면 실시간 인원)이 문턱 이상일 때만 둔다.
        /// </summary>
        public static bool PresentFor(int livePlayers, int? fixedPlayers, int minimumPlayers, bool challengeRun)
        {
            // For example, 1 live player with a frozen 2 and a minimum of 2 gives true. A minimum
            // of 0 is treated as 1.
            return !challengeRun
                && fixedPlayers.GetValueOrDefault(livePlayers) >= Mathf.Max(1, minimumPlayers);
        }

        /// <summary>
        /// 준비 단계가 아니면 이미 굳힌 인원(없으면 실시간 인원)을 굳히고, 준비 단계면 비운다.
        /// </summary>
        public static int? FixedPlayersAfter(StageStateType state, int? fixedPlayers, int livePlayers)
        {
            // A count frozen earlier is kept; the live count is used only when nothing was frozen
            // yet.
            return state != StageStateType.Prepare ? fixedPlayers.GetValueOrDefault(livePlayers) : (int?)null;
        }

        private void Apply()
        {
            // originalFront can become null if that object is destroyed; Apply then does nothing.
            if (!initialized || originalFront == null)
            {
                return;
            }

            if (ShouldBePresent())
            {
                // Already active and attached, so it returns before reaching InvalidateCartOrder.
                if (IsPresent)
                {
                    return;
                }

                // The cart is placed before it is activated, at gap units along the front's
                // backward direction. For example, a gap of 3 puts it 3 units behind the front,
                // with the front's rotation.
                reviveCart.transform.SetPositionAndRotation(
                    originalFront.position - originalFront.forward * originalGap,
                    originalFront.rotation);
                follower.AttachBehind(originalFront, originalGap);
                reviveCart.gameObject.SetActive(true);
            }
            else
            {
                // Already inactive and detached, so there is nothing to undo and no order
                // invalidation.
                if (!reviveCart.gameObject.activeSelf && follower.Front == null)
                {
                    return;
                }

                // Only the authority removes the held body from RevivalCartManager, keyed by the
                // corpse's player id, before the cart is emptied.
                if (NetworkAuthority.IsAuthority && reviveCart.HeldCorpse != null)
                {
                    FindAnyObjectByType<RevivalCartManager>()?.RemoveBody(
                        reviveCart.HeldCorpse.ExecutionState.PlayerId);
                }

                // PrepareForMaintenance runs while the cart is still active and attached, before
                // Detach and deactivation.
                reviveCart.PrepareForMaintenance();
                follower.Detach();
                reviveCart.gameObject.SetActive(false);
            }

            // Reached only after a real attach or detach, so cart order is refreshed once per
            // change.
            CartNetworkState.Instance?.InvalidateCartOrder();
        }

        private void OnDisable()
        {
            // Both unbind steps clear their fields, so the next enable binds from scratch.
            Unbind();
            UnbindStage();
        }

        private void Unbind()
        {
            if (boundSession != null)
            {
                boundSession.OnPlayerJoined -= HandleRosterChanged;
                boundSession.OnPlayerLeft -= HandleRosterChanged;
            }
            boundSession = null;
        }

        private void HandleRosterChanged(PlayerInfo _)
        {
            Apply();
        }

        private bool Resolve()
        {
            bool setupChanged = false;

            if (reviveCart == null)
            {
                // Includes inactive children, because a detached cart is kept inactive.
                reviveCart = GetComponentInChildren<ReviveCart>(true);
            }

            if (reviveCart == null)
            {
                return false;
            }

            if (!initialized)
            {
                follower = reviveCart.GetComponent<CartTrainFollower>();
                // With no front yet this returns false and is retried on later frames; initialized
                // stays false until a front exists.
                if (follower == null || follower.Front == null)
                {
                    return false;
                }

                originalFront = follower.Front;
                // If the follower reports no gap (at or below Epsilon), the current distance
                // between the cart and the front is used instead.
                originalGap = follower.GapToFront > Mathf.Epsilon
                    ? follower.GapToFront
                    : Vector3.Distance(reviveCart.transform.position, originalFront.position);
                initialized = true;
                setupChanged = true;
            }

            PlayerSessionManager session = playerSessionManager != null
                ? playerSessionManager
                : PlayerSessionManager.Resolve();

            // Covers a session that appears, changes or disappears. Unbind clears the old handlers
            // first so no handler is ever subscribed twice.
            if (boundSession != session)
            {
                Unbind();
                boundSession = session;

                if (boundSession != null)
                {
                    boundSession.OnPlayerJoined += HandleRosterChanged;
                    boundSession.OnPlayerLeft += HandleRosterChanged;
                }

                setupChanged = true;
            }

            return setupChanged;
        }
    }
}
