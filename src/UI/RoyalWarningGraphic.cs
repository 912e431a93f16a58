/*
 * Draws one of four decorative shapes into a UI mesh, chosen by Style. Pointer is a right-pointing
 * triangle. Crown is a ringed medal with a crown on it. Frame is a layered chamfered panel. Any
 * other value, which means Reel, draws a small chamfered plate with two inward notches. Later
 * shapes are drawn over earlier ones, so each branch stacks shadow, outline, rim and face in that
 * order. Only Pointer uses the Graphic's color. Crown uses the public medal colours, and Frame and
 * Reel use fixed colours.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class RoyalWarningGraphic : MaskableGraphic
    {
        public enum Shape { Frame, Reel, Crown, Pointer }

        public Shape Style;
        public Color MedalBackground = new Color32(061, 026, 034, 255);
        public Color MedalRim = new Color32(203, 165, 099, 255);
        public Color CrownColor = new Color32(255, 217, 134, 255);
        public bool MedalShadow = true;

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();

            if (Style == Shape.Pointer)
            {
                // The base runs along the left edge and the tip sits at the middle of the right
                // edge.
                Triangle(vh, new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.center.y), color);
                return;
            }

            if (Style == Shape.Crown)
            {
                Vector2 c = r.center;
                // The radius is half the shorter side. The shadow circle sits 2 px lower, and the
                // background circle is 2 px smaller than the rim, which leaves a 2 px ring.
                float outer = Mathf.Min(r.width, r.height) * 0.5f;
                if (MedalShadow)
                    Circle(vh, c + Vector2.down * 2f, outer, new Color32(022, 012, 015, 180));
                Circle(vh, c, outer, MedalRim);
                Circle(vh, c, outer - 2f, MedalBackground);
                // Example: outer 50 gives brim 30. The crown band spans 60 px wide from c.y−15 up
                // 19.5 px, and the base strip lies 4.5 px tall at c.y−23.4.
                float brim = outer * 0.60f;
                Color crown = CrownColor;
                Quad(vh, new Rect(c.x - brim, c.y - (brim * 0.5f), brim * 2f, brim * 0.65f), crown);
                // The outer points reach past the band, at 1.15·brim, so they flare outward. The
                // middle point is tallest, at 1.05·brim.
                Triangle(vh, c + new Vector2(-brim, -brim * 0.05f),
                    c + new Vector2(-brim * 1.15f, brim * 0.72f),
                    c + new Vector2(-brim * 0.30f, brim * 0.06f), crown);
                Triangle(vh, c + new Vector2(-brim * 0.70f, 0f),
                    c + new Vector2(0f, brim * 1.05f),
                    c + new Vector2(brim * 0.70f, 0f), crown);
                Triangle(vh, c + new Vector2(brim * 0.30f, brim * 0.06f),
                    c + new Vector2(brim * 1.15f, brim * 0.72f),
                    c + new Vector2(brim, -brim * 0.05f), crown);
                Quad(vh, new Rect(c.x - brim, c.y - (brim * 0.78f),
                    brim * 2f, brim * 0.15f), crown);
                return;
            }

            if (Style == Shape.Frame)
            {
                // A copy of the rect shifted 5 px down acts as a drop shadow under the panel.
                Rect bodyShadow = r;
                bodyShadow.y -= 5f;
                Chamfer(vh, bodyShadow, 0f, 12f, new Color32(024, 013, 017, 150), new Color32(024, 013, 017, 150));
                Chamfer(vh, r, 0f, 12f, new Color32(32, 19, 21, 255), new Color32(32, 19, 21, 255));
                // Each inner layer is inset further and given a smaller corner cut, so the
                // chamfered edges stay roughly parallel across the outline, the gold rim and the
                // face.
                Chamfer(vh, r, 2f, 10f, new Color32(216, 180, 112, 255), new Color32(124, 90, 54, 255));
                Chamfer(vh, r, 3.5f, 9f, new Color32(89, 38, 46, 255), new Color32(48, 23, 32, 255));
                // A 1 px line is drawn 24 px in from each side and 30 px above the bottom.
                Quad(vh, new Rect(r.xMin + 24f, r.yMin + 30f, r.width - 48f, 1f), new Color32(192, 151, 89, 65));
                return;
            }

            Chamfer(vh, r, 0f, 6f, new Color32(36, 16, 22, 255), new Color32(36, 16, 22, 255));
            Chamfer(vh, r, 1f, 5f, new Color32(188, 141, 76, 255), new Color32(113, 78, 45, 255));
            Chamfer(vh, r, 2f, 4f, new Color32(234, 213, 172, 255), new Color32(246, 229, 192, 255));
            // The notches are placed around the local origin rather than offset by r. Example:
            // width 100 gives cut 39, so 5 px-deep, 10 px-tall triangles at x = ±39 point inward.
            float cut = r.width * 0.5f - 11f;
            Color32 mark = new Color32(147, 66, 49, 255);
            Triangle(vh, new Vector2(-cut, -5f), new Vector2(-cut + 5f, 0f), new Vector2(-cut, 5f), mark);
            Triangle(vh, new Vector2(cut, -5f), new Vector2(cut - 5f, 0f), new Vector2(cut, 5f), mark);
        }

        /// <summary>
        /// Draws an octagon, a rect with each corner cut off at 45° by cut pixels after insetting
        /// by inset. It is built as a fan from a centre vertex. The colour blends by height from
        /// bottom to top, so the centre gets the midpoint colour.
        /// </summary>
        private static void Chamfer(VertexHelper vh, Rect rect, float inset, float cut, Color32 top, Color32 bottom)
        {
            float l = rect.xMin + inset, r = rect.xMax - inset;
            float b = rect.yMin + inset, t = rect.yMax - inset;
            Vector2[] p =
            {
                new Vector2(l + cut, t), new Vector2(r - cut, t), new Vector2(r, t - cut),
                new Vector2(r, b + cut), new Vector2(r - cut, b), new Vector2(l + cut, b),
                new Vector2(l, b + cut), new Vector2(l, t - cut)
            };
            int start = vh.currentVertCount;
            vh.AddVert(rect.center, Color.Lerp(bottom, top, 0.5f), Vector2.zero);
            foreach (Vector2 v in p)
                vh.AddVert(v, Color.Lerp(bottom, top, Mathf.InverseLerp(b, t, v.y)), Vector2.zero);
            // The modulo wraps the last edge back to the first perimeter vertex and closes the
            // fan.
            for (int i = 0; i < p.Length; i++)
                vh.AddTriangle(start, start + i + 1, start + ((i + 1) % p.Length) + 1);
        }

        private static void Circle(VertexHelper vh, Vector2 center, float radius, Color color)
        {
            // Each of the 32 wedges is its own triangle with fresh vertices, so one circle adds 96
            // vertices.
            const int segments = 32;
            for (int i = 0; i < segments; i++)
            {
                float a = i * Mathf.PI * 2f / segments;
                float b = (i + 1) * Mathf.PI * 2f / segments;
                Triangle(vh, center,
                    center + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius,
                    center + new Vector2(Mathf.Cos(b), Mathf.Sin(b)) * radius,
                    color);
            }
        }

        private static void Quad(VertexHelper vh, Rect r, Color color)
        {
            // Both triangles share the bottom-left to top-right diagonal, and together they cover
            // the rect.
            Triangle(vh, new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), color);
            Triangle(vh, new Vector2(r.xMin, r.yMin), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin), color);
        }

        private static void Triangle(VertexHelper vh, Vector2 a, Vector2 b, Vector2 c, Color color)
        {
            int i = vh.currentVertCount;
            vh.AddVert(a, color, Vector2.zero);
            vh.AddVert(b, color, Vector2.zero);
            vh.AddVert(c, color, Vector2.zero);
            vh.AddTriangle(i, i + 1, i + 2);
        }
    }
}
