/*
 * Finds the height at which an item's axis-aligned bounds should come to rest on one collider. Box
 * colliders and readable non-convex mesh colliders are tested exactly: their triangles are moved
 * into a space centred on the body's column, and upward faces are clipped to the body's footprint.
 * The clipped corners are tried highest first and accepted when they lie at or below the body's
 * top, or when the collider's solid along that column encloses the body. Every other collider goes
 * through CastSurface, which probes with physics casts instead. All calls share static scratch
 * lists, so TryContainingTop reads the faces that the current TryGetHeight call has just
 * collected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Items
{
    internal static class ItemSupportSurface
    {
        // This mesh test keeps only ground-facing faces under the footprint, then walks the faces
        // downward: the top of the column the item cuts through (an item stacked on a stone table
        // must land on the table, an item dropped on the table's edge must reach the floor one edge
        // off rather than hang over the void), at whichever height the drop is made. Box and readable
        // mesh recover stacked and embedded faces, and a body-containment check is applied
        // before using a candidate. An unreadable mesh collider still leaves only the fallback.
        private const float Epsilon = 0.0001f;

        /// <summary>
        /// Mesh triangle data is read once and reused; a mesh whose hideFlags carry DontSave or
        /// DontUnloadUnusedAsset is read again on every call instead.
        /// </summary>
        private static readonly Dictionary<Mesh, Geometry> Meshes = new Dictionary<Mesh, Geometry>();
        /// <summary>
        /// A unit cube centred on the origin; TryGetHeight scales and offsets it by the box
        /// collider's size and centre, so one vertex set serves every box.
        /// </summary>
        private static readonly Geometry Box = new Geometry
        {
            Vertices = new Vector3[]
            {
                new Vector3(-.5f, -.5f, -.5f), new Vector3(.5f, -.5f, -.5f), new Vector3(-.5f, .5f, -.5f), new Vector3(.5f, .5f, -.5f),
                new Vector3(-.5f, -.5f, .5f), new Vector3(.5f, -.5f, .5f), new Vector3(-.5f, .5f, .5f), new Vector3(.5f, .5f, .5f)
            },
            Triangles = new[]
            {
                0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 4, 6, 0, 6, 2,
                1, 3, 7, 1, 7, 5, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3
            }
        };

        private sealed class Geometry
        {
            internal Vector3[] Vertices;
            internal int[] Triangles;
        }

        private readonly struct Triangle
        {
            internal readonly Vector3 A;
            internal readonly Vector3 B;
            internal readonly Vector3 C;
            /// <summary>
            /// Vertical part of the unnormalised face normal, flipped when the transform mirrors.
            /// It is positive for upward faces (the cube's top gives +1 before scaling) and
            /// negative for downward ones.
            /// </summary>
            internal readonly float NormalY;

            internal Triangle(Vector3 a, Vector3 b, Vector3 c, float orientation)
            {
                A = a;
                B = b;
                C = c;
                NormalY = Vector3.Cross(b - a, c - a).y * orientation;
            }
        }

        private readonly struct Crossing
        {
            // +1 enters the support's interior, -1 leaves it.
            internal readonly float Height;
            internal readonly int Direction;

            internal Crossing(float height, int direction)
            {
                Height = height;
                Direction = direction;
            }
        }

        private static readonly List<Triangle> Triangles = new List<Triangle>();
        private static readonly List<Vector3> Candidates = new List<Vector3>();
        private static readonly List<Crossing> Crossings = new List<Crossing>();
        /// <summary>
        /// PolygonA and PolygonB alternate as input and output of the four clipping passes; a
        /// triangle clipped by four planes keeps at most seven corners.
        /// </summary>
        private static readonly Vector3[] PolygonA = new Vector3[12];
        private static readonly Vector3[] PolygonB = new Vector3[12];

        /// <summary>
        /// Runs as play mode starts, so cached meshes and scratch data from an earlier session are
        /// dropped even when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetCache()
        {
            Meshes.Clear();
            Triangles.Clear();
            Candidates.Clear();
            Crossings.Clear();
        }

        internal static bool TryGetHeight(Collider collider, Bounds body, int mask, out float height)
        {
            height = float.NegativeInfinity;
            // A collider whose lowest point lies above the body's top has nothing the body could
            // rest on.
            if (collider.bounds.min.y > body.max.y + Epsilon)
            {
                return false;
            }
            Geometry geometry = null;
            Matrix4x4 local = collider.transform.localToWorldMatrix;
            if (collider is BoxCollider box)
            {
                geometry = Box;
                local *= Matrix4x4.TRS(box.center, Quaternion.identity, box.size);
            }
            else if (collider is MeshCollider mesh && !mesh.convex && mesh.sharedMesh != null && mesh.sharedMesh.isReadable)
            {
                Mesh source = mesh.sharedMesh;
                if (!Meshes.TryGetValue(source, out geometry))
                {
                    geometry = new Geometry { Vertices = source.vertices, Triangles = source.triangles };
                    if ((source.hideFlags & (HideFlags.DontSave | HideFlags.DontUnloadUnusedAsset)) == HideFlags.None)
                    {
                        Meshes.Add(source, geometry);
                    }
                }
            }
            if (geometry == null)
            {
                return CastSurface(collider, body, mask, out height);
            }

            // A negative determinant means the transform mirrors the mesh and reverses its
            // winding; the sign keeps upward faces positive.
            float sign = local.determinant < 0f ? -1f : 1f;
            // Shifting only x and z puts the body's column at the origin, so the footprint becomes
            // plus or minus the extents on each axis while heights stay in world units.
            local.m03 -= body.center.x;
            local.m23 -= body.center.z;
            Triangles.Clear();
            Candidates.Clear();
            for (int i = 0; i + 2 < geometry.Triangles.Length; i += 3)
            {
                Triangle triangle = new Triangle(
                    local.MultiplyPoint3x4(geometry.Vertices[geometry.Triangles[i]]),
                    local.MultiplyPoint3x4(geometry.Vertices[geometry.Triangles[i + 1]]),
                    local.MultiplyPoint3x4(geometry.Vertices[geometry.Triangles[i + 2]]),
                    sign);
                // Vertical faces have no extent inside the column and would give HeightAt a
                // near-zero area to divide by, so they are left out of both lists.
                if (Mathf.Abs(triangle.NormalY) < 1e-7f)
                {
                    continue;
                }
                // Downward faces are kept for the enclosure test, where they mark the start of a
                // solid; only upward faces become candidates.
                Triangles.Add(triangle);
                if (triangle.NormalY <= 0f)
                {
                    continue;
                }
                PolygonA[0] = triangle.A;
                PolygonA[1] = triangle.B;
                PolygonA[2] = triangle.C;
                // Sutherland–Hodgman clipping against x ≥ -extents.x, x ≤ extents.x, z ≥
                // -extents.z and z ≤ extents.z, alternating the two arrays so the result ends in
                // PolygonA.
                int count = Clip(PolygonA, 3, PolygonB, 0, -body.extents.x, true);
                count = Clip(PolygonB, count, PolygonA, 0, body.extents.x, false);
                count = Clip(PolygonA, count, PolygonB, 2, -body.extents.z, true);
                count = Clip(PolygonB, count, PolygonA, 2, body.extents.z, false);
                if (count < 3)
                {
                    continue;
                }
                Vector3 centroid = Vector3.zero;
                for (int index = 0; index < count; index++) centroid += PolygonA[index];
                centroid /= count;
                for (int index = 0; index < count; index++)
                {
                    // A face flush with the body's edge still belongs to its silhouette: float error
                    // can clip a hair shorter than the body, and ranking that top against the real
                    // ramp below then reads the deck as out of reach and drops the drop through it.
                    Vector3 vertex = Vector3.Lerp(PolygonA[index], centroid, Epsilon);
                    // The nudge is only sideways, so each candidate keeps the exact height of its
                    // clipped corner.
                    vertex.y = PolygonA[index].y;
                    Candidates.Add(vertex);
                }
            }
            Candidates.Sort((a, b) => b.y.CompareTo(a.y));
            bool containingRead = false;
            bool containsBody = false;
            float containingTop = 0f;
            // Reach is the body's largest dimension: a body 0.4 × 1 × 0.4 with max.y 2 treats
            // candidates above 3 as out of reach unless it is enclosed.
            float recoveryReach = RecoveryReach(body);
            foreach (Vector3 candidate in Candidates)
            {
                // A far-off top is still allowed when the body sits inside the solid at its centre
                // column and the top is within reach of that solid's top. The enclosure is
                // computed once, when the first such candidate appears.
                if (candidate.y > body.max.y + recoveryReach)
                {
                    if (!containingRead)
                    {
                        containsBody = TryContainingTop(new Vector3(0f, body.min.y, 0f), body, out containingTop);
                        containingRead = true;
                    }
                    if (!containsBody || candidate.y > containingTop + recoveryReach)
                    {
                        continue;
                    }
                }
                // Accepted when it is no higher than the body's top, or when the solid under this
                // candidate's column overlaps the body. With a body from 1 to 2, a corner at 1.8
                // passes outright, while one at 2.5 passes only if its column holds the body.
                if (candidate.y <= body.max.y + Epsilon || ContainsBody(candidate, body))
                {
                    height = candidate.y;
                    return true;
                }
            }
            return false;
        }

        private static bool ContainsBody(Vector3 point, Bounds body)
        {
            return TryContainingTop(point, body, out _);
        }

        private static float RecoveryReach(Bounds body)
        {
            return Mathf.Max(body.size.x, Mathf.Max(body.size.y, body.size.z));
        }

        /// <summary>
        /// Walks the vertical line through point's x and z upward across every stored face while
        /// tracking depth inside the collider. It returns the top of the first solid run that
        /// begins at or below the body's top and ends at or above both point.y less 0.002 and the
        /// body's bottom. For point.y 1.5 and a body from 1 to 2, a bottom face at 0 and a top face
        /// at 1.8 give 1.8.
        /// </summary>
        private static bool TryContainingTop(Vector3 point, Bounds body, out float top)
        {
            top = 0f;
            Crossings.Clear();
            foreach (Triangle triangle in Triangles)
            {
                if (HeightAt(triangle, point, out float y))
                {
                    // Going up, a downward face is the underside of solid and so enters it; an
                    // upward face is a top and leaves it.
                    Crossings.Add(new Crossing(y, triangle.NormalY < 0f ? 1 : -1));
                }
            }
            Crossings.Sort((a, b) => a.Height.CompareTo(b.Height));
            int state = 0;
            float armed = 0f;
            int index = 0;
            while (index < Crossings.Count)
            {
                float current = Crossings[index].Height;
                int change = 0;
                // Crossings within Epsilon of each other are merged, so an edge reported by
                // several faces changes the depth once.
                do
                {
                    change += Crossings[index++].Direction;
                } while (index < Crossings.Count && Mathf.Abs(Crossings[index].Height - current) < Epsilon);
                // A grazing edge can be reported by a wall face and a roof face even though their
                // combined passes are not a degree of enclosure. That tiny false overlap must not
                // cancel the next enter and turn into a phantom ceiling for the body below.
                int next = Mathf.Max(0, state + change);
                if (state == 0 && next > 0)
                {
                    // Remembers where the current solid run began, for the check against the
                    // body's top.
                    armed = current;
                }
                if (state > 0 && next == 0
                    && current >= point.y - 0.002f
                    && armed <= body.max.y + Epsilon
                    && current >= body.min.y - Epsilon)
                {
                    top = current;
                    return true;
                }
                state = next;
            }
            return false;
        }

        /// <summary>
        /// Tests whether point's x and z fall inside the face's horizontal projection and, if so,
        /// interpolates the face's height there.
        /// </summary>
        private static bool HeightAt(Triangle triangle, Vector3 point, out float y)
        {
            Vector3 a = triangle.A;
            Vector3 b = triangle.B;
            Vector3 c = triangle.C;
            // Swapping two corners makes the signed area positive, so all three edge tests share
            // one sign.
            if (Cross(b - a, c - a) < 0f)
            {
                Vector3 reverse = c;
                c = b;
                b = reverse;
            }
            float area = Cross(b - a, c - a);
            float first = Cross(b - a, point - a);
            float second = Cross(c - b, point - b);
            float third = Cross(a - c, point - c);
            y = 0f;
            if (!Inside(first, b - a) || !Inside(second, c - b) || !Inside(third, a - c))
            {
                return false;
            }
            // Each edge value divided by area is the barycentric weight of the corner opposite
            // that edge.
            y = (second * a.y + third * b.y + first * c.y) / area;
            return true;
        }

        private static float Cross(Vector3 a, Vector3 b)
        {
            return a.x * b.z - a.z * b.x;
        }

        private static bool Inside(float value, Vector3 edge)
        {
            // A point within 1e-7 of an edge counts only for edges running toward +z, or toward -x
            // when flat in z. Two faces sharing an edge run it in opposite directions, so they do
            // not both claim the point.
            return value > 1e-7f || value >= -1e-7f && (edge.z > 0f || (edge.z == 0f && edge.x < 0f));
        }

        /// <summary>
        /// Box-casts the body's footprint down the collider and takes the highest upward-facing hit
        /// on it. Like the triangle path, it skips tops that a ceiling separates from the body and
        /// limits how far above the body a top may be, over at most 16 passes.
        /// </summary>
        private static bool CastSurface(Collider collider, Bounds body, int mask, out float height)
        {
            Bounds search = collider.bounds;
            float top = Mathf.Max(search.max.y, body.max.y) + 0.05f;
            float reachLimit = body.max.y + RecoveryReach(body);
            Vector3 half = new Vector3(Mathf.Max(0.001f, body.extents.x), 0.001f, Mathf.Max(0.001f, body.extents.z));
            // Enter and exit at the stacked tops of many layers; the first ceilings can be far below
            // the highest floor, so iterate the whole bounds height to reach the bottom layer too.
            for (int iteration = 0; iteration < 16 && top > search.min.y; iteration++)
            {
                RaycastHit? rising = null;
                RaycastHit nextTop;
                float recoveryTop;
                foreach (RaycastHit pass in Physics.BoxCastAll(new Vector3(body.center.x, top, body.center.z), half, Vector3.down, Quaternion.identity, top - search.min.y + 0.1f, mask, QueryTriggerInteraction.Ignore))
                {
                    if (pass.collider != collider || pass.normal.y <= Epsilon)
                    {
                        continue;
                    }
                    if (!rising.HasValue || pass.point.y > rising.Value.point.y)
                    {
                        rising = pass;
                    }
                }
                if (!rising.HasValue)
                {
                    break;
                }
                nextTop = rising.Value;
                // A top above the body counts only if no downward face lies between it and the
                // body's bottom; otherwise the search restarts 0.002 below that ceiling. With a
                // body from 1 to 2, a top at 3 and an underside at 2.6, the next cast starts at
                // 2.598 and finds the floor beneath. Terrain is exempt.
                if (nextTop.point.y > body.max.y + Epsilon && collider is not TerrainCollider)
                {
                    Vector3 from = new Vector3(nextTop.point.x, body.min.y + Epsilon, nextTop.point.z);
                    if (collider.Raycast(new Ray(from, Vector3.up), out RaycastHit exit, nextTop.point.y - from.y) && exit.normal.y < 0f && exit.point.y > body.max.y + Epsilon)
                    {
                        top = exit.point.y - 0.002f;
                        continue;
                    }
                }
                // A top beyond reach is kept only when the body is embedded and the top is within
                // reach of the embedded column's top. Otherwise a ray from just above the reach
                // limit looks for an upward face at or below it, and the search ends if there is
                // none.
                if (nextTop.point.y > reachLimit)
                {
                    if (!TryEmbeddedColumn(collider, body, out recoveryTop) || nextTop.point.y > recoveryTop + RecoveryReach(body))
                    {
                        Ray recovery = new Ray(new Vector3(body.center.x, reachLimit + 0.05f, body.center.z), Vector3.down);
                        if (!collider.Raycast(recovery, out RaycastHit recoveredTop, reachLimit - search.min.y + 0.15f)
                            || recoveredTop.normal.y <= Epsilon || recoveredTop.point.y > reachLimit)
                        {
                            break;
                        }
                        height = recoveredTop.point.y;
                        return true;
                    }
                }
                height = nextTop.point.y;
                return true;
            }
            height = float.NegativeInfinity;
            return false;
        }

        /// <summary>
        /// Rays down the body's centre column from above the collider, skipping tops that a ceiling
        /// separates from the body. It stops when the ray misses, hits a non-upward face or falls
        /// below the body's bottom.
        /// </summary>
        private static bool TryEmbeddedColumn(Collider collider, Bounds body, out float height)
        {
            Bounds search = collider.bounds;
            float top = search.max.y + 0.05f;
            for (int iteration = 0; iteration < 16 && top >= body.min.y; iteration++)
            {
                Ray ray = new Ray(new Vector3(body.center.x, top, body.center.z), Vector3.down);
                if (!collider.Raycast(ray, out RaycastHit hit, top - search.min.y + 0.1f)
                    || hit.normal.y <= Epsilon || hit.point.y < body.min.y - Epsilon)
                {
                    break;
                }
                Vector3 from = new Vector3(body.center.x, body.min.y + Epsilon, body.center.z);
                if (hit.point.y > body.max.y + Epsilon && collider is not TerrainCollider
                    && collider.Raycast(new Ray(from, Vector3.up), out RaycastHit rising, hit.point.y - from.y)
                    && rising.normal.y < 0f && rising.point.y > body.max.y + Epsilon)
                {
                    top = rising.point.y - 0.002f;
                    continue;
                }
                height = hit.point.y;
                return true;
            }
            height = 0f;
            return false;
        }

        /// <summary>
        /// One clipping pass against the plane where the axis equals edge, keeping the side ≥ edge
        /// when greater is set and ≤ edge otherwise. Each polygon edge that crosses the plane adds
        /// its intersection; the divisor is never zero because a crossing needs its two ends on
        /// different sides.
        /// </summary>
        private static int Clip(Vector3[] input, int count, Vector3[] output, int axis, float edge, bool greater)
        {
            if (count == 0)
            {
                return 0;
            }
            int outputCount = 0;
            Vector3 previous = input[count - 1];
            bool previousIn = greater ? previous[axis] >= edge : previous[axis] <= edge;
            for (int index = 0; index < count; index++)
            {
                Vector3 current = input[index];
                bool currentIn = greater ? current[axis] >= edge : current[axis] <= edge;
                if (currentIn != previousIn)
                {
                    output[outputCount++] = Vector3.LerpUnclamped(previous, current, (edge - previous[axis]) / (current[axis] - previous[axis]));
                }
                if (currentIn)
                {
                    output[outputCount++] = current;
                }
                previous = current;
                previousIn = currentIn;
            }
            return outputCount;
        }
    }
}
