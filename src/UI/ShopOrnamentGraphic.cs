/*
 * Builds the settings screen out of code-made UGUI objects and draws two custom meshes.
 * SettingsNumberFormat converts between a stored float and the number shown in a text field, so
 * text and sliders agree on rounding and range. SettingsUi creates rows, columns, buttons,
 * sliders, number fields, choice rows and a scroll view, and it tracks the one open choice popup
 * so that a cancel can be consumed once per frame. ShopNotebookBackdrop is a RawImage whose mesh
 * squeezes the texture's left and bottom margins. ShopOrnamentGraphic fills its rect with a
 * flat-tinted vector shape chosen by Kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Immutable range plus display scale; every conversion clamps into Min..Max, and Snap, Format
    /// and TryParse all round to Decimals so a stored value matches the text shown for it.
    /// </summary>
    public readonly struct SettingsNumberFormat
    {
        public readonly float Min, Max;
        public readonly SettingsNumberScale Scale;

        public SettingsNumberFormat(float min, float max, SettingsNumberScale scale)
        {
            // Bounds are sorted here, so Min <= Max holds for all later code even if the caller
            // passes them reversed.
            Min = Math.Min(min, max);
            Max = Math.Max(min, max);
            Scale = scale;
        }

        /// <summary>
        /// normalizedPercent takes precedence; otherwise a range topping out at 1 or less shows as
        /// percent. For(0, 1, false) gives Percent, For(0.5, 2, false) gives Raw, and For(0.5, 2,
        /// true) gives NormalizedPercent.
        /// </summary>
        public static SettingsNumberFormat For(float min, float max, bool normalizedPercent) =>
            new SettingsNumberFormat(
                min, max,
                normalizedPercent ? SettingsNumberScale.NormalizedPercent :
                    max <= 1f ? SettingsNumberScale.Percent : SettingsNumberScale.Raw);

        /// <summary>
        /// Raw values show two decimals; both percent scales show whole numbers.
        /// </summary>
        public int Decimals => Scale == SettingsNumberScale.Raw ? 2 : 0;

        /// <summary>
        /// NormalizedPercent maps the range onto 0..100: with Min 0.5 and Max 2, a value of 1.25
        /// gives 0.75 / 1.5 * 100 = 50. A zero-width range shows 0 rather than dividing by zero.
        /// </summary>
        public float ToDisplay(float value) => Scale switch
        {
            SettingsNumberScale.Percent => value * 100f,
            SettingsNumberScale.NormalizedPercent =>
                Max > Min ? (value - Min) / (Max - Min) * 100f : 0f,
            _ => value
        };

        /// <summary>
        /// Inverse of ToDisplay with no clamping, so callers clamp afterwards: with Min 0.5 and Max
        /// 2, an input of 50 gives 0.5 + 1.5 * 0.5 = 1.25.
        /// </summary>
        public float FromDisplay(float display) => Scale switch
        {
            SettingsNumberScale.Percent => display / 100f,
            SettingsNumberScale.NormalizedPercent => Min + (Max - Min) * display / 100f,
            _ => display
        };

        /// <summary>
        /// Rounds a value to what the display can show, so a Percent value of 0.1234 shows as 12
        /// and is stored as 0.12; NaN and infinities fall back to Min.
        /// </summary>
        public float Snap(float value)
        {
            if (float.IsNaN(value) || float.IsInfinity(value)) return Min;
            float shown = (float)Math.Round(
                ToDisplay(Clamp(value)), Decimals, MidpointRounding.AwayFromZero);
            // The second clamp is required because rounding can leave the range: with Percent and
            // Min 0.004, a value of 0.004 shows as 0.4, rounds to 0 and becomes 0, which is then
            // clamped back to 0.004.
            return Clamp(FromDisplay(shown));
        }

        /// <summary>
        /// Produces the same rounded number as Snap, as text with invariant culture so the decimal
        /// point is always '.'.
        /// </summary>
        public string Format(float value)
        {
            double shown = Math.Round(
                ToDisplay(Clamp(value)), Decimals, MidpointRounding.AwayFromZero);
            return shown.ToString(Decimals == 0 ? "0" : "0.00",
                CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// On success, value is the clamped stored value; on failure, value is 0 and false is
        /// returned for blank text, NaN or infinity, or text that invariant parsing rejects.
        /// </summary>
        public bool TryParse(string text, out float value)
        {
            value = 0f;
            if (string.IsNullOrWhiteSpace(text)) return false;
            // A comma is read as the decimal point, so "12,5" parses as 12.5. Only a leading sign
            // and a decimal point are allowed, so thousands separators and exponents fail.
            if (!double.TryParse(text.Trim().Replace(',', '.'),
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, out double shown) ||
                double.IsNaN(shown) || double.IsInfinity(shown)) return false;
            // Input rounds like the display does: with Percent, 12.5 becomes 13 (away from zero)
            // and is stored as 0.13.
            shown = Math.Round(shown, Decimals, MidpointRounding.AwayFromZero);
            double lowerDisplay = ToDisplay(Min), upperDisplay = ToDisplay(Max);
            // Clamping happens in display units against the ordered bounds, so "150" on a 0..1
            // Percent range becomes 100 and then 1.0.
            shown = Math.Max(Math.Min(lowerDisplay, upperDisplay),
                Math.Min(Math.Max(lowerDisplay, upperDisplay), shown));
            // The final clamp absorbs float error from converting back from display units.
            value = Clamp(FromDisplay((float)shown));
            return true;
        }

        private float Clamp(float value) => Math.Max(Min, Math.Min(Max, value));
    }

    /// <summary>
    /// Visual primitives for the settings book.
    /// </summary>
    internal sealed class SettingsUi
    {
        /// <summary>
        /// Popup that CloseChoice and CancelChoice act on; while it is null, CancelChoice closes
        /// nothing.
        /// </summary>
        internal SettingsChoicePopup OpenChoice;
        /// <summary>
        /// Frame of the last cancel that closed a popup; it starts at -1 so no real frame matches
        /// before the first cancel.
        /// </summary>
        private int choiceCancelledFrame = -1;
        public const float NumberFieldWidth = 120f;

        public void CloseChoice() => OpenChoice?.Close();
        /// <summary>
        /// Returns true when it closes an open popup, and also for any later call in that same
        /// frame. Several cancel handlers running in one frame can therefore all see the cancel as
        /// already consumed.
        /// </summary>
        public bool CancelChoice()
        {
            if (OpenChoice != null)
            {
                choiceCancelledFrame = Time.frameCount;
                CloseChoice();
                return true;
            }
            return choiceCancelledFrame == Time.frameCount;
        }

        // ---- primitives ---------------------------------------------------

        public SettingsUi() { }

        public static readonly Color Ink = JourneyTheme.Ink;
        public static readonly Color Muted = JourneyTheme.Muted;
        public static readonly Color Gold = JourneyTheme.Gold;

        /// <summary>
        /// Adds the theme's paper graphic to the rect and returns it for use as a target graphic.
        /// </summary>
        public static Graphic Paper(RectTransform rect) =>
            JourneyTheme.Paper(rect, true);

        /// <summary>
        /// Zero offsets make the rect cover exactly its anchor box, given as fractions of the
        /// parent.
        /// </summary>
        public static void Place(RectTransform rect, Vector2 min, Vector2 max)
        {
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
        }

        /// <summary>
        /// Every element gets its own GameObject on layer 5, Unity's built-in UI layer. Passing
        /// false to SetParent keeps local values instead of preserving the world position.
        /// </summary>
        public RectTransform Rect(string name, Transform parent)
        {
            RectTransform rect = new GameObject(
                name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.gameObject.layer = 5;
            rect.SetParent(parent, false);
            return rect;
        }

        /// <summary>
        /// Stretches to the parent with the same inset on every side: an inset of 4 leaves 4 units
        /// free at each edge.
        /// </summary>
        public static void Fill(RectTransform rect, float inset = 0f)
        {
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.one * inset;
            rect.offsetMax = -Vector2.one * inset;
        }

        public static Image Background(RectTransform rect, Color color)
        {
            Image image = rect.gameObject.AddComponent<Image>();
            image.color = color;
            return image;
        }

        /// <summary>
        /// Draws four 2-unit strips in 75% ink along the cell's edges. ignoreLayout keeps a layout
        /// group on the cell from positioning them, and turning off raycasts lets clicks pass
        /// through to the cell.
        /// </summary>
        public void CellBorder(RectTransform cell)
        {
            void Edge(string name, Vector2 min, Vector2 max, Vector2 insetMin, Vector2 insetMax)
            {
                RectTransform border = Rect("Border " + name, cell);
                Place(border, min, max);
                border.offsetMin = insetMin;
                border.offsetMax = insetMax;
                border.gameObject.AddComponent<LayoutElement>()
                    .ignoreLayout = true;
                Color color = Ink;
                color.a = 0.75f;
                Background(border, color).raycastTarget = false;
            }
            // Each strip is anchored to one edge and given 2 units of thickness through its
            // offsets; the top strip reaches 2 units down from the top edge.
            Edge("Top", Vector2.up, Vector2.one, new Vector2(0f, -2f), Vector2.zero);
            Edge("Bottom", Vector2.zero, Vector2.right, Vector2.zero, new Vector2(0f, 2f));
            Edge("Left", Vector2.zero, Vector2.up, Vector2.zero, new Vector2(2f, 0f));
            Edge("Right", Vector2.right, Vector2.one, new Vector2(-2f, 0f), Vector2.zero);
        }

        /// <summary>
        /// The GameObject is named after the initial text. Rich text is off so tags in values show
        /// literally, and long text ends in an ellipsis instead of overflowing.
        /// </summary>
        public TMP_Text Text(Transform parent, string value, int size = 22)
        {
            TextMeshProUGUI text =
                Rect(value, parent).gameObject.AddComponent<TextMeshProUGUI>();
            JourneyTypography.Apply(text, size, false);
            text.richText = false;
            text.text = value;
            text.color = Ink;
            text.alignment = TextAlignmentOptions.Left | TextAlignmentOptions.Midline;
            text.raycastTarget = false;
            text.overflowMode = TextOverflowModes.Ellipsis;
            return text;
        }

        /// <summary>
        /// Reuses an existing LayoutElement or adds one. Height is fixed by equal min and preferred
        /// values, and a negative width leaves width untouched. flexibleWidth is always written, so
        /// the default of 0 also removes an earlier stretch.
        /// </summary>
        public static void Size(Component item, float height,
            float width = -1f, float flexibleWidth = 0f)
        {
            if (!item.TryGetComponent(out LayoutElement layout))
                layout = item.gameObject.AddComponent<LayoutElement>();
            layout.minHeight = layout.preferredHeight = height;
            if (width >= 0f) layout.minWidth = layout.preferredWidth = width;
            layout.flexibleWidth = flexibleWidth;
        }

        /// <summary>
        /// Children fill the column's width but keep their own preferred height, 8 units apart.
        /// </summary>
        public RectTransform Column(Transform parent, string name, int padding = 0)
        {
            RectTransform rect = Rect(name, parent);
            VerticalLayoutGroup layout =
                rect.gameObject.AddComponent<VerticalLayoutGroup>();
            layout.padding = new RectOffset(padding, padding, padding, padding);
            layout.spacing = 8f;
            layout.childControlWidth = layout.childControlHeight = true;
            layout.childForceExpandWidth = true;
            layout.childForceExpandHeight = false;
            return rect;
        }

        /// <summary>
        /// Fixed-height row whose children fill its height, with widths coming from their own
        /// LayoutElements.
        /// </summary>
        public RectTransform Row(Transform parent, string name, float height = 72f)
        {
            RectTransform rect = Rect(name, parent);
            Size(rect, height);
            HorizontalLayoutGroup layout =
                rect.gameObject.AddComponent<HorizontalLayoutGroup>();
            layout.spacing = 8f;
            layout.childControlWidth = layout.childControlHeight = true;
            layout.childForceExpandWidth = false;
            layout.childForceExpandHeight = true;
            return rect;
        }

        /// <summary>
        /// A negative width makes the button flexible (flexibleWidth 1) so it shares the leftover
        /// row width; a width of 0 or more fixes it without flex. Navigation is off so keyboard or
        /// gamepad focus does not move onto it.
        /// </summary>
        public Button Button(Transform parent, string caption, UnityAction click,
            float width = -1f)
        {
            RectTransform rect = Rect(caption, parent);
            Graphic paper = Paper(rect);
            Button button = rect.gameObject.AddComponent<Button>();
            button.targetGraphic = paper;
            JourneyTheme.Button(button, paper, false);
            button.navigation = new Navigation { mode = Navigation.Mode.None };
            button.onClick.AddListener(click);
            Size(rect, 56f, width, width < 0f ? 1f : 0f);
            TMP_Text text = Text(rect, caption);
            text.alignment = TextAlignmentOptions.Center;
            JourneyTypography.SingleLine(text, 24f, FontWeight.Medium, false);
            JourneyLayout.Inset(text.rectTransform, 16f, 8f);
            // The single-glyph arrow captions get a further Inset call of 8 by 8.
            if (caption is "‹" or "›")
                JourneyLayout.Inset(text.rectTransform, 8f, 8f);
            return button;
        }

        /// <summary>
        /// Returns the content column, which callers fill with rows. It is top-anchored and grows
        /// through its ContentSizeFitter, while the ScrollRect scrolls it vertically inside a
        /// masked viewport.
        /// </summary>
        public RectTransform Scroll(Transform parent)
        {
            RectTransform outer = Rect("Scrollable settings", parent);
            outer.gameObject.AddComponent<LayoutElement>().flexibleHeight = 1f;
            ScrollRect scroll = outer.gameObject.AddComponent<ScrollRect>();

            RectTransform viewport = Rect("Viewport", outer);
            Place(viewport, Vector2.zero, new Vector2(0.98f, 1f));
            // A clear Image still receives raycasts, so drags and wheel scrolling register over
            // empty parts of the viewport.
            Background(viewport, Color.clear);
            viewport.gameObject.AddComponent<RectMask2D>();
            RectTransform content = Column(viewport, "Content", 4);
            content.anchorMin = new Vector2(0f, 1f);
            content.anchorMax = Vector2.one;
            content.pivot = new Vector2(0.5f, 1f);
            // Top edge anchored and stretched across, with zero sizeDelta so the width equals the
            // viewport's and the height comes only from the fitter.
            content.sizeDelta = Vector2.zero;
            content.gameObject.AddComponent<ContentSizeFitter>().verticalFit =
                ContentSizeFitter.FitMode.PreferredSize;

            scroll.viewport = viewport;
            scroll.content = content;
            scroll.horizontal = false;
            scroll.movementType = ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 30f;

            RectTransform rail = Rect("Scroll rail", outer);
            // The rail takes the rightmost 0.8% of the width, beside the viewport's 98%.
            Place(rail, new Vector2(0.992f, 0f), Vector2.one);
            Background(rail, new Color32(194, 185, 157, 130));
            RectTransform handle = Rect("Handle", rail);
            Fill(handle);
            Image handleImage = Background(handle, new Color32(99, 139, 136, 255));
            Scrollbar scrollbar = rail.gameObject.AddComponent<Scrollbar>();
            scrollbar.handleRect = handle;
            scrollbar.targetGraphic = handleImage;
            scrollbar.direction = Scrollbar.Direction.BottomToTop;
            JourneyTheme.Scroll(scroll, scrollbar);
            return content;
        }

        /// <summary>
        /// Lays out caption (208 wide), a flexible slider and a 120-wide number field in one row.
        /// The field is not wired to the slider here; linking the two is left to the caller.
        /// </summary>
        public (Slider Slider, TMP_InputField Field) Slider(
            Transform parent, string caption, float min, float max,
            UnityAction<float> changed)
        {
            RectTransform row = Row(parent, caption);
            Size(Text(row, caption), 56f, 208f);
            RectTransform sliderRect = Rect("Slider", row);
            Size(sliderRect, 56f, -1f, 1f);
            Slider slider = sliderRect.gameObject.AddComponent<Slider>();
            slider.navigation = new Navigation { mode = Navigation.Mode.None };

            RectTransform track = Rect("Track", sliderRect);
            // The track covers the middle 22% of the slider's height.
            Place(track, new Vector2(0f, 0.39f), new Vector2(1f, 0.61f));
            Graphic rail = HudPlate.Rounded(track, "Rail",
                JourneyTheme.Rail, 12f, 0f);
            // A raycastable rail lets presses on the track reach the Slider on the parent object.
            rail.raycastTarget = true;
            RectTransform live = Rect("Fill", track);
            Fill(live);
            HudPlate.Rounded(live, "Progress", JourneyTheme.Teal, 12f, 0f);
            slider.fillRect = live;
            RectTransform area = Rect("Handle area", sliderRect);
            Place(area, new Vector2(0f, 0.24f), new Vector2(1f, 0.76f));
            area.offsetMin = new Vector2(15f, 0f);
            // Insetting the handle area by 15 units, half the 30-unit handle, keeps the thumb
            // inside the track at both ends.
            area.offsetMax = new Vector2(-15f, 0f);
            RectTransform handle = Rect("Handle", area);
            handle.sizeDelta = new Vector2(30f, 0f);
            RoundedGradientGraphic thumb = HudPlate.Add(handle, "Thumb",
                new Color32(255, 252, 242, 255), new Color32(210, 198, 173, 255),
                7f);
            thumb.raycastTarget = true;
            slider.handleRect = handle;
            slider.targetGraphic = thumb;
            // Min and max are set before the listener is added, so any value change they cause
            // while building does not call changed.
            slider.minValue = min;
            slider.maxValue = max;
            TMP_InputField field = NumberField(row);
            slider.onValueChanged.AddListener(changed);
            return (slider, field);
        }

        /// <summary>
        /// Editable box 120 wide, masked to an inset viewport. Its 8-character limit fits text such
        /// as "-1234.56".
        /// </summary>
        public TMP_InputField NumberField(Transform parent)
        {
            RectTransform editable = Rect("Value", parent);
            Size(editable, 56f, NumberFieldWidth);
            RectTransform viewport = Rect("Viewport", editable);
            Fill(viewport);
            JourneyLayout.Inset(viewport, 12f, 8f);
            viewport.gameObject.AddComponent<RectMask2D>();
            TMP_Text text = Text(viewport, "", 22);
            text.name = "Text"; Fill(text.rectTransform);
            TMP_InputField input = editable.gameObject.AddComponent<TMP_InputField>();
            input.textViewport = viewport;
            input.textComponent = text;
            input.lineType = TMP_InputField.LineType.SingleLine;
            input.richText = false;
            input.characterLimit = 8;
            input.navigation = new Navigation { mode = Navigation.Mode.None };
            JourneyTheme.Input(input);
            // Set after the theme call, so centered alignment is the final value whatever that
            // call applied.
            text.alignment = TextAlignmentOptions.Center;
            return input;
        }

        /// <summary>
        /// Builds a caption plus a paper strip holding ‹ value ›. The arrows close any open popup
        /// and then call step with -1 or +1, while clicking the value opens a popup built from the
        /// options, selected and pick delegates. The value label is returned empty for the caller
        /// to fill.
        /// </summary>
        public TMP_Text Choice(Transform parent, string caption,
            UnityAction<int> step, Func<IReadOnlyList<string>> options,
            Func<int> selected, UnityAction<int> pick)
        {
            RectTransform row = Row(parent, caption);
            Size(Text(row, caption), 56f, 208f);
            RectTransform choice = Row(row, "Choice", 56f);
            Size(choice, 56f, -1f, 1f);
            Paper(choice);
            void Arrow(string text, int direction)
            {
                Button button = Button(choice, text,
                    () => { CloseChoice(); step(direction); }, 42f);
                // The arrow buttons show only their glyph; a clear graphic still takes clicks.
                button.targetGraphic.color = Color.clear;
                button.GetComponentInChildren<TMP_Text>().fontSize = 36f;
            }
            Arrow("‹", -1);
            RectTransform value = Rect("Value", choice);
            Size(value, 56f, -1f, 1f);
            Image paper = Background(value, Color.clear);
            Button valueButton = value.gameObject.AddComponent<Button>();
            valueButton.targetGraphic = paper;
            valueButton.navigation = new Navigation
                { mode = Navigation.Mode.None };
            SettingsChoicePopup popup = value.gameObject.AddComponent<
                SettingsChoicePopup>();
            popup.Build(this, choice, valueButton, options, selected, pick);
            valueButton.onClick.AddListener(popup.Open);
            TMP_Text text = Text(value, "");
            Fill(text.rectTransform);
            JourneyTypography.SingleLine(text, 22f, FontWeight.Regular, false);
            text.alignment = TextAlignmentOptions.Center;
            Arrow("›", 1);
            return text;
        }

        /// <summary>
        /// Two flexible buttons captioned on and off that share the row after the caption; both are
        /// returned so the caller can mark the current state.
        /// </summary>
        public (Button On, Button Off) TogglePair(
            Transform parent, string caption, UnityAction<bool> changed)
        {
            RectTransform row = Row(parent, caption);
            Size(Text(row, caption), 56f, 208f);
            Button on = Button(row, "켜짐", () => changed(true));
            Button off = Button(row, "꺼짐", () => changed(false));
            return (on, off);
        }
    }

    /// <summary>
    /// Draws its texture on a 3x3 vertex grid in which only the left and bottom bands are remapped.
    /// </summary>
    public sealed class ShopNotebookBackdrop : RawImage
    {
        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            Rect r = GetPixelAdjustedRect();
            // The texture's first 7% of width is drawn between 5.5% and 7% of the rect, and its
            // first 4% of height between 2.8% and 4%. The rest maps one to one. For a rect 1000
            // wide, the strip lands in x 55..70 and nothing is drawn left of 55.
            float[] docU = { 0.000f, 0.070f, 1.000f };
            float[] screenU = { 0.055f, 0.070f, 1.000f };
            float[] docV = { 0.000f, 0.040f, 1.000f };
            float[] screenV = { 0.028f, 0.040f, 1.000f };
            for (int row = 0; row < 3; row++)
            for (int col = 0; col < 3; col++)
            {
                mesh.AddVert(
                    new Vector3(r.xMin + screenU[col] * r.width,
                                r.yMin + screenV[row] * r.height),
                    color,
                    new Vector2(uvRect.x + docU[col] * uvRect.width,
                                uvRect.y + docV[row] * uvRect.height));
            }
            for (int row = 0; row < 2; row++)
            for (int col = 0; col < 2; col++)
            {
                // Vertices are stored row by row, so bl + 3 is the vertex above, bl + 4
                // above-right and bl + 1 to the right; each grid cell becomes two triangles.
                int bl = row * 3 + col;
                mesh.AddTriangle(bl, bl + 3, bl + 4);
                mesh.AddTriangle(bl, bl + 4, bl + 1);
            }
        }
    }

    /// <summary>
    /// Draws shapes in unit coordinates (0..1 across the rect) with tints passed in per shape.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class ShopOrnamentGraphic : MaskableGraphic
    {
        public enum Shape { Acorn, CheckCorner, Rotate, GroundShadow }

        [SerializeField] private Shape kind;

        /// <summary>
        /// Marking the vertices dirty makes the new shape draw at the next rebuild.
        /// </summary>
        public Shape Kind { get => kind; set { kind = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            switch (kind)
            {
                case Shape.Acorn:
                    DrawAcorn(mesh);
                    break;
                case Shape.CheckCorner:
                    // Gold quarter-disk fan centered on the top-right corner with radius 1,
                    // running from the top-left corner to the bottom-right. Each new rim point
                    // forms a triangle with the previous one.
                    int centerId = mesh.currentVertCount;
                    Vertex(mesh, Vector2.one, SettingsUi.Gold);
                    for (int i = 0; i <= 24; i++)
                    {
                        float angle = (180f + i * 90f / 24f) *
                            Mathf.Deg2Rad;
                        Vertex(mesh, Vector2.one +
                            new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)),
                            SettingsUi.Gold);
                        if (i > 0) mesh.AddTriangle(centerId, centerId + i, centerId + i + 1);
                    }
                    // Two ink strokes over the disk form a check mark.
                    Line(mesh, new Vector2(0.53f, 0.66f), new Vector2(0.66f, 0.53f),
                        0.075f, SettingsUi.Ink);
                    Line(mesh, new Vector2(0.66f, 0.53f), new Vector2(0.88f, 0.78f),
                        0.075f, SettingsUi.Ink);
                    break;
                case Shape.GroundShadow:
                    // No hard ellipse edge: stack shrinking translucent bands.
                    for (int band = 0; band < 10; band++)
                    {
                        // Each band adds 1.6% opacity, and the bands shrink from radii 0.5 by 0.48
                        // down to 0.176 by 0.174. The center, covered ten times, reaches about 15%
                        // while the outer edge stays at 1.6%.
                        Ellipse(mesh, new Vector2(0.5f, 0.5f),
                            new Vector2(0.5f - band * 0.036f, 0.48f - band * 0.034f),
                            new Color(0.15f, 0.17f, 0.10f, 0.016f));
                    }
                    break;
                // Rotate and any unlisted value draw here: 28 ten-degree strokes form a 280° arc
                // of radius 0.32 from 25° to 305°, leaving the gap on the right. A triangle
                // arrowhead sits at the 25° end.
                default:
                    for (int i = 0; i < 28; i++)
                    {
                        float start = (25f + i * 10f) * Mathf.Deg2Rad;
                        float stop = start + 10f * Mathf.Deg2Rad;
                        Line(mesh,
                            new Vector2(0.5f + Mathf.Cos(start) * 0.32f,
                                        0.5f + Mathf.Sin(start) * 0.32f),
                            new Vector2(0.5f + Mathf.Cos(stop) * 0.32f,
                                        0.5f + Mathf.Sin(stop) * 0.32f),
                            0.075f, SettingsUi.Muted);
                    }
                    Polygon(mesh, new[] {
                        new Vector2(0.82f, 0.84f), new Vector2(0.84f, 0.53f), new Vector2(0.54f, 0.7f)
                    }, SettingsUi.Muted);
                    break;
            }
        }

        /// <summary>
        /// Maps a unit point into the rect; UV is always zero, so only the vertex tint gives the
        /// color.
        /// </summary>
        private void Vertex(VertexHelper mesh, Vector2 p, Color tint)
        {
            Rect r = rectTransform.rect;
            mesh.AddVert(new Vector3(r.xMin + p.x * r.width, r.yMin + p.y * r.height),
                tint, Vector2.zero);
        }

        /// <summary>
        /// Fan of 48 segments. The rim point at i = 48 repeats the first one to close the outline,
        /// giving 50 vertices per ellipse.
        /// </summary>
        private void Ellipse(VertexHelper mesh, Vector2 center, Vector2 radius, Color tint)
        {
            int start = mesh.currentVertCount;
            Vertex(mesh, center, tint);
            for (int i = 0; i <= 48; i++)
            {
                float angle = i * Mathf.PI * 2f / 48f;
                Vertex(mesh, center + new Vector2(Mathf.Cos(angle) * radius.x,
                    Mathf.Sin(angle) * radius.y), tint);
                if (i > 0) mesh.AddTriangle(start, start + i, start + i + 1);
            }
        }

        /// <summary>
        /// Turns a segment into a quad of the given width centered on it. Equal endpoints normalize
        /// to a zero direction and give a zero-width quad.
        /// </summary>
        private void Line(VertexHelper mesh, Vector2 a, Vector2 b, float width, Color tint)
        {
            Vector2 direction = (b - a).normalized;
            Vector2 normal = new Vector2(-direction.y, direction.x) * width * 0.5f;
            Polygon(mesh, new[] { a + normal, a - normal, b - normal, b + normal }, tint);
        }

        /// <summary>
        /// Fans triangles from the first point, so only convex outlines fill correctly.
        /// </summary>
        private void Polygon(VertexHelper mesh, Vector2[] points, Color tint)
        {
            int start = mesh.currentVertCount;
            foreach (Vector2 point in points) Vertex(mesh, point, tint);
            for (int i = 1; i < points.Length - 1; i++) mesh.AddTriangle(start, start + i, start + i + 1);
        }

        // Authored as shapes, not bitmaps: ellipses/quads with flat tints.
        private void DrawAcorn(VertexHelper mesh)
        {
            // Later shapes draw over earlier ones: stem stroke, dark body outline, body fill,
            // highlight, then cap outline, cap face, rim outline, rim fill, and finally four
            // slanted hatch strokes across the cap.
            Color stem = new Color32(92, 57, 35, 255);
            Color face = new Color32(165, 116, 67, 255);
            Line(mesh, new Vector2(0.52f, 0.79f), new Vector2(0.60f, 0.98f), 0.085f, stem);
            Ellipse(mesh, new Vector2(0.49f, 0.43f), new Vector2(0.32f, 0.39f), stem);
            Ellipse(mesh, new Vector2(0.49f, 0.43f), new Vector2(0.265f, 0.335f),
                new Color32(218, 155, 63, 255));
            Ellipse(mesh, new Vector2(0.40f, 0.45f), new Vector2(0.12f, 0.24f),
                new Color32(239, 186, 93, 255));
            Ellipse(mesh, new Vector2(0.49f, 0.70f), new Vector2(0.385f, 0.245f), stem);
            Ellipse(mesh, new Vector2(0.49f, 0.71f), new Vector2(0.325f, 0.185f), face);
            Ellipse(mesh, new Vector2(0.49f, 0.615f), new Vector2(0.315f, 0.100f), stem);
            Ellipse(mesh, new Vector2(0.49f, 0.600f), new Vector2(0.267f, 0.069f),
                new Color32(221, 160, 74, 255));
            for (int i = 0; i < 4; i++)
            {
                Line(mesh,
                    new Vector2(0.26f + i * 0.125f, 0.77f),
                    new Vector2(0.32f + i * 0.125f, 0.69f),
                    0.025f, new Color32(113, 75, 44, 255));
            }
        }
    }
}
