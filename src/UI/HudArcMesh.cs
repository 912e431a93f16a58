/*
 * Builds a flat ring segment, like a thick arc, into a UI mesh for the stamina graphics. Angles
 * are in degrees, measured clockwise from straight up, because sine feeds x and cosine feeds y.
 * Each step places one inner vertex and one outer vertex.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>스태미너 원호 그래픽들이 공유하는 메시 보조.</summary>
    static class HudArcMesh
    {
        public static void Add(VertexHelper mesh, Vector2 center, float inner, float outer,
            float from, float to, Color tint)
        {
            if (to <= from || outer <= 0f) return;
            // The arc is split into slices of at most 3 degrees. A full 360 gives 120 steps and
            // 242 vertices, and 100 degrees gives ceil(33.3) = 34 steps.
            int steps = Mathf.Max(1, Mathf.CeilToInt((to - from) / 3f));
            int first = mesh.currentVertCount;
            for (int i = 0; i <= steps; i++)
            {
                float angle = Mathf.Lerp(from, to, i / (float)steps) * Mathf.Deg2Rad;
                Vector2 direction = new(Mathf.Sin(angle), Mathf.Cos(angle));
                mesh.AddVert(center + direction * inner, tint, Vector2.zero);
                mesh.AddVert(center + direction * outer, tint, Vector2.zero);
                if (i == 0) continue;
                // The previous inner/outer pair sits at offset and offset+1, and this step's pair
                // sits at offset+2 and offset+3. The two triangles fill the quad between them.
                int offset = first + (i - 1) * 2;
                mesh.AddTriangle(offset, offset + 1, offset + 3);
                mesh.AddTriangle(offset, offset + 3, offset + 2);
            }
        }
    }
}
