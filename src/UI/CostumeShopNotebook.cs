/*
 * Restyles an existing costume shop panel into a notebook-page layout, then keeps each tile's and
 * each tab's look in step with shop state. Apply works on the panel's "Workshop" child: it
 * re-anchors named children, adds rules and ornaments, and rebuilds the catalogue scroll area
 * around the supplied tile template. StyleTile layers paper, outline, artwork and ornament
 * children onto that template. BindArtwork, Selection and Category then find those children by the
 * names StyleTile and Button give them, so renaming any of them breaks the lookups. The private
 * helpers share one pattern: anchor a child between two normalized corners of its parent, then
 * style it.
 */
namespace CallaDex.UI
{
    internal static class CostumeShopNotebook
    {
        public static void Apply(CostumeShopView view, UnityEngine.GameObject panel, CostumeShopItemRow template)
        {
            // A null panel, a missing "Workshop" child, or a child without a RectTransform all
            // leave work null, and the method returns on the next line.
            UnityEngine.RectTransform work = panel != null
                ? panel.transform.Find("Workshop") as UnityEngine.RectTransform : null;
            // "Notebook paper" is created further down, so finding it means the panel was already
            // converted; returning here stops a second call from stacking duplicate rules,
            // ornaments and grids.
            if (work == null || work.Find("Notebook paper") != null) return;

            // The view must carry a Canvas, because its sortingOrder is read directly with no null
            // check.
            JourneyUi.Canvas(view.gameObject, view.GetComponent<UnityEngine.Canvas>().sortingOrder);
            if (panel.TryGetComponent<UnityEngine.UI.Image>(out var veil)) veil.color = JourneyTheme.Shade;

            // With the pivot and both anchors at the centre, sizeDelta is the real size, so the
            // workshop becomes a fixed 1560 by 970 box centred in the panel whatever anchors it
            // had before.
            work.pivot = work.anchorMin = work.anchorMax = new UnityEngine.Vector2(0.5f, 0.5f);
            work.anchoredPosition = UnityEngine.Vector2.zero;
            work.sizeDelta = new UnityEngine.Vector2(1560f, 970f);
            if (work.TryGetComponent<UnityEngine.UI.Image>(out var board)) board.enabled = false;

            var sheet = JourneyUi.Rect(work, "Notebook paper");
            // As first sibling the sheet draws behind every existing workshop child.
            sheet.SetAsFirstSibling();
            JourneyTheme.NotebookTexture(sheet, true);
            var crown = JourneyUi.Rect(work, "Crown",
                new UnityEngine.Vector2(0.487f, 0.938f), new UnityEngine.Vector2(0.513f, 0.977f));
            JourneyTheme.Crown(crown);

            // Passing true restyles inactive texts too, at a base size of 24. The Label and Button
            // calls below run afterwards and override size and alignment for specific children, so
            // this loop must stay first.
            foreach (var text in work.GetComponentsInChildren<TMPro.TMP_Text>(true)) StyleText(text, 24);
            Label(work, "Title", "꾸미기 상점",
                new UnityEngine.Vector2(0.30f, 0.865f), new UnityEngine.Vector2(0.70f, 0.929f),
                40, TMPro.TextAlignmentOptions.Center);
            // A null caption leaves the label's current text untouched; an empty string, as for
            // "Notice", clears it.
            Label(work, "Balance", null,
                new UnityEngine.Vector2(0.914f, 0.878f), new UnityEngine.Vector2(0.959f, 0.930f), 24,
                TMPro.TextAlignmentOptions.MidlineLeft);
            Ornament(work, "Balance acorn", ShopOrnamentGraphic.Shape.Acorn, new UnityEngine.Vector2(0.874f, 0.875f), new UnityEngine.Vector2(0.907f, 0.934f));
            Rule(work, "Header rule", new UnityEngine.Vector2(0.060f, 0.851f), new UnityEngine.Vector2(0.963f, 0.853f));
            Rule(work, "Page fold", new UnityEngine.Vector2(0.383f, 0.060f), new UnityEngine.Vector2(0.384f, 0.822f));
            Rule(work, "Footer rule", new UnityEngine.Vector2(0.405f, 0.132f), new UnityEngine.Vector2(0.960f, 0.134f));
            Rule(work, "Portrait rule", new UnityEngine.Vector2(0.065f, 0.132f), new UnityEngine.Vector2(0.358f, 0.134f));
            // Ornament appends the shadow as the last child. Giving it Character's current sibling
            // index moves it just before Character, so the shadow draws beneath the figure. A
            // "Character" child must exist here, because Find's result is used without a null
            // check.
            Ornament(work, "Portrait shadow", ShopOrnamentGraphic.Shape.GroundShadow, new UnityEngine.Vector2(0.100f, 0.252f), new UnityEngine.Vector2(0.338f, 0.285f)).transform.SetSiblingIndex(work.Find("Character").GetSiblingIndex());
            Place(work, "Character", new UnityEngine.Vector2(0.062f, 0.253f), new UnityEngine.Vector2(0.365f, 0.817f));
            // Hide the sample outfit so the preview never shows it.
            if (work.Find("Character/Outfit") is UnityEngine.RectTransform sampleOutfit) sampleOutfit.gameObject.SetActive(false);
            Label(work, "Drag hint", "드래그해서 돌려보기",
                new UnityEngine.Vector2(0.125f, 0.153f), new UnityEngine.Vector2(0.305f, 0.195f), 18,
                TMPro.TextAlignmentOptions.Center);
            // Label returns nothing, so the text is fetched again; this line needs a "Drag hint"
            // child with a TMP_Text.
            work.Find("Drag hint").GetComponent<TMPro.TMP_Text>().color = SettingsUi.Muted;
            Ornament(work, "Turn hint", ShopOrnamentGraphic.Shape.Rotate, new UnityEngine.Vector2(0.200f, 0.200f), new UnityEngine.Vector2(0.228f, 0.233f));
            Button(work, "Rotate left", "‹",
                new UnityEngine.Vector2(0.077f, 0.172f), new UnityEngine.Vector2(0.116f, 0.234f));
            Button(work, "Rotate right", "›",
                new UnityEngine.Vector2(0.307f, 0.172f), new UnityEngine.Vector2(0.346f, 0.234f));

            // Tabs step 0.185 across while each is 0.181 wide, leaving a 0.004 gap between them.
            // For index 2 the anchors run from x = 0.405 + 0.37 = 0.775 to 0.586 + 0.37 = 0.956.
            for (var index = 0; index < 3; index++)
            {
                Button(work, "Category " + index,
                    null, new UnityEngine.Vector2(0.405f + index * 0.185f, 0.762f), new UnityEngine.Vector2(0.586f + index * 0.185f, 0.828f));
                // The underline fills the bottom 4% of the tab's height, and Category recolors it
                // by the name "Tab underline".
                Rule(work.Find("Category " + index), "Tab underline",
                    new UnityEngine.Vector2(0f, 0f), new UnityEngine.Vector2(1f, 0.040f));
            }

            // A "Catalogue" child with a ScrollRect and a viewport is required, since neither is
            // null-checked.
            Place(work, "Catalogue", new UnityEngine.Vector2(0.401f, 0.170f), new UnityEngine.Vector2(0.959f, 0.748f));
            var scroll = work.Find("Catalogue").GetComponent<UnityEngine.UI.ScrollRect>();
            scroll.movementType = UnityEngine.UI.ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 35;
            scroll.viewport.GetComponent<UnityEngine.UI.Image>().color = UnityEngine.Color.clear;
            // The viewport stops at 0.977 of the scroll width, which keeps tiles clear of the rail
            // anchored at 0.992 to 1 below.
            SettingsUi.Place(scroll.viewport, UnityEngine.Vector2.zero, new UnityEngine.Vector2(0.977f, 1f));
            // The old content is saved before scroll.content is replaced, so it can be hidden
            // afterwards.
            var oldTemplate = scroll.content;
            var content = JourneyUi.Rect(scroll.viewport, "Product tiles", new UnityEngine.Vector2(0f, 1f), UnityEngine.Vector2.one);
            // Anchored to the top edge with a top pivot, the content grows downward as rows are
            // added, and scrolling starts at the first row.
            content.pivot = new UnityEngine.Vector2(0.5f, 1);
            content.sizeDelta = UnityEngine.Vector2.zero;
            var grid = content.gameObject.AddComponent<UnityEngine.UI.GridLayoutGroup>();
            grid.constraint = UnityEngine.UI.GridLayoutGroup.Constraint.FixedColumnCount;
            // The width for three columns is 3 × 268 + 2 × 16 + 8 + 8 = 852. For seven tiles
            // (three rows) the height is 3 × 264 + 2 × 16 + 16 = 840.
            grid.constraintCount = 3;
            grid.cellSize = new UnityEngine.Vector2(268, 264);
            grid.spacing = UnityEngine.Vector2.one * 16;
            grid.padding = new UnityEngine.RectOffset(8, 8, 8, 8);
            var fitter = content.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
            // The fitter sets the content height to the grid's preferred height, which is what
            // gives the ScrollRect a distance to scroll.
            fitter.verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
            // Keep the live tile as the template and hide the old content grid.
            template.transform.SetParent(content, false);
            // The template has already been moved out, so hiding the old content hides only what
            // it leaves behind.
            oldTemplate.gameObject.SetActive(false);
            // Without this, the ScrollRect would keep moving the hidden old content instead of the
            // new grid.
            scroll.content = content;
            var railRect = JourneyUi.Rect(scroll.transform, "Paper scroll rail", new UnityEngine.Vector2(0.992f, 0f), UnityEngine.Vector2.one);
            JourneyUi.Surface(railRect, new UnityEngine.Color32(194, 185, 157, 130));
            var handleRect = JourneyUi.Rect(railRect, "Handle");
            var handleGraphic = JourneyUi.Surface(handleRect, new UnityEngine.Color32(99, 139, 136, 255));
            var bar = railRect.gameObject.AddComponent<UnityEngine.UI.Scrollbar>();
            bar.handleRect = handleRect;
            bar.targetGraphic = handleGraphic;
            // With BottomToTop, a value of 1 puts the handle at the top.
            bar.direction = UnityEngine.UI.Scrollbar.Direction.BottomToTop;
            JourneyTheme.Scroll(scroll, bar);

            // StyleTile runs after the template sits in the grid and returns early when template
            // is null.
            StyleTile(template);
            Label(work, "Notice", "", new UnityEngine.Vector2(0.405f, 0.135f), new UnityEngine.Vector2(0.952f, 0.166f), 18,
                TMPro.TextAlignmentOptions.MidlineLeft);
            Label(work, "Cost", null,
                new UnityEngine.Vector2(0.709f, 0.047f), new UnityEngine.Vector2(0.755f, 0.120f), 28,
                TMPro.TextAlignmentOptions.MidlineLeft);
            Ornament(work, "Cost acorn", ShopOrnamentGraphic.Shape.Acorn, new UnityEngine.Vector2(0.672f, 0.052f), new UnityEngine.Vector2(0.706f, 0.114f));
            Button(work, "Reset", "착용 초기화",
                new UnityEngine.Vector2(0.130f, 0.051f), new UnityEngine.Vector2(0.327f, 0.116f));
            // This indexes "Reset" without a null check, so it relies on a "Reset" child being
            // present.
            Ornament(work.Find("Reset"), "Reset icon", ShopOrnamentGraphic.Shape.Rotate, new UnityEngine.Vector2(0.040f, 0.220f), new UnityEngine.Vector2(0.150f, 0.780f));
            // "Paper surface" is the child Paper creates inside Button, so this lookup works only
            // after the Button call above found "Reset". Clearing it leaves Reset as text plus
            // icon, with no paper card.
            work.Find("Reset/Paper surface").GetComponent<UnityEngine.UI.Graphic>().color = UnityEngine.Color.clear;
            Button(work, "Apply", "적용하기     ›",
                new UnityEngine.Vector2(0.777f, 0.049f), new UnityEngine.Vector2(0.960f, 0.118f), true);

            // Close is moved under work first, because Button looks its target up under work.
            // SetParent with false keeps local values, and the Button call then re-anchors it.
            if (panel.transform.Find("Close") is UnityEngine.RectTransform close)
            {
                close.SetParent(work, false);
                Button(work, "Close", "‹  돌아가기",
                    new UnityEngine.Vector2(0.063f, 0.875f), new UnityEngine.Vector2(0.191f, 0.931f));
            }
        }

