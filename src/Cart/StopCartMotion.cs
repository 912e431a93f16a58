/*
 * Models the stop cart's speed profile: a linear slowdown from the initial speed to zero, a full
 * stop, then a linear rise to the target speed, with the target speed used before and after the
 * event. Speed gives the instantaneous value, while Distance integrates it in closed form so that
 * any runner with the same start time and rules gets the same distance.
 */
using System;

namespace CallaDex.Cart
{
    /// <summary>멈춤 수레의 호스트 권위 거리와 로컬 화면 속도</summary>
    public sealed class StopCartMotion
    {
        private readonly double startedAt;
        private readonly double initialSpeed;
        private readonly StopCartRules rules;

        public double EndsAt => startedAt + rules.Duration;

        public StopCartMotion(double startedAt, float initialSpeed, StopCartRules rules = null)
        {
            this.startedAt = startedAt;
            // A negative initial speed is clamped to zero.
            this.initialSpeed = Math.Max(0, initialSpeed);
            this.rules = rules ?? StopCartRules.Current;
        }

        public bool Active(double now) => now >= startedAt && now < EndsAt;

        /// <summary>처음 속도에서 감속·정지 후 목표 속도까지 가속하는 순서로 속도를 계산</summary>
        public float Speed(double now, float targetSpeed)
        {
            var elapsed = now - startedAt;
            if (elapsed < 0 || elapsed >= rules.Duration) return targetSpeed;
            // With the default rules (1 s slowing, 5 s stopped, 2 s recovery), an initial speed of
            // 4 and a target of 6: 0.5 s gives 2, 3 s gives 0, and 7 s gives 6 × 0.5 = 3.
            if (elapsed < rules.decelerateSeconds)
                return (float)(initialSpeed * (1d - elapsed / rules.decelerateSeconds));
            var recoverAt = elapsed - rules.decelerateSeconds - rules.stopSeconds;
            if (recoverAt <= 0d) return 0f;
            var recovered = recoverAt / rules.recoverSeconds;
            return (float)(targetSpeed * recovered);
        }

        /// <summary>구간을 해석 적분해 서버와 다른 표시 실행기에서 같은 거리를 만든다</summary>
        public float Distance(double from, double to, float targetSpeed)
        {
            if (!double.IsFinite(from) || !double.IsFinite(to) || to <= from) return 0f;
            return (float)Math.Max(0d, Integral(to, targetSpeed) - Integral(from, targetSpeed));
        }

        private double Integral(double now, float targetSpeed)
        {
            var elapsed = now - startedAt;
            var slow = Math.Clamp(elapsed, 0d, rules.decelerateSeconds);
            var recover = Math.Clamp(
                elapsed - rules.decelerateSeconds - rules.stopSeconds, 0d, rules.recoverSeconds);
            // Antiderivative of Speed: before the start the negative elapsed time counts at target
            // speed, and after Duration the target speed takes over again. With the example above,
            // the whole event covers 4 × 0.5 + 6 × 1 = 8 units.
            return targetSpeed * Math.Min(elapsed, 0d)
                + initialSpeed * (slow - slow * slow / (2d * rules.decelerateSeconds))
                + targetSpeed * recover * recover / (2d * rules.recoverSeconds)
                + targetSpeed * Math.Max(elapsed - rules.Duration, 0d);
        }
    }
}
