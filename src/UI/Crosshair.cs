/*
 * Drives the centre crosshair from the local player's InteractionDetector. Strokes show an idle or
 * target colour, flash a hit colour at a larger scale briefly after a hit, and hide while the
 * departure countdown is up. Update first rebinds the detector, then ticks the hit timer and calls
 * Apply, which also drives a bow charge reticle and a hit marker that are both created the first
 * time they are needed. Stroke scales are captured once and reapplied from that copy, so the hit
 * enlargement never compounds.
 */
using CallaDex.Combat;
using CallaDex.Interaction;
using CallaDex.Player;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    // 화면 중앙 십자 조준점. 조준 상태를 색으로만 표시하고, 데미지는 계산하지 않는다.
    // 탐지기는 로컬 플레이어 하위에서 찾으며, 아바타가 교체돼도 다시 묶는다 — 실시간 갱신이 아니라
    // 짧은 간격 재확인이다.
    public class Crosshair : MonoBehaviour
    {
        [Tooltip("조준 대상이 없을 때 색.")]
        [SerializeField] Color idleColor = new Color(1f, 1f, 1f, 0.55f);
        [Tooltip("조준 대상이 있을 때 색.")]
        [SerializeField] Color targetColor = new Color(1f, 0.85f, 0.25f, 1f);
        [Tooltip("내 공격이 실제로 맞았을 때 잠깐 바뀌는 색.")]
        [SerializeField] Color hitColor = new Color(1f, 0.32f, 0.22f, 1f);
        [Tooltip("명중 표시 동안 조준점 크기 배율.")]
        [SerializeField, Min(1f)] float hitScale = 1.35f;
        [Tooltip("십자를 이루는 이미지들. 가로/세로 두 장을 넣는다.")]
        [SerializeField] Graphic[] strokes;
        [Tooltip("로컬 플레이어를 다시 찾는 간격(초). 아바타 교체를 따라잡는 주기다.")]
        [SerializeField, Min(0.05f)] float rebindInterval = 0.25f;
        [Tooltip("조준 상태를 읽을 탐지기. 비우면 로컬 플레이어에서 찾는다.\n플레이어가 씬에 미리 놓인 단독 검증 씬에서만 직접 꽂는다.")]
        [SerializeField] InteractionDetector detector;

        /// <summary>
        /// Player whose detector is bound; compared by reference to notice an avatar swap.
        /// </summary>
        Transform boundPlayer;
        InteractionDetector boundDetector;
        float nextRebind;
        float hitRemaining;
        RawImage hitMarker;                 // 누가 실제로 맞았는지 보인다 — 점수가 아니다(원칙 11).
        /// <summary>
        /// Original stroke scales; the hit enlargement always starts from these.
        /// </summary>
        Vector3[] strokeScales;
        BowChargeReticle bowReticle;        // 활 차지 감각.

        public void BindStrokes(params Graphic[] graphics)
        {
            // Puts the old strokes back to their original scale before swapping, then clears the
            // cache so the new strokes are captured on the next Apply.
            RestoreScales();
            strokes = graphics;
            strokeScales = null;
        }

        public float HitRemaining => hitRemaining;

        /// <summary>
        /// The flash lasts 0.10 s of unscaled time, and a new hit restarts it rather than extending
        /// it.
        /// </summary>
        public void MarkHit() => hitRemaining = 0.10f;

        void OnEnable()
        {
            // Zero forces a lookup on the first Update.
            nextRebind = 0f;
            boundPlayer = null;
            hitRemaining = 0f;
            CombatFeedbackPresenter.CrosshairHit += MarkHit;
            Apply(false, false);
        }

        void OnDisable()
        {
            CombatFeedbackPresenter.CrosshairHit -= MarkHit;
            hitRemaining = 0f;
            if (hitMarker != null) hitMarker.enabled = false;
            bowReticle?.Apply(false, 0f, 1f);
            // Without this, disabling mid-flash would leave the strokes enlarged.
            RestoreScales();
            Unbind();
        }

        void Update()
        {
            RebindIfNeeded();
            if (hitRemaining > 0f)
                hitRemaining = Mathf.Max(0f, hitRemaining - Time.unscaledDeltaTime);
            // 이탈 접수 창이 열려 있으면(MaintenanceDepartureView.CountdownVisible) 조준점도 숨겨
            // O / X 선택지가 화면 중앙에 바로 보이도록 한다.
            bool visible = !MaintenanceDepartureView.CountdownVisible
                && boundDetector != null && boundDetector.isActiveAndEnabled;
            Apply(visible, visible && boundDetector.CurrentTarget != null);
        }

        void RebindIfNeeded()
        {
            // A detector assigned in the inspector overrides the player lookup entirely.
            if (detector != null)
            {
                if (boundDetector != detector)
                {
                    Unbind();
                    boundDetector = detector;
                }
                return;
            }
            // With no player bound the lookup runs every frame; once bound it runs at most once
            // per rebindInterval, so 0.25 s gives four lookups a second.
            if (boundPlayer != null && Time.time < nextRebind)
                return;
            nextRebind = Time.time + rebindInterval;
            var current = LocalPlayer.Find();
            if (current == boundPlayer)
                return;
            Unbind();
            boundPlayer = current;
            if (current == null)
                return;
            // Includes inactive children, so a disabled detector still binds; Update keeps the
            // crosshair hidden until the detector is active and enabled.
            boundDetector = current.GetComponentInChildren<InteractionDetector>(true);
        }

        void Unbind()
        {
            boundDetector = null;
            boundPlayer = null;
        }

        void Apply(bool visible, bool hasTarget)
        {
            if (strokes == null)
                return;
            bool hitThisFrame = hitRemaining > 0f;
            BowPosePresenter bow = boundDetector != null
                ? boundDetector.GetComponentInParent<BowPosePresenter>() : null;
            bool drawing = visible && bow != null
                && bow.Pose.Drawing;
            // The reticle is created on the first draw and kept afterwards.
            if (drawing && bowReticle == null)
                bowReticle = new BowChargeReticle(transform);
            // For the scale passed below, an 1800 px tall screen with a canvas scale factor of 2
            // gives 1800 / 900 / 2 = 1; the Max guards against a zero scale factor.
            Canvas canvas = GetComponentInParent<Canvas>();
            // 스케일 팩터가 있는 다른 해상도에서도 같은 물리 두께와 간격을 유지한다.
            bowReticle?.Apply(drawing, bow != null ? bow.Pose.Charge(bow.Now) : 0f,
                Screen.height / 900f / (canvas != null ? Mathf.Max(0.001f, canvas.rootCanvas.scaleFactor) : 1f));
            if (hitThisFrame && hitMarker == null)
            {
                // The marker is built on the first hit as a centred 42 by 42 image that ignores
                // raycasts, so it never blocks UI clicks.
                var go = new GameObject("Combat hit marker", typeof(RectTransform), typeof(RawImage));
                go.transform.SetParent(transform, false);
                hitMarker = go.GetComponent<RawImage>();
                hitMarker.texture = Resources.Load<Texture2D>("Combat/Feedback/HitMarker");
                hitMarker.raycastTarget = false;
                hitMarker.rectTransform.anchorMin = hitMarker.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
                hitMarker.rectTransform.sizeDelta = new Vector2(42, 42);
            }
            if (hitMarker != null) hitMarker.enabled = visible && hitThisFrame;
            // A hit outranks a target, and a target outranks idle.
            Color color = hitThisFrame ? hitColor : hasTarget ? targetColor : idleColor;
            CaptureScales();
            for (int a = 0; a < strokes.Length; a++)
            {
                var stroke = strokes[a];
                if (stroke == null)
                    continue;
                if (stroke.enabled != visible)
                    stroke.enabled = visible;
                if (visible)
                    stroke.color = color;
                // An original scale of 1 becomes 1.35 with the default hitScale, then returns to 1
                // once the timer reaches 0.
                stroke.rectTransform.localScale = hitThisFrame ? strokeScales[a] * hitScale : strokeScales[a];
            }
        }

        void CaptureScales()
        {
            // Recaptures whenever the stroke count changes; null strokes are given a scale of one.
            if (strokeScales != null && strokeScales.Length == strokes.Length)
                return;
            strokeScales = new Vector3[strokes.Length];
            for (int a = 0; a < strokes.Length; a++)
                strokeScales[a] = strokes[a] != null ? strokes[a].rectTransform.localScale : Vector3.one;
        }

        void RestoreScales()
        {
            // Nothing is restored until scales were captured for a stroke array of this exact
            // length.
            if (strokes == null || strokeScales == null || strokeScales.Length != strokes.Length)
                return;
            for (int a = 0; a < strokes.Length; a++)
                if (strokes[a] != null)
                    strokes[a].rectTransform.localScale = strokeScales[a];
        }
    }
}
