/*
 * Renders a UI graphic as a seven-point polygon with a slightly uneven right edge, filled as a
 * triangle fan around the rect centre and textured from a small window of a paper texture loaded
 * on enable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class HostModePaperGraphic : MaskableGraphic
    {
        private Texture2D parchment;

        /// <summary>
        /// Falls back to the white texture when the load found nothing.
        /// </summary>
        public override Texture mainTexture => parchment != null ? parchment : Texture2D.whiteTexture;

        protected override void OnEnable()
        {
            parchment = Resources.Load<Texture2D>("UI/HostNotebookPaper");
            base.OnEnable();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            Rect r = GetPixelAdjustedRect();
            Vector2[] outline =
            {
                new Vector2(0f, 0f),
                new Vector2(0.99f, 0f),
                new Vector2(1f, 0.24f),
                new Vector2(0.986f, 0.48f),
                new Vector2(1f, 0.73f),
                new Vector2(0.992f, 1f),
                new Vector2(0f, 1f)
            };
            // The centre vertex uses the same UV mapping at (0.5, 0.5), giving UV (0.475, 0.47).
            mesh.AddVert(r.center, color, new Vector2(.3f + .5f * .35f, .42f + .5f * .1f));
            for (int i = 0; i < outline.Length; i++)
            {
                Vector2 o = outline[i];
                mesh.AddVert(new Vector3(r.xMin + r.width * o.x, r.yMin + r.height * o.y), color, new Vector2(.3f + o.x * .35f, .42f + o.y * .1f));
            }
            // The modulo wraps the last index, so the final triangle is (0, 7, 1) and closes the
            // fan.
            for (int i = 0; i < outline.Length; i++) mesh.AddTriangle(0, i + 1, ((i + 1) % outline.Length) + 1);
        }
    }
}
