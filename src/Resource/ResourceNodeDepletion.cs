using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// Makes a depleted resource node leave both sight and interaction.
    ///
    /// Two objects are expected per node: one for the intact node and one for what is left
    /// after the final gather (a stump, a broken stone, a small pit). Either may be empty,
    /// in which case the node simply disappears.
    ///
    /// Exactly one of the two is active at a time. The interaction collider is switched at
    /// the same moment, so a depleted node can no longer be aimed at.
    /// </summary>
    [RequireComponent(typeof(ResourceNode))]
    public class ResourceNodeDepletion : MonoBehaviour
    {
        [Tooltip("아직 캘 수 있을 때 보이는 오브젝트.")]
        [SerializeField] private GameObject aliveVisual;

        [Tooltip("고갈된 뒤 보이는 오브젝트(그루터기 등). 비우면 그냥 사라진다.")]
        [SerializeField] private GameObject depletedVisual;

        [Tooltip("고갈되면 끌 상호작용 콜라이더. 고갈된 노드가 계속 조준되는 걸 막는다.")]
        [SerializeField] private Collider interactionCollider;

        private ResourceNode cachedNode;
        /// <summary>
        /// Unity's overloaded bool check also re-fetches after the cached component is destroyed.
        /// </summary>
        private ResourceNode Node => cachedNode ? cachedNode : cachedNode = GetComponent<ResourceNode>();

        private void OnEnable()
        {
            Node.OnStateChanged += HandleStateChanged;
            Refresh();
        }

        private void OnDisable()
        {
            // Uses the cached lookup, so unsubscribing works even when the component is disabled
            // during teardown.
            Node.OnStateChanged -= HandleStateChanged;
        }

        public void Refresh() => Apply(Node.IsDepleted);

        private void HandleStateChanged(ResourceNodeState state)
        {
            Apply(state == ResourceNodeState.Depleted);
        }

        /// <summary>
        /// The collider toggles in the same call as the visuals, so a depleted node stops being
        /// aimable immediately.
        /// </summary>
        private void Apply(bool depleted)
        {
            if (aliveVisual != null) aliveVisual.SetActive(!depleted);
            if (depletedVisual != null) depletedVisual.SetActive(depleted);
            if (interactionCollider != null) interactionCollider.enabled = !depleted;
        }
    }
}
