/*
 * Builds a mineable rock or sand patch from the triangles of one grid cell of a
 * `MineralOutcrop.Surface`. Each triangle becomes a column cut into three stacked prism pieces,
 * sorted from highest to lowest. Apply removes pieces from the front of that order and rebuilds
 * the render mesh from the rest. Faces shared by two remaining pieces cancel out, and newly
 * exposed faces get a chipped, noisy surface. Initialize must run first, because it fills the
 * pieces and records the untouched outer faces that later rebuilds compare against.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Resource
{
    public sealed partial class MineralOutcropPatch : MonoBehaviour
    {
        /// <summary>
        /// One layer of a column: the world-space triangle A, B, C, with Bottom and Top as 0..1
        /// fractions of the way from the field floor up to each vertex, and Height as the layer's
        /// top height, used only for sorting.
        /// </summary>
        private struct Piece { public Vector3 A, B, C; public float Bottom, Top, Height; }
        private readonly partial struct FaceKey : IEquatable<FaceKey>
        {
            private readonly Vector3 a, b, c, d; private readonly int count;
            /// <summary>
            /// Sorting the points makes the key independent of winding and starting vertex, so a
            /// top face and the reversed bottom face of the piece above it produce equal keys.
            /// Points must match exactly, and there must be three or four of them.
            /// </summary>
            public FaceKey(Vector3[] points)
            {
                var p = (Vector3[])points.Clone(); Array.Sort(p, (u, v) => u.x != v.x ? u.x.CompareTo(v.x) : u.y != v.y ? u.y.CompareTo(v.y) : u.z.CompareTo(v.z));
                count = points.Length; a = p[0]; b = p[1]; c = p[2]; d = count == 4 ? p[3] : default;
            }
            public override bool Equals(object obj) { return obj is FaceKey key && Equals(key); }
            public override int GetHashCode() { return HashCode.Combine(a, b, c, d, count); }
        }
        /// <summary>
        /// Points keep the winding of whichever piece added the face first; Shade picks a texture
        /// column and Fracture forces the chipped look.
        /// </summary>
        private struct Face { public Vector3[] Points; public int Shade; public bool Wall, Fracture; }
        private readonly List<Piece> pieces = new List<Piece>();
        private readonly List<Vector3> positions = new List<Vector3>(); private readonly List<int> triangles = new List<int>(); private readonly List<Vector2> uv = new List<Vector2>();
        /// <summary>
        /// Scratch set of outer faces, rebuilt by every emission pass; it is shared by Apply and
        /// both collision builders.
        /// </summary>
        private readonly Dictionary<FaceKey, Face> faces = new Dictionary<FaceKey, Face>();
        /// <summary>
        /// Outer faces of the complete patch, captured once in Initialize; any face missing from it
        /// is one that mining uncovered.
        /// </summary>
        private readonly HashSet<FaceKey> pristineFaces = new HashSet<FaceKey>();
        /// <summary>
        /// applied starts at -1 so the first Apply always rebuilds; columnIndex counts every
        /// generated column, including those given to other parts.
        /// </summary>
        private Mesh mesh; private MeshCollider collision; private ResourceNodeChunks owner; private MineralOutcrop.Surface field; private int applied = -1, columnIndex, partIndex, partCount;
        public Mesh SurfaceMesh { get { return mesh; } }
        public int PieceCount { get { return pieces.Count; } }
        public int RemainingPieces { get; private set; }
        /// <summary>
        /// Builds a standalone mesh with positions and triangles only, holding the pieces from
        /// index removed onward, and reuses the shared scratch buffers. The caller owns the
        /// returned mesh.
        /// </summary>
        public Mesh CreateCollisionState(int removed)
        {
            if (removed < 0 || removed > pieces.Count) throw new ArgumentOutOfRangeException("removed");
            positions.Clear(); triangles.Clear(); uv.Clear(); faces.Clear();
            for (var i = removed; i < pieces.Count; i++) AddPiece(pieces[i]);
            EmitPieceFaces();
            var state = new Mesh { name = "Arrow collision mining state", hideFlags = HideFlags.DontSave };
            state.SetVertices(positions);
            state.SetTriangles(triangles, 0);
            state.RecalculateBounds();
            return state;
        }
        /// <summary>
        /// Scales a progress count onto pieces in 64-bit math, e.g. 27 pieces, count 2, total 5
        /// gives 54 / 5 = 10. Negative counts act as 0, a total of 0 acts as 1, and the result
        /// never exceeds the piece count.
        /// </summary>
        public int CollisionRemovedCount(int count, int total) { return (int)Math.Min(pieces.Count, (long)pieces.Count * Math.Max(0, count) / Math.Max(1, total)); }
        /// <summary>
        /// A lone piece has no neighbour to cancel faces with, so all five of its faces are
        /// emitted.
        /// </summary>
        public Mesh CreateCollisionPiece(int ordinal)
        {
            if (ordinal < 0 || ordinal >= pieces.Count) throw new ArgumentOutOfRangeException("ordinal");
            positions.Clear(); triangles.Clear(); uv.Clear(); faces.Clear();
            AddPiece(pieces[ordinal]);
            EmitPieceFaces();
            var state = new Mesh { name = "Arrow collision piece", hideFlags = HideFlags.DontSave };
            state.SetVertices(positions); state.SetTriangles(triangles, 0); state.RecalculateBounds();
            return state;
        }
        /// <summary>
        /// Sets up rendering (adding a collider unless preview is set) and builds this part's
        /// pieces. The mesh stays empty until the first Apply.
        /// </summary>
        public void Initialize(ResourceNodeChunks source, MineralOutcrop.Surface surface, Vector2Int cell, bool preview, int index = 0, int count = 1)
        {
            owner = source; field = surface; partIndex = index; partCount = count;
            mesh = new Mesh { name = "Shared ridge / mineable cell", hideFlags = HideFlags.DontSave };
            mesh.MarkDynamic();
            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            gameObject.AddComponent<MeshRenderer>().sharedMaterial = owner.SurfaceMaterial;
            if (!preview) collision = gameObject.AddComponent<MeshCollider>();
            for (var i = 0; i < field.Subdivisions; i++)
                for (var j = 0; j < field.Subdivisions; j++)
                {
                    // Vertex coordinates are global to the field, so neighbouring cells read the
                    // same edge vertices.
                    var coord = cell * field.Subdivisions + new Vector2Int(i, j);
                    var a = field.Vertex(coord); var b = field.Vertex(coord + Vector2Int.up); var c = field.Vertex(coord + Vector2Int.right); var d = field.Vertex(coord + Vector2Int.one);
                    // The diagonal alternates in a checkerboard by coordinate parity, e.g. (0,0)
                    // splits along b–c and (1,0) along a–d.
                    if ((coord.x + coord.y) % 2 == 0) { Column(a, b, c); Column(c, b, d); } else { Column(a, b, d); Column(a, d, c); }
                }
            // A stable insertion sort by descending Height, so the highest layers come first and
            // are mined first; ties keep their generation order.
            for (var i = 1; i < pieces.Count; i++)
            {
                var piece = pieces[i]; var j = i - 1;
                while (j >= 0 && pieces[j].Height < piece.Height) { pieces[j + 1] = pieces[j]; j--; }
                pieces[j + 1] = piece;
            }
            foreach (var piece in pieces) AddPiece(piece);
            // Adding every piece leaves only the outer shell in faces; that set is kept and the
            // scratch set is cleared.
            foreach (var face in faces.Keys) pristineFaces.Add(face);
            faces.Clear();
        }
        private void Column(Vector3 a, Vector3 b, Vector3 c)
        {
            var ordinal = columnIndex++;
            // Columns are split into partCount contiguous runs of the cell's 2·S² columns, e.g. S
            // = 2 and two parts gives ordinals 0–3 to part 0 and 4–7 to part 1.
            if (ordinal * partCount / (field.Subdivisions * field.Subdivisions * 2) != partIndex) return;
            // Each layer's Height is floor plus (i+1)/3 of the rise to the column's highest
            // corner, e.g. floor 0 and peak 3 give 1, 2 and 3.
            var layers = 3;
            for (var i = 0; i < layers; i++)
                pieces.Add(new Piece { A = a, B = b, C = c, Bottom = i / (float)layers, Top = (i + 1) / (float)layers, Height = field.Floor + (Mathf.Max(a.y, b.y, c.y) - field.Floor) * (i + 1) / layers });
        }
        /// <summary>
        /// Maps the gather count onto a number of removed pieces, rebuilds the mesh from the
        /// survivors and returns how many remain. fracture is reported even when nothing changes.
        /// </summary>
        public int Apply(int count, out Vector3 fracture)
        {
            // A GatherCount of zero or less is treated as 1.
            var total = Mathf.Max(1, owner.GetComponent<ResourceNode>().Definition.GatherCount);
            var removed = Mathf.Clamp((int)((long)pieces.Count * count / total), 0, pieces.Count);
            // Uses the previous removal count, clamped into range, so when the count rises this is
            // the first piece being removed now. Its centroid is lowered to that piece's top
            // level.
            var center = pieces[Mathf.Clamp(applied, 0, pieces.Count - 1)];
            fracture = (center.A + center.B + center.C) / 3f;
            fracture.y = Mathf.Lerp(field.Floor, fracture.y, center.Top);
            RemainingPieces = pieces.Count - removed;
            // An unchanged removal count skips the costly rebuild.
            if (removed == applied) return RemainingPieces;
            applied = removed;
            positions.Clear(); triangles.Clear(); uv.Clear(); faces.Clear();
            for (var i = removed; i < pieces.Count; i++) AddPiece(pieces[i]);
            foreach (var pair in faces)
            {
                var face = pair.Value; var e = face.Points;
                // Newly exposed faces, and faces flagged as fractures (such as pristine side walls
                // not lying fully on the rim), get chipped; other pristine walls and tops keep
                // their plain or banded look.
                if (face.Fracture || !pristineFaces.Contains(pair.Key)) FractureFace(e);
                else if (face.Wall) Wall(e[0], e[1], e[2], e[3]);
                else if (field.Sand && face.Shade != 7)
                    Strata(new List<Vector3>(e));
                else Triangle(e[0], e[1], e[2], face.Shade);
            }
            // The collider is detached before the mesh is cleared and reassigned afterwards, so it
            // picks up the new shape; it is disabled once nothing remains.
            if (collision != null) collision.sharedMesh = null;
            mesh.Clear(); mesh.SetVertices(positions); mesh.SetTriangles(triangles, 0); mesh.SetUVs(0, uv);
            mesh.RecalculateNormals(); mesh.RecalculateBounds();
            if (collision != null) { collision.enabled = RemainingPieces > 0; if (RemainingPieces > 0) collision.sharedMesh = mesh; }
            return RemainingPieces;
        }
        /// <summary>
        /// Performs the same face classification as Apply, for the collision builders.
        /// </summary>
        private void EmitPieceFaces()
        {
            foreach (var pair in faces)
            {
                var face = pair.Value; var e = face.Points;
                if (face.Fracture || !pristineFaces.Contains(pair.Key)) FractureFace(e);
                else if (face.Wall) Wall(e[0], e[1], e[2], e[3]);
                else if (field.Sand && face.Shade != 7)
                    Strata(new List<Vector3>(e));
                else Triangle(e[0], e[1], e[2], face.Shade);
            }
        }
        /// <summary>
        /// Places a vertex at fraction t between the floor and its own height. The floor, the full
        /// height and rim vertices stay exact; interior layer boundaries are jittered by noise, up
        /// to about ±0.07 in t, ±0.09 in x and ±0.06 in z. The jitter depends only on v and t, so
        /// adjacent pieces compute identical points and their shared faces still cancel.
        /// </summary>
        private Vector3 Level(Vector3 v, float t)
        {
            if (t <= 0f || t >= 1f || field.IsRim(v))
                return new Vector3(v.x, Mathf.Lerp(field.Floor, v.y, t), v.z);
            var bite = Mathf.PerlinNoise(v.x * 0.91f + t * 7f, v.z * 0.83f + 31f) - 0.5f;
            var y = Mathf.Lerp(field.Floor, v.y, Mathf.Clamp01(t + bite * 0.14f));
            return new Vector3(v.x + bite * 0.18f, y, v.z + bite * 0.12f);
        }
        private void AddPiece(Piece p)
        {
            var a = Level(p.A, p.Top); var b = Level(p.B, p.Top); var c = Level(p.C, p.Top);
            var a0 = Level(p.A, p.Bottom); var b0 = Level(p.B, p.Bottom); var c0 = Level(p.C, p.Bottom);
            // Internal tops get shade 7, which sends them past the sand banding. The exposed
            // surface top is banded by its mean height on sand, and uses shade 3 otherwise.
            var topShade = p.Top < .999f ? 7 : field.Sand ? SandShade((a.y + b.y + c.y) / 3f) : 3;
            // The bottom is wound a0, c0, b0, the reverse of the top, so it faces the other way;
            // it counts as a fracture unless it sits on the floor.
            FaceOf(new Vector3[] { a, b, c }, topShade, false, p.Top < .999f); FaceOf(new Vector3[] { a0, c0, b0 }, 2, false, p.Bottom > .001f);
            // A side is a fracture face unless both of its edge vertices lie on the field rim.
            FaceOf(new Vector3[] { a, a0, b0, b }, 2, true, !field.IsRim(p.A) || !field.IsRim(p.B));
            FaceOf(new Vector3[] { b, b0, c0, c }, 2, true, !field.IsRim(p.B) || !field.IsRim(p.C));
            FaceOf(new Vector3[] { c, c0, a0, a }, 2, true, !field.IsRim(p.C) || !field.IsRim(p.A));
        }
        private void FaceOf(Vector3[] points, int shade, bool wall, bool fracture)
        {
            var key = new FaceKey(points);
            // A face shared by two pieces is interior: the second copy removes the first.
            if (!faces.Remove(key))
                faces.Add(key, new Face { Points = points, Shade = shade, Wall = wall, Fracture = fracture });
        }
        /// <summary>
        /// Subdivides a triangle (4 steps, 16 facets) or a quad (3 steps, 18 facets) and pushes the
        /// interior vertices against the normal taken from the first three points. Boundary
        /// vertices stay fixed, so the chipped face still meets its neighbours.
        /// </summary>
        private void FractureFace(Vector3[] edge)
        {
            var normal = Vector3.Cross(edge[1] - edge[0], edge[2] - edge[0]).normalized;
            var shortest = float.PositiveInfinity;
            for (var i = 0; i < edge.Length; i++) shortest = Mathf.Min(shortest, Vector3.Distance(edge[i], edge[(i + 1) % edge.Length]));
            // The chip depth is capped at 14% of the shortest edge, e.g. a shortest edge of 0.5
            // gives min(0.13, 0.07) = 0.07 on rock.
            var bite = Mathf.Min(field.Sand ? .09f : .13f, shortest * .14f);
            var steps = edge.Length == 3 ? 4 : 3;
            var vertices = new Vector3[steps + 1, steps + 1];
            for (var i = 0; i <= steps; i++)
                for (var j = 0; j <= steps; j++)
                {
                    // For triangles, grid points past the hypotenuse do not exist.
                    if (edge.Length == 3 && i + j > steps) continue;
                    var u = i / (float)steps; var v = j / (float)steps;
                    var basePoint = edge[0] + (edge[1] - edge[0]) * u + (edge[2] - edge[0]) * v;
                    // Only strictly interior points are jittered by up to ±0.18/steps in u and v;
                    // basePoint only seeds that noise.
                    var inside = i > 0 && j > 0 && (edge.Length == 3 ? i + j < steps : i < steps && j < steps);
                    if (inside) { u += (Grain(basePoint) - .5f) * .36f / steps;
                        v += (Grain(basePoint + Vector3.one * 3.1f) - .5f) * .36f / steps; }
                    var p = edge.Length == 3 ? edge[0] + (edge[1] - edge[0]) * u + (edge[2] - edge[0]) * v
                        : Vector3.Lerp(Vector3.Lerp(edge[0], edge[1], u), Vector3.Lerp(edge[3], edge[2], u), v);
                    // Falloff peaks at 1 in the middle: for a triangle 27·(1/3)³ = 1 at the
                    // centroid, and for a quad sin·sin at u = v = 0.5. It is 0 on the edges.
                    var falloff = edge.Length == 3 ? 27f * u * v * (1f - u - v) : Mathf.Sin(u * Mathf.PI) * Mathf.Sin(v * Mathf.PI);
                    if (inside) p -= normal * bite * falloff * (.35f + Grain(p * 1.7f) * .65f);
                    vertices[i, j] = p;
                }
            // Each grid cell gives two facets; in a triangle the upper facet is dropped along the
            // diagonal row.
            for (var i = 0; i < steps; i++)
                for (var j = 0; j < steps; j++)
                {
                    if (edge.Length == 3 && i + j >= steps) continue;
                    FractureFacet(vertices[i, j], vertices[i + 1, j], vertices[i, j + 1]);
                    if (edge.Length != 3 || i + j < steps - 1) FractureFacet(vertices[i + 1, j], vertices[i + 1, j + 1], vertices[i, j + 1]);
                }
        }
        /// <summary>
        /// Folds height into both Perlin axes so that vertical faces still vary.
        /// </summary>
        private static float Grain(Vector3 p) { return Mathf.PerlinNoise(p.x * 3.13f + p.y * 1.79f + 17f, p.z * 2.71f - p.y * 2.11f + 43f); }
        private void FractureFacet(Vector3 a, Vector3 b, Vector3 c)
        {
            var grain = Grain((a + b + c) / 3f);
            // Sand facets go through the banding, shifted one shade where the grain is above .62;
            // rock facets take shade 5, 4 or 3 by grain.
            if (field.Sand) Strata(new List<Vector3> { a, b, c }, grain > .62f ? 1 : 0);
            else Triangle(a, b, c, grain > .8f ? 5 : grain > .42f ? 4 : 3);
        }
        /// <summary>
        /// Shade per 0.46-unit height band, repeating every seven bands.
        /// </summary>
        private static readonly int[] SandBands = { 3, 4, 3, 2, 4, 5, 3 };
        private int SandShade(float y)
        {
            var band = Mathf.FloorToInt((y - field.Floor) / 0.46f);
            // The double modulo keeps negative bands below the floor in range, e.g. band -1 maps
            // to index 6.
            return SandBands[((band % 7) + 7) % 7];
        }

        private void Wall(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
        {
            // Rock walls are split into two flat triangles; sand walls are striped.
            if (!field.Sand) { Triangle(a, b, c, 2); Triangle(a, c, d, 2); return; }
            Strata(new List<Vector3> { a, b, c, d });
        }

        /// <summary>
        /// Slices a convex polygon into floor-aligned horizontal bands 0.46 units tall and
        /// fan-triangulates each slice. The shade is taken at the band middle, then offset and
        /// clamped to 0..5. For example, y from 0.3 to 1.0 above the floor covers bands 0 to 2.
        /// </summary>
        private void Strata(List<Vector3> face, int shadeOffset = 0)
        {
            var bottom = float.PositiveInfinity; var top = float.NegativeInfinity;
            foreach (var v in face) { bottom = Mathf.Min(bottom, v.y); top = Mathf.Max(top, v.y); }
            var first = Mathf.FloorToInt((bottom - field.Floor) / .46f);
            var last = Mathf.FloorToInt((top - field.Floor) / .46f);
            for (var i = first; i <= last; i++)
            {
                float lo = field.Floor + i * .46f, hi = lo + .46f;
                // A slice that misses the band clips to fewer than three points and emits nothing.
                var clipped = Clip(face, lo, true); clipped = Clip(clipped, hi, false);
                for (var j = 1; j + 1 < clipped.Count; j++)
                    Triangle(clipped[0], clipped[j], clipped[j + 1], Mathf.Clamp(SandShade(lo + .23f) + shadeOffset, 0, 5));
            }
        }
        /// <summary>
        /// Clips the polygon against one horizontal plane, keeping the part above or below it and
        /// inserting crossing points along edges that straddle it.
        /// </summary>
        private static List<Vector3> Clip(List<Vector3> polygon, float height, bool above)
        {
            var result = new List<Vector3>();
            for (var i = 0; i < polygon.Count; i++)
            {
                var a = polygon[i]; var b = polygon[(i + 1) % polygon.Count];
                var ain = above ? a.y >= height : a.y <= height; var bin = above ? b.y >= height : b.y <= height;
                if (ain) result.Add(a);
                // The inputs differ in side only when one y is at least the height and the other
                // is below it, so the divisor is never zero.
                if (ain != bin) result.Add(Vector3.Lerp(a, b, (height - a.y) / (b.y - a.y)));
            }
            return result;
        }
        private void Triangle(Vector3 a, Vector3 b, Vector3 c, int shade)
        {
            // Slivers from clipping, or from collapsed rim points, are skipped.
            if (Vector3.Cross(b - a, c - a).sqrMagnitude < 1e-7f) return;
            // Inputs are in world space and are stored relative to this transform. The three
            // vertices are never shared, so the recomputed normals stay flat per triangle.
            var index = positions.Count; positions.Add(transform.InverseTransformPoint(a)); positions.Add(transform.InverseTransformPoint(b)); positions.Add(transform.InverseTransformPoint(c));
            triangles.Add(index); triangles.Add(index + 1); triangles.Add(index + 2);
            // The shade selects one of eight texture columns at its center, e.g. shade 3 gives u =
            // 3.5/8 = 0.4375.
            var p = new Vector2((shade + .5f) / 8f, .5f); uv.Add(p); uv.Add(p); uv.Add(p);
        }
        private void OnDestroy() { ReleaseOwned(); }

        public void ReleaseOwned()
        {
            if (owner != null) owner.ClearOutcrop();
            if (mesh == null) return;
            // Clearing the mesh field makes a second call skip the destroy, although the owner is
            // still notified each time.
            if (Application.isPlaying) Destroy(mesh); else DestroyImmediate(mesh);
            mesh = null;
        }
    }
}
