/*
 * Runs a looping preview of the mammoth waking up, driven by simulation time. Restart rebuilds the
 * core, the animation player, the effects and the attack set, and puts the actor and player back
 * at their start positions. Each Step advances the core with the player's position, walks the
 * actor forward once the core lets it act, and then calls Present to update the animation and
 * effects. The on-screen buttons switch between the automatic cycle and manual control.
 */
using CallaDex.Boss;
using CallaDex.Core;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Stage
{
    public sealed class MammothWakePreview : MonoBehaviour
    {
        public Animator animator;
        public Transform actor, player;
        public Camera previewCamera;
        public MammothCore Core { get; private set; }
        public MammothAnimationPlayer Animation { get; private set; }
        public MammothWakePresentation Effects { get; private set; }
        public double Elapsed { get; private set; }
        public bool AutoCycle = true;
        public bool Frozen;
        MammothAttacks attacks; Font font; ulong attempt;
        /// <summary>
        /// The previous effects are disposed before they are replaced. The attempt counter goes up
        /// on every restart and is passed to the effects so they can tell runs apart.
        /// </summary>
        public void Restart() { Effects?.Dispose(); Elapsed = 0; attempt++; actor.position = Vector3.zero; player.position = new Vector3(0,.8f,13); Core = new MammothCore(MammothRules.Current, new MammothEncounterArea{radiusX=12,radiusZ=12},1); Animation = new MammothAnimationPlayer(animator); Effects = new MammothWakePresentation(actor, animator); attacks = new MammothAttacks(MammothRules.Current.Attacks, 0); Present(); }
        void Start() { foreach(var notice in FindObjectsByType<EnemyNoticeHud>(FindObjectsSortMode.None)) notice.gameObject.SetActive(false); Restart(); }
        void Update()
        {
            if (!SimulationTime.Advancing || Frozen || Core == null) return;
            Step(SimulationTime.deltaTime);
            // Auto-cycle restarts the sequence six seconds after the wake duration has passed.
            if (AutoCycle && Elapsed > MammothRules.Current.WakeSeconds + 6) Restart();
        }
        public void EnterRange() => player.position = new Vector3(0,.8f,11.8f);
        public void Step(float dt)
        {
            Elapsed += dt;
            // Two seconds after a restart, if the mammoth is still asleep, auto-cycle moves the
            // player from z 13 to z 11.8.
            if (AutoCycle && Elapsed >= 2 && Core.Phase == MammothPhase.Asleep) EnterRange();
            Core.TryEnter(1, player.position.x, player.position.z, Elapsed); Core.Tick(Elapsed);
            // The actor moves at 2 units per second toward z 5, so starting from 0 it arrives
            // after 2.5 seconds.
            if (Core.CanAct(Elapsed)) actor.position = Vector3.MoveTowards(actor.position, new Vector3(0,0,5), dt*2);
            Present();
        }
        public void Present()
        {
            // Attack animation runs only when the introduction reports false. The flag stays true
            // until the actor reaches z 5.
            if (!Animation.EvaluateIntroduction(Core.Phase, Elapsed, Core.AwakeAt)) Animation.Evaluate(attacks, Elapsed, actor.position.z < 4.99f);
            Effects.Present(attempt, Core.Phase, Elapsed, Core.AwakeAt);
        }
        void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 }; var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 };
            // The scale is width divided by 1280: a 1920-pixel screen gives 1.5, and screens
            // narrower than 768 pixels stay at 0.6.
            var old = GUI.matrix; float scale = Mathf.Max(.6f, Screen.width/1280f); GUI.matrix = Matrix4x4.Scale(new Vector3(scale,scale,1));
            GUI.Box(new Rect(20,20,1000,105), GUIContent.none);
            string phase = Core?.Phase == MammothPhase.Asleep ? "수면 · 플레이어 접근 대기" : Core?.Phase == MammothPhase.Waking ? "기상 · 분노의 포효" : "전투 시작 · 추적";
            GUI.Label(new Rect(35,27,950,32), $"{phase}   |   포효 {Effects?.RoarCount ?? 0}회", label);
            // The manual buttons turn auto-cycle off, so Step and Update stop moving the player
            // and stop restarting on their own.
            if (GUI.Button(new Rect(35,70,200,38), "플레이어 범위 진입", button)) { AutoCycle=false; EnterRange(); }
            if (GUI.Button(new Rect(250,70,200,38), "다시 잠들기", button)) { AutoCycle=false; Restart(); }
            if (GUI.Button(new Rect(465,70,200,38), "전체 반복", button)) { AutoCycle=true; Frozen=false; Restart(); }
            if (GUI.Button(new Rect(680,70,200,38), Frozen ? "재생" : "일시정지", button)) Frozen=!Frozen;
            GUI.matrix = old;
        }
        /// <summary>
        /// The font is created at runtime in OnGUI, so it is destroyed here together with the
        /// effects.
        /// </summary>
        void OnDestroy() { Effects?.Dispose(); if (font != null) Destroy(font); }
    }
}
