/*
 * Builds bordered, rounded HUD plates from a fixed palette. Add stacks two stretched
 * RoundedGradientGraphic children on a host: a full-size border shape, then a fill inset by
 * BorderWidth. Rounded does the shared work of parenting, stretching and styling each shape.
 */
using UnityEngine;
namespace CallaDex.UI
{
    public static class HudPlate
    {
        public static readonly Color Cream = new Color32(243, 230, 200, 255);
        public static readonly Color Pink = new Color32(232, 160, 154, 255);
        public static readonly Color Border = new Color32(91, 43, 43, 255);
        public static readonly Color Ink = JourneyTheme.Ink;
        public const float Radius = 14;
        public const float BorderWidth = 2;

        public static RoundedGradientGraphic Add(RectTransform host, string name, Color fill, Color border, float radius = Radius)
        {
            // The border is created first so the fill, as a later sibling, draws over it and
            // leaves only a BorderWidth rim showing.
            Rounded(host, name + "Border", border, radius, 0);
            // The radius shrinks by the inset so the inner curve follows the outer one, e.g. 14
            // outside and 12 inside with a 2 inset.
            return Rounded(host, name, fill, radius - BorderWidth, BorderWidth);
        }

        public static RoundedGradientGraphic Rounded(RectTransform host, string name, Color color, float radius, float inset)
        {
            var rect = new GameObject(name, typeof(RectTransform), typeof(RoundedGradientGraphic)).GetComponent<RectTransform>();
            // Matches the host's layer so cameras and culling masks treat the plate like its
            // parent.
            rect.gameObject.layer = host.gameObject.layer;
            rect.SetParent(host, false);
            rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
            // Offsets pull every edge in by inset, so 0 fills the host and 2 leaves a 2-unit
            // margin.
            rect.offsetMin = new Vector2(inset, inset); rect.offsetMax = new Vector2(-inset, -inset);
            var graphic = rect.GetComponent<RoundedGradientGraphic>();
            // Same top and bottom colour gives a flat fill rather than a gradient.
            graphic.TopColor = graphic.BottomColor = color;
            graphic.CornerRadius = radius; graphic.raycastTarget = false;
            return graphic;
        }
    }
}
