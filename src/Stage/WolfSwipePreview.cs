/*
 * Scrubs a wolf boss Swipe clip by time. Update advances elapsed at half or full unscaled speed
 * and maps it into the clip with a hold at each end. Sample then freezes the Animator on that pose
 * and re-aims the camera. The OnGUI panel toggles pause, slow motion, looping and three camera
 * views, and names the motion phase for the current sample time. Frozen lets an outside caller
 * hold time and call Sample directly.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    // 늑대 보스 할퀴기(Swipe) 확인 전용 미리보기: Swipe 클립을 시간으로 직접 샘플링해
    // 속도·시점을 바꿔 가며 본다(런타임 AI/전투 수치는 건드리지 않음).
    public sealed class WolfSwipePreview : MonoBehaviour
    {
        public const float Duration = 1.5f;                   // Swipe 클립 길이(초)
        public Animator animator;
        public Camera previewCamera;
        private bool paused;
        private bool slow;
        private bool loop = true;
        private int view;             // 0 옆모습, 1 정면, 2 사선
        private float elapsed;
        private UnityEngine.Font font;

        // 자동 촬영은 이 값을 쥔 채 Sample 만 부른다. Update 가 시간을 밀지 않게 한다.
        public bool Frozen { get; set; }
        public float SampleTime { get; private set; }

        private void Update()
        {
            if (Frozen)
            {
                return;
            }
            if (animator == null) return;
            // Unscaled time keeps the preview running whatever Time.timeScale is.
            if (!paused) elapsed += Time.unscaledDeltaTime * (slow ? 0.5f : 1f);
            // 반복 재생은 앞뒤 여백을 포함한 2.4초 주기다.
            float sampleTime = loop ? Mathf.Repeat(elapsed, 2.4f) : elapsed;
            // Subtracting 0.25 and clamping to 0–1.5 holds the first pose for 0.25 s and the last
            // pose until the 2.4 s cycle ends. For example, elapsed 0.1 samples 0, elapsed 1.0
            // samples 0.75, and elapsed 2.0 samples 1.5. Without looping, the last pose stays once
            // elapsed passes 1.75.
            Sample(Mathf.Clamp(sampleTime - 0.25f, 0f, Duration));
        }

        public void Sample(float time)
        {
            // Clamped again here because outside callers may pass any time.
            SampleTime = Mathf.Clamp(time, 0f, Duration);
            animator.speed = 0f;
            animator.applyRootMotion = false;
            // The normalized time is capped at 0.99999, so a time of 1.5 is sampled at that value
            // rather than at 1.
            animator.Play("Swipe", 0, Mathf.Min(0.99999f, SampleTime / Duration));
            animator.Update(0f);
            AimCamera();
        }

        /// <summary>
        /// view cycles through 0, 1 and 2 because the view button passes view + 1.
        /// </summary>
        public void SetView(int index) { view = index % 3; AimCamera(); } // 세 시점을 순서대로 눌러 본다

        private void AimCamera()
        {
            if (previewCamera == null) return;
            Vector3 centre = transform.position + new Vector3(0f, 1.4f, Duration); // 보스 몸통 높이
            previewCamera.transform.position = centre + (view == 1 ? new Vector3(-8f, 1f, 0f) : view == 2 ? new Vector3(0f, 1.1f, 8f) : new Vector3(-6f, 2.6f, 7f));
            previewCamera.transform.LookAt(centre);
        }

        private void OnGUI()
        {
            if (font == null) font = UnityEngine.Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            UnityEngine.Matrix4x4 saved = GUI.matrix;
            float s = Mathf.Max(0.5f, Screen.width / 1280f);
            GUI.matrix = UnityEngine.Matrix4x4.Scale(new Vector3(s, s, 1f));
            float bottom = Screen.height / s - 118f;
            UnityEngine.GUIStyle label = new UnityEngine.GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            UnityEngine.GUIStyle button = new UnityEngine.GUIStyle(GUI.skin.button) { font = font, fontSize = 17 };
            GUI.Box(new Rect(20f, bottom, 1140f, 100f), GUIContent.none);
            // Phase names follow fixed bands of SampleTime. For example, 0.6 falls in the fourth
            // band.
            string phase = SampleTime < 0.20f ? "뒷발 모으기 · 체중 싣기"
                : SampleTime < 0.35f ? "뒷발로 밀기 · 가슴 들어 올리기"
                : SampleTime < 0.55f ? "앞몸을 높여 도약"
                : SampleTime < 0.70f ? "가슴을 든 채 강하게 할퀴기"
                : SampleTime < 1.02f ? "앞발부터 착지 · 충격 흡수"
                : "자세 회복";
            GUI.Label(new Rect(36f, bottom + 8f, 1100f, 30f), "늑대 보스 · 도약 할퀴기  /  " + phase, label);
            if (GUI.Button(new Rect(36f, bottom + 50f, 155f, 34f), "처음부터 재생", button)) { elapsed = 0f; paused = false; }
            if (GUI.Button(new Rect(205f, bottom + 50f, 130f, 34f), paused ? "재생" : "일시정지", button)) paused = !paused;
            if (GUI.Button(new Rect(349f, bottom + 50f, 150f, 34f), slow ? "0.5배속 → 정상" : "정상 → 0.5배속", button)) slow = !slow;
            if (GUI.Button(new Rect(513f, bottom + 50f, 135f, 34f), view == 0 ? "옆모습 보기" : view == 1 ? "정면 보기" : "사선 보기", button)) SetView(view + 1);
            // Switching loop mode resets elapsed, so the new mode starts from its lead-in.
            if (GUI.Button(new Rect(662f, bottom + 50f, 150f, 34f), loop ? "반복 재생 켜짐" : "한 번 재생", button)) { loop = !loop; elapsed = 0f; }
            GUI.Label(new Rect(840f, bottom + 52f, 280f, 30f), $"{SampleTime:0.00} / {Duration:0.00}초", label);
            GUI.matrix = saved;
        }

        private void OnDestroy()
        {
            // Destroys the font that OnGUI created from the OS.
            if (font != null) UnityEngine.Object.Destroy(font);
        }
    }
}
