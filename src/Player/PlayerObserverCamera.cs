/*
 * Keeps an extra camera trailing the local player and draws it in a small corner rectangle or full
 * screen, on top of the main camera. Awake finds the target, raises this camera's depth above the
 * main camera, collects the body renderers to reveal, sets the viewport and places the camera at
 * once. Render pipeline begin and end events then reveal the body only while this camera draws.
 * LateUpdate smooths the position toward an offset from the target and aims at it. Update reads
 * the two toggle keys, and ApplyViewport turns them into the camera's enabled flag and rect.
 */
using CallaDex.Core;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

namespace CallaDex.Player
{
    // 로컬 플레이어를 따라가는 추가 카메라. 게임용 카메라에는 손만 남기고 몸을 숨기는데,
    // 이 카메라가 그릴 때만 그 숨김을 풀어 화면 한쪽 구석에 따로 띄운다.
    [RequireComponent(typeof(Camera))]
    public class PlayerObserverCamera : MonoBehaviour
    {
        [Header("Target")]
        [Tooltip("비우면 씬에서 PlayerLook을 가진 오브젝트를 찾는다.")]
        [SerializeField] private Transform target;

        [Tooltip("바라볼 지점의 높이 오프셋(타깃 원점 기준).")]
        [SerializeField] private float lookHeight = 0.1f;

        [Header("Placement")]
        [Tooltip("캐릭터 뒤로 떨어지는 거리.")]
        [SerializeField, Min(0.5f)] private float distance = 4.5f;

        [Tooltip("캐릭터 위로 올라가는 높이.")]
        [SerializeField] private float height = 1.6f;

        [Tooltip("옆으로 비켜서는 정도. 0이면 정확히 뒤에서 본다.")]
        [SerializeField] private float lateralOffset = 0.8f;

        [Tooltip("위치를 따라가는 시간(초). 0이면 즉시 붙는다.")]
        [SerializeField, Min(0f)] private float followDamping = 0.08f;

        [Tooltip("캐릭터가 도는 방향을 따라 돌지. 끄면 월드 기준 고정 각도에서 본다.")]
        [SerializeField] private bool followYaw = true;

        [Header("Viewport")]
        [Tooltip("작게 띄울 때의 화면 영역(0~1 비율).")]
        [SerializeField] private Rect insetViewport = new Rect(0.725f, 0.705f, 0.26f, 0.26f);

        [Tooltip("메인 카메라보다 얼마나 위에 그릴지.")]
        [SerializeField] private float depthAboveMain = 10f;

        [SerializeField] private bool fullscreen;

        [Header("Toggle")]
        [SerializeField] private bool visible = true;

        [Tooltip("켜고 끄는 키.")]
        [SerializeField] private Key toggleKey = Key.F1;

        [Tooltip("작은 화면 ↔ 전체 화면 전환 키.")]
        [SerializeField] private Key fullscreenKey = Key.F2;

        private Camera observerCamera;
        private Vector3 followVelocity;
        private readonly FirstPersonBodyReveal bodyReveal = new FirstPersonBodyReveal();

        private void Awake()
        {
            // Fetched before the target check because the no-target branch below has to switch
            // this same camera off.
            observerCamera = GetComponent<Camera>();

            if (target == null)
                target = LocalPlayer.Find();

            if (target == null)
            {
                Debug.LogWarning("PlayerObserverCamera: 따라갈 대상을 찾지 못했다. Target을 직접 연결할 것.", this);
                // With the camera off, LateUpdate returns early, so the missing target is never
                // read there.
                observerCamera.enabled = false;
                return;
            }

            // 씬의 Main Camera보다 위에 그려 둔다.
            Camera own = Camera.main;
            // The inequality check stops a camera that is itself tagged as main from offsetting
            // its own depth. For example, a main depth of -1 with the default 10 gives 9, and the
            // higher depth draws later, on top.
            if (own != null && own != observerCamera)
                observerCamera.depth = own.depth + depthAboveMain;

            // 이 카메라가 그리는 동안 드러낼 몸 렌더러를 모아 둔다.
            bodyReveal.Collect(target);
            // The viewport is set and the camera snapped into place here, so the first LateUpdate
            // does not SmoothDamp in from wherever the object started.
            ApplyViewport();
            SnapToTarget();
        }

        // 이 카메라가 그릴 때만 몸을 드러내고, 다 그리면 되돌린다.
        private void OnEnable()
        {
            // These events are raised for scriptable render pipeline rendering. Subscribing here
            // and unsubscribing in OnDisable keeps each enable paired with exactly one handler.
            RenderPipelineManager.beginCameraRendering += HandleBeginCameraRendering;
            RenderPipelineManager.endCameraRendering += HandleEndCameraRendering;
        }

