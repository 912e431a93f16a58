using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 필드에 놓인 자원 노드의 런타임 상태. 채집 횟수는 이 컴포넌트만 소유·변경한다.
    /// 채집 중 상태는 실제 진행도를 가진다. UI와 수행 기여량은 이 같은 진행도를 읽는다.
    /// </summary>
    public class ResourceNode : MonoBehaviour
    {
        [SerializeField] private ResourceNodeDefinition definition;

        /// <summary>현재 씬 사본의 런타임 ID.</summary>
        [SerializeField, HideInInspector] private int nodeId;

        private int gatheredCount;
        private float gatherProgress;

        /// <summary>채집 중인지.</summary>
        private bool isGathering;
        private ResourceNodeState notifiedState;
        private Collider[] cachedColliders;

        /// <summary>감속 중 초당 되감기량(정규화 진행도). 0이면 감속하지 않는다.</summary>
        private float decayRate;
        /// <summary>소모된 만큼(1.0) 되감는 데 걸리는 초.</summary>
        private const float DecaySeconds = 3f;

        /// <summary>노드가 켜지고 꺼지거나 고갈 상태가 바뀔 때 센다.</summary>
        internal static uint NavigationVersion { get; private set; }

        /// <summary>
        /// Disabling a node changes the navigation version, just as enabling it does.
        /// </summary>
        private void OnDisable() { NavigationVersion++; }

        public int NodeId => nodeId;

        public void ConfigureRuntimeId(int id) => nodeId = id;
        public ResourceNodeDefinition Definition => definition;

        /// <summary>
        /// A missing definition counts as zero gathers, so such a node is always depleted.
        /// </summary>
        public int RemainingGathers => Mathf.Max(0, (definition != null ? definition.GatherCount : 0) - gatheredCount);
        public float GatherProgress => gatherProgress;
        public bool IsDepleted => RemainingGathers <= 0;

        /// <summary>노드의 현재 상태.</summary>
        public ResourceNodeState State
        {
            get
            {
                if (IsDepleted)
                {
                    return ResourceNodeState.Depleted;
                }
                return isGathering ? ResourceNodeState.Gathering : ResourceNodeState.Idle;
            }
        }

        /// <summary>상태가 바뀔 때.</summary>
        public event Action<ResourceNodeState> OnStateChanged;

        /// <summary>채집 진행도 값이 바뀔 때(0~1). 진행도 UI가 반영한다.</summary>
        public event Action<float> OnGatherProgressChanged;

        /// <summary>채집 횟수가 바뀔 때.</summary>
        public event Action<int> OnGatherCountChanged;

        public event Action<ResourceNode> OnGatherCompleted;

        /// <summary>채집이 확정돼 회수가 늘었을 때.</summary>
        public event Action<ResourceNode> OnGatherConfirmed;

        public event Action<ResourceNode> OnDepleted;

        private void OnDestroy()
        {
            SceneObjects<ResourceNode>.Unregister(this);
        }

        private void OnEnable()
        {
            SceneObjects<ResourceNode>.Register(this);
            NavigationVersion++;
        }

        private void Awake()
        {
            cachedColliders = GetComponentsInChildren<Collider>(true);
            if (definition == null)
            {
                // 자원 노드는 채집에 정의가 꼭 필요하다. 연장 종류 없이는 채집이 시작되지 않는다.
                Debug.LogWarning($"ResourceNode: Definition이 비어 있어 채집할 수 없다.", this);
            }
            notifiedState = State;
        }

        public int GatheredCount => gatheredCount;

        public void ApplyReplicatedGatherCount(int count)
        {
            SetReplicatedGatherCount(count, notifyGather: true);
        }

        public void RestoreReplicatedGatherCount(int count)
        {
            SetReplicatedGatherCount(count, notifyGather: false);
        }

        private void SetReplicatedGatherCount(int count, bool notifyGather)
        {
            int normalized = Mathf.Max(0, count);
            if (gatheredCount == normalized)
            {
                return;
            }
            // Replication only overwrites local progress when the count actually changes; an equal
            // count returns early above.
            bool advanced = normalized > gatheredCount;
            // Changing to the same count must not erase a host-authoritative local partial gather.
            gatheredCount = normalized;
            // Any count change from replication ends a local gather and its decay.
            isGathering = false;
            decayRate = 0f;
            SetGatherProgress(0f);
            OnGatherCountChanged?.Invoke(gatheredCount);
            // Restoring state raises only the count event, never confirmation or depletion.
            if (advanced && notifyGather)
            {
                OnGatherConfirmed?.Invoke(this);
            }
            NotifyStateIfChanged();
            if (IsDepleted && notifyGather)
            {
                OnDepleted?.Invoke(this);
            }
        }

        /// <summary>회수를 0으로 되돌린다.</summary>
        public void ResetNode()
        {
            gatheredCount = 0;
            isGathering = false;
            decayRate = 0f;
            SetGatherProgress(0f);
            OnGatherCountChanged?.Invoke(gatheredCount);
            NotifyStateIfChanged();
        }

        /// <summary>주어진 연장 종류가 이 노드의 RequiredTool과 일치하면 true.</summary>
        public bool MatchesTool(ToolType tool)
        {
            return definition != null && definition.RequiredTool == tool;
        }

        /// <summary>주어진 위치에서 가장 가까운 노드의 상호작용 표면 위 점.</summary>
        public Vector3 ClosestInteractionPoint(Vector3 worldPosition)
        {
            var candidates = cachedColliders;
            if (candidates == null || candidates.Length == 0)
            {
                // An empty cache is rebuilt lazily, for example after children were added later.
                candidates = cachedColliders = GetComponentsInChildren<Collider>(true);
            }
            Vector3 best = transform.position;
            float bestSqr = float.PositiveInfinity;
            for (int i = 0; i < candidates.Length; i++)
            {
                var candidate = candidates[i];
                // Disabled or inactive colliders are skipped; if none remain, the node position is
                // used.
                if (candidate == null || !candidate.enabled || !candidate.gameObject.activeInHierarchy)
                {
                    continue;
                }
                Vector3 point = ClosestPointSafe(candidate, worldPosition);
                float sqr = (point - worldPosition).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = point;
                }
            }
            return float.IsPositiveInfinity(bestSqr) ? transform.position : best;
        }

        /// <summary>비활성 상태로 스폰된 템플릿 복제도 같은 콜라이더 집합을 쓰게 한다.</summary>
        public void RefreshInteractionColliders()
        {
            cachedColliders = GetComponentsInChildren<Collider>(true);
        }

        private static Vector3 ClosestPointSafe(Collider candidate, Vector3 worldPosition)
        {
            if (candidate is MeshCollider meshCollider && !meshCollider.convex)
            {
                // Non-convex MeshCollider does not support ClosestPoint; use its bounds instead.
                return candidate.bounds.ClosestPoint(worldPosition);
            }
            // Terrain colliders also use their bounds instead of ClosestPoint.
            if (candidate is TerrainCollider)
            {
                return candidate.bounds.ClosestPoint(worldPosition);
            }
            return candidate.ClosestPoint(worldPosition);
        }

        /// <summary>
        /// 채집을 시작한다. 이미 채집 중이거나 회수를 다 채웠으면 false.
        /// </summary>
        public bool BeginGather()
        {
            if (State != ResourceNodeState.Idle)
            {
                return false;
            }

            isGathering = true;
            decayRate = 0f;
            NotifyStateIfChanged();
            return true;
        }

        /// <summary>채집을 중도 포기한다. 진행도는 0으로 되돌리되 회수는 건드리지 않는다.</summary>
        public void CancelGather()
        {
            if (State != ResourceNodeState.Gathering)
            {
                return;
            }

            isGathering = false;
            decayRate = 0f;
            SetGatherProgress(0f);
            NotifyStateIfChanged();
        }

        /// <summary>채집 중 진행도를 더한다. 1에 닿으면 회수 1을 확정하고 진행도를 0으로 되돌린다.</summary>
        public void AdvanceGather(float normalizedDelta)
        {
            // Only a node in the Gathering state advances; deltas that are not finite or not
            // positive are ignored.
            if (State != ResourceNodeState.Gathering || !float.IsFinite(normalizedDelta) || normalizedDelta <= 0f)
            {
                return;
            }

            float next = gatherProgress + normalizedDelta;
            SetGatherProgress(next);
            // Progress is clamped at 1, and any overflow past it is dropped rather than carried
            // into the next gather.
            if (next < 1f)
            {
                return;
            }
            CompleteGatherOnce();
        }

        /// <summary>
        /// 맞는 연장으로 주기를 채우지 못하고 손을 뗐다. 진행도를 0으로 바로 날리지 않고,
        /// DecaySeconds에 걸쳐 초당 일정 비율로 되감는다.
        /// </summary>
        public void SuspendGather()
        {
            if (State != ResourceNodeState.Gathering)
            {
                return;
            }

            isGathering = false;
            // Example: progress 0.6 decays at 0.2 per second and reaches 0 after 3 seconds,
            // however far it had got.
            decayRate = gatherProgress / DecaySeconds;
            NotifyStateIfChanged();
        }

        private void LateUpdate()
        {
            if (SimulationTime.Advancing)
            {
                TickDecay(SimulationTime.deltaTime);
            }
        }

        /// <summary>SuspendGather로 열려 있는 치료(decayRate>0)만 진행한다. 0까지 내려가면 닫는다.</summary>
        public void TickDecay(float deltaTime)
        {
            // Decay pauses while the node is being gathered again, so any remaining progress
            // carries over into the new gather.
            if (isGathering || decayRate <= 0f || !float.IsFinite(deltaTime) || deltaTime <= 0f)
            {
                return;
            }

            RetreatGather(decayRate * deltaTime);
            if (gatherProgress <= 0f)
            {
                decayRate = 0f;
            }
        }

        /// <summary>
        /// 연장으로 이 노드를 한 번 내리친다. 이미 채집 중이 아니면 채집을 시작한 뒤 진행도를 더하고,
        /// 한 번에 내리쳐도 완료는 한 번만 확정된다.
        /// </summary>
        public void Hit(float normalizedDelta)
        {
            if (!float.IsFinite(normalizedDelta) || normalizedDelta <= 0f || IsDepleted)
            {
                return;
            }

            // A hit on an idle node starts the gather implicitly.
            if (State == ResourceNodeState.Idle && !BeginGather())
            {
                return;
            }
            AdvanceGather(normalizedDelta);
        }

        /// <summary>
        /// 남은 채집 횟수를 한 번에 채운다. 채집 상태와 진행도는 건드리지 않는다.
        /// </summary>
        public void SkipRemainingWithinGather()
        {
            if (definition == null || IsDepleted)
            {
                return;
            }

            // Sets the count to the full total so the node is depleted. State events are left to
            // the caller's completion flow.
            gatheredCount = definition.GatherCount;
            OnGatherCountChanged?.Invoke(gatheredCount);
        }

        private void RetreatGather(float normalizedDelta)
        {
            if (!float.IsFinite(normalizedDelta) || normalizedDelta <= 0f)
            {
                return;
            }

            SetGatherProgress(gatherProgress - normalizedDelta);
        }

        private void CompleteGatherOnce()
        {
            // Count events fire before completion, and handlers see the new GatheredCount and
            // progress already reset to 0.
            gatheredCount += 1;
            isGathering = false;
            SetGatherProgress(0f);
            OnGatherCountChanged?.Invoke(gatheredCount);
            OnGatherCompleted?.Invoke(this);
            OnGatherConfirmed?.Invoke(this);
            NotifyStateIfChanged();
            if (IsDepleted)
            {
                OnDepleted?.Invoke(this);
            }
        }

        private void SetGatherProgress(float value)
        {
            float clamped = Mathf.Clamp01(value);
            // Changes that are approximately equal raise no event, so repeated identical values
            // stay quiet.
            if (Mathf.Approximately(clamped, gatherProgress))
            {
                return;
            }
            gatherProgress = clamped;
            OnGatherProgressChanged?.Invoke(gatherProgress);
        }

        private void NotifyStateIfChanged()
        {
            var newState = State;
            if (notifiedState == newState)
            {
                return;
            }
            // The navigation version only changes when a node enters or leaves the Depleted state,
            // not when it switches between Idle and Gathering.
            if (newState == ResourceNodeState.Depleted || notifiedState == ResourceNodeState.Depleted)
            {
                NavigationVersion++;
            }
            notifiedState = newState;
            OnStateChanged?.Invoke(newState);
        }
    }
}