        /// <summary>
        /// Turns one catalogue row into a notebook card. The children it adds ("Tile
        /// surface/Outline", "Selected corner", "Price acorn", ShopTileArtwork) are the ones
        /// Selection and BindArtwork look up later.
        /// </summary>
        private static void StyleTile(CostumeShopItemRow row)
        {
            if (row == null) return;
            if (row.TryGetComponent<UnityEngine.UI.Image>(out var container)) container.enabled = false;
            var surface = JourneyUi.Rect(row.transform, "Tile surface");
            surface.SetAsFirstSibling();
            // The outline starts hidden; Selection turns it on for the selected row.
            var plate = HudPlate.Rounded(surface, "Outline", new UnityEngine.Color32(16, 57, 62, 255), 11, 0);
            plate.gameObject.SetActive(false);
            var card = JourneyUi.Rect(surface, "Card");
            // The card is filled with an argument of 2 and sits under the outline inside "Tile
            // surface".
            SettingsUi.Fill(card, 2);
            var graphic = card.gameObject.AddComponent<ShopPaperGraphic>();
            graphic.color = new UnityEngine.Color(1.06f, 1.06f, 1.05f);
            var shadow = graphic.gameObject.AddComponent<UnityEngine.UI.Shadow>();
            shadow.effectDistance = new UnityEngine.Vector2(0, -4);
            shadow.effectColor = new UnityEngine.Color(0.23f, 0.18f, 0.08f, 0.16f);
            HudPlate.Rounded(surface, "Paper light", new UnityEngine.Color(1, 1, 1, 0.34f), 9, 3);
            // Put the artwork in its own parent above the plain scroll-content background.
            var artworkWell = JourneyUi.Rect(row.transform, "Artwork well",
                new UnityEngine.Vector2(0.05f, 0.36f), new UnityEngine.Vector2(0.95f, 0.94f));
            // Index 1 places the well right after "Tile surface" at index 0, so artwork draws
            // above the card but below labels, ornaments and the action button.
            artworkWell.SetSiblingIndex(1);
            var artwork = JourneyUi.Rect(artworkWell, "Product artwork",
                new UnityEngine.Vector2(0.22f, 0.05f), new UnityEngine.Vector2(0.78f, 0.91f));
            artwork.gameObject.AddComponent<ShopTileArtwork>();
            if (row.Icon != null)
            {
                // The icon covers nearly the same area as the artwork well; BindArtwork enables
                // only one of the two, so they never overlap visibly.
                SettingsUi.Place(row.Icon.rectTransform, new UnityEngine.Vector2(0.04f, 0.355f), new UnityEngine.Vector2(0.96f, 0.955f));
                row.Icon.preserveAspect = true;
                row.Icon.color = UnityEngine.Color.white;
            }
            if (row.NameLabel != null)
            {
                SettingsUi.Place(row.NameLabel.rectTransform, new UnityEngine.Vector2(0.090f, 0.200f), new UnityEngine.Vector2(0.94f, 0.370f));
                StyleText(row.NameLabel, 24);
                row.NameLabel.alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            }
            if (row.PriceLabel != null)
            {
                SettingsUi.Place(row.PriceLabel.rectTransform, new UnityEngine.Vector2(0.245f, 0.055f), new UnityEngine.Vector2(0.90f, 0.21f));
                StyleText(row.PriceLabel, 22);
            }
            // The acorn sits left of the price label, whose rect starts at 0.245 just past the
            // acorn's 0.218 right edge.
            Ornament(row.transform, "Price acorn", ShopOrnamentGraphic.Shape.Acorn, new UnityEngine.Vector2(0.083f, 0.043f), new UnityEngine.Vector2(0.218f, 0.211f));
            Ornament(row.transform, "Selected corner", ShopOrnamentGraphic.Shape.CheckCorner, new UnityEngine.Vector2(0.750f, 0.750f), new UnityEngine.Vector2(0.980f, 0.985f));
            if (row.SelectedFrame != null)
            {
                // SelectedFrame is kept but made invisible; Selection still toggles its enabled
                // flag.
                row.SelectedFrame.color = UnityEngine.Color.clear;
                // The notebook card is the affordance now; the old frame must not intercept clicks.
                row.SelectedFrame.raycastTarget = false;
            }

            var button = row.ActionButton;
            if (button != null)
            {
                // The button is stretched over the whole tile so that clicking anywhere on the
                // card triggers it.
                SettingsUi.Fill(button.transform as UnityEngine.RectTransform, 0);
                // The image is invisible but stays a raycast target, so the transparent area still
                // catches clicks.
                if (button.TryGetComponent<UnityEngine.UI.Image>(out var action)) { action.color = UnityEngine.Color.clear; action.raycastTarget = true; }
                // Color transitions now tint the paper card rather than the invisible button
                // image.
                button.targetGraphic = graphic;
                // Starting from the default block keeps Unity's normal and disabled colors and
                // overrides only highlight, press and selected.
                var colors = UnityEngine.UI.ColorBlock.defaultColorBlock;
                colors.highlightedColor = new UnityEngine.Color32(255, 243, 210, 255);
                colors.pressedColor = SettingsUi.Gold;
                colors.selectedColor = UnityEngine.Color.white;
                button.colors = colors;
                // As last sibling the button sits on top, so ornaments and labels added earlier
                // cannot sit above it.
                button.transform.SetAsLastSibling();
            }
            if (row.ActionLabel != null)
            {
                SettingsUi.Place(row.ActionLabel.rectTransform, new UnityEngine.Vector2(0.09f, 0.045f), new UnityEngine.Vector2(0.91f, 0.21f));
                StyleText(row.ActionLabel, 18);
                row.ActionLabel.color = SettingsUi.Muted;
                row.ActionLabel.alignment = TMPro.TextAlignmentOptions.MidlineLeft;
            }
        }

