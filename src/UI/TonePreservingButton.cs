/*
 * Button variant that keeps its target graphic's colour when sprite-swap transitions run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class TonePreservingButton : Button
    {
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // The colour is read before the base transition and written back afterwards only for
            // SpriteSwap.
            Graphic graphic = targetGraphic;
            Color color = graphic == null ? default : graphic.color;
            base.DoStateTransition(state, instant);
            if (graphic != null && transition == Transition.SpriteSwap) graphic.color = color;
        }
    }
}
