/*
 * Turns placed road tiles into the carriage's route, one cell per call. TryGetNextTile moves from
 * the cell under the given position to the first neighbour whose tile opens back toward it. It
 * skips the cell behind, which is the last cell left or, on the first step, the cell opposite the
 * heading. It then records the cell it left in previousCell. CanReachGoal runs the same walk on a
 * copy of that state and changes nothing. ResetPath clears the state, and it runs whenever the
 * manager bound in OnEnable raises OnTilesReset.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 설치된 도로 조각을 이어, 마차가 갈 길을 내놓는다.
    /// <para>두 칸은 서로를 향해 열려 있을 때만 이어진다. 닫힌 강 칸은 지나가지 않는다.</para>
    /// </summary>
    public class RoadKingPathProvider : MonoBehaviour, IKingPathProvider
    {
        [Header("References")]
        [Tooltip("깔린 도로의 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;

        [Tooltip("강 칸이 다리로 열렸는지 확인할 쪽. 비우면 씬에서 찾는다. 없으면 확인을 건너뛴다.")]
        [SerializeField] private StageObstructionMap obstructionMap;

        [Header("Path")]
        [Tooltip("돌려줄 타일 중심의 높이. 마차가 올라설 면에 맞춘다.")]
        [SerializeField] private float tileHeight;

        [Tooltip("첫 걸음에서 나아갈 방향. None 이면 이어진 아무 방향으로나 간다.")]
        [SerializeField] private RoadDirection firstStepDirection;

        /// <summary>
        /// The cell that the carriage left on the last successful step. It stands as the "behind"
        /// cell, so the walk never turns back on itself, and it counts only while hasPreviousCell
        /// is true.
        /// </summary>
        private Vector2Int previousCell;
        private bool hasPreviousCell;
        private bool loggedBlock;   // 같은 진단을 매 프레임 쏟아내지 않는다
        private bool warnedMissingRoads;
        /// <summary>
        /// The instance that was subscribed in OnEnable, kept so OnDisable removes the handler from
        /// that same instance.
        /// </summary>
        private RoadManager boundRoads;

        public void ConfigureStartDirection(RoadDirection direction) => firstStepDirection = direction;

        /// <summary>
        /// While the field is unset, each access searches the scene again. The first match is
        /// cached in the serialized field.
        /// </summary>
        private RoadManager Roads => roadManager != null
            ? roadManager
            : (roadManager = FindAnyObjectByType<RoadManager>());

        private StageObstructionMap Obstructions => obstructionMap != null
            ? obstructionMap
            : (obstructionMap = FindAnyObjectByType<StageObstructionMap>());

        private void OnEnable()
        {
            boundRoads = Roads;
            if (boundRoads != null) boundRoads.OnTilesReset += ResetPath;
        }

        private void OnDisable()
        {
            if (boundRoads != null)
            {
                boundRoads.OnTilesReset -= ResetPath;
                boundRoads = null;
            }
        }

        /// <summary>다음 행차를 위해 길을 가던 상태를 초기화한다.</summary>
        public void ResetPath()
        {
            previousCell = Vector2Int.zero;
            hasPreviousCell = false;
            loggedBlock = false;
        }

        public bool TryGetNextTile(Vector3 fromPosition, Vector3 forward,
            out Vector3 tileCenter)
            => TryFindNextTile(fromPosition, forward, out tileCenter);

        /// <summary>
        /// Walks forward from the carriage's current state to test whether goalCell is reachable.
        /// It never writes previousCell or hasPreviousCell. A goal with a negative coordinate is
        /// rejected at once.
        /// </summary>
        public bool CanReachGoal(Vector3 fromPosition, Vector3 forward, Vector2Int goalCell,
            Vector3? pendingTarget = null)
        {
            RoadManager roads = Roads;
            if (roads == null || goalCell.x < 0 || goalCell.y < 0) return false;

            StageObstructionMap obstructions = Obstructions;
            Vector2Int current = RoadGrid.WorldToCell(pendingTarget ?? fromPosition);
            Vector2Int? behind = BehindCell(current, forward);
            bool started = hasPreviousCell;

            if (pendingTarget.HasValue)
            {
                // When the carriage is already heading for a target, the walk starts there. The
                // target must first be the connected neighbour of previousCell in the direction of
                // that step. Without a prior step (started false) the check fails.
                Vector3 enteringForward = RoadGrid.CellToWorld(current)
                    - RoadGrid.CellToWorld(previousCell);
                if (!started || !TryConnectCells(roads, obstructions, previousCell,
                        ToDirection(enteringForward), out Vector2Int enteredCell) || enteredCell != current)
                    return false;
            }

            // 깔린 도로 수보다 많이 걷지 않는다. 길이 돌아도 끝난다.
            for (int pass = 0; pass <= roads.PlacedCount; pass++)
            {
                bool onRoad = roads.TryGetPiece(current, out _);
                if (obstructions != null && obstructions.IsRiverClosed(current)) return false;
                // The goal counts only if a tile lies on it. Reaching the goal cell on bare ground
                // is a failure.
                if (current == goalCell) return onRoad;
                // Only the starting cell may lack a tile. Once the walk has moved, leaving the
                // road ends it.
                if (!onRoad && started) return false;
                if (!TrySelectNextCell(roads, obstructions, current, behind, started,
                        out Vector2Int next)) return false;

                behind = current;
                current = next;
                started = true;
            }
            return false;
        }

        /// <summary>진행 방향 쪽으로 이어지고 반대쪽으로도 이어지는 타일을 찾는다.</summary>
        private bool TryFindNextTile(Vector3 fromPosition, Vector3 forward,
            out Vector3 tileCenter)
        {
            tileCenter = Vector3.zero;

            RoadManager roads = Roads;
            if (roads == null)
            {
                if (!warnedMissingRoads)
                {
                    warnedMissingRoads = true;
                    Debug.LogWarning($"{nameof(RoadKingPathProvider)}: {nameof(RoadManager)}를 찾지 못해 길을 읽을 수 없다.", this);
                }
                return false;
            }

            Vector2Int current = RoadGrid.WorldToCell(fromPosition);
            Vector2Int? behind = BehindCell(current, forward);
            StageObstructionMap obstructions = Obstructions;

            // Passing hasPreviousCell as started means firstStepDirection restricts only the first
            // step after a reset.
            if (TrySelectNextCell(roads, obstructions, current, behind, hasPreviousCell, out Vector2Int next))
            {
                // Stores the cell being left, not the next one. The next call, made from the new
                // cell, then excludes it as behind.
                previousCell = current;
                hasPreviousCell = true;
                loggedBlock = false;
                tileCenter = RoadGrid.CellToWorld(next, tileHeight);
                return true;
            }

            // 길이 막혔다. 같은 진단은 한 번만 남긴다.
            if (!roads.TryGetPiece(current, out RoadTilePiece here))
            {
                if (loggedBlock) return false;
                loggedBlock = true;
                Debug.LogWarning(
                    $"[행차중단진단] 마차가 도로 밖 칸 {current}(월드 {fromPosition:F2})에 있고, 이어진 이웃 타일도 없다. "
                    + $"behind={behind} forward={forward:F2}", this);
                return false;
            }

            if (loggedBlock) return false;
            loggedBlock = true;

            var report = new System.Text.StringBuilder();
            // Each candidate line shows the same conditions that TryConnectCells tests, so the
            // failing one can be read off directly.
            report.Append($"[행차중단진단] 마차 칸 {current} piece={here.Shape}@{here.RotationSteps}° "
                          + $"conns={here.Connections} behind={behind} forward={forward:F2}. 후보:");
            foreach (RoadDirection d in RoadTilePiece.AllDirections)
            {
                Vector2Int n = current + RoadTilePiece.Offset(d);
                bool cellOpen = here.ConnectsTo(d);
                bool isBehind = behind.HasValue && n == behind.Value;
                bool hasNeighbour = roads.TryGetPiece(n, out RoadTilePiece other);
                bool otherOpens = hasNeighbour && other.ConnectsTo(RoadTilePiece.Opposite(d));
                bool riverClosed = obstructions != null && obstructions.IsRiverClosed(n);
                report.Append(
                    $"\n  {d} {n}: 이쪽타일열림={cellOpen} behind={isBehind} 이웃도로={hasNeighbour}"
                    + (hasNeighbour ? $"({other.Shape}@{other.RotationSteps}° {other.Connections})" : "")
                    + $" 이웃도열림={otherOpens} 강닫힘={riverClosed}");
            }
            Debug.LogWarning(report.ToString(), this);
            return false;
        }

        /// <summary>
        /// After the first step, the previous cell is the answer. Before it, the cell one step
        /// against the heading is used. A zero heading gives null, so no neighbour is excluded.
        /// </summary>
        private Vector2Int? BehindCell(Vector2Int current, Vector3 forward)
        {
            if (hasPreviousCell) return previousCell;

            // 첫 걸음은 이전 칸이 없다. 진행 방향의 반대쪽 칸을 뒤로 본다.
            RoadDirection backward = ToDirection(forward);
            return backward == RoadDirection.None
                ? null : current + RoadTilePiece.Offset(RoadTilePiece.Opposite(backward));
        }

        /// <summary>진행 방향이 X 축에 가까우면 동/서, Z 축에 가까우면 북/남으로 정규화한다.</summary>
        private static RoadDirection ToDirection(Vector3 forward)
        {
            // The y component is ignored, so a purely vertical heading has no direction.
            if (Mathf.Abs(forward.x) < Mathf.Epsilon && Mathf.Abs(forward.z) < Mathf.Epsilon)
                return RoadDirection.None;

            // A tie goes to the x axis: (1, 0, 1) becomes East and (-1, 0, 1) becomes West. For
            // (0.5, 0, -0.8), z is larger, so the result is South.
            if (Mathf.Abs(forward.x) >= Mathf.Abs(forward.z))
                return forward.x >= 0f ? RoadDirection.East : RoadDirection.West;

            return forward.z >= 0f ? RoadDirection.North : RoadDirection.South;
        }

        private bool TrySelectNextCell(RoadManager roads, StageObstructionMap obstructions,
            Vector2Int current, Vector2Int? behind, bool started, out Vector2Int nextCell)
        {
            nextCell = default;

            // The first connecting direction in AllDirections wins, so at a junction that order
            // decides the branch taken.
            foreach (RoadDirection direction in RoadTilePiece.AllDirections)
            {
                // Before the first step, a set firstStepDirection is the only direction tried.
                if (!started && firstStepDirection != RoadDirection.None
                    && direction != firstStepDirection)
                    continue;

                Vector2Int candidate = current + RoadTilePiece.Offset(direction);
                if (behind.HasValue && candidate == behind.Value) continue;

                if (TryConnectCells(roads, obstructions, current, direction, out candidate))
                {
                    nextCell = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>두 칸이 서로를 향해 열려 있고, 어느 쪽도 닫힌 강 칸이 아닐 때만 잇는다.</summary>
        private static bool TryConnectCells(RoadManager roads, StageObstructionMap obstructions,
            Vector2Int current, RoadDirection direction, out Vector2Int neighbour)
        {
            neighbour = current + RoadTilePiece.Offset(direction);
            // A current cell without a tile skips its own opening check. That lets a carriage
            // standing off the road step onto any neighbour that opens back toward it.
            if (roads.TryGetPiece(current, out RoadTilePiece currentPiece)
                && !currentPiece.ConnectsTo(direction)) return false;
            if (!roads.TryGetPiece(neighbour, out RoadTilePiece nextPiece)) return false;
            if (!nextPiece.ConnectsTo(RoadTilePiece.Opposite(direction))) return false;
            // Without an obstruction map, river cells are not checked.
            return obstructions == null || (!obstructions.IsRiverClosed(current)
                && !obstructions.IsRiverClosed(neighbour));
        }
    }
}
