/*
 * Finds a safe world position to return to by testing candidates in order of increasing distance.
 * It first tries the origin itself and then grid cells within 10 units of it. If that fails, it
 * repeats the search from the supply point over the whole grid. Ties in distance are broken by
 * cell X and then Z, so the same inputs always give the same position.
 */
using System;
using System.Collections.Generic;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>Chooses a safe return position near the origin or, failing that, near the supply point.</summary>
    public static class EnemyEscape
    {
        public const float ExitRange = 1f;

        /// <summary>
        /// Holds a candidate list that callers can pass in to reuse between calls. When the
        /// argument is null, a fresh buffer is created for that call only.
        /// </summary>
        public sealed class ReturnBuffer
        {
            internal readonly List<(float Distance, int X, int Z, Vector3 Position)> Cells = new List<(float, int, int, Vector3)>();
        }

        /// <summary>Tries the origin first within a 13-cell-wide window, then scans the whole grid around the supply point.</summary>
        public static bool TryReturnPosition(Vector3 origin, Vector2Int size, Vector3 supply, Func<Vector3, bool> safe, out Vector3 position, ReturnBuffer buffer = null)
        {
            position = default;
            // Rejects empty grids and grids larger than the navigation buffer limit; the product
            // is computed in long so large sizes cannot wrap.
            if (size.x <= 0 || size.y <= 0 || (long)size.x * size.y > EnemyNavigation.MaximumCells) return false;
            foreach (var source in new[] { (Position: origin, Human: true), (Position: supply, Human: false) })
            {
                // Candidates are flattened to y = 0, so safe() always sees ground-level points.
                var candidate = source.Position; candidate.y = 0f;
                if (!float.IsFinite(candidate.x) || !float.IsFinite(candidate.z)) continue;
                if (safe(candidate)) { position = candidate; return true; }
                var cell = RoadGrid.WorldToCell(candidate);
                // Origin windows span up to 6 cells on each side and are clamped to the grid; long
                // arithmetic keeps extreme cell values from overflowing. For example, cell (3, 4)
                // on a 20x20 grid scans X 0..9 and Z 0..10.
                var minX = source.Human ? (int)Math.Max(0L, cell.x - 6L) : 0;
                var maxX = source.Human ? (int)Math.Min(size.x - 1L, cell.x + 6L) : size.x - 1;
                var minZ = source.Human ? (int)Math.Max(0L, cell.y - 6L) : 0;
                var maxZ = source.Human ? (int)Math.Min(size.y - 1L, cell.y + 6L) : size.y - 1;
                if (buffer == null) buffer = new ReturnBuffer();
                var cells = buffer.Cells; cells.Clear();
                for (var x = minX; x <= maxX; x++) for (var z = minZ; z <= maxZ; z++)
                {
                    // sqrMagnitude is squared, so the limit of 100 keeps only origin cells within
                    // 10 world units. The supply pass keeps every cell.
                    var world = RoadGrid.CellToWorld(new Vector2Int(x, z)); var distance = (world - candidate).sqrMagnitude; if (!source.Human || distance <= 100f) cells.Add((distance, x, z, world));
                }
                cells.Sort((a, b) => { var value = a.Distance.CompareTo(b.Distance); if (value == 0) value = a.X.CompareTo(b.X); return value == 0 ? a.Z.CompareTo(b.Z) : value; });
                foreach (var item in cells) if (safe(item.Position)) { position = item.Position; return true; }
            }
            return false;
        }
    }
}
