using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    /// <summary>
    /// 격자 칸 위에 놓인 오브젝트의 윗면이 어느 높이까지 오는지 재는 등록부.
    /// <para>오브젝트마다 따로 신고하게 하지 않고 보이는 메시의 기하를 본다. 읽을 수 있는
    /// 메시는 그 삼각형으로, 읽을 수 없는 메시는 렌더러의 AABB로 잰다.</para>
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class RoadItemSurface : MonoBehaviour
    {
        /// <summary>
        /// 등록부가 바뀔 때마다 올라가는 번호. 읽는 쪽은 이 값이 그대로면 전에 읽은 높이를
        /// 다시 써도 된다.
        /// </summary>
        internal static uint Revision { get; private set; }

        private sealed class Geometry
        {
            public Vector3[] Vertices;
            public int[] Triangles;
        }

        private struct Part
        {
            public MeshFilter Filter;
            public MeshRenderer Renderer;
            public Geometry Geometry;
        }

        // 읽을 수 있는 Mesh 는 정점·삼각형을 한 번만 복사해 함께 쓴다. 못 읽는 Mesh 는
        // AABB 로 내려가고 그 사실도 기억한다.
        private static readonly Dictionary<Mesh, Geometry> Meshes = new Dictionary<Mesh, Geometry>();

        /// <summary>도메인 리로드를 꺼도 메시 표와 번호가 이어지지 않도록 플레이 진입 때 비운다.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetCache()
        {
            // Runs before scene load each play session; otherwise, with domain reload off, meshes
            // from the last session would stay as keys.
            Meshes.Clear();
            Revision = 0u;
        }

        private readonly List<Part> parts = new List<Part>();

        private readonly Vector3[] polygonA = new Vector3[12];
        private readonly Vector3[] polygonB = new Vector3[12];

        private void OnEnable()
        {
            parts.Clear();
            MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
            for (int i = 0; i < filters.Length; i++)
            {
                MeshFilter filter = filters[i];
                MeshRenderer renderer = filter.GetComponent<MeshRenderer>();
                Mesh mesh = filter.sharedMesh;
                if (renderer == null || !renderer.enabled || mesh == null) continue;

                if (!Meshes.TryGetValue(mesh, out Geometry geometry))
                {
                    geometry = mesh.isReadable
                        ? new Geometry { Vertices = mesh.vertices, Triangles = mesh.triangles } : null;
                    // A null entry is stored for unreadable meshes, so later parts fall straight
                    // back to the renderer AABB without re-checking isReadable.
                    Meshes.Add(mesh, geometry);
                }
                parts.Add(new Part { Filter = filter, Renderer = renderer, Geometry = geometry });
            }

            SceneObjects<RoadItemSurface>.Register(this);
            // Parts are gathered once on enable; meshes or renderers added or changed while
            // enabled are not seen until the next disable/enable.
            Revision++;
        }

        private void OnDisable()
        {
            SceneObjects<RoadItemSurface>.Unregister(this);
            // 이 높이는 더 이상 유효하지 않으니, 읽던 쪽이 다시 읽게 둔다.
            Revision++;
        }

        /// <summary>
        /// <paramref name="footprint"/>의 밑면에 걸리는 등록된 메시 중 가장 높은 면의 높이를 구한다.
        /// <paramref name="maxHeight"/>보다 높은 점은 치지 않는다. 찾은 것이 없으면 false.
        /// </summary>
        internal static bool TryGetHeight(Bounds footprint, Scene scene, int mask, out float height,
            float maxHeight = float.PositiveInfinity)
        {
            height = float.NegativeInfinity;
            foreach (RoadItemSurface surface in SceneObjects<RoadItemSurface>.Active)
            {
                if (!surface.isActiveAndEnabled || surface.gameObject.scene != scene) continue;
                List<Part> list = surface.parts;
                for (int i = 0; i < list.Count; i++)
                {
                    Part part = list[i];
                    if (part.Filter == null || part.Renderer == null || !part.Renderer.enabled) continue;
                    if (!part.Filter.gameObject.activeInHierarchy) continue;
                    int layer = part.Filter.gameObject.layer;
                    // A part counts only if its layer bit is set in mask; e.g. layer 8 needs bit
                    // 256.
                    if ((mask & (1 << layer)) == 0) continue;

                    Bounds bounds = part.Renderer.bounds;
                    // Only X and Z are compared, so objects far above or below the footprint still
                    // count; maxHeight is the only vertical cut.
                    if (!Overlaps(bounds, footprint)) continue;

                    if (part.Geometry == null)
                    {
                        // Unreadable meshes contribute their whole AABB top when it is at or below
                        // maxHeight, even if the top lies outside the footprint.
                        if (bounds.max.y <= maxHeight)
                            height = Mathf.Max(height, bounds.max.y);
                    }
                    else
                    {
                        surface.IncludeTriangles(part, footprint, maxHeight, ref height);
                    }
                }
            }
            // Stays false when nothing overlaps or every candidate point is above maxHeight.
            return !float.IsNegativeInfinity(height);
        }

        private static bool Overlaps(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && a.max.x >= b.min.x
                && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }

        /// <summary>
        /// 삼각형을 밑면 안으로 잘라 낸 부분만 높이에 넣는다. 밑면 밖으로 뻗은 부분의 높이는
        /// 치지 않는다.
        /// </summary>
        private void IncludeTriangles(Part part, Bounds footprint, float maxHeight, ref float height)
        {
            Matrix4x4 toRoad = part.Filter.transform.localToWorldMatrix;
            // Only X and Z translation are shifted, so vertices end up in footprint-centred XZ but
            // keep world Y, which is the height being compared.
            toRoad.m03 -= footprint.center.x;
            toRoad.m23 -= footprint.center.z;

            Vector3[] source = part.Geometry.Vertices;
            int[] triangles = part.Geometry.Triangles;
            Vector3 min = -footprint.extents;
            Vector3 max = footprint.extents;

            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = toRoad.MultiplyPoint3x4(source[triangles[i]]);
                Vector3 b = toRoad.MultiplyPoint3x4(source[triangles[i + 1]]);
                Vector3 c = toRoad.MultiplyPoint3x4(source[triangles[i + 2]]);

                // 수직인 면은 밑면에 비추면 넓이가 없으므로 건너뛴다.
                if (Mathf.Abs(Vector3.Cross(b - a, c - a).y) < 1e-7f) continue;

                // Cheap reject for triangles wholly outside the footprint before clipping.
                if (Mathf.Max(a.x, Mathf.Max(b.x, c.x)) < min.x || Mathf.Min(a.x, Mathf.Min(b.x, c.x)) > max.x
                    || Mathf.Max(a.z, Mathf.Max(b.z, c.z)) < min.z || Mathf.Min(a.z, Mathf.Min(b.z, c.z)) > max.z)
                    continue;

                polygonA[0] = a;
                polygonA[1] = b;
                polygonA[2] = c;
                // Four passes alternate buffers A→B→A→B→A, so the result ends in polygonA; a
                // triangle clipped by four edges has at most seven points, within the 12-slot
                // buffers.
                int count = Clip(polygonA, 3, polygonB, 0, min.x, true);
                count = Clip(polygonB, count, polygonA, 0, max.x, false);
                count = Clip(polygonA, count, polygonB, 2, min.z, true);
                count = Clip(polygonB, count, polygonA, 2, max.z, false);

                for (int n = 0; n < count; n++)
                {
                    // Heights are taken at clipped vertices, so a slope is measured at the
                    // footprint edge, not its far tip.
                    if (polygonA[n].y <= maxHeight) height = Mathf.Max(height, polygonA[n].y);
                }
            }
        }

        // input 과 output 은 서로 겹치지 않는다. 호출하는 쪽이 번갈아 넘긴다.
        private static int Clip(Vector3[] input, int count, Vector3[] output, int axis, float edge, bool greater)
        {
            if (count == 0) return 0;

            int outCount = 0;
            Vector3 prev = input[count - 1];
            bool prevInside = greater ? prev[axis] >= edge : prev[axis] <= edge;

            for (int i = 0; i < count; i++)
            {
                Vector3 cur = input[i];
                bool inside = greater ? cur[axis] >= edge : cur[axis] <= edge;
                if (inside != prevInside)
                {
                    // Only reached when the two points lie on opposite sides of the edge, so their
                    // axis values differ and the divisor is non-zero.
                    float t = (edge - prev[axis]) / (cur[axis] - prev[axis]);
                    output[outCount++] = Vector3.LerpUnclamped(prev, cur, t);
                }
                if (inside) output[outCount++] = cur;
                prev = cur;
                prevInside = inside;
            }
            return outCount;
        }
    }
}
