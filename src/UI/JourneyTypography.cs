/*
 * Holds the type scale and applies font, weight, size, autosize limits, spacing and wrapping to
 * TextMeshPro text. Apply is the base, and SingleLine, Paragraph and Input call it first, then
 * override the weight, wrapping, overflow and spacing. Each later setting replaces the earlier
 * one, so the order of these calls decides the result. The font properties load from Resources on
 * every access.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>Shared SDF type scale, with conservative line metrics so mixed caption/value
    /// text never touches at the 1920x1080 reference size.</summary>
    public static class JourneyTypography
    {
        public const int Title = 40;
        public const int Heading = 28;
        public const int MenuAction = 32;
        public const int Action = 24;
        public const int Body = 22;
        public const int Caption = 18;
        public const float LineSpacing = 8f;
        public const float ParagraphSpacing = 16f;

        public static TMP_FontAsset Font =>
            Resources.Load<TMP_FontAsset>("JourneyFont");
        public static TMP_FontAsset KoreanFallback =>
            Resources.Load<TMP_FontAsset>("JourneyKoreanFallback");
        public static TMP_FontAsset KoreanMedium =>
            Resources.Load<TMP_FontAsset>("JourneyKoreanMedium");
        public static TMP_FontAsset KoreanBold =>
            Resources.Load<TMP_FontAsset>("JourneyKoreanBold");

        /// <summary>
        /// Clearing the Bold style flag leaves thickness to fontWeight alone, so the two do not
        /// combine.
        /// </summary>
        public static void ApplyWeight(TMP_Text text, FontWeight weight = FontWeight.Bold)
        {
            text.fontStyle &= ~FontStyles.Bold;
            text.fontWeight = weight;
        }

        public static void Apply(TMP_Text text, float size = Body, bool autoSize = false)
        {
            text.font = Font;
            // The weight follows the size: 28 and up is Bold, 24 to 27 is Medium, and anything
            // smaller is Regular. Body at 22 is Regular and MenuAction at 32 is Bold.
            ApplyWeight(text, size >= Heading
                ? FontWeight.Bold
                : size >= Action ? FontWeight.Medium : FontWeight.Regular);
            text.fontSize = size;
            text.enableAutoSizing = autoSize;
            // This sets the autosize floor. Sizes of 24 and up may shrink to 22, and smaller sizes
            // to 18; Min keeps the floor from passing the size itself. So 24 gives 22, 18 gives
            // 18, and 16 gives 16.
            text.fontSizeMin = Mathf.Min(size, size >= Action ? Body : Caption);
            text.fontSizeMax = size;
            text.characterSpacing = 0f;
            text.lineSpacing = LineSpacing;
            text.paragraphSpacing = ParagraphSpacing;
            text.textWrappingMode = TextWrappingModes.Normal;
            text.raycastTarget = false;
        }

        /// <summary>
        /// The weight argument replaces the one Apply picked from the size. The text stays on one
        /// line, ends in an ellipsis when it is too long, and loses the extra line and paragraph
        /// spacing.
        /// </summary>
        public static void SingleLine(TMP_Text text, float size = Action, FontWeight weight = FontWeight.Medium, bool fit = false)
        {
            Apply(text, size, fit);
            ApplyWeight(text, weight);
            text.textWrappingMode = TextWrappingModes.NoWrap;
            text.overflowMode = TextOverflowModes.Ellipsis;
            text.lineSpacing = text.paragraphSpacing = 0f;
        }

        public static void Paragraph(TMP_Text text, float size = Body)
        {
            Apply(text, size);
            ApplyWeight(text, FontWeight.Regular);
            text.overflowMode = TextOverflowModes.Overflow;
        }

        /// <summary>
        /// This is single-line Body text that overflows instead of ending in an ellipsis.
        /// </summary>
        public static void Input(TMP_Text text)
        {
            SingleLine(text, Body, FontWeight.Regular);
            text.overflowMode = TextOverflowModes.Overflow;
        }
    }
}
