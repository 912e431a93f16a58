using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Decides whether a road piece may go in a cell and proposes auto-rotations, joint repairs and
    /// goal turns; evaluation itself changes no tiles.
    /// </summary>
    public class RoadPlacementValidator : MonoBehaviour
    {
        [Header("Rules")]
        [Tooltip("격자 크기 폴백(칸). 보통은 쓰이지 않는다 — StageObstructionMap 이 레이아웃에서\n" +
                 "알려 주는 값을 쓰고, 그 맵이나 레이아웃이 없는 검증 씬에서만 이 값으로 떨어진다.")]
        [SerializeField] private Vector2Int gridSize = new Vector2Int(50, 50);
        [SerializeField, Min(0f)] private float placementRange = RoadPlacementRules.DefaultPlacementRange;

        [Tooltip("첫 장을 뺀 나머지는 깔린 도로와 이어져야 놓을 수 있게 한다. 끄면 아무 데나 놓인다.")]
        [SerializeField] private bool requireConnection = true;

        [Header("References")]
        [Tooltip("깔린 도로의 정본. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;

        [Tooltip("도로를 놓을 수 없는 칸을 알려 줄 컴포넌트. IRoadCellObstruction 을 구현해야 한다. 비워도 된다.")]
        [SerializeField] private MonoBehaviour obstructionSource;

        [Tooltip("마차에서 이어진 길의 마지막 칸을 알려 주는 쪽. 비우면 씬에서 찾는다. 없으면 마지막 칸 제한 없이 이웃과 이어지기만 하면 놓인다.")]
        [SerializeField] private RoadChain roadChain;

        private IRoadCellObstruction obstruction;
        private StageObstructionMap obstructionMap;
        /// <summary>
        /// The map is looked up at most once per scene, even when none exists, so the lookup does
        /// not repeat every frame.
        /// </summary>
        private bool mapResolved;      // 찾아봤는지(없으면 매번 씬을 훑지 않으려고)
        private bool warnedFallback;   // 폴백 경고는 까는 칸마다 찍히지 않게 한 번만
        private RoadChain chainCache;
        private bool chainResolved;

        /// <summary>
        /// 도로를 놓을 수 있는 격자 크기. 도로는 격자(<see cref="RoadGridLayout"/>) 위에만 놓인다 — 값은 레이아웃에서 온다.
        /// 스테이지마다 격자가 다를 수 있으므로 씬에 놓인 <see cref="StageObstructionMap"/> 의 레이아웃을 따른다.
        /// 맵이 없거나 레이아웃이 비었으면 추측한 숫자를 쓰지 않고 직렬화된 보수적 폴백(<c>gridSize</c>, 50×50)으로
        /// 떨어지며 — 근거 없는 전역 값이 조용히 통용되는 일이 없도록 경고를 남긴다.
        /// </summary>
        public Vector2Int GridSize
        {
            get
            {
                var map = ObstructionMap;
                if (map == null)
                {
                    WarnFallbackOnce("StageObstructionMap 을 찾지 못해");
                    return gridSize;
                }

                Vector2Int size = map.GridSize;
                // A zero or negative dimension means the map has no layout, so the serialized
                // fallback is used.
                if (size.x > 0 && size.y > 0)
                {
                    return size;
                }

                WarnFallbackOnce("StageObstructionMap 에 레이아웃이 꽂혀 있지 않아");
                return gridSize;
            }
        }

        public float PlacementRange => placementRange;

        /// <summary>
        /// 격자 레이아웃을 들고 있는 씬의 <see cref="StageObstructionMap"/>. 한 번 찾으면 캐시한다 — 배치는 프레임마다
        /// 일어나고 씬에서 컴포넌트를 찾는 호출은 비싸다. 씬이 바뀌면 <see cref="RefreshSceneReferences"/> 가 다시 찾는다.
        /// </summary>
        private StageObstructionMap ObstructionMap
        {
            get
            {
                if (obstructionMap != null)
                {
                    return obstructionMap;
                }
                if (mapResolved)
                {
                    return null;
                }
                mapResolved = true;
                // The assignment caches the result; a null result is remembered through
                // mapResolved.
                return obstructionMap = FindAnyObjectByType<StageObstructionMap>();
            }
        }

        private void WarnFallbackOnce(string why)
        {
            if (warnedFallback)
            {
                return;
            }
            warnedFallback = true;
            Debug.LogWarning(
                $"{nameof(RoadPlacementValidator)}: {why} 격자 크기를 직렬화 값으로 대신 쓴다 — {gridSize}. " +
                "이 스테이지의 격자가 이와 다르면 씬에 StageObstructionMap 을 놓고 레이아웃 데이터를 꽂아야 한다.",
                this);
        }

        private void Awake()
        {
            RefreshSceneReferences();
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        private void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= HandleSceneLoaded;
        }

        /// <summary>씬이 바뀌면 씬 안 참조를 직렬화된 채로 믿지 않고 다시 찾는다.</summary>
        private void HandleSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            RefreshSceneReferences();
        }

        /// <summary>
        /// Resets every cache so the next read resolves against the newly loaded scene.
        /// </summary>
        private void RefreshSceneReferences()
        {
            mapResolved = false;
            chainResolved = false;
            chainCache = null;
            warnedFallback = false;   // 씬이 바뀌면 이번 씬의 격자 사정으로 다시 한 번 알린다

            if (roadManager == null)
            {
                roadManager = GetComponent<RoadManager>();
            }

            if (roadManager == null)
            {
                roadManager = FindAnyObjectByType<RoadManager>();
            }

            // An explicit source that is not a StageObstructionMap still lets the map be found in
            // the scene for grid size and goal data.
            obstructionMap = obstructionSource ? obstructionSource as StageObstructionMap : null;
            if (obstructionMap == null)
            {
                obstructionMap = FindAnyObjectByType<StageObstructionMap>();
            }

            // An explicit source that implements IRoadCellObstruction takes priority over the map
            // for obstruction checks.
            obstruction = obstructionSource ? obstructionSource as IRoadCellObstruction : null;
            if (obstruction == null)
            {
                obstruction = obstructionMap;
            }
        }

        /// <summary>이 칸에 지금 놓을 수 있는지. 판단만 하고 아무것도 바꾸지 않는다.</summary>
        public bool CanPlace(Vector3 playerPosition, Vector2Int cell, RoadTilePiece piece, bool hasTileInHand)
        {
            return Evaluate(playerPosition, cell, piece, hasTileInHand) == RoadPlacementBlockReason.None;
        }

        public RoadPlacementBlockReason Evaluate(
            Vector3 playerPosition,
            Vector2Int cell,
            RoadTilePiece piece,
            bool hasTileInHand,
            RoadJointFix joint = default)
        {
            // The order of checks sets which single reason is reported when several apply; cheap
            // bounds checks run before any tile or obstruction lookups.
            if (!hasTileInHand)
            {
                return RoadPlacementBlockReason.NoTileInHand;
            }

            if (!RoadPlacementRules.IsWithinGrid(cell, GridSize))
            {
                return RoadPlacementBlockReason.OutsideGrid;
            }

            if (!RoadPlacementRules.IsWithinReach(playerPosition, cell, placementRange))
            {
                return RoadPlacementBlockReason.OutOfReach;
            }

            if (roadManager && !roadManager.CanInstallTile(cell))
            {
                return RoadPlacementBlockReason.OccupiedCell;
            }

            if (obstruction != null && obstruction.IsObstructed(cell))
            {
                return RoadPlacementBlockReason.Obstructed;
            }

            return EvaluateConnection(cell, piece, joint);
        }

        /// <summary>플레이어 거리를 재지 않는 쪽 — 조준 대상 칸이 멀어도 판단할 수 있도록.</summary>
        public RoadPlacementBlockReason EvaluateCell(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint = default)
        {
            if (!RoadPlacementRules.IsWithinGrid(cell, GridSize))
            {
                return RoadPlacementBlockReason.OutsideGrid;
            }

            if (roadManager && !roadManager.CanInstallTile(cell))
            {
                return RoadPlacementBlockReason.OccupiedCell;
            }

            if (obstruction != null && obstruction.IsObstructed(cell))
            {
                return RoadPlacementBlockReason.Obstructed;
            }

            return EvaluateConnection(cell, piece, joint);
        }

        private RoadPlacementBlockReason EvaluateConnection(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint)
        {
            // Connection is not required for the first tile, when the rule is off, or when no
            // RoadManager exists.
            if (!requireConnection || !roadManager || roadManager.PlacedCount == 0)
            {
                return RoadPlacementBlockReason.None;
            }

            // 길 끝이 이미 목표에 닿았으면 더 놓지 않는다.
            if (TipIsGoal())
            {
                return RoadPlacementBlockReason.GoalConnected;
            }

            // 이음 땜이 있으면 그 후보가 주 조각과 한 조로 성립해야 한다.
            if (joint.IsRequired && !IsValidJoint(cell, joint))
            {
                return RoadPlacementBlockReason.Disconnected;
            }

            if (!CanAnchorAt(cell) || !TryScore(cell, piece, joint, out _))
            {
                return RoadPlacementBlockReason.Disconnected;
            }

            return RoadPlacementBlockReason.None;
        }

        /// <summary>길 끝 칸이 목표 칸인지.</summary>
        private bool TipIsGoal()
        {
            var layout = ObstructionMap != null ? ObstructionMap.Layout : null;
            var chain = Chain;
            return layout != null && chain != null && chain.HasTip && chain.Tip == layout.GoalCell;
        }

        /// <summary>
        /// 이음 땜 후보가 주 조각과 한 조로 성립하는지:
        /// 이웃(4방향) 칸이고 바꿀 수 있으며, 그 칸에서 쓰이는 연결이 하나 이하이고 이음 조각이 그 연결을 모두 덮을 때만.
        /// </summary>
        private bool IsValidJoint(Vector2Int cell, RoadJointFix joint)
        {
            if (!IsNeighbour(cell, joint.Cell) || !roadManager.CanReplaceTile(joint.Cell))
            {
                return false;
            }

            // A neighbour with two or more used links is part of the path through it and cannot be
            // rerouted.
            var used = UsedConnections(joint.Cell);
            if (CountBits(used) > 1)
            {
                return false;
            }

            // 쓰이는 연결은 보존한다.
            return (joint.Piece.Connections & used) == used;
        }

        private static bool IsNeighbour(Vector2Int a, Vector2Int b)
        {
            var delta = a - b;
            // Manhattan distance exactly 1: edge neighbours only, no diagonals and not the same
            // cell.
            return Mathf.Abs(delta.x) + Mathf.Abs(delta.y) == 1;
        }

        /// <summary>
        /// 길 끝이 없으면 어디든 된다. 있으면 그 끝에 이어지는 칸이어야 한다.
        /// </summary>
        private bool CanAnchorAt(Vector2Int cell)
        {
            var chain = Chain;
            if (chain == null || !chain.HasTip)
            {
                return true;
            }

            return chain.IsExtensionOfTip(cell);
        }

        private RoadChain Chain
        {
            get
            {
                if (chainResolved)
                {
                    return chainCache;
                }

                chainResolved = true;
                // A chain found once stays cached, even when null, until the scene reloads.
                return chainCache = roadChain ? roadChain : FindAnyObjectByType<RoadChain>();
            }
        }

        /// <summary>이 칸이 깔린 도로의 어느 칸과 이어지는지</summary>
        public bool ConnectsToNeighbour(Vector2Int cell, RoadTilePiece piece)
        {
            return CanAnchorAt(cell) && TryScore(cell, piece, RoadJointFix.None, out _);
        }

        /// <summary>부착 점수: 각 방향의 이웃과 서로 이어지거나 그 이웃이 목표 마무리 칸이면 +1.</summary>
        private bool TryScore(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint, out int score)
        {
            score = 0;
            if (!roadManager)
            {
                return false;
            }

            var chain = Chain;   // 한 번만 푼다 — 방향 4개를 도는 동안 캐시 확인을 반복하지 않으려고
            var anyTip = chain != null && chain.HasTip;
            var tip = anyTip ? chain.Tip : default;
            var connected = false;
            // The goal cell counts as a link even before it is turned, since the goal turn will
            // make it face this cell.
            var goalTurn = GoalTurn(cell, piece, joint);

            foreach (var direction in RoadTilePiece.AllDirections)
            {
                var neighbor = cell + RoadTilePiece.Offset(direction);

                // 이음 땜 칸은 그 조각이 놓인 것으로 본다.
                if (TryGetPieceWithJoint(neighbor, joint, out var other))
                {
                    if (RoadPlacementRules.AreMutuallyConnected(piece, other, direction) ||
                        (goalTurn.IsRequired && goalTurn.Cell == neighbor))
                    {
                        score++;
                        if (anyTip && neighbor == tip)
                        {
                            connected = true;
                        }
                    }
                }
            }

            // 경로 끝이 정해져 있으면 그 끝 칸과 반드시 이어져야 한다.
            if (anyTip && !connected)
            {
                score = 0;
                return false;
            }

            return score > 0;
        }

        private bool TryGetPieceWithJoint(Vector2Int cell, RoadJointFix joint, out RoadTilePiece piece)
        {
            if (joint.IsRequired && joint.Cell == cell)
            {
                piece = joint.Piece;
                return true;
            }
            return roadManager.TryGetPiece(cell, out piece);
        }

        /// <summary>
        /// 모든 형상과 회전을 돌려 보고, 이웃과 가장 많이 이어지는 조각으로 바꾼다. 이어지는 것이 없으면 false.
        /// </summary>
        public bool TryFitRotation(Vector2Int cell, RoadTilePiece piece, out RoadTilePiece fitted)
        {
            fitted = piece;
            if (!CanAnchorAt(cell))
            {
                return false;
            }

            var best = 0;
            var found = false;
            for (var i = 0; i < RoadTilePiece.AllShapes.Length; i++)
            {
                // The search starts from the held shape so that, on a tie, the current shape and
                // rotation win.
                var shape = ShapeAt(piece.Shape, i);
                for (var rotation = 0; rotation < 4; rotation++)
                {
                    // Rotation steps are added to the current one; this relies on RoadTilePiece
                    // wrapping values past 3.
                    var candidate = new RoadTilePiece(shape, piece.RotationSteps + rotation);
                    // Strictly greater keeps the first candidate found on ties.
                    if (TryScore(cell, candidate, RoadJointFix.None, out var score) && score > best)
                    {
                        best = score;
                        fitted = candidate;
                        found = true;
                    }
                }
            }
            return found;
        }

        private static RoadTileShape ShapeAt(RoadTileShape first, int index)
        {
            var shapes = RoadTilePiece.AllShapes;
            var start = System.Array.IndexOf(shapes, first);
            if (start < 0)
            {
                start = 0;
            }
            return shapes[(start + index) % shapes.Length];
        }

        /// <summary>
        /// 회전만으로 맞춘 결과와, 이웃 칸 하나를 이음 땜으로 바꿔 함께 놓는 결과를 비교해 점수가 높은 쪽을 고른다.
        /// 이음 땜 쪽이 더 높을 때만 <paramref name="joint"/> 를 채운다. 둘 다 안 되면 fitted=원본, joint=None.
        /// </summary>
        public bool TryFitWithJoint(Vector2Int cell, RoadTilePiece piece, out RoadTilePiece fitted, out RoadJointFix joint)
        {
            fitted = piece;
            joint = RoadJointFix.None;
            if (!roadManager)
            {
                return false;
            }

            // 이음 땜이 없는 기준.
            var hasBase = TryFitRotation(cell, piece, out var baseFitted);
            var bestScore = 0;
            if (hasBase)
            {
                // The base score is the bar a joint option must beat strictly, so on a tie no
                // joint is proposed.
                TryScore(cell, baseFitted, RoadJointFix.None, out bestScore);
            }

            var bestJointFitted = default(RoadTilePiece);
            var bestJointSlot = RoadJointFix.None;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if (!TryFitJointAt(cell, direction, out var jointFitted, out var slot))
                {
                    continue;
                }

                if (TryScore(cell, jointFitted, slot, out var score) && score > bestScore)
                {
                    bestScore = score;
                    bestJointFitted = jointFitted;
                    bestJointSlot = slot;
                }
            }

            if (bestJointSlot.IsRequired)
            {
                fitted = bestJointFitted;
                joint = bestJointSlot;
                return true;
            }

            if (hasBase)
            {
                fitted = baseFitted;
            }

            return hasBase;
        }

        /// <summary>
        /// 한 방향의 이웃 칸을 이음 땜으로 삼아 이음 조각과 주 조각을 한 세트로 정한다.
        /// 이웃 칸에 바꿀 수 있는 조각이 있고, 쓰이는 연결이 하나 이하이며, 아직 이 칸 쪽을 가리키지 않을 때만.
        /// 이음 조각은 이 칸 쪽과 쓰이는 연결(없으면 곧장 건너편)을 잇는다. 주 조각은 이웃 쪽과 길 끝 쪽
        /// (없으면 돌릴 수 있는 목표 쪽, 그것도 없으면 반대쪽)을 잇는다. 실패하면 <paramref name="joint"/> = None.
        /// </summary>
        private bool TryFitJointAt(Vector2Int cell, RoadDirection toNeighbour, out RoadTilePiece fitted, out RoadJointFix joint)
        {
            fitted = default;
            joint = RoadJointFix.None;
            if (!CanAnchorAt(cell))
            {
                return false;
            }

            var neighbor = cell + RoadTilePiece.Offset(toNeighbour);

            // 이음 땜은 조각이 있고 되돌릴 수 있는 칸에만 놓인다.
            if (!roadManager.TryGetPiece(neighbor, out var neighborPiece))
            {
                return false;
            }

            if (!roadManager.CanReplaceTile(neighbor))
            {
                return false;
            }

            // Zero or one used link is allowed; with zero the joint piece runs straight across.
            var used = UsedConnections(neighbor);
            if (CountBits(used) > 1)
            {
                return false;
            }

            var slot = RoadTilePiece.Opposite(toNeighbour);
            // A neighbour already facing this cell needs no repair; the plain rotation search
            // covers it.
            if (neighborPiece.ConnectsTo(slot))
            {
                return false;
            }

            // 이음 조각: 이 칸 쪽 + 쓰이는 연결(없으면 곧장 건너편).
            var onward = used != RoadDirection.None ? used : toNeighbour;
            if (!RoadTilePiece.TryFind(slot | onward, out var jointFitted))
            {
                return false;
            }

            // 주 조각: 이웃 쪽 + 길 끝 쪽(없으면 목표 쪽, 그것도 없으면 반대쪽).
            var other = RoadTilePiece.Opposite(toNeighbour);
            // Toward the tip first so the main piece keeps the path joined; a tip in the joint's
            // own direction is skipped since both ends cannot face the same way.
            if (TryDirectionToTip(cell, out var toTip) && toTip != toNeighbour)
            {
                other = toTip;
            }
            else if (TryTurnableGoal(cell, out var toGoal) && toGoal != toNeighbour)
            {
                other = toGoal;
            }

            if (!RoadTilePiece.TryFind(toNeighbour | other, out fitted))
            {
                return false;
            }

            joint = new RoadJointFix(neighbor, jointFitted);
            return true;
        }

        /// <summary>
        /// 놓을 칸의 한 변에 돌릴 수 있는 목표 칸이 붙어 있고 조각이 그쪽을 가리키면, 목표 칸을 이 칸과 이어지게 돌린 조각.
        /// 그 목표 칸이 이음 땜 칸이거나 성립하지 않으면 None(목표 칸을 건드리지 않는다).
        /// </summary>
        public RoadJointFix GoalTurn(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint = default)
        {
            if (!TryTurnableGoal(cell, out var toGoal) || !piece.ConnectsTo(toGoal))
            {
                return RoadJointFix.None;
            }

            var targetCell = cell + RoadTilePiece.Offset(toGoal);
            // One cell cannot be both the joint and the goal turn, so the joint takes priority.
            if (joint.IsRequired && joint.Cell == targetCell)
            {
                return RoadJointFix.None;
            }

            // 목표 칸은 놓는 칸 쪽과 그 반대쪽을 잇는 곧은 조각으로 돌린다.
            if (!RoadTilePiece.TryFind(RoadTilePiece.Opposite(toGoal) | toGoal, out var target))
            {
                return RoadJointFix.None;
            }

            return new RoadJointFix(targetCell, target);
        }

        /// <summary>
        /// 놓을 칸의 네 변 가운데 목표 칸이 붙은 방향. 목표 칸에 바꿀 수 있는 조각이 있고, 아직 이 칸 쪽을 가리키지 않으며,
        /// 쓰이는 연결이 없을 때만 true.
        /// </summary>
        private bool TryTurnableGoal(Vector2Int cell, out RoadDirection toGoal)
        {
            toGoal = RoadDirection.None;
            var layout = ObstructionMap != null ? ObstructionMap.Layout : null;
            if (layout == null || !layout.HasGoal || !roadManager)
            {
                return false;
            }

            var goalCell = layout.GoalCell;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if (cell + RoadTilePiece.Offset(direction) != goalCell)
                {
                    continue;
                }

                // The goal cell is adjacent but holds no piece, so there is nothing to turn and no
                // other side can match.
                if (!roadManager.TryGetPiece(goalCell, out var goalPiece))
                {
                    return false;
                }

                if (!roadManager.CanReplaceTile(goalCell))
                {
                    return false;
                }

                // 목표 칸이 이미 이 칸 쪽을 가리키거나 다른 연결이 쓰이고 있으면 굴리지 않는다.
                if (goalPiece.ConnectsTo(RoadTilePiece.Opposite(direction)))
                {
                    return false;
                }

                // A goal already linked to any road is left alone so turning it cannot break that
                // link.
                if (UsedConnections(goalCell) != RoadDirection.None)
                {
                    return false;
                }

                toGoal = direction;
                return true;
            }

            return false;
        }

        /// <summary>이 칸에서 길 끝 칸이 붙은 방향(이웃이 아니면 false).</summary>
        private bool TryDirectionToTip(Vector2Int cell, out RoadDirection direction)
        {
            direction = RoadDirection.None;
            var chain = Chain;
            if (chain == null || !chain.HasTip)
            {
                return false;
            }

            var tip = chain.Tip;
            foreach (var candidate in RoadTilePiece.AllDirections)
            {
                if (cell + RoadTilePiece.Offset(candidate) == tip)
                {
                    direction = candidate;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A link counts as used only where both this piece and the neighbour face each other.
        /// </summary>
        private RoadDirection UsedConnections(Vector2Int cell)
        {
            if (!roadManager.TryGetPiece(cell, out var piece))
            {
                return RoadDirection.None;
            }

            var used = RoadDirection.None;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if (roadManager.TryGetPiece(cell + RoadTilePiece.Offset(direction), out var other) &&
                    RoadPlacementRules.AreMutuallyConnected(piece, other, direction))
                {
                    used |= direction;
                }
            }
            return used;
        }

        private static int CountBits(RoadDirection directions)
        {
            var count = 0;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if ((directions & direction) != 0)
                {
                    count++;
                }
            }
            return count;
        }
    }
}
