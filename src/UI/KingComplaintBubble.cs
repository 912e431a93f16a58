/*
 * Shows a fading speech bubble above the king's head when the head reaction reports a complaint.
 * BindViews supplies the bubble and text and adds a non-interactive CanvasGroup. Bind sets the
 * king. Each LateUpdate follows king.HeadReaction, moving the event subscription when it changes,
 * then ages, fades and repositions the bubble. HandleFeedback passes every event through a cue
 * filter that decides whether to hide the bubble or show a complaint line picked by contact count.
 * All timing uses unscaled time.
 */
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>왕의 머리를 밟으면 머리 위에 호통 말풍선을 잠시 띄운다.</summary>
    [DisallowMultipleComponent]
    public sealed class KingComplaintBubble : MonoBehaviour
    {
        private UnityEngine.RectTransform bubble;
        private UnityEngine.CanvasGroup group;
        private TMP_Text label;
        private KingManager king;
        private KingHeadReaction reaction;
        /// <summary>
        /// Cleared on every subscription change, so a newly followed reaction starts with no
        /// earlier cue history.
        /// </summary>
        private readonly KingHeadFeedbackCues cues = new KingHeadFeedbackCues(0.75f);
        /// <summary>
        /// Negative infinity marks that no bubble is currently shown.
        /// </summary>
        private float shownAt = float.NegativeInfinity;

        private static readonly string[] DefaultLines =
        {
            "감히 짐의 머리를 밟느냐!",
            "당장 내려오지 못할까!",
            "무엄하도다!",
            "짐의 왕관이 비뚤어지겠구나!",
        };

        [Tooltip("호통 문구. 접촉 회차 순서대로 돌아가며 쓴다.")]
        [SerializeField] private string[] lines = DefaultLines;

        [Tooltip("말풍선이 떠 있는 시간(초).")]
        [SerializeField, Min(0.1f)] private float showSeconds = 2.4f;
        [Tooltip("사라지기 전에 흐려지는 시간(초).")]
        [SerializeField, Min(0f)] private float fadeSeconds = 0.4f;
        [Tooltip("마차 기준 머리 꼭대기에서 말풍선까지 더 올릴 높이(m).")]
        [SerializeField] private float heightAboveHead = 0.7f;

        public void BindViews(UnityEngine.RectTransform root, TMP_Text text)
        {
            bubble = root;
            label = text;
            group = root.GetComponent<UnityEngine.CanvasGroup>();
            if (group == null) { group = root.gameObject.AddComponent<UnityEngine.CanvasGroup>(); }
            group.interactable = false;
            group.blocksRaycasts = false;
            Hide();
        }

        public void Bind(KingManager value)
        {
            if (king == value) { return; }
            king = value;
            // Drops the old reaction at once; the next LateUpdate subscribes to the new king's
            // reaction.
            Subscribe(null);
        }

        /// <summary>
        /// Detaches the handler while disabled; LateUpdate reattaches it after the component is
        /// enabled again.
        /// </summary>
        private void OnDisable() { Subscribe(null); }

        private void LateUpdate()
        {
            KingHeadReaction current = king != null ? king.HeadReaction : null;
            if (current != reaction) { Subscribe(current); }
            if (bubble == null || !bubble.gameObject.activeSelf) { return; }
            float elapsed = UnityEngine.Time.unscaledTime - shownAt;
            // Example with the defaults 2.4 s shown and 0.4 s fade: at 2.2 s alpha is (2.4 - 2.2)
            // / 0.4 = 0.5, before 2.0 s it clamps to 1, and at 2.4 s the bubble is hidden.
            if (reaction == null || elapsed >= showSeconds) { Hide(); return; }
            group.alpha = fadeSeconds > 0f
                ? UnityEngine.Mathf.Clamp01((showSeconds - elapsed) / fadeSeconds)
                : 1f;
            Place();
        }

        private void Subscribe(KingHeadReaction value)
        {
            // The old handler is removed before the replacement, so no reaction ever holds a
            // second copy of HandleFeedback.
            if (reaction != null) { reaction.OnHeadFeedbackChanged -= HandleFeedback; }
            reaction = value;
            cues.Clear();
            Hide();
            if (reaction != null) { reaction.OnHeadFeedbackChanged += HandleFeedback; }
        }

        private void HandleFeedback(KingHeadLossFeedback feedback)
        {
            KingHeadCue cue = cues.Apply(in feedback, UnityEngine.Time.unscaledTimeAsDouble);
            if (cue.Cleared) { Hide(); return; }
            // Complaints that arrive before BindViews are ignored; label is only used once a
            // bubble exists.
            if (!cue.Complain || bubble == null) { return; }
            label.text = KingHeadFeedbackCues.ComplaintLine(
                feedback.State.ContactCount, lines);
            shownAt = UnityEngine.Time.unscaledTime;
            group.alpha = 1f;
            bubble.gameObject.SetActive(true);
            Place();
        }

        private void Place()
        {
            UnityEngine.Camera camera = UnityEngine.Camera.main;
            UnityEngine.RectTransform canvas = bubble.parent as UnityEngine.RectTransform;
            // These cases only zero the alpha and keep the bubble active, so a later frame can
            // place it and show it again.
            if (camera == null || canvas == null || reaction == null)
            {
                group.alpha = 0f;
                return;
            }
            float surface = KingHeadPressureConfig.Current.headSurfaceHeight;
            // The offset is in the reaction's local space: head surface height plus
            // heightAboveHead, straight up.
            UnityEngine.Vector3 world = reaction.transform.TransformPoint(
                new UnityEngine.Vector3(0f, surface + heightAboveHead, 0f));
            UnityEngine.Vector3 screen = camera.WorldToScreenPoint(world);
            // A z of zero or less means the point is behind the camera. The null camera argument
            // converts the point as for a screen-space overlay canvas.
            if (screen.z <= 0f || !UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle(
                canvas, screen, null, out UnityEngine.Vector2 local))
            {
                group.alpha = 0f;
                return;
            }
            bubble.anchoredPosition = local;
        }

        private void Hide()
        {
            // Resetting shownAt lets a later complaint start timing from scratch.
            shownAt = float.NegativeInfinity;
            if (bubble != null) { bubble.gameObject.SetActive(false); }
        }
    }
}
