using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 일하는 중에도 실제 붙잡은 대상을 가볍게 알려 준다.
    /// </summary>
    public interface IInteractionFocusHolder
    {
        /// <summary>
        /// Returns false and gives no target when nothing is being held.
        /// </summary>
        bool TryGetHeldFocus(out IInteractable target);
    }
}