        /// <summary>
        /// Picks a sprite for a row's icon, or falls back to drawn artwork. The Resources path is
        /// "UI/ShopThumbnails/" followed by the item id. A found thumbnail wins; otherwise the
        /// item's own Icon is used.
        /// </summary>
        public static void BindArtwork(CostumeShopItemRow row)
        {
            var artwork = row.GetComponentInChildren<ShopTileArtwork>(true);
            if (artwork == null) return;
            var definition = row.Item;
            // Prefer the square thumbnail image, then the item's own icon.
            var thumbnail = definition != null ? UnityEngine.Resources.Load<UnityEngine.Sprite>("UI/ShopThumbnails/" + definition.ItemId) : null;
            if (row.Icon != null)
            {
                row.Icon.sprite = thumbnail != null ? thumbnail : definition != null ? definition.Icon : null;
                // If neither sprite exists, or the row has no item, the icon is disabled and the
                // ShopTileArtwork is shown instead.
                row.Icon.enabled = row.Icon.sprite != null;
                artwork.enabled = !row.Icon.enabled;
            }
            // The artwork receives the item even when hidden, and also when the row has no Icon to
            // decide its visibility.
            artwork.SetItem(definition);
        }

        /// <summary>
        /// Selection drives every selected-state visual by name. The action label shows its text
        /// only for a selected row with no item. The price acorn depends on whether an item exists,
        /// not on selection.
        /// </summary>
        public static void Selection(CostumeShopItemRow row, bool selected)
        {
            if (row.SelectedFrame != null) row.SelectedFrame.enabled = selected;
            var outline = row.transform.Find("Tile surface/Outline");
            if (outline != null) outline.gameObject.SetActive(selected);
            var corner = row.transform.Find("Selected corner");
            if (corner != null) corner.gameObject.SetActive(selected);
            if (row.ActionLabel != null)
                row.ActionLabel.text = selected && row.Item == null ? "선택됨" : "";
            var acorn = row.transform.Find("Price acorn");
            if (acorn != null) acorn.gameObject.SetActive(row.Item != null);
        }

