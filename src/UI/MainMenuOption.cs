using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CallaDex.UI
{
    public sealed class MainMenuOption : MonoBehaviour, IPointerEnterHandler, ISelectHandler
    {
        JourneyMenuView menu;
        TMP_Text label;
        GameObject road;
        float baseSize;
        public void Bind(JourneyMenuView owner, TMP_Text text, GameObject underline, float size)
        {
            menu = owner; label = text; road = underline; baseSize = size;
        }
        public void Highlight(bool active)
        {
            label.color = active ? new Color32(255, 246, 217, 255) : new Color32(229, 228, 211, 255);
            // The active option grows by 5.5%, which changes its ink width, so the width is
            // measured after resizing.
            label.fontSize = active ? baseSize * 1.055f : baseSize;
            var width = AlignCaptionLeft(label);
            var rect = (RectTransform)road.transform;
            rect.offsetMin = new Vector2(0, rect.offsetMin.y);
            // The underline starts at the left edge and spans 55% of the measured ink width.
            rect.offsetMax = new Vector2(width * 0.55f, rect.offsetMax.y);
            road.SetActive(active);
        }

        // Inter draws the Korean option forms with a visible standing-bar side bearing;
        // move the complete rendered ink box to the column's shared leading edge.
        internal static float AlignCaptionLeft(TMP_Text text)
        {
            text.ForceMeshUpdate();
            var left = float.PositiveInfinity;
            var right = float.NegativeInfinity;
            for (var index = 0; index < text.textInfo.characterCount; index++)
            {
                var character = text.textInfo.characterInfo[index];
                if (!character.isVisible) continue;
                left = Mathf.Min(left, character.bottomLeft.x);
                right = Mathf.Max(right, character.topRight.x);
            }
            // With no visible characters the margin is left alone and the width is 0.
            if (float.IsInfinity(left)) return 0;
            // Measured in rendered coordinates; the TMP margin moves the same coordinates
            // exactly, so only the delta needs converting into the label's local frame.
            var margin = text.margin;
            // Repeated calls add almost nothing, because after the first shift the ink's left edge
            // already sits at xMin.
            margin.x += text.rectTransform.rect.xMin - left;
            text.margin = margin;
            // The mesh is rebuilt so the new margin is what gets drawn.
            text.ForceMeshUpdate();
            return right - left;
        }
        public void OnPointerEnter(PointerEventData data)
        {
            // Hover does nothing while the menu is busy. Selection through OnSelect still
            // highlights.
            if (menu.IsBusy) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            menu.Highlight(this);
        }
        public void OnSelect(BaseEventData data) => menu.Highlight(this);
    }
}
