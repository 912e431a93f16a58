/*
 * Builds pieces of code-made screens on Unity's UI layer: rects, plain surfaces, labels, paper
 * buttons, single-line text fields and overlay canvases. The look comes from JourneyTheme and
 * JourneyTypography. Label is the base text builder, which Button and Input call and which the
 * tooltip also uses. Button and Input set local values first and call the theme helpers last, so
 * the theme's values win wherever both set the same property.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>Shared construction helpers for code-built screens on the 1920x1080 reference:
    /// rects, labels, buttons, text fields and canvases.</summary>
    public static class JourneyUi
    {
        public static readonly Color Ink = JourneyTheme.Ink;
        public static readonly Color Panel = new Color32(0x1a, 0x30, 0x39, 0xf8);
        /// <summary>
        /// This is a light label colour of its own, distinct from JourneyTheme.Cream. Label uses it
        /// as the default text colour.
        /// </summary>
        public static readonly Color Paper = new Color32(0xf2, 0xeb, 0xd9, 0xff);
        public static readonly Color Gold = JourneyTheme.Gold;
        public static readonly Color Muted = JourneyTheme.Muted;
        public static TMP_FontAsset Font => JourneyTypography.Font;

        /// <summary>A rect that fills its parent.</summary>
        public static RectTransform Rect(Transform parent, string name) => Rect(parent, name, Vector2.zero, Vector2.one);

        public static RectTransform Rect(Transform parent, string name, Vector2 min, Vector2 max,
            Vector2 offsetMin = default, Vector2 offsetMax = default)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            // Layer 5 is Unity's built-in UI layer.
            rect.gameObject.layer = 5;
            // Passing false keeps the local anchors and offsets set next instead of preserving a
            // world position.
            rect.SetParent(parent, false);
            rect.anchorMin = min; rect.anchorMax = max;
            rect.offsetMin = offsetMin; rect.offsetMax = offsetMax;
            return rect;
        }

        public static Image Surface(RectTransform rect, Color color)
        {
            var image = rect.gameObject.AddComponent<Image>();
            image.color = color;
            return image;
        }

        /// <summary>
        /// Autosizing is on, so text can shrink to the floor Apply sets. Rich text is off, so the
        /// value shows literally. Callers on light paper set the colour to ink afterwards.
        /// </summary>
        public static TMP_Text Label(Transform parent, string name, string value, float size,
            Vector2 min, Vector2 max, TextAlignmentOptions align = TextAlignmentOptions.MidlineLeft)
        {
            var rect = Rect(parent, name, min, max);
            var text = rect.gameObject.AddComponent<TextMeshProUGUI>();
            text.font = Font;
            text.text = value;
            JourneyTypography.Apply(text, size, true);
            text.color = Paper;
            text.alignment = align;
            text.raycastTarget = false;
            text.richText = false;
            return text;
        }

        public static Button Button(Transform parent, string name, string caption,
            Vector2 min, Vector2 max, UnityAction action, bool primary = false)
        {
            var rect = Rect(parent, name, min, max);
            // The button is a bare layout/interaction target with no paint of its own: the
            // shared notebook paper behind the label is what gets tinted.
            Surface(rect, Color.clear);
            // Paper switches off the clear Image just added and puts a "Shared paper" child behind
            // the contents. That child becomes the button's target graphic, tinted white, or gold
            // when primary or highlighted.
            var paper = JourneyTheme.Paper(rect);
            var button = rect.gameObject.AddComponent<Button>();
            JourneyTheme.Button(button, paper, primary);
            var label = Label(rect, "Caption", caption, JourneyTypography.Action,
                new Vector2(0.06f, 0.08f), new Vector2(0.94f, 0.92f), TextAlignmentOptions.Center);
            // The fit flag turns autosizing on, so a long caption shrinks from 24 to 22 before it
            // is cut with an ellipsis.
            JourneyTypography.SingleLine(label, JourneyTypography.Action, FontWeight.Medium, true);
            JourneyLayout.Inset(label.rectTransform, 16f, 8f);
            label.color = JourneyUi.Ink;
            // A null action builds the button with no click listener.
            if (action != null)
            {
                button.onClick.AddListener(action);
            }
            return button;
        }

        /// <summary>
        /// Builds the field as a rect holding a viewport masked by RectMask2D, with value and
        /// placeholder labels inside it. The dark surface, gold caret and gold selection set here
        /// are then replaced by JourneyTheme.Input at the end: a cream surface, ink caret and teal
        /// selection. In TextMeshPro a limit of 0 means no character limit.
        /// </summary>
        public static TMP_InputField Input(Transform parent, string name, string placeholder,
            Vector2 min, Vector2 max, int limit)
        {
            var rect = Rect(parent, name, min, max);
            Surface(rect, new Color32(0x08, 0x18, 0x20, 0xff));
            var viewport = Rect(rect, "Viewport", Vector2.zero, Vector2.one);
            JourneyLayout.Inset(viewport, 16f, 8f);
            viewport.gameObject.AddComponent<RectMask2D>();
            var value = Label(viewport, "Value", "", JourneyTypography.Action, Vector2.zero, Vector2.one);
            // The value label was created at Action size, and Input typography resets it to 22
            // Regular.
            JourneyTypography.Input(value);
            var holder = Label(viewport, "Placeholder", placeholder, JourneyTypography.Body,
                Vector2.zero, Vector2.one);
            holder.color = JourneyUi.Muted;
            JourneyTypography.SingleLine(holder, JourneyTypography.Body, FontWeight.Regular);
            var field = rect.gameObject.AddComponent<TMP_InputField>();
            field.textViewport = viewport;
            field.textComponent = value;
            field.placeholder = holder;
            field.characterLimit = limit;
            field.lineType = TMP_InputField.LineType.SingleLine;
            field.richText = false;
            field.customCaretColor = true;
            field.caretColor = JourneyUi.Gold;
            field.selectionColor = new Color(0.85f, 0.66f, 0.25f, 0.35f);
            JourneyTheme.Input(field);
            return field;
        }

        /// <summary>
        /// Reuses any Canvas, CanvasScaler or GraphicRaycaster already on the root and adds those
        /// that are missing. Expand scales by the smaller of the width and height ratios, so the
        /// whole 1920x1080 reference always fits and extra space widens or lengthens the canvas. A
        /// 2560x1080 screen has a scale of 1 and gives a 2560x1080 canvas.
        /// </summary>
        public static Canvas Canvas(GameObject root, int order)
        {
            var canvas = root.GetComponent<Canvas>();
            if (canvas == null)
            {
                canvas = root.AddComponent<Canvas>();
            }
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = order;
            var scaler = root.GetComponent<CanvasScaler>();
            if (scaler == null)
            {
                scaler = root.AddComponent<CanvasScaler>();
            }
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = JourneyLayout.ReferenceResolution;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            if (!root.GetComponent<GraphicRaycaster>())
            {
                root.AddComponent<GraphicRaycaster>();
            }
            return canvas;
        }
    }
}
