using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 강조 대상 하위에 있어도 <see cref="HighlightLayerSwap"/>이 강조 레이어로 옮기지 않을 그래픽에 다는 표지 컴포넌트.
    /// </summary>
    public sealed class IgnoreInteractionHighlight : MonoBehaviour
    {
    }
}
