/*
 * Builds and animates a slot-machine style card that spins through player names before landing on
 * the one being executed. Create builds the hierarchy once: two paper layers, a crown seal, a
 * condition line, a masked reel window with three name rows, and a result line. Present keeps no
 * state between calls. The reel position, the fade-in, the landing shake and the final collapse of
 * the card all come from elapsed measured against duration, so any moment can be shown directly.
 */
using System.Collections.Generic;
using CallaDex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable CS0618
namespace CallaDex.UI
{
    public sealed class ExecutionWarningSlotView : MonoBehaviour
    {
        private static readonly Color Ink = JourneyTheme.Ink, Warning = new Color32(0xB1, 0x31, 0x2B, 0xFF);
        private const float RowHeight = 46f;
        /// <summary>
        /// Rows 0, 1 and 2 hold the name above, the center name and the name below. NameLabel
        /// exposes the center row.
        /// </summary>
        private readonly TMP_Text[] rows = new TMP_Text[3];
        private TMP_Text condition, result; private CanvasGroup group; private RectTransform card, reel, window, emblem;
        public TMP_Text NameLabel => rows[1];

        public static ExecutionWarningSlotView Create(Transform parent, TMP_Text template, Graphic frame)
        {
            var root = new GameObject("ExecutionWarningSlot", typeof(RectTransform), typeof(CanvasGroup)) { layer = parent.gameObject.layer }; root.transform.SetParent(parent, false);
            var view = root.AddComponent<ExecutionWarningSlotView>(); view.Build(template); return view;
        }

        private void Build(TMP_Text template)
        {
            // The card hangs below its anchor: the anchor is bottom-center, the pivot is at the
            // top, and the card sits 20 units down.
            card = (RectTransform)transform; card.anchorMin = card.anchorMax = new Vector2(.5f, 0f); card.pivot = new Vector2(.5f, 1f); card.anchoredPosition = new Vector2(0f, -20f); card.sizeDelta = new Vector2(520f, 190f);
            group = GetComponent<CanvasGroup>(); group.blocksRaycasts = false; group.interactable = false;
            PaperLayer("Backing", new Vector2(0f, -6f), new Color32(0x1C, 0x4D, 0x50, 0xFF)); PaperLayer("Paper", Vector2.zero, Color.white);
            emblem = Ornament(transform, "RoyalSeal", new Vector2(-216f, -32f), new Vector2(36f, 36f), RoyalWarningGraphic.Shape.Crown);
            var medal = emblem.GetComponent<RoyalWarningGraphic>(); medal.MedalBackground = new Color32(0xFA, 0xF3, 0xDE, 0xFF); medal.MedalRim = medal.CrownColor = Warning; medal.MedalShadow = false;
            condition = Label(template, transform, "Condition", "왕의 기분이 0이 되면", new Vector2(112f, -32f), new Vector2(232f, 30f), 18f, Warning); condition.alignment = TextAlignmentOptions.MidlineRight; JourneyTypography.ApplyWeight(condition, FontWeight.Bold);
            reel = ReelRect(transform, new Vector2(0f, -102f), new Vector2(464f, 82f));
            var frame = reel.gameObject.AddComponent<HostModePaperGraphic>(); frame.color = new Color(1f, .88f, .83f, 1f); frame.raycastTarget = false;
            // The pointer at +220 is rotated 180 degrees relative to the one at -220, which
            // mirrors it across the reel.
            Marker(-220f, false); Marker(220f, true);
            // RectMask2D clips rows outside the 78-unit-high window. Neighbors at plus or minus 46
            // show only their inner 16 units.
            var windowRoot = new GameObject("ReelWindow", typeof(RectTransform)); windowRoot.layer = gameObject.layer; windowRoot.transform.SetParent(reel, false); window = (RectTransform)windowRoot.transform; window.anchorMin = window.anchorMax = new Vector2(.5f, .5f); window.sizeDelta = new Vector2(420f, 78f); windowRoot.AddComponent<RectMask2D>();
            // Row i starts at (1 - i) times 46, which gives +46, 0 and -46.
            for (int i = 0; i < rows.Length; i++) { rows[i] = Label(template, window, i == 1 ? "Nickname" : "Neighbor" + i, "", new Vector2(0f, (1 - i) * RowHeight), new Vector2(404f, RowHeight), 34f, Ink, true); JourneyTypography.ApplyWeight(rows[i], FontWeight.Bold); }
            result = Label(template, transform, "Result", "처형 대상 추첨 중…", new Vector2(0f, -163f), new Vector2(456f, 32f), 20f, Warning); JourneyTypography.ApplyWeight(result, FontWeight.Bold);
        }

