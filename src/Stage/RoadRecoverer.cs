/*
 * Removes a laid road tile and hands it to a tile holder, after Evaluate checks a fixed sequence
 * of blocking rules. With road authority, TryRecover gives the tile to the holder and then removes
 * it from the RoadManager, and it takes the tile back if removal fails. Without authority, the
 * request goes to WorldReplication and the cell waits in a RoadRequestTracker. A waiting cell is
 * settled when the RoadManager reports that tile removed, which raises OnRoadRecovered, or when it
 * times out in Update, which raises OnRecoverRejected with ServerRejected. Subscriptions to the
 * RoadManager and StageManager last only while requests wait and the stage stays InProgress.
 */
#nullable disable
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    // 깔아 둔 도로를 걷는다. 걷어낸 타일은 손에 들려 다시 놓을 수 있다.
    //
    // 막히는 조건이 넷이다.
    //   사거리 - 타일 중심까지의 거리가 recoverRange 를 넘으면 막힌다.
    //   끝 타일 - 출발 칸을 포함한 이어진 길의 끝이 아니면 막힌다.
    //   행렬 통과 - 호위대가 지나간 타일은 마차가 밟고 섰을 수 있어 걷지 못한다.
    //   손 - 이미 타일을 들고 있으면 막힌다.
    public class RoadRecoverer : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("깔린 도로와 행렬 통과 기록의 정본.")]
        [SerializeField] private RoadManager roadManager;
        [Tooltip("마차에서 이어진 길의 마지막 칸을 알려 주는 쪽. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadChain roadChain;
        [Tooltip("걷어낸 타일을 받을 쪽. IRoadTileHolder 를 구현해야 한다. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private MonoBehaviour tileHolderSource;
        [Tooltip("사거리를 재는 기준 위치. 비우면 이 오브젝트(플레이어 몸)를 쓴다. 카메라 자리를 넣지 않는다 - 3인칭에서는 머리 뒤로 3.5m 물러나 바로 앞 칸도 사거리 밖이 된다.")]
        [SerializeField] private Transform recovererTransform;

        [Header("Rules")]
        [Tooltip("도로를 걷을 수 있는 거리(유닛). 설치 사거리와 같게 두는 것이 자연스럽다.")]
        [SerializeField, Min(0f)] private float recoverRange = 3f;

        [Header("Network")]
        [Tooltip("서버 승인을 기다리는 최대 시간(초). 넘기면 거절된 것으로 본다 — 서버는 거절 응답을 보내지 않는다.")]
        [SerializeField, Min(0.1f)] private float serverReplyTimeout = 2f;

        private IRoadTileHolder tileHolder;
        private RoadManager watchedRoads;
        private StageManager watchedStage;
        /// <summary>
        /// Holds the cells sent to the server with their send times. While it is nonempty, the
        /// timeout check in Update and the event subscriptions stay active.
        /// </summary>
        private readonly RoadRequestTracker pending = new RoadRequestTracker();
        /// <summary>
        /// Unscaled time before which Roads will not search the scene again; it is reset to 0 on
        /// scene load so the new scene is searched at once.
        /// </summary>
        private float nextRoadsLookup;

        public event System.Action<Vector2Int, RoadTilePiece> OnRoadRecovered;
        public event System.Action<Vector2Int, RoadRemovalBlockReason> OnRecoverRejected;

        /// <summary>
        /// Set by TryRecover and by request outcomes, and None after a success. It is not updated
        /// when TryRecover stops for lack of a replication link.
        /// </summary>
        public RoadRemovalBlockReason LastBlockReason { get; private set; }

        private RoadChain chainCache;
        private bool chainResolved;

        private void Awake()
        {
            SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
        }

        private void OnDisable()
        {
            // Drops waiting cells without raising OnRecoverRejected for them, then releases both
            // subscriptions.
            pending.Clear();
            Watch(null);
        }

        private void Update()
        {
            if (!pending.HasPending)
            {
                return;
            }
            // 승인 응답이 오지 않는 경로에서도 누른 입력이 바닥에서 멈추지 않게 한다.
            foreach (var cell in pending.TakeExpired(Time.unscaledTimeAsDouble, serverReplyTimeout))
            {
                LastBlockReason = RoadRemovalBlockReason.ServerRejected;
                OnRecoverRejected?.Invoke(cell, LastBlockReason);
            }
            // 만료로 마지막 대기가 비었을 때도 구독을 풀지 않으면, 다음 번 단제/씬 전환에서 RoadManager 가 파괴된 참조로 Unsubscribe 한다.
            if (!pending.HasPending)
            {
                Watch(null);
            }
        }

        // 서버가 보낸 제거가 들어온 순간에 대기를 지운다.
        private void Watch(RoadManager roads)
        {
            // Rewires the removal event only when the target changes, so repeated calls with the
            // same RoadManager do not subscribe twice.
            if (watchedRoads != roads)
            {
                if (watchedRoads != null)
                {
                    watchedRoads.OnRoadTileRemoved -= HandleRoadRemoved;
                }
                watchedRoads = roads;
                if (watchedRoads != null)
                {
                    watchedRoads.OnRoadTileRemoved += HandleRoadRemoved;
                }
            }

            // The StageManager is searched only while a RoadManager is watched, so passing null
            // also drops the stage subscription.
            var stageManager = roads != null ? FindAnyObjectByType<StageManager>() : null;
            if (watchedStage == stageManager)
            {
                return;
            }
            if (watchedStage != null)
            {
                watchedStage.OnStageStateChanged -= HandleStageStateChanged;
            }
            watchedStage = stageManager;
            if (watchedStage != null)
            {
                watchedStage.OnStageStateChanged += HandleStageStateChanged;
            }
        }

        private void HandleStageStateChanged(StageStateType state)
        {
            // Any state other than InProgress drops waiting cells without a rejection event and
            // releases both subscriptions.
            if (state == StageStateType.InProgress)
            {
                return;
            }
            pending.Clear();
            Watch(null);
        }

        private void HandleRoadRemoved(Vector2Int cell, RoadTilePiece removed)
        {
            // 다른 주체가 걸어낸 타일일 수도 있다. 대기 중인 칸과 맞아야만 받아들인다.
            if (!pending.TryResolve(cell))
            {
                return;
            }

            LastBlockReason = RoadRemovalBlockReason.None;
            // Reports the result the same way as a local success, so listeners handle both paths
            // alike.
            OnRoadRecovered?.Invoke(cell, removed);
            if (!pending.HasPending)
            {
                Watch(null);
            }
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            chainCache = null;
            chainResolved = false;
            nextRoadsLookup = 0f;
        }

        /// <summary>
        /// Prefers the serialized source when it implements IRoadTileHolder, then a sibling
        /// component. When neither is found, the lookup runs again on each access.
        /// </summary>
        private IRoadTileHolder TileHolder
            => tileHolder ??= tileHolderSource as IRoadTileHolder ?? GetComponent<IRoadTileHolder>();

        private RoadManager Roads
        {
            get
            {
                if (roadManager != null)
                {
                    return roadManager;
                }
                // 씬에 RoadManager 가 없는 보통 프레임에 매 프레임 FindAnyObjectByType 하지 않는다. 1초에 한 번만 다시 찾는다.
                if (Time.unscaledTime < nextRoadsLookup)
                {
                    return null;
                }
                nextRoadsLookup = Time.unscaledTime + 1f;
                return roadManager = FindAnyObjectByType<RoadManager>();
            }
        }

        private Vector3 RecovererPosition
            => recovererTransform != null ? recovererTransform.position : transform.position;

        public RoadRemovalBlockReason Evaluate(Vector2Int cell)
        {
            // A cell that is already waiting for the server also reads as NoTile, which keeps a
            // second request for it from being sent. When the throttled Roads lookup yields null,
            // every cell reads as NoTile.
            if (Roads == null || Roads.GetTileState(cell) != RoadTileState.Complete || pending.IsPending(cell))
            {
                return RoadRemovalBlockReason.NoTile;
            }
            if (Roads.HasProcessionPassed(cell))
            {
                return RoadRemovalBlockReason.ProcessionPassed;
            }
            if (Roads.IsLocked(cell))
            {
                return RoadRemovalBlockReason.Locked;
            }
            // 마차가 멈춘 자리의 타일은 걷지 못한다. 밑에서 빼면 마차가 그대로 떨어진다.
            if (Roads.IsUnderCarriage(cell))
            {
                // Uses the same reason as a passed procession, so listeners cannot tell the two
                // cases apart.
                return RoadRemovalBlockReason.ProcessionPassed;
            }
            if (!IsLastTile(cell))
            {
                return RoadRemovalBlockReason.NotLastTile;
            }
            if (!RoadPlacementRules.IsWithinReach(RecovererPosition, cell, recoverRange))
            {
                return RoadRemovalBlockReason.OutOfReach;
            }
            // Only the absence of a holder is checked here; the holder itself decides during
            // TryRecover whether it can take a tile.
            if (TileHolder == null)
            {
                return RoadRemovalBlockReason.HandFull;
            }
            return RoadRemovalBlockReason.None;
        }

        public bool CanRecover(Vector2Int cell) => Evaluate(cell) == RoadRemovalBlockReason.None;

        private bool IsLastTile(Vector2Int cell)
        {
            var chain = Chain;
            if (chain == null || !chain.HasTip)
            {
                // 연결기가 없으면 판정할 수 없다. 화면상 정상 도구가 타일을 못 걷게 만들지 않는다.
                return true;
            }
            // 마차에서 이어진 칸 위의 타일이 아니다. 분리된 타일을 여기서 막지 않는다.
            if (!chain.Contains(cell))
            {
                return true;
            }
            // On the carriage-linked chain only the tip may be lifted, so the path can only be
            // shortened from its end.
            return chain.IsTip(cell);
        }

        private RoadChain Chain
        {
            get
            {
                // Resolved once per scene, even when the search found nothing; HandleSceneLoaded
                // clears the flag.
                if (chainResolved)
                {
                    return chainCache;
                }
                chainResolved = true;
                chainCache = roadChain != null ? roadChain : FindAnyObjectByType<RoadChain>();
                return chainCache;
            }
        }

        public bool TryRecover(Vector2Int cell)
        {
            LastBlockReason = Evaluate(cell);
            if (LastBlockReason != RoadRemovalBlockReason.None)
            {
                OnRecoverRejected?.Invoke(cell, LastBlockReason);
                return false;
            }

            // Clients return true as soon as the request is sent, and the outcome arrives later
            // through OnRoadRecovered or OnRecoverRejected.
            if (!RoadManager.HasAuthority)
            {
                var network = WorldReplication.Current;
                if (network == null)
                {
                    // With no replication link, this fails without raising OnRecoverRejected.
                    return false;
                }
                network.RequestRemoveRoad(cell);
                pending.Begin(cell, Time.unscaledTimeAsDouble);
                // Roads is non-null here, because Evaluate has already passed.
                Watch(Roads);
                return true;
            }

            // The tile goes to the holder before it leaves the road. When the holder refuses it,
            // the road is left untouched and HandFull is reported.
            if (!TileHolder.TryReceiveRoadTile())
            {
                LastBlockReason = RoadRemovalBlockReason.HandFull;
                OnRecoverRejected?.Invoke(cell, LastBlockReason);
                return false;
            }
            if (!Roads.TryRemoveTile(cell, out var removed))
            {
                // Takes back the tile just received, so the holder does not keep a tile that was
                // never removed.
                TileHolder.TryConsumeRoadTile();
                LastBlockReason = RoadRemovalBlockReason.NoTile;
                OnRecoverRejected?.Invoke(cell, LastBlockReason);
                return false;
            }
            OnRoadRecovered?.Invoke(cell, removed);
            return true;
        }

        public bool TryRecoverAt(Vector3 worldPosition) => TryRecover(RoadGrid.WorldToCell(worldPosition));
    }
}
