/*
 * Sizes a nameplate around measured text and copies typography from one TMP label to another. Fit
 * keeps the plate's existing padding, its own size minus the text area's size, and clamps the
 * result.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public static class NameplateWidth
    {
        public static void Fit(RectTransform plate, RectTransform textArea, Vector2 textSize, Vector2 minimum,
            float maximumWidth = float.PositiveInfinity)
        {
            if (plate == null || textArea == null) return;
            var padding = plate.rect.size - textArea.rect.size;
            // The minimum wins over maximumWidth. Example: plate 200 and text area 180 give
            // padding 20; text 300 wide with max 250 and min 80 yields 250.
            float width = Mathf.Max(minimum.x, Mathf.Min(maximumWidth, textSize.x + padding.x));
            plate.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            plate.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                Mathf.Max(minimum.y, textSize.y + padding.y));
        }

        public static void MatchTypography(TMP_Text source, TMP_Text target)
        {
            if (source == null || target == null) return;
            // Font and material are copied together, and only when the source has a font.
            if (source.font != null)
            {
                target.font = source.font;
                target.fontSharedMaterial = source.fontSharedMaterial;
            }
            // Auto-sizing is turned off so the copied fontSize is used exactly.
            target.enableAutoSizing = false;
            target.fontSize = source.fontSize;
            target.fontStyle = source.fontStyle;
            target.fontWeight = source.fontWeight;
            target.characterSpacing = source.characterSpacing;
            target.alignment = source.alignment;
            target.color = source.color;
        }
    }
}
