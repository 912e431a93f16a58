using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class NotebookCrownGraphic : MaskableGraphic
    {
        // A crown outline built at play time as a triangle fan around a
        // centre point in the lower part of the rect, scaled to the rect.
        protected override void OnPopulateMesh(VertexHelper helper)
        {
            helper.Clear();
            var rect = rectTransform.rect;
            var points = new[]
            {
                new Vector2(0.12f, 0.12f), new Vector2(0.88f, 0.12f),
                new Vector2(1f, 0.75f), new Vector2(0.73f, 0.55f),
                new Vector2(0.52f, 1f), new Vector2(0.28f, 0.56f),
                new Vector2(0f, 0.74f)
            };
            var origin = UIVertex.simpleVert;
            // The fan centre sits 40% up the rect, inside the band base, so every spoke to the
            // outline stays within the shape.
            origin.position = new Vector3(rect.center.x, rect.yMin + rect.height * 0.40f);
            origin.color = color;
            helper.AddVert(origin);
            foreach (var point in points)
            {
                var vertex = UIVertex.simpleVert;
                vertex.position = new Vector3(
                    rect.xMin + point.x * rect.width, rect.yMin + point.y * rect.height);
                vertex.color = color;
                helper.AddVert(vertex);
            }
            for (var index = 0; index < points.Length; index++)
                helper.AddTriangle(0, index + 1, (index + 1) % points.Length + 1);
            // The crown is decoration only and should never block clicks on widgets beneath it.
            raycastTarget = false;
        }
    }
} // namespace CallaDex.UI
