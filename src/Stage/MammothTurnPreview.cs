/*
 * Checks the Mammoth's walking turns and in-place pivot using the shared movement rules. Select
 * resets the actor and reuses one MammothTurningMotion and one animation player. Each Step turns
 * the actor toward a yaw chosen by mode, moves it forward while walking, and passes the real
 * distance moved into the motion so its pose feeds the animation. Update advances with simulation
 * time, and after 10.6 s it reselects either the same mode or, when auto cycling, the next one.
 */
using UnityEngine;
using CallaDex.Boss;
using CallaDex.Core;
using CallaDex.UI;

namespace CallaDex.Stage
{
    /// <summary>실제 맘모스 메시와 보스 이동 판정으로 제자리 회전을 검증한다.</summary>
    public sealed class MammothTurnPreview : MonoBehaviour
    {
        public Animator animator; public Transform actor; public Camera previewCamera; public bool Frozen;
        public bool AutoCycle = true;
        public enum Mode { Walk, Left, Right, Pivot }
        public Mode CurrentMode { get; private set; } public float Elapsed { get; private set; }
        public MammothTurningMotion Motion { get; private set; } public MammothAnimationPlayer Animation { get; private set; }
        Font font;
        private void Start() { foreach (var hud in Object.FindObjectsByType<EnemyNoticeHud>(FindObjectsSortMode.None)) hud.gameObject.SetActive(false); Select(Mode.Walk); }
        public void Select(Mode mode)
        {
            CurrentMode = mode; Elapsed = 0;
            actor.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            // 화면 표시와 테스트가 따로 값을 복제하지 않도록 이동 규칙 원본을 그대로 사용한다.
            Motion ??= new MammothTurningMotion(actor, animator); Animation ??= new MammothAnimationPlayer(animator);
            Motion.Reset(); Animation.Reset();
            Animation.Evaluate(null, 0, false, false, default);
            MoveCamera();
        }
        /// <summary>
        /// Auto order is Walk, Left, Right, Pivot, then back to Walk through the modulo 4.
        /// </summary>
        private void Update() { if (!SimulationTime.Advancing) return; if (Frozen) return; Step(SimulationTime.deltaTime); if (Elapsed >= 10.6f) Select(AutoCycle ? (Mode)(((int)CurrentMode + 1) % 4) : CurrentMode); }
        public void Step(float dt)
        {
            Elapsed += dt;
            // Walking runs from 0.5 s to 8 s; Pivot never walks, so it turns in place.
            bool walking = Elapsed >= .5f && Elapsed < 8 && CurrentMode != Mode.Pivot;
            var speed = MammothRules.Current.Chase.speed;
            float start = actor.eulerAngles.y;
            var previous = actor.position;
            // Targets are absolute yaws from the identity start: -90 left, 90 right, 180 pivot, 0
            // straight.
            float target = CurrentMode == Mode.Left ? -90 : CurrentMode == Mode.Right ? 90 : CurrentMode == Mode.Pivot ? 180 : 0;
            if (Elapsed >= .5f)
            {
                // Walking turns are tied to the gait at 30 degrees per MetersPerCycle travelled;
                // for example 3 m/s at 2 m per cycle gives 45 degrees per second. Pivot uses the
                // rule's own turn rate instead.
                float turn = CurrentMode == Mode.Pivot ? MammothRules.Current.Chase.turnDegreesPerSecond : speed / Motion.MetersPerCycle * 30f;
                actor.rotation = Quaternion.Euler(0, Mathf.MoveTowardsAngle(start, target, turn * dt), 0);
            }
            if (walking)
            {
                // 이번 프레임 회전 전후의 평균 방향으로 전진한다.
                float delta = Mathf.DeltaAngle(start, actor.eulerAngles.y);
                actor.position += Quaternion.Euler(0, start + delta * .5f, 0) * Vector3.forward * (speed * dt);
            }
            // Motion receives the distance actually covered this frame, which is zero in Pivot
            // mode.
            var pose = Motion.Advance(dt, walking, null, false, Vector3.Distance(previous, actor.position));
            Animation.Evaluate(null, Elapsed, walking, false, pose);
            MoveCamera();
        }
        private void MoveCamera()
        {
            var focus = actor.position + new Vector3(0, 2.4f, 0); previewCamera.transform.position = focus + new Vector3(16, 10, 20);
            previewCamera.transform.LookAt(focus);
        }
        private void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 }; var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            string mode = CurrentMode == Mode.Left ? "좌회전" : CurrentMode == Mode.Right ? "우회전" : CurrentMode == Mode.Pivot ? "제자리 회전" : "걷기";
            GUI.Box(new Rect(18, 18, 920, 105), GUIContent.none);
            // Yaw comes from the motion object and prints as empty if that object doesn't exist
            // yet.
            GUI.Label(new Rect(32, 24, 890, 32), $"매머드 {mode} · 걷기 {MammothRules.Current.Chase.speed:0.0}m/s · 방향 {Motion?.Yaw:0}°", label);
            if (GUI.Button(new Rect(32, 66, 130, 38), "걷기", button)) { AutoCycle = false; Select(Mode.Walk); }
            if (GUI.Button(new Rect(180, 66, 130, 38), "좌회전", button)) { AutoCycle = false; Select(Mode.Left); }
            if (GUI.Button(new Rect(328, 66, 130, 38), "우회전", button)) { AutoCycle = false; Select(Mode.Right); }
            if (GUI.Button(new Rect(476, 66, 130, 38), "제자리 회전", button)) { AutoCycle = false; Select(Mode.Pivot); }
            if (GUI.Button(new Rect(624, 66, 130, 38), "전체 반복", button)) { AutoCycle = true; Frozen = false; Select(Mode.Walk); }
            if (GUI.Button(new Rect(772, 66, 145, 38), Frozen ? "재생" : "일시정지", button)) Frozen = !Frozen;
        }
        private void OnDestroy() { if (font != null) Destroy(font); }
    }
}
