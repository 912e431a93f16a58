/*
 * Lays the road that exists when a stage starts: first an optional departure path whose interior
 * cells take their shapes from their neighbors, then straight segments of configured or default
 * length. Lay runs from Awake and, on a client, again when ConfigureFlatProfile supplies a
 * streamed plan. With road authority, each cell is installed into the RoadManager and optionally
 * locked. Without it, cells are only gathered and handed to RoadManager.ExpectLockedCells. The
 * stage number that sets the default length comes from the obstruction map's layout or the
 * carriage mover's goal layout.
 */
#nullable disable
using UnityEngine;

namespace CallaDex.Stage
{
    // 단제 시작부터 놓여 있는 도로.
    //
    // 직선 길이는 KingConfig.GetStartRoadLengthFor 로 얻는다. 설정이 없으면 8칸이다.
    [DisallowMultipleComponent]
    public sealed class RoadStartupLayout : MonoBehaviour
    {
        [SerializeField] private RoadManager roadManager;
        [SerializeField] private KingConfig config;

        [SerializeField] private Segment[] segments = System.Array.Empty<Segment>();
        [SerializeField] private bool lockLaidTiles = true;

        private StageObstructionMap obstructionMap;

        // 출발선까지 이어지는 예정 도로.
        private EndlessFlatMap.Cell[] departureRoad;

        // 스트리밍 월드의 평지 계획을 받는다. 권위가 없으면 곧바로 놓일 칸을 모은다.
        public void ConfigureFlatProfile(EndlessFlatMap.Road[] roads, EndlessFlatMap.Cell[] departurePath = null)
        {
            // roads must not be null, since Array.ConvertAll throws on a null array. Every plan
            // segment runs North with its own length, and a length of 0 falls back to the stage
            // length in Lay.
            departureRoad = departurePath;
            segments = System.Array.ConvertAll(roads, road => new Segment
            {
                Start = new Vector2Int(road.x, road.y),
                Direction = RoadDirection.North,
                Length = road.length
            });
            // With authority the plan is only stored, and it is laid the next time Lay runs.
            if (!RoadManager.HasAuthority)
            {
                Lay();
            }
        }

        private RoadManager Roads
            => roadManager != null ? roadManager : roadManager = FindAnyObjectByType<RoadManager>();

        private StageLayoutData Layout
        {
            get
            {
                // Prefers the obstruction map's layout and falls back to the carriage mover's goal
                // layout; both searches repeat while nothing is found.
                if (Obstructions != null && Obstructions.Layout != null)
                {
                    return Obstructions.Layout;
                }
                var mover = FindAnyObjectByType<KingCarriageMover>();
                return mover != null ? mover.GoalLayout : null;
            }
        }

        private StageObstructionMap Obstructions
        {
            get
            {
                if (obstructionMap != null)
                {
                    return obstructionMap;
                }

                return obstructionMap = FindAnyObjectByType<StageObstructionMap>();
            }
        }

        private void Awake()
        {
            Lay();
        }

        // 첫 직선의 시작 칸 바닥 위 좌표.
        public bool TryGetStartPosition(out Vector3 position)
        {
            position = default;
            // A first segment with Direction None gives no start position, even when later
            // segments exist.
            if (segments == null || segments.Length == 0 || segments[0].Direction == RoadDirection.None)
                return false;

            position = RoadGrid.CellToWorld(segments[0].Start);
            return true;
        }

