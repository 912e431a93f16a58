/*
 * Replays a Mammoth charge into an obstacle and the stun that follows, using the real
 * MammothAttacks logic. Restart rebuilds the animation player, stun presentation and attack state,
 * then starts a charge toward a fixed point. Each Step advances the charge until it reports
 * Blocked, then records the impact time and a stun lasting the configured boss stun seconds. From
 * then on the presentation is driven by Elapsed, the impact time and the stun, while the camera
 * follows the actor. Update restarts the run 1.2 s after the stun expires.
 */
using UnityEngine;
using CallaDex.Boss;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.UI;

namespace CallaDex.Stage
{
    /// <summary>실제 매머드와 보스 판정으로 충돌 기절 연출을 0.0초의 처음부터 검증한다.</summary>
    public sealed class MammothStunPreview : MonoBehaviour
    {
        public Transform actor; public Animator animator; public Camera previewCamera; public bool Frozen;
        public bool CloseUp;
        public double Elapsed { get; private set; } public MammothStunPresentation Presentation { get; private set; }
        public MammothAttacks Attacks { get; private set; }
        public double ImpactAt { get; private set; } = double.NaN;
        public static double PreviewStunSeconds => MammothRules.Current.Attacks.charge.bossStunSeconds;
        public const float BarrierZ = 14f;
        MammothAnimationPlayer animationPlayer; TimedEffect stun;
        readonly System.Collections.Generic.List<ulong> hits = new System.Collections.Generic.List<ulong>(); Vector2 position;
        Font font; Transform head;

        private void Start()
        {
            // Enemy notice HUDs in the scene are switched off once so they don't cover the
            // preview.
            foreach (var hud in Object.FindObjectsByType<EnemyNoticeHud>(FindObjectsSortMode.None)) hud.gameObject.SetActive(false);
            Restart();
        }

        public void Restart()
        {
            Presentation?.Dispose(); actor.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            animationPlayer = new MammothAnimationPlayer(animator); animator.Rebind();
            animationPlayer.Evaluate(null, 0, false, false, default);
            Presentation = new MammothStunPresentation(actor, animator);
            // Head is looked up by name for the close-up camera; if none is found, the camera
            // keeps the body focus.
            head = System.Array.Find(animator.GetComponentsInChildren<Transform>(), t => t.name == "Head");
            // 잠든 눈꺼풀 장식은 이 연출에 쓰지 않으므로 매번 시작할 때 숨긴다.
            foreach (var renderer in animator.GetComponentsInChildren<SkinnedMeshRenderer>())
                if (renderer.name.StartsWith("SleepLid.") || renderer.name.StartsWith("SleepCrease.")) renderer.enabled = false;
            Elapsed = 0; ImpactAt = double.NaN; position = Vector2.zero; stun = null;
            // The attack state is rebuilt and woken at time 0 so each replay starts its charge
            // from the same state.
            Attacks = new MammothAttacks(MammothRules.Current.Attacks, 0); Attacks.Awaken(0);
            // 고정된 목표 지점으로 돌진을 시작해 앞의 장애물에 곧바로 부딪히게 한다.
            var destination = new Vector2(0, 20);
            Attacks.TryStart(0, position, 1, destination, new[] { destination }, false);
            MoveCamera();
        }

        private void Update() { if (!SimulationTime.Advancing) return; if (Frozen) return; Step(SimulationTime.deltaTime);
            if (stun != null && Elapsed > stun.ExpiresAt + 1.2) Restart();
        }

        public void Step(float dt)
        {
            Elapsed += dt; bool impact = false;
            if (double.IsNaN(ImpactAt))
            {
                // The charge is blocked once the position reaches 10.8 on the forward axis, and
                // the empty target list means nothing can be hit; hits is cleared every frame.
                Attacks.Depart(Elapsed); hits.Clear(); position = Attacks.AdvanceCharge(Elapsed, position, dt, p => p.y >= 10.8f, System.Array.Empty<(ulong, Vector2)>(), hits);
                if (Attacks.ChargeEnd == MammothChargeEnd.Blocked)
                {
                    ImpactAt = Elapsed; impact = true;
                    double at = ImpactAt;
                    // The stun begins at the impact instant, so with a stun time of, for example,
                    // 3 s the preview restarts just after ImpactAt + 4.2.
                    stun = new TimedEffect { Kind = EffectKind.Stun, EffectId = 1, StartedAt = at, ExpiresAt = at + PreviewStunSeconds, Subject = new CombatantRef { Kind = CombatantKind.Boss, Id = 1 } };
                }
            }
            // The 2D charge position maps x to world x and y to world z.
            actor.position = new Vector3(position.x, 0, position.y);
            // The impact frame skips body evaluation; after it, Attacks is no longer passed in, so
            // only pre-impact frames hand the charge state to the player.
            if (!impact) animationPlayer.Evaluate(double.IsNaN(ImpactAt) ? Attacks : null, Elapsed, false, false, default);
            Presentation.Present(1, true, Elapsed, stun, ImpactAt);
            MoveCamera();
        }

        public void Seek(double time)
        {
            Restart();
            while (Elapsed < time - 1e-5) Step((float)System.Math.Min(1.0 / 60.0, time - Elapsed));
        }

        private void MoveCamera()
        {
            var focus = CloseUp && head != null ? head.position + Vector3.up * 1.3f : actor.position + new Vector3(0, 3.9f, 1.2f);
            previewCamera.orthographicSize = CloseUp ? 3.5f : 6.8f;
            previewCamera.transform.position = focus + (CloseUp ? new Vector3(2, 2, 20) : new Vector3(13, 8, 20));
            previewCamera.transform.LookAt(focus);
        }

        private void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 }; var label = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            GUI.Box(new Rect(18, 18, 735, 103), GUIContent.none);
            // The caption is checked in order: no impact yet, under 0.5 s after impact, before the
            // stun start, while the stun is active (remaining seconds clamped at zero, one
            // decimal), and otherwise recovery.
            string text = double.IsNaN(ImpactAt) ? "돌진 준비 → 장애물 충돌" : Presentation.Impact.Age < .5f ? "꽝! · 충돌 반동" :
                Elapsed < stun.StartedAt ? "충격으로 휘청거림 → 기절" : Presentation.Active ? $"헤롱헤롱 · 기절 {Mathf.Max(0f, (float)(stun.ExpiresAt - Elapsed)):0.0}초" : "정신 차리기";
            GUI.Label(new Rect(32, 23, 700, 30), "매머드 · " + text, label);
            if (GUI.Button(new Rect(32, 65, 190, 40), "충돌부터 다시 보기", button)) { CloseUp = false; Frozen = false; Restart(); }
            if (GUI.Button(new Rect(237, 65, 190, 40), CloseUp ? "전체 모습" : "얼굴 가까이", button)) { CloseUp = !CloseUp; MoveCamera(); }
            if (GUI.Button(new Rect(442, 65, 150, 40), Frozen ? "재생" : "일시정지", button)) Frozen = !Frozen;
        }
        private void OnDestroy() { Presentation?.Dispose(); if (font != null) Destroy(font); }
    }
}
