/*
 * Shows a rising, fading loss label for head-loss episodes tracked by a shared
 * KingHeadFeedbackCues. Present fills the label from a cue and shows it at its rest position;
 * LateUpdate waits until the cues report the episode inactive, then fades alpha and lifts the
 * label by riseDistance over fadeSeconds before hiding it. BindLabel must supply the label first
 * and Track the cues, or nothing is shown.
 */
using CallaDex.Core;
using CallaDex.Stage;
using TMPro;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 왕의 헌정도 옆에 떠오르며 사라지는 머리 손실 표기다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class KingMoodLossPopup : MonoBehaviour
    {
        [Tooltip("손실이 멈춘 뒤 떠오르며 사라지는 시간(초).")]
        [SerializeField, Min(0.05f)] float fadeSeconds = 0.8f;
        [Tooltip("사라지는 동안 위로 떠오르는 거리(px).")]
        [SerializeField] float riseDistance = 24f;

        TMP_Text label;
        RectTransform rect;
        Vector2 restPosition;
        KingHeadFeedbackCues cues;

        /// <summary>표기를 넘겨 받는다. 씬에서 찾지 않는다.</summary>
        public void BindLabel(TMP_Text text)
        {
            label = text;
            rect = text.rectTransform;
            // The position at bind time is the rest point restored by Hide and each Present.
            restPosition = rect.anchoredPosition;
            Hide();
        }

        /// <summary>같은 입력의 흐름을 받는다 — 떠오름은 비우는 바로 그 숫자에서 움직인다.</summary>
        public void Track(KingHeadFeedbackCues source)
        {
            cues = source;
        }

        public void Present(in KingHeadCue cue)
        {
            if (label == null)
            {
                return;
            }
            // A cleared cue hides the label; a cue without loss leaves the current display as it
            // is.
            if (cue.Cleared)
            {
                Hide();
                return;
            }
            if (!cue.HasLoss)
            {
                return;
            }
            label.text = KingHeadFeedbackCues.FormatLoss(cue.EpisodeLoss);
            label.alpha = 1f;
            rect.anchoredPosition = restPosition;
            label.gameObject.SetActive(true);
        }

        public void Hide()
        {
            if (label == null)
            {
                return;
            }
            label.gameObject.SetActive(false);
            rect.anchoredPosition = restPosition;
        }

        void LateUpdate()
        {
            if (label == null || !label.gameObject.activeSelf)
            {
                return;
            }
            // Without cues the fade cannot be timed, so the label is hidden.
            if (cues == null)
            {
                Hide();
                return;
            }

            double now = SimulationTime.unscaledTimeAsDouble;
            if (cues.IsEpisodeActive(now))
            {
                return;
            }
            // Time past SecondsSinceLoss minus EpisodeGap, over fadeSeconds: 0.4 s beyond that
            // with 0.8 s gives 0.5, half alpha and 12 px of the default 24 px rise.
            float swayed = (float)((cues.SecondsSinceLoss(now) - cues.EpisodeGap) / fadeSeconds);
            if (swayed >= 1f)
            {
                Hide();
                return;
            }

            swayed = Mathf.Clamp01(swayed);
            label.alpha = 1f - swayed;
            rect.anchoredPosition = restPosition + new Vector2(0f, riseDistance * swayed);
        }
    }
}
