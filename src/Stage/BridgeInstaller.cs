/*
 * Decides whether the cell ahead of the player can take a bridge and builds it there, paid with
 * wood the player is holding. CurrentCell picks the cell one step ahead of the aim transform.
 * Evaluate combines BridgeManager's own verdict with a check that enough wood is in hand.
 * TryInstall then either asks the host for the build through WorldReplication when this peer lacks
 * authority, or builds through BridgeManager and takes the wood from PlayerCarry. TryBeginWork is
 * the interaction entry point and decides which block reasons leave the interaction free for other
 * handlers.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>나무로 놓는 다리의 판정과 설치를 맡는다.</summary>
    public class BridgeInstaller : MonoBehaviour, IInteractionHandler
    {
        /// <summary>
        /// Raised after a local build and also right after a build request is sent to the host, so
        /// on a peer without authority the bridge may not exist yet.
        /// </summary>
        public event System.Action<Vector2Int> OnBridgeInstalled;
        /// <summary>
        /// Raised only when TryInstall's evaluation fails. Failures after the evaluation only
        /// return false or log.
        /// </summary>
        public event System.Action<Vector2Int, BridgePlacementBlockReason> OnInstallRejected;

        [Header("References")]
        [Tooltip("놓인 다리의 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private BridgeManager bridgeManager;
        [Tooltip("나무를 덜어낼 소지 상태. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerCarry carry;
        [Tooltip("겨누는 기준. 보통 플레이어 카메라다. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform aimSource;

        [Header("Placement")]
        [Tooltip("다리 한 칸에 드는 나무 개수.")]
        [SerializeField, Min(1)] private int woodCost = 2;

        /// <summary>
        /// Set at the start of every TryInstall call. It can read None even when TryInstall
        /// returned false, for example when no network state is available.
        /// </summary>
        public BridgePlacementBlockReason LastBlockReason { get; private set; }

        /// <summary>바라보는 방향으로 한 칸 앞의 격자 칸.</summary>
        public Vector2Int CurrentCell
        {
            get
            {
                Transform source = Aim;
                // Cell under the aim source. It is the fallback target when the aim has no
                // horizontal direction.
                Vector2Int here = RoadGrid.WorldToCell(source.position);
                Vector3 planar = new Vector3(source.forward.x, 0f, source.forward.z);
                // Looking almost straight up or down leaves a near-zero horizontal vector, so the
                // current cell is used instead of stepping.
                if (planar.sqrMagnitude < 1e-6f)
                {
                    return here;
                }
                // 수평 방향 중 더 큰 축으로 목표 칸을 정한다.
                Vector2Int step;
                // Example: forward (0.6, -0.5, -0.8) gives |x| 0.6 < |z| 0.8, so the step is (0,
                // -1). An exact tie goes to the x axis.
                if (Mathf.Abs(planar.x) >= Mathf.Abs(planar.z))
                {
                    step = new Vector2Int(planar.x > 0f ? 1 : -1, 0);
                }
                else
                {
                    step = new Vector2Int(0, planar.z > 0f ? 1 : -1);
                }
                return here + step;
            }
        }

        /// <summary>
        /// Recomputed on every access from the live aim and live state; nothing is cached.
        /// </summary>
        public BridgePlacementBlockReason CurrentBlockReason => Evaluate(CurrentCell);

        public bool CanPlaceNow => CurrentBlockReason == BridgePlacementBlockReason.None;

        private Transform Aim
        {
            get { return aimSource != null ? aimSource : transform; }
        }

        private BridgeManager Bridges
        {
            get
            {
                if (bridgeManager == null)
                {
                    bridgeManager = FindAnyObjectByType<BridgeManager>();
                }
                return bridgeManager;
            }
        }

        private PlayerCarry Carry
        {
            get
            {
                if (carry == null)
                {
                    carry = GetComponent<PlayerCarry>();
                }
                return carry;
            }
        }

        public WorkPriority Priority { get { return WorkPriority.InstallBridge; } }

        /// <summary>
        /// 나무를 쥔 손이 바라보는 칸에 다리 작업을 잡는다. 강이 아니거나 이미 다리가 놓인
        /// 칸이면 거절해 다른 작업에 넘기고, 그 밖의 막힘은 설치 시도에서 거절 이벤트로 알린다.
        /// </summary>
        public bool TryBeginWork(GameObject actor)
        {
            // Without enough wood the handler declines, so a lower-priority interaction can run
            // instead.
            if (!HasWoodInHand)
            {
                return false;
            }
            Vector2Int cell = CurrentCell;
            BridgePlacementBlockReason reason = Evaluate(cell);
            // Only these two reasons pass the interaction on. Any other reason goes to TryInstall,
            // which raises OnInstallRejected.
            if (reason == BridgePlacementBlockReason.NotRiverCell ||
                reason == BridgePlacementBlockReason.AlreadyBridged)
            {
                return false;
            }
            // 설치 성공이든 거절이든 이 작업이 처리한 것으로 본다.
            TryInstall(cell);
            return true;
        }

        /// <summary>작업은 한 번의 상호작용으로 끝나므로 쥔 동안 유지할 상태가 없다.</summary>
        public void EndWork(GameObject actor)
        {
        }

        /// <summary>어떤 칸이 왜 설치 대상이 되지 않는지.</summary>
        public BridgePlacementBlockReason Evaluate(Vector2Int cell)
        {
            // Checks run in a fixed order: missing manager, then BridgeManager's verdict, then
            // wood. A non-river cell therefore reports its placement reason even when the hand is
            // empty.
            BridgeManager bridges = Bridges;
            if (bridges == null)
            {
                return BridgePlacementBlockReason.MissingSetup;
            }
            BridgePlacementBlockReason reason = bridges.Evaluate(cell);
            if (reason != BridgePlacementBlockReason.None)
            {
                return reason;
            }
            if (!HasWoodInHand)
            {
                return BridgePlacementBlockReason.NotEnoughWood;
            }
            return BridgePlacementBlockReason.None;
        }

        public bool TryInstall(Vector2Int cell)
        {
            LastBlockReason = Evaluate(cell);
            if (LastBlockReason != BridgePlacementBlockReason.None)
            {
                OnInstallRejected?.Invoke(cell, LastBlockReason);
                return false;
            }
            // Evaluation is repeated on the requesting peer, but the build itself is left to the
            // host.
            if (!BridgeManager.HasAuthority)
            {
                IWorldNetworkState state = WorldReplication.Current;
                if (state == null)
                {
                    return false;
                }
                // 권한이 없으면 설치를 호스트에 요청한다.
                state.RequestBuildBridge(new Vector2Int(cell.x, cell.y));
                OnBridgeInstalled?.Invoke(cell);
                return true;
            }
            // Builds first and only then takes the wood.
            if (!Bridges.TryBuild(cell))
            {
                // 판정을 통과했는데 설치에 실패한 경우. 이론상 없지만 조용히 새지 않게 남겨 둔다.
                Debug.LogError($"{nameof(BridgeInstaller)}: 판정을 통과한 칸 {cell} 설치가 실패했다.", this);
                return false;
            }
            // If taking the wood fails, the bridge stays built and the method still reports
            // success.
            if (Carry == null || !Carry.TryConsume(ResourceType.Wood, woodCost))
            {
                Debug.LogError($"{nameof(BridgeInstaller)}: 다리는 놓였는데 손에서 나무를 빼지 못했다.", this);
            }
            OnBridgeInstalled?.Invoke(cell);
            return true;
        }

        /// <summary>손에 든 나무가 설치에 충분한지. 다른 자원을 들고 있으면 false다.</summary>
        private bool HasWoodInHand
        {
            get
            {
                PlayerCarry held = Carry;
                // Example: with woodCost 2, holding 1 wood fails and holding 3 stone fails.
                // Holding 2 or more wood passes.
                return held != null &&
                    held.HeldResourceType == ResourceType.Wood &&
                    held.HeldAmount >= woodCost;
            }
        }
    }
}
