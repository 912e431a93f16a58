/*
 * Makes sure the HUD holds exactly four profile slots. If four non-null slots are already assigned
 * it does nothing. Otherwise it builds four rows from scratch, wires each PlayerProfileSlotView
 * through BindViews and BindMicrophoneIcon, applies the paper look and hides the row until a
 * player is assigned. The font comes from the serialized field, then the TeamSignalAssets
 * resource, then the TMP default.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class PlayerProfilesHudView : MonoBehaviour
    {
        [SerializeField] private PlayerProfileSlotView[] slots;
        [SerializeField] private TMP_FontAsset font;
        public PlayerProfileSlotView[] Slots=>slots;
        private void Awake() { EnsureSlots(); }
        public void EnsureSlots()
        {
            // Even a single null among four slots rebuilds all four.
            if (slots != null && slots.Length == 4 && System.Array.TrueForAll(slots, slot => slot != null)) return;
            if (font == null) font = Resources.Load<TeamSignalAssets>("TeamSignalAssets")?.font ?? TMP_Settings.defaultFontAsset;
            slots = new PlayerProfileSlotView[4];
            // Rows cannot block or take pointer input, so clicks pass through the HUD.
            var group = GetComponent<CanvasGroup>(); if (group == null) group = gameObject.AddComponent<CanvasGroup>(); group.blocksRaycasts = false; group.interactable = false;
            for (int index = 0; index < slots.Length; index++)
            {
                // Row y is -110 - index×88: -110 for the first row and -374 for the fourth. Rows
                // are 76 high, leaving a 12-unit gap.
                var row = Rect("Profile" + index, transform, new Vector2(24, -110 - index * 88), new Vector2(300, 76));
                var seat = Image("Seat", row, new Vector2(12, -13), new Vector2(6, 50));
                var portrait = Image("Portrait", row, new Vector2(28, -14), new Vector2(48, 48));
                // BindViews keeps this circle sprite as the fallback portrait.
                portrait.sprite = Resources.Load<TeamSignalAssets>("TeamSignalAssets")?.circle;
                portrait.preserveAspect = true;
                var nickname=Label("Nickname",row,new Vector2(88,-20),new Vector2(158,36),22);
                JourneyTypography.ApplyWeight(nickname,FontWeight.Bold);
                nickname.alignment=TextAlignmentOptions.MidlineLeft;
                var life = Label("Life", row, new Vector2(88, -42), new Vector2(158, 28), 16);
                life.color = new Color32(190, 102, 73, 255);
                JourneyTypography.ApplyWeight(life,FontWeight.Medium);
                var microphoneIcon=Rect("Microphone",row,new Vector2(250,-14),new Vector2(48,48)).gameObject
                    .AddComponent<MicrophoneStatusGraphic>();
                microphoneIcon.raycastTarget=false;
                var emoji = Image("Emoji", row, new Vector2(306, -20), new Vector2(36, 36));
                emoji.preserveAspect = true;
                var view = row.gameObject.AddComponent<PlayerProfileSlotView>();
                // Binding comes before ApplyPaper so the recolouring reaches the labels.
                // SetPresent(false) comes last and deactivates the finished row.
                view.BindViews(nickname, portrait, emoji, life, seat);
                view.BindMicrophoneIcon(microphoneIcon);
                view.ApplyPaper();
                slots[index] = view; view.SetPresent(false);
            }
        }
        private static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false); rect.pivot = rect.anchorMin = rect.anchorMax = new Vector2(0, 1);
            rect.anchoredPosition = position; rect.sizeDelta = size; return rect;
        }
        private static Image Image(string name, Transform parent, Vector2 position, Vector2 size)
        {
            var image = Rect(name, parent, position, size).gameObject.AddComponent<Image>();
            image.raycastTarget = false; return image;
        }
        /// <summary>
        /// Labels never wrap: overflow becomes an ellipsis. Rich text and control-character parsing
        /// are off, so names render as plain text.
        /// </summary>
        private TMP_Text Label(string name, Transform parent, Vector2 position, Vector2 size, float fontSize)
        {
            var label = Rect(name, parent, position, size).gameObject.AddComponent<TextMeshProUGUI>();
            JourneyTypography.Apply(label,fontSize);
            label.font = font; label.color = HudPlate.Ink; label.richText = false; label.raycastTarget = false;label.parseCtrlCharacters=false;;label.textWrappingMode = TextWrappingModes.NoWrap;
            label.overflowMode = TextOverflowModes.Ellipsis; return label;
        }
    }
}
