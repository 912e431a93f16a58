/*
 * Draws the bow charge reticle as four small UI ticks centred on the parent, spread from the
 * middle by a charge-dependent radius and coloured by charge.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Combat
{
    public sealed class BowChargeReticle
    {
        readonly Image[] ticks = new Image[4];
        public BowChargeReticle(Transform parent)
        {
            for (var i = 0; i < ticks.Length; i++)
            {
                var go = new GameObject("Bow charge tick " + i, typeof(RectTransform), typeof(Image));
                go.transform.SetParent(parent, false);
                // Ticks ignore raycasts, so they never catch pointer input.
                ticks[i] = go.GetComponent<Image>(); ticks[i].raycastTarget = false;
                ticks[i].rectTransform.anchorMin = ticks[i].rectTransform.anchorMax = new Vector2(.5f, .5f);
            }
        }

        public void Apply(bool visible, float charge, float pixelsPerUnit = 1)
        {
            var radius = BowPresentationRules.ReticleRadius(charge) * pixelsPerUnit;
            var dirs = new[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
            for (var i = 0; i < ticks.Length; i++)
            {
                var tick = ticks[i]; tick.enabled = visible; tick.color = BowPresentationRules.ReticleColor(charge);
                tick.rectTransform.anchoredPosition = dirs[i] * radius;
                // Even indices (up, down) are 2 × 8 vertical bars and odd ones are 8 × 2
                // horizontal bars; both the sizes and the radius scale with pixelsPerUnit.
                tick.rectTransform.sizeDelta = (i % 2 == 0 ? new Vector2(2, 8) : new Vector2(8, 2)) * pixelsPerUnit;
            }
        }
    }
}