        public static void Category(UnityEngine.UI.Button button, bool selected)
        {
            if (button == null) return;
            // On tabs built by Button, targetGraphic is their "Paper surface", so unselected tabs
            // lose their paper fill entirely and selected ones turn gold.
            if (button.targetGraphic != null)
                button.targetGraphic.color = selected ? SettingsUi.Gold : UnityEngine.Color.clear;
            var under = button.transform.Find("Tab underline")?.GetComponent<UnityEngine.UI.Image>();
            if (under != null)
                under.color = selected ? SettingsUi.Ink : new UnityEngine.Color32(188, 178, 150, 100);
            var label = button.GetComponentInChildren<TMPro.TMP_Text>();
            if (label != null) label.color = selected ? SettingsUi.Ink : SettingsUi.Muted;
        }

        /// <summary>
        /// Applies the shared ink, single-line and ellipsis style. Texts never take raycasts, so
        /// labels cannot block clicks on the buttons or cards beneath them.
        /// </summary>
        private static void StyleText(TMPro.TMP_Text text, int size)
        {
            if (text == null) return;
            JourneyTypography.Apply(text, size, false);
            text.color = SettingsUi.Ink;
            // SingleLine reads fontWeight after Apply has run, so it keeps whatever weight Apply
            // set.
            JourneyTypography.SingleLine(text, size, text.fontWeight, false);
            text.overflowMode =TMPro.TextOverflowModes.Ellipsis;
            text.raycastTarget = false;
        }

