using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Notebook palette and surfaces: cream paper, dark teal ink, olive rules and a gold accent.
    /// </summary>
    public static class JourneyTheme
    {
        public static readonly Color Ink      = new Color32(0x10, 0x39, 0x3e, 0xff);
        public static readonly Color Muted    = new Color32(0x6d, 0x7e, 0x75, 0xff);
        public static readonly Color Gold     = new Color32(0xff, 0xea, 0xac, 0xff);
        public static readonly Color Cream    = new Color32(0xff, 0xfc, 0xf2, 0xff);
        public static readonly Color Danger   = new Color32(0x8f, 0x30, 0x36, 0xff);
        public static readonly Color Teal     = new Color32(0x44, 0x97, 0x96, 0xff);
        public static readonly Color Rule     = new Color32(0x9b, 0x9e, 0x84, 0x5a);
        public static readonly Color Rail     = new Color32(0xda, 0xd3, 0xbc, 0xff);
        public static readonly Color Shade    = new Color(0.015f, 0.035f, 0.025f, 0.58f);

        /// <summary>
        /// Built on the first Notebook call and reused after that. It stays null while the texture
        /// is missing, so each later call tries the load again.
        /// </summary>
        private static Sprite notebook;

        /// <summary>The notebook-paper texture as a raw image on the component; the wide
        /// variant uses the shop backdrop.</summary>
        public static RawImage NotebookTexture(RectTransform rect, bool wide = false)
        {
            // The ternary needs one common type, so both branches come back as a RawImage and get
            // the same setup.
            if (!rect.TryGetComponent(out RawImage raw))
                raw = wide ? rect.gameObject.AddComponent<ShopNotebookBackdrop>()
                           : rect.gameObject.AddComponent<RawImage>();
            // Loads the texture on every call. If the resource is missing, the texture is null and
            // the image draws untextured.
            raw.texture = Resources.Load<Texture2D>("UI/HostNotebookPaper");
            // The backdrop is decoration only, so it must not take clicks meant for the controls
            // above it.
            raw.raycastTarget = false;
            return raw;
        }

        /// <summary>The crown graphic, inked dark teal.</summary>
        public static void Crown(RectTransform rect)
        {
            if (!rect.TryGetComponent(out NotebookCrownGraphic crown))
                crown = rect.gameObject.AddComponent<NotebookCrownGraphic>();
            crown.color = Ink;
            crown.raycastTarget = false;
        }

        /// <summary>A thin divider in the rule colour.</summary>
        public static void Divider(RectTransform rect)
        {
            if (!rect.TryGetComponent(out Image image)) image = rect.gameObject.AddComponent<Image>();
            image.color = Rule;
            image.raycastTarget = false;
        }

        /// <summary>Button colours: white wash, gold when primary, highlighted or selected; a
        /// pale gold when pressed and a faded grey when disabled.</summary>
        public static ColorBlock ButtonColors(bool primary = false)
        {
            // Starts from Unity's defaults so the colour multiplier stays at 1 and only the tints
            // below change.
            var c = ColorBlock.defaultColorBlock;
            // ColorTint multiplies these with the target graphic's colour, so white leaves the
            // paper exactly as painted.
            c.normalColor = primary ? Gold : Color.white;
            c.highlightedColor = c.selectedColor = Gold;
            c.pressedColor = new Color32(0xe1, 0xcc, 0x95, 0xff);
            c.disabledColor = new Color32(0xc9, 0xc9, 0xbb, 0xd2);
            c.fadeDuration = 0.08f;
            return c;
        }

        public static void Button(Selectable control, Graphic surface, bool primary = false)
        {
            control.targetGraphic = surface;
            control.transition = Selectable.Transition.ColorTint;
            control.colors = ButtonColors(primary);
        }

        /// <summary>Paint the notebook texture (Resources/UI/HostNotebookPaper) onto a
        /// component as a sliced sprite. <paramref name="primary"/> tints it gold for the
        /// highlighted choice.</summary>
        public static Image Notebook(RectTransform rect, bool primary = false)
        {
            if (notebook == null)
            {
                var tex = Resources.Load<Texture2D>("UI/HostNotebookPaper");
                // The border vector runs left, bottom, right, top. For example, a 1000x800 texture
                // gives 120, 80, 90 and 80 px.
                if (tex != null)
                {
                    // Nine-sliced from the texture's own pen rules, so every rectangle's rules
                    // stay on the page's drawn border whatever its size.
                    notebook = Sprite.Create(
                        tex,
                        new Rect(0, 0, tex.width, tex.height),
                        new Vector2(0.5f, 0.5f),
                        100f,
                        0,
                        SpriteMeshType.FullRect,
                        new Vector4(tex.width * 0.12f, tex.height * 0.10f,
                                    tex.width * 0.09f, tex.height * 0.10f));
                }
            }

            // Reuses an existing Image, so styling the same rect twice never stacks images.
            if (!rect.TryGetComponent(out Image image)) image = rect.gameObject.AddComponent<Image>();
            image.enabled = true;
            image.sprite = notebook;
            image.type = Image.Type.Sliced;
            // Scale the slice corners down so the page's border stays thin on small rectangles.
            image.pixelsPerUnitMultiplier = 3.5f;
            image.color = primary ? Gold : Color.white;
            return image;
        }
        /// <summary>A shared paper sheet placed behind the rect's contents; the rect's own
        /// image is switched off.</summary>
        public static Graphic Paper(RectTransform rect, bool interactive = true)
        {
            // The rect's image is switched off rather than removed, so it can still serve as a
            // surface or raycast target.
            var image = rect.GetComponent<Image>();
            if (image != null)
            {
                image.enabled = false;
            }

            // Looking the sheet up by name means repeated calls reuse one sheet instead of adding
            // another.
            var paper = rect.Find("Shared paper") as RectTransform;
            if (paper == null)
            {
                paper = JourneyUi.Rect(rect, "Shared paper", Vector2.zero, Vector2.one);
            }
            // As first sibling, the sheet draws behind every child of the rect.
            paper.SetAsFirstSibling();
            if (!paper.TryGetComponent(out LayoutElement layout)) layout = paper.gameObject.AddComponent<LayoutElement>();
            layout.ignoreLayout = true;
            if (!paper.TryGetComponent(out HostModePaperGraphic graphic))
                graphic = paper.gameObject.AddComponent<HostModePaperGraphic>();
            graphic.color = new Color(1.08f, 1.08f, 1.06f, 1f);
            // Buttons use this sheet as their tint target, so it must catch the pointer when
            // interactive.
            graphic.raycastTarget = interactive;
            if (!paper.TryGetComponent(out Shadow shadow)) shadow = paper.gameObject.AddComponent<Shadow>();
            shadow.effectColor = new Color(0.16f, 0.18f, 0.12f, 0.16f);
            // Drops the shadow 3 px straight down.
            shadow.effectDistance = new Vector2(0f, -3f);
            return graphic;
        }

        /// <summary>Style a text field as cream paper with ink text, a muted placeholder and a
        /// teal selection, and attach the input composition helper.</summary>
        public static void Input(TMP_InputField field)
        {
            if (field == null)
            {
                return;
            }
            // Adds at most one composition helper per field.
            if (field.GetComponent<JourneyInputComposition>() == null)
            {
                field.gameObject.AddComponent<JourneyInputComposition>();
            }
            if (!field.TryGetComponent(out Image image)) image = field.gameObject.AddComponent<Image>();
            image.enabled = true;
            image.color = Cream;
            // Button resets every tint, so the paler selected colour must be set after it.
            Button(field, image);
            var colors = field.colors;
            colors.selectedColor = new Color32(0xff, 0xf2, 0xcd, 0xff);
            field.colors = colors;
            // The field must already have a text component; a null one fails here.
            field.textComponent.color = Ink;
            JourneyTypography.Input(field.textComponent);
            if (field.placeholder is TMP_Text placeholder)
            {
                placeholder.color = Muted;
                JourneyTypography.SingleLine(placeholder, JourneyTypography.Body, FontWeight.Regular);
            }
            field.customCaretColor = true;
            field.caretColor = Ink;
            field.selectionColor = new Color(0.27f, 0.59f, 0.59f, 0.25f);
            // Plain text only, so typed tags are never rendered as markup.
            field.richText = false;
        }

        /// <summary>Teal thumb on a pale rail for long vertical lists.</summary>
        public static void Scroll(ScrollRect scroll, Scrollbar scrollbar)
        {
            // These scroll settings apply even when no scrollbar is passed in.
            scroll.horizontal = false;
            scroll.movementType = ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 30f;
            scroll.verticalScrollbar = scrollbar;
            scroll.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
            // Without a scrollbar, only the scroll view is styled.
            if (scrollbar == null)
            {
                return;
            }
            scrollbar.direction = Scrollbar.Direction.BottomToTop;
            if (scrollbar.TryGetComponent(out Image rail))
            {
                rail.color = Rail;
            }
            if (scrollbar.targetGraphic != null)
            {
                scrollbar.targetGraphic.color = Teal;
            }
            var colors = ColorBlock.defaultColorBlock;
            // A multiplier above 1 brightens the teal thumb on hover or focus, because ColorTint
            // multiplies it with the graphic's colour.
            var lift = new Color(1.10f, 1.10f, 1.10f);
            colors.selectedColor = colors.highlightedColor = lift;
            colors.pressedColor = new Color(0.8f, 0.8f, 0.8f);
            scrollbar.colors = colors;
        }
    }
}
