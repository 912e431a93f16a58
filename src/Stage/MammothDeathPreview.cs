/*
 * Replays the boss defeat with the real Mammoth rules and mesh. Restart builds a fresh MammothCore
 * that starts awake, plus the animation, eye and fragment presenters. Step advances Elapsed and,
 * in auto mode, kills the boss at 1.2 s and restarts after 10.2 s. Present pushes the core's phase
 * and death time into all three presenters, and the on-screen buttons switch between auto cycling,
 * a manual kill, pausing and three camera angles.
 */
using UnityEngine;
using CallaDex.Boss;
using CallaDex.Core;

namespace CallaDex.Stage
{
    /// <summary>실제 맘모스 메시와 보스 상태기계로 처치 연출을 결정론적으로 검증한다.</summary>
    public sealed class MammothDeathPreview : MonoBehaviour
    {
        public Animator animator; public Camera previewCamera; public double Elapsed { get; private set; }
        public MammothCore Core { get; private set; } public MammothAnimationPlayer Animation { get; private set; }
        public BossDefeatFragments Fragments { get; private set; } public bool Frozen;
        public bool AutoCycle = true;
        private MammothWakePresentation eyes;
        private Font font; private ulong attempt;

        public void Restart()
        {
            // The previous presenters are disposed before new ones replace them, and attempt goes
            // up by one per run before being passed to both presenters' Present calls.
            eyes?.Dispose(); Fragments?.Dispose(); Elapsed = 0; attempt++;
            // 프리뷰는 운영 규칙 값을 그대로 쓰되, 기동 연출은 0초 지점에서 보여 줘야 한다.
            var rules = MammothRules.Current;
            Core = new MammothCore(rules, new MammothEncounterArea { radiusX = 12, radiusZ = 12 }, 1);
            // The entry time is set WakeSeconds before zero, and Tick(0) then brings the core up
            // to the preview's starting clock.
            Core.TryEnter(1, 0, 0, -rules.WakeSeconds); Core.Tick(0);
            // Rebind resets the Animator to its default pose before the new players attach to it.
            animator.Rebind(); Animation = new MammothAnimationPlayer(animator); eyes = new MammothWakePresentation(transform, animator);
            Fragments = new BossDefeatFragments(transform, animator);
            Present();
        }
        private void Start() => Restart();
        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (Frozen) return;
            if (Core != null) Step(SimulationTime.deltaTime);
        }
        public void Kill()
        {
            // Kill also works before Start has run, because a missing core is built first.
            if (Core == null) Restart();
            Core.ApplyDamage(1, Core.MaxHp, Elapsed, out _); Present();
        }
        public void Step(float dt)
        {
            // Auto mode kills at 1.2 s while the boss is alive and restarts past 10.2 s, which
            // leaves about nine seconds for the death sequence; a kill frame presents twice
            // because Kill already calls Present.
            Elapsed += dt; if (AutoCycle && Elapsed >= 1.2 && Core.Alive) Kill(); Present();
            if (AutoCycle && Elapsed > 10.2) Restart();
        }
        public void Present()
        {
            // When EvaluateDeath reports nothing to show, the body falls back to the plain pose
            // evaluation.
            if (!Animation.EvaluateDeath(Core.Phase, Elapsed, Core.DiedAt))
                Animation.Evaluate(null, Elapsed, false, false, default);
            eyes.Present(attempt, Core.Phase, Elapsed, Core.AwakeAt, false, Core.DiedAt);
            Fragments.Present(attempt, Core.Phase == MammothPhase.Dead, Elapsed, Core.DiedAt);
        }
        public void SetView(int view)
        {
            var target = new Vector3(0, 2.6f, -2.2f);
            // View 1 is the side, 2 the front, and any other value the diagonal; all three look at
            // the same point.
            var offset = view == 1 ? new Vector3(-22, 3, 0) : view == 2 ? new Vector3(0, 5, 24) : new Vector3(-18, 4.5f, 22);
            previewCamera.transform.position = target + offset; previewCamera.transform.LookAt(target); previewCamera.orthographicSize = 5.8f;
        }
        private void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 };
            var oldMatrix = GUI.matrix;
            // 1280 폭을 기준으로 GUI 배율을 맞춘다.
            GUI.matrix = Matrix4x4.Scale(Vector3.one * Mathf.Max(0.6f, Screen.width / 1280f));
            GUI.Box(new Rect(20, 20, 1060, 110), GUIContent.none);
            // The caption follows seconds since death: under 1.15, under 1.8, under 7, then
            // finished; with no core or a living boss it shows the waiting text.
            var phaseText = Core == null || Core.Alive ? "전투 대기" : Elapsed - Core.DiedAt < 1.15 ? "사망 · 가볍게 힘이 풀림" :
                Elapsed - Core.DiedAt < 1.8f ? "머리와 귀가 처짐" : Elapsed - Core.DiedAt < 7 ? "몸이 조각으로 흩어지며 사라짐" : "처치 완료";
            GUI.Label(new Rect(35, 27, 1000, 32), "매머드 처치 연출  |  " + phaseText, label);
            // A manual kill turns auto cycling off, so the run is neither killed again nor
            // restarted on its own.
            if (GUI.Button(new Rect(35, 73, 140, 36), "처치하기", button)) { AutoCycle = false; Kill(); }
            if (GUI.Button(new Rect(185, 73, 140, 36), "다시 재생", button)) { AutoCycle = true; Frozen = false; Restart(); }
            if (GUI.Button(new Rect(335, 73, 140, 36), Frozen ? "계속" : "일시정지", button)) Frozen = !Frozen;
            if (GUI.Button(new Rect(485, 73, 140, 36), "사선", button)) SetView(0);
            if (GUI.Button(new Rect(635, 73, 140, 36), "옆모습", button)) SetView(1);
            if (GUI.Button(new Rect(785, 73, 140, 36), "정면", button)) SetView(2);
            GUI.matrix = oldMatrix;
        }
        private void OnDestroy()
        {
            eyes?.Dispose(); Fragments?.Dispose();
            if (font != null) Destroy(font);
        }
    }
}
