namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 서버 시각과 로컬 실시간 시계의 대조.
    /// Ping 왕복 중 가장 짧은 것의 왕복 지연/2를 더한 추정치를 유지한다.
    /// 왕복이 더 긴 표본은 버린다.
    /// </summary>
    public sealed class ServerClock
    {
        private double bestRoundTrip = double.MaxValue;
        private double offset;

        public bool HasOffset { get; private set; }
        public double BestRoundTrip => HasOffset ? bestRoundTrip : 0;
        public double Offset => HasOffset ? offset : 0;

        /// <summary>Ping 응답을 받았을 때 호출한다.</summary>
        /// <param name="pingSentLocal">보낸 시점의 로컬 실시간 시계(초).</param>
        /// <param name="responderServerSeconds">응답의 서버 시각(초).</param>
        /// <param name="nowLocal">받은 시점의 로컬 실시간 시계(초).</param>
        public void OnPong(double pingSentLocal, double responderServerSeconds, double nowLocal)
        {
            // Round trip in local seconds. Only samples with a strictly shorter round trip replace
            // the estimate, because a shorter trip bounds the error more tightly.
            double rtt = nowLocal - pingSentLocal;
            if (rtt < 0)
            {
                return; // 로컬 시계가 뒤로 간 비정상 표본
            }
            if (HasOffset && rtt >= bestRoundTrip)
            {
                return; // 더 짧은 왕복의 표본만 채택
            }
            // This assumes the server stamped its reply halfway through the trip. For example,
            // sent at 10.0 and received at 10.2 with a server time of 50.0 gives an offset of 50.0
            // - 10.1 = 39.9.
            double serverNowEstimate = pingSentLocal + rtt * 0.5;
            offset = responderServerSeconds - serverNowEstimate;
            bestRoundTrip = rtt;
            HasOffset = true;
        }

        /// <summary>서버 시각을 로컬 실시간 시계로 환산한다.</summary>
        public double ToLocalTime(double serverSeconds)
        {
            // Before the first pong both conversions return their input unchanged, an offset of
            // zero.
            return HasOffset ? serverSeconds - offset : serverSeconds;
        }

        /// <summary>로컬 실시간 시계를 서버 시각으로 환산한다.</summary>
        public double ToServerTime(double localSeconds)
        {
            return HasOffset ? localSeconds + offset : localSeconds;
        }

        public void Reset()
        {
            HasOffset = false;
            offset = 0;
            // MaxValue ensures that the first sample after a reset is accepted.
            bestRoundTrip = double.MaxValue;
        }
    }
}
