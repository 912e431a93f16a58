/*
 * Restyles tutorial UI into a flat paper card with an offset teal shadow, binding tabs and a
 * restyled dialogue panel. Rect finds a named direct child or creates it, so calling these helpers
 * again reuses the same objects instead of stacking duplicates. Surface hides any existing Image
 * or RoundedGradientGraphic background and inserts the shadow and paper as the first children, so
 * they draw behind the panel's content. Dialogue gives the conversation panel, its texts, portrait
 * and nameplate fixed sizes and positions, then applies Surface. Every fill goes through Paint,
 * which uses TutorialPaperGraphic with raycasts turned off.
 */
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace CallaDex.Tutorial
{
    internal static class TutorialPaperStyle
    {
        internal static readonly Color Ink = new Color32(0x10, 0x39, 0x3e, 255);
        internal static readonly Color Muted = new Color32(0x5b, 0x77, 0x70, 255);
        private static readonly Color Teal = new Color32(0x25, 0x52, 0x50, 255);

        /// <summary>
        /// Parent.Find only searches direct children by name. Min and max anchors are set to the
        /// same point, so sizeDelta is the absolute size. A new object is put on layer 5, Unity's
        /// built-in UI layer.
        /// </summary>
        internal static RectTransform Rect(Transform parent, string name, Vector2 anchor, Vector2 pivot, Vector2 position, Vector2 size)
        {
            var rect = parent.Find(name) as RectTransform;
            if (rect == null)
            {
                rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
                rect.SetParent(parent, false);
                rect.gameObject.layer = 5;
            }
            rect.anchorMin = rect.anchorMax = anchor;
            rect.pivot = pivot;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            return rect;
        }

        /// <summary>
        /// Returns the paper fill so callers can tint it further. Both the shadow and the paper
        /// stretch over the whole parent.
        /// </summary>
        internal static Graphic Surface(RectTransform parent, bool tabs = false, bool dark = false)
        {
            var legacy = parent.GetComponent<Image>();
            if (legacy != null) legacy.enabled = false;
            var roundedFrame = parent.GetComponent<RoundedGradientGraphic>();
            if (roundedFrame != null) roundedFrame.enabled = false;
            var shadow = Stretch(parent, "Tutorial backing", new Vector2(7, -8));
            // UGUI draws children in sibling order, so the shadow goes first and the paper
            // directly after it. Both then render beneath all existing content.
            shadow.SetAsFirstSibling();
            Paint(shadow, Teal);
            var paper = Stretch(parent, "Tutorial paper", Vector2.zero);
            paper.SetSiblingIndex(shadow.GetSiblingIndex() + 1);
            // With dark set, the paper uses the same teal as the shadow, which makes the card
            // solid teal. The nameplate uses this mode.
            var graphic = Paint(paper, dark ? Teal : new Color(1.08f, 1.08f, 1.06f, 1f));
            if (tabs)
            {
                Tab(parent, "Left binding", new Vector2(30, 1));
                // Tabs are anchored at the top-left, so the right tab's x comes from the parent's
                // current width. For example, a width of 1200 puts it at 1170, mirroring the left
                // tab's 30.
                Tab(parent, "Right binding", new Vector2(parent.rect.width - 30f, 1));
            }
            return graphic;
        }

        /// <summary>
        /// Anchors (0,0)–(1,1) with a zero sizeDelta make the rect fill its parent. The offset only
        /// shifts it, which is how the shadow sits 7 right and 8 down.
        /// </summary>
        private static RectTransform Stretch(Transform parent, string name, Vector2 offset)
        {
            var rect = Rect(parent, name, Vector2.zero, new Vector2(.5f, .5f), offset, Vector2.zero);
            rect.anchorMax = Vector2.one;
            return rect;
        }

        private static Graphic Paint(RectTransform rect, Color color)
        {
            // Reuses the existing component or adds a new one; the graphics
            // never take raycasts, so clicks pass to the panel's content.
            Graphic graphic = rect.GetComponent<TutorialPaperGraphic>();
            if (graphic == null) graphic = rect.gameObject.AddComponent<TutorialPaperGraphic>();
            graphic.color = color;
            graphic.raycastTarget = false;
            return graphic;
        }

        private static void Tab(RectTransform parent, string name, Vector2 position)
        {
            Paint(Rect(parent, name, Vector2.up, new Vector2(.5f, .5f), position, new Vector2(22, 25)), Teal);
        }

        /// <summary>
        /// Does nothing unless the text's direct parent is named "Conversation". This keeps the
        /// restyle confined to that one panel layout.
        /// </summary>
        internal static void Dialogue(TutorialDialogueView view, TMP_Text text, TMP_Text hint, TMP_Text secondary)
        {
            if (text == null) return;
            var panel = text.transform.parent as RectTransform;
            if (panel == null || panel.name != "Conversation") return;
            panel.sizeDelta = new Vector2(1200, 224);
            panel.anchoredPosition = new Vector2(0, 188);
            Surface(panel);

            // A small teal square that straddles the panel's left edge near the top.
            Paint(Rect(panel, "Dialogue binding", Vector2.up, new Vector2(.5f, .5f), new Vector2(2, -30), new Vector2(24, 24)), Teal);

            // Positions are measured from the panel's top-left corner, leaving a 56-pixel left
            // margin.
            Place(text.rectTransform, Vector2.up, Vector2.up, new Vector2(56, -32), new Vector2(820, 140));
            text.color = Ink;
            text.fontSize = 26;
            text.enableAutoSizing = false;
            text.wordSpacing = 5;
            text.lineSpacing = 14;
            // The hint and secondary texts sit on the bottom-left, 24 pixels above the panel's
            // lower edge.
            if (hint != null) { Place(hint.rectTransform, Vector2.zero, Vector2.zero, new Vector2(56, 24), new Vector2(590, 32)); hint.color = Muted; hint.fontSize = 21; }
            if (secondary != null) { Place(secondary.rectTransform, Vector2.zero, Vector2.zero, new Vector2(570, 24), new Vector2(300, 32)); secondary.color = Muted; secondary.fontSize = 18; }

            var portrait = panel.Find("BromPortrait") as RectTransform;
            // The portrait is pinned by its bottom-right corner. At 300 tall, raised 52, it
            // reaches 352 against the panel's 224, so it rises above the card. Its scale is reset
            // so earlier scaling cannot change that size.
            if (portrait != null) { Place(portrait, Vector2.right, Vector2.right, new Vector2(-22, 52), new Vector2(300, 300)); portrait.localScale = Vector3.one; }
            var plate = panel.Find("Nameplate") as RectTransform;
            if (plate != null)
            {
                Place(plate, Vector2.right, Vector2.right, new Vector2(-22, 14), new Vector2(300, 48));
                // The old Fill is turned off before Surface paints the plate dark, so only the
                // teal paper shows behind the label.
                var fill = plate.Find("Fill"); if (fill != null) fill.gameObject.SetActive(false);
                Surface(plate, dark: true);
                var label = plate.GetComponentInChildren<TMP_Text>();
                if (label != null) { label.color = new Color32(255, 242, 201, 255); label.fontSize = 26; }
            }
        }

        /// <summary>
        /// Does the same layout as Rect but on an existing transform, without any lookup or
        /// creation.
        /// </summary>
        private static void Place(RectTransform rect, Vector2 anchor, Vector2 pivot, Vector2 pos, Vector2 size)
        {
            rect.anchorMin = rect.anchorMax = anchor;
            rect.pivot = pivot;
            rect.anchoredPosition = pos;
            rect.sizeDelta = size;
        }
    }
}