        /// <summary>
        /// This returns null when the child is missing; Label and Button use that to skip a missing
        /// child silently.
        /// </summary>
        private static UnityEngine.RectTransform Place(UnityEngine.Transform root, string name, UnityEngine.Vector2 min, UnityEngine.Vector2 max)
        {
            var rect = root.Find(name) as UnityEngine.RectTransform;
            if (rect != null) SettingsUi.Place(rect, min, max);
            return rect;
        }

        private static void Label(UnityEngine.Transform root, string name, string caption,
            UnityEngine.Vector2 min, UnityEngine.Vector2 max, int size,
            TMPro.TextAlignmentOptions align)
        {
            var rect = Place(root, name, min, max);
            if (rect == null) return;
            var text = rect.GetComponent<TMPro.TMP_Text>();
            // The named child must carry a TMP_Text. StyleText returns on null, but the alignment
            // assignment would still dereference it.
            StyleText(text, size); text.alignment = align;
            if (caption != null) text.text = caption;
        }

        /// <summary>
        /// Hides any existing Image and puts a paper graphic with a soft downward shadow behind the
        /// content. Its "Paper surface" name is looked up directly in Apply.
        /// </summary>
        private static UnityEngine.UI.Graphic Paper(UnityEngine.RectTransform rect)
        {
            if (rect.TryGetComponent<UnityEngine.UI.Image>(out var old)) old.enabled = false;
            var surface = JourneyUi.Rect(rect, "Paper surface"); surface.SetAsFirstSibling();
            var graphic = surface.gameObject.AddComponent<ShopPaperGraphic>();
            var shadow = surface.gameObject.AddComponent<UnityEngine.UI.Shadow>();
            shadow.effectColor = new UnityEngine.Color(0.23f, 0.18f, 0.08f, 0.13f);
            shadow.effectDistance = new UnityEngine.Vector2(0, -3);
            return graphic;
        }

