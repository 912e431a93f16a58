using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Shows a shadow at whichever edge of the list currently has hidden rows past it,
    /// so a long list marks, on screen, that it scrolls.
    /// </summary>
    public sealed class CosmeticScrollShadows : MonoBehaviour
    {
        [SerializeField] private ScrollRect scroll;
        [SerializeField] private Graphic topShadow;
        [SerializeField] private Graphic bottomShadow;

        private void LateUpdate()
        {
            if (scroll == null || scroll.content == null || scroll.viewport == null)
            {
                return;
            }

            // The 1 px margin keeps the shadows hidden when rounding makes the content only barely
            // taller than the viewport.
            bool scrollable = scroll.content.rect.height > scroll.viewport.rect.height + 1f;
            float position = scroll.verticalNormalizedPosition;
            if (topShadow != null)
            {
                // The top shadow shows unless scrolled to the very top (position 1); the bottom
                // shadow unless at the very bottom (0).
                topShadow.enabled = scrollable && position < 0.99f;
            }

            if (bottomShadow != null)
            {
                bottomShadow.enabled = scrollable && position > 0.01f;
            }
        }
    }
}
