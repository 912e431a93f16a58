/*
 * Turns pointer gestures on its UI element into preview controls: a horizontal drag spins the
 * linked rig, and each scroll event zooms it by one step.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace CallaDex.UI
{
    /// <summary>
    /// Spins the preview character by dragging and zooms it with the scroll wheel.
    /// </summary>
    public sealed class CosmeticPreviewDrag : MonoBehaviour, IDragHandler, IScrollHandler
    {
        private const float DegreesPerPixel = 0.6f;

        [SerializeField] private CosmeticPreviewRig preview;

        public void OnDrag(PointerEventData eventData)
        {
            if (preview != null)
            {
                // At 0.6 degrees per pixel, dragging right by 10 pixels turns the copy by -6
                // degrees.
                preview.Rotate(-eventData.delta.x * DegreesPerPixel);
            }
        }

        public void OnScroll(PointerEventData eventData)
        {
            if (preview != null && eventData.scrollDelta.y != 0f)
            {
                preview.Zoom(Mathf.Sign(eventData.scrollDelta.y));
            }
        }
    }
}
