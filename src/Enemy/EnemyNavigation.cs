/*
 * Computes shortest grid paths from one world origin using a lazily expanded Dijkstra search.
 * Rebuild resets reusable buffers and seeds the start cell and/or its neighbours with
 * straight-line costs. ExpandUntil settles cells only as far as a query needs, through a min-heap
 * that skips stale entries. The field persists across TryDistance, TryRoute, TryNearest, TryExit,
 * TryNearestExit and TryApproach until the next Rebuild. Walkability and line-of-sight come from
 * caller callbacks, and rows below originY are outside the grid.
 */
using System;
using System.Collections.Generic;
using CallaDex.Stage;
using Unity.Profiling;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>Reusable single-source Dijkstra search for enemy movement.</summary>
    public sealed class EnemyNavigation
    {
        /// <summary>
        /// Caps the number of active cells, which bounds the three per-cell arrays. EnemyEscape
        /// also checks this limit.
        /// </summary>
        public const int MaximumCells = 256 * 1024;
        public const int MaxShortcutPoints = 8;

        private Vector2Int size;
        private Vector2Int start;
        /// <summary>
        /// First active row. Index and Contains treat rows below it as absent.
        /// </summary>
        private int originY;
        private Vector3 origin;
        /// <summary>
        /// Insertion counter stored with each heap entry, so entries with equal keys pop in the
        /// order they were pushed.
        /// </summary>
        private ulong order;
        private Func<Vector2Int, bool> blocked;
        private Func<Vector3, Vector3, bool> segmentClear;
        /// <summary>
        /// Null means every boundary cell of the active rows counts as an exit.
        /// </summary>
        private HashSet<Vector2Int> exits;

        public EnemyNavigation(Vector2Int size, Vector3 origin, Func<Vector2Int, bool> blocked, Func<Vector3, Vector3, bool> segmentClear, int originY = 0)
        {
            Rebuild(size, origin, blocked, segmentClear, originY);
        }

        /// <summary>Walks the cells crossed by a segment and fails on any blocked cell, including both sides of an exact corner crossing.</summary>
        public static bool GridSegmentClear(Vector2 from, Vector2 to, Func<Vector2Int, bool> blocked)
        {
            if (!float.IsFinite(from.x) || !float.IsFinite(from.y) || !float.IsFinite(to.x) || !float.IsFinite(to.y)) return false;
            var current = RoadGrid.WorldToCell(new Vector3(from.x, 0f, from.y));
            var destination = RoadGrid.WorldToCell(new Vector3(to.x, 0f, to.y));
            var stepX = Math.Sign(to.x - from.x); var stepZ = Math.Sign(to.y - from.y);
            var dx = (double)to.x - from.x; var dz = (double)to.y - from.y;
            if (blocked(current)) return false;
            while (current != destination)
            {
                var tx = current.x == destination.x ? double.PositiveInfinity : ((current.x + (stepX > 0 ? 1d : 0d)) * 2d - from.x) / dx;
                var tz = current.y == destination.y ? double.PositiveInfinity : ((current.y + (stepZ > 0 ? 1d : 0d)) * 2d - from.y) / dz;
                if (tx == tz && (blocked(new Vector2Int(current.x + stepX, current.y)) || blocked(new Vector2Int(current.x, current.y + stepZ)))) return false;
                if (tx <= tz) current.x += stepX;
                if (tz <= tx) current.y += stepZ;
                if (blocked(current)) return false;
            }
            return true;
        }

        /// <summary>Skips intermediate points that are reachable over a clear segment, looking ahead within MaxShortcutPoints.</summary>
        public static List<Vector2> ShortenPath(Vector2 origin, IReadOnlyList<Vector2> points, Func<Vector2, Vector2, bool> clear)
        {
            var result = new List<Vector2>(); var current = origin;
            for (var index = 0; index < points.Count; index++)
            {
                var furthest = index;
                while (furthest + 1 < points.Count && furthest + 1 - index < MaxShortcutPoints && clear(current, points[furthest + 1])) furthest++;
                result.Add(points[furthest]); current = points[furthest]; index = furthest;
            }
            return result;
        }

        public EnemySearchStatus Status { get; private set; }
        public EnemyNavigationStatus RouteStatus { get; private set; }
        public int ExpandedCells { get; private set; }
        /// <summary>
        /// Incremented by every Rebuild, including the one the constructor runs.
        /// </summary>
        public int SearchCount { get; private set; }
        public int BufferGrowthCount { get; private set; }
        public int RouteCount { get; private set; }

        private static readonly ProfilerMarker RebuildMarker = new ProfilerMarker("Enemy.Rebuild");
        private static readonly ProfilerMarker ExpandMarker = new ProfilerMarker("Enemy.Expand");
        private float[] distances = Array.Empty<float>();
        private int[] previous = Array.Empty<int>();
        private bool[] settled = Array.Empty<bool>();
        /// <summary>
        /// Binary min-heap ordered by tuple comparison: distance first, then insertion order, then
        /// index.
        /// </summary>
        private readonly List<(float Key, ulong Order, int Index)> frontier = new List<(float, ulong, int)>();

        /// <summary>
        /// Sift-up that moves parents down into the hole and writes the entry once at its final
        /// slot.
        /// </summary>
        private void Push((float Key, ulong Order, int Index) entry)
        {
            var child = frontier.Count;
            frontier.Add(entry);
            while (child > 0)
            {
                var parent = (child - 1) / 2;
                if (frontier[parent].CompareTo(entry) <= 0) break;
                frontier[child] = frontier[parent];
                child = parent;
            }
            frontier[child] = entry;
        }

        /// <summary>
        /// Requires a non-empty heap. It removes the last entry and sifts it down from the root.
        /// </summary>
        private (float Key, ulong Order, int Index) Pop()
        {
            var root = frontier[0];
            var tail = frontier[^1];
            frontier.RemoveAt(frontier.Count - 1);
            var parent = 0;
            while (parent * 2 + 1 < frontier.Count)
            {
                var child = parent * 2 + 1;
                if (child + 1 < frontier.Count && frontier[child + 1].CompareTo(frontier[child]) < 0) child++;
                if (tail.CompareTo(frontier[child]) <= 0) break;
                frontier[parent] = frontier[child];
                parent = child;
            }
            // Skipped when the popped root was the only entry, because that entry was already
            // removed.
            if (frontier.Count > 0) frontier[parent] = tail;
            return root;
        }

        /// <summary>
        /// Row-major offset, counted from row originY.
        /// </summary>
        private int Index(Vector2Int cell) { return (cell.y - originY) * size.x + cell.x; }
        private bool Contains(Vector2Int cell) { return cell.x >= 0 && cell.y >= originY && cell.x < size.x && cell.y < size.y; }

        /// <summary>
        /// Lists the left and right columns of every active row. When the width is 1, each cell
        /// appears twice.
        /// </summary>
        public static IReadOnlyList<Vector2Int> SideExits(Vector2Int size, int originY)
        {
            var exits = new List<Vector2Int>();
            for (var y = originY; y < size.y; y++) { exits.Add(new Vector2Int(0, y)); exits.Add(new Vector2Int(size.x - 1, y)); }
            return exits;
        }

        internal void Rebuild(Vector2Int size, Vector3 origin, Func<Vector2Int, bool> blocked, Func<Vector3, Vector3, bool> segmentClear, int originY)
        {
            using var profile = RebuildMarker.Auto();
            SearchCount++; ExpandedCells = 0;
            frontier.Clear(); order = 0; this.blocked = blocked; this.size = size; this.origin = origin;
            this.segmentClear = segmentClear; this.originY = originY; start = RoadGrid.WorldToCell(origin);
            // Row count excludes rows below originY; long prevents overflow before the
            // MaximumCells check.
            var count = (long)size.x * (size.y - originY);
            if (size.x <= 0 || size.y <= originY || originY < 0 || count > MaximumCells) { Status = EnemySearchStatus.UnsupportedGrid; return; }
            // Buffers only grow; the Fill and Clear below reset their whole length, including any
            // tail beyond count.
            if (distances.Length < count) { distances = new float[(int)count]; previous = new int[(int)count]; settled = new bool[(int)count]; BufferGrowthCount++; }
            Array.Fill(distances, float.PositiveInfinity);
            Array.Fill(previous, -1);
            Array.Clear(settled, 0, settled.Length);
            // segmentClear(origin, origin) checks that the origin point itself is admissible.
            if (!float.IsFinite(origin.x) || !float.IsFinite(origin.z) || !Contains(start) || !segmentClear(origin, origin))
            {
                Status = EnemySearchStatus.InvalidStart; return;
            }
            var centre = RoadGrid.CellToWorld(start);
            var startDistance = Horizontal(origin, centre);
            var exact = !blocked(start) && segmentClear(origin, centre);
            // An unusable start cell whose centre coincides with the origin gives no way to leave,
            // so the search is refused.
            if (!exact && startDistance <= 0.0001f) { Status = EnemySearchStatus.InvalidStart; return; }
            if (exact) Seed(start);
            // When the origin is off-centre or the start cell is unusable, neighbours are seeded
            // with their real straight-line distances instead of getting centre-based step costs.
            // If no seed succeeds, Status is still Complete but the frontier is empty.
            if (!exact || startDistance > 0.0001f)
                foreach (var direction in CallaDex.Bot.SoloBotNavigation.Directions) Seed(start + direction);
            Status = EnemySearchStatus.Complete;

            void Seed(Vector2Int cell)
            {
                if (!Contains(cell) || blocked(cell)) return;
                var cellCentre = RoadGrid.CellToWorld(cell);
                if (!segmentClear(origin, cellCentre)) return;
                var real = Horizontal(origin, cellCentre);
                distances[Index(cell)] = real;
                Push((real, order++, Index(cell)));
            }
        }

        /// <summary>
        /// A target of -1 expands the whole reachable grid. Otherwise expansion stops right after
        /// the target is settled, and later calls resume from the remaining frontier.
        /// </summary>
        private void ExpandUntil(int target)
        {
            if (frontier.Count == 0 || (target >= 0 && settled[target])) return;
            using var profile = ExpandMarker.Auto();
            while (frontier.Count > 0)
            {
                var current = Pop();
                // An entry whose key no longer matches its cell's distance was superseded by a
                // cheaper push and is skipped; this replaces decrease-key.
                if (current.Key != distances[current.Index]) continue;
                var cell = new Vector2Int(current.Index % size.x, current.Index / size.x + originY);
                settled[current.Index] = true;
                ExpandedCells++;
                foreach (var direction in CallaDex.Bot.SoloBotNavigation.Directions)
                {
                    var next = cell + direction;
                    if (!Contains(next) || blocked(next) || !segmentClear(RoadGrid.CellToWorld(cell), RoadGrid.CellToWorld(next))) continue;
                    // Every neighbour step costs a flat 2, whichever direction it takes.
                    var alt = current.Key + 2f; var ni = Index(next);
                    if (alt >= distances[ni]) continue;
                    distances[ni] = alt; previous[ni] = current.Index; Push((alt, order++, ni));
                }
                if (current.Index == target) break;
            }
        }

        public bool TryDistance(EnemyNavigationCandidate candidate, out float distance)
        {
            return TryDistance(candidate, out distance, out _, out _);
        }

        /// <summary>
        /// A candidate in the start cell with a clear straight line gets its direct distance and no
        /// cell path. Otherwise the candidate's cell is settled and the leg from its centre is
        /// added. For example, a cell distance of 4 plus 0.5 to the candidate gives 4.5.
        /// </summary>
        private bool TryDistance(EnemyNavigationCandidate candidate, out float distance, out Vector2Int cell, out bool direct)
        {
            distance = float.PositiveInfinity; cell = default; direct = false;
            if (Status != EnemySearchStatus.Complete || !float.IsFinite(candidate.Position.x) || !float.IsFinite(candidate.Position.z)) return false;
            cell = RoadGrid.WorldToCell(candidate.Position);
            if (cell == start && segmentClear(origin, candidate.Position))
            {
                distance = Horizontal(origin, candidate.Position);
                direct = true; return true;
            }
            if (!Contains(cell)) return false;
            ExpandUntil(Index(cell));
            if (!float.IsFinite(distances[Index(cell)]) || !segmentClear(RoadGrid.CellToWorld(cell), candidate.Position)) return false;
            distance = distances[Index(cell)] + Horizontal(RoadGrid.CellToWorld(cell), candidate.Position);
            return true;
        }

        public bool TryRoute(EnemyNavigationCandidate candidate, out EnemyNavigationRoute route)
        {
            route = null;
            if (!TryDistance(candidate, out var distance, out var cell, out var direct))
            {
                RouteStatus = Status == EnemySearchStatus.Complete ? EnemyNavigationStatus.RouteUnavailable : EnemyNavigationStatus.InvalidSearch;
                return false;
            }
            RouteStatus = EnemyNavigationStatus.Found;
            RouteCount++;
            var path = new List<Vector2Int>();
            // Follows predecessor links until a seed (-1) and reverses them. The path starts at a
            // seeded cell, and direct routes have no cells.
            if (!direct) for (var index = Index(cell); index >= 0; index = previous[index]) path.Add(new Vector2Int(index % size.x, index / size.x + originY));
            path.Reverse();
            route = new EnemyNavigationRoute(candidate.Id, cell, candidate.Position, distance, path);
            return true;
        }

        /// <summary>
        /// Evaluates each candidate's distance once, keeps the smallest with ties going to the
        /// lower Id, then builds only the winner's route.
        /// </summary>
        public bool TryNearest(IEnumerable<EnemyNavigationCandidate> candidates, out EnemyNavigationRoute route)
        {
            route = null;
            EnemyNavigationCandidate? best = null; var bestDistance = float.PositiveInfinity;
            foreach (var candidate in candidates)
                if (TryDistance(candidate, out var distance) && (!best.HasValue || distance < bestDistance || distance == bestDistance && candidate.Id < best.Value.Id))
                { best = candidate; bestDistance = distance; }
            return best.HasValue && TryRoute(best.Value, out route);
        }

        /// <summary>Possibly empty designated edge cells; null restores the complete boundary.</summary>
        public EnemyNavigation WithExits(IEnumerable<Vector2Int> designated)
        {
            if (designated == null) exits = null;
            else { exits ??= new HashSet<Vector2Int>(); exits.Clear(); exits.UnionWith(designated); }
            return this;
        }

        private bool IsExit(Vector2Int cell)
        {
            return exits == null ? cell.x == 0 || cell.y == originY || cell.x == size.x - 1 || cell.y == size.y - 1 : exits.Contains(cell);
        }

        public bool TryExit(Vector2Int cell, out EnemyNavigationRoute route)
        {
            route = null;
            // The exit's Id is its linear cell index.
            return Contains(cell) && IsExit(cell) && TryRoute(new EnemyNavigationCandidate((ulong)Index(cell), RoadGrid.CellToWorld(cell)), out route);
        }

        public bool TryNearestExit(out EnemyNavigationRoute route)
        {
            route = null; if (Status != EnemySearchStatus.Complete) return false;
            // Expands the full field, because every exit's distance must be final before they are
            // compared.
            ExpandUntil(-1);
            Vector2Int? best = null; var bestDistance = float.PositiveInfinity;
            void Consider(Vector2Int cell)
            {
                if (!Contains(cell)) return;
                var distance = distances[Index(cell)];
                // Ties go to lower x, then lower y. Unreached exits keep an infinite distance and
                // are never chosen, since a tie also needs an existing best.
                if (distance < bestDistance || (distance == bestDistance && best.HasValue && (cell.x < best.Value.x || cell.x == best.Value.x && cell.y < best.Value.y))) { best = cell; bestDistance = distance; }
            }
            if (exits != null) foreach (var cell in exits) Consider(cell);
            else
            {
                for (var z = originY; z < size.y; z++) { Consider(new Vector2Int(0, z)); Consider(new Vector2Int(size.x - 1, z)); }
                // Starts and ends one cell in from each side, so the corners already visited by
                // the column loop are not repeated.
                for (var x = 1; x < size.x - 1; x++) { Consider(new Vector2Int(x, originY)); Consider(new Vector2Int(x, size.y - 1)); }
            }
            return best.HasValue && TryExit(best.Value, out route);
        }

        /// <summary>
        /// Chooses the cheapest reachable point from which canInteract succeeds within range of the
        /// candidate. The origin itself counts at cost 0. canInteract is checked for null only
        /// after the other arguments pass validation.
        /// </summary>
        public bool TryApproach(EnemyNavigationCandidate candidate, float range, Func<Vector3, Vector3, bool> canInteract, out EnemyNavigationRoute route)
        {
            route = null;
            if (Status != EnemySearchStatus.Complete || !float.IsFinite(range) || range < 0f ||
                !float.IsFinite(candidate.Position.x) || !float.IsFinite(candidate.Position.z)) return false;
            if (canInteract == null) throw new ArgumentNullException(nameof(canInteract));
            Vector3? best = null; var bestDistance = float.PositiveInfinity;
            if (Horizontal(origin, candidate.Position) <= range && canInteract(origin, candidate.Position)) { best = origin; bestDistance = 0f; }
            // Scans the cell indices within range + 2 world units of the candidate, dividing by
            // the 2-unit cell width, clamped to the active rows.
            var maximumPad = range + 2f;
            var minX = Mathf.Clamp(Mathf.FloorToInt((candidate.Position.x - maximumPad) / 2f), 0, size.x - 1);
            var maxX = Mathf.Clamp(Mathf.FloorToInt((candidate.Position.x + maximumPad) / 2f), 0, size.x - 1);
            var minZ = Mathf.Clamp(Mathf.FloorToInt((candidate.Position.z - maximumPad) / 2f), originY, size.y - 1);
            var maxZ = Mathf.Clamp(Mathf.FloorToInt((candidate.Position.z + maximumPad) / 2f), originY, size.y - 1);
            for (var x = minX; x <= maxX; x++)
                for (var z = minZ; z <= maxZ; z++)
                {
                    var cell = RoadGrid.CellToWorld(new Vector2Int(x, z));
                    var from = new Vector3(candidate.Position.x, 0f, candidate.Position.z);
                    // Moves from the cell centre toward the candidate until within range, and
                    // stays at the centre if already close enough. For example, a centre 3 units
                    // away with range 1 moves 2 units and ends 1 unit from the candidate.
                    var to = Vector3.MoveTowards(cell, from, Mathf.Max(0f, Horizontal(cell, from) - range));
                    if (!segmentClear(cell, to) || !canInteract(to, candidate.Position)) continue;
                    // Strict less-than keeps the first point found on ties, scanning x ascending
                    // and then z ascending.
                    if (TryDistance(new EnemyNavigationCandidate(candidate.Id, to), out var distance) && (!best.HasValue || distance < bestDistance))
                    { best = to; bestDistance = distance; }
                }
            return best.HasValue && TryRoute(new EnemyNavigationCandidate(candidate.Id, best.Value), out route);
        }

        /// <summary>
        /// Distance in the XZ plane only; height is ignored.
        /// </summary>
        private static float Horizontal(Vector3 a, Vector3 b)
        {
            return new Vector2(a.x - b.x, a.z - b.z).magnitude;
        }
    }
}
