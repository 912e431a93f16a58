using System;
using CallaDex.Core;
using CallaDex.Network;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 손에 든 도로 타일을 격자에 놓는다.
    /// <para>책임 경계: 사거리를 재지 않고, 칸이 비었는지만 묻는다. 거리 판정은
    /// <see cref="RoadPlacementValidator"/>가 맡는다. 분리한 이유는 둘이다. 이 클래스는 도로를
    /// "실제로 놓는" 행위만 알면 되고, 판정 규칙이 바뀌어도 손대지 않는다. 그리고 판정만 따로
    /// 테스트할 수 있다.</para>
    /// <para>네트워크 전환 지점: <see cref="RoadManager.TryInstallTile"/> 한 곳을 통해서만 도로를
    /// 놓는다. 권한이 없는 쪽은 서버에 요청하고, 서버가 판정해 복제한 결과를 기다린다.</para>
    /// </summary>
    public class RoadInstaller : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("깔린 도로의 정본.")]
        [SerializeField] private RoadManager roadManager;

        [Tooltip("설치 가능 여부 판정.")]
        [SerializeField] private RoadPlacementValidator validator;

        [Tooltip("도로 타일을 든 쪽. IRoadTileHolder 를 구현해야 한다. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private MonoBehaviour tileHolderSource;

        [Tooltip("사거리를 재는 기준 위치. 비우면 이 오브젝트(플레이어 몸)를 쓴다. "
                 + "카메라 자리를 넣지 않는다 - 3인칭에서는 머리 뒤로 3.5m 물러나 바로 앞 칸도 "
                 + "사거리 밖이 된다.")]
        [SerializeField] private Transform placerTransform;

        private IRoadTileHolder tileHolder;
        private bool warnedMissingValidator;

        [Header("Network")]
        [Tooltip("서버 승인을 기다리는 최대 시간(초). 넘기면 거절된 것으로 본다 — 서버는 거절 "
                 + "응답을 보내지 않는다.")]
        [SerializeField, Min(0.1f)] private float serverReplyTimeout = 2f;

        private readonly RoadRequestTracker pending = new RoadRequestTracker();
        private RoadManager watchedRoads;   // 도로 복제 신호를 기다리는 곳
        private StageManager watchedStage;  // 라운드가 통째로 바뀌면 정답이 밀리니 기다림을 버린다
        private float nextRoadsLookup;      // 없는 도로 목록을 매 프레임 찾지 않는다

        private IRoadTileHolder TileHolder => tileHolder ?? (tileHolder =
            (tileHolderSource as IRoadTileHolder) ?? GetComponent<IRoadTileHolder>());

        /// <summary>
        /// 연결된 도로 저장소. 없으면 씬에서 찾되, 찾지 못했을 때는 1초에 한 번만 다시 찾는다.
        /// </summary>
        private RoadManager Roads
        {
            get
            {
                if (roadManager != null) return roadManager;
                // While no manager is found, lookups are throttled to once per unscaled second, so
                // Roads returns null between tries even if one has since appeared.
                if (Time.unscaledTime < nextRoadsLookup) return null;
                nextRoadsLookup = Time.unscaledTime + 1f;
                return roadManager = FindAnyObjectByType<RoadManager>();
            }
        }

        private RoadPlacementValidator Validator => validator != null
            ? validator : (validator = GetComponent<RoadPlacementValidator>());

        /// <summary>도로 저장소를 찾았는지.</summary>
        public bool HasRoadGrid => Roads != null;

        private Vector3 PlacerPosition => placerTransform != null
            ? placerTransform.position
            : transform.position;

        /// <summary>마지막 설치 거절 사유. UI가 이것을 읽고 "왜 못 놓았는지"를 보여준다.</summary>
        public RoadPlacementBlockReason LastBlockReason { get; private set; }

        /// <summary>실제로 놓인 뒤. UI 카운터·애니메이션 연결용.</summary>
        public event Action<Vector2Int, RoadTilePiece> OnRoadInstalled;

        /// <summary>아직 놓인 것은 아니지만 서버에 놓아 달라고 요청한 뒤.</summary>
        public event Action<Vector2Int, RoadTilePiece> OnInstallRequested;

        /// <summary>판정을 통과하지 못한 뒤. 인자의 마지막 값은 사유.</summary>
        public event Action<Vector2Int, RoadPlacementBlockReason> OnInstallRejected;

        /// <summary>지금 도로 타일을 가지고 있는지. 플레이어 UI가 아닌 다른 코드도 물을 수 있게 공개한다.</summary>
        public bool HasTileInHand
        {
            get
            {
                IRoadTileHolder holder = TileHolder;
                return holder != null && holder.HasRoadTile;
            }
        }

        /// <summary>이 플레이어가 낸 설치 결과를 아직 기다리는 중인지.</summary>
        public bool IsAwaitingServer => pending.HasPending;

        /// <summary>
        /// <paramref name="cell"/>에 <paramref name="piece"/>를 놓을 수 있는지, 안 된다면 왜 안 되는지.
        /// 설치를 실제로 하지는 않는다 — UI 미리보기에서도 쓸 수 있다.
        /// </summary>
        public RoadPlacementBlockReason Evaluate(Vector2Int cell, RoadTilePiece piece,
            RoadJointFix joint = default)
        {
            if (Validator != null)
            {
                RoadPlacementBlockReason reason = Validator.Evaluate(PlacerPosition, cell, piece,
                    HasTileInHand, joint);
                // 이미 내 요청이 오간 칸은 서버 회신을 받기 전까지 비어 보인다. 같은 칸을 두 번
                // 청구하지 않도록, 아직 결과를 받기 전인 칸은 막힌 것으로 본다.
                return reason == RoadPlacementBlockReason.None && pending.IsPending(cell)
                    ? RoadPlacementBlockReason.OccupiedCell : reason;
            }

            // 검증기가 없으면 사거리 판정이 빠진다. 그 상태로 조용히 동작하면 사거리 버그를
            // 찾을 수 없으므로, 그 사실을 한 번만 알린다.
            WarnMissingValidatorOnce();

            // Without a validator, only the tile in hand and cell occupancy are checked; range,
            // grid and connection are skipped.
            if (!HasTileInHand) return RoadPlacementBlockReason.NoTileInHand;
            if (Roads != null && !Roads.CanInstallTile(cell)) return RoadPlacementBlockReason.OccupiedCell;

            return RoadPlacementBlockReason.None;
        }

        /// <summary>
        /// <paramref name="cell"/>에 <paramref name="piece"/>를 놓는다. 통과하면 손의 타일을 소모한다.
        /// 권한이 없는 플레이어는 서버에 요청한다 — 판정은 여기서도 다시 하지만, 허용/거절은 서버가 한다.
        /// </summary>
        public bool TryInstall(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint = default)
        {
            LastBlockReason = Evaluate(cell, piece, joint);
            if (LastBlockReason != RoadPlacementBlockReason.None)
            {
                OnInstallRejected?.Invoke(cell, LastBlockReason);
                return false;
            }
            if (Roads == null)
            {
                Debug.LogWarning($"{nameof(RoadInstaller)}: {nameof(RoadManager)} 가 연결되지 않아 도로를 놓을 수 없다.", this);
                return false;
            }

            // 권한이 없으면 서버에 요청만 하고 결과를 기다린다.
            if (!RoadManager.HasAuthority)
            {
                IWorldNetworkState state = WorldReplication.Current;
                if (state == null) return false;

                // 아직 놓인 게 아니다. 보인다고 답하지 않는다 — 거절되면 도로가 통째로 사라진다.
                state.RequestPlaceRoad(cell, piece, joint);
                // The cell is marked pending only after the request is sent; from here until a
                // reply or timeout, Evaluate treats this cell as occupied, so repeated clicks
                // cannot claim it twice.
                pending.Begin(cell, Time.unscaledTimeAsDouble);
                // Subscribes to road replication and stage changes only while something is
                // pending; Watch(null) unsubscribes once the last request resolves or expires.
                Watch(Roads);
                OnInstallRequested?.Invoke(cell, piece);
                return true;
            }

            // The joint cell is rewritten before the new tile goes in; if that rewrite fails,
            // nothing has been placed yet and the hand still holds its tile.
            if (joint.IsRequired && !Roads.TryReplaceTile(joint.Cell, joint.Piece))
            {
                LastBlockReason = RoadPlacementBlockReason.Disconnected;
                OnInstallRejected?.Invoke(cell, LastBlockReason);
                return false;
            }

            // If this fails after a successful joint rewrite, the joint stays changed and the tile
            // stays in hand.
            if (!Roads.TryInstallTile(cell, piece))
            {
                // 위 Evaluate 가 통과시켰는데 실패했다면 판정과 설치가 어긋난 것이다.
                Debug.LogError($"{nameof(RoadInstaller)}: 판정을 통과한 칸 {cell} 설치가 실패했다.", this);
                return false;
            }

            RoadJointFix goalTurn = Validator != null
                ? Validator.GoalTurn(cell, piece, joint) : RoadJointFix.None;
            // The goal turn is applied only after the tile is placed, because it depends on the
            // new piece being present; its result is not checked and never rejects the install.
            if (goalTurn.IsRequired) Roads.TryReplaceTile(goalTurn.Cell, goalTurn.Piece);

            // The road is already placed, so a failed consume is only logged; returning false here
            // would report a tile that actually exists.
            if (TileHolder == null || !TileHolder.TryConsumeRoadTile())
            {
                Debug.LogError($"{nameof(RoadInstaller)}: 도로는 놓였는데 손에서 타일을 빼지 못했다.", this);
            }

            var networkObject = GetComponent<NetworkObject>();
            if (networkObject != null)
                RunStatsTracker.Instance?.RecordRoadPlaced(networkObject.OwnerClientId);

            // On the authority path, both events fire, in this order, so listeners of
            // OnInstallRequested see every install, local or remote.
            OnInstallRequested?.Invoke(cell, piece);
            OnRoadInstalled?.Invoke(cell, piece);
            return true;
        }

        // ------------------------------------------------------------------ 결과를 기다림

        /// <summary>응답 시간을 넘긴 요청은 거절로 친다.</summary>
        private void Update()
        {
            if (!pending.HasPending) return;

            // Each expired cell is reported once as ServerRejected; TakeExpired removes it, so
            // later frames do not repeat it.
            foreach (Vector2Int cell in pending.TakeExpired(Time.unscaledTimeAsDouble,
                serverReplyTimeout))
            {
                LastBlockReason = RoadPlacementBlockReason.ServerRejected;
                OnInstallRejected?.Invoke(cell, LastBlockReason);
            }

            if (!pending.HasPending) Watch(null);
        }

        /// <summary>도로 복제가 도착하면, 이 플레이어가 요청한 칸일 때만 설치 완료로 알린다.</summary>
        private void HandleRoadPlaced(Vector2Int cell, RoadTilePiece placed)
        {
            // Replicated placements by other players, or for cells already expired, are ignored
            // here.
            if (!pending.TryResolve(cell)) return;

            LastBlockReason = RoadPlacementBlockReason.None;
            OnRoadInstalled?.Invoke(cell, placed);
            if (!pending.HasPending) Watch(null);
        }

        private void OnDisable()
        {
            pending.Clear();
            Watch(null);
        }

        private void Watch(RoadManager roads)
        {
            if (watchedRoads != roads)
            {
                if (watchedRoads != null) watchedRoads.OnRoadTilePlaced -= HandleRoadPlaced;
                watchedRoads = roads;
                if (watchedRoads != null) watchedRoads.OnRoadTilePlaced += HandleRoadPlaced;
            }

            // The stage is watched only while roads are watched, so clearing pending requests also
            // drops the stage subscription.
            StageManager stage = roads != null ? FindAnyObjectByType<StageManager>() : null;
            if (watchedStage == stage) return;

            if (watchedStage != null) watchedStage.OnStageStateChanged -= HandleStageStateChanged;
            watchedStage = stage;
            if (watchedStage != null) watchedStage.OnStageStateChanged += HandleStageStateChanged;
        }

        /// <summary>라운드가 종료·초기화되면 같은 칸이라도 새 정답이다. 이전 응답으로 해소하지 않는다.</summary>
        private void HandleStageStateChanged(StageStateType state)
        {
            // Any state other than InProgress drops all pending requests without rejection events.
            if (state == StageStateType.InProgress) return;
            pending.Clear();
            Watch(null);
        }

        // ------------------------------------------------------------------ 올바른 조각 고르기

        /// <summary>
        /// 이 칸에 맞는 회전이 있으면 그 조각을 돌려준다. 판정은 검증기에 맡긴다.
        /// </summary>
        public bool TryFitRotation(Vector2Int cell, RoadTilePiece piece, out RoadTilePiece fitted)
        {
            if (Validator != null) return Validator.TryFitRotation(cell, piece, out fitted);
            fitted = piece;
            return false;
        }

        /// <summary>
        /// 회전만으로 풀리지 않을 때, 기존 칸 하나를 다시 놓아 이어지는지 본다. 판정은 검증기에 맡긴다.
        /// </summary>
        public bool TryFitWithJoint(Vector2Int cell, RoadTilePiece piece, out RoadTilePiece fitted,
            out RoadJointFix joint)
        {
            if (Validator != null) return Validator.TryFitWithJoint(cell, piece, out fitted, out joint);

            fitted = piece;
            joint = RoadJointFix.None;
            return false;
        }

        /// <summary>설치 뒤 함께 다시 놓을 칸. 검증기가 없거나 필요 없으면 None.</summary>
        public RoadJointFix GoalTurn(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint)
        {
            return Validator != null ? Validator.GoalTurn(cell, piece, joint) : RoadJointFix.None;
        }

        private void WarnMissingValidatorOnce()
        {
            if (warnedMissingValidator) return;
            warnedMissingValidator = true;
            Debug.LogWarning(
                $"{nameof(RoadInstaller)}: {nameof(RoadPlacementValidator)} 가 연결되지 않아 "
                + "사거리·격자·연결 판정이 빠진 채로 동작한다. 칸이 비었는지만 본다.", this);
        }

        /// <summary>월드 좌표를 격자 칸으로 바꿔 놓는다. 위치 기반 입력이 필요할 때 쓴다.</summary>
        public bool TryInstallAt(Vector3 worldPosition, RoadTilePiece piece)
        {
            // Always installs without a joint fix.
            return TryInstall(RoadGrid.WorldToCell(worldPosition), piece);
        }
    }
}
