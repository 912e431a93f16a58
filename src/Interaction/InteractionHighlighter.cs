/*
 * Moves the object the interaction detector currently targets onto a named highlight layer, once
 * per frame in LateUpdate. The target is swapped through a HighlightLayerSwap, which is cleared
 * when there is no target, when the detector is missing or disabled, and when this component is
 * disabled.
 */
using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 감지기가 고른 상호작용 대상을 강조 레이어로 옮겨 외곽 빛이 그려지게 한다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class InteractionHighlighter : MonoBehaviour
    {
        [Tooltip("비우면 이 오브젝트나 부모에서 찾는다.")]
        [SerializeField] private InteractionDetector detector;
        [Tooltip("강조 대상이 옮겨질 오브젝트 레이어 이름. 프로젝트에 없으면 강조하지 않는다.")]
        [SerializeField] private string highlightLayerName = "InteractionHighlight";

        private HighlightLayerSwap swap;

        private InteractionDetector Detector
        {
            get
            {
                // The lookup is cached in the serialized field. It tries the parents first, then
                // the children including inactive ones, and runs again on every access while
                // nothing is found.
                if (detector == null) detector = GetComponentInParent<InteractionDetector>();
                if (detector == null) detector = GetComponentInChildren<InteractionDetector>(true);
                return detector;
            }
        }

        private void OnDisable() => swap?.Clear();

        private void LateUpdate()
        {
            // The swap is built on the first LateUpdate, so the layer name is read only once;
            // changing highlightLayerName after that has no effect.
            swap ??= new HighlightLayerSwap(LayerMask.NameToLayer(highlightLayerName));
            var found = Detector;
            var target = found != null && found.isActiveAndEnabled ? found.CurrentTarget : null;
            if (target == null) { swap.Clear(); return; }
            var root = target is IHighlightRootProvider provider && provider.HighlightRoot != null
                ? provider.HighlightRoot : target.Transform;
            // Apply also drops renderers that vanished from the same target since the last frame.
            swap.Apply(root != null ? root.gameObject : null);
        }
    }
}
