using CallaDex.Network.Proto;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 끊어진 동안의 재접속 시도 결정. 시각은 부르는 쪽이 넘긴다.
    ///
    /// 시도는 1·2·4·8·16초 간격으로 최대 다섯 번이며, 끊긴 뒤 ClientBudgetSeconds 를 넘지 않는다.
    /// </summary>
    public sealed class DedicatedResumePolicy
    {
        /// 끊긴 뒤 재접속을 시도하는 최대 시간(초).
        public const float ClientBudgetSeconds = 40f;

        static readonly float[] Delays = { 1f, 2f, 4f, 8f, 16f };

        float deadline;
        float nextAt;
        int attempts;
        bool stopped;

        public int Attempts => attempts;
        public bool Stopped => stopped;

        /// <summary>끊김과 동시에 부른다. 첫 시도는 1초 뒤다.</summary>
        public void Begin(float now)
        {
            deadline = now + ClientBudgetSeconds;
            nextAt = now + Delays[0];
            attempts = 0;
            stopped = false;
        }

        public bool TryStart(float now, float configuredTimeout, out float timeout)
        {
            timeout = 0f;
            // An attempt needs the limit not reached, the wait elapsed, and time still left in the
            // budget.
            if (stopped || attempts == Delays.Length || now < nextAt || now >= deadline) return false;
            // Clipped to what remains, so a connect started at 35s of 40 times out after at most
            // 5s.
            timeout = System.Math.Min(configuredTimeout, deadline - now);
            if (timeout <= 0f) return false;
            attempts++;
            return true;
        }

        /// <param name="terminal">다시 시도해도 같은 결과인 실패면 참.</param>
        public void Failed(float now, bool terminal)
        {
            if (terminal || attempts == Delays.Length || now >= deadline)
            {
                stopped = true;
                return;
            }
            // attempts was already raised, so after the first try the wait is Delays[1] = 2s.
            nextAt = now + Delays[attempts];
            // No attempt is scheduled past the budget: failing at 30s would give 46s for the next
            // try, so it stops.
            if (nextAt >= deadline) stopped = true;
        }

        public bool Expired(float now)
        {
            return stopped || now >= deadline;
        }

        public float Remaining(float now)
        {
            return System.Math.Max(0f, deadline - now);
        }

        /// 진행 중인 세션에서 예기치 않은 닫힘, 침묵 감시 시한초과, 서버가 시한초과로 보낸 끊김이면 재접속한다.
        public static bool ShouldResume(bool challengeInProgress, bool unexpectedClose, bool silentLink,
            DisconnectReason? serverReason)
        {
            return challengeInProgress &&
                   (unexpectedClose || silentLink || serverReason == DisconnectReason.Timeout);
        }

        /// 다시 시도해도 붙을 곳이 없는 거절.
        public static bool TerminalReject(RejectReason reason)
        {
            return reason == RejectReason.RoomNotFound ||
                   reason == RejectReason.GameInProgress ||
                   reason == RejectReason.ProtocolVersionMismatch ||
                   reason == RejectReason.DataVersionMismatch;
        }
    }
}
