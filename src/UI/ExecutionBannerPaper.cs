/*
 * Restyles an existing banner panel and its label as a parchment strip, with a dark backing, a
 * drop shadow and a red binding on the left edge, then centers the label over it. The method
 * requires TutorialPaperStyle.Surface to leave a child named "Tutorial backing" under the panel,
 * because it looks that child up by name.
 */
using CallaDex.Tutorial; using TMPro; using UnityEngine; using UnityEngine.UI;

namespace CallaDex.UI
{
    internal static class ExecutionBannerPaper
    {
        internal static void Apply(RectTransform panel, TMP_Text label)
        {
            panel.sizeDelta = new Vector2(800f, 64f);
            var parchment = (TutorialPaperGraphic)TutorialPaperStyle.Surface(panel, false, false);
            parchment.SampleRegion = new Rect(.14f, .12f, .76f, .72f); parchment.color = Color.white;
            var backing = panel.Find("Tutorial backing").GetComponent<TutorialPaperGraphic>();
            backing.SampleRegion = new Rect(.20f, .14f, .60f, .65f);
            backing.color = new Color32(0x22, 0x58, 0x54, 0xFF); backing.rectTransform.sizeDelta = new Vector2(12f, 6f);
            backing.rectTransform.anchoredPosition = new Vector2(0f, -5f);
            // Reuses an existing Shadow, so repeated calls do not stack extra shadow components.
            if (!backing.TryGetComponent(out Shadow shadow)) shadow = backing.gameObject.AddComponent<Shadow>();
            shadow.effectColor = new Color(.015f, .055f, .055f, .28f); shadow.effectDistance = new Vector2(0f, -3f);
            // The binding is anchored to the panel's left-middle edge and sized 10 by 62 units.
            var flag = TutorialPaperStyle.Rect(panel, "Execution red binding", new Vector2(0f, .5f), new Vector2(0f, .5f), Vector2.zero, new Vector2(10f, 62f));
            if (!flag.TryGetComponent(out RawImage raw)) raw = flag.gameObject.AddComponent<RawImage>();
            raw.texture = Resources.Load<Texture2D>("UI/HostNotebookPaper");
            raw.uvRect = new Rect(.20f, .14f, .60f, .65f);
            raw.color = Danger; raw.raycastTarget = false;
            label.rectTransform.anchorMin = label.rectTransform.anchorMax = label.rectTransform.pivot = new Vector2(.5f, .5f);
            label.rectTransform.anchoredPosition = new Vector2(4f, 0f); label.rectTransform.sizeDelta = new Vector2(744f, 54f);
            JourneyTypography.SingleLine(label, 28f, TMPro.FontWeight.Bold, true); label.fontSizeMin = 16f;
            label.color = Color.white; label.richText = false; label.alignment = TMPro.TextAlignmentOptions.Center;
            // Moved last among its siblings so the label draws above the paper layers added here.
            label.transform.SetAsLastSibling();
        }
        /// <summary>
        /// ExecutionBannerView uses this color for the message text that follows the name.
        /// </summary>
        internal static readonly Color Danger = new Color32(0x9B, 0x39, 0x2E, 0xFF);
    }
}
