/*
 * Rate-limits hit pulses to one per 0.2 time units for each kind and id pair, remembering the last
 * accepted time of each pair.
 */
using System.Collections.Generic;

namespace CallaDex.Combat
{
    public sealed class HitPulseLimiter
    {
        private const float MinInterval = 0.2f;

        private readonly Dictionary<(int, ulong), double> lastPulse = new Dictionary<(int, ulong), double>();

        public bool TryPulse(int kind, ulong id, double now)
        {
            (int, ulong) key = (kind, id);
            // The 1e-6 tolerance lets a pulse exactly 0.2 after the last one through despite
            // rounding; rejected calls leave the stored time unchanged.
            if (lastPulse.TryGetValue(key, out double last) && now - last + 1e-6 < MinInterval) return false;
            lastPulse[key] = now;
            return true;
        }

        public void Clear() { lastPulse.Clear(); }
    }
}
