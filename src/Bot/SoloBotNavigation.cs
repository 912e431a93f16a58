/*
 * Provides grid pathing helpers for the helper. ClearApproach samples a straight world-space
 * segment every quarter unit and tests each sampled cell with a caller-supplied predicate. Find
 * runs a four-neighbour breadth-first search inside a size-bounded grid and rebuilds the path from
 * a predecessor map. An optional Workspace lets repeated searches reuse one queue, map and list.
 * The returned path is that workspace's list, so the next search with the same workspace
 * overwrites it.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Bot
{
    /// <summary>Singleplayer-only helper pathing.</summary>
    public static class SoloBotNavigation
    {
        /// <summary>
        /// The order sets the expansion order, so among equally short paths the search prefers up,
        /// then right, down and left.
        /// </summary>
        public static readonly Vector2Int[] Directions =
            { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

        /// <summary>Reused between searches to avoid per-search allocations.</summary>
        public sealed class Workspace
        {
            internal readonly Queue<Vector2Int> Queue = new();
            internal readonly Dictionary<Vector2Int, Vector2Int> Previous = new();
            internal readonly List<Vector2Int> Path = new();
        }

        /// <summary>True when the straight line between the points crosses no blocked cell.</summary>
        public static bool ClearApproach(Vector3 from, Vector3 to, System.Func<Vector2Int, bool> blocked)
        {
            // A distance of 1.0 gives 4 steps and samples t = 0, .25, .5, .75 and 1. A zero
            // distance still gives 1 step, so both endpoints are tested and nothing divides by
            // zero.
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(from, to) / .25f));
            for (int i = 0; i <= steps; i++)
                if (blocked(RoadGrid.WorldToCell(Vector3.Lerp(from, to, i / (float)steps)))) return false;
            return true;
        }

        /// <summary>Breadth-first search over grid cells.</summary>
        public static bool Find(Vector2Int size, Vector2Int start, System.Func<Vector2Int, bool> blocked,
            System.Func<Vector2Int, bool> goal, out List<Vector2Int> path,
            System.Func<Vector2Int, Vector2Int, bool> canTraverse = null, Workspace workspace = null)
        {
            workspace ??= new Workspace();
            path = null;
            // Only the bounds of start are checked, not blocked(start). A start that satisfies
            // goal returns a one-cell path.
            if (start.x < 0 || start.y < 0 || start.x >= size.x || start.y >= size.y) return false;
            Queue<Vector2Int> queue = workspace.Queue; queue.Clear();
            Dictionary<Vector2Int, Vector2Int> previous = workspace.Previous; previous.Clear();
            // The start maps to itself, which marks it visited and ends the backtracking loop
            // below.
            queue.Enqueue(start); previous[start] = start;
            while (queue.Count > 0) {
                Vector2Int at = queue.Dequeue();
                if (goal(at)) {
                    path = workspace.Path; path.Clear(); path.Add(at);
                    while (at != start) { at = previous[at]; path.Add(at); }
                    path.Reverse(); return true;
                }
                foreach (Vector2Int d in Directions) {
                    Vector2Int next = at + d;
                    // previous doubles as the visited set. Cells are marked when enqueued, so each
                    // cell enters the queue at most once.
                    if (next.x < 0 || next.y < 0 || next.x >= size.x || next.y >= size.y || previous.ContainsKey(next) || blocked(next)) continue;
                    if (canTraverse != null && !canTraverse(at, next)) continue;
                    previous[next] = at; queue.Enqueue(next);
                }
            }
            // No reachable goal cell was found, so path stays null.
            return false;
        }
    }
}
