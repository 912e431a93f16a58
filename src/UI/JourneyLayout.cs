using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>Spacing grid on a 1920x1080 reference: one 8 px unit, 16 px gap, 24 px panel
    /// inset, 32 px section gap, 56 px controls and 72 px rows.</summary>
    public static class JourneyLayout
    {
        public static readonly Vector2 ReferenceResolution = new Vector2(1920f, 1080f);
        public const int Unit = 8, Gap = 16, Padding = 24, SectionGap = 32;
        public const int ControlHeight = 56, RowHeight = 72, FieldLabelWidth = 208;

        /// <summary>
        /// Stretches the rect to fill its parent, less the given margins. The defaults of 16 and 8
        /// match Gap and Unit.
        /// </summary>
        public static void Inset(RectTransform rect, float horizontal = 16f, float vertical = 8f)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = new Vector2(horizontal, vertical);
            rect.offsetMax = new Vector2(-horizontal, -vertical);
        }
    }
}
