/*
 * Shows a paper bubble with a message while its control is hovered or selected, and keeps it up as
 * long as either is true. Attach adds the component to a control, or reuses the one already there,
 * and sets its text. Show builds the bubble once on the root canvas, then sizes it to the wrapped
 * message and places it. A static reference to the tooltip currently showing lets a new Show hide
 * the previous one, so only one of these bubbles is visible at a time. LateUpdate repositions the
 * bubble every frame while it is active, and OnDisable and OnDestroy hide it and remove it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CallaDex.UI
{
    /// <summary>Hover/focus explanation attached to compact controls. It is an overlay on the
    /// root canvas, so showing it never reflows the generated layout.</summary>
    public sealed class JourneyTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler
    {
        [SerializeField] private string message;
        private RectTransform bubble;
        private RectTransform canvasRect;
        /// <summary>
        /// Hover and keyboard selection are tracked separately, so losing one does not hide a
        /// bubble that the other still holds open.
        /// </summary>
        private bool hovered;
        private bool selected;
        /// <summary>
        /// A buffer reused on every Position call, filled by GetWorldCorners.
        /// </summary>
        private readonly Vector3[] corners = new Vector3[4];
        /// <summary>
        /// The tooltip whose bubble is showing, shared by all instances; Show and Hide keep it
        /// current.
        /// </summary>
        private static JourneyTooltip visible;

        /// <summary>
        /// On an object that already has a tooltip, this replaces the message. A bubble that
        /// already exists picks up the new text on its next Show, because Show rewrites the label
        /// each time.
        /// </summary>
        public static JourneyTooltip Attach(GameObject target, string text)
        {
            var tooltip = target.GetComponent<JourneyTooltip>();
            if (tooltip == null)
            {
                tooltip = target.AddComponent<JourneyTooltip>();
            }
            tooltip.message = text;
            return tooltip;
        }

        public void OnPointerEnter(PointerEventData data)
        {
            hovered = true;
            Show();
        }

        public void OnPointerExit(PointerEventData data)
        {
            hovered = false;
            if (!selected)
            {
                Hide();
            }
        }

        public void OnSelect(BaseEventData data)
        {
            selected = true;
            Show();
        }

        public void OnDeselect(BaseEventData data)
        {
            selected = false;
            if (!hovered)
            {
                Hide();
            }
        }

        public void Show()
        {
            // Empty or whitespace messages, and disabled or inactive components, show nothing.
            if (string.IsNullOrWhiteSpace(message) || !isActiveAndEnabled)
            {
                return;
            }

            var rootCanvas = GetComponentInParent<Canvas>();
            if (rootCanvas == null)
            {
                return;
            }
            if (visible != null && visible != this)
            {
                visible.Hide();
            }

            // The bubble goes on the top-level canvas rather than the nearest nested one. Placing
            // it there keeps it out of any nested layout, and Position measures against this rect.
            canvasRect = rootCanvas.rootCanvas.transform as RectTransform;
            if (bubble == null)
            {
                bubble = JourneyUi.Rect(canvasRect, "Tooltip", Vector2.one * 0.5f, Vector2.one * 0.5f);
                // The bubble ignores the pointer, through this CanvasGroup and the non-interactive
                // paper. A pointer over it is therefore not taken away from the control
                // underneath.
                bubble.gameObject.AddComponent<CanvasGroup>().blocksRaycasts = false;
                JourneyTheme.Paper(bubble, false);
                var text = JourneyUi.Label(bubble, "Text", message, 22f,
                    Vector2.zero, Vector2.one, TextAlignmentOptions.MidlineLeft);
                JourneyTypography.Paragraph(text, 22f);
                text.color = JourneyTheme.Ink;
                JourneyLayout.Inset(text.rectTransform, 24f, 16f);
            }

            var label = bubble.GetComponentInChildren<TMP_Text>();
            label.text = message;
            // The width is capped at 400, or at the canvas width less 16 on each side. The text is
            // wrapped 48 narrower to match the 24-per-side inset, and 32 is added for the 16 top
            // and bottom. A 1920-wide canvas whose text wraps to 60 high gets a 400x92 bubble.
            var width = Mathf.Min(400f, canvasRect.rect.width - 32f);
            var preferred = label.GetPreferredValues(message, width - 48f, 0f);
            bubble.sizeDelta = new Vector2(width, preferred.y + 32f);
            bubble.gameObject.SetActive(true);
            // Last sibling draws above everything else on the root canvas.
            bubble.SetAsLastSibling();
            visible = this;
            Position();
        }

        /// <summary>
        /// Following every frame keeps the bubble attached when the control moves, for example
        /// while scrolling.
        /// </summary>
        private void LateUpdate()
        {
            if (bubble != null && bubble.gameObject.activeSelf)
            {
                Position();
            }
        }

        /// <summary>
        /// GetWorldCorners returns bottom-left, top-left, top-right and bottom-right in that order,
        /// so centre is the control's top-edge midpoint and below is its bottom-edge midpoint, both
        /// in canvas space. The bubble sits 12 above the top edge. If its top would come within 16
        /// of the canvas top, it flips to 12 below the bottom edge. Example: halfHeight 46, top
        /// edge at y 500, yMax 540 gives y 558; 604 is above 524, so it flips. Both axes are then
        /// clamped to a 16 margin.
        /// </summary>
        private void Position()
        {
            if (transform is not RectTransform rect || canvasRect == null)
            {
                return;
            }
            rect.GetWorldCorners(corners);
            var centre = canvasRect.InverseTransformPoint((corners[1] + corners[2]) * 0.5f);
            var below = canvasRect.InverseTransformPoint((corners[0] + corners[3]) * 0.5f);
            var halfWidth = bubble.rect.width * 0.5f;
            var halfHeight = bubble.rect.height * 0.5f;
            var bounds = canvasRect.rect;
            var y = centre.y + halfHeight + 12f;
            if (y + halfHeight > bounds.yMax - 16f)
            {
                y = below.y - halfHeight - 12f;
            }
            bubble.localPosition = new Vector3(
                Mathf.Clamp(centre.x, bounds.xMin + halfWidth + 16f, bounds.xMax - halfWidth - 16f),
                Mathf.Clamp(y, bounds.yMin + halfHeight + 16f, bounds.yMax - halfHeight - 16f),
                0f);
        }

        public void Hide()
        {
            if (bubble != null)
            {
                bubble.gameObject.SetActive(false);
            }
            // Only the owner clears the shared reference, so hiding a stale tooltip does not lose
            // track of another one that is showing.
            if (visible == this)
            {
                visible = null;
            }
        }

        private void OnDisable()
        {
            // Clearing both flags means a re-enabled control does not count as still hovered or
            // selected.
            hovered = selected = false;
            Hide();
        }

        private void OnDestroy()
        {
            Hide();
            if (bubble != null)
            {
                // Destroy is deferred and only allowed in play mode, so DestroyImmediate is used
                // in the editor.
                if (Application.isPlaying)
                {
                    Destroy(bubble.gameObject);
                }
                else
                {
                    DestroyImmediate(bubble.gameObject);
                }
            }
        }
    }
}
