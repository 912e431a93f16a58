/*
 * Shows the departure countdown number, a ring gauge and a short banner when a departure is
 * cancelled or begins. The numbers come from a DepartureCountdown component when one exists, and
 * otherwise from the room session's deadline. Update binds to the component lazily, resolves any
 * zero transition queued by the change event, expires the banner, and then shows or hides the
 * number. The event handler only records that the departure time was cleared, and the choice of
 * banner waits for the next Update.
 */
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// 출발 예약 카운트다운 숫자와 남은 시간 게이지, 취소·출발 안내 배너를 그린다.
    /// 숫자는 초가 바뀔 때 살짝 커졌다 돌아온다.
    /// </summary>
    public sealed class DepartureCountdownView : MonoBehaviour
    {
        [Tooltip("배너 전체. 카운트다운이 없으면 끈다.")]
        [SerializeField] private GameObject root;
        [SerializeField] private TMP_Text numberText;
        [Tooltip("남은 시간을 원형으로 채우는 게이지.")]
        [SerializeField] private Image ringFill;
        [Tooltip("취소·출발 안내를 쓸 곳.")]
        [SerializeField] private TMP_Text bannerText;
        [SerializeField] private GameObject bannerRoot;
        [Tooltip("평소 숫자 색(Royal Ivory).")]
        [SerializeField] private Color numberColor = new(0xFA / 255f, 0xF2 / 255f, 0xDB / 255f, 1f);
        [Tooltip("마지막 1초 숫자 색(Crown Yellow). 팔레트에서 이 색을 쓰는 유일한 자리다.")]
        [SerializeField] private Color lastSecondColor = new(0xFF / 255f, 0xE0 / 255f, 0x20 / 255f, 1f);
        [SerializeField, Min(0.2f)] private float cancelBannerSeconds = 1.5f;
        [SerializeField, Min(0.1f)] private float departedBannerSeconds = 0.3f;
        [Tooltip("초가 바뀔 때 살짝 커졌다 돌아오는 정도. 1.04 면 4% 다.")]
        [SerializeField, Min(1f)] private float pulseScale = 1.04f;
        [SerializeField, Min(0.05f)] private float pulseSeconds = 0.18f;

        private DepartureCountdown countdown;
        private SessionDirector director;
        /// <summary>
        /// -1 means no number is on screen, so the next Show rewrites the text and restarts the
        /// pulse.
        /// </summary>
        private int shownSeconds = -1;
        /// <summary>
        /// Banner expiry uses unscaled time, so it ignores time scale.
        /// </summary>
        private float bannerUntil;
        private float pulseElapsed;
        /// <summary>
        /// Set by the change event and consumed at the start of the next Update.
        /// </summary>
        private bool hasPendingZero;
        private double pendingZeroPrevious;
        /// <summary>
        /// True while a session deadline was seen, so its disappearance can show the departure
        /// banner once.
        /// </summary>
        private bool dedicatedCounting;

        private void OnEnable()
        {
            Hide();
            dedicatedCounting = false;
            if (bannerRoot != null) bannerRoot.SetActive(false);
        }

        private void OnDisable() => Detach();

        private void Update()
        {
            BindIfNeeded();
            // Resolved before the countdown checks, so the banner appears in the same frame that
            // Hide removes the number.
            if (hasPendingZero)
            {
                hasPendingZero = false;
                ResolveZeroTransition(pendingZeroPrevious);
            }
            if (bannerRoot != null && bannerRoot.activeSelf && Time.unscaledTime >= bannerUntil)
                bannerRoot.SetActive(false);
            // Without a bound component the session deadline drives the view, and the gauge is
            // left as it is.
            if (countdown == null) { UpdateFromRoomSession(); return; }
            if (!countdown.IsCountingDown) { Hide(); return; }
            Show(countdown.RemainingWholeSeconds);
        }

        /// <summary>카운트다운 컴포넌트가 없으면 방 세션의 출발 기한에 따라 화면을 고른다.</summary>
        private void UpdateFromRoomSession()
        {
            IRoomSession session = RoomSession.Current;
            double? deadline = session.DepartureDeadline;
            if (!deadline.HasValue)
            {
                // Only the change from having a deadline to none can raise a banner, and only a
                // started game shows one; this path never shows the cancel banner.
                if (dedicatedCounting)
                {
                    dedicatedCounting = false;
                    if (session.GameStarted) ShowBanner("출발!", departedBannerSeconds);
                }
                Hide();
                return;
            }
            dedicatedCounting = true;
            Show(DepartureCountdownLogic.RemainingWholeSeconds(deadline.Value, Time.realtimeSinceStartup));
        }

        private void BindIfNeeded()
        {
            // While no component exists, this searches the scene every frame.
            if (countdown != null) return;
            countdown = FindAnyObjectByType<DepartureCountdown>();
            if (countdown == null) return;
            // The director may be missing, and ResolveZeroTransition then treats the game as not
            // started.
            director = countdown.GetComponent<SessionDirector>();
            countdown.OnDepartAtChanged += HandleDepartAtChanged;
        }

        private void Detach()
        {
            if (countdown != null) countdown.OnDepartAtChanged -= HandleDepartAtChanged;
            countdown = null;
            director = null;
            hasPendingZero = false;
        }

        /// <summary>출발 시각이 새로 잡히면 표시를 다시 그리게 하고 배너를 닫는다. 출발 시각이
        /// 사라지면 안내 배너는 다음 update 에서 고른다.</summary>
        private void HandleDepartAtChanged(double previous, double current)
        {
            // A new positive time resets shownSeconds so the number redraws and pulses, and it
            // closes the banner unless a queued zero transition is still waiting to show its own.
            if (current > 0)
            {
                shownSeconds = -1;
                if (!hasPendingZero && bannerRoot != null) bannerRoot.SetActive(false);
                return;
            }
            // Only a change from a set time to none is queued; previous 12.5 and current 0 queue
            // it, while 0 to 0 is ignored.
            if (previous <= 0) return;
            pendingZeroPrevious = previous;
            hasPendingZero = true;
        }

        /// <summary>출발 시각이 사라진 이유에 따라 취소 또는 출발 배너를 띄운다
        /// (DepartureCountdownLogic 위임).</summary>
        private void ResolveZeroTransition(double previous)
        {
            // The previous time, zero and the started flag decide between the cancel message and
            // the departure message.
            bool gameStarted = director != null && director.GameStarted;
            if (DepartureCountdownLogic.IsCancellation(previous, 0, gameStarted))
                ShowBanner("누군가 자리를 떠났어요", cancelBannerSeconds);
            else
                ShowBanner("출발!", departedBannerSeconds);
        }

        private void ShowBanner(string message, float seconds)
        {
            if (bannerText == null || bannerRoot == null) return;
            bannerText.text = message;
            bannerRoot.SetActive(true);
            bannerUntil = Time.unscaledTime + seconds;
        }

        private void Show(int seconds)
        {
            if (root != null && !root.activeSelf) root.SetActive(true);
            if (seconds != shownSeconds)
            {
                shownSeconds = seconds;
                pulseElapsed = 0;
                if (numberText != null)
                {
                    numberText.text = seconds.ToString();
                    // The last-second colour applies at 1 and also at 0.
                    numberText.color = seconds <= 1 ? lastSecondColor : numberColor;
                }
            }
            if (numberText != null)
            {
                // The scale eases from pulseScale back to 1 over pulseSeconds; with 1.04 and 0.18,
                // after 0.09 s t is 0.5 and the scale is 1.02.
                pulseElapsed += Time.deltaTime;
                float t = Mathf.Clamp01(pulseElapsed / pulseSeconds);
                float scale = Mathf.Lerp(pulseScale, 1f, t);
                numberText.rectTransform.localScale = Vector3.one * scale;
            }
            if (ringFill != null && countdown != null && countdown.NetworkManager != null)
            {
                double now = countdown.NetworkManager.ServerTime.Time;
                double remain = countdown.DepartAt - now;
                // Total is floored at 0.01 to avoid dividing by zero; 2.5 s left of 5 fills half
                // the ring.
                float total = Mathf.Max(0.01f, countdown.CountdownSeconds);
                ringFill.fillAmount = Mathf.Clamp01((float)remain / total);
            }
        }

        private void Hide()
        {
            // Resetting shownSeconds makes the number redraw when the countdown comes back.
            if (root != null && root.activeSelf) root.SetActive(false);
            shownSeconds = -1;
        }
    }
}
