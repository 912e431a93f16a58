/*
 * Decides which cells of a scene's grid an enemy may spawn on. The constructor samples the
 * walkable and sight-blocking callbacks once per cell and labels connected walkable regions with a
 * breadth-first search. A second, multi-source search counts walking steps from each cell to the
 * nearest exit, and a final pass marks the regions that hold a reachable target. Check then
 * applies the spawn rules in a fixed order and reports the first one a cell breaks, and Candidates
 * runs Check over every cell and tallies the failures. Exits and Targets are read only while
 * constructing, but King, UnknownViewer and Viewers are read on every Check call, so later changes
 * to them take effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>
    /// Position is on the ground plane in the same units as the cell size, and Yaw is in degrees.
    /// Alive matters only for the near-player rule: dead viewers still block a cell by seeing it.
    /// </summary>
    public readonly struct EnemySpawnViewer
    {
        public readonly Vector2 Position;
        public readonly float Yaw;
        public readonly bool Alive;

        public EnemySpawnViewer(Vector2 position, float yaw, bool alive)
        {
            Position = position;
            Yaw = yaw;
            Alive = alive;
        }
    }

    /// <summary>
    /// A null King makes every usable cell fail with NoKing, and UnknownViewer set fails every cell
    /// after that check. A null Exits makes the grid's border cells the exits.
    /// </summary>
    public sealed class EnemySpawnSiteScene
    {
        public Vector2? King;
        public bool UnknownViewer;
        public readonly List<EnemySpawnViewer> Viewers = new();
        public readonly List<Vector2> Targets = new();
        public IReadOnlyList<Vector2Int> Exits;
    }

    public sealed class EnemySpawnCandidates
    {
        public readonly List<Vector2Int> Cells = new();
        /// <summary>
        /// The array is indexed by the reject reason cast to int, and Describe's name table must
        /// keep the same order.
        /// </summary>
        public readonly int[] Rejected = new int[10];

        public string Describe()
        {
            var names = new[]
            {
                "grid", "no_king", "unknown_viewer", "blocked", "king_distance", "near_player",
                "in_sight", "no_target", "no_exit", "short_exit",
            };
            var rejects = new List<string>();
            for (var i = 0; i < Rejected.Length; i++)
                if (Rejected[i] > 0) rejects.Add($"{names[i]}={Rejected[i]}");
            // Only non-zero counts are listed, for example "blocked=3,in_sight=7", and the result
            // is an empty string when nothing was rejected.
            return string.Join(",", rejects);
        }
    }

    /// <summary>One scene's walkable grid together with the rules that decide where an enemy may
    /// spawn on it.</summary>
    public sealed class EnemySpawnSiteMap
    {
        public const float KingMin = 24, KingMax = 40, PlayerMin = 12, SightRange = 20, ExitMin = 20;
        const float SightStep = 0.25f;
        // The grid is capped so a hostile or stale map cannot ask for tens of millions of cells.
        const long MaximumCells = 262_144;
        static readonly Vector2Int[] Directions =
        {
            new(0, 1), new(1, 0), new(0, -1), new(-1, 0),
        };
        /// <summary>
        /// Only rows originY to height-1 are stored, and Index maps cell (x, y) to (y - originY) *
        /// width + x.
        /// </summary>
        readonly int width, height, originY;
        readonly bool sideExitsOnly;
        readonly float cellSize;
        readonly bool usable;
        readonly bool[] walkable, sight, targetComponent;
        readonly int[] component, exitSteps;
        readonly EnemySpawnSiteScene scene;

        public EnemySpawnSiteMap(Vector2Int size, float cellSize, Func<Vector2Int, bool> blocked,
            Func<Vector2, Vector2, bool> clear, Func<Vector2Int, bool> sightBlocked,
            EnemySpawnSiteScene scene, int originY = 0, bool sideExitsOnly = false)
        {
            width = size.x; height = size.y; this.originY = originY;
            this.sideExitsOnly = sideExitsOnly;
            this.cellSize = cellSize; this.scene = scene ?? new EnemySpawnSiteScene();
            // The product is taken in long so that an oversized size cannot overflow int before
            // the cap test. For example, 600 by 500 rows gives 300,000 cells, which exceeds the
            // cap, so the map becomes unusable.
            var count = (long)width * (height - originY);
            if (width <= 0 || height <= originY || originY < 0 || count > MaximumCells
                || !float.IsFinite(cellSize) || cellSize <= 0f)
            {
                // With empty arrays and usable left false, Check returns Grid for every cell and
                // never indexes these arrays.
                walkable = sight = targetComponent = Array.Empty<bool>();
                component = exitSteps = Array.Empty<int>();
                return;
            }
            usable = true;
            var cells = (int)count;
            walkable = new bool[cells]; sight = new bool[cells];
            for (var i = 0; i < cells; i++)
            {
                var c = Cell(i);
                sight[i] = sightBlocked(c);
                var p = Centre(c);
                // Passing the same point twice asks whether the cell centre itself is clear.
                walkable[i] = !blocked(c) && clear(p, p);
            }
            component = new int[cells];
            Array.Fill(component, -1);
            var components = 0;
            var queue = new Queue<int>();
            // A neighbour joins a region only if it is walkable, still unlabelled, and clear from
            // the current centre to its own. Region ids run from 0 upward without gaps, which is
            // what sizes targetComponent.
            for (var start = 0; start < cells; start++)
            {
                if (!walkable[start] || component[start] >= 0) continue;
                component[start] = components;
                queue.Enqueue(start);
                while (queue.Count > 0)
                {
                    var current = queue.Dequeue();
                    var cell = Cell(current);
                    foreach (var d in Directions)
                    {
                        var next = cell + d;
                        if (!Contains(next)) continue;
                        var nextIndex = Index(next);
                        if (!walkable[nextIndex] || component[nextIndex] >= 0
                            || !clear(Centre(cell), Centre(next))) continue;
                        component[nextIndex] = components;
                        queue.Enqueue(nextIndex);
                    }
                }
                components++;
            }
            // Distance is a walk, not an as-the-crow-flies ruler.
            var exits = this.scene.Exits is { } slots ? new HashSet<Vector2Int>(slots) : null;
            // Every exit cell starts at 0 steps and −1 means no exit is reachable. The clear test
            // runs from the new cell toward the one nearer the exit, which is the direction an
            // enemy would walk out.
            exitSteps = new int[cells];
            Array.Fill(exitSteps, -1);
            for (var i = 0; i < cells; i++)
                if (walkable[i] && (exits != null ? exits.Contains(Cell(i)) : IsBorder(Cell(i))))
                {
                    exitSteps[i] = 0;
                    queue.Enqueue(i);
                }
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                var cell = Cell(current);
                foreach (var d in Directions)
                {
                    var next = cell + d;
                    if (!Contains(next)) continue;
                    var nextIndex = Index(next);
                    if (!walkable[nextIndex] || exitSteps[nextIndex] >= 0
                        || !clear(Centre(next), Centre(cell))) continue;
                    // A cell two moves from the nearest exit gets 2. The breadth-first order
                    // guarantees that the first value written is the shortest walk.
                    exitSteps[nextIndex] = exitSteps[current] + 1;
                    queue.Enqueue(nextIndex);
                }
            }
            // A region counts as having a target only if some finite in-grid target lies in one of
            // its walkable cells and is clear from that cell's centre.
            targetComponent = new bool[components];
            foreach (var target in this.scene.Targets)
            {
                if (!float.IsFinite(target.x) || !float.IsFinite(target.y)) continue;
                var cell = CellOf(target);
                if (!Contains(cell)) continue;
                var found = component[Index(cell)];
                if (found >= 0 && clear(Centre(cell), target)) targetComponent[found] = true;
            }
        }

        bool Contains(Vector2Int c) => c.x >= 0 && c.y >= originY && c.x < width && c.y < height;
        int Index(Vector2Int c) => (c.y - originY) * width + c.x;
        /// <summary>
        /// This is the inverse of Index. With width 10 and originY 5, index 23 gives cell (3, 7).
        /// </summary>
        Vector2Int Cell(int index) => new(index % width, index / width + originY);
        /// <summary>
        /// With sideExitsOnly set, only the leftmost and rightmost columns are exits.
        /// </summary>
        bool IsBorder(Vector2Int c)
            => c.x == 0 || c.x == width - 1 || (!sideExitsOnly && (c.y == originY || c.y == height - 1));

        /// <summary>
        /// No originY offset is applied, because cell y values are absolute rows.
        /// </summary>
        Vector2Int CellOf(Vector2 p) => new(Mathf.FloorToInt(p.x / cellSize), Mathf.FloorToInt(p.y / cellSize));

        public Vector2 Centre(Vector2Int c) => new((c.x + 0.5f) * cellSize, (c.y + 0.5f) * cellSize);

        static float Length(float dx, float dz) => Mathf.Sqrt(dx * dx + dz * dz);

        // The line is sampled every quarter unit, both ends included.
        bool SightLineBlocked(Vector2 from, Vector2 to)
        {
            var length = Length(to.x - from.x, to.y - from.y);
            // A length of 1.1 gives ceil(4.4) = 5 steps and 6 samples. A zero length still samples
            // the point twice. Samples that fall outside the grid never block.
            var steps = Math.Max(1, (int)Mathf.Ceil(length / SightStep));
            for (var i = 0; i <= steps; i++)
            {
                var t = (float)i / steps;
                var cell = CellOf(new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t));
                if (Contains(cell) && sight[Index(cell)]) return true;
            }
            return false;
        }

        bool Sees(EnemySpawnViewer viewer, Vector2 point)
        {
            var dx = point.x - viewer.Position.x;
            var dz = point.y - viewer.Position.y;
            var planned = dx * dx + dz * dz;
            if (planned > SightRange * SightRange) return false;
            // A viewer standing exactly on the point skips the cone test and only needs a clear
            // line.
            if (planned > 0f)
            {
                // Yaw is in degrees about the vertical, so the heading is (sin, cos) of that
                // angle; the field of view is ±45° around it.
                var radians = viewer.Yaw * (Math.PI / 180);
                var ahead = dx * (float)Math.Sin(radians) + dz * (float)Math.Cos(radians);
                // Both the range and the field borders count as seen.
                if (ahead < 0f || 2f * ahead * ahead < planned) return false;
            }
            return !SightLineBlocked(viewer.Position, point);
        }

        public EnemySpawnReject? Check(Vector2Int cell)
        {
            // Rules run in this order, and a cell is counted only under the first rule it fails.
            if (!usable || !Contains(cell)) return EnemySpawnReject.Grid;
            if (scene.King == null) return EnemySpawnReject.NoKing;
            if (scene.UnknownViewer) return EnemySpawnReject.UnknownViewer;
            var index = Index(cell);
            if (!walkable[index]) return EnemySpawnReject.Blocked;
            var point = Centre(cell);
            var king = scene.King.Value;
            var kingDistance = Length(point.x - king.x, point.y - king.y);
            // The negated comparisons make a NaN distance fail as well. Both bounds are inclusive,
            // so 24 and 40 pass.
            if (!(kingDistance >= KingMin) || !(kingDistance <= KingMax)) return EnemySpawnReject.KingDistance;
            foreach (var viewer in scene.Viewers)
            {
                if (viewer.Alive && Length(point.x - viewer.Position.x, point.y - viewer.Position.y) < PlayerMin)
                    return EnemySpawnReject.NearPlayer;
            }
            foreach (var viewer in scene.Viewers)
            {
                // The sight rule covers all viewers, alive or not.
                if (Sees(viewer, point)) return EnemySpawnReject.InSight;
            }
            if (!targetComponent[component[index]]) return EnemySpawnReject.NoTarget;
            var steps = exitSteps[index];
            if (steps < 0) return EnemySpawnReject.NoExit;
            // With a cell size of 2, 9 steps give 18, which fails, while 10 steps give 20, which
            // passes.
            if (steps * cellSize < ExitMin) return EnemySpawnReject.ShortExit;
            return null;
        }

        /// <summary>Every cell that passes <see cref="Check"/>, with a count of why each other one
        /// failed, so a wave that cannot be placed says which rule leaves no room.</summary>
        public EnemySpawnCandidates Candidates()
        {
            var candidates = new EnemySpawnCandidates();
            // An unusable grid reports a single Grid rejection instead of one per cell.
            if (!usable) { candidates.Rejected[(int)EnemySpawnReject.Grid] = 1; return candidates; }
            // Cells are visited column by column, so Cells keeps that order.
            for (var x = 0; x < width; x++)
                for (var y = originY; y < height; y++)
                {
                    var c = new Vector2Int(x, y);
                    var reason = Check(c);
                    if (reason is { } found) candidates.Rejected[(int)found]++;
                    else candidates.Cells.Add(c);
                }
            return candidates;
        }

        /// <summary>Quadrant 0 is ahead of the King, 1 its right, 2 behind, 3 its left.</summary>
        public int QuadrantOf(Vector2Int cell)
            => scene.King == null ? 0 : EnemySpawnSites.Quadrant(scene.King.Value, Centre(cell));
    }
}
