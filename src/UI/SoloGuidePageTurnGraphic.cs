/*
 * Draws the turning page as one quad that sweeps across its pivot as SetTurn raises progress from
 * 0 to 1. It is textured with a sub-rectangle of the book image's sprite and shaded darker
 * mid-turn.
 */
using UnityEngine;
using UnityEngine.UI;
namespace CallaDex.UI
{
    public sealed class SoloGuidePageTurnGraphic : MaskableGraphic
    {
        [SerializeField] Image bookImage;
        [SerializeField] Rect paperUV = new Rect(.57f, .24f, .25f, .54f);
        float progress;
        bool forward = true;
        public override Texture mainTexture { get { return bookImage != null && bookImage.sprite != null ? bookImage.sprite.texture : Texture2D.whiteTexture; } }
        public void SetTurn(float value, bool next) { progress = Mathf.Clamp01(value); forward = next; SetVerticesDirty(); }
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            var r = rectTransform.rect;
            // Cosine swings the free edge from one side of the pivot to the other: for width 400
            // going forward, progress 0 gives +184, 0.5 gives 0 and 1 gives -184. Backward turns
            // mirror this.
            float reach = r.width * .46f * Mathf.Cos(progress * Mathf.PI) * (forward ? 1 : -1);
            float left = Mathf.Min(0f, reach), right = Mathf.Max(0f, reach);
            float y0 = r.yMin + r.height * .07f, y1 = r.yMax - r.height * .07f;
            // paperUV is relative to the sprite's outer UV rect, so the same paper region is found
            // when the sprite is packed in an atlas.
            var outer = bookImage != null && bookImage.sprite != null ? UnityEngine.Sprites.DataUtility.GetOuterUV(bookImage.sprite) : new Vector4(0, 0, 1, 1);
            float u0 = Mathf.Lerp(outer.x, outer.z, paperUV.xMin), u1 = Mathf.Lerp(outer.x, outer.z, paperUV.xMax);
            float v0 = Mathf.Lerp(outer.y, outer.w, paperUV.yMin), v1 = Mathf.Lerp(outer.y, outer.w, paperUV.yMax);
            // Brightness falls to 75% at mid-turn, where the sine peaks, while alpha keeps the
            // graphic's own value.
            Color tint = color * Mathf.Lerp(1f, .75f, Mathf.Sin(progress * Mathf.PI)); tint.a = color.a;
            // The UVs stay fixed while the quad narrows, so the paper image is squeezed rather
            // than cropped and is not mirrored when reach goes negative.
            mesh.AddVert(new Vector3(left, y0), tint, new Vector2(u0, v0));
            mesh.AddVert(new Vector3(left, y1), tint, new Vector2(u0, v1));
            mesh.AddVert(new Vector3(right, y1), tint, new Vector2(u1, v1));
            mesh.AddVert(new Vector3(right, y0), tint, new Vector2(u1, v0));
            mesh.AddTriangle(0, 1, 2); mesh.AddTriangle(2, 3, 0);
        }
    }
}
