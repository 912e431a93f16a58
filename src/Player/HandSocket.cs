/*
 * Moves a socket transform every frame so whatever hangs under it appears held in a hand. Bind
 * searches the hierarchy once for a bone by name, and Follow then places the socket in one of two
 * places. It uses a first-person viewmodel hand anchor when one is wired and reports an anchor;
 * otherwise it uses the found bone. OnEnable, ApplyFollow and ReleasePosition run Follow at once,
 * while LateUpdate repeats it only while SimulationTime.Advancing is true.
 */
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 손에 들려 보여야 할 것을 손의 뼈에 붙인다 - 도구, 그리고 들고 있는 짐짝까지도.
    /// </summary>
    [DefaultExecutionOrder(110)]
    public sealed class HandSocket : MonoBehaviour
    {
        /// <summary>뷰모델 팔 기준 1인칭 회전.</summary>
        public Quaternion FirstPersonLocalRotation => Quaternion.Euler(firstPersonEuler);
        [Tooltip("손을 따라갈 소켓. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform socket;
        [Tooltip("따라갈 뼈 이름. 네 종족이 같은 리그를 쓰므로 이름 하나로 다 찾는다.")]
        [SerializeField] private string boneName = "RightHand";

        [Tooltip("뼈를 찾을 범위. 비우면 계층 루트 아래 전체에서 찾는다.")]
        [SerializeField] private Transform searchRoot;

        [Tooltip("회전을 따르지 않을 때 기준이 되는 몸. 비우면 계층 루트를 쓴다.")]
        [SerializeField] private Transform bodyReference;

        [Header("손 안에서의 자리")]
        [Tooltip("뼈 기준 위치(유닛). 회전을 따르지 않게 해 두어도 이 값은 늘 뼈 기준이다.\n+Y 가 손목에서 손끝으로 나가는 방향이다 - 이 리그의 손 뼈는 손목 관절에 있고\n발(주먹)은 그보다 더 나가 있어서, 0 으로 두면 도구가 손이 아니라 팔에 걸린다.\n뼈의 배율(200)은 섞지 않는다 - 회전만 태워서 유닛 그대로 쓴다.")]
        [SerializeField] private Vector3 boneOffset = new Vector3(0f, 0.11f, 0f);
        [Tooltip("뼈 기준 회전(도).")]
        [SerializeField] private Vector3 boneEuler = Vector3.zero;
        [Tooltip("손목 회전을 따를지.\n도구는 켠다 - 손에 쥔 것은 손목과 함께 돌아야 한다.\n짐짝(나무·돌 더미)은 끈다 - 손목을 따르면 걸을 때마다 더미가 곤두박질친다. 몸의 좌우 방향만 따라 수평을 유지하는 것이 안고 가는 것처럼 읽힌다.")]
        [SerializeField] private bool followRotation = true;

        [Header("1인칭 손")]
        [Tooltip("연결하면 소유자의 1인칭에서만 뼈 대신 뷰모델 손을 따른다.")]
        [SerializeField] private FirstPersonHands firstPersonHands;

        [Tooltip("뷰모델 손 뼈 기준 위치. 리그 배율 200은 적용하지 않는다.")]
        [SerializeField] private Vector3 firstPersonOffset = new Vector3(-0.013f, 0.088f, 0.005f);

        [Tooltip("뷰모델 팔 기준 회전. 종족별 손목의 기본 비틀림을 제외하고 소지품 방향을 맞춘다.")]
        [SerializeField] private Vector3 firstPersonEuler = Vector3.zero;

        [Tooltip("도구 자루를 새 손가락 리그의 그립 중심에 맞춘다.")]
        [SerializeField] private bool useFingerGrip;

        /// <summary>
        /// Null until Bind finds a match; while it is null and no first-person anchor exists,
        /// Follow leaves the socket untouched.
        /// </summary>
        private Transform bone;

        public Transform Bone => bone;
        public bool IsBound => bone != null;

        private Transform Socket => socket != null ? socket : transform;

        /// <summary>
        /// 지금 붙었다면 도구가 놓일 월드 위치.
        /// </summary>
        public Vector3 ReleasePosition
        {
            get
            {
                // Follow runs first so the value matches this frame's pose even before LateUpdate,
                // which means reading this property also moves the socket.
                Follow();
                return Socket.position;
            }
        }

        private void OnEnable()
        {
            Bind();
            Follow();
        }

        private void LateUpdate() { if (SimulationTime.Advancing) Follow(); }

        /// <summary>같은 프레임 안에서 즉시 손 자세를 확정한다.</summary>
        public void ApplyFollow()
        {
            Bind();
            Follow();
        }

        public void Bind()
        {
            bone = FindBone();
            if (bone == null)
                Debug.LogWarning($"{nameof(HandSocket)}: '{boneName}' 뼈를 찾지 못했다. 들고 있는 것이 몸 앞에 떠 보인다.", this);
        }

        private void Follow()
        {
            // The first-person anchor wins whenever available, and the early return skips the bone
            // path. The offset is multiplied per axis by the anchor's lossy scale, while rotation
            // comes from the arm, not the anchor.
            if (firstPersonHands != null &&
                firstPersonHands.TryGetHandAnchor(out Transform anchor))
            {
                Socket.SetPositionAndRotation(
                    anchor.position + anchor.rotation * Vector3.Scale(
                        useFingerGrip ? firstPersonHands.ToolGripOffset : firstPersonOffset,
                        anchor.lossyScale),
                    firstPersonHands.ArmRotation *
                        Quaternion.Euler(firstPersonEuler));
                return;
            }

            if (bone == null) return;

            // The offset is turned by the bone but not scaled by it: with an identity bone
            // rotation and offset (0, 0.11, 0), the socket sits 0.11 units along +Y from the bone
            // pivot.
            Socket.SetPositionAndRotation(
                bone.position + bone.rotation * boneOffset,
                (followRotation ? bone.rotation : BodyYaw()) * Quaternion.Euler(boneEuler));
        }

        private Quaternion BodyYaw()
        {
            Transform body = bodyReference != null ? bodyReference : transform.root;
            // Keeps only the Y angle, so a body at Euler (10, 90, 5) gives (0, 90, 0) and the load
            // stays level.
            return body != null ? Quaternion.Euler(0f, body.eulerAngles.y, 0f) : Quaternion.identity;
        }

        private Transform FindBone()
        {
            Transform root = searchRoot != null ? searchRoot : transform.root;
            if (root == null) return null;

            // Inactive children and the root itself are searched, and the first exact name match
            // in hierarchy order wins.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == boneName) return t;
            return null;
        }
    }
}
