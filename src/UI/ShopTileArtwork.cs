/*
 * Builds a flat icon for a shop tile from coloured quads given in 0..1 coordinates and stretched
 * over the rect. With no item it draws a muted ring crossed by a diagonal bar. An item that
 * changes clothing colour gets a shirt-like shape in that colour with shaded sleeves and hem. Any
 * other item gets a muted triangle outline with a vertical stem on top. SetItem stores the item
 * and marks the mesh for rebuilding.
 */
using CallaDex.Cosmetics;
using UnityEngine;
using UnityEngine.UI;
namespace CallaDex.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class ShopTileArtwork : MaskableGraphic
    {
        CosmeticItemDefinition item;
        /// <summary>
        /// Turning off raycasts lets pointer events pass through the artwork to the tile behind it;
        /// SetVerticesDirty makes Unity call OnPopulateMesh again with the new item.
        /// </summary>
        public void SetItem(CosmeticItemDefinition value) { item = value; raycastTarget = false; SetVerticesDirty(); }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            if (item == null)
            {
                // 48 thin quads between radii 0.30 and 0.34 around (0.5, 0.5) approximate a ring,
                // each spanning 7.5°.
                for (int i = 0; i < 48; i++)
                {
                    float a = i * Mathf.PI * 2 / 48, b = (i + 1) * Mathf.PI * 2 / 48;
                    Quad(mesh, Circle(a, .34f), Circle(b, .34f), Circle(b, .30f), Circle(a, .30f), SettingsUi.Muted);
                }
                // A thin bar from near the lower-left to near the upper-right of the ring crosses
                // it.
                Quad(mesh, new Vector2(.27f, .3f), new Vector2(.3f, .27f), new Vector2(.73f, .7f), new Vector2(.7f, .73f), SettingsUi.Muted);
            }
            else if (item.ChangesClothingColor)
            {
                Color c = item.ClothingColor;
                Quad(mesh, new Vector2(.27f, .18f), new Vector2(.73f, .18f), new Vector2(.73f, .78f), new Vector2(.27f, .78f), c);
                // Multiplying a Color by a float scales alpha too, so the sleeves at 0.86 are
                // slightly translucent as well as darker than the body.
                Quad(mesh, new Vector2(.27f, .48f), new Vector2(.06f, .57f), new Vector2(.17f, .83f), new Vector2(.39f, .89f), c * .86f);
                Quad(mesh, new Vector2(.73f, .48f), new Vector2(.94f, .57f), new Vector2(.83f, .83f), new Vector2(.61f, .89f), c * .86f);
                Quad(mesh, new Vector2(.28f, .70f), new Vector2(.72f, .70f), new Vector2(.61f, .89f), new Vector2(.39f, .89f), c);
                Quad(mesh, new Vector2(.4f, .79f), new Vector2(.6f, .79f), new Vector2(.61f, .89f), new Vector2(.39f, .89f), new Color32(238, 234, 215, 255));
                // A darker band at the bottom edge of the body, drawn after it so it sits on top.
                Quad(mesh, new Vector2(.29f, .19f), new Vector2(.71f, .19f), new Vector2(.71f, .23f), new Vector2(.29f, .23f), c * .72f);
            }
            else
            {
                Quad(mesh, new Vector2(.16f, .30f), new Vector2(.84f, .30f), new Vector2(.84f, .34f), new Vector2(.16f, .34f), SettingsUi.Muted);
                Quad(mesh, new Vector2(.16f, .34f), new Vector2(.19f, .31f), new Vector2(.52f, .62f), new Vector2(.49f, .65f), SettingsUi.Muted);
                Quad(mesh, new Vector2(.81f, .31f), new Vector2(.84f, .34f), new Vector2(.51f, .65f), new Vector2(.48f, .62f), SettingsUi.Muted);
                Quad(mesh, new Vector2(.48f, .62f), new Vector2(.52f, .62f), new Vector2(.52f, .78f), new Vector2(.48f, .78f), SettingsUi.Muted);
            }
        }
        /// <summary>
        /// Converts polar coordinates to the normalized 0..1 space centred at (0.5, 0.5).
        /// </summary>
        static Vector2 Circle(float angle, float radius) { return new Vector2(.5f + Mathf.Cos(angle) * radius, .5f + Mathf.Sin(angle) * radius); }
        void Quad(VertexHelper mesh, Vector2 a, Vector2 b, Vector2 c, Vector2 d, Color tint)
        {
            // Capturing the vertex count first keeps the triangle indices pointing at this quad's
            // four vertices, however many quads came before. UVs are all zero, so each quad shows
            // its tint alone over the graphic's texture.
            int start = mesh.currentVertCount; var r = rectTransform.rect;
            foreach (var p in new[] { a, b, c, d })
                mesh.AddVert(new Vector3(r.xMin + p.x * r.width, r.yMin + p.y * r.height), tint, Vector2.zero);
            mesh.AddTriangle(start, start + 1, start + 2);
            mesh.AddTriangle(start, start + 2, start + 3);
        }
    }
}