        public void Present(IReadOnlyList<PlayerInfo> players, PlayerInfo target, float elapsed, float duration)
        {
            // Count is at least 1, so the modulo below never divides by zero on an empty list. If
            // the target is not in the list, selected stays 0.
            int count = Mathf.Max(1, players.Count), selected = 0;
            for (int i = 0; i < players.Count; i++) if (players[i].PlayerId == target.PlayerId) { selected = i; break; }
            // Duration is floored at 0.1 before dividing, and t is clamped to the range 0 to 1.
            float t = Mathf.Clamp01(elapsed / Mathf.Max(.1f, duration)); bool spinning = t < 1f;
            // The total travel is whole laps plus the target's index, with a cubic ease-out. Laps
            // are max(3, ceil(14 / count)). With 4 players that is 4 laps, so the position runs
            // from 0 to 16 + selected and ends with the target centered.
            float position = (count * Mathf.Max(3, Mathf.CeilToInt(14f / count)) + selected) * (1f - Mathf.Pow(1f - t, 3f));
            int whole = Mathf.FloorToInt(position); float fraction = position - whole;
            for (int i = 0; i < rows.Length; i++)
            {
                // The double modulo keeps the index non-negative for step -1. For example, whole 0
                // with 4 players gives ((0 - 1) % 4 + 4) % 4 = 3.
                int step = i - 1, index = ((whole + step) % count + count) % count;
                // With no players, the target's name fills every row.
                string name = players.Count > 0 ? players[index].DisplayName : target.DisplayName;
                // Rows scroll by the fractional part. At fraction 0.5 the center row sits at +23
                // and the row below it at -23.
                float y = (fraction - step) * RowHeight;
                rows[i].text = KingMoodGauge.FormatTargetName(spinning ? name : target.DisplayName);
                rows[i].rectTransform.anchoredPosition = new Vector2(0f, spinning ? y : -step * RowHeight);
                // While spinning, opacity falls from 1 at the center to 0.12 a full row away,
                // shaped by the exponent 0.65. After landing, only the center row stays visible.
                float alpha = spinning ? Mathf.Lerp(.12f, 1f, Mathf.Pow(Mathf.Clamp01(1f - Mathf.Abs(y) / RowHeight), .65f)) : i == 1 ? 1 : 0;
                // Scale follows the same alpha, ranging from 0.86 to 1.
                rows[i].color = new Color(Ink.r, Ink.g, Ink.b, alpha); rows[i].rectTransform.localScale = Vector3.one * (spinning ? Mathf.Lerp(.86f, 1f, alpha) : 1f);
            }
            result.text = spinning ? "처형 대상 추첨 중…" : "님이 처형당합니다";
            // Landed rises from 0 to 1 over 0.35 s after duration. The shake is one sine bump of
            // up to 1.8% of scale, and it stays zero while spinning.
            float landed = Mathf.Clamp01((elapsed - duration) / .35f), shake = spinning ? 0f : Mathf.Sin(landed * Mathf.PI) * .018f;
            // The card grows from 98% scale over 0.18 s and fades in over 0.12 s.
            card.localScale = Vector3.one * (Mathf.Lerp(.98f, 1f, Mathf.Clamp01(elapsed / .18f)) + shake); group.alpha = Mathf.Clamp01(elapsed / .12f);
            // Starting 0.85 s after landing, resolve eases from 0 to 1 over 0.35 s. This shrinks
            // the card from 190 to 158 units tall and moves the reel, window and result up to
            // match.
            float resolve = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((elapsed - duration - .85f) / .35f));
            card.sizeDelta = new Vector2(520f, Mathf.Lerp(190f, 158f, resolve)); reel.anchoredPosition = new Vector2(0f, Mathf.Lerp(-102f, -84f, resolve)); reel.sizeDelta = new Vector2(464f, Mathf.Lerp(82f, 56f, resolve));
            window.sizeDelta = new Vector2(420f, Mathf.Lerp(78f, 52f, resolve)); result.rectTransform.anchoredPosition = new Vector2(0f, Mathf.Lerp(-163f, -134f, resolve));
        }

