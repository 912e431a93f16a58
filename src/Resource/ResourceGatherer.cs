/*
 * Runs a player's hold-to-gather loop on ResourceNodes. Hold state is set by TryStartGather or
 * TryBeginWork. Tick, driven from Update while simulation time advances, refreshes the aimed node
 * from InteractionDetector, starts it through ResourceGatherRules and BeginGather, then buffers
 * work scaled by GatherSpeedMultiplier and the node's GatherDuration. Once MinimumHoldSeconds have
 * passed, buffered work goes to ResourceNode.Hit inside the applyingWork flag, so
 * HandleGatherCompleted reacts only to completions this component caused. On completion the
 * authority rolls an instant harvest, builds the yield, passes it to listeners and the receiver,
 * and publishes the node count, while a client only requests the gather. Changing tool or target,
 * or losing the ability to work, cancels progress; EndWork suspends it so it decays.
 */
using System;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 플레이어가 자원 노드를 채집하는 컴포넌트.
    /// 조준은 InteractionDetector 결과를 이 컴포넌트가 읽는다.
    /// 자원은 채집 완료 시 GatherYield 이벤트로만 산출하며, 받는 쪽은 인터페이스로 주입된다.
    /// </summary>
    [RequireComponent(typeof(PlayerWorkInput))]
    public class ResourceGatherer : MonoBehaviour, IInteractionHandler
    {
        [Tooltip("비우면 GameManager.Instance.Input을 쓴다. Sandbox 씬에서는 씬의 InputManager를 직접 연결한다.")]
        [SerializeField] private InputManager inputManager;

        /// <summary>
        /// Used only if it implements IGatherYieldReceiver; otherwise a component on this object is
        /// looked up.
        /// </summary>
        [Tooltip("산출물을 받을 대상. 비우면 같은 오브젝트에서 찾는다. 끝내 없으면 산출물은 버려진다.")]
        [SerializeField] private MonoBehaviour yieldReceiverBehaviour;

        /// <summary>채집 사거리.</summary>
        [SerializeField, Min(0f)] private float gatherRange = ResourceGatherRules.DefaultGatherRange;

        /// <summary>
        /// May be null, in which case the target changes only through SetTarget.
        /// </summary>
        private InteractionDetector detector;
        private ResourceNode target;
        /// <summary>
        /// The node this gatherer has begun and is subscribed to; it differs from target, which is
        /// only what is aimed at.
        /// </summary>
        private ResourceNode activeNode;
        /// <summary>
        /// Set by TryStartGather and TryBeginWork, and cleared by EndWork, OnDisable and whenever
        /// CanWork fails.
        /// </summary>
        private bool holdingInteract;
        private float heldSeconds;
        /// <summary>
        /// Work is buffered until this much hold time has passed. A tap shorter than 0.3 s that
        /// ends in EndWork resets the buffer, so it applies nothing.
        /// </summary>
        private const float MinimumHoldSeconds = 0.3f;
        /// <summary>
        /// Normalized progress not yet given to the node. Progress includes it so that the UI shows
        /// buffered work.
        /// </summary>
        private float pendingWork;
        private ToolType heldTool;
        /// <summary>
        /// True only while Hit runs, so that completions triggered by others are ignored.
        /// </summary>
        private bool applyingWork;

        public ResourceNode Target => target;
        public GatherBlockReason LastBlockReason { get; private set; }
        /// <summary>
        /// Also requires the node itself to be Gathering; a completion clears the node's gathering
        /// flag, making this false.
        /// </summary>
        public bool IsGathering => activeNode != null && activeNode.State == ResourceNodeState.Gathering;
        /// <summary>
        /// For example, node progress 0.9 plus pending 0.2 clamps to 1.
        /// </summary>
        public float Progress => IsGathering ? Mathf.Clamp01(activeNode.GatherProgress + pendingWork) : 0f;

        public bool IsWorking => holdingInteract && HeldTool != ToolType.None && CanWork();

        public WorkPriority Priority => WorkPriority.Gather;

        public ToolType HeldTool
        {
            get => heldTool;
            set
            {
                // Cancels the current gather before the swap, so a gather never continues with a
                // different tool.
                if (heldTool == value)
                {
                    return;
                }
                StopGather();
                heldTool = value;
                OnHeldToolChanged?.Invoke(heldTool);
            }
        }

        /// <summary>
        /// For example, a base of 1.5 and a tool factor of 2 give 3.
        /// </summary>
        public float GatherSpeedMultiplier => BaseGatherSpeedMultiplier * GatherUpgradeRules.SpeedFor(HeldTool);

        /// <summary>
        /// 연장 종류 보정 없는 기본 배율.
        /// </summary>
        public float BaseGatherSpeedMultiplier { get; set; } = 1f;

        /// <summary>채집을 시작했을 때.</summary>
        public event Action<ResourceNode> OnGatherStarted;

        /// <summary>채집이 멈췄을 때.</summary>
        public event Action<ResourceNode> OnGatherStopped;

        /// <summary>채집이 거절된 사유가 바뀔 때.</summary>
        public event Action<ResourceNode, GatherBlockReason> OnGatherRejected;

        public event Action<ToolType> OnHeldToolChanged;
        public event Action<GatherYield> OnYieldProduced;

        /// <summary>
        /// 산출물을 받을 대상. 비우면 같은 오브젝트에서 찾는다.
        /// </summary>
        private IGatherYieldReceiver Receiver
        {
            get
            {
                // Only a non-null result is cached; a missing receiver is looked up again on the
                // next access.
                if (cachedReceiver != null)
                {
                    return cachedReceiver;
                }
                cachedReceiver = yieldReceiverBehaviour as IGatherYieldReceiver;
                if (cachedReceiver == null)
                {
                    cachedReceiver = GetComponent<IGatherYieldReceiver>();
                }
                return cachedReceiver;
            }
        }

        private IGatherYieldReceiver cachedReceiver;

        private void Awake()
        {
            // Only injects inputManager when one is assigned, leaving the adapter's own default
            // otherwise.
            var adapter = GetComponent<PlayerWorkInput>();
            if (adapter == null)
            {
                adapter = gameObject.AddComponent<PlayerWorkInput>();
            }
            if (inputManager != null)
            {
                adapter.SetInputManager(inputManager);
            }
            detector = GetComponent<InteractionDetector>();
        }

        private void OnDisable()
        {
            // Disabling cancels node progress rather than suspending it.
            StopGather();
            holdingInteract = false;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            // Tick is public, so it can also be driven directly with a custom delta.
            Tick(SimulationTime.deltaTime);
        }

        public void Tick(float deltaTime)
        {
            if (!CanWork())
            {
                // Losing the ability to work drops the hold as well, so work does not resume until
                // input starts it again.
                holdingInteract = false;
                StopGather();
                return;
            }

            // A missing hold or an invalid delta leaves all state untouched.
            if (!holdingInteract || !float.IsFinite(deltaTime) || deltaTime <= 0f)
            {
                return;
            }

            // Refreshing may change the target, which stops the current gather before a new one is
            // started below.
            RefreshTarget();
            if (!IsGathering && !StartNode())
            {
                return;
            }

            // 채집 중인 노드를 계속해도 되는지 본다.
            GatherBlockReason continueReason = ResourceGatherRules.EvaluateOngoing(
                activeNode, HeldTool, transform.position, gatherRange);
            if (continueReason != GatherBlockReason.None)
            {
                Reject(continueReason);
                StopGather();
                return;
            }
            // A bad multiplier stops the gather without raising a rejection reason.
            if (!float.IsFinite(GatherSpeedMultiplier) || GatherSpeedMultiplier <= 0f)
            {
                StopGather();
                return;
            }

            heldSeconds += deltaTime;
            // For example, GatherDuration 2, multiplier 1 and delta 0.1 add 0.05. The 0.01 floor
            // keeps a zero duration from dividing by zero.
            pendingWork += deltaTime * GatherSpeedMultiplier / Mathf.Max(0.01f, activeNode.Definition.GatherDuration);
            if (!float.IsFinite(pendingWork))
            {
                StopGather();
                return;
            }

            if (heldSeconds < MinimumHoldSeconds)
            {
                return;
            }

            // Everything buffered during the first 0.3 s lands in one hit, about 0.15 in the
            // example above.
            float work = pendingWork;
            pendingWork = 0f;
            applyingWork = true;
            try
            {
                activeNode.Hit(work);
            }
            finally
            {
                // Reset in finally so that an exception in a completion handler cannot leave the
                // flag on.
                applyingWork = false;
            }
            if (!IsGathering)
            {
                // After a completion the node is no longer Gathering, so CancelGather does
                // nothing, but the subscription is dropped. While the hold continues, the next
                // Tick starts the node again.
                ReleaseNode(false);
            }
        }

        /// <summary>감지기의 조준 대상을 채집 대상으로 반영한다.</summary>
        private void RefreshTarget()
        {
            if (detector == null)
            {
                return;
            }
            detector.Refresh();
            // Any aimed object that is not a ResourceNodeInteraction clears the target.
            var interaction = detector.CurrentTarget as ResourceNodeInteraction;
            SetTarget(interaction != null ? interaction.GetComponent<ResourceNode>() : null);
        }

        /// <summary>채집 대상을 바꾼다. 채집 중이던 노드는 멈추고 진행을 되돌린다.</summary>
        public void SetTarget(ResourceNode node)
        {
            if (target == node)
            {
                return;
            }
            // Switching targets cancels the old node's progress.
            StopGather();
            target = node;
        }

        /// <summary>채집 입력 요청. 채집 중이거나 채집이 시작되면 true.</summary>
        public bool TryStartGather()
        {
            if (!CanWork())
            {
                return false;
            }
            holdingInteract = true;
            return IsGathering || StartNode();
        }

        private bool StartNode()
        {
            if (activeNode != null)
            {
                // Any previous node is cancelled before the new one is evaluated.
                ReleaseNode(false);
            }
            GatherBlockReason reason = ResourceGatherRules.Evaluate(target, HeldTool, transform.position, gatherRange);
            if (reason != GatherBlockReason.None)
            {
                Reject(reason);
                return false;
            }
            // BeginGather fails if the node is no longer Idle, and that case is reported as
            // AlreadyGathering.
            if (!target.BeginGather())
            {
                Reject(GatherBlockReason.AlreadyGathering);
                return false;
            }
            activeNode = target;
            heldSeconds = pendingWork = 0f;
            // Unsubscribed again in ReleaseNode.
            activeNode.OnGatherCompleted += HandleGatherCompleted;
            LastBlockReason = GatherBlockReason.None;
            OnGatherStarted?.Invoke(activeNode);
            return true;
        }

        private bool CanWork()
        {
            return isActiveAndEnabled &&
                   PlayerOwnership.CanControl(this) &&
                   !InputManager.GameplayBlocked &&
                   !SlotOccupancy.IsUsing(gameObject) &&
                   !PlayerStun.IsStunned(gameObject) &&
                   !(GetComponentInParent<PlayerExecutionState>() is { } executionState && executionState.IsExecuted) &&
                   !PlayerCargo.IsCarrying(gameObject);
        }

        private void Reject(GatherBlockReason reason)
        {
            // Raised only when the reason changes, so repeated frames stay quiet. A successful
            // start resets the reason to None, so the same reason fires again later.
            if (LastBlockReason != reason)
            {
                OnGatherRejected?.Invoke(target, reason);
            }
            LastBlockReason = reason;
        }

        public bool TryBeginWork(GameObject actor)
        {
            // Only this player's own gatherer accepts the press. IsGatherPress ignores range and
            // occupancy, so the actual start and its checks happen in Tick.
            if (actor == null || actor.GetComponentInParent<ResourceGatherer>() != this || !CanWork() || HeldTool == ToolType.None)
            {
                return false;
            }
            RefreshTarget();
            if (!ResourceGatherRules.IsGatherPress(target, HeldTool))
            {
                return false;
            }
            holdingInteract = true;
            return true;
        }

        public void EndWork(GameObject actor)
        {
            holdingInteract = false;
            // Passing true suspends the node, so its progress decays over time instead of
            // resetting.
            ReleaseNode(true);
        }

        /// <summary>채집 중이면 멈추고 진행을 되돌린다.</summary>
        public void StopGather()
        {
            ReleaseNode(false);
        }

        /// <summary>
        /// 노드 참조를 놓는다. keepProgress면 진행이 서서히 줄고, 아니면 바로 되돌린다.
        /// </summary>
        private void ReleaseNode(bool keepProgress)
        {
            var node = activeNode;
            // Cleared before any callbacks run, so handlers see no active node.
            activeNode = null;
            heldSeconds = pendingWork = 0f;
            if (node == null)
            {
                return;
            }
            node.OnGatherCompleted -= HandleGatherCompleted;
            if (keepProgress)
            {
                node.SuspendGather();
            }
            else
            {
                node.CancelGather();
            }
            OnGatherStopped?.Invoke(node);
        }

        private void HandleGatherCompleted(ResourceNode node)
        {
            // 이 컴포넌트가 진행도를 더하던 중에 난 완료만 처리한다.
            if (!applyingWork)
            {
                return;
            }
            // A client does not produce yield locally; it only requests the gather.
            if (!NetworkAuthority.IsAuthority)
            {
                WorldReplication.Current?.RequestGather(node);
                return;
            }
            var netObject = GetComponent<NetworkObject>();
            ulong gatherer = AdvancePlayerId.FromNgo(netObject != null ? netObject.OwnerClientId : NetworkAuthority.LocalClientId);
            // A positive roll fills the node's remaining gathers at once, which depletes it before
            // the yield is computed.
            int instantSkip = InstantHarvest.Roll(gatherer, node, HeldTool, node.GatheredCount);
            if (instantSkip > 0)
            {
                node.SkipRemainingWithinGather();
            }
            var def = node.Definition;
            // The yield is computed from the count after any skip.
            int amount = def != null ? def.GetYieldForCompletedGather(node.GatheredCount) : 0;
            if (instantSkip > 0)
            {
                InstantHarvest.Announce(gatherer, node, instantSkip, amount);
            }
            // A zero amount produces no yield, but the node count is still published below.
            if (amount > 0)
            {
                var payload = new GatherYield(def.ResourceType, amount, node.transform.position, gameObject);
                OnYieldProduced?.Invoke(payload);
                IGatherYieldReceiver receiver = Receiver;
                receiver?.ReceiveYield(payload);
                // Stats are recorded only when this player has a NetworkObject.
                if (netObject != null)
                {
                    RunStatsTracker.Instance?.RecordGather(netObject.OwnerClientId, def.ResourceType, amount);
                }
            }
            // 노드의 채집 횟수를 알린다.
            var world = WorldNetworkState.Instance;
            if (world != null)
            {
                world.PublishResourceNode(world.NodeIdOf(node), node.GatheredCount);
            }
        }
    }
}
