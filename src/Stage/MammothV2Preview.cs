/*
 * Plays the Walk, Anticipation, Charge and Idle clips of a Mammoth model on a fixed timeline, in
 * walk-only, charge-only or combined auto mode. Evaluate maps a time to a clip and a normalized
 * clip time, slides the object forward during the charge, hides the renderers briefly before the
 * loop wraps, and samples the Animator at speed zero. Update feeds it accumulated simulation time,
 * and the bottom-anchored GUI switches modes, pauses and restarts.
 */
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Stage
{
    /// <summary>새 맘모스 FBX의 정지·걷기·돌진 클립을 고정 위치에서 독립적으로 반복 재생한다.</summary>
    public sealed class MammothV2Preview : MonoBehaviour
    {
        public enum PreviewMode { Auto, Walk, Charge }
        [SerializeField] private Animator animator; [SerializeField] private Vector3 startPosition;
        [SerializeField] private float chargeDistance; [SerializeField] private PreviewMode mode;
        public bool CaptureFrozen { get; set; }
        private Renderer[] skins; private float elapsed; private bool paused; private Font font;
        public string Phase { get; private set; }
        public float ChargeDistance => chargeDistance; public Animator Animator => animator;

        public void Configure(Animator target, Vector3 start, float scale)
        {
            // The charge distance grows with scale: scale 1 gives 0.15 × 2 / 0.26 ≈ 1.15 m.
            animator = target; startPosition = start; chargeDistance = 0.15f * scale * 2f / 0.26f;
        }
        private void OnEnable() { skins = GetComponentsInChildren<Renderer>(); elapsed = 0f; Application.runInBackground = true; }
        public void SelectMode(PreviewMode value) { mode = value; elapsed = 0f; paused = false; Evaluate(0f); }

        /// <summary>
        /// Pausing keeps re-sampling the same time, while CaptureFrozen skips sampling altogether.
        /// </summary>
        private void Update() { if (!SimulationTime.Advancing) return; if (CaptureFrozen) return; if (!paused) elapsed += SimulationTime.deltaTime; Evaluate(elapsed); }

        public void Evaluate(float seconds)
        {
            // Auto runs 4 s of walking followed by the 5.25 s charge sequence, so its time is
            // shifted back by 4 once the walk is over.
            float cycle = mode == PreviewMode.Walk ? 4f : mode == PreviewMode.Charge ? 5.25f : 9.25f;
            float loop = Mathf.Repeat(seconds, cycle);
            bool walkOnly = mode == PreviewMode.Walk || (mode == PreviewMode.Auto && loop < 4f);
            float time = loop - (mode == PreviewMode.Auto ? 4f : 0f);
            string clip; float clipTime, displacement = 0f; bool visible = true;
            // Walk's normalized time runs from 0 to 2 over its 4 s, giving two loops; Charge loops
            // four times in its 2 s while moving linearly out to chargeDistance.
            if (walkOnly) { clip = "Walk"; clipTime = loop / 2f; Phase = "걷기"; }
            else if (time < 2f) { clip = "Anticipation"; clipTime = time / 2f; Phase = "돌진 준비 · 앞발 구르기"; }
            else if (time < 4f)
            { clip = "Charge"; clipTime = (time - 2f) / 0.5f; displacement = chargeDistance * (time - 2f) / 2f; Phase = "전진 돌진"; }
            else { clip = "Idle"; clipTime = (time - 4f) / 3f; displacement = chargeDistance; visible = time < 5f; Phase = "정지"; }
            // After the charge the body holds at chargeDistance and is hidden from 5 s to 5.25 s,
            // so the wrap back to the start isn't seen.
            transform.position = startPosition + Vector3.forward * displacement;
            if (skins == null) skins = GetComponentsInChildren<Renderer>();
            foreach (var renderer in skins) renderer.enabled = visible;
            animator.applyRootMotion = false; animator.speed = 0f; animator.Play(clip, 0, clipTime); animator.Update(0f);
        }

        private void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var oldMatrix = GUI.matrix;
            float scale = Mathf.Max(0.55f, Screen.width / 1280f);
            GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1f));
            // Dividing the screen height by the scale keeps the panel 100 scaled units above the
            // bottom edge.
            float top = Screen.height / scale - 100f;
            var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 };
            GUI.Box(new Rect(18, top, 900, 88), GUIContent.none);
            GUI.Label(new Rect(34, top + 5, 860, 30), "새 맘모스  ·  " + Phase + (paused ? "  (일시정지)" : ""), label);
            if (GUI.Button(new Rect(34, top + 42, 135, 34), "자동 반복", button)) SelectMode(PreviewMode.Auto);
            if (GUI.Button(new Rect(181, top + 42, 135, 34), "걷기", button)) SelectMode(PreviewMode.Walk);
            if (GUI.Button(new Rect(328, top + 42, 135, 34), "돌진", button)) SelectMode(PreviewMode.Charge);
            if (GUI.Button(new Rect(475, top + 42, 135, 34), paused ? "재생" : "일시정지", button)) paused = !paused;
            if (GUI.Button(new Rect(622, top + 42, 135, 34), "다시 시작", button)) { elapsed = 0f; Evaluate(0f); }
            GUI.matrix = oldMatrix;
        }
        private void OnDisable()
        {
            if (animator != null) animator.speed = 1f;
            // Restores the Animator speed and the renderers that Evaluate changed.
            if (skins != null) foreach (var renderer in skins) if (renderer != null) renderer.enabled = true;
        }
        private void OnDestroy() { if (font != null) Destroy(font); }
    }
}
