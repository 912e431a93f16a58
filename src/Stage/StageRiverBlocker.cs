using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 강 칸의 통행을 물리적으로 차단하는 얇은 벽.
    /// 켜질 때 본체가 벽을 올라타 넘지 못하도록 위쪽 한계까지 막는 캡을 자식으로 함께 켠다.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class StageRiverBlocker : MonoBehaviour
    {
        [Tooltip("이 벽이 막는 격자 좌표.")]
        [SerializeField] private Vector2Int cell;

        private BoxCollider boxCollider;

        private const string ClimbGuardName = "ClimbGuard";

        /// <summary>
        /// 등반 방지 캡이 막는 위쪽 한계(월드 y).
        /// </summary>
        public const float ClimbGuardTop = 60f;

        private UnityEngine.BoxCollider climbGuard;

        public Vector2Int Cell => cell;

        public bool IsBlocking => Collider != null && Collider.enabled;

        private BoxCollider Collider => boxCollider != null ? boxCollider : boxCollider = GetComponent<BoxCollider>();

        /// <summary>주어진 콜라이더가 등반 방지 캡(자식으로 생성된 높이 상한)인지 판별한다.</summary>
        public static bool IsClimbGuard(UnityEngine.Collider collider)
        {
            if (collider == null)
            {
                return false;
            }

            Transform parent = collider.transform.parent;
            // A collider counts as a guard only if it is the very cap created by its parent
            // blocker, so other children with the same name do not match.
            return parent != null && parent.TryGetComponent(out StageRiverBlocker blocker)
                && blocker.climbGuard == collider;
        }

        public void Configure(Vector2Int gridCell)
        {
            cell = gridCell;
        }

        public void SetBlocking(bool blocking)
        {
            if (Collider == null)
            {
                return;
            }

            Collider.enabled = blocking;

            // The cap is created lazily on the first SetBlocking call and then follows the base
            // collider's enabled state.
            BoxCollider guard = EnsureClimbGuard();
            if (guard != null)
            {
                guard.enabled = blocking;
            }
        }

        /// <summary>
        /// 기존 콜라이더의 가로·세로 크기/중심에 맞춰 위쪽 한계까지 막는 캡을 자식으로 만든다
        /// (이미 만들어져 있으면 재사용, 기존 높이가 한계 이상이면 만들지 않는다).
        /// 에디터에서 씬에 저장되지 않도록 한다.
        /// </summary>
        private BoxCollider EnsureClimbGuard()
        {
            if (climbGuard != null)
            {
                return climbGuard;
            }

            BoxCollider baseCollider = Collider;
            // The top of the base box in local space. For example, center y 0.5 with size y 1
            // gives a top of 1.
            float baseTop = baseCollider.center.y + (baseCollider.size.y * 0.5f);
            Vector3 worldPos = transform.position;
            // 월드 고정 한계 높이를 이 오브젝트 로컬 y로 환산한다.
            float capLocalTop = transform.InverseTransformPoint(new Vector3(worldPos.x, ClimbGuardTop, worldPos.z)).y;
            // When the wall already reaches the limit no cap is made. Because climbGuard stays
            // null, this check repeats on every call.
            if (capLocalTop <= baseTop)
            {
                return null;
            }

            // DontSaveInEditor keeps the generated cap from being written into the scene file. It
            // shares the wall's layer so it collides the same way.
            var guardObject = new GameObject(ClimbGuardName) { hideFlags = HideFlags.DontSaveInEditor };
            guardObject.layer = gameObject.layer;
            guardObject.transform.SetParent(transform, false);

            climbGuard = guardObject.AddComponent<BoxCollider>();
            climbGuard.center = new Vector3(baseCollider.center.x, (baseTop + capLocalTop) * 0.5f, baseCollider.center.z);
            // The cap spans from the wall top up to the limit. For example, a base top of 1 and a
            // local limit of 60 give a cap 59 tall, centered at 30.5.
            climbGuard.size = new Vector3(baseCollider.size.x, capLocalTop - baseTop, baseCollider.size.z);

            return climbGuard;
        }
    }
}
