/*
 * Tracks the invulnerable part of one dodge from per-frame samples. Observe receives seconds since
 * the dodge began, whether the body is airborne, and the current time, and opens a window of
 * Duration seconds. Invulnerability runs from the first airborne sample to the first grounded
 * sample, the window's end, Cancel or Interrupt. A new dodge is accepted only once the previous
 * window's span has passed.
 */
using System;

namespace CallaDex.Player
{
    public sealed class FoxDodgeWindow
    {
        public const double Duration = 0.9;
        double nextStart = double.NegativeInfinity;
        double end;
        double airStart = double.PositiveInfinity;
        double airEnd;
        float lastElapsed;
        bool active;
        bool airborneEnded;
        public bool IsInvulnerable(double at) => at >= airStart && at < airEnd;
        public void Observe(float elapsed, bool airborne, double now)
        {
            if (!double.IsFinite(now)) return;
            if (!float.IsFinite(elapsed) || elapsed <= 0 || elapsed >= (float)Duration) { Cancel(now); return; }
            double start = now - elapsed;
            if (!active || (elapsed < lastElapsed && start + 0.0001 >= nextStart))
            {
                // Rejects a restart that would begin before the previous window ends. The 0.0001
                // margin absorbs rounding in now minus elapsed.
                if (start + 0.0001 < nextStart) return;
                active = true;
                airborneEnded = false;
                end = nextStart = start + Duration;
                airStart = double.PositiveInfinity;
                airEnd = end;
            }
            else if (elapsed < lastElapsed || now >= end)
            {
                airEnd = Math.Min(airEnd, now);
                airborneEnded = true;
                return;
            }
            lastElapsed = elapsed;
            if (!airborne)
            {
                if (!double.IsPositiveInfinity(airStart))
                {
                    airEnd = Math.Min(airEnd, now);
                    airborneEnded = true;
                }
            }
            else if (!airborneEnded && double.IsPositiveInfinity(airStart)) airStart = now;
        }
        public void Cancel(double now) { airEnd = Math.Min(airEnd, now); active = false; lastElapsed = 0; }
        public void Interrupt(double now) { airEnd = Math.Min(airEnd, now); end = now; airborneEnded = true; }
    }
}
