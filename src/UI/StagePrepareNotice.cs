using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>행차 준비 중 알림.
    ///
    /// `Ready` 단계에는 자기 진입, 동료의 적응, 서버 런이 떠오르는 네트워크 순간이 모두 있다.
    /// 그래서 외부 이벤트를 구독하지 않고 현재 관측값의 단일 판정만 문장으로 바꾼다.
    /// 입력을 막지 않는다.</summary>
    [DisallowMultipleComponent]
    public sealed class StagePrepareNotice : MonoBehaviour
    {
        [Tooltip("같은 HUD 안의 알림 뷰. 비우면 자식에서 찾는다.")]
        [SerializeField] MaintenanceDepartureView view;

        StageManager stage;
        bool shown;
        float nextStageLookup;

        public bool IsShown => shown;

        /// <summary>
        /// Pure and static, so it can be tested without a scene. A positive countdown wins over the
        /// gathering text. It is rounded up, so 0.2s reads as 1초.
        /// </summary>
        public static string Compose(
            float countdownRemaining, int readyCount, int memberCount, float countdownSeconds)
        {
            if (countdownRemaining > 0f)
                return $"{Mathf.CeilToInt(countdownRemaining)}초 후 출발\n출발 영역 안에서 기다려 주세요";
            // The count is left out when replication is missing (-1 values) or when memberCount is
            // 0.
            string ready = readyCount >= 0 && memberCount > 0 ? $" {readyCount}/{memberCount}명" : string.Empty;
            return $"출발 집결{ready}\n전원 모이면 {Mathf.CeilToInt(Mathf.Max(0f, countdownSeconds))}초 후 출발합니다";
        }

        void Awake()
        {
            if (view == null) view = GetComponentInChildren<MaintenanceDepartureView>(true);
        }

        /// <summary>
        /// Hide only if shown, so a disable never hides a view that another owner is using.
        /// </summary>
        void OnDisable() => HideIfShown();

        void LateUpdate()
        {
            if (view == null) return;
            // Ready 초입에는 StageManager가 늦게 생성될 수 있다.
            if (stage == null && Time.unscaledTime >= nextStageLookup)
            {
                // The search is throttled to every 0.5s of unscaled time, so a missing
                // StageManager does not cause a scene scan every frame.
                nextStageLookup = Time.unscaledTime + 0.5f;
                stage = FindAnyObjectByType<StageManager>();
            }
            // 세션 밖이거나 Ready 단계가 아니면 알림을 숨긴다.
            if (stage == null || !NetworkAuthority.IsSessionActive || stage.CurrentState != StageStateType.Prepare)
            {
                HideIfShown();
                return;
            }

            IStageNetworkState replicated = StageReplication.Current;
            int ready = replicated != null ? replicated.StageReadyCount : -1;
            int members = replicated != null ? replicated.StageMemberCount : -1;
            float remaining = stage.CountdownRemaining;
            // The second argument marks the countdown phase, so the view can style it differently.
            view.Show(Compose(remaining, ready, members, stage.StartCountdownSeconds), remaining > 0f);
            shown = true;
        }

        void HideIfShown()
        {
            if (!shown) return;
            shown = false;
            if (view != null) view.Hide();
        }
    }
}
