/*
 * Shows the king's mood as a filled bar, a number label and a state word, following one
 * KingManager that is either found in the scene or handed in through Bind and ClearBinding.
 * Binding subscribes to OnMoodChanged so the labels react at once, while Update eases the bar
 * toward MoodRatio each frame. Update also tints and shakes the panel as mood falls to 20 or
 * below, and shows an execution warning slot for an alive target seat. Head-loss events feed a
 * KingHeadFeedbackCues that flashes the gauge and is shared with an optional KingMoodLossPopup.
 * After Bind or ClearBinding has run, the scene is no longer searched, so a null binding keeps the
 * waiting display.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// 왕의 기분(헌정도)을 보여 준다.
    /// </summary>
    public class KingMoodGauge : MonoBehaviour
    {
        /// <summary>
        /// When left empty, the King property fills this from the scene, but only while no explicit
        /// binding has been made.
        /// </summary>
        [Header("References")]
        [Tooltip("기분을 읽을 대상. 비우면 씬에서 찾는다.")]
        [SerializeField] KingManager king;
        [Tooltip("채움을 그릴 Image. Image Type 이 Filled 여야 한다.")]
        [SerializeField] Image fill;
        [Tooltip("숫자를 쓸 텍스트. 없어도 게이지만으로 동작한다.")]
        [SerializeField] TMP_Text valueLabel;
        [SerializeField] TMP_Text stateLabel; // 안정/주의/위험 — 색에만 의존하지 않게 글로도 보여 준다

        /// <summary>
        /// The manager whose OnMoodChanged is currently subscribed; it can differ from king while
        /// the component is disabled or before BindCurrent has run.
        /// </summary>
        KingManager bound;
        /// <summary>
        /// Set by Bind and ClearBinding and not cleared by any code here, so after either call the
        /// King property stops searching the scene.
        /// </summary>
        bool hasExplicitBinding;

        [Header("Display")]
        [Tooltip("숫자 표시 형식. {0}=현재 기분, {1}=최대치.")]
        [SerializeField] string format = "{0} / {1}";
        [Tooltip("게이지가 값을 따라가는 속도(초당 비율). 0 이면 즉시 붙는다.")]
        [SerializeField, Min(0f)] float lerpSpeed = 6f;

        [Header("Colors")]
        [Tooltip("기분이 넉넉할 때의 색(#E8C547).")]
        [SerializeField] Color highColor = new Color(0.910f, 0.773f, 0.278f);
        [Tooltip("주의해야 할 때의 색(#E28A2B).")]
        [SerializeField] Color midColor = new Color(0.886f, 0.541f, 0.169f);
        [Tooltip("처형이 임박했을 때의 색(#D7433B).")]
        [SerializeField] Color lowColor = new Color(0.843f, 0.263f, 0.231f);
        /// <summary>
        /// A ratio of mood to MaxMood; at or below it the state is "주의" unless mood is already 20
        /// or less.
        /// </summary>
        [SerializeField, Range(0f, 1f)] float midThreshold = 0.5f;

        /// <summary>
        /// The smoothed ratio the bar actually draws; BindCurrent snaps it to the real ratio.
        /// </summary>
        float shownRatio = 1f;

        [Header("Danger feedback")]
        [SerializeField, Min(0f)] float maxShakePixels = 5f;
        /// <summary>
        /// Passed to the warning view as the slot duration, alongside the time since the current
        /// target appeared.
        /// </summary>
        [SerializeField, Min(0.1f)] float slotSeconds = 2f;

        /// <summary>
        /// Alive players sorted by PlayerId, captured once each time the warned seat changes, so
        /// the list stays fixed while that seat stays the target.
        /// </summary>
        readonly List<PlayerInfo> slotPlayers = new List<PlayerInfo>();

        [Header("Head feedback")]
        [Tooltip("머리 손실이 멈춘 뒤 게이지 강조가 남는 시간(초).")]
        [SerializeField, Min(0.05f)] float headFlashSeconds = 0.35f;

        /// <summary>
        /// Written by HandleHeadFeedback and read both here, for the flash, and by the loss popup
        /// after BindLossPopup.
        /// </summary>
        readonly KingHeadFeedbackCues headCues = new KingHeadFeedbackCues(0.75f);

        RectTransform panelRect;
        Graphic panelBackground;
        Color originalBackground;
        Vector2 shakeOffset;
        ExecutionManager execution;
        StageManager stage;
        GameObject warningPanel;
        ExecutionWarningSlotView warningView;
        float slotStartedAt;
        KingHeadReaction headReaction;
        KingMoodLossPopup lossPopup;
        /// <summary>
        /// -1 means no warning is showing; any change of seat restarts the slot timer and the
        /// player snapshot.
        /// </summary>
        int warnedSeat = -1;
        float headFlash;

        /// <summary>
        /// Returns the explicit king if set; with an explicit binding and no king it returns null
        /// instead of searching.
        /// </summary>
        KingManager King
        {
            get
            {
                if (king != null)
                {
                    return king;
                }
                if (hasExplicitBinding)
                {
                    // 연출이 명시적으로 넘겨받은 뒤에는 조준 밖의 왕이나 다른 객체를 몰래 채택하지 않는다.
                    return null;
                }
                // A found manager is cached in king, so later calls skip the search; when none
                // exists the search repeats on every call.
                return king = FindAnyObjectByType<KingManager>();
            }
        }

        /// <summary>
        /// 오프닝에서 이 게이지대로 다는 부품들을 받는다.
        /// </summary>
        public void BindViews(Image bar, TMP_Text value, TMP_Text state)
        {
            fill = bar;
            valueLabel = value;
            stateLabel = state;

            // 본체가 이미 바인딩돼 있으면 받은 부품에도 지금 값을 얹는다 — 입힘과 구독의 순서를
            // 정하지 않으려고 구독은 한 번만 두고, 여기서는 현재 상태로 즉시 맞춘다.
            if (bound != null)
            {
                // Uses shownRatio rather than the real ratio so the newly given bar does not jump.
                Apply(shownRatio, bound.CurrentMood, bound.MaxMood);
                WriteLabel(bound.CurrentMood, bound.MaxMood);
            }
        }

        /// <summary>떠오르는 표기를 이 게이지가 비우는 바로 그 변화에서 구동하라.</summary>
        public void BindLossPopup(KingMoodLossPopup popup)
        {
            lossPopup = popup;
            if (popup != null)
            {
                // The popup reads the same cues object, so its fade timing matches the gauge
                // flash.
                popup.Track(headCues);
            }
        }

        /// <summary>
        /// 왕 대상을 동시에 모호하게 만들지 않도록 연출이 명시적으로 한 대상을 넘긴다.
        /// </summary>
        public void Bind(KingManager value)
        {
            // Repeating the same explicit binding does nothing, which keeps the subscription and
            // the smoothed bar untouched.
            if (king == value && bound == value && hasExplicitBinding)
            {
                return;
            }

            // Unbinding first drops the old OnMoodChanged and head subscriptions and undoes shake
            // and tint before the target changes.
            UnbindCurrent();
            king = value;
            hasExplicitBinding = true;
            // While disabled, OnEnable performs the binding later.
            if (isActiveAndEnabled)
            {
                BindCurrent();
            }
            if (value == null)
            {
                // 연출 위임이 끝나면 씬의 다른 왕을 즉시 채택하지 않고 HUD 대기 표시로 돌아간다.
                ClearDisplay();
            }
        }

        /// <summary>현재 위임이 유효할 때만 대상 하나를 지운다.</summary>
        public void ClearBinding(KingManager value = null)
        {
            // A clear naming a different king is ignored, so a stale caller cannot drop the
            // current target; a null argument always clears.
            if (value != null && king != value)
            {
                return;
            }
            UnbindCurrent();
            king = null;
            // Kept true so the King property does not start adopting other kings in the scene.
            hasExplicitBinding = true;
            ClearDisplay();
        }

        void OnEnable()
        {
            BindCurrent();
        }

        void OnDisable()
        {
            UnbindCurrent();
        }

        /// <summary>
        /// The label uses the event's value, and Apply passes shownRatio so the bar still eases in
        /// Update while the state word and color follow the new mood at once.
        /// </summary>
        void HandleMoodChanged(float current)
        {
            var active = King;
            WriteLabel(current, active != null ? active.MaxMood : 0f);
            if (active != null)
            {
                Apply(shownRatio, current, active.MaxMood);
            }
        }

        void Update()
        {
            var active = King;
            if (active == null)
            {
                // Runs every frame while there is no king, restoring panel position and color and
                // hiding the popup and warning.
                ResetFeedback();
                ClearDisplay();
                return;
            }

            if (bound == null)
            {
                BindCurrent(); // 인스펙터 참조만 있는 대기 상태에서 먼저 바인딩된 경우
            }

            float target = active.MoodRatio;
            float blend = lerpSpeed > 0f
                ? 1f - Mathf.Exp(-lerpSpeed * SimulationTime.deltaTime)
                : 1f;
            // With lerpSpeed 0 the blend is 1 and the bar snaps to the target.
            shownRatio = Mathf.Lerp(shownRatio, target, blend);

            RefreshHeadFeedback(active);
            Apply(shownRatio, active.CurrentMood, active.MaxMood);

            // Without a StageManager the round counts as active; during Prepare it counts only
            // while the tutorial warning is on.
            bool activeRound = stage == null || stage.CurrentState == StageStateType.InProgress
                || (stage.CurrentState == StageStateType.Prepare && execution != null && execution.TutorialWarningActive);
            // Outside a round MaxMood is passed, so with MaxMood above 20 danger and shake fall to
            // zero.
            ApplyDangerFeedback(activeRound ? active.CurrentMood : active.MaxMood);
            // The warning appears only in an active round at mood 20 or below.
            RefreshWarning(activeRound && active.CurrentMood <= 20f);
        }

        void RefreshHeadFeedback(KingManager active)
        {
            var nextReaction = active != null ? active.HeadReaction : null;
            if (nextReaction != headReaction)
            {
                SubscribeHead(nextReaction);
            }

            // headFlash falls linearly from 1 at a loss to 0 after headFlashSeconds; with 0.35 s,
            // 0.1 s after a loss gives 1 - 0.1/0.35 ≈ 0.71.
            float secondsSinceLoss = (float)headCues.SecondsSinceLoss(SimulationTime.unscaledTimeAsDouble);
            headFlash = headReaction != null
                ? Mathf.Clamp01(1f - secondsSinceLoss / headFlashSeconds)
                : 0f;
        }

        /// <summary>
        /// Moves the handler to the new reaction and clears the cues, flash and popup, so a new
        /// reaction does not inherit the previous episode.
        /// </summary>
        void SubscribeHead(KingHeadReaction value)
        {
            if (headReaction != null)
            {
                headReaction.OnHeadFeedbackChanged -= HandleHeadFeedback;
            }

            headReaction = value;
            headCues.Clear();
            headFlash = 0f;
            if (lossPopup != null)
            {
                lossPopup.Hide();
            }

            if (headReaction != null)
            {
                headReaction.OnHeadFeedbackChanged += HandleHeadFeedback;
            }
        }

        void HandleHeadFeedback(KingHeadLossFeedback feedback)
        {
            // The cue from the shared cues is forwarded to the popup so both react to the same
            // change.
            KingHeadCue cue = headCues.Apply(in feedback, SimulationTime.unscaledTimeAsDouble);
            if (lossPopup != null)
            {
                lossPopup.Present(in cue);
            }
        }

        void ApplyDangerFeedback(float mood)
        {
            // Caching happens on the first call; the background is found by child name and its
            // color saved so the tint can be undone.
            if (panelRect == null)
            {
                panelRect = transform as RectTransform;
                panelBackground = transform.Find("MoodPanelBackground")?.GetComponent<Graphic>();
                if (panelBackground != null)
                {
                    originalBackground = panelBackground.color;
                }
            }

            bool expiring = mood <= 20f;
            // Mood 20 gives 0, 10 gives 0.5, 0 gives 1; any mood above 20 clamps to 0.
            float danger = Mathf.Clamp01(1f - mood / 20f); // 0 안정 ~ 1 위험
            // Pulses between 0 and 1, speeding up from 4 to 12 rad/s as danger rises.
            float breath = 0.5f + 0.5f * Mathf.Sin(SimulationTime.unscaledTime * Mathf.Lerp(4f, 12f, danger));
            float headPulse = headFlash * (0.35f + 0.2f * Mathf.Sin(SimulationTime.unscaledTime * 16f));

            if (panelBackground != null)
            {
                // The weight is the larger of the breathing tint (at most 0.3) and the head pulse
                // (at most 0.55); above 20 mood a head pulse tints toward midColor.
                panelBackground.color = Color.Lerp(originalBackground,
                    expiring ? lowColor : midColor,
                    Mathf.Max(danger * breath * 0.3f, headPulse));
            }

            if (panelRect == null)
            {
                return;
            }
            // Removing last frame's offset before adding the new one keeps the shake from drifting
            // and keeps other moves of the panel.
            panelRect.anchoredPosition -= shakeOffset;
            float intensity = Mathf.Clamp01(1f - mood / 20f);
            // Quadratic in danger: with the default 5 px, mood 10 gives intensity 0.5 and 1.25 px.
            float amount = maxShakePixels * intensity * intensity;
            // Different frequencies for x and y, with y scaled by 0.65, keep the shake from
            // tracing a straight line.
            shakeOffset = amount * new Vector2(
                Mathf.Sin(SimulationTime.unscaledTime * 43f),
                Mathf.Sin(SimulationTime.unscaledTime * 57f) * 0.65f);
            panelRect.anchoredPosition += shakeOffset;
        }

        void RefreshWarning(bool active)
        {
            // The authority reads the seat from ExecutionManager, other peers from the replicated
            // stage state; -1 when inactive or when the source is missing.
            var targetSeat = active
                ? (NetworkAuthority.IsAuthority
                    ? (execution != null ? execution.ExecutionTargetSeat : -1)
                    : StageReplication.Current?.ExecutionTargetSeat ?? -1)
                : -1;
            var players = PlayerSessionManager.Resolve();
            var target = players?.FindBySeat(targetSeat);
            // Without a live target the warning hides and warnedSeat resets, so a returning target
            // starts a fresh slot.
            if (targetSeat < 0 || target == null || target.LifeState != PlayerLifeState.Alive)
            {
                warnedSeat = -1;
                if (warningPanel != null)
                {
                    warningPanel.SetActive(false);
                }
                return;
            }
            EnsureWarningPanel();
            // No panel is created when neither label exists.
            if (warningPanel == null)
            {
                return;
            }

            warningPanel.SetActive(true);
            // The snapshot and start time are taken only on a new seat, so elapsed time keeps
            // growing while the same seat is warned.
            if (targetSeat != warnedSeat)
            {
                warnedSeat = targetSeat;
                slotStartedAt = SimulationTime.unscaledTime;
                slotPlayers.Clear();
                foreach (var player in players.Players)
                {
                    if (player.LifeState == PlayerLifeState.Alive)
                    {
                        slotPlayers.Add(player);
                    }
                }
                slotPlayers.Sort((a, b) => a.PlayerId.CompareTo(b.PlayerId));
            }
            warningView.Present(slotPlayers, target, SimulationTime.unscaledTime - slotStartedAt, slotSeconds);
        }

        /// <summary>
        /// Blank or whitespace names become "플레이어"; others are trimmed.
        /// </summary>
        public static string FormatTargetName(string name) =>
            string.IsNullOrWhiteSpace(name) ? "플레이어" : name.Trim();

        void EnsureWarningPanel()
        {
            // The panel is built against valueLabel, falling back to stateLabel.
            TMP_Text host = valueLabel != null ? valueLabel : stateLabel;
            if (warningPanel != null || host == null)
            {
                return;
            }
            Graphic background = transform.Find("MoodPanelBackground")?.GetComponent<Graphic>();
            warningView = ExecutionWarningSlotView.Create(transform, host, background);
            warningPanel = warningView.gameObject;
        }

        /// <summary>
        /// Undoes the current shake offset and background tint and hides the popup and warning,
        /// leaving the next frame to start from rest.
        /// </summary>
        void ResetFeedback()
        {
            headCues.Clear();
            headFlash = 0f;
            if (lossPopup != null)
            {
                lossPopup.Hide();
            }
            if (panelRect != null)
            {
                panelRect.anchoredPosition -= shakeOffset;
            }
            shakeOffset = Vector2.zero;
            if (panelBackground != null)
            {
                panelBackground.color = originalBackground;
            }
            if (warningPanel != null)
            {
                warningPanel.SetActive(false);
            }
            warnedSeat = -1;
        }

        /// <summary>
        /// 주어진 기분값을 표시한다. 저장된 값은 건드리지 않는다.
        /// </summary>
        void Apply(float shown, float mood, float maxMood)
        {
            // A MaxMood of 0 gives ratio 0, which reads as "주의" unless mood is 20 or less.
            float ratio = maxMood > 0f ? Mathf.Clamp01(mood / maxMood) : 0f;
            // The danger test uses absolute mood, not the ratio.
            bool exhausted = mood <= 20f;

            if (stateLabel != null)
            {
                // With MaxMood 100 and threshold 0.5: mood 80 is "안정", 45 is "주의", 15 is "위험".
                stateLabel.text = exhausted ? "위험" : ratio <= midThreshold ? "주의" : "안정";
            }

            if (fill == null)
            {
                return;
            }

            // The fill length follows the smoothed ratio while the color follows the real mood.
            fill.fillAmount = Mathf.Clamp01(shown);
            // A full headFlash blends 60% toward lowColor at 20 or below, otherwise toward
            // midColor.
            fill.color = Color.Lerp(ResolveColor(mood, maxMood), exhausted ? lowColor : midColor, headFlash * 0.6f);
        }

        Color ResolveColor(float mood, float maxMood)
        {
            float ratio = maxMood > 0f ? Mathf.Clamp01(mood / maxMood) : 0f;
            return mood <= 20f
                ? lowColor
                : ratio <= midThreshold ? midColor : highColor;
        }

        /// <summary>
        /// Only fill and labels are reset; colors, shake and warning are left as they are.
        /// </summary>
        void ClearDisplay()
        {
            if (fill != null)
            {
                fill.fillAmount = 0f;
            }
            if (valueLabel != null)
            {
                valueLabel.text = "—";
            }
            if (stateLabel != null)
            {
                stateLabel.text = "왕 대기 중";
            }
        }

        void WriteLabel(float current, float max)
        {
            if (valueLabel == null)
            {
                return;
            }

            // Current mood is rounded up, so 0.2 shows as 1 and only a true 0 shows 0.
            valueLabel.text = string.Format(format, Mathf.CeilToInt(current), Mathf.RoundToInt(max));
        }

        /// <summary>
        /// Does nothing without a king or when already bound to it; takes the first
        /// ExecutionManager and StageManager found in the king's scene, in unsorted search order.
        /// </summary>
        void BindCurrent()
        {
            var active = King;

            if (active == null || bound == active)
            {
                return;
            }
            bound = active;
            foreach (var candidate in FindObjectsByType<ExecutionManager>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene == active.gameObject.scene)
                {
                    execution = candidate;
                    break;
                }
            }
            foreach (var candidate in FindObjectsByType<StageManager>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene == active.gameObject.scene)
                {
                    stage = candidate;
                    break;
                }
            }
            bound.OnMoodChanged += HandleMoodChanged;
            // Snapping here means BindViews and later frames start from the real ratio.
            shownRatio = bound.MoodRatio; // 처음 켜질 때는 튀지 않도록 즉시 맞춘다
            Apply(shownRatio, bound.CurrentMood, bound.MaxMood);
            WriteLabel(bound.CurrentMood, bound.MaxMood);
        }

        void UnbindCurrent()
        {
            // Head subscription and feedback are reset even when nothing was bound.
            SubscribeHead(null);
            ResetFeedback();
            execution = null;
            stage = null;
            if (bound == null)
            {
                return;
            }

            bound.OnMoodChanged -= HandleMoodChanged;
            bound = null;
        }
    }
}
