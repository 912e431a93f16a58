/*
 * Builds its own mesh for one piece of an upgrade-tree screen, chosen by Style. The pieces are
 * rounded panels, circular nodes with level pips, branching connectors, a header ornament, a
 * vertical link, a back chevron and a lock icon. Every shape is made from Rounded, Line and Disc,
 * which all end in Polygon and Vertex adding fan triangles. Each vertex colour is multiplied by
 * the graphic's colour. Only Paper samples a texture, loaded from Resources on enable; every other
 * style gets the white texture and zero UVs. Refresh stores node state and marks the vertices
 * dirty so OnPopulateMesh runs again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class UpgradeTreeGraphic : MaskableGraphic, ICanvasRaycastFilter
    {
        public enum Shape { Paper, Frame, Node, Connections, Plate, Back, Lock, Header, VerticalLink }
        /// <summary>
        /// MaxLevel is the number of pips drawn under a node, and Level is how many of them are
        /// gold.
        /// </summary>
        public Shape Style; public bool Selected, Locked; public uint Level, MaxLevel = 2;
        /// <summary>
        /// Normalized positions of eight tree nodes: index 0 is the top row, 1 to 3 the middle row,
        /// and 4 to 7 the bottom row. Connections scales them to the rect.
        /// </summary>
        public static readonly Vector2[] Positions = { new(.5f, .75f), new(.3f, .465f), new(.5f, .465f), new(.7f, .465f),
            new(.215f, .18f), new(.385f, .18f), new(.615f, .18f), new(.785f, .18f) };
        private static readonly Color Border = new Color32(179,166,142,255), Ink = new Color32(73,83,76,255), Cream = new Color32(248,237,213,255), Gold = new Color32(244,174,54,255);
        private Texture paper;
        /// <summary>
        /// Paper falls back to the white texture when the resource failed to load.
        /// </summary>
        public override Texture mainTexture => Style != Shape.Paper ? Texture2D.whiteTexture : (paper ? paper : Texture2D.whiteTexture);
        protected override void OnEnable() { paper = Resources.Load<Texture2D>("UI/HostNotebookPaper"); base.OnEnable(); }
        public void Refresh(bool selected, bool locked, uint level, uint max)
        { Selected = selected; Locked = locked; Level = level; MaxLevel = max; SetVerticesDirty(); }

        /// <summary>
        /// Node style only accepts points inside the circle inscribed in the rect, while other
        /// styles accept the whole rect. For a 188 by 188 rect the radius is 94, so a corner point
        /// about 133 from the centre is rejected.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            if (Style != Shape.Node)
                return true;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out Vector2 point);
            return (point - rectTransform.rect.center).sqrMagnitude <= Mathf.Pow(Mathf.Min(rectTransform.rect.width, rectTransform.rect.height) * 0.5f, 2f);
        }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            // The mesh is rebuilt from nothing on every pass.
            mesh.Clear();
            Rect r = rectTransform.rect;
            switch (Style)
            {
                // The shadow rect is 4 wider on each side, reaches 10 lower and 2 higher, and is
                // added first so the panel is drawn over it.
                case Shape.Frame: Rounded(mesh, new Rect(r.xMin - 4, r.yMin - 10, r.width + 8, r.height + 12), 34, new Color(0,0,0,.15f)); Rounded(mesh, r, 32, new Color32(50,81,76,255)); break;
                case Shape.Paper: Rounded(mesh, r, 26, new Color(.96f,.94f,.9f,1)); break;
                // The plate stacks three layers: a shadow shifted 3 down, a border, then a cream
                // fill inset by 3 with radius 15, keeping its corners concentric with the 18
                // border.
                case Shape.Plate: Rounded(mesh, new Rect(r.xMin, r.yMin - 3, r.width, r.height), 18, new Color(0,0,0,.1f)); Rounded(mesh, r, 18, Border); Rounded(mesh, new Rect(r.xMin + 3, r.yMin + 3, r.width - 6, r.height - 6), 15, Cream); break;
                case Shape.Node: Node(mesh, r); break;
                case Shape.Connections: Connections(mesh, r); break;
                case Shape.Header: Header(mesh, r); break;
                case Shape.VerticalLink:
                    Line(mesh, new Vector2(r.center.x, r.yMin), new Vector2(r.center.x, r.yMax), 4f, Ink);
                    Disc(mesh, new Vector2(r.center.x, r.yMin), 10f, Ink); Disc(mesh, new Vector2(r.center.x, r.yMin), 5f, Cream);
                    Disc(mesh, new Vector2(r.center.x, r.yMax), 10f, Ink); Disc(mesh, new Vector2(r.center.x, r.yMax), 5f, Cream);
                    break;
                case Shape.Back:
                    Vector2 c = r.center;
                    // Two strokes form a left-pointing chevron with its tip 10 left of centre.
                    Line(mesh, c + new Vector2(10, 20), c + new Vector2(-10, 0), 7, Ink); Line(mesh, c + new Vector2(-10, 0), c + new Vector2(10, -20), 7, Ink); break;
                case Shape.Lock:
                    Vector2 center = r.center; float size = Mathf.Min(r.width, r.height);
                    // The 24 segments sweep 0 to pi to draw the upper half of an ellipse as the
                    // shackle, scaled 0.19 and 0.22 by size and raised 0.1. The body, keyhole disc
                    // and slot follow.
                    for (int i = 0; i < 24; ++i)
                    {
                        float a = (i * Mathf.PI) / 24f, b = ((i + 1) * Mathf.PI) / 24f;
                        Line(mesh, center + new Vector2(Mathf.Cos(a) * .19f, Mathf.Sin(a) * .22f + .1f) * size,
                             center + new Vector2(Mathf.Cos(b) * .19f, Mathf.Sin(b) * .22f + .1f) * size, size * .065f, Cream);
                    }
                    Rounded(mesh, new Rect(center.x - size * .30f, center.y - size * .34f, size * .60f, size * .47f), size * .045f, Cream);
                    Disc(mesh, center + new Vector2(0, -size * .08f), size * .065f, new Color32(142,132,115,255));
                    Line(mesh, center + new Vector2(0, -size * .08f), center + new Vector2(0, -size * .24f), size * .05f, new Color32(142,132,115,255));
                    break;
            }
        }

        public const float NodeSize = 188f;

        private void Node(VertexHelper mesh, Rect r)
        {
            // A 188-unit square gives outer = 94 - 7 = 87.
            Vector2 c = r.center; float outer = Mathf.Min(r.width, r.height) * .5f - 7f;
            // Six translucent discs shifted 5 down, with radii from 88.8 to 97.8 for outer 87,
            // stack into a soft shadow that is darkest near the middle.
            for (int i = 6; i > 0; --i) Disc(mesh, c + new Vector2(0, -5), outer + i * 1.8f, new Color(.2f, .16f, .1f, .025f));
            if (Selected) for (int i = 7; i > 0; --i) Disc(mesh, c, outer + i * 2.7f, new Color(1, .65f, .1f, .035f));
            // Drawn from the outside in: a rim at outer, a light ring 4 inside it, then the fill 7
            // inside, which is grey when locked.
            Disc(mesh, c, outer, Selected ? Gold : Border); Disc(mesh, c, outer - 4, Selected ? Color.white : (Color)new Color32(251,244,227,255));
            Disc(mesh, c, outer - 7, Locked ? new Color32(156,147,131,255) : new Color32(247,234,207,255));
            // Pips appear only once Level is above 0, centred 17 apart at 0.86 of outer below the
            // centre. With MaxLevel 2 the offsets are -8.5 and +8.5, and Level 1 makes only the
            // left pip gold.
            if (Level > 0) for (int i = 0; i < MaxLevel; ++i) Disc(mesh, c + new Vector2((i - (MaxLevel - 1) * .5f) * 17f, -outer * .86f), 4.5f, i < Level ? Gold : Border);
        }
        private void Connections(VertexHelper mesh, Rect r)
        {
            Vector2 P(int index) => new(r.xMin + Positions[index].x * r.width, r.yMin + Positions[index].y * r.height);
            // Connector ends stop 86 units above or below each node centre.
            const float gap = 86f;
            // Root to the three middle nodes, node 1 to nodes 4 and 5, node 3 to nodes 6 and 7;
            // node 2 gets no children.
            Branch(mesh, P(0) + Vector2.down * gap, P(1) + Vector2.up * gap, P(2) + Vector2.up * gap, P(3) + Vector2.up * gap);
            Branch(mesh, P(1) + Vector2.down * gap, P(4) + Vector2.up * gap, P(5) + Vector2.up * gap);
            Branch(mesh, P(3) + Vector2.down * gap, P(6) + Vector2.up * gap, P(7) + Vector2.up * gap);
        }
        private void Header(VertexHelper mesh, Rect r)
        {
            // The two strokes sit at 92.5% of the height and leave a gap between 46.5% and 53.5%
            // of the width. Diamonds cap their outer ends.
            float y = r.yMin + r.height * .925f;
            Line(mesh, new Vector2(r.xMin + r.width * .28f, y), new Vector2(r.xMin + r.width * .465f, y), 3f, Border);
            Line(mesh, new Vector2(r.xMin + r.width * .535f, y), new Vector2(r.xMin + r.width * .72f, y), 3f, Border);
            foreach (float x in new[] { .28f, .72f })
            {
                var c = new Vector2(r.xMin + r.width * x, y);
                Polygon(mesh, new[] { c + Vector2.up * 7f, c + Vector2.right * 7f, c + Vector2.down * 7f, c + Vector2.left * 7f }, Ink);
                Disc(mesh, c, 2.3f, Cream);
            }
        }
        private void Branch(VertexHelper mesh, Vector2 parent, params Vector2[] children)
        {
            // The bus line runs halfway between the parent and the first child, so every child
            // should share that child's row, as they do in Connections.
            float middle = (parent.y + children[0].y) * .5f;
            Line(mesh, parent, new Vector2(parent.x, middle), 4f, Ink);
            foreach (var child in children)
            {
                // A child within 1 unit horizontally gets a straight drop.
                if (Mathf.Abs(child.x - parent.x) < 1f)
                    Line(mesh, new Vector2(parent.x, middle), child, 4f, Ink);
                else
                {
                    float direction = Mathf.Sign(child.x - parent.x);
                    float radius = 16f;
                    Line(mesh, new Vector2(parent.x, middle), new Vector2(child.x - direction * radius, middle), 4f, Ink);
                    // For a child to the right, the arc sweeps from 90 to 0 degrees around this
                    // centre. It starts at (child.x - 16, middle) and ends at (child.x, middle -
                    // 16), exactly where the vertical drop begins.
                    Vector2 bendCenter = new Vector2(child.x - direction * radius, middle - radius);
                    for (int step = 0; step < 12; ++step)
                    {
                        float a0 = (90f - direction * step * 90f / 12f) * Mathf.Deg2Rad;
                        float a1 = (90f - direction * (step + 1) * 90f / 12f) * Mathf.Deg2Rad;
                        Line(mesh, bendCenter + new Vector2(Mathf.Cos(a0), Mathf.Sin(a0)) * radius,
                            bendCenter + new Vector2(Mathf.Cos(a1), Mathf.Sin(a1)) * radius, 4f, Ink);
                    }
                    Line(mesh, new Vector2(child.x, middle - radius), child, 4f, Ink);
                }
                // Node caps are added after the lines so they cover the line ends.
                Disc(mesh, child, 13f, Ink); Disc(mesh, child, 7f, Cream);
            }
            Disc(mesh, parent, 13f, Ink); Disc(mesh, parent, 7f, Cream);
        }
        private void Vertex(VertexHelper mesh, Vector2 p, Color tint)
        {
            Rect r = rectTransform.rect;
            // Paper maps the rect onto u 0.075 to 0.965 and v 0.045 to 0.885, so the rect centre
            // samples at (0.52, 0.465).
            Vector2 uv = Style == Shape.Paper ? new Vector2(.075f + (p.x - r.xMin) / r.width * .89f, .045f + (p.y - r.yMin) / r.height * .84f) : Vector2.zero;
            mesh.AddVert(p, tint * color, uv);
        }
        private void Polygon(VertexHelper mesh, IList<Vector2> points, Color tint)
        {
            int start = mesh.currentVertCount;
            foreach (var p in points) Vertex(mesh, p, tint);
            // A fan from the first point, which fills correctly only for convex outlines such as
            // these quads and rounded rects.
            for (int i = 1; i < points.Count - 1; ++i) mesh.AddTriangle(start, start + i, start + i + 1);
        }
        private void Rounded(VertexHelper mesh, Rect r, float radius, Color tint)
        {
            var points = new List<Vector2>();
            Vector2[] centers = { new(r.xMax - radius, r.yMax - radius), new(r.xMin + radius, r.yMax - radius), new(r.xMin + radius, r.yMin + radius), new(r.xMax - radius, r.yMin + radius) };
            // Four corners of 13 points each, stepping 7.5 degrees to cover 90, give 52 points.
            // Consecutive corners join with straight edges.
            for (int quadrant = 0; quadrant < 4; ++quadrant) for (int step = 0; step <= 12; ++step)
            { float angle = (quadrant * 90 + step * 7.5f) * Mathf.Deg2Rad; points.Add(centers[quadrant] + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius); }
            Polygon(mesh, points, tint);
        }
        private void Line(VertexHelper mesh, Vector2 a, Vector2 b, float width, Color tint)
        {
            // The normal is the direction turned 90 degrees and scaled to half the width. Equal
            // endpoints give a zero-area quad.
            Vector2 direction = (b - a).normalized, normal = new(-direction.y, direction.x); normal *= width * .5f;
            Polygon(mesh, new[] { a + normal, a - normal, b - normal, b + normal }, tint);
        }
        private void Disc(VertexHelper mesh, Vector2 center, float radius, Color tint)
        {
            int first = mesh.currentVertCount; Vertex(mesh, center, tint);
            // The centre plus 81 rim points; index 80 lands back on angle 0 to close the fan with
            // 80 triangles.
            for (int index = 0; index <= 80; ++index)
            {
                float angle = index * Mathf.PI * 2f / 80f; Vertex(mesh, center + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius, tint);
                if (index > 0) mesh.AddTriangle(first, first + index, first + index + 1);
            }
        }
    }
}
