/*
 * Sums the king-explosion mood effects active at a given server time into a stack count, the
 * longest remaining time, total applied and total magnitude, and combined rate per second. Read
 * returns default, with Count 0 and empty Text, unless the run is active, the time is finite, and
 * the effect state belongs to the session's current run and attempt.
 */
using System;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 마차 폭발 때문에 직접 적용된 왕의 기분 효과만 표시한다.
    /// </summary>
    public readonly struct KingExplosionMoodDisplay
    {
        public int Count { get; }
        public double Remaining { get; }
        public double Applied { get; }
        public double Total { get; }
        public double Rate { get; }

        /// <summary>
        /// A count of zero yields an empty string, so nothing is drawn when no stack qualifies.
        /// </summary>
        public string Text => Count == 0
            ? ""
            : string.Format(
                "폭발 피해 {0}중첩 · 초당 {1:0.#} 감소 · {2:0.0}초\n누적 감소 {3:0.#}/{4:0.#}",
                Count, Rate, Remaining, Applied, Total);

        private KingExplosionMoodDisplay(
            int count, double remaining, double applied, double total, double rate)
        {
            Count = count;
            Remaining = remaining;
            Applied = applied;
            Total = total;
            Rate = rate;
        }

        /// <summary>같은 attempt의 권위 상태 전체를 읽어 부정확한 중첩 표시를 방지한다.</summary>
        public static KingExplosionMoodDisplay Read(
            Network.Advance.AdvanceSession session, double serverNow)
        {
            EffectsState state = session?.KingMoodEffects;
            if (session?.IsRunActive != true || !double.IsFinite(serverNow)
                || state?.Context == null
                || state.Context.RunId != session.RunId
                || state.Context.AttemptId != session.AttemptId)
            {
                return default;
            }
            int count = 0;
            double remaining = 0d, applied = 0d, total = 0d, rate = 0d;
            foreach (TimedEffect effect in state.Effects)
            {
                // An effect is skipped if it has another kind or fails CheckEffect (a non-null
                // result). It is also skipped outside the window StartedAt to ExpiresAt (start
                // included, end excluded), or once fully applied.
                if (effect.Kind != EffectKind.KingExplosion
                    || AdvanceContract.CheckEffect(effect) != null
                    || serverNow < effect.StartedAt || serverNow >= effect.ExpiresAt
                    || effect.Applied >= effect.Magnitude)
                {
                    continue;
                }
                count++;
                remaining = Math.Max(remaining, effect.ExpiresAt - serverNow);
                applied += effect.Applied;
                total += effect.Magnitude;
                // The window check guarantees ExpiresAt is greater than StartedAt, so the divisor
                // is positive. Example: two stacks of magnitude 30 over 10 s give a rate of 3 + 3
                // = 6 per second.
                rate += effect.Magnitude / (effect.ExpiresAt - effect.StartedAt);
            }
            return new KingExplosionMoodDisplay(count, remaining, applied, total, rate);
        }
    }
}
