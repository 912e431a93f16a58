/*
 * Draws one of two line icons as a UI mesh: when Online is set, two ellipses crossed by three
 * horizontal lines; otherwise, two boxes joined by a stepped line. All shapes use 0..1 coordinates
 * within the graphic's rect. Line turns each segment into a thick quad made of two triangles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>방의 연결 방식(온라인·로컬)을 알리는 아이콘 그림</summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class HostModeIconGraphic : MaskableGraphic
    {
        /// <summary>
        /// Read only in OnPopulateMesh, so the drawing reflects this value at the next mesh
        /// rebuild.
        /// </summary>
        public bool Online { get; set; }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            // Clearing first means each rebuild holds only the current icon.
            mesh.Clear();
            if (Online)
            {
                Ellipse(mesh, .5f, .5f, .44f, .44f);
                Ellipse(mesh, .5f, .5f, .21f, .44f);
                Line(mesh, new Vector2(.07f, .5f), new Vector2(.93f, .5f));
                Line(mesh, new Vector2(.17f, .25f), new Vector2(.83f, .25f));
                Line(mesh, new Vector2(.17f, .75f), new Vector2(.83f, .75f));
            }
            else
            {
                Box(mesh, .03f, .49f, .54f, .92f);
                Box(mesh, .51f, .08f, .98f, .47f);
                Line(mesh, new Vector2(.28f, .49f), new Vector2(.28f, .29f));
                Line(mesh, new Vector2(.15f, .29f), new Vector2(.41f, .29f));
                Line(mesh, new Vector2(.28f, .29f), new Vector2(.28f, .15f));
                Line(mesh, new Vector2(.28f, .15f), new Vector2(.51f, .15f));
            }
        }

        void Ellipse(VertexHelper mesh, float x, float y, float rx, float ry)
        {
            // The outline is approximated by 48 chords, each spanning 7.5 degrees.
            const int Steps = 48;
            for (int i = 0; i < Steps; ++i)
            {
                float from = i * Mathf.PI * 2f / Steps;
                float to = (i + 1) * Mathf.PI * 2f / Steps;
                Line(mesh, new Vector2(x + Mathf.Cos(from) * rx, y + Mathf.Sin(from) * ry),
                    new Vector2(x + Mathf.Cos(to) * rx, y + Mathf.Sin(to) * ry));
            }
        }

        void Box(VertexHelper mesh, float left, float bottom, float right, float top)
        {
            Line(mesh, new Vector2(left, bottom), new Vector2(right, bottom));
            Line(mesh, new Vector2(right, bottom), new Vector2(right, top));
            Line(mesh, new Vector2(right, top), new Vector2(left, top));
            Line(mesh, new Vector2(left, top), new Vector2(left, bottom));
        }

        void Line(VertexHelper mesh, Vector2 a, Vector2 b)
        {
            var rect = GetPixelAdjustedRect();
            // Maps unit coordinates into the pixel-adjusted rect; for example, (.5, .5) in a 40×40
            // rect starting at (−20, −20) becomes (0, 0).
            a = rect.min + Vector2.Scale(a, rect.size);
            b = rect.min + Vector2.Scale(b, rect.size);
            var direction = (b - a).normalized;
            // The offset is perpendicular to the segment and is 3.5% of the shorter side on each
            // side, so a 40-unit icon gets strokes 2.8 units wide.
            var offset = new Vector2(-direction.y, direction.x) * Mathf.Min(rect.width, rect.height) * .035f;
            int start = mesh.currentVertCount;
            mesh.AddVert(a - offset, color, Vector2.zero);
            mesh.AddVert(a + offset, color, Vector2.zero);
            mesh.AddVert(b + offset, color, Vector2.zero);
            mesh.AddVert(b - offset, color, Vector2.zero);
            // Two triangles over the corners a−, a+, b+ and b− fill the quad.
            mesh.AddTriangle(start, start + 1, start + 2);
            mesh.AddTriangle(start, start + 2, start + 3);
        }
    }
}
