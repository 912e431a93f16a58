/*
 * Builds a rounded rectangle as one triangle fan. A centre vertex is followed by four quarter arcs
 * laid out counter-clockwise, starting at the top-right corner. Each vertex is coloured by its
 * height between bottomColor and topColor. The result is then multiplied by the Graphic's color.
 * The property setters call SetVerticesDirty so the mesh is rebuilt with the new values.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// UI panel with rounded corners at any size and a top-to-bottom
    /// gradient, both built into the mesh from the vertex positions.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class RoundedGradientGraphic : MaskableGraphic
    {
        [Tooltip("모서리 반지름(px). 0이면 각진 판, 짧은 변의 절반이면 원·알약 모양이다.")]
        [SerializeField, Min(0f)]
        private float cornerRadius;

        [Tooltip("위쪽 색. 아래쪽 색과 같으면 단색 판이 된다.")]
        [SerializeField]
        private Color topColor = Color.white;

        [Tooltip("아래쪽 색.")]
        [SerializeField]
        private Color bottomColor = Color.white;

        [Tooltip("모서리 한 개를 몇 조각으로 나눌지. 클수록 매끄럽다.")]
        [SerializeField, Range(1, 32)]
        private int cornerSegments = 8;

        public Color TopColor
        {
            get { return topColor; }
            set { topColor = value; SetVerticesDirty(); }
        }

        public Color BottomColor
        {
            get { return bottomColor; }
            set { bottomColor = value; SetVerticesDirty(); }
        }

        public float CornerRadius
        {
            get { return cornerRadius; }
            // Negative radii are clamped to zero, matching the Min(0) limit shown in the
            // inspector.
            set { cornerRadius = Mathf.Max(0f, value); SetVerticesDirty(); }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();

            Rect rect = GetPixelAdjustedRect();
            if (rect.width <= 0f || rect.height <= 0f)
            {
                return;
            }

            // The radius is limited to half of each side. Example: a 100×40 rect with cornerRadius
            // 30 uses 20, which produces a pill shape.
            float radius = Mathf.Min(new[] { cornerRadius, rect.width * 0.5f, rect.height * 0.5f });
            // The mesh was just cleared, so the plain quad's vertices are 0–3.
            if (radius <= 0f)
            {
                AddVertex(vh, rect, rect.xMin, rect.yMin);
                AddVertex(vh, rect, rect.xMin, rect.yMax);
                AddVertex(vh, rect, rect.xMax, rect.yMax);
                AddVertex(vh, rect, rect.xMax, rect.yMin);
                vh.AddTriangle(0, 1, 2);
                vh.AddTriangle(2, 3, 0);
                return;
            }

            // Index 0 is the hub that every fan triangle shares.
            AddVertex(vh, rect, rect.center.x, rect.center.y);

            // Keeps the step in AddCorner from dividing by zero.
            int segments = Mathf.Max(1, cornerSegments);
            AddCorner(vh, rect, rect.xMax - radius, rect.yMax - radius, radius, 0f,
                segments);
            AddCorner(vh, rect, rect.xMin + radius, rect.yMax - radius, radius, 90f,
                segments);
            AddCorner(vh, rect, rect.xMin + radius, rect.yMin + radius, radius, 180f,
                segments);
            AddCorner(vh, rect, rect.xMax - radius, rect.yMin + radius, radius, 270f,
                segments);

            // There are 1 + 4·(segments+1) vertices. With 8 segments that is 37, giving 36 rim
            // vertices. Each triangle joins rim vertex i+1 to the next one, and the last wraps
            // back to 1. The triangles bridging one arc's end to the next arc's start form the
            // straight sides.
            int vertexCount = vh.currentVertCount;
            for (int i = 0; i < vertexCount - 1; i++)
            {
                vh.AddTriangle(0, i + 1, (i + 1) % (vertexCount - 1) + 1);
            }
        }

        /// <summary>
        /// Adds a quarter arc around (cx, cy). Angles in pixel space (y up):
        /// 0 right, 90 top, 180 left, 270 bottom.
        /// </summary>
        private void AddCorner(VertexHelper vh, Rect rect, float cx, float cy, float radius,
            float startDegrees, int segments)
        {
            for (int i = 0; i <= segments; i++)
            {
                // Example: startDegrees 90 with 8 segments places vertex 4 at 135°, midway round
                // the top-left corner.
                float radians = (startDegrees + 90f * i / segments) * Mathf.Deg2Rad;
                AddVertex(vh, rect, cx + Mathf.Cos(radians) * radius,
                    cy + Mathf.Sin(radians) * radius);
            }
        }

        private void AddVertex(VertexHelper vh, Rect rect, float x, float y)
        {
            // t is 0 on the bottom edge and 1 on the top edge, so the centre vertex gets the
            // midpoint colour.
            float t = Mathf.InverseLerp(rect.yMin, rect.yMax, y);
            var color = (Color32)(Color.Lerp(bottomColor, topColor, t) * this.color);
            vh.AddVert(new Vector3(x, y), color, Vector4.zero);
        }
    }
}
