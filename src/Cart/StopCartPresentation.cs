/*
 * Turns a stop-cart state into the strings and counts that the cart, the HUD and the interaction
 * prompt show, reading limits and timings from StopCartRules.Current. Rejection maps a server-side
 * reason to its message, so every view words the same case the same way.
 */
using System;
using System.Globalization;
using CallaDex.Network.Proto;

namespace CallaDex.Cart
{
    /// <summary>수레·UI가 서버 결과 없이도 같은 판정 문구를 쓰는 계약</summary>
    public static class StopCartPresentation
    {
        public static int Remaining(FunctionalCartState state)
        {
            var limit = StopCartRules.Current.Limit(state.Upgraded);
            // Remaining never goes below zero, even when StopUses exceeds the limit.
            return (int)Math.Max(0L, limit - state.StopUses);
        }

        /// <summary>
        /// For an upgraded cart with one use spent this gives "1/2".
        /// </summary>
        public static string Count(FunctionalCartState state) =>
            $"{Remaining(state)}/{StopCartRules.Current.Limit(state.Upgraded)}";

        /// <summary>
        /// Recharging requires a use left, at least one use spent and now earlier than StopReadyAt,
        /// so an exhausted cart never reports recharging.
        /// </summary>
        public static bool Recharging(FunctionalCartState state, double now) =>
            Remaining(state) > 0 && state.StopUses > 0 && now < state.StopReadyAt;

        public static string Detail(FunctionalCartState state, double now)
        {
            if (Recharging(state, now))
                return $"재충전 {Math.Ceiling(state.StopReadyAt - now):0}초";
            return Remaining(state) == 0 ? "사용 완료" : "사용 가능";
        }

        /// <summary>현재 페이즈의 남은 시간을 표시한다</summary>
        public static string PhaseText(FunctionalCartState state, double now)
        {
            var rules = StopCartRules.Current;
            var elapsed = now - state.StartedAt;
            return StopCartVisual.PhaseAt(state, now) switch
            {
                StopCartVisual.Phase.Slowing =>
                    "행렬 감속 · " + Seconds(rules.decelerateSeconds - elapsed) + "초",
                StopCartVisual.Phase.Stopped =>
                    "행렬 정지 · "
                    + Seconds(rules.decelerateSeconds + rules.stopSeconds - elapsed) + "초",
                StopCartVisual.Phase.Recovering =>
                    "행렬 복귀 · " + Seconds(rules.Duration - elapsed) + "초",
                _ => ""
            };
        }

        /// <summary>
        /// Rounds up to one decimal place and never below zero, so 1.23 shows as 1.3; the invariant
        /// culture keeps the decimal point fixed.
        /// </summary>
        private static string Seconds(double seconds) =>
            (Math.Ceiling(Math.Max(0, seconds) * 10) / 10d)
                .ToString("0.0", CultureInfo.InvariantCulture);

        public static string PortPrompt(FunctionalCartState state, double now)
        {
            // Checked in this order: a stop in progress wins over exhaustion, and exhaustion wins
            // over recharging.
            if (state.Processing) return "행렬 정지 진행 중";
            if (Remaining(state) == 0) return "이번 구간 사용 완료";
            return Recharging(state, now) ? Detail(state, now) : "행렬 멈추기 · 빈손";
        }

        /// <summary>
        /// NotInProgress and StageEnded share one message, and any unlisted reason falls back to a
        /// generic one.
        /// </summary>
        public static string Rejection(CartActionReason reason) => reason switch
        {
            CartActionReason.Busy => "이미 사용 중",
            CartActionReason.UsesExhausted => "이번 구간 사용 완료",
            CartActionReason.Recharging => "재충전 중",
            CartActionReason.HandsFull => "손을 비워주세요",
            CartActionReason.Dead => "살아 있을 때 사용 가능",
            CartActionReason.TooFar => "수레 가까이에서 사용 가능",
            CartActionReason.NotEquipped => "편성된 수레가 없습니다",
            CartActionReason.NotInProgress or CartActionReason.StageEnded =>
                "진행 중인 구간에서 사용 가능",
            _ => "지금은 사용할 수 없습니다"
        };
    }
}
