/*
 * Covers groups of adjacent stone or sand resource cells with one shared vein surface. On each
 * scene load, BuildNodes groups nodes that have no outcrop yet by type and grid cell. It
 * flood-fills four-connected cells within 0.6 height of the start cell. Each group of three or
 * more cells gets one Surface, and every node in it gets a MineralOutcropPatch child built from
 * that surface. Surface keeps the group's outer edges in a space of two units per cell. It
 * computes noisy lattice vertices on demand and caches each one.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace CallaDex.Resource
{
    /// <summary>
    /// 이어진 돌·모래 자원 칸을 하나의 광맥 면으로 덮는다.
    /// </summary>
    public static class MineralOutcrop
    {
        /// <summary>
        /// 이어진 칸들을 덮는 광맥 면.
        /// </summary>
        public sealed class Surface
        {
            /// <summary>
            /// Group membership, used to find outer edges and to probe which cells touch a rim
            /// vertex.
            /// </summary>
            private readonly HashSet<Vector2Int> cells;
            /// <summary>
            /// Cells of any node marked FlushOutcropEdges, whatever its type; may be null.
            /// </summary>
            private readonly HashSet<Vector2Int> flushCells;
            public readonly bool Sand;
            public readonly float Floor;
            /// <summary>
            /// Lattice points per cell side; lattice index L maps to L * 2 / Subdivisions, so 4
            /// gives steps of 0.5.
            /// </summary>
            public readonly int Subdivisions;
            /// <summary>
            /// Each entry is a segment (x1, z1, x2, z2) along a cell side that has no group
            /// neighbour.
            /// </summary>
            private readonly List<Vector4> edges = new List<Vector4>();
            private readonly Dictionary<Vector2Int, Vector3> vertices = new Dictionary<Vector2Int, Vector3>();
            /// <summary>
            /// Matched by exact value, so IsRim only recognises vertices returned by Vertex.
            /// </summary>
            private readonly HashSet<Vector3> rimVertices = new HashSet<Vector3>();
            // 둥근 외곽선의 다듬은 위치.
            private Dictionary<Vector2Int, Vector2> roundedRim;

            /// <summary>
            /// 이 꼭짓점이 광맥의 가장자리인지.
            /// </summary>
            public bool IsRim(Vector3 vertex) => rimVertices.Contains(vertex);

            public Surface(List<Vector2Int> connected, bool sand, float ground, int subdivisions = 2, HashSet<Vector2Int> flushCells = null, bool rounded = false)
            {
                this.flushCells = flushCells;
                cells = new HashSet<Vector2Int>(connected);
                Sand = sand;
                Floor = ground - 0.12f;
                Subdivisions = subdivisions;
                foreach (var c in connected)
                {
                    foreach (var d in Directions)
                    {
                        if (cells.Contains(c + d)) continue;
                        // Cell (1,0) spans x 2..4, so with no right neighbour it adds edge
                        // (4,0)-(4,2).
                        float x = c.x * 2, z = c.y * 2;
                        if (d == Vector2Int.left) edges.Add(new Vector4(x, z, x, z + 2));
                        if (d == Vector2Int.right) edges.Add(new Vector4(x + 2, z, x + 2, z + 2));
                        if (d == Vector2Int.down) edges.Add(new Vector4(x, z, x + 2, z));
                        if (d == Vector2Int.up) edges.Add(new Vector4(x, z + 2, x + 2, z + 2));
                    }
                }
                // Needs the edges above, so it must run after the loop.
                if (rounded) BuildRoundedRim();
            }

            private void BuildRoundedRim()
            {
                // 경계 조각을 따라 꼭짓점을 나란히 놓고, 여러 번 다듬어 모난 각을 둥글린다.
                var neighbours = new Dictionary<Vector2Int, HashSet<Vector2Int>>();
                foreach (var edge in edges)
                {
                    // Converts edge endpoints to lattice indices; with Subdivisions 4, edge
                    // (4,0)-(4,2) becomes (8,0)-(8,4).
                    var a = new Vector2Int(Mathf.RoundToInt(edge.x * Subdivisions / 2f), Mathf.RoundToInt(edge.y * Subdivisions / 2f));
                    var b = new Vector2Int(Mathf.RoundToInt(edge.z * Subdivisions / 2f), Mathf.RoundToInt(edge.w * Subdivisions / 2f));
                    // Each edge is 2 units long, so b - a is exactly Subdivisions along one axis
                    // and the integer division gives a unit step.
                    var step = (b - a) / Subdivisions;
                    for (int i = 0; i < Subdivisions; i++)
                    {
                        var p = a + step * i;
                        var q = p + step;
                        if (!neighbours.ContainsKey(p)) neighbours[p] = new HashSet<Vector2Int>();
                        if (!neighbours.ContainsKey(q)) neighbours[q] = new HashSet<Vector2Int>();
                        neighbours[p].Add(q); neighbours[q].Add(p);
                    }
                }
                roundedRim = new Dictionary<Vector2Int, Vector2>();
                // Seeds every rim point at its unsmoothed position, in the same space as edges.
                foreach (var key in neighbours.Keys) roundedRim[key] = (Vector2)key * (2f / Subdivisions);
                // Six smoothing passes each move a point 60% toward its neighbours' average. Every
                // pass reads only the previous pass, so iteration order does not matter.
                for (int pass = 0; pass < 6; pass++)
                {
                    var next = new Dictionary<Vector2Int, Vector2>();
                    foreach (var kv in neighbours)
                    {
                        var sum = Vector2.zero;
                        foreach (var other in kv.Value) sum += roundedRim[other];
                        next[kv.Key] = Vector2.Lerp(roundedRim[kv.Key], sum / kv.Value.Count, 0.6f);
                    }
                    roundedRim = next;
                }
            }

            public Vector3 Vertex(Vector2Int lattice)
            {
                // The first call fixes a vertex, so flushCells and roundedRim must already be set.
                if (vertices.TryGetValue(lattice, out var cached)) return cached;
                float x = lattice.x * (2f / Subdivisions), z = lattice.y * (2f / Subdivisions);
                float boundary = float.PositiveInfinity;
                foreach (var edge in edges)
                {
                    var a = new Vector2(edge.x, edge.y);
                    var b = new Vector2(edge.z, edge.w);
                    var p = new Vector2(x, z);
                    // Projects onto the segment and clamps to its ends; boundary ends as the
                    // distance to the nearest outer edge, for example 1 at the centre of a lone
                    // cell.
                    float t = Mathf.Clamp01(Vector2.Dot(p - a, b - a) / (b - a).sqrMagnitude);
                    boundary = Mathf.Min(boundary, Vector2.Distance(p, a + (b - a) * t));
                }
                // 비탈의 굵은 물결 + 얹힌 흙덩이 몇 개 + 가장자리의 둔덕. 수평으로도 흔들어 각이
                // 살짝 비껴 보이게 한다.
                float regional = Mathf.PerlinNoise(x * 0.071f + 43.1f, z * 0.071f + 6.03f);
                // 0 on the rim, about 0.55 at distance 1, and approaching 1 further in.
                float bank = 1f - Mathf.Exp(-boundary * 0.8f); // 가장자리에서 멀수록 높은 둔덕
                float relief = 0.3f + regional * 0.35f + bank * (1.05f + Crests(x, z) * (Sand ? 3.5f : 4.7f));
                // 비탈에 흙덩이가 잘게 묻힌다.
                relief += (Mathf.PerlinNoise(x * 0.43f, z * 0.43f) - 0.5f) * bank * (Sand ? 0.35f : 0.8f);
                // Only x and z move; relief was already computed from the unsmoothed lattice
                // position.
                if (roundedRim != null && roundedRim.TryGetValue(lattice, out var smooth))
                {
                    x = smooth.x;
                    z = smooth.y;
                }
                else if (boundary > 0.01f)
                {
                    // 갈라진 모서리가 살짝 틀어져 보이게 격자에서 비껴 놓는다.
                    x += (Mathf.PerlinNoise(x * 1.77f + 2f, z * 1.33f) - 0.5f) * 0.55f;
                    // This noise reads x after x has already been shifted.
                    z += (Mathf.PerlinNoise(x * 1.31f, z * 1.79f + 8f) - 0.5f) * 0.55f;
                }
                else
                {
                    // 가장자리 꼭짓점은 광물 셀 쪽으로만 민다. 맞붙여야 하는 칸 옆에서는 밀지 않는다.
                    int cellsFound = 0;
                    var centreSum = Vector2.zero;
                    bool flush = false;
                    // Probes the four diagonal offsets of 0.01. Rim point (2,0) probes cells
                    // (0,-1), (1,-1), (0,0) and (1,0).
                    for (int dz = -1; dz <= 1; dz += 2)
                        for (int dx = -1; dx <= 1; dx += 2)
                        {
                            var probe = new Vector2Int(
                                Mathf.FloorToInt((x + dx * 0.01f) / 2f),
                                Mathf.FloorToInt((z + dz * 0.01f) / 2f));
                            if (flushCells != null && flushCells.Contains(probe)) flush = true;
                            if (!cells.Contains(probe)) continue;
                            cellsFound++;
                            centreSum += new Vector2(probe.x * 2 + 1, probe.y * 2 + 1);
                        }
                    // Moves toward the mean centre of the group cells it touches, by at least 0.25
                    // plus noise. A touching flush cell cancels the move.
                    if (cellsFound > 0 && !flush)
                    {
                        var toward = (centreSum / cellsFound - new Vector2(x, z)).normalized;
                        float inset = 0.25f + Mathf.PerlinNoise(x * 0.36f + 4f, z * 0.36f + 2f) * 0.7f;
                        x += toward.x * inset; z += toward.y * inset;
                    }
                }
                var result = new Vector3(x, Floor + relief, z);
                // Uses boundary from before the shift, so a moved rim vertex is still recorded as
                // rim.
                if (boundary <= 0.01f) rimVertices.Add(result);
                // Cannot collide, because the cache lookup above returned nothing for this lattice
                // point.
                vertices.Add(lattice, result);
                return result;
            }

            // 높은 흙더미: 노이즈로 놓은 크고 부드러운 둔덕 몇 개.
            private static float Crests(float x, float z)
            {
                // Splits space into 4.8-unit cells, each with one jittered bump centre. It checks
                // the 3x3 neighbourhood and keeps the tallest bump.
                int cx = Mathf.FloorToInt(x / 4.8f), cz = Mathf.FloorToInt(z / 4.8f);
                float best = 0f;
                for (int i = cx - 1; i <= cx + 1; i++)
                    for (int j = cz - 1; j <= cz + 1; j++)
                    {
                        float jitterX = Mathf.PerlinNoise(i * 2.73f + 51.4f, j * 2.39f + 17.8f);
                        float jitterZ = Mathf.PerlinNoise(i * 3.17f + 8.6f, j * 2.81f + 63.2f);
                        float cX = (i + 0.15f + jitterX * 0.7f) * 4.8f;
                        float cZ = (j + 0.15f + jitterZ * 0.7f) * 4.8f;
                        float radius = 1.05f + jitterZ * 1.05f, wide = 1.1f + jitterX * 1.05f;
                        float dx = (x - cX) / radius, dz = (z - cZ) / wide;
                        // An elliptical Gaussian with per-cell radii, scaled by 0.5 plus up to 1.1
                        // from jitterX.
                        float bump = Mathf.Exp(-0.5f * (dx * dx + dz * dz)) * (0.5f + jitterX * 1.1f);
                        best = Mathf.Max(best, bump);
                    }
                return best;
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            // Removing first keeps the handler from being added twice if Initialize runs again.
            SceneManager.sceneLoaded -= Loaded;
            SceneManager.sceneLoaded += Loaded;
        }
        private static void Loaded(Scene scene, LoadSceneMode mode) => Build(scene, false);

        /// <summary>
        /// Searches components under every root and enumerates BuildNodes fully. It returns the
        /// number of patches created.
        /// </summary>
        public static int Build(Scene scene, bool preview)
        {
            var nodes = new List<ResourceNodeChunks>();
            foreach (var root in scene.GetRootGameObjects())
                nodes.AddRange(root.GetComponentsInChildren<ResourceNodeChunks>());

            int changed = 0;
            foreach (var step in BuildNodes(nodes, preview)) changed += step;
            return changed;
        }

        /// <summary>
        /// An iterator that does nothing until enumerated, then yields 1 per patch created.
        /// </summary>
        public static IEnumerable<int> BuildNodes(IEnumerable<ResourceNodeChunks> source, bool preview)
        {
            var nodes = new List<ResourceNodeChunks>(source);
            var flushCells = new HashSet<Vector2Int>();
            foreach (var owner in nodes)
                if (owner.FlushOutcropEdges)
                    flushCells.Add(RoadGrid.WorldToCell(owner.transform.position));
            // 돌과 모래는 광맥이 각각 달라, 종류마다 따로 묶는다.
            foreach (var type in new[] { ResourceType.Stone, ResourceType.Sand })
            {
                var cells = new Dictionary<Vector2Int, List<ResourceNodeChunks>>();
                foreach (var owner in nodes)
                {
                    // Nodes that already own an outcrop are skipped, so running again does not add
                    // duplicate patches.
                    if (owner.Outcrop) continue;
                    var node = owner.GetComponent<ResourceNode>();
                    if (node.Definition == null || node.Definition.ResourceType != type) continue;
                    var cell = RoadGrid.WorldToCell(node.transform.position);
                    if (!cells.TryGetValue(cell, out var list)) cells.Add(cell, list = new List<ResourceNodeChunks>());
                    list.Add(owner);
                }
                foreach (var list in cells.Values)
                    list.Sort((a, b) => a.GetComponent<ResourceNode>().NodeId.CompareTo(b.GetComponent<ResourceNode>().NodeId));

                var remaining = new HashSet<Vector2Int>(cells.Keys);
                var cellKeys = new List<Vector2Int>(cells.Keys);
                // Sorting by x, then y, fixes the seed order and so the grouping.
                cellKeys.Sort((a, b) => a.x != b.x ? a.x.CompareTo(b.x) : a.y.CompareTo(b.y));
                foreach (var start in cellKeys)
                {
                    // False when an earlier group already absorbed this cell.
                    if (!remaining.Remove(start)) continue;
                    var component = new List<Vector2Int> { start };
                    for (int index = 0; index < component.Count; index++)
                        foreach (var direction in Directions)
                        {
                            var neighbour = component[index] + direction;
                            // Height is compared with the start cell's first node, not the
                            // neighbouring cell, so a group cannot drift uphill step by step.
                            if (!remaining.Contains(neighbour) ||
                                Mathf.Abs(cells[neighbour][0].transform.position.y -
                                          cells[start][0].transform.position.y) >= 0.6f) continue;
                            remaining.Remove(neighbour);
                            component.Add(neighbour);
                        }
                    // Groups of one or two cells get no outcrop.
                    if (component.Count < 3) continue;
                    int subdivisions = 8;
                    foreach (var key in component)
                    {
                        int visits = 1;
                        foreach (var owner in cells[key])
                        {
                            var node = owner.GetComponent<ResourceNode>();
                            var definition = node.Definition;
                            visits = Mathf.Max(visits, definition.GatherCount);
                        }
                        // A cell with 2 nodes whose GatherCount is at most 12 gives 2 * 4 = 8,
                        // keeping the floor of 8.
                        subdivisions = Mathf.Max(subdivisions, cells[key].Count * Mathf.CeilToInt(visits / 3f));
                    }
                    bool allRounded = component.TrueForAll(key => cells[key].TrueForAll(owner => owner.RoundedOutcrop));
                    // With 8: sqrt(4) = 2, so 2, or 4 when rounded. With 20: ceil(sqrt(10)) = 4.
                    int surfaceSubdivisions = Mathf.Max(allRounded ? 4 : 2,
                        Mathf.CeilToInt(Mathf.Sqrt(subdivisions / 2f)));
                    var field = new Surface(component, type == ResourceType.Sand,
                        cells[start][0].transform.position.y, surfaceSubdivisions, flushCells, allRounded);
                    foreach (var key in component)
                        for (int part = 0; part < cells[key].Count; part++)
                        {
                            var owner = cells[key][part];
                            var child = new GameObject("Continuous outcrop surface");
                            // Preview objects are hidden and left out of saves.
                            if (preview)
                                child.hideFlags = HideFlags.HideAndDontSave;
                            child.layer = owner.gameObject.layer;
                            child.transform.SetParent(owner.transform, false);
                            var patch = child.AddComponent<MineralOutcropPatch>();
                            // Every patch shares the same field; the part index and the cell's
                            // node count tell it which share of the cell it gets.
                            patch.Initialize(owner, field, key, preview, part, cells[key].Count);
                            owner.SetOutcrop(patch);
                            yield return 1;
                        }
                }
            }
        }

        private static readonly Vector2Int[] Directions = { Vector2Int.left, Vector2Int.right, Vector2Int.up, Vector2Int.down };
    }
}
