/*
 * Restyles an already-built waiting-room hierarchy to a paper look by finding children by name,
 * re-anchoring them, hiding unused pieces, adding paper backgrounds and turning all text to ink
 * colour. Apply is the entry point: it returns the invite-code label and hands back the nickname
 * input through its out parameter. Two sprites are loaded from Resources on first use and kept in
 * static fields. Children this class adds (arrows, the copy icon, the nickname paper, the code
 * label) are found by name first, so running Apply again reuses them instead of duplicating them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>WaitingRoomUI가 생성한 플레이어 UI를 T03_waiting_room 종이 화면에 맞춘다.</summary>
    public static class WaitingRoomPaperLayout
    {
        public static readonly Color Ink = JourneyTheme.Ink;
        public static readonly Color Muted = JourneyTheme.Muted;
        private static Sprite nameplatePaper;
        private static Sprite nameplateHostCrown;
        /// <summary>
        /// Crops a sub-rectangle of the texture into a sprite once and caches it; if the texture is
        /// missing it returns null and caches nothing, so each later call tries the load again.
        /// </summary>
        public static Sprite HostCrown()
        {
            if (nameplateHostCrown != null) return nameplateHostCrown;
            var source = Resources.Load<Texture2D>("UI/NameplateHostCrown");
            if (source == null) return null;
            nameplateHostCrown = Sprite.Create(source, new Rect(256f, 239f, 998f, 547f), new Vector2(.5f,.5f), 100f, 0, SpriteMeshType.FullRect);
            return nameplateHostCrown;
        }
        /// <summary>
        /// If the texture cannot be loaded, this returns before touching the rect at all. The
        /// Vector4 holds the nine-slice borders (left, bottom, right, top) in texture pixels.
        /// </summary>
        public static void NameplatePaper(RectTransform rect)
        {
            if (nameplatePaper == null)
            {
                var source = Resources.Load<Texture2D>("UI/NameplatePaper");
                if (source == null) return;
                nameplatePaper = Sprite.Create(source, new Rect(24f, 122f, 1866f, 522f), new Vector2(.5f,.5f), 100f, 0, SpriteMeshType.FullRect, new Vector4(360f,130f,610f,180f));
            }
            Place(rect, Vector2.zero, Vector2.one);
            var image = rect.GetComponent<Image>();
            if (image == null) image = rect.gameObject.AddComponent<Image>();
            image.enabled = true;
            image.sprite = nameplatePaper; image.type = Image.Type.Sliced; image.preserveAspect = false;
            // A larger multiplier draws the sliced borders smaller on screen.
            image.pixelsPerUnitMultiplier = 4.423729f;
            image.color = Color.white; image.raycastTarget = false;
        }

        /// <summary>
        /// Returns null with nickname null when there is no "Room banner", and then nothing is
        /// restyled.
        /// </summary>
        public static TMP_Text Apply(Transform root, out TMP_InputField nickname)
        {
            nickname = null;
            var topbar = root.Find("Room banner");
            if (topbar == null) return null;

            // 모든 TMP 텍스트를 잉크 색으로 맞춘다.
            foreach (var text in root.GetComponentsInChildren<TMP_Text>(true)) text.color = Ink;

            // 방 제목 띠를 오른쪽 위로 옮기고 종이 배경을 입힌다.
            Place(topbar, new Vector2(.65f, .825f), new Vector2(.985f, .96f));
            Paper((RectTransform)topbar);
            Hide(topbar.Find("Title")); Hide(topbar.Find("Hint"));
            // The six per-character code cells stay in the hierarchy but are deactivated.
            for (int i = 0; i < 6; i++) Hide(topbar.Find("Code " + i));

            // 6개의 개별 코드 문자를 쓰지 않고 전체 코드만 표시한다.
            var code = topbar.Find("Full invite code")?.GetComponent<TMP_Text>();
            // Creates the label with a dash placeholder when the banner has none.
            if (code == null) code = JourneyUi.Label(topbar, "Full invite code", "—", 32f, new Vector2(.08f, .43f), new Vector2(.56f, .82f), TextAlignmentOptions.Left);
            code.color = Ink;
            JourneyTypography.SingleLine(code, 32f, FontWeight.Medium);
            // Set after SingleLine so no-wrap holds whatever that call configures.
            code.textWrappingMode = TextWrappingModes.NoWrap;
            StyleButton(topbar.Find("Copy"), new Vector2(.59f,.24f), new Vector2(.94f,.81f), true, 24f);
            // The icon is added only once; the copy label is narrowed to start at 27% of the width
            // so it clears the icon.
            var copy = topbar.Find("Copy"); if (copy != null && copy.Find("Mode icon") == null) { var icon = (Graphic)JourneyUi.Rect(copy, "Mode icon", new Vector2(.07f, .29f), new Vector2(.22f, .71f)).gameObject.AddComponent<HostModeIconGraphic>(); icon.color = Ink; icon.raycastTarget = false; Place(copy.GetComponentInChildren<TMP_Text>().transform, new Vector2(.27f,.08f), new Vector2(.94f,.92f)); }
            Place(topbar.Find("Copied"), new Vector2(.6f, .04f), new Vector2(.94f, .25f));
            Paint(topbar.Find("Copied"), Ink, 16f);

            // 나가기 버튼은 왼쪽 위에 두고 설정 버튼은 숨긴다.
            StyleButton(root.Find("Leave"), new Vector2(.018f,.875f), new Vector2(.17f,.96f), false, 24f); Arrow(root.Find("Leave"), "‹", true);
            Hide(root.Find("Settings"));
            // Start and Ready get identical anchors, so both occupy the same bottom-right slot.
            StyleButton(root.Find("Start"), new Vector2(.74f,.03f), new Vector2(.985f,.145f), true, 32f);
            StyleButton(root.Find("Ready"), new Vector2(.74f,.03f), new Vector2(.985f,.145f), true, 32f);
            Arrow(root.Find("Start"), "›", false); Arrow(root.Find("Ready"), "›", false);
            Place(root.Find("Ready status"), new Vector2(.77f,.15f), new Vector2(.97f,.19f));

            var avatars = root.Find("Character selection");
            if (avatars != null) avatars.gameObject.SetActive(false);

            // 닉네임 입력칸은 준비 화면 하단의 종이 위에 둔다.
            if (!(root.Find("Nickname paper") is RectTransform paper))
            {
                // This branch runs only on the first pass; later passes reuse the existing paper
                // and its input.
                paper = JourneyUi.Rect(root, "Nickname paper", new Vector2(.35f,.025f), new Vector2(.65f,.17f));
                Paper(paper);
                nickname = JourneyUi.Input(paper, "Nickname", "닉네임을 입력하세요", new Vector2(.10f,.25f), new Vector2(.90f,.68f), 16);
                StyleInput(nickname);
            }
            else { nickname = paper.GetComponentInChildren<TMP_InputField>(true); }
            // On the reuse path this is the only styling call, and nickname stays null if the
            // paper holds no input field.
            if (nickname != null) StyleInput(nickname);

            var confirmPanel = root.Find("Leave confirmation/Card");
            if (confirmPanel != null)
            {
                Paper((RectTransform)confirmPanel);
                StyleButton(confirmPanel.Find("Confirm"), new Vector2(.53f,.10f), new Vector2(.90f,.32f), true, 24f);
                StyleButton(confirmPanel.Find("Cancel"), new Vector2(.10f,.10f), new Vector2(.47f,.32f), false, 24f);
                // Moving the dialog to the last sibling makes it draw above every other child of
                // root, including any added earlier in this method.
                root.Find("Leave confirmation").SetAsLastSibling();
            }
            return code;
        }
        public static Image Paper(RectTransform rect, bool gold = false) => JourneyTheme.Notebook(rect, gold);
        /// <summary>
        /// Tints the plain paper gold when requested and white otherwise.
        /// </summary>
        public static Graphic PlainPaper(RectTransform rect, bool gold = false)
        {
            var paper = JourneyTheme.Paper(rect, true);
            paper.color = gold ? JourneyTheme.Gold : Color.white;
            return paper;
        }
        public static void StyleInput(TMP_InputField field) => JourneyTheme.Input(field);
        /// <summary>
        /// Null or non-RectTransform targets are ignored. With zero offsets the rect is exactly the
        /// anchor box: on a 1920×1080 parent, min (.65, .825) and max (.985, .96) give x 1248 to
        /// 1891.2 and y 891 to 1036.8.
        /// </summary>
        public static void Place(Transform target, Vector2 min, Vector2 max)
        {
            if (!(target is RectTransform rect)) return;
            rect.anchorMin = min; rect.anchorMax = max; rect.offsetMin = rect.offsetMax = Vector2.zero;
        }
        private static void StyleButton(Transform target, Vector2 min, Vector2 max, bool gold = false, float size = 24f)
        {
            if (target == null) return; Place(target, min, max);
            // Only Start, Ready and Leave get the notebook paper; every other button gets the
            // plain paper.
            var paper = target.name == "Start" || target.name == "Ready" || target.name == "Leave" ? Paper((RectTransform)target, gold) : PlainPaper((RectTransform)target, gold);
            var button = target.GetComponent<Button>(); if (button != null) JourneyTheme.Button(button, paper, false);
            var label = target.GetComponentInChildren<TMP_Text>(true); if (label != null) { label.color = Ink; JourneyTypography.SingleLine(label, size, FontWeight.Medium); }
        }
        private static void Arrow(Transform target, string value, bool left)
        {
            if (target == null || target.Find("Paper arrow") != null) return;
            // The arrow sits in the left 7–17% of the button or the right 87–96%.
            JourneyUi.Label(target, "Paper arrow", value, 38f, new Vector2(left ? .07f : .87f, .17f), new Vector2(left ? .17f : .96f, .83f), TextAlignmentOptions.Center).color = Ink;
        }
        /// <summary>
        /// Fitting is turned off, so this text keeps the given size.
        /// </summary>
        private static void Paint(Transform target, Color color, float size) { var text = target != null ? target.GetComponent<TMP_Text>() : null; if (text != null) { text.color = color; JourneyTypography.SingleLine(text, size, FontWeight.Regular, fit:false); } }
        private static void Hide(Transform target) { if (target != null) target.gameObject.SetActive(false); }
    }

}
