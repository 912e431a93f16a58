using System;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 전원이 준비되면 곧바로 떠나지 않고, 말미(기본 5초)를 둔다.
    ///
    /// 그동안 한 명이라도 준비를 풀거나 떠나면 카운트다운은 조용히 사라진다.
    ///
    /// 출발 시각은 서버만 쓰는 NetworkVariable에 두고, 남은 시간은 각자 서버 시각으로 계산한다.
    /// 시각이 지나면 서버가 출발을 시작하고, 출발이 실패하면 잠시 기다렸다가 다시 센다.
    /// </summary>
    [RequireComponent(typeof(NetworkObject))]
    public sealed class DepartureCountdown : NetworkBehaviour
    {
        /// <summary>
        /// 출발하는 절대 서버 시각. 0은 비활성이다.
        /// </summary>
        public double DepartAt => departAtServerTime.Value;

        /// <summary>
        /// 카운트다운이 돌고 있으면 true.
        /// </summary>
        public bool IsCountingDown => departAtServerTime.Value > 0;

        /// <summary>카운트다운 길이(초). 시각 자료가 전체 길이에서 진행도를 구하는 데 쓴다.</summary>
        public float CountdownSeconds => countdownSeconds;

        /// <summary>
        /// 화면 표시용 정수 초(할당 없음). 카운트다운이 없거나 끝났으면 0이다.
        /// </summary>
        public int RemainingWholeSeconds =>
            NetworkManager != null
                ? DepartureCountdownLogic.RemainingWholeSeconds(DepartAt, NetworkManager.ServerTime.Time)
                : 0;

        /// <summary>
        /// Falls back to a LobbyRoster on the same object in Awake; if neither is set, Reevaluate
        /// treats the party as never ready.
        /// </summary>
        [SerializeField] private LobbyRoster roster;

        [SerializeField] private SessionDirector director;

        [Tooltip("전원이 모인 뒤 떠나기까지의 시간(초).")]
        [SerializeField, Min(0.5f)] private float countdownSeconds = 5f;

        [Tooltip("출발에 필요한 최소 인원. 1이면 혼자서도 떠날 수 있다 (설계 D3).")]
        [SerializeField, Min(1)] private int minimumPartySize = 1;

        [Tooltip("출발이 실패한 뒤 다시 시도하기까지 기다리는 시간(초). 0이면 곧바로 다시 센다.")]
        [SerializeField, Min(0f)] private float retryCooldownSeconds = 3f;

        /// <summary>
        /// 0 = 카운트다운 없음. 0보다 크면 출발하는 절대 서버 시각(초).
        /// 값은 카운트다운이 시작될 때 한 번만 쓴다. 남은 시간은 클라이언트가 계산한다.
        /// </summary>
        private readonly NetworkVariable<double> departAtServerTime = new(
            0d,
            NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Server);

        /// <summary>
        /// 출발 시각이 바뀔 때 이전 값과 새 값을 준다.
        /// </summary>
        public event Action<double, double> OnDepartAtChanged;

        /// <summary>
        /// 출발이 받아들여지지 않았을 때 다시 시도하기까지의 시각.
        /// 서버 전용 상태이고, 그 시각이 지나면 비운다.
        /// </summary>
        private double retryBlockedUntil;

        /// <summary>
        /// Missing references are filled from the same GameObject before spawn so OnNetworkSpawn
        /// can subscribe to the roster.
        /// </summary>
        private void Awake()
        {
            if (roster == null) roster = GetComponent<LobbyRoster>();
            if (director == null) director = GetComponent<SessionDirector>();
        }

        public override void OnNetworkSpawn()
        {
            // Subscribed on every peer, not only the server, so clients hear the change that
            // starts or clears the countdown.
            departAtServerTime.OnValueChanged += HandleDepartAtChanged;
            // 클라이언트가 붙었을 때 이미 돌고 있는 카운트다운의 종료 시각을 받으려면 필요하다.
            if (!IsServer) return;
            // Only the server watches the roster; clients never write the deadline.
            if (roster != null) roster.OnRosterChanged += Reevaluate;
        }

        public override void OnNetworkDespawn()
        {
            departAtServerTime.OnValueChanged -= HandleDepartAtChanged;
            if (!IsServer) return;
            if (roster != null) roster.OnRosterChanged -= Reevaluate;
        }

        /// <summary>
        /// 전원 준비 상태를 보고 카운트다운을 켜거나 끈다.
        ///
        /// 명령이 아니라 관찰이다. 서버에서만 동작한다.
        /// </summary>
        public void Reevaluate()
        {
            if (!IsServer || !IsSpawned) return;

            // ServerTime은 서버 틱 타이밍이다.
            var now = NetworkManager.ServerTime.Time;
            // AllReady receives the minimum party size, so with the default of 1 a single ready
            // player starts the countdown.
            var allReady = roster != null && roster.AllReady(minimumPartySize);
            var gameStarted = director != null && director.GameStarted;

            // 출발이 실패한 뒤 기다리는 동안은 전원 준비로 보지 않는다.
            if (now < retryBlockedUntil) allReady = false;
            // Evaluate keeps an existing deadline, so repeated roster events do not push departure
            // back; it returns 0 once the game starts or anyone unreadies.
            departAtServerTime.Value = DepartureCountdownLogic.Evaluate(
                departAtServerTime.Value, allReady, gameStarted, now, countdownSeconds);
        }

        private void Update()
        {
            if (!IsSpawned || !IsServer) return;

            var now = NetworkManager.ServerTime.Time;
            // The retry block is cleared only once, on the first frame past it; Reevaluate then
            // restarts the countdown if everyone is still ready.
            if (retryBlockedUntil > 0d && now >= retryBlockedUntil)
            {
                retryBlockedUntil = 0d;
                // 기다리는 동안 떠난 사람이 있을 수 있다 — 그러면 Reevaluate가 끈다.
                Reevaluate();
            }

            // Each expired deadline is handled once, because it is reset to 0 before departure is
            // attempted.
            if (!DepartureCountdownLogic.HasExpired(departAtServerTime.Value, now)) return;

            // 값을 0으로 되돌린 뒤 출발을 시도한다. 실패하면 잠시 뒤 다시 센다.
            departAtServerTime.Value = 0d;
            if (director == null) return;
            // On a failed departure the deadline stays at 0 and roster changes are ignored until
            // now + retryCooldownSeconds, e.g. with the 3 s default a failure at 100 s blocks
            // until 103 s.
            if (!director.BeginDeparture())
            {
                retryBlockedUntil = now + retryCooldownSeconds;
            }
        }

        private void HandleDepartAtChanged(double previous, double current)
        {
            OnDepartAtChanged?.Invoke(previous, current);
        }
    }

    /// <summary>
    /// 카운트다운의 판단만 둔다. 상태는 NetworkVariable에 둔다.
    /// </summary>
    public static class DepartureCountdownLogic
    {
        /// <summary>
        /// 새 상태 계산에는 서버 틱 기반 로컬 now를 사용한다.
        /// </summary>
        public static double Evaluate(double current, bool allReady, bool gameStarted, double serverTime, float countdownSeconds)
        {
            // Both a started game and a lost ready state clear the deadline to 0.
            if (gameStarted || !allReady) return 0;
            if (current > 0) return current;
            // Negative lengths are clamped, so a zero length expires on the next Update, e.g. now
            // 12.0 with 5 s gives a deadline of 17.0.
            return serverTime + Math.Max(0f, countdownSeconds);
        }

        /// <summary>
        /// 출발 시각이 지났는지 본다.
        /// </summary>
        public static bool HasExpired(double departAt, double serverTime)
        {
            return departAt > 0 && serverTime >= departAt;
        }

        /// <summary>
        /// 화면에 보일 정수 초. 남은 시간을 올림하고, 남은 시간이 없으면 0이다.
        /// </summary>
        public static int RemainingWholeSeconds(double departAt, double serverTime)
        {
            if (departAt <= 0) return 0;
            var remaining = departAt - serverTime;
            // Rounds up so the display reads 1 until the very end, e.g. 0.2 s left shows 1 and
            // 4.01 s shows 5.
            return remaining <= 0 ? 0 : (int)Math.Ceiling(remaining);
        }

        /// <summary>
        /// 카운트다운이 출발 없이 풀렸는지 본다.
        /// </summary>
        public static bool IsCancellation(double previous, double current, bool gameStarted)
        {
            // A deadline that falls to 0 while the game has not started counts as a cancellation;
            // an expiry followed by a successful start does not.
            return previous > 0 && current <= 0 && !gameStarted;
        }
    }
}
