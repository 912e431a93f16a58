/*
 * Gives per-segment difficulty figures scaled by the number of human players: a speed in
 * thousandths and as a float, a success weight, and a cap.
 */
using System;

namespace CallaDex.Stage
{
    public static class EndlessDifficulty
    {
        private static readonly int[] BaseSpeedMilli = { 100, 150, 180, 195 };
        public static int SpeedMilli(uint segment, int humans)
        {
            // Humans are clamped to 1–4 to pick a base of 100–195, and segment 0 counts as segment
            // 1.
            int start = BaseSpeedMilli[Math.Clamp(humans, 1, 4) - 1];
            ulong index = Math.Max(1, segment);
            long capped = 2L * start;
            // Speed adds 5 per segment up to segment 7, then 3 per segment beyond, capped at twice
            // the base: one human at segment 10 gives 100 + 30 + 9 = 139.
            long early = start + 5L * ((long)Math.Min(index, 7) - 1);
            long late = 3 * (long)(index > 7 ? index - 7UL : 0);
            return (int)Math.Min((ulong)capped, (ulong)(early + late));
        }
        public static float Speed(uint segment, int humans) => SpeedMilli(segment, humans) / 1000f;

        public static uint SuccessWeight(uint segment)
        {
            // Segments 0–3 weigh 0, 4 weighs 3500 and 5 weighs 4000. Segments 6 and 7 weigh 4500,
            // then add 200 per segment, reaching the 7000 ceiling at segment 20.
            if (segment <= 3) return 0;
            return segment switch
            {
                4 => 3500,
                5 => 4000,
                _ => (uint)Math.Min(7000UL, 4500UL + 200UL * (segment > 7 ? segment - 7UL : 0UL))
            };
        }

        /// <summary>
        /// Zero through segment 3 or with no humans; otherwise the human count, at most 4.
        /// </summary>
        public static int Cap(uint segment, int humans) =>
            segment > 3 && humans > 0 ? Math.Min(humans, 4) : 0;
    }
}
