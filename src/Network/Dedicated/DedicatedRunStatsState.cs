using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Dedicated
{
    // Holds one completed dedicated run's stats. Parsed from the server's RunStats; cleared by
    // Reset so a retry never shows the previous battle's numbers.
    public sealed class DedicatedRunStatsState
    {
        /// <summary>
        /// Kept in ascending seat order, at most one row per seat, every seat in 0..3.
        /// </summary>
        private readonly List<PlayerRunStats> entries = new List<PlayerRunStats>();

        public bool HasResults { get; private set; }
        public float ElapsedSeconds { get; private set; }

        // Null when the server sent no team economy.
        public TeamRunEconomy? Team { get; private set; }

        // Furthest the stage scrolled this run, in cm. Null when the server sent none.
        public uint? ForwardDistanceCm { get; private set; }

        // Raised after a new result lands and when it is cleared.
        public event Action OnChanged;

        // Store one result.
        public void Apply(RunStats result)
        {
            // A null result leaves the previous result in place and raises no OnChanged.
            if (result == null)
            {
                return;
            }

            // Built aside and swapped in only at the end, so listeners never see a half-filled
            // list.
            var next = new List<PlayerRunStats>();
            var seats = new HashSet<int>();
            foreach (var wire in result.Entries)
            {
                // Seats outside 0..3 are dropped, and so is any repeat of a seat: the first entry
                // for a seat wins and later ones are skipped.
                if (wire.Seat < 0 || wire.Seat >= 4 || !seats.Add(wire.Seat))
                {
                    continue;
                }

                next.Add(new PlayerRunStats
                {
                    Seat = wire.Seat,
                    DisplayName = new Unity.Collections.FixedString32Bytes(LobbyRoster.NormalizeDisplayName(wire.DisplayName)),
                    Character = wire.Character,
                    Left = wire.Left,
                    Stone = Math.Max(0, wire.Stone),
                    Sand = Math.Max(0, wire.Sand),
                    Wood = Math.Max(0, wire.Wood),
                    Carried = Math.Max(0, wire.Carried),
                    RoadsPlaced = Math.Max(0, wire.RoadsPlaced),
                    Executions = Math.Max(0, wire.Executions),
                    DistanceMoved = NonNegative(wire.DistanceMoved),
                    EmoteSeconds = NonNegative(wire.EmoteSeconds),
                });
            }

            // Stable ascending order by seat so the row order never depends on the
            // order the server happened to serialize them in.
            next.Sort((PlayerRunStats a, PlayerRunStats b) => a.Seat.CompareTo(b.Seat));

            entries.Clear();
            entries.AddRange(next);
            // NaN and infinity also become 0, not only negative values.
            ElapsedSeconds = NonNegative(result.ElapsedSeconds);
            ForwardDistanceCm = result.HasForwardDistanceCm ? result.ForwardDistanceCm : (uint?)null;
            // AcornsEarned and FinalBalance are copied unclamped and may be negative; the other
            // team counts are clamped to 0.
            Team = result.Team == null
                ? (TeamRunEconomy?)null
                : new TeamRunEconomy
                {
                    AcornsEarned = result.Team.AcornsEarned,
                    AcornsSpent = Math.Max(0, result.Team.AcornsSpent),
                    AcornsRefunded = Math.Max(0, result.Team.AcornsRefunded),
                    FinalBalance = result.Team.FinalBalance,
                    Retries = Math.Max(0, result.Team.Retries),
                };
            // Set even when every entry was rejected, so results can hold zero rows.
            HasResults = true;
            OnChanged?.Invoke();
        }

        // A copy of the current rows, so the caller can iterate while the state changes.
        public List<PlayerRunStats> Snapshot()
        {
            // A shallow list copy. PlayerRunStats is built with an initializer, so if it is a
            // struct each row is copied too.
            return new List<PlayerRunStats>(entries);
        }

        // Drop everything.
        public void Reset()
        {
            entries.Clear();
            ElapsedSeconds = 0f;
            Team = null;
            ForwardDistanceCm = null;
            HasResults = false;
            // Raised even when nothing was set, so listeners must cope with a repeated empty
            // state.
            OnChanged?.Invoke();
        }

        private static float NonNegative(float value)
        {
            // Example: NaN gives 0, -3.5 gives 0, 12.25 stays 12.25.
            return (float.IsNaN(value) || float.IsInfinity(value))
                ? 0f
                : Math.Max(0f, value);
        }
    }
}