        private void OnDisable()
        {
            RenderPipelineManager.beginCameraRendering -= HandleBeginCameraRendering;
            RenderPipelineManager.endCameraRendering -= HandleEndCameraRendering;
            // Restores here too, so a disable that falls between the begin and end events cannot
            // leave the body revealed.
            bodyReveal.Restore();
        }

        private void HandleBeginCameraRendering(ScriptableRenderContext context, Camera rendering)
        {
            // The events fire for every camera, including the main one. The filter keeps the body
            // hidden in the game view.
            if (rendering != observerCamera) return;
            bodyReveal.Reveal();
        }

        private void HandleEndCameraRendering(ScriptableRenderContext context, Camera rendering)
        {
            if (rendering != observerCamera) return;
            bodyReveal.Restore();
        }

        // 상태: 토글·전체화면 전환.
        private void Update()
        {
            // 일시정지 중이거나 게임 입력이 막혀 있으면 입력을 받지 않는다.
            if (!SimulationTime.Advancing) return;
            if (InputManager.GameplayBlocked) return;

            Keyboard keyboard = Keyboard.current;
            // Keyboard.current is null when no keyboard is connected.
            if (keyboard == null) return;

            // Setting a key to Key.None switches that shortcut off.
            if (toggleKey != Key.None && keyboard[toggleKey].wasPressedThisFrame)
            {
                // Visibility only reaches the camera through ApplyViewport, which sets enabled. A
                // hidden camera also skips LateUpdate placement.
                visible = !visible;
                ApplyViewport();
            }

            if (fullscreenKey != Key.None && keyboard[fullscreenKey].wasPressedThisFrame)
            {
                fullscreen = !fullscreen;
                ApplyViewport();
            }
        }

        // 시간: 배치
        private void LateUpdate()
        {
            // 일시정지 중에는 배치(SmoothDamp)도 멈춘다.
            if (!SimulationTime.Advancing) return;
            if (target == null || !observerCamera.enabled) return;

            Vector3 focus = target.position + Vector3.up * lookHeight;
            Vector3 wanted = focus + ResolveOffset();

            // Damping is the SmoothDamp smooth time, driven by SimulationTime.deltaTime so it
            // follows the pausable clock. A damping of 0 places the camera exactly on the wanted
            // point.
            transform.position = followDamping > 0f
                ? Vector3.SmoothDamp(transform.position, wanted, ref followVelocity, followDamping, Mathf.Infinity, SimulationTime.deltaTime)
                : wanted;

            Vector3 toFocus = focus - transform.position;
            // Skips the aim when the camera sits on the focus point, where LookRotation would get
            // a zero vector.
            if (toFocus.sqrMagnitude > 0.000001f)
                transform.rotation = Quaternion.LookRotation(toFocus, Vector3.up);
        }

        // 캐릭터 기준의 자리. followYaw가 꺼져 있으면 월드 축을 그대로 쓴다.
        private Vector3 ResolveOffset()
        {
            Vector3 back;
            Vector3 side;

            if (followYaw)
            {
                back = -target.forward;
                side = target.right;
                // The axes are flattened so that a target pitching up or down never tilts the
                // camera's offset.
                back.y = 0f;
                side.y = 0f;

                // A target facing straight up or down flattens its back vector to zero length, so
                // world back is used instead.
                if (back.sqrMagnitude < 0.000001f)
                    back = -Vector3.forward;

                back.Normalize();
                side.Normalize();
            }
            else
            {
                back = -Vector3.forward;
                side = Vector3.right;
            }

            // With the defaults and a target facing +Z, this gives (0.8, 1.6, -4.5) from the focus
            // point.
            return back * distance + side * lateralOffset + Vector3.up * height;
        }

        private void SnapToTarget()
        {
            Vector3 focus = target.position + Vector3.up * lookHeight;
            transform.position = focus + ResolveOffset();
            transform.rotation = Quaternion.LookRotation(focus - transform.position, Vector3.up);
            // Clears the leftover SmoothDamp speed so the next damped step starts from rest.
            followVelocity = Vector3.zero;
        }

        // 상태: 뷰포트
        private void ApplyViewport()
        {
            if (observerCamera == null) return;
            observerCamera.enabled = visible;
            // Viewport rects start at the bottom left, so the default inset spans x 0.725 to 0.985
            // and y 0.705 to 0.965, which is the top-right corner.
            observerCamera.rect = fullscreen ? new Rect(0f, 0f, 1f, 1f) : insetViewport;
        }

        private void OnValidate()
        {
            // OnValidate can run in the editor before Awake, so the camera is fetched here if it
            // is still missing.
            if (observerCamera == null)
                observerCamera = GetComponent<Camera>();

            // 인스펙터에서 값을 바꿔도 즉시 반영해 배치를 확인할 수 있게 한다.
            ApplyViewport();
        }
    }
}
