using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Procedural milestone trail drawn entirely in the Canvas mesh. The geometry is transient UI
    /// presentation and is never serialized into a scene asset.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class MainMenuRoadGraphic : MaskableGraphic
    {
        /// <summary>
        /// Each of the four segments is one quad of two triangles; the mesh is rebuilt from the
        /// rect every time the Graphic is dirtied.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper helper)
        {
            helper.Clear();
            var rect = rectTransform.rect;
            // Four controls span the journey and extend beyond the bar, so remove the guard bands
            // before spacing it. The endpoint tapers keep the road inside the measured panel.
            float inset = rect.width * 0.025f - rect.height * 0.35f;
            // Worked example for a 1000 by 40 rect: inset is 25 - 14 = 11 and span is 955 + 30 =
            // 985, so compression is about 1.015 and the outermost vertices land near xMin and
            // xMax.
            float span = rect.width * 0.955f + rect.height * 0.75f;
            // A zero or negative span would divide by zero or mirror the road, so nothing is
            // drawn.
            if (span <= 0f) return;
            float compression = rect.width / span;

            for (int i = 0; i < 4; i++)
            {
                float head = rect.width * (i * 0.25f + 0.025f);
                float tail = rect.width * (i * 0.25f + 0.230f);
                // Even segments bow up and odd ones down, so the top edges alternate direction
                // along the road.
                float bidirectionalBow = (i % 2 == 0 ? 0.16f : -0.09f) * rect.height;
                int segment = helper.currentVertCount;
                // Vertex order is bottom-left, top-left, top-right, bottom-right; the two
                // triangles below rely on that order.
                Add(helper, rect.xMin + (head - rect.height * 0.35f - inset) * compression, rect.yMin, color);
                Add(helper, rect.xMin + (head + rect.height * 0.35f - inset) * compression, rect.yMax + bidirectionalBow, color);
                Add(helper, rect.xMin + (tail - rect.height * 0.20f - inset) * compression, rect.yMax - bidirectionalBow, color);
                Add(helper, rect.xMin + (tail + rect.height * 0.40f - inset) * compression, rect.yMin + 0.12f * rect.height, color);
                helper.AddTriangle(segment, segment + 1, segment + 2);
                helper.AddTriangle(segment, segment + 2, segment + 3);
            }
        }

        private static void Add(VertexHelper helper, float x, float y, Color tint)
        {
            var vertex = UIVertex.simpleVert;
            vertex.position = new Vector3(x, y);
            vertex.color = tint;
            helper.AddVert(vertex);
        }
    }
}
