/*
 * Builds a loading screen inside an existing "Backdrop" child of a canvas group. The backdrop's
 * children are hidden and replaced with a full-cover illustration, a bottom shade, a rotating tip,
 * the caller's status text, a percent label and a rounded progress bar. Create returns null when
 * the backdrop or illustration is missing, so callers must handle that. Begin starts each load
 * with the next tip and the gold bar colours. Advance rotates tips every five seconds, and
 * Progress moves the bar and the percent label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CallaDex.UI
{
    internal sealed class JourneyLoadingPresentation
    {
        private static readonly Color Cream = new Color32(255, 247, 220, 255);
        private static readonly Color Gold = new Color32(244, 204, 112, 255);
        private static readonly string[] Tips =
        {
            "신호를 짧게 누르면 위치 핑, 길게 누르면 이모지를 보낼 수 있어요.",
            "혼자 출발해도 든든한 동행! 도우미가 함께 행차를 도와줘요.",
            "솔로 도우미에게 돌·모래 이모지를 보내면 해당 재료를 채집해요.",
            "솔로 도우미는 SOS 신호를 보낸 순간의 위치로 찾아와요.",
            "정비소에서는 전원이 왕 마차 앞에 모여야 다음 행차가 출발해요.",
            "왕실 길잡이 브롬과 함께 튜토리얼에서 행차의 기본을 익혀 보세요."
        };
        private const float TipInterval = 5f;

        private RectTransform fill;
        private RoundedGradientGraphic fillGraphic;
        private TMP_Text tip, percent;
        /// <summary>
        /// Starts at −1 so the first Begin shows the first tip.
        /// </summary>
        private int tipIndex = -1;
        private float tipSeconds;

        internal static JourneyLoadingPresentation Create(CanvasGroup group, TMP_Text status)
        {
            var backdrop = group != null ? group.transform.Find("Backdrop") as RectTransform : null;
            if (backdrop == null) return null;
            var illustration = Resources.Load<Texture2D>("UI/JourneyLoading");
            if (illustration == null) return null;

            // Existing children are only deactivated, not destroyed.
            foreach (Transform child in backdrop) child.gameObject.SetActive(false);
            if (backdrop.TryGetComponent(out Image image)) image.color = new Color32(9, 30, 36, 255);

            var art = JourneyUi.Rect(backdrop, "Journey illustration", Vector2.zero, Vector2.one);
            var raw = art.gameObject.AddComponent<RawImage>();
            raw.texture = illustration;
            raw.raycastTarget = false;
            var fit = art.gameObject.AddComponent<AspectRatioFitter>();
            // EnvelopeParent scales the art to cover the whole backdrop and crops any overflow.
            fit.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            fit.aspectRatio = (float)illustration.width / illustration.height;

            // Covers the bottom 40% and fades from transparent to 80% opacity toward the bottom
            // edge, so the text stays readable.
            var shade = JourneyUi.Rect(backdrop, "Reading shade", Vector2.zero, new Vector2(1f, .40f)).gameObject.AddComponent<RoundedGradientGraphic>();
            shade.TopColor = new Color(.025f, .080f, .100f, 0f);
            shade.BottomColor = new Color(.025f, .080f, .100f, .80f);
            shade.raycastTarget = false;

            // An information band spanning 12%–88% of the width and 48 to 268 pixels above the
            // bottom; all rows below are placed inside it.
            var information = JourneyUi.Rect(backdrop, "Loading information", new Vector2(.12f, 0f), new Vector2(.88f, 0f), new Vector2(0f, 48f), new Vector2(0f, 268f));
            var presentation = new JourneyLoadingPresentation();
            presentation.tip = Label(information, "TMI", "", 27f, 100f, 64f, Cream);
            presentation.tip.enableAutoSizing = true;
            presentation.tip.fontSizeMin = 23f;
            presentation.tip.fontSizeMax = 27f;
            if (status != null)
            {
                status.transform.SetParent(information, false);
                status.gameObject.SetActive(true);
                // The status text uses the left 90% of the 45–79 pixel row, and the percent label
                // takes the remaining right 10%.
                Place(status.rectTransform, new Vector2(0f, 0f), new Vector2(.90f, 0f), 45f, 34f);
                JourneyTypography.SingleLine(status, 21f, FontWeight.Medium, true);
                status.color = new Color32(218, 230, 221, 255);
                status.alignment = TextAlignmentOptions.MidlineLeft;
            }
            presentation.percent = Label(information, "Progress percent", "0%", 21f, 45f, 34f, Gold);
            presentation.percent.rectTransform.anchorMin = new Vector2(.90f, 0f);
            presentation.percent.alignment = TextAlignmentOptions.MidlineRight;
            JourneyTypography.ApplyWeight(presentation.percent, FontWeight.Bold);
            // The rail is a 14-pixel strip, and the track is inset 2 pixels inside it. The fill
            // starts with zero width, and Progress sets its width through anchorMax.x.
            var rail = JourneyUi.Rect(information, "Progress rail", Vector2.zero, Vector2.right, new Vector2(0f, 14f), new Vector2(0f, 28f));
            Surface(rail, new Color(.75f, .84f, .77f, .30f), 7f);
            var track = JourneyUi.Rect(rail, "Progress track", Vector2.zero, Vector2.one, new Vector2(2f, 2f), new Vector2(-2f, -2f));
            Surface(track, new Color32(12, 39, 45, 255), 5f);
            presentation.fill = JourneyUi.Rect(track, "Progress fill", Vector2.zero, Vector2.up);
            presentation.fillGraphic = Surface(presentation.fill, Gold, 5f);
            presentation.fillGraphic.TopColor = new Color32(255, 229, 164, 255);
            return presentation;
        }

        internal void Begin()
        {
            tipSeconds = 0f;
            // Moves to the next of the six tips, so each new load shows a different tip. The
            // colours are reset here because a failure recolours the fill.
            tipIndex = (tipIndex + 1) % Tips.Length;
            tip.text = Tips[tipIndex];
            fillGraphic.TopColor = new Color32(255, 229, 164, 255);
            fillGraphic.BottomColor = Gold;
        }

        internal void Advance(float deltaTime)
        {
            tipSeconds += Mathf.Max(0f, deltaTime);
            if (tipSeconds < TipInterval) return;
            // A long frame can skip several tips: 12 seconds gives 2 steps, and 2 seconds carry
            // over.
            int steps = Mathf.FloorToInt(tipSeconds / TipInterval);
            tipSeconds %= TipInterval;
            tipIndex = (tipIndex + steps) % Tips.Length;
            tip.text = Tips[tipIndex];
        }

        internal void Progress(float value, bool completed, bool failed)
        {
            value = Mathf.Clamp01(value);
            // Until completed, progress is capped at 99%, so an input of 0.995 shows "99%". At
            // zero, the fill object is hidden.
            if (!completed) value = Mathf.Min(value, .99f);
            fill.anchorMax = new Vector2(value, 1f);
            fill.gameObject.SetActive(value > 0f);
            percent.text = failed ? "중단" : $"{Mathf.FloorToInt(value * 100f)}%";
            // A failure replaces the percent with the stop label and recolours the fill, and the
            // fill keeps that colour until the next Begin.
            if (failed) fillGraphic.TopColor = fillGraphic.BottomColor = new Color32(231, 151, 126, 255);
        }

        /// <summary>
        /// Creates a full-width, centred, plain-text strip at the given height above the parent's
        /// bottom edge.
        /// </summary>
        private static TMP_Text Label(RectTransform parent, string name, string text, float size, float bottom, float height, Color color)
        {
            var rect = JourneyUi.Rect(parent, name, Vector2.zero, Vector2.right);
            Place(rect, Vector2.zero, Vector2.right, bottom, height);
            var label = rect.gameObject.AddComponent<TextMeshProUGUI>();
            JourneyTypography.Apply(label, size, false);
            label.text = text;
            label.color = color;
            label.alignment = TextAlignmentOptions.Center;
            label.richText = false;
            return label;
        }

        /// <summary>
        /// Both anchors sit on y = 0 in these calls, so the offsets form a band from bottom to
        /// bottom + height pixels.
        /// </summary>
        private static void Place(RectTransform rect, Vector2 min, Vector2 max, float bottom, float height)
        {
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.offsetMin = new Vector2(0f, bottom);
            rect.offsetMax = new Vector2(0f, bottom + height);
        }

        private static RoundedGradientGraphic Surface(RectTransform rect, Color color, float radius)
        {
            var graphic = rect.gameObject.AddComponent<RoundedGradientGraphic>();
            graphic.TopColor = graphic.BottomColor = color;
            graphic.CornerRadius = radius;
            graphic.raycastTarget = false;
            return graphic;
        }
    }
}
