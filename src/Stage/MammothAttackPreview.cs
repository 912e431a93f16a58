/*
 * A preview harness for the mammoth attacks. Select builds fresh MammothAttacks with seed 0,
 * places the target at a fixed distance per pattern, and starts the attack. Update steps it with
 * simulation delta time. Once the attack has ended plus 1.2 seconds, it selects the next pattern
 * in the Stab, Slam, Charge cycle, or repeats the same one. Step advances the charge or resolves a
 * due strike, counting hits and recoloring the markers that were hit. Seek replays a pattern at
 * fixed 60 Hz steps. OnGUI shows the status and buttons to pick, cycle or pause patterns.
 */
using System;
using System.Collections.Generic;
using CallaDex.Boss;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    public sealed class MammothAttackPreview : MonoBehaviour
    {
        public Animator animator;
        public Transform visual;
        public Transform target;
        public Camera previewCamera;
        public Transform[] areaTargets;
        public GameObject sweepArea;
        public MammothPattern Pattern { get; private set; } = MammothPattern.Stab;
        public MammothAttacks Attacks { get; private set; }
        public MammothAnimationPlayer Animation { get; private set; }
        public double Elapsed { get; private set; }
        public int HitCount { get; private set; }
        public bool Frozen { get; set; }
        public string Phase => Attacks != null ? Attacks.Phase.ToString() : "";
        public bool AutoCycle = true;
        private Vector2 position, targetPosition;
        private Font font;

        private void OnEnable()
        {
            // Auto-selects only when animator, visual and target are all assigned, because Select
            // uses them directly.
            if (animator != null && visual != null && target != null) Select(MammothPattern.Stab);
        }

        private void Start()
        {
            // Hide enemy notice HUDs so the preview shows only the attack.
            var notices = FindObjectsByType<UI.EnemyNoticeHud>(FindObjectsSortMode.None);
            for (int i = 0; i < notices.Length; i++) notices[i].gameObject.SetActive(false);
        }

        public void Select(MammothPattern pattern)
        {
            Pattern = pattern;
            Elapsed = 0;
            HitCount = 0;
            position = Vector2.zero;
            visual.localPosition = Vector3.zero;
            // Every selection starts from fresh attack state, so hit timing repeats exactly
            // between cycles.
            Attacks = new MammothAttacks(MammothRules.Current.Attacks, chargeSeed: 0);
            // Charge is awakened before TryStart.
            if (pattern == MammothPattern.Charge) Attacks.Awaken(0);
            if (Animation == null) Animation = new MammothAnimationPlayer(animator);
            Animation.Reset();
            // Fixed target distances keep each attack visible in the preview.
            targetPosition = new Vector2(0,
                pattern == MammothPattern.Charge ? 18f
                : pattern == MammothPattern.Stab ? 8.2f : 5);
            var targets = new List<Vector2> { targetPosition };
            // Slam also gets a second target at (1, 1).
            if (pattern == MammothPattern.Slam) targets.Add(new Vector2(1, 1));
            // If the start fails or picks another pattern, an error is logged but the preview
            // keeps running.
            if (!Attacks.TryStart(0, position, 1, targetPosition, targets, false)
                || Attacks.Pattern != pattern)
                Debug.LogError("Mammoth preview could not select " + pattern);
            target.position = new Vector3(targetPosition.x, 0.5f, targetPosition.y);
            // The sweep area and area markers are shown only for Stab, and every marker goes back
            // to the unhit color.
            if (sweepArea != null) sweepArea.SetActive(pattern == MammothPattern.Stab);
            if (areaTargets != null)
                for (int i = 0; i < areaTargets.Length; i++)
                {
                    areaTargets[i].gameObject.SetActive(pattern == MammothPattern.Stab);
                    ColorTarget(areaTargets[i], false);
                }
            ColorTarget(target, false);
            Animation.Evaluate(Attacks, 0, false);
            MoveCamera();
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (Frozen || Attacks == null) return;
            Step(SimulationTime.deltaTime);
            // For example, with EndAt 3.0 the next pattern is selected once Elapsed passes 4.2.
            if (Elapsed > Attacks.EndAt + 1.2)
                Select(AutoCycle ? Pattern == MammothPattern.Stab ? MammothPattern.Slam
                    : Pattern == MammothPattern.Slam ? MammothPattern.Charge : MammothPattern.Stab : Pattern);
        }

        public void Step(float dt)
        {
            Elapsed += dt;
            // Charge moves through AdvanceCharge toward a single target with id 1. The hits buffer
            // is cleared first, so HitCount only adds this step's hits.
            if (Attacks.Pattern == MammothPattern.Charge)
            {
                Attacks.Depart(Elapsed);
                hits.Clear();
                position = Attacks.AdvanceCharge(Elapsed, position, dt, _ => false,
                    new List<(ulong, Vector2)> { (1UL, targetPosition) }, hits);
                HitCount += hits.Count;
            }
            else if (Attacks.StrikeDue(Elapsed))
            {
                if (Attacks.Hits(position, targetPosition))
                {
                    HitCount++;
                    ColorTarget(target, true);
                }
                if (Pattern == MammothPattern.Stab && areaTargets != null)
                    foreach (var marker in areaTargets)
                        if (Attacks.Hits(position, new Vector2(marker.position.x, marker.position.z)))
                        {
                            HitCount++;
                            ColorTarget(marker, true);
                        }
                Attacks.MarkStruck();
            }
            visual.localPosition = new Vector3(position.x, 0, position.y);
            Animation.Evaluate(Attacks, Elapsed, false);
            MoveCamera();
        }

        /// <summary>Selects a pattern and steps it at a fixed 60 Hz rate up to the given time.</summary>
        public void Seek(MammothPattern pattern, float seconds)
        {
            Select(pattern);
            // The 1e-5 tolerance stops float error from adding a tiny extra step. For 0.05
            // seconds, this takes about three steps of 1/60, with the last step clamped to the
            // remainder.
            while (Elapsed < seconds - 1e-5)
                Step((float)Math.Min(1.0 / 60.0, seconds - Elapsed));
        }

        private void MoveCamera()
        {
            if (previewCamera == null) return;
            // The camera aims at a point above and ahead of the visual. Slam uses a lower, wider
            // offset than the other patterns.
            var center = visual.position + new Vector3(0, 2.0f, 2.4f);
            previewCamera.transform.position = center + (Pattern == MammothPattern.Slam
                ? new Vector3(18, 10, 20) : new Vector3(14, 18, 22));
            previewCamera.transform.LookAt(center);
        }

        private static void ColorTarget(Transform marker, bool hit)
        {
            var renderer = marker.GetComponent<Renderer>();
            // Builds a new property block on every call, which replaces the renderer's block. The
            // marker must have a Renderer.
            var block = new MaterialPropertyBlock();
            block.SetColor("_BaseColor", hit ? new Color(1f, .25f, .06f) : new Color(.4f, .55f, .62f));
            renderer.SetPropertyBlock(block);
        }

        private void OnGUI()
        {
            if (font == null) font = Font.CreateDynamicFontFromOSFont("Malgun Gothic", 20);
            var previous = GUI.matrix;
            // The GUI is scaled to a 1280-pixel-wide layout with a minimum of 0.6, so a 1920
            // screen gives 1.5. The previous matrix is restored at the end.
            float s = Mathf.Max(.6f, Screen.width / 1280f); GUI.matrix = Matrix4x4.Scale(new Vector3(s, s, 1));
            var style = new GUIStyle(GUI.skin.label) { font = font, fontSize = 20 };
            var button = new GUIStyle(GUI.skin.button) { font = font, fontSize = 18 };
            string label = Pattern == MammothPattern.Stab ? "상아 휘두르기 · 전방 120°"
                : Pattern == MammothPattern.Slam ? "앞발 내려찍기" : "돌진";
            string phase = Attacks?.Phase == MammothAttackPhase.Telegraph ? "준비"
                : Attacks?.Phase == MammothAttackPhase.Charging ? "돌진 중" : "회복";
            GUI.Box(new Rect(20, 20, 960, 106), GUIContent.none);
            GUI.Label(new Rect(36, 26, 930, 32),
                $"{label} · {phase}   |   타격 {HitCount}회   |   이동 {position.magnitude:0.0}m", style);
            // Picking a single pattern turns off auto-cycling. The full-cycle button turns it back
            // on and also unpauses.
            if (GUI.Button(new Rect(36, 70, 170, 38), "상아 휘두르기", button))
            { AutoCycle = false; Select(MammothPattern.Stab); }
            if (GUI.Button(new Rect(218, 70, 170, 38), "앞발 내려찍기", button))
            { AutoCycle = false; Select(MammothPattern.Slam); }
            if (GUI.Button(new Rect(400, 70, 170, 38), "돌진", button))
            { AutoCycle = false; Select(MammothPattern.Charge); }
            if (GUI.Button(new Rect(582, 70, 170, 38), "전체 반복", button))
            { AutoCycle = true; Frozen = false; Select(MammothPattern.Stab); }
            if (GUI.Button(new Rect(764, 70, 170, 38), Frozen ? "재생" : "일시정지", button)) Frozen = !Frozen;
            GUI.matrix = previous;
        }

        private void OnDestroy()
        {
            // Destroys the font that OnGUI created from the OS.
            if (font != null) Destroy(font);
        }
        /// <summary>
        /// Reused buffer for the charge hit ids reported in each step.
        /// </summary>
        private readonly List<ulong> hits = new List<ulong>();
    }
}
