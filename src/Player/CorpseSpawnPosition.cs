/*
 * Picks where a corpse should lie so that it is standable and reachable, using a navigation world
 * built over the stage obstruction map. Observe records the latest standable spot the player was
 * seen on. TryResolve keeps the death point when it passes. Otherwise it anchors on that spot or
 * on a clear player spawn cell, and searches nearby grid cells for the point closest to the death
 * that the anchor can reach. Clear is the shared test for both standing and moving.
 */
using System;
using CallaDex.Enemy;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>마지막으로 관측한 바닥 위치를 기준으로 시체 위치를 찾는다.</summary>
    public sealed class CorpseSpawnPosition
    {
        /// <summary>
        /// Every check runs five times: at the point, and 0.2 units to each side on x and z. A spot
        /// hard against an obstacle therefore fails.
        /// </summary>
        private static readonly Vector3[] Padding =
        {
            Vector3.zero,
            new Vector3(0.2f, 0f, 0f), new Vector3(-0.2f, 0f, 0f),
            new Vector3(0f, 0f, 0.2f), new Vector3(0f, 0f, -0.2f)
        };

        private readonly StageObstructionMap map;
        private readonly EnemyNavigationWorld world;
        /// <summary>
        /// lastFloor is the latest observed position that passed Clear; lastObserved is the last
        /// one examined, whether standable or not.
        /// </summary>
        private Vector3? lastFloor;
        private Vector3? lastObserved;

        public CorpseSpawnPosition(StageObstructionMap map)
        {
            this.map = map;
            world = new EnemyNavigationWorld(map, false);
        }

        /// <summary>
        /// The same point passed twice tests standing there, and two distinct points test the path
        /// between them. It fails as soon as any of the five offset probes fails.
        /// </summary>
        public bool Clear(Vector3 from, Vector3 to)
        {
            foreach (var offset in Padding)
            {
                if (!world.CanMove(from + offset, to + offset, 0.1f))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>최근 바닥만 보관하고 관측 사이클마다 제자리 판정을 반복하지 않는다.</summary>
        public void Observe(Vector3 position)
        {
            if (lastObserved.HasValue)
            {
                var delta = new Vector2(position.x - lastObserved.Value.x, position.z - lastObserved.Value.z);
                // Moves under 0.25 units horizontally are ignored (0.0625 is 0.25 squared), so a
                // standing player isn't rechecked; height is not compared.
                if (delta.sqrMagnitude < 0.0625f)
                {
                    return;
                }
            }

            lastObserved = position;
            if (Clear(position, position))
            {
                lastFloor = position;
            }
        }

        public bool TryResolve(Vector3 death, out Vector3 position)
        {
            position = death;
            // The stored floor is rechecked, since obstructions can change after it was observed.
            var resolvedFloor = lastFloor.HasValue && Clear(lastFloor.Value, lastFloor.Value);
            // The death point is kept when it is standable and, if a valid floor exists, reachable
            // from that floor.
            if (Clear(death, death) && (!resolvedFloor || Clear(lastFloor.Value, death)))
            {
                return true;
            }

            // Non-finite coordinates would break the search below; on false, position still holds
            // the death point.
            if (!float.IsFinite(death.x) || !float.IsFinite(death.z))
            {
                return false;
            }

            Vector3 anchor;
            if (resolvedFloor)
            {
                anchor = lastFloor.Value;
            }
            else
            {
                // With no usable floor, the anchor is the first player spawn cell in layout order
                // that passes Clear; the layout JSON is parsed on each such call.
                var layoutAsset = map.Layout.SourceLayout;
                var source = layoutAsset != null ? JsonUtility.FromJson<SpawnLayout>(layoutAsset.text) : null;
                if (source == null || source.spawn == null || source.spawn.players == null)
                {
                    return false;
                }

                var foundAnchor = false;
                anchor = default;
                foreach (var cell in source.spawn.players)
                {
                    anchor = RoadGrid.CellToWorld(new Vector2Int(cell.x, cell.y), 0f);
                    if (Clear(anchor, anchor))
                    {
                        foundAnchor = true;
                        break;
                    }
                }

                if (!foundAnchor)
                {
                    return false;
                }
            }

            var best = anchor;
            var nearest = double.PositiveInfinity;

            // Keeps the candidate reachable from the anchor that has the smallest horizontal
            // squared distance to the death, computed in double.
            void Consider(Vector3 point)
            {
                var distanceX = (double)point.x - death.x;
                var distanceZ = (double)point.z - death.z;
                var distance = distanceX * distanceX + distanceZ * distanceZ;
                if (distance >= nearest || !Clear(anchor, point))
                {
                    return;
                }

                nearest = distance;
                best = point;
            }

            // Bisects from floor toward the death for the farthest fraction still reachable from
            // both floor and anchor. Twenty halvings narrow it to about a millionth of the
            // segment, and low starts at 0, so floor itself is the fallback candidate.
            void Refine(Vector3 floor)
            {
                if (!Clear(anchor, floor))
                {
                    return;
                }

                var low = 0f;
                var high = 1f;
                for (var i = 0; i < 20; i++)
                {
                    var midpoint = (low + high) * 0.5f;
                    var point = floor + (death - floor) * midpoint;
                    if (Clear(floor, point) && Clear(anchor, point))
                    {
                        low = midpoint;
                    }
                    else
                    {
                        high = midpoint;
                    }
                }

                Consider(floor + (death - floor) * low);
            }

            // Only cells within a square of this half-width around the death are tried: the
            // anchor's distance plus 2.
            var radius = (new Vector2(anchor.x - death.x, anchor.z - death.z)).magnitude + 2f;
            Refine(anchor);
            for (var y = map.Layout.OriginY; y < map.GridSize.y; y++)
            {
                for (var x = 0; x < map.GridSize.x; x++)
                {
                    const float cellSize = 2f;
                    var floor = RoadGrid.CellToWorld(new Vector2Int(x, y), 0f);
                    if (Mathf.Abs(floor.x - death.x) > radius || Mathf.Abs(floor.z - death.z) > radius)
                    {
                        continue;
                    }

                    // The second start is the death point clamped into the cell's 2-unit square
                    // with a 0.501 margin: cell x = 3 spans 6 to 8, giving 6.501 to 7.499.
                    var inside = new Vector3(
                        Mathf.Clamp(death.x, x * cellSize + 0.501f, (x + 1) * cellSize - 0.501f),
                        0f,
                        Mathf.Clamp(death.z, y * cellSize + 0.501f, (y + 1) * cellSize - 0.501f));
                    Refine(inside);
                    Refine(floor);
                }
            }

            if (double.IsPositiveInfinity(nearest))
            {
                return false;
            }

            // Only x and z come from the search; the death height is kept.
            position = new Vector3(best.x, death.y, best.z);
            return true;
        }

        /// <summary>
        /// These mirror the JSON shape spawn.players[], with integer x and y cells, for
        /// JsonUtility.
        /// </summary>
        [Serializable]
        private sealed class SpawnLayout
        {
            public Spawn spawn;
        }

        [Serializable]
        private sealed class Spawn
        {
            public Cell[] players;
        }

        [Serializable]
        private sealed class Cell
        {
            public int x;
            public int y;
        }
    }
}
