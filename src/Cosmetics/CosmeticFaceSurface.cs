/*
 * Answers depth queries against a stored triangle list, where every three consecutive points form
 * one triangle and depth is z at an (x, y) position. Front samples those triangles directly.
 * Clearance builds a side/up/normal frame from a given normal and projects both the stored
 * triangles and each readable mesh under a root, expressed in the anchor's local space, into that
 * frame. It then samples each mesh at its vertices and on a grid over its bounds, and returns how
 * far the mesh must move along the normal to sit at least a margin beyond the stored surface. Both
 * paths share the Depth helper.
 */
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // Silhouette depth samplers for the mesh the guest actually wears.
    internal sealed class CosmeticFaceSurface
    {
        /// <summary>
        /// Trailing points that do not complete a group of three are ignored by Depth.
        /// </summary>
        private readonly Vector3[] triangles;

        internal CosmeticFaceSurface(Vector3[] triangles)
        {
            // The array is held by reference, so later changes by the caller show up in every
            // query.
            this.triangles = triangles;
        }

        /// <summary>
        /// Returns the largest z of any stored triangle covering (x, y), or negative infinity when
        /// none covers it.
        /// </summary>
        internal float Front(float x, float y)
        {
            return Depth(triangles, new Vector2(x, y), true);
        }

        internal float Clearance(
            Transform root,
            Transform anchor,
            Vector3 normal,
            float margin)
        {
            // A zero normal stays zero here, which makes side zero and sends the method down the
            // early return below.
            normal.Normalize();
            // When the normal is parallel to world up the cross product is zero, so its normalized
            // value is zero too.
            Vector3 side = Vector3.Cross(Vector3.up, normal).normalized;
            // Side and normal are unit and perpendicular, so up is already unit length.
            Vector3 up = Vector3.Cross(normal, side);
            // Example: normal (0, 1, 0) gives side (0, 0, 0) with squared length 0, below 0.5, so
            // no clearance can be measured and 0 is returned.
            if (side.sqrMagnitude < 0.5f)
            {
                return 0.0f;
            }

            // The stored triangles get no transform, so they are taken to be in the anchor's local
            // space already. They are projected once and reused for every renderer.
            Vector3[] face = Project(triangles, side, up, normal);
            float offset = 0.0f;
            // Passing true includes renderers on inactive children.
            MeshRenderer[] renderers = root.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer renderer in renderers)
            {
                MeshFilter filter = renderer.GetComponent<MeshFilter>();
                Mesh mesh = filter == null ? null : filter.sharedMesh;
                // Vertices and triangles can only be read from a mesh marked readable, so other
                // meshes are skipped.
                if (mesh == null || !mesh.isReadable)
                {
                    continue;
                }

                // Maps the mesh's own space through world space into the anchor's local space. The
                // loop below then expresses each point in the side/up/normal frame.
                Matrix4x4 toFace = anchor.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
                Vector3[] source = mesh.vertices;
                Vector3[] local = new Vector3[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    Vector3 p = toFace.MultiplyPoint3x4(source[i]);
                    local[i] = new Vector3(
                        Vector3.Dot(p, side),
                        Vector3.Dot(p, up),
                        Vector3.Dot(p, normal));
                }
                // Guards the Bounds seeded from the first vertex below.
                if (local.Length == 0)
                {
                    continue;
                }

                int[] indices = mesh.triangles;
                Vector3[] part = new Vector3[indices.Length];
                // Captures part, face, margin and offset. Part is filled before the first call, so
                // the loop that fills it must stay ahead of the sampling.
                void Sample(Vector2 point)
                {
                    // Rear is the nearest mesh depth at the point (smallest z). Points the mesh
                    // does not cover are skipped.
                    float rear = Depth(part, point, false);
                    if (!float.IsFinite(rear))
                    {
                        return;
                    }
                    float frontDepth = Depth(face, point, true);
                    if (float.IsFinite(frontDepth))
                    {
                        // Example: front depth 0.02, margin 0.01 and rear 0.025 give 0.005. Offset
                        // starts at 0, so it never goes negative.
                        offset = Mathf.Max(offset, frontDepth + margin - rear);
                    }
                }

                for (int i = 0; i < indices.Length; i++)
                {
                    part[i] = local[indices[i]];
                }
                // Starts as a zero-size box at the first vertex and grows to enclose all of them.
                Bounds silhouette = new Bounds(local[0], Vector3.zero);
                foreach (Vector3 vertex in local)
                {
                    silhouette.Encapsulate(vertex);
                    Sample(new Vector2(vertex.x, vertex.y));
                }
                // A coarse grid over the silhouette bounds catches points
                // that lie between the vertices.
                const int grid = 16;
                // The inclusive bounds give 17 × 17 = 289 samples, covering both edges of the box.
                for (int y = 0; y <= grid; y++)
                {
                    for (int x = 0; x <= grid; x++)
                    {
                        Sample(new Vector2(
                            Mathf.Lerp(silhouette.min.x, silhouette.max.x, x / (float)grid),
                            Mathf.Lerp(silhouette.min.y, silhouette.max.y, y / (float)grid)));
                    }
                }
            }
            // The largest push found over all renderers. It stays 0 when no mesh overlaps the
            // surface.
            return offset;
        }

        private static Vector3[] Project(Vector3[] points, Vector3 side, Vector3 up, Vector3 normal)
        {
            Vector3[] result = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = new Vector3(
                    Vector3.Dot(points[i], side),
                    Vector3.Dot(points[i], up),
                    Vector3.Dot(points[i], normal));
            }
            return result;
        }

        /// <summary>
        /// With front set, picks the greatest interpolated z among covering triangles, otherwise
        /// the least. It returns the matching infinity when nothing covers the point, which callers
        /// test with IsFinite.
        /// </summary>
        private static float Depth(Vector3[] triangles, Vector2 point, bool front)
        {
            float best = front ? float.NegativeInfinity : float.PositiveInfinity;
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                Vector3 a = triangles[t];
                Vector3 b = triangles[t + 1];
                Vector3 c = triangles[t + 2];
                if (point.x < Mathf.Min(a.x, Mathf.Min(b.x, c.x)) ||
                    point.x > Mathf.Max(a.x, Mathf.Max(b.x, c.x)) ||
                    point.y < Mathf.Min(a.y, Mathf.Min(b.y, c.y)) ||
                    point.y > Mathf.Max(a.y, Mathf.Max(b.y, c.y)))
                {
                    continue;
                }
                // Area is twice the signed area in x and y. Absolute sums the magnitudes of its
                // two terms, so the degeneracy test is relative to the triangle's scale. Example:
                // a=(0,0), b=(1,0), c=(2,0) gives area 0.
                float area = (b.y - c.y) * (a.x - c.x) + (c.x - b.x) * (a.y - c.y);
                float absolute = Mathf.Abs((b.y - c.y) * (a.x - c.x)) + Mathf.Abs((c.x - b.x) * (a.y - c.y));
                // Degenerate (edge-on) triangles are skipped.
                if (Mathf.Abs(area) <= absolute * 0.000001f || absolute == 0.0f)
                {
                    continue;
                }
                // Barycentric weights of the point. The epsilon lets points lying on an edge still
                // count.
                float u = ((b.y - c.y) * (point.x - c.x) + (c.x - b.x) * (point.y - c.y)) / area;
                float v = ((c.y - a.y) * (point.x - c.x) + (a.x - c.x) * (point.y - c.y)) / area;
                float w = 1.0f - u - v;
                const float epsilon = 0.00001f;
                if (u < -epsilon || v < -epsilon || w < -epsilon)
                {
                    continue;
                }
                // Example: z values 1, 2 and 3 with u = v = w = 1/3 give depth 2.
                float depth = u * a.z + v * b.z + w * c.z;
                best = front ? Mathf.Max(best, depth) : Mathf.Min(best, depth);
            }
            return best;
        }
    }
}
