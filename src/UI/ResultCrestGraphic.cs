/*
 * Draws a gold crest into a UI mesh: a shaded band along the bottom, a solid body above it, three
 * points rising to the top edge, and three red diamonds on the band. Each position is a fraction
 * of the pixel-adjusted rect, mapped through P, so the crest stretches with its rect. Quad,
 * Triangle and Diamond each take their base index from currentVertCount. This lets them be called
 * in any order after vh.Clear(). Add multiplies every vertex colour by the Graphic's own color, so
 * tinting the component tints the whole crest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class ResultCrestGraphic : MaskableGraphic
    {
        // Heights as fractions of the rect: the top of the gilt band and the
        // valleys from which the crest's three points rise.
        private const float BandHeight = 0.32f;
        /// <summary>
        /// Example: on a rect 100 px tall, the band spans 0–32 px, the body spans 32–55 px, and the
        /// points climb from 55 px to 100 px.
        /// </summary>
        private const float ValleyHeight = 0.55f;

        private static readonly Color Gold = new Color32(232, 171, 043, 255);
        private static readonly Color GoldShade = new Color32(196, 136, 030, 255);
        private static readonly Color Jewel = new Color32(143, 048, 054, 255);

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect rect = GetPixelAdjustedRect();
            // After Clear, an empty or inverted rect leaves the mesh with no geometry, so nothing
            // draws.
            if (rect.width <= 0f || rect.height <= 0f)
            {
                return;
            }

            // Band, body and three points.
            Quad(vh, P(rect, 0.04f, 0f), P(rect, 0.04f, BandHeight),
                P(rect, 0.96f, BandHeight), P(rect, 0.96f, 0f), GoldShade, Gold);
            // The band and body are inset to 0.04–0.96 of the width. The outer points peak at 0
            // and 1, so they lean outward past the body.
            Quad(vh, P(rect, 0.04f, BandHeight), P(rect, 0.04f, ValleyHeight),
                P(rect, 0.96f, ValleyHeight), P(rect, 0.96f, BandHeight), Gold, Gold);
            Triangle(vh, P(rect, 0.04f, ValleyHeight), P(rect, 0f, 1f),
                P(rect, 0.25f, ValleyHeight), Gold);
            Triangle(vh, P(rect, 0.25f, ValleyHeight), P(rect, 0.5f, 1f),
                P(rect, 0.75f, ValleyHeight), Gold);
            Triangle(vh, P(rect, 0.75f, ValleyHeight), P(rect, 1f, 1f),
                P(rect, 0.96f, ValleyHeight), Gold);

            // The band's jewels sit on the band's own centre line.
            float bandCenterY = rect.yMin + rect.height * (BandHeight * 0.5f);
            // The radius is capped both by width and by band height, so diamonds stay inside the
            // band. Example: on a 200×100 rect, 14 against 11.52 gives 11.52, so each diamond is
            // about 23 px tall inside a 32 px band.
            float gemRadius = Mathf.Min(rect.width * 0.07f, rect.height * BandHeight * 0.36f);
            foreach (float u in new[] { 0.25f, 0.50f, 0.75f })
            {
                Diamond(vh, new Vector2(rect.xMin + rect.width * u, bandCenterY), gemRadius, Jewel);
            }
        }

        private static Vector2 P(Rect rect, float u, float v)
        {
            return new Vector2(rect.xMin + rect.width * u, rect.yMin + rect.height * v);
        }

        private void Quad(VertexHelper vh, Vector2 bottomLeft, Vector2 topLeft,
            Vector2 topRight, Vector2 bottomRight, Color bottom, Color top)
        {
            // Indices are taken relative to the vertices already present. The two triangles
            // (0,1,2) and (2,3,0) cover the quad. Bottom colours on the lower corners and top
            // colours on the upper corners give a vertical blend, which is how the band fades from
            // shade to gold.
            int i = vh.currentVertCount;
            Add(vh, bottomLeft, bottom);
            Add(vh, topLeft, top);
            Add(vh, topRight, top);
            Add(vh, bottomRight, bottom);
            vh.AddTriangle(i, i + 1, i + 2);
            vh.AddTriangle(i + 2, i + 3, i);
        }

        private void Triangle(VertexHelper vh, Vector2 a, Vector2 b, Vector2 c, Color tint)
        {
            int i = vh.currentVertCount;
            Add(vh, a, tint);
            Add(vh, b, tint);
            Add(vh, c, tint);
            vh.AddTriangle(i, i + 1, i + 2);
        }

        private void Diamond(VertexHelper vh, Vector2 center, float radius, Color tint)
        {
            // The vertices are passed as left, top, right, bottom, so Quad's winding turns them
            // into a diamond.
            Quad(vh,
                center + new Vector2(-radius, 0f), center + new Vector2(0f, radius),
                center + new Vector2(radius, 0f), center + new Vector2(0f, -radius),
                tint, tint);
        }

        private void Add(VertexHelper vh, Vector2 position, Color tint)
        {
            // UVs are zero because the shapes rely on vertex colour alone.
            vh.AddVert(new Vector3(position.x, position.y),
                (Color32)(tint * color), Vector4.zero);
        }
    }
}