        /// <summary>
        /// The named child needs a Button component and a TMP_Text descendant, since both are used
        /// unchecked. gold selects the gold fill used by "Apply"; every other call gets the light
        /// paper color.
        /// </summary>
        private static void Button(UnityEngine.Transform root, string name, string caption,
            UnityEngine.Vector2 min, UnityEngine.Vector2 max, bool gold = false)
        {
            var rect = Place(root, name, min, max);
            if (rect == null) return;
            var graphic = Paper(rect);
            graphic.color = gold ? SettingsUi.Gold : new UnityEngine.Color(1.1f, 1.1f, 1.08f);
            var button = rect.GetComponent<UnityEngine.UI.Button>();
            button.targetGraphic = graphic;
            JourneyTheme.Button(button, graphic, false);
            var text = rect.GetComponentInChildren<TMPro.TMP_Text>();
            StyleText(text, name.StartsWith("Rotate") ? 28 : 24);
            JourneyTypography.ApplyWeight(text, TMPro.FontWeight.Medium);
            // StyleText sets ellipsis overflow, which could shorten the single arrow glyph, so
            // rotate buttons switch back to no-wrap overflow after styling.
            if (name.StartsWith("Rotate"))
            {
                text.textWrappingMode = TMPro.TextWrappingModes.NoWrap; text.overflowMode =TMPro.TextOverflowModes.Overflow;
            }
            if (caption != null) text.text = caption;
        }

        private static void Rule(UnityEngine.Transform root, string name,
            UnityEngine.Vector2 min, UnityEngine.Vector2 max)
        {
            // Rule always creates a new child with no existence check, so a repeated call would
            // add a duplicate; the guard at the top of Apply prevents that.
            JourneyTheme.Divider(JourneyUi.Rect(root, name, min, max));
        }

        private static ShopOrnamentGraphic Ornament(UnityEngine.Transform root, string name,
            ShopOrnamentGraphic.Shape shape, UnityEngine.Vector2 min, UnityEngine.Vector2 max)
        {
            var shape2D = JourneyUi.Rect(root, name, min, max).gameObject.AddComponent<ShopOrnamentGraphic>();
            // Ornaments never take raycasts, and the graphic is returned so a caller can reorder
            // it, as the portrait shadow does.
            shape2D.Kind = shape; shape2D.raycastTarget = false; return shape2D;
        }
    }
}
