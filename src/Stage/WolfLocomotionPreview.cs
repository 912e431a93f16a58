/*
 * Drives a wolf boss Animator by hand to compare its walk and run clips. Update accumulates
 * elapsed time, and Evaluate turns that time into a clip, a normalized time and a forward
 * position, then re-aims the camera. The animator is held at speed 0 and stepped with Update(0),
 * so each frame shows exactly the sampled pose; OnDisable gives the speed back. The OnGUI panel
 * and outside callers change mode, view, pause and movement. Mode and movement changes restart
 * from time 0.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    // 늑대 보스 걷기·달리기 비교 미리보기: 제자리 또는 앞으로 나아가며 걷기·달리기 클립을 시간으로 직접 샘플링한다.
    // OnGUI 조작 패널로 모드·시점·이동 여부를 바꾼다.
    public sealed class WolfLocomotionPreview : MonoBehaviour
    {
        public enum PreviewMode { Auto, Walk, Run }

        public const int WalkFrames = 28;
        public const int RunFrames = 14;
        public const float WalkDuration = 0.93333334f;
        public const float RunDuration = 0.46666667f;
        /// <summary>
        /// Walk and run speeds are distances per second of preview time. Evaluate multiplies them
        /// by modelScale before moving the model.
        /// </summary>
        public const float WalkSpeed = 0.31105992f;
        public const float RunSpeed = 1.65f;

        [SerializeField] private Animator animator;
        [SerializeField] private Camera previewCamera;
        /// <summary>
        /// Here this only scales the forward travel; Evaluate never scales the model's transform.
        /// </summary>
        [SerializeField] private float modelScale = 4f;
        // false: 제자리 걷기·달리기(비교 전용 — 앞으로 나아가지 않음).
        // true(기본): 앞(+Z)으로 나아간다.
        [SerializeField] private bool moveForward = true;
        [SerializeField] private PreviewMode mode = PreviewMode.Auto;
        private bool paused;
        private bool sideView;
        private float elapsed;
        private UnityEngine.Font font;

        /// <summary>
        /// While this is set, Update leaves both time and pose alone, so an outside caller can
        /// drive Evaluate itself.
        /// </summary>
        public bool CaptureFrozen { get; set; } // 촬영 경로가 건다
        public string Phase { get; private set; }
        public Animator Animator => animator;
        public Camera PreviewCamera => previewCamera;

        public void Configure(Animator target, Camera camera, float scale)
        {
            animator = target;
            previewCamera = camera;
            modelScale = scale;
        }

        private void OnEnable()
        {
            // Re-enabling the component restarts the preview from time 0.
            elapsed = 0f;
            // 창이 포커스를 잃어도 재생을 멈추지 않게 한다
            Application.runInBackground = true;
        }

        // 조작 패널이나 외부 호출자가 모드를 고른다.
        public void SelectMode(PreviewMode value)
        {
            mode = value;
            elapsed = 0f;
            paused = false;
            // Evaluating at once shows the new clip even while simulation time is not advancing.
            Evaluate(0f);
        }

        private void Update()
        {
            if (!Core.SimulationTime.Advancing) return;
            if (CaptureFrozen) return;
            if (animator == null) return;
            // Paused frames still re-evaluate at the same time, so the pose and the camera stay
            // applied.
            if (!paused) elapsed += Core.SimulationTime.deltaTime;
            Evaluate(elapsed);
        }

        public void Evaluate(float seconds)
        {
            // 자동: 6.5333333 초 주기로 앞 3.7333333 초는 걷기, 나머지는 달리기.
            float t = mode == PreviewMode.Auto ? Mathf.Repeat(seconds, 6.5333333f) : seconds;
            bool walking = mode == PreviewMode.Walk || (mode == PreviewMode.Auto && t < 3.7333333f);
            // In the Auto run part, clip time restarts at the switch point.
            float phaseTime = t - (mode == PreviewMode.Auto && !walking ? 3.7333333f : 0f);
            // The Auto run part adds the full walk distance, so the model carries on from where
            // walking ended. For example, seconds 5 gives t 5, which is running, and phaseTime
            // 1.2667. Travel is then 3.7333 × 0.31106 + 1.2667 × 1.65 ≈ 3.251, so with modelScale
            // 4 the model sits at z ≈ 13.0.
            float travel = (mode == PreviewMode.Auto && !walking ? 3.7333333f * WalkSpeed : 0f) + phaseTime * (walking ? WalkSpeed : RunSpeed);
            // The position wraps back to 0 after 80 units. When the Auto cycle wraps, travel also
            // resets, so the model returns to the start.
            transform.position = moveForward ? Vector3.forward * Mathf.Repeat(travel * modelScale, 80f) : Vector3.zero;
            // Speed 0 keeps the animator from advancing on its own. Turning root motion off keeps
            // it from overriding the position set above.
            animator.speed = 0f;
            animator.applyRootMotion = false;
            // In the example above, the normalized time passed is 1.2667 / 0.46667 ≈ 2.71.
            animator.Play(walking ? "Walk" : "Run", 0, phaseTime / (walking ? WalkDuration : RunDuration));
            animator.Update(0f);
            Phase = walking ? "걷기" : "달리기";
            AimCamera();
        }

        public void SetSideView(bool value)
        {
            sideView = value;
            AimCamera();
        }

        private void AimCamera()
        {
            if (previewCamera == null) return;
            // 보스 몸통 높이를 겨눈다
            Vector3 centre = transform.position + new Vector3(0f, 1.15f, 0.4f);
            previewCamera.transform.position = centre + (sideView ? new Vector3(8f, 0.75f, 0f) : new Vector3(7f, 2.5f, 5.5f));
            previewCamera.transform.LookAt(centre);
        }

        private void OnGUI()
        {
            if (font == null) font = UnityEngine.Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            Matrix4x4 saved = GUI.matrix;
            // The panel is laid out in a 1280-wide reference space scaled to the screen, never
            // below half size. bottom is measured in that scaled space.
            float s = Mathf.Max(0.5f, Screen.width / 1280f);
            GUI.matrix = Matrix4x4.Scale(new Vector3(s, s, 1f));
            float bottom = Screen.height / s - 110f;
            var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 17 };
            var toggle = new GUIStyle(GUI.skin.toggle) { font = font, fontSize = 17 };
            GUI.Box(new Rect(18f, bottom, 1120f, 94f), GUIContent.none);
            GUI.Label(new Rect(34f, bottom + 7f, 1050f, 30f), "늑대 보스  ·  " + Phase + (paused ? "  (일시정지)" : ""), label);
            if (GUI.Button(new Rect(34f, bottom + 46f, 130f, 34f), "자동 비교", button)) SelectMode(PreviewMode.Auto);
            if (GUI.Button(new Rect(176f, bottom + 46f, 110f, 34f), "걷기", button)) SelectMode(PreviewMode.Walk);
            if (GUI.Button(new Rect(298f, bottom + 46f, 110f, 34f), "달리기", button)) SelectMode(PreviewMode.Run);
            if (GUI.Button(new Rect(420f, bottom + 46f, 130f, 34f), paused ? "재생" : "일시정지", button)) paused = !paused;
            if (GUI.Button(new Rect(562f, bottom + 46f, 130f, 34f), sideView ? "사선 보기" : "옆모습", button)) SetSideView(!sideView);
            if (GUI.Button(new Rect(704f, bottom + 46f, 130f, 34f), "처음부터", button))
            {
                elapsed = 0f;
                Evaluate(0f);
            }
            // 체크하면 앞으로 이동하며 비교한다
            var next = GUI.Toggle(new Rect(860f, bottom + 52f, 230f, 30f), moveForward, "실제 앞으로 이동", toggle);
            // Toggling movement restarts from 0, so the model starts its travel from the origin.
            if (next != moveForward) { moveForward = next; elapsed = 0f; Evaluate(0f); }
            // Restoring the matrix keeps other GUI code unscaled.
            GUI.matrix = saved;
        }

        private void OnDisable()
        {
            // Gives normal playback speed back to the animator that Evaluate held at 0.
            if (animator != null) animator.speed = 1f;
        }

        private void OnDestroy()
        {
            // Destroys the font that OnGUI created from the OS.
            if (font != null) UnityEngine.Object.Destroy(font);
        }
    }
}
