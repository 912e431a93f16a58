/*
 * Builds one floor's terrain from a map layout: pond water and bank quads with per-cell blocker
 * colliders, and a continuous mountain surface with per-cell box colliders. Mountain cells are
 * first gathered into a set, and every cell side with no rock neighbour becomes a boundary
 * segment. Vertex height then grows with distance from the nearest segment, shaped by Perlin
 * noise. Lattice vertices are cached per build so neighbouring squares share exact positions, and
 * the smoothed normals of the rock mesh depend on that. Meshes and materials are tracked in one
 * list and destroyed together by ReleaseOwned, which also runs when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>한 층의 바닥 셀들을 vertex-sharing 지형 평면과 같은 셀 단위 연속 산맥으로 렌더한다.</summary>
    public sealed class EndlessTerrainView : MonoBehaviour
    {
        /// <summary>
        /// Counts only Mesh entries in the owned list, so materials are excluded; for example,
        /// after a full build with rock, bank and water surfaces it returns 3.
        /// </summary>
        public int OwnedMeshCount => owned.FindAll(item => item is Mesh).Count;
        /// <summary>
        /// Water quads sit at this height, and the bank quads sit lower at 0.025, so only the bank
        /// overhang shows around each pond cell.
        /// </summary>
        public const float WaterSurfaceHeight = 0.045f;
        public void Build(EndlessFlatMap.Layout map)
        {
            // Drains the step iterator in one call with default options, so the whole floor is
            // built synchronously in a single frame.
            foreach (int _ in BuildSteps(map)) { }
        }

        /// <summary>
        /// Yields 0 after each rock cell, river cell and mountain cell so a caller can spread the
        /// build over frames; meshes are emitted only at the end, so blocker and rock collider
        /// objects exist before any rendered surface does.
        /// </summary>
        public System.Collections.Generic.IEnumerable<int> BuildSteps(EndlessFlatMap.Layout map, bool skipNorthEdge = true,
                                                                      bool omitChunkSeamSkirts = false,
                                                                      bool extendSeamRows = false)
        {
            var rocks = new Surface();
            var water = new Surface();
            var banks = new Surface();
            // 산맥은 개별 직사각형이 아니라 셀 경계를 체인으로 이어 하나의 연결된 사면으로 만든다.
            var rockCells = new HashSet<Vector2Int>();
            foreach (var cell in map.mountain)
            {
                rockCells.Add(new Vector2Int(cell.x, cell.y));
                // With seam extension, a cell on row gridHeight-16 also marks the row below and a
                // cell on the top row marks the row above; these extra cells live only in
                // rockCells, so they change edges and interior tests but are never meshed.
                if (extendSeamRows)
                {
                    if (cell.y == map.gridHeight - 16) rockCells.Add(new Vector2Int(cell.x, cell.y - 1));
                    if (cell.y == map.gridHeight - 1) rockCells.Add(new Vector2Int(cell.x, cell.y + 1));
                }
            }
            var outward = new[] { Vector2Int.left, Vector2Int.up, Vector2Int.right, Vector2Int.down };
            // Each segment is (x0, z0, x1, z1) in world units with the smaller value first,
            // because VertexAt clamps between those pairs; a cell (3, 4) with no left neighbour
            // adds (6, 8, 6, 10).
            var edges = new List<Vector4>();
            foreach (var cell in rockCells)
            {
                var x = cell.x * 2f;
                var z = cell.y * 2f;
                if (!rockCells.Contains(cell + outward[0])) edges.Add(new Vector4(x, z, x, z + 2f));
                if (!rockCells.Contains(cell + outward[1])) edges.Add(new Vector4(x, z + 2f, x + 2f, z + 2f));
                if (!rockCells.Contains(cell + outward[2])) edges.Add(new Vector4(x + 2f, z, x + 2f, z + 2f));
                if (!rockCells.Contains(cell + outward[3])) edges.Add(new Vector4(x, z, x + 2f, z));
                yield return 0;
            }
            // Shared by every mountain cell in this build, so a corner reached from four squares
            // is computed once and is bit-identical in every triangle that uses it.
            var vertices = new Dictionary<Vector2Int, Vector3>();
            yield return 0;

            foreach (var cell in map.river)
            {
                // Offset by -0.12 with size 2.24, the bank quad overhangs the 2-unit water quad by
                // 0.12 on each side.
                banks.Quad(cell.x * 2 - 0.12f, cell.y * 2 - 0.12f, 0.025f, 2.24f);
                water.Quad(cell.x * 2, cell.y * 2, WaterSurfaceHeight, 2f);
                var sourceBlocker = new GameObject($"Water_{cell.x}_{cell.y}");
                sourceBlocker.transform.SetParent(transform, false);
                sourceBlocker.transform.position = new Vector3(cell.x * 2 + 1, 0f, cell.y * 2 + 1);
                var trigger = sourceBlocker.AddComponent<BoxCollider>();
                // A centre of 2.5 with height 5 makes the box span y 0 to 5 above the cell centre.
                trigger.center = new Vector3(0f, 2.5f, 0f);
                trigger.size = new Vector3(2f, 5f, 2f);
                sourceBlocker.AddComponent<StageRiverBlocker>().Configure(new Vector2Int(cell.x, cell.y));
                yield return 0;
            }

            foreach (var cell in map.mountain)
            {
                // Border cells get no surface, walls or collider, but they stay in rockCells, so
                // their neighbours treat them as rock and build no wall toward them.
                if (cell.x == 0 || cell.y == 0 || cell.x == map.grid - 1 ||
                    (skipNorthEdge && cell.y == map.gridHeight - 1)) continue;
                var cellCoord = new Vector2Int(cell.x, cell.y);
                var edge = new[]
                {
                    !rockCells.Contains(cellCoord + outward[0]), !rockCells.Contains(cellCoord + outward[1]),
                    !rockCells.Contains(cellCoord + outward[2]), !rockCells.Contains(cellCoord + outward[3])
                };
                // Starts at 6 so the cell collider is never shorter than 6 units, even where the
                // surface stays low near the rim.
                var maxHeight = 6f;
                const float SurfaceJitter = 0.56f;
                // Each 2-unit cell is split into 2x2 lattice squares of 1 unit; lattice
                // coordinates are used directly as world x and z.
                for (var sx = 0; sx < 2; sx++)
                {
                    for (var sz = 0; sz < 2; sz++)
                    {
                        var gx = cell.x * 2 + sx;
                        var gz = cell.y * 2 + sz;
                        var a = VertexAt(gx, gz, rockCells, SurfaceJitter, extendSeamRows, vertices, map.grid, map.gridHeight, map.segment, edges);
                        var b = VertexAt(gx, gz + 1, rockCells, SurfaceJitter, extendSeamRows, vertices, map.grid, map.gridHeight, map.segment, edges);
                        var c = VertexAt(gx + 1, gz + 1, rockCells, SurfaceJitter, extendSeamRows, vertices, map.grid, map.gridHeight, map.segment, edges);
                        var d = VertexAt(gx + 1, gz, rockCells, SurfaceJitter, extendSeamRows, vertices, map.grid, map.gridHeight, map.segment, edges);
                        maxHeight = Mathf.Max(maxHeight, Mathf.Max(Mathf.Max(a.y, b.y), Mathf.Max(c.y, d.y)));
                        // 체크판 대신 사각형마다 대각선 방향을 섞어 나눈다.
                        if ((gx * 17 + gz * 31 ^ gx * gz) % 3 == 0) { rocks.Triangle(a, b, d); rocks.Triangle(b, c, d); }
                        else { rocks.Triangle(a, b, c); rocks.Triangle(a, c, d); }
                        // Walls run only on the square side that lies on a boundary of the cell;
                        // they drop from the surface edge to y = 0, and boundary vertices sit at
                        // height 0.2.
                        if (sx == 0 && edge[0]) Wall(rocks, a, b);
                        if (sz == 1 && edge[1])
                        {
                            // With skirts omitted, the top row builds no north wall, and rows at
                            // positive multiples of 16 build no south wall below.
                            var chunkSeamVerge = omitChunkSeamSkirts && cell.y == map.gridHeight - 1;
                            if (!chunkSeamVerge) Wall(rocks, b, c);
                        }
                        if (sx == 1 && edge[2]) Wall(rocks, c, d);
                        if (sz == 0 && edge[3])
                        {
                            var chunkSeamVerge = omitChunkSeamSkirts && cell.y > 0 && cell.y % 16 == 0;
                            if (!chunkSeamVerge) Wall(rocks, d, a);
                        }
                    }
                }
                var cliff = new GameObject($"Rock_{cell.x}_{cell.y}");
                cliff.transform.SetParent(transform, false);
                cliff.transform.position = new Vector3(cell.x * 2 + 1, 0, cell.y * 2 + 1);
                var rockCollider = cliff.AddComponent<BoxCollider>();
                rockCollider.center = new Vector3(0, maxHeight * 0.5f, 0);
                // The box spans the cell and reaches the tallest corner sampled in its four
                // squares, or 6 if that is higher.
                rockCollider.size = new Vector3(2f, maxHeight, 2f);
                yield return 0;
            }
            // Only the rock surface gets smoothed normals; water and banks keep the per-face
            // normals from RecalculateNormals.
            Emit("RockRidge", rocks, new Color(0.248f, 0.298f, 0.288f), true);
            yield return 0;
            Emit("PondBanks", banks, new Color(0.61f, 0.59f, 0.39f));
            Emit("PondWater", water, new Color(0.12f, 0.44f, 0.53f));
        }

        /// <summary>
        /// Returns the cached vertex for lattice point (x, z), or computes its jittered position
        /// and height from the distance to the nearest boundary segment and stores it.
        /// </summary>
        private static Vector3 VertexAt(int x, int z, HashSet<Vector2Int> rockCells, float surfaceJitter,
                                        bool extendSeamRows,
                                        Dictionary<Vector2Int, Vector3> vertices, int gridWidth, int gridHeight,
                                        uint segment, List<Vector4> edges)
        {
            var key = new Vector2Int(x, z);
            // 같은 정점은 리빌드당 한 번만 계산해 공유한다.
            if (vertices.TryGetValue(key, out var shared))
            {
                return shared;
            }

            // Samples 0.01 units into each of the four cells that meet at the point, so a vertex
            // counts as interior only when all four surrounding cells are rock.
            var interior = RockCoverage(x - 0.01f, z - 0.01f, rockCells) && RockCoverage(x - 0.01f, z + 0.01f, rockCells)
                && RockCoverage(x + 0.01f, z - 0.01f, rockCells) && RockCoverage(x + 0.01f, z + 0.01f, rockCells);
            // On the two seam rows (z = 2*(gridHeight-16) and z = 2*gridHeight), interior vertices
            // are jittered in x only, so those rows stay at an exact z.
            var continuationEdge = extendSeamRows && (z == (gridHeight - 16) * 2 || z == gridHeight * 2);
            // With seam extension the segment is left out of the hash, so the vertex depends only
            // on x, z and grid width.
            var seed = unchecked((uint)(x * 73856093 ^ z * 19349663 ^ gridWidth * 83492791)) ^
                       (extendSeamRows ? 0u : segment);
            seed ^= seed >> 13; seed *= 1274126177u; seed ^= seed >> 16;
            // The low 10 bits give (0..1023)/1023 - 0.5, so x moves by at most ±0.28 with jitter
            // 0.56, and z uses the next 10 bits; boundary vertices are never moved.
            var wx = x + (interior ? ((seed & 1023u) / 1023f - 0.5f) * surfaceJitter : 0f);
            var wz = z + (interior && !continuationEdge ? (((seed >> 10) & 1023u) / 1023f - 0.5f) * surfaceJitter : 0f);

            var distance = float.MaxValue;
            foreach (var edge in edges)
            {
                // The segments are axis-aligned with ordered ends, so clamping each coordinate
                // gives the nearest point on the segment, and the smallest squared distance is
                // kept.
                var qx = Mathf.Clamp(wx, edge.x, edge.z);
                var qz = Mathf.Clamp(wz, edge.y, edge.w);
                distance = Mathf.Min(distance, (wx - qx) * (wx - qx) + (wz - qz) * (wz - qz));
            }
            var ridge = Mathf.Sqrt(distance);
            // For example, grid width 20 with segment 1000 gives seam 3 and offset nx 63; with
            // seam extension the offset is just 60.
            var seam = (long)(ulong)(extendSeamRows ? 0u : segment % 997u);
            var nx = (long)gridWidth * 3 + seam;
            var noise = Mathf.PerlinNoise((wx + nx) * 0.055f, (wz + nx) * 0.055f);
            var jag = 1 - Mathf.Abs(Mathf.PerlinNoise((wx + nx) * 0.12f, (wz - nx) * 0.12f) * 2f - 1f);
            var fineYSlopeClamp = 0.2f;
            // Noise and jag each fall in 0..1, so the height approaches at most 0.2 + 12.2; at
            // ridge 1 with both at 0.5 it is 0.2 + 0.274 * 8.85 ≈ 2.62, and at ridge 0 it is
            // exactly 0.2.
            var height = fineYSlopeClamp + (1 - Mathf.Exp(-ridge * 0.32f)) * (5.5f + noise * 5.5f + jag * 1.2f);
            var vertex = new Vector3(wx, height, wz);
            vertices[key] = vertex;
            return vertex;
        }

        private static bool RockCoverage(float x, float z, HashSet<Vector2Int> cells)
        {
            // Cells are 2 world units wide, so halving and flooring maps world x 7.99 to cell 3
            // and x 8.01 to cell 4.
            var coord = new Vector2Int(Mathf.FloorToInt(x * 0.5f), Mathf.FloorToInt(z * 0.5f));
            return cells.Contains(coord);
        }

        private static void Wall(Surface rocks, Vector3 from, Vector3 to)
        {
            // Two triangles join the top edge to its projection at y = 0, forming a vertical
            // skirt.
            var low = new Vector3(from.x, 0f, from.z);
            var highTo = new Vector3(to.x, 0f, to.z);
            rocks.Triangle(from, low, highTo);
            rocks.Triangle(from, highTo, to);
        }

        /// <summary>
        /// Triangle soup: every triangle appends three new vertices, so nothing is shared in the
        /// index buffer.
        /// </summary>
        private sealed class Surface
        {
            public readonly List<Vector3> vertices = new List<Vector3>();
            public readonly List<int> triangles = new List<int>();
            public void Triangle(Vector3 a, Vector3 b, Vector3 c)
            {
                var i = vertices.Count; vertices.Add(a); vertices.Add(b); vertices.Add(c);
                triangles.Add(i); triangles.Add(i + 1); triangles.Add(i + 2);
            }
            public void Quad(float x, float z, float h, float size)
            {
                // Corners run a, +z, +x+z, +x, which winds clockwise seen from above, so the quad
                // faces up under Unity's clockwise front-face rule.
                var a = new Vector3(x, h, z); var b = new Vector3(x, h, z + size); var c = new Vector3(x + size, h, z + size); var d = new Vector3(x + size, h, z);
                Triangle(a, b, c); Triangle(a, c, d);
            }
        }
        /// <summary>
        /// Holds every mesh and material this view created, so ReleaseOwned can destroy them; the
        /// child GameObjects are not listed here.
        /// </summary>
        private readonly List<Object> owned = new List<Object>();

        private void Emit(string name, Surface surface, Color color, bool smooth = false)
        {
            // An empty surface creates no mesh, material or object, so OwnedMeshCount can be below
            // 3.
            if (surface.vertices.Count == 0) return;
            // 32-bit indices let one surface exceed 65535 unshared vertices.
            var mesh = new Mesh { name = name, indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            mesh.SetVertices(surface.vertices);
            mesh.SetTriangles(surface.triangles, 0);
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();
            owned.Add(mesh);
            if (smooth)
            {
                // Un-normalized cross products are summed per exact position, which weights each
                // face by its area; this merges corners only because VertexAt returns identical
                // positions for shared lattice points.
                var accumulated = new Dictionary<Vector3, Vector3>();
                for (var i = 0; i < surface.vertices.Count; i += 3)
                {
                    var surfaceNormal = Vector3.Cross(surface.vertices[i + 1] - surface.vertices[i], surface.vertices[i + 2] - surface.vertices[i]);
                    for (var corner = 0; corner < 3; corner++)
                    {
                        var key = surface.vertices[i + corner];
                        accumulated.TryGetValue(key, out var sum);
                        accumulated[key] = sum + surfaceNormal;
                    }
                }
                var normals = new List<Vector3>(surface.vertices.Count);
                foreach (var vertex in surface.vertices) normals.Add(accumulated[vertex].normalized);
                mesh.SetNormals(normals);
            }
            // The material is created from the URP Lit shader, and only the water surface gets
            // nonzero smoothness.
            var material = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = name, color = color };
            material.SetFloat("_Smoothness", name == "PondWater" ? 0.55f : 0.0f);
            owned.Add(material);
            var part = new GameObject(name, typeof(MeshFilter), typeof(MeshRenderer));
            part.transform.SetParent(transform, false);
            part.GetComponent<MeshFilter>().sharedMesh = mesh;
            part.GetComponent<MeshRenderer>().sharedMaterial = material;
        }

        /// <summary>방 리빌드마다 전량 폐기해 메시와 재질 누수를 남기지 않는다.</summary>
        public void ReleaseOwned()
        {
            foreach (var asset in owned)
            {
                // Unity's == reports destroyed objects as null, so assets already destroyed
                // elsewhere are skipped; edit mode needs DestroyImmediate because Destroy is
                // play-mode only.
                if (asset == null) continue;
                if (Application.isPlaying) Destroy(asset);
                else DestroyImmediate(asset);
            }
            owned.Clear();
        }

        private void OnDestroy() { ReleaseOwned(); }
    }
}
