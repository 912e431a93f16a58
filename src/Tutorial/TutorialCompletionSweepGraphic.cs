/*
 * Draws a gold underline that sweeps left to right under each visible line of a bound TMP label.
 * Bind copies the label's rect layout so both share one local space. SetProgress stores a clamped
 * 0 to 1 value and marks the mesh dirty. OnPopulateMesh then rebuilds quads from the label's line
 * metrics for that value.
 */
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Tutorial
{
    /// 완료 문장 밑으로 금박이 스르륵 번지는 선.
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class TutorialCompletionSweepGraphic : MaskableGraphic
    {
        private TMP_Text label;
        private float progress;

        public void Bind(TMP_Text text)
        {
            label = text;
            raycastTarget = false;
            // Copying anchors, pivot, size and position makes this graphic's local coordinates
            // match the label's, so TMP line extents serve directly as vertex positions; the copy
            // happens only at bind time.
            RectTransform source = text.rectTransform;
            rectTransform.anchorMin = source.anchorMin;
            rectTransform.anchorMax = source.anchorMax;
            rectTransform.pivot = source.pivot;
            rectTransform.sizeDelta = source.sizeDelta;
            rectTransform.anchoredPosition = source.anchoredPosition;
        }

        public void SetProgress(float value)
        {
            progress = Mathf.Clamp01(value);
            // Marking vertices dirty makes the UI rebuild call OnPopulateMesh again with the new
            // progress.
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            // At progress 0 the mesh stays empty, so nothing shows until the sweep starts.
            if (label == null || progress <= 0f)
            {
                return;
            }

            TMP_TextInfo info = label.textInfo;
            for (int line = 0; line < info.lineCount; line++)
            {
                TMP_LineInfo geometry = info.lineInfo[line];
                if (geometry.visibleCharacterCount == 0)
                {
                    continue;
                }

                // Each line is padded 8 units on both sides and centred halfway between ascender
                // and descender. Example: extents -100 to 100 at progress 0.5 give left -108 and
                // right 108; SmoothStep of 0.5 is 0.5, so head is 0 and tailLeft is max(-108,
                // -100) = -100.
                float left = geometry.lineExtents.min.x - 8f;
                float right = geometry.lineExtents.max.x + 8f;
                float center = (geometry.ascender + geometry.descender) * 0.5f;
                float head = Mathf.Lerp(left, right, Mathf.SmoothStep(0f, 1f, progress));
                float tailLeft = Mathf.Max(left, head - 100f);
                // Layered back to front: a faint 2-unit rule from left to head, then a 12-unit
                // glow and a 3-unit bright core over the last 100 units before the head, both
                // fading in from transparent, then a 2-wide, 15-tall cap at the head.
                Strip(mesh, left, head, center, 2f,
                    new Color(1f, 0.7f, 0.22f, 0.3f), new Color(1f, 0.9f, 0.55f, 0.65f));
                Strip(mesh, tailLeft, head, center, 12f,
                    new Color(1f, 0.65f, 0.1f, 0f), new Color(1f, 0.8f, 0.3f, 0.38f));
                Strip(mesh, tailLeft, head, center, 3f,
                    new Color(1f, 0.8f, 0.3f, 0f), new Color(1f, 1f, 0.9f, 1f));
                Strip(mesh, head - 1f, head + 1f, center, 15f,
                    new Color(1f, 0.95f, 0.7f, 0.85f), new Color(1f, 0.95f, 0.7f, 0.85f));
            }
        }

        private static void Strip(
            VertexHelper mesh,
            float left,
            float right,
            float y,
            float height,
            Color start,
            Color end)
        {
            // Skips quads of zero or negative width, such as the tail strips while head still
            // equals left.
            if (right <= left)
            {
                return;
            }

            int firstVertex = mesh.currentVertCount;
            // The left vertices take start and the right vertices take end, so colour and alpha
            // blend horizontally; the two triangles below cover the quad.
            mesh.AddVert(new Vector3(left, y - height * 0.5f), start, Vector2.zero);
            mesh.AddVert(new Vector3(left, y + height * 0.5f), start, Vector2.zero);
            mesh.AddVert(new Vector3(right, y + height * 0.5f), end, Vector2.zero);
            mesh.AddVert(new Vector3(right, y - height * 0.5f), end, Vector2.zero);
            mesh.AddTriangle(firstVertex, firstVertex + 1, firstVertex + 2);
            mesh.AddTriangle(firstVertex, firstVertex + 2, firstVertex + 3);
        }
    }
}