        public void Lay()
        {
            var roads = Roads;
            if (roads == null || segments == null)
            {
                return;
            }

            bool authority = RoadManager.HasAuthority;

            // 손님에게는 놓지 않고 놓일 칸만 모은다.
            var planned = new System.Collections.Generic.HashSet<Vector2Int>();

            // Returns false to stop the current run. On authority this happens when installation
            // fails; otherwise it happens when the cell was already gathered, so a repeated cell
            // ends the run.
            bool Place(Vector2Int cell, RoadTilePiece piece)
            {
                if (!authority)
                {
                    return planned.Add(cell);
                }
                if (!roads.TryInstallTile(cell, piece))
                {
                    return false;
                }
                if (lockLaidTiles)
                {
                    roads.LockTile(cell);
                }
                return true;
            }

            if (config == null)
            {
                var mover = FindAnyObjectByType<KingCarriageMover>();
                if (mover != null)
                {
                    config = mover.Config;
                }
            }
            // Without any layout the stage is taken as 1, and without any config the straight
            // length is 8.
            int stage = Layout != null ? Layout.StageNumber : 1;
            int length = config != null ? config.GetStartRoadLengthFor(stage) : 8;

            // 출발 도로는 앞뒤 칸을 이어 모양을 고른다. 양 끝 칸은 놓지 않는다.
            if (departureRoad != null)
            {
                // Only interior cells are laid, because each end lacks a neighbor on one side; a
                // path of two cells or fewer lays nothing.
                for (int i = 1; i < departureRoad.Length - 1; i++)
                {
                    EndlessFlatMap.Cell before = departureRoad[i - 1];
                    EndlessFlatMap.Cell current = departureRoad[i];
                    EndlessFlatMap.Cell after = departureRoad[i + 1];
                    // Directions point from the current cell toward each neighbor. For example,
                    // before (2,4), current (3,4) and after (3,5) give West and North, so the
                    // piece for West|North is looked up.
                    RoadDirection enters = Dir(before.x - current.x, before.y - current.y);
                    RoadDirection exits = Dir(after.x - current.x, after.y - current.y);
                    // The TryFind result is not checked, so a combination with no matching piece
                    // places whatever value piece holds.
                    RoadTilePiece.TryFind(enters | exits, out var piece);
                    var cell = new Vector2Int(current.x, current.y);
                    if (!Place(cell, piece))
                    {
                        // The first failing cell ends the departure path, but the segments below
                        // still run.
                        break;
                    }
                }
            }

            // When a departure path is present, segment 0 is skipped and laying starts at index 1.
            for (int e = departureRoad != null ? 1 : 0; e < segments.Length; e++)
            {
                var seg = segments[e];
                if (seg.Direction == RoadDirection.None)
                {
                    continue;
                }
                // A Length of 0 takes the stage length, for example 8 without a config.
                int count = seg.Length > 0 ? seg.Length : length;
                // East and West use rotation 1 and every other direction uses rotation 0, so North
                // and South share one straight piece.
                int rotation = (seg.Direction == RoadDirection.East || seg.Direction == RoadDirection.West) ? 1 : 0;
                var piece = new RoadTilePiece(RoadTileShape.Straight, rotation);
                var cell = seg.Start;
                for (int i = 0; i < count; i++)
                {
                    if (!Place(cell, piece))
                    {
                        break;
                    }
                    // Steps one cell along the segment's direction after each placed tile; a
                    // failure stops only that segment.
                    cell += RoadTilePiece.Offset(seg.Direction);
                }
            }

            if (!authority)
            {
                // Tells clients which cells will arrive locked; null is passed when locking is
                // off.
                roads.ExpectLockedCells(lockLaidTiles ? planned : null);
            }
        }

        private static RoadDirection Dir(int dx, int dy)
        {
            // The horizontal difference wins. When both differences are 0, as for a repeated cell,
            // the result is North.
            if (dx > 0)
                return RoadDirection.East;
            if (dx < 0)
                return RoadDirection.West;
            if (dy >= 0)
                return RoadDirection.North;
            return RoadDirection.South;
        }

        [System.Serializable]
        private struct Segment
        {
            public Vector2Int Start;
            public RoadDirection Direction;
            /// <summary>
            /// 0 means Lay uses the stage start length.
            /// </summary>
            [Min(0)] public int Length;
        }
    }
}