        /// <summary>
        /// The layer stretches to fill the card. Setting the same offset on min and max shifts it
        /// without resizing, so Backing lies 6 units lower than Paper.
        /// </summary>
        private void PaperLayer(string name, Vector2 offset, Color tint) { var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>(); rect.gameObject.layer = gameObject.layer; rect.SetParent(transform, false); rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one; rect.offsetMin = rect.offsetMax = offset; var g = rect.gameObject.AddComponent<ShopPaperGraphic>(); g.color = tint; g.raycastTarget = false; }
        private void Marker(float x, bool left) { var m = Ornament(reel, left ? "Right marker" : "Left marker", new Vector2(x, 0f), new Vector2(7f, 13f), RoyalWarningGraphic.Shape.Pointer); m.anchorMin = m.anchorMax = new Vector2(.5f, .5f); m.localRotation = Quaternion.Euler(0f, 0f, left ? 180 : 0); m.GetComponent<RoyalWarningGraphic>().color = Warning; }
        /// <summary>
        /// Ornaments are anchored to the top center of their parent.
        /// </summary>
        private RectTransform Ornament(Transform parent, string name, Vector2 position, Vector2 size, RoyalWarningGraphic.Shape style) { var g = new GameObject(name, typeof(RectTransform), typeof(RoyalWarningGraphic)); g.layer = gameObject.layer; g.transform.SetParent(parent, false); var r = (RectTransform)g.transform; r.anchorMin = r.anchorMax = new Vector2(.5f, 1f); r.anchoredPosition = position; r.sizeDelta = size; var graphic = g.GetComponent<RoyalWarningGraphic>(); graphic.Style = style; graphic.raycastTarget = false; return r; }
        private RectTransform ReelRect(Transform parent, Vector2 position, Vector2 size) { var g = new GameObject("ReelFrame", typeof(RectTransform)) { layer = gameObject.layer }; g.transform.SetParent(parent, false); var r = (RectTransform)g.transform; r.anchorMin = r.anchorMax = new Vector2(.5f, 1f); r.sizeDelta = size; r.anchoredPosition = position; return r; }
        /// <summary>
        /// Labels auto-size from the given font size down to 65% of it, never wrap, and end in an
        /// ellipsis when too long. Centered labels, the reel rows, anchor to the middle of their
        /// parent. All others anchor to its top center.
        /// </summary>
        private TMP_Text Label(TMP_Text template, Transform parent, string name, string text, Vector2 position, Vector2 size, float fontSize, Color color, bool centered = false) { var g = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI)) { layer = gameObject.layer }; g.transform.SetParent(parent, false); var t = g.GetComponent<TextMeshProUGUI>(); t.font = template.font; t.text = text; t.richText = false; t.raycastTarget = false; t.alignment = TextAlignmentOptions.Center; t.color = color; t.enableAutoSizing = true; t.fontSize = t.fontSizeMax = fontSize; t.fontSizeMin = fontSize * .65f; t.textWrappingMode = TextWrappingModes.NoWrap; t.overflowMode = TextOverflowModes.Ellipsis; var r = t.rectTransform; r.anchorMin = r.anchorMax = centered ? new Vector2(.5f, .5f) : new Vector2(.5f, 1f); r.sizeDelta = size; r.anchoredPosition = position; return t; }
    }
}
#pragma warning restore CS0618
