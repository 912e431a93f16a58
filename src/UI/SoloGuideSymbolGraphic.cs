/*
 * Draws one of seven input-guide icons as untextured mesh in this graphic's colour, with no
 * sprite. Every shape is given in 0–1 coordinates of the RectTransform, so the icon stretches with
 * the rect. Point maps those coordinates to local space, Line adds a 3-unit-wide stroke quad, and
 * Round adds a rounded rectangle as a triangle fan. Shapes added later are drawn over earlier
 * ones, so a keycap-coloured inner shape drawn after an outer one leaves the outer one as a
 * border. Changing Shape marks the vertices dirty so the mesh is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class SoloGuideSymbolGraphic : MaskableGraphic
    {
        public enum Symbol { MouseWheel, MouseLeft, MouseRight, Key, Check, Left, Right }

        Symbol symbol;
        /// <summary>
        /// Setting the same value returns early, so no mesh rebuild is queued.
        /// </summary>
        public Symbol Shape { get => symbol; set { if (symbol == value) return; symbol = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            if (symbol == Symbol.Check)
            {
                // Both strokes share the point (.41, .25), so they form the check mark's bottom
                // corner.
                Line(mesh, new Vector2(.18f, .48f), new Vector2(.41f, .25f), 3);
                Line(mesh, new Vector2(.41f, .25f), new Vector2(.83f, .78f), 3);
                return;
            }
            if (symbol == Symbol.Left || symbol == Symbol.Right)
            {
                // For Left, x = .30 and tip = .70, so the strokes run from the right edge in to a
                // point at the left, giving a chevron that points left. Right mirrors this with x
                // = .70.
                float x = symbol == Symbol.Left ? .30f : .70f;
                float tip = 1 - x;
                Line(mesh, new Vector2(tip, .8f), new Vector2(x, .5f), 3); Line(mesh, new Vector2(x, .5f), new Vector2(tip, .2f), 3);
                return;
            }
            Color32 keycap = new Color32(252, 246, 224, 255);
            if (symbol == Symbol.Key)
            {
                // The outer key is drawn in the graphic colour and the slightly smaller inner key
                // in the keycap colour, which leaves a border. The line across the inner key is
                // the key's mark.
                Round(mesh, new Rect(.14f, .22f, .72f, .62f), .08f, color); Round(mesh, new Rect(.17f, .25f, .66f, .56f), .06f, keycap);
                Line(mesh, new Vector2(.32f, .42f), new Vector2(.67f, .42f), 3);
                return;
            }
            // This mouse body and everything after it serve MouseWheel, MouseLeft and MouseRight
            // alike.
            Round(mesh, new Rect(.18f, .03f, .6f, .84f), .27f, color); Round(mesh, new Rect(.21f, .055f, .54f, .79f), .245f, keycap);
            // Only one button half is filled for a click symbol. MouseWheel fills neither half.
            if (symbol == Symbol.MouseLeft) Round(mesh, new Rect(.24f, .56f, .22f, .2f), .03f, new Color32(226, 181, 77, 255));
            if (symbol == Symbol.MouseRight) Round(mesh, new Rect(.50f, .56f, .22f, .2f), .03f, new Color32(226, 181, 77, 255));
            // A horizontal line splits the buttons from the body, and a vertical line splits the
            // two buttons.
            Line(mesh, new Vector2(.205f, .51f), new Vector2(.755f, .51f), 3); Line(mesh, new Vector2(.48f, .51f), new Vector2(.48f, .85f), 3);
            Round(mesh, new Rect(.405f, .565f, .15f, .22f), .06f, color);
            // The wheel is drawn as a bordered slot. Its inside is highlighted only for MouseWheel
            // and keycap-coloured otherwise.
            Round(mesh, new Rect(.435f, .59f, .09f, .17f), .035f, symbol == Symbol.MouseWheel ? new Color32(232, 186, 79, 255) : keycap);
            // Three short strokes fan out past the body's top-right corner.
            Line(mesh, new Vector2(.76f, .91f), new Vector2(.80f, .99f), 3); Line(mesh, new Vector2(.86f, .85f), new Vector2(.96f, .90f), 3); Line(mesh, new Vector2(.89f, .75f), new Vector2(.99f, .74f), 3);
        }

        /// <summary>
        /// Maps a 0–1 point into the rect, so (.5, .5) becomes the rect centre.
        /// </summary>
        Vector2 Point(Vector2 p) { Rect r = rectTransform.rect; return new Vector2(r.xMin + r.width * p.x, r.yMin + r.height * p.y); }
        void Line(VertexHelper mesh, Vector2 a, Vector2 b, float width)
        {
            a = Point(a); b = Point(b);
            // n is the unit normal scaled to half the width, so the quad spans width units across
            // the segment. If a equals b, n is zero and the quad has no area.
            Vector2 d = (b - a); Vector2 n = new Vector2(-d.y, d.x).normalized * width * .5f; int i = mesh.currentVertCount;
            // Strokes always use the graphic colour, whatever colour the shape beside them uses.
            mesh.AddVert(a - n, color, Vector2.zero); mesh.AddVert(a + n, color, Vector2.zero); mesh.AddVert(b + n, color, Vector2.zero); mesh.AddVert(b - n, color, Vector2.zero);
            mesh.AddTriangle(i, i + 1, i + 2); mesh.AddTriangle(i, i + 2, i + 3);
        }
        void Round(VertexHelper mesh, Rect r, float radius, Color tint)
        {
            // The fan centre comes first. The 36 ring vertices then take indices center+1 through
            // center+36.
            int center = mesh.currentVertCount; mesh.AddVert(Point(r.center), tint, Vector2.zero);
            // These are the arc centres for the corners in the order top-right, top-left,
            // bottom-left, bottom-right, which matches angles starting at 0, 90, 180 and 270
            // degrees.
            Vector2[] corners = { new Vector2(r.xMax - radius, r.yMax - radius), new Vector2(r.xMin + radius, r.yMax - radius), new Vector2(r.xMin + radius, r.yMin + radius), new Vector2(r.xMax - radius, r.yMin + radius) };
            // Each corner sweeps 90 degrees in eight steps of 11.25 degrees, which gives 9
            // vertices per corner. The radius is applied in 0–1 space, so corners become
            // elliptical when the rect is not square.
            for (int c = 0; c < 4; c++) for (int i = 0; i <= 8; i++) { float a = (c * 90 + i * 11.25f) * Mathf.Deg2Rad; mesh.AddVert(Point(corners[c] + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius), tint, Vector2.zero); }
            // The modulo wraps the last triangle back to the first ring vertex. For i = 35 it
            // joins center+36 to center+1, closing the shape. Neighbouring corners are joined by
            // straight edges.
            for (int i = 0; i < 36; i++) mesh.AddTriangle(center, center + i + 1, center + (i + 1) % 36 + 1);
        }
    }
}
