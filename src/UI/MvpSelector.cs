/*
 * Picks one MVP from per-player run stats: each player earns the weight of every category in which
 * they hold the top value, and the highest total wins. The five categories are gathered stone plus
 * sand plus wood, carried, roads placed, distance moved and emote seconds. NaN, infinite and
 * negative weights or values count as 0. Equal totals are settled by Precedes.
 */
using System.Collections.Generic;
using CallaDex.Network;

namespace CallaDex.UI
{
    public static class MvpSelector
    {
        [System.Serializable]
        public struct Weights
        {
            public float Gathered, Carried, Roads, Distance, Emotes;
            public static Weights Default => new Weights { Gathered = 1f, Carried = 1f, Roads = 1f, Distance = .3f };
        }

        private const int Categories = 5;

        public static bool TrySelect(IReadOnlyList<PlayerRunStats> stats, Weights weights, out PlayerRunStats winner)
        {
            winner = default;
            if (stats == null || stats.Count == 0) return false;
            // The factor order matches the category indices in Value; Default leaves Emotes at 0,
            // so topping emotes scores nothing.
            var factors = new[] { Valid(weights.Gathered), Valid(weights.Carried), Valid(weights.Roads), Valid(weights.Distance), Valid(weights.Emotes) };
            // Scores compare within a category, not with stones, tonnes or seconds.
            var highest = new double[Categories];
            // highest starts at 0, so a category where every value is 0 is skipped by the
            // highest[i] > 0 test below.
            foreach (var row in stats)
                for (int i = 0; i < Categories; i++) highest[i] = System.Math.Max(highest[i], Value(row, i));
            bool found = false; double best = 0;
            foreach (var row in stats)
            {
                double score = 0;
                // Everyone tied at the top of a category gets its full weight. With Default
                // weights, A topping gathered and distance scores 1.3, B topping carried and roads
                // scores 2, so B wins.
                for (int i = 0; i < Categories; i++) if (highest[i] > 0 && Value(row, i) == highest[i]) score += factors[i];
                // Players with no top category are excluded; if nobody scores, the method returns
                // false with winner left default.
                if (score <= 0) continue;
                if (!found || score > best || (score == best && Precedes(row, winner))) { winner = row; best = score; found = true; }
            }
            return found;
        }

        // Higher values first, then lower executions, then lower seat.
        private static bool Precedes(PlayerRunStats row, PlayerRunStats other)
        {
            // Categories are compared in index order, so gathered decides before carried, carried
            // before roads, and so on.
            for (int i = 0; i < Categories; i++)
            {
                double left = Value(row, i), right = Value(other, i);
                if (left != right) return left > right;
            }
            if (row.Executions != other.Executions) return row.Executions < other.Executions;
            return row.Seat < other.Seat;
        }

        private static double Value(PlayerRunStats row, int category)
        {
            switch (category)
            {
                // Summed as long so three large ints cannot overflow; a negative total clamps to
                // 0.
                case 0: return System.Math.Max(0L, (long)row.Stone + row.Sand + row.Wood);
                case 1: return System.Math.Max(0, row.Carried);
                case 2: return System.Math.Max(0, row.RoadsPlaced);
                case 3: return Valid(row.DistanceMoved);
                default: return Valid(row.EmoteSeconds);
            }
        }

        private static double Valid(float value) =>
            float.IsNaN(value) || float.IsInfinity(value) ? 0 : System.Math.Max(0, value);
    }
}
