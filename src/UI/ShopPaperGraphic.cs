/*
 * Draws a rounded rectangle as a triangle fan textured with a notebook-paper texture loaded from
 * Resources, falling back to the white texture when that load returns null. Each rim point samples
 * a small fixed region of the paper rather than the whole image.
 */
using UnityEngine;
using UnityEngine.UI;
namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class ShopPaperGraphic : MaskableGraphic
    {
        Texture paper;
        public override Texture mainTexture { get { return paper != null ? paper : Texture2D.whiteTexture; } }
        protected override void OnEnable()
        {
            paper = Resources.Load<Texture2D>("UI/HostNotebookPaper");
            base.OnEnable();
        }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            var r = rectTransform.rect;
            // The corner radius is at most 10 units and at most 20% of the shorter side; for a
            // 40×30 rect it is min(10, 30×0.2) = 6.
            float radius = Mathf.Min(10f, Mathf.Min(r.width, r.height) * .2f);
            mesh.AddVert(r.center, color, new Vector2(.475f, .47f));
            Vector2[] c = { new Vector2(r.xMax - radius, r.yMax - radius), new Vector2(r.xMin + radius, r.yMax - radius),
                new Vector2(r.xMin + radius, r.yMin + radius), new Vector2(r.xMax - radius, r.yMin + radius) };
            for (int corner = 0; corner < 4; corner++)
                for (int step = 0; step <= 6; step++)
                {
                    // Corner k sweeps k×90° to k×90°+90° in 15° steps, so seven rim vertices per
                    // corner and 28 in all. The straight edges come from the gap between one
                    // corner's last point and the next corner's first.
                    float angle = (corner * 90 + step * 15) * Mathf.Deg2Rad;
                    Vector2 p = c[corner] + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
                    mesh.AddVert(p, color, new Vector2(.3f + (p.x - r.xMin) / r.width * .35f, .42f + (p.y - r.yMin) / r.height * .1f));
                }
            // Vertex 0 is the centre and 1..28 are the rim; the modulo joins rim vertex 28 back to
            // vertex 1 to close the fan.
            for (int i = 0; i < 28; i++) mesh.AddTriangle(0, i + 1, ((i + 1) % 28) + 1);
        }
    }
}
