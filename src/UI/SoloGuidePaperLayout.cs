/*
 * Restyles an existing guide panel into a paper-notebook layout laid out in fixed pixels on a
 * 1280x812 card. Apply finds the "Guide card" child, skins it, and positions each page's number,
 * title and body. It then builds a command legend on each page, an input strip with a symbol,
 * footnotes, the previous/next/skip buttons and the toggle, and returns the input symbol.
 * RefreshInput and RefreshPrevious are for later calls: the first reshapes that symbol from the
 * current Signal binding, the second recolours the previous button after its interactable state
 * changes. All children are looked up by name, so a renamed child is silently left unstyled.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Tutorial;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace CallaDex.UI
{
    internal static class SoloGuidePaperLayout
    {
        /// <summary>
        /// Shared palette: Ink for text, symbols and the check box, Muted for secondary text and
        /// the disabled previous button, Gold for the primary button's normal tint.
        /// </summary>
        private static readonly Color Ink = new Color32(16, 57, 62, 255);
        private static readonly Color Muted = new Color32(92, 122, 122, 255);
        private static readonly Color Gold = new Color32(242, 204, 111, 255);

        /// <summary>
        /// Returns null, before touching anything, when the surface has no "Guide card" child;
        /// otherwise returns the input symbol to hand to RefreshInput. toggle, previous, next, skip
        /// and every page are dereferenced without checks, while hint, footnotes and their entries
        /// may be null.
        /// </summary>
        internal static SoloGuideSymbolGraphic Apply(
            GameObject surface,
            GameObject[] pages,
            Toggle toggle,
            Button previous,
            Button next,
            Button skip,
            TMP_Text hint,
            TMP_Text[] footnotes)
        {
            var card = surface.transform.Find("Guide card") as RectTransform;
            if (card == null) return null;
            var canvas = surface.GetComponentInParent<Canvas>();
            if (canvas != null) InGameHudView.ConfigureScale(canvas.GetComponent<CanvasScaler>());
            var background = surface.GetComponent<Image>();
            // Dims whatever is behind the card at 65% opacity.
            if (background != null) background.color = new Color(0.035f, 0.075f, .09f, .65f);
            // Centres the card with a centre pivot, nudged 4 px left and down, at 1280x812.
            Place(card, new Vector2(.5f, .5f), new Vector2(.5f, .5f), new Vector2(-4f, -4f), new Vector2(1280f, 812f));
            Paper(card, true);
            Label(card.Find("Eyebrow")?.GetComponent<TMP_Text>(), new Vector2(120f, -54f), new Vector2(600f, 40f), 26, FontWeight.Bold);
            var crown = Rect(card, "Guide crown", Vector2.up, Vector2.up, new Vector2(66f, -58f), new Vector2(32f, 30f));
            // Reusing an existing component before adding one keeps a repeated Apply from stacking
            // duplicate graphics; the same pattern recurs below.
            if (!crown.TryGetComponent(out NotebookCrownGraphic crownImage)) crownImage = crown.gameObject.AddComponent<NotebookCrownGraphic>();
            crownImage.color = new Color32(187, 139, 47, 255); crownImage.raycastTarget = false;
            // Both dividers hang from the top-left corner; the footer divider at -694 sits 118 px
            // above the bottom of the 812 px card.
            Rule(card, "Header divider", new Vector2(62f, -116f), new Vector2(1156f, 2f));
            Rule(card, "Footer divider", new Vector2(62f, -694f), new Vector2(1156f, 2f));

            for (int index = 0; index < pages.Length; index++)
            {
                var page = pages[index];
                // Each page is stretched to fill the whole card, so the top-left offsets below are
                // in card pixels.
                var pageRect = (RectTransform)page.transform;
                pageRect.anchorMin = Vector2.zero;
                pageRect.anchorMax = Vector2.one;
                pageRect.offsetMin = pageRect.offsetMax = Vector2.zero;
                var number = page.transform.Find("Number")?.GetComponent<TMP_Text>();
                // The number spans x 756 to 910 and is right-aligned, so it ends 308 px short of
                // the card's right edge, leaving room for the skip button.
                Label(number, new Vector2(756f, -54f), new Vector2(154f, 40f), 26, FontWeight.Bold);
                if (number != null)
                {
                    number.alignment = TextAlignmentOptions.Right; number.color = Muted;
                }
                var title = page.transform.Find("Title")?.GetComponent<TMP_Text>();
                Label(title, new Vector2(62f, -166f), new Vector2(1156f, 76f), 48, FontWeight.Bold);
                if (title != null)
                {
                    title.enableAutoSizing = true; title.fontSizeMin = 40f; title.fontSizeMax = 48f;
                }
                var body = page.transform.Find("Body")?.GetComponent<TMP_Text>();
                // The body box runs from 268 to 432 px below the top, i.e. down to 380 px above
                // the bottom, just above the legend placed at 286 to 370 from the bottom.
                Label(body, new Vector2(68f, -268f), new Vector2(1144f, 164f), 29, FontWeight.Medium);
                if (body != null)
                {
                    body.lineSpacing = 6f; body.paragraphSpacing = 4f; body.enableAutoSizing = true;
                    body.fontSizeMin = 26f; body.fontSizeMax = 29f;
                }
                // The page index decides which legend item is highlighted and disabled on this
                // page.
                CommandLegend(page.transform, index);
            }
            // Bottom-anchored stack, measured from the card bottom: nav buttons 30-104, footer
            // divider 118, footnotes 128-160, this input strip 172-272, legend 286-370.
            var input = Rect(card, "Input paper", Vector2.zero, Vector2.zero, new Vector2(68f, 172f), new Vector2(1144f, 100f));
            if (!input.TryGetComponent(out TutorialPaperGraphic inputPaper)) inputPaper = input.gameObject.AddComponent<TutorialPaperGraphic>();
            inputPaper.SampleRegion = new Rect(.14f, .26f, .72f, .24f); inputPaper.color = new Color32(207, 217, 200, 255); inputPaper.raycastTarget = false;
            // A lower sibling index makes the card draw this strip before, and so under, later
            // children.
            input.SetSiblingIndex(2);
            if (hint != null)
            {
                // The hint starts at x 228, 160 px into the strip, leaving the left part of the
                // strip for the input symbol.
                Place(hint.rectTransform, Vector2.zero, Vector2.zero, new Vector2(228f, 184f), new Vector2(948f, 76f));
                Text(hint, 26, FontWeight.Medium); hint.alignment = TextAlignmentOptions.MidlineLeft; hint.lineSpacing = 6f;
                hint.paragraphSpacing = 0f;
                hint.fontSizeMin = 22f; hint.fontSizeMax = 26f; hint.enableAutoSizing = true;
            }
            // Anchored at the strip's left-middle with a centre pivot, the 76 px wide symbol spans
            // 48 to 124 px from the strip's left edge.
            var icon = Rect(input, "Input symbol", new Vector2(0f, .5f), new Vector2(.5f, .5f), new Vector2(86f, 0f), new Vector2(76f, 88f));
            if (!icon.TryGetComponent(out SoloGuideSymbolGraphic symbol)) symbol = icon.gameObject.AddComponent<SoloGuideSymbolGraphic>();
            symbol.color = Ink; symbol.raycastTarget = false;
            // Every footnote gets the same rect, between the footer divider and the input strip.
            if (footnotes != null) foreach (var note in footnotes)
            {
                if (note == null) continue;
                Place(note.rectTransform, Vector2.zero, Vector2.zero, new Vector2(68f, 128f), new Vector2(1144f, 32f));
                Text(note, 21, FontWeight.Medium); note.color = Muted;
            }
            // Previous (x 62) and next (x 926, ending at 1218) keep the same 62 px side margins as
            // the dividers; only next gets the gold primary style.
            Button(previous, new Vector2(62f, 30f), new Vector2(292f, 74f), false, true);
            Button(next, new Vector2(926f, 30f), new Vector2(292f, 74f), true, false);
            // Reparenting with worldPositionStays false keeps the skip button's layout in card
            // pixels rather than preserving its old screen position.
            skip.transform.SetParent(card, false);
            // Anchored to the top-right corner: 62 px in from the right and 36 px down.
            Place((RectTransform)skip.transform, Vector2.one, Vector2.one, new Vector2(-62f, -36f), new Vector2(260f, 64f));
            StyleButton(skip, false);
            var skipText = skip.GetComponentInChildren<TMP_Text>();
            if (skipText != null) { Place(skipText.rectTransform, new Vector2(.5f, .5f), new Vector2(.5f, .5f), Vector2.zero, new Vector2(232f, 48f)); Text(skipText, 25, FontWeight.Bold); skipText.alignment = TextAlignmentOptions.Center; skipText.textWrappingMode = TextWrappingModes.NoWrap; skipText.enableAutoSizing = true; skipText.fontSizeMin = 20f; skipText.fontSizeMax = 25f; }
            // The toggle sits on the bottom row between the two nav buttons, spanning x 510 to
            // 880.
            Place((RectTransform)toggle.transform, Vector2.zero, Vector2.zero, new Vector2(510f, 36f), new Vector2(370f, 62f));
            var box = toggle.transform.Find("Box") as RectTransform;
            if (box != null)
            {
                Place(box, new Vector2(0f, .5f), new Vector2(0f, .5f), Vector2.zero, new Vector2(42f, 42f));
                // The box is expected to carry an Image; it becomes the Ink border around the
                // paper-coloured inset added next.
                box.GetComponent<Image>().color = Ink;
                var inset = Rect(box, "Paper inset", new Vector2(.5f, .5f), new Vector2(.5f, .5f), Vector2.zero, new Vector2(38f, 38f));
                if (!inset.TryGetComponent(out Image insetColor)) insetColor = inset.gameObject.AddComponent<Image>();
                insetColor.color = new Color32(251, 246, 230, 255); insetColor.raycastTarget = false;
                // The stock "Checked" child is hidden and replaced by a drawn check, and
                // toggle.graphic is pointed at it so the Toggle fades the new mark instead.
                var checkedImage = box.Find("Checked"); if (checkedImage != null) checkedImage.gameObject.SetActive(false);
                var check = Rect(box, "Check mark", new Vector2(.5f, .5f), new Vector2(.5f, .5f), Vector2.zero, new Vector2(34f, 34f));
                if (!check.TryGetComponent(out SoloGuideSymbolGraphic checkSymbol)) checkSymbol = check.gameObject.AddComponent<SoloGuideSymbolGraphic>();
                checkSymbol.Shape = SoloGuideSymbolGraphic.Symbol.Check; checkSymbol.color = Ink; checkSymbol.raycastTarget = false;
                // Sets the mark's alpha to the current isOn state right away rather than leaving
                // it to the next value change.
                toggle.graphic = checkSymbol; checkSymbol.canvasRenderer.SetAlpha(toggle.isOn ? 1f : 0f);
            }
            var checkCaption = toggle.transform.Find("Caption")?.GetComponent<TMP_Text>();
            if (checkCaption != null) { Place(checkCaption.rectTransform, Vector2.zero, Vector2.zero, new Vector2(62f, 0f), new Vector2(308f, 62f)); Text(checkCaption, 23, FontWeight.Medium); checkCaption.alignment = TextAlignmentOptions.MidlineLeft; }
            return symbol;
        }

        /// <summary>
        /// Lays out five legend buttons, each 216 px wide on a 232 px step, so the last one spans
        /// 928 to 1144 and exactly fills the 1144 px row. Stone and Sand go to page 1, Road to page
        /// 2, and No and Help fall to page 3. On page 2 only the Road item is disabled with a gold
        /// tint and bold caption; on page 0 none are. Without a SoloBotGuideView ancestor every
        /// item stays non-interactable and has no listener.
        /// </summary>
        private static void CommandLegend(Transform page, int pageIndex)
        {
            // Loaded on each call; if the asset is missing, every icon is disabled below rather
            // than shown blank.
            var assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets");
            var guide = page.GetComponentInParent<SoloBotGuideView>(true);
            var signals = new[] { TeamSignalKind.Stone, TeamSignalKind.Sand, TeamSignalKind.Road, TeamSignalKind.No, TeamSignalKind.Help };
            // Captions are parallel to signals by position, so both arrays must keep the same
            // length and order.
            var names = new[] { "돌 채집", "모래 채집", "수레로 운반", "X · 중지", "SOS · 호출" };
            var root = Rect(page, "Command legend", Vector2.zero, Vector2.zero, new Vector2(68f, 286f),
                new Vector2(1144f, 84f));
            for (var i = 0; i < signals.Length; i++)
            {
                // Declared inside the loop so each click lambda captures its own destination, not
                // the last one.
                int destination;
                switch (signals[i])
                {
                    case TeamSignalKind.Stone:
                    case TeamSignalKind.Sand: destination = 1; break;
                    case TeamSignalKind.Road: destination = 2; break;
                    default: destination = 3; break;
                }
                var selected = destination == pageIndex;
                // Every legend item is one page switcher; the item for the
                // current page stays disabled with a gold tint.
                var card = Rect(root, "Command " + signals[i],
                    Vector2.zero, Vector2.zero, new Vector2(i * 232, 0f),
                    new Vector2(216f, 84f));
                if (!card.TryGetComponent(out Image image)) image = card.gameObject.AddComponent<Image>();
                image.color = Color.white; image.raycastTarget = true;
                if (!card.TryGetComponent(out Button button)) button = card.gameObject.AddComponent<Button>();
                button.targetGraphic = image; button.transition = Selectable.Transition.ColorTint;
                var colors = ColorBlock.defaultColorBlock;
                colors.normalColor = new Color32(37, 82, 80, 18);
                colors.highlightedColor = colors.selectedColor = new Color32(242, 204, 111, 150);
                colors.pressedColor = new Color32(242, 204, 111, 230);
                colors.disabledColor = selected
                    ? new Color32(242, 204, 111, 170)
                    : new Color32(37, 82, 80, 18);
                button.colors = colors;
                button.interactable = guide != null && !selected;
                // Clearing runtime listeners first keeps a rebuilt legend from firing GoToPage
                // more than once per click.
                button.onClick.RemoveAllListeners();
                if (guide != null) button.onClick.AddListener(() => guide.GoToPage(destination));
                var rect = Rect(card, "Icon", new Vector2(0f, .5f), new Vector2(0f, .5f), new Vector2(10f, 0f), new Vector2(54f, 54f));
                if (!rect.TryGetComponent(out Image icon)) icon = rect.gameObject.AddComponent<Image>();
                // The icon is chosen by the signal's enum value cast to int.
                icon.sprite = assets != null ? assets.Icon((int)signals[i]) : null;
                icon.preserveAspect = true; icon.raycastTarget = false; icon.enabled = icon.sprite != null;
                var captionRect = Rect(card, "Caption", new Vector2(0f, .5f), new Vector2(0f, .5f), new Vector2(72f, 0f), new Vector2(136f, 64f));
                // Any existing TMP text is reused; only when none exists is a TextMeshProUGUI
                // added.
                if (!captionRect.TryGetComponent(out TMP_Text caption)) caption = captionRect.gameObject.AddComponent<TextMeshProUGUI>();
                caption.text = names[i];
                Text(caption, 23, selected ? FontWeight.Bold : FontWeight.Medium);
                caption.alignment = TextAlignmentOptions.MidlineLeft; caption.lineSpacing = caption.paragraphSpacing = 0f;
                caption.enableAutoSizing = true; caption.fontSizeMin = 20f; caption.fontSizeMax = 23f;
                caption.textWrappingMode = TextWrappingModes.NoWrap;
            }
        }

        /// <summary>
        /// Reads the effective path of the first binding slot of the "Player/Signal" action. A
        /// missing action or a negative slot gives an empty path, which hides the icon.
        /// </summary>
        internal static void RefreshInput(SoloGuideSymbolGraphic icon)
        {
            if (icon == null) return;
            var action = InputManager.Resolve()?.FindPresentationAction(
                "Player/Signal");
            var slot = KeyBindingSettings.FindSlot(action, 0);
            var path = action == null || slot < 0
                ? "" : action.bindings[slot].effectivePath;
            icon.gameObject.SetActive(!string.IsNullOrEmpty(path));
            // Lower-casing makes the match case-insensitive, so "<Mouse>/leftButton" maps to
            // MouseLeft. Every other path, including keyboard keys and the empty case, gets the
            // generic Key shape.
            icon.Shape = path?.ToLowerInvariant() switch
            {
                "<mouse>/middlebutton" => SoloGuideSymbolGraphic.Symbol.MouseWheel,
                "<mouse>/leftbutton" => SoloGuideSymbolGraphic.Symbol.MouseLeft,
                "<mouse>/rightbutton" => SoloGuideSymbolGraphic.Symbol.MouseRight,
                _ => SoloGuideSymbolGraphic.Symbol.Key
            };
        }

        /// <summary>
        /// The button's tint only reaches its paper surface, so after changing
        /// previous.interactable the caller uses this to recolour the label and the first symbol
        /// graphic found beneath it.
        /// </summary>
        internal static void RefreshPrevious(Button previous)
        {
            var color = previous.interactable ? Ink : Muted;
            var label = previous.GetComponentInChildren<TMP_Text>();
            if (label != null) label.color = color;
            var icon = previous.GetComponentInChildren<SoloGuideSymbolGraphic>();
            if (icon != null) icon.color = color;
        }

        /// <summary>
        /// Pins the label by its top-left corner to the card's top-left, so position.y is negative
        /// going down; a null label is skipped.
        /// </summary>
        private static void Label(TMP_Text label, Vector2 position, Vector2 size, float fontSize, FontWeight weight)
        {
            if (label == null) return;
            Place(label.rectTransform, Vector2.up, Vector2.up, position, size);
            Text(label, fontSize, weight);
        }

        /// <summary>
        /// Resets colour to Ink and alignment to TopLeft, so callers must set any other colour or
        /// alignment after this call, as Apply does. Overflowing text ends in an ellipsis.
        /// </summary>
        private static void Text(TMP_Text label, float size, FontWeight weight)
        {
            JourneyTypography.Apply(label, size);
            JourneyTypography.ApplyWeight(label, weight);
            label.color = Ink; label.alignment = TextAlignmentOptions.TopLeft;
            label.overflowMode = TextOverflowModes.Ellipsis;
        }

        /// <summary>
        /// The label is shifted 12 px away from the arrow's side, and the arrow is anchored to the
        /// left edge for previous and the right edge for next, 48 px inward.
        /// </summary>
        private static void Button(Button button, Vector2 pos, Vector2 size, bool primary, bool previous)
        {
            Place((RectTransform)button.transform, Vector2.zero, Vector2.zero, pos, size);
            StyleButton(button, primary);
            var label = button.GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                Place(label.rectTransform, new Vector2(.5f, .5f), new Vector2(.5f, .5f),
                    new Vector2(previous ? 12f : -12f, 0f), new Vector2(194f, 56f));
                Text(label, 30, FontWeight.Bold); label.alignment = TextAlignmentOptions.Center;
                label.enableAutoSizing = true; label.fontSizeMin = 23f; label.fontSizeMax = 30f;
            }
            var direction = Rect(button.transform, "Direction", new Vector2(previous ? 0f : 1f, .5f),
                new Vector2(.5f, .5f), new Vector2(previous ? 48f : -48f, 0f), new Vector2(24f, 32f));
            if (!direction.TryGetComponent(out SoloGuideSymbolGraphic icon)) icon = direction.gameObject.AddComponent<SoloGuideSymbolGraphic>();
            icon.Shape = previous
                ? SoloGuideSymbolGraphic.Symbol.Left
                : SoloGuideSymbolGraphic.Symbol.Right;
            icon.color = Ink; icon.raycastTarget = false;
        }

        /// <summary>
        /// The paper surface becomes the tint target. The button's own Image stays enabled but
        /// fully transparent, so the paper surface shows the normal, hover, pressed and disabled
        /// colours.
        /// </summary>
        private static void StyleButton(Button button, bool primary)
        {
            var shadow = Paper((RectTransform)button.transform, false);
            button.GetComponent<Image>().enabled = true; button.GetComponent<Image>().color = Color.clear;
            button.targetGraphic = shadow; button.transition = Selectable.Transition.ColorTint;
            var colors = ColorBlock.defaultColorBlock;
            colors.normalColor = primary ? Gold : Color.white;
            colors.highlightedColor = colors.selectedColor = primary ? new Color32(255, 220, 130, 255) : new Color32(255, 237, 189, 255);
            colors.pressedColor = new Color32(218, 183, 101, 255);
            colors.disabledColor = new Color32(224, 224, 213, 255);
            button.colors = colors;
        }

        /// <summary>
        /// Returns the surface graphic and whitens it when it is a TutorialPaperGraphic. Any
        /// backing and binding children are tinted dark teal. With tabs true, those three children
        /// are resized and moved; that branch uses them without null checks.
        /// </summary>
        private static Graphic Paper(RectTransform rect, bool tabs)
        {
            var graphic = TutorialPaperStyle.Surface(rect, tabs);
            if (graphic is TutorialPaperGraphic paper)
            {
                paper.SampleRegion = new Rect(.14f, .12f, .76f, .72f);
                paper.color = Color.white;
            }
            foreach (var name in new[] { "Tutorial backing", "Left binding", "Right binding" })
            {
                var shadow = rect.Find(name)?.GetComponent<TutorialPaperGraphic>();
                if (shadow == null) continue;
                shadow.SampleRegion = new Rect(.20f, .14f, .60f, .65f);
                shadow.color = new Color32(41, 89, 87, 255);
            }
            if (tabs)
            {
                var bottom = (RectTransform)rect.Find("Tutorial backing");
                bottom.sizeDelta = new Vector2(32f, 20f); bottom.anchoredPosition = new Vector2(0f, -8f);
                // The two bindings sit at the top-left and top-right corners, 72 px inward, with
                // centre pivots.
                Place((RectTransform)rect.Find("Left binding"), Vector2.up, new Vector2(.5f, .5f), new Vector2(72f, 0f), new Vector2(36f, 38f));
                Place((RectTransform)rect.Find("Right binding"), Vector2.one, new Vector2(.5f, .5f), new Vector2(-72f, 0f), new Vector2(36f, 38f));
            }
            return graphic;
        }

        /// <summary>
        /// A thin, non-clickable line pinned by its top-left corner to the parent's top-left.
        /// </summary>
        private static void Rule(Transform parent, string name, Vector2 pos, Vector2 size)
        {
            var r = Rect(parent, name, Vector2.up, Vector2.up, pos, size);
            if (!r.TryGetComponent(out Image image)) image = r.gameObject.AddComponent<Image>();
            image.color = new Color32(123, 151, 143, 180); image.raycastTarget = false;
        }

        private static RectTransform Rect(Transform parent, string name, Vector2 anchor,
            Vector2 pivot, Vector2 pos, Vector2 size)
        {
            return TutorialPaperStyle.Rect(parent, name, anchor, pivot, pos, size);
        }

        /// <summary>
        /// Collapsing both anchors onto one point makes sizeDelta the real pixel size and
        /// anchoredPosition the offset from that point to the pivot. For example, anchor (1,1),
        /// pivot (1,1) and pos (-62,-36) put the top-right corner 62 px left of and 36 px below the
        /// parent's top-right corner.
        /// </summary>
        private static void Place(RectTransform rect, Vector2 anchor, Vector2 pivot, Vector2 pos, Vector2 size)
        {
            rect.anchorMin = rect.anchorMax = anchor; rect.pivot = pivot;
            rect.anchoredPosition = pos; rect.sizeDelta = size;
        }
    }
}
