/*
 * Chooses which living player the boss targets from a time-stamped damage log and planar distance.
 * RecordDamage appends hits; Evaluate prunes the log, scores each living candidate as weighted
 * damage share plus weighted nearness, and keeps, replaces or clears Target, where 0 means no
 * target. A living target holds until the reevaluation time, for at least minHoldSeconds, and
 * until a challenger beats it by switchMargin; a dead or missing target is replaced at once.
 */
namespace CallaDex.Boss
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One eligible player as seen by the boss authority.
    /// </summary>
    public readonly struct MammothAggroCandidate
    {
        public readonly ulong Id;
        public readonly double X;
        public readonly double Z;
        public readonly bool Alive;
        public MammothAggroCandidate(ulong id, double x, double z, bool alive)
        {
            Id = id;
            X = x;
            Z = z;
            Alive = alive;
        }
    }

    /// <summary>
    /// Score-based temporary aggro. Recent damage and nearness are combined each
    /// evaluation; only a clear, timed margin may move a still-living target.
    /// </summary>
    public sealed class MammothAggro
    {
        private readonly MammothAggroRules rules;
        /// <summary>
        /// Hits kept until they leave the damage window; pruned only inside Evaluate.
        /// </summary>
        private readonly List<(ulong attacker, double amount, double at)> damage = new List<(ulong, double, double)>();
        /// <summary>
        /// Reused by each Evaluate: id, recent damage and planar distance of every living
        /// candidate.
        /// </summary>
        private readonly List<(ulong id, double recent, double distance)> living = new List<(ulong, double, double)>();

        public MammothAggro(MammothAggroRules rules)
        {
            this.rules = rules ?? throw new ArgumentNullException(nameof(rules));
        }

        public ulong Target { get; private set; }
        public double HeldSince { get; private set; }
        public double NextEvaluationAt { get; private set; }

        /// <summary>
        /// Restarts the hold and schedules the next reevaluation.
        /// </summary>
        public void Acquire(ulong target, double now)
        {
            Target = target;
            HeldSince = now;
            NextEvaluationAt = now + rules.reevaluateSeconds;
        }

        public void RecordDamage(ulong attacker, double amount, double at)
        {
            // !(amount > 0) also rejects NaN; attacker 0 is rejected because 0 means no target.
            if (attacker == 0 || !(amount > 0) || !double.IsFinite(amount) || !double.IsFinite(at))
            {
                return;
            }
            damage.Add((attacker, amount, at));
        }

        public double RecentDamage(ulong id, double now)
        {
            double total = 0;
            // The window is (now − damageWindowSeconds, now]: a hit exactly at the window start,
            // or stamped after now, does not count.
            double earliest = now - rules.damageWindowSeconds;
            foreach (var entry in damage)
            {
                if (entry.attacker == id && entry.at > earliest && entry.at <= now)
                {
                    total += entry.amount;
                }
            }
            return total;
        }

        public double DistanceScore(double distance)
        {
            // Linear ramp: 100 at fullScoreDistance or nearer, 0 at zeroScoreDistance or farther.
            // Example with 5 and 25: distance 15 gives (25 − 15) / 20 = 0.5, so 50.
            return 100 * Math.Clamp((rules.zeroScoreDistance - distance) / (rules.zeroScoreDistance - rules.fullScoreDistance), 0, 1);
        }

        public double Score(double recent, double maxRecent, double distance)
        {
            // Damage is scaled against the top recent damage, so the top attacker scores 100; 30
            // against a top of 60 gives 50.
            double damageScore = maxRecent > 0 ? 100 * recent / maxRecent : 0;
            return damageScore * rules.damageWeight + DistanceScore(distance) * rules.distanceWeight;
        }

        public bool Evaluate(double now, double bossX, double bossZ, IReadOnlyList<MammothAggroCandidate> candidates)
        {
            if (!double.IsFinite(now))
            {
                return false;
            }
            // While a living target's timer runs, nothing else is computed.
            if (Target != 0 && now < NextEvaluationAt)
            {
                for (int i = 0; i < candidates.Count; i++)
                {
                    if (candidates[i].Id == Target && candidates[i].Alive)
                    {
                        return false;
                    }
                }
            }
            PruneDamage(now);
            living.Clear();
            foreach (var candidate in candidates)
            {
                if (!candidate.Alive || candidate.Id == 0)
                {
                    continue;
                }
                // Distance ignores height, using only X and Z.
                double dx = candidate.X - bossX;
                double dz = candidate.Z - bossZ;
                living.Add((candidate.Id, RecentDamage(candidate.Id, now), Math.Sqrt(dx * dx + dz * dz)));
            }
            ulong previous = Target;
            if (living.Count == 0)
            {
                if (Target != 0)
                {
                    Acquire(0, now);
                }
                // Returns true only when a target was dropped.
                return previous != 0;
            }

            double maxRecent = 0;
            foreach (var entry in living)
            {
                maxRecent = Math.Max(maxRecent, entry.recent);
            }
            int current = living.FindIndex(entry => entry.id == Target);
            // A target that died, left or never existed is replaced at once with no hold; with no
            // recent damage the nearest candidate wins.
            if (current < 0)
            {
                var fresh = Best(living, maxRecent, maxRecent > 0, -1);
                Acquire(fresh.id, now);
                return previous != Target;
            }
            if (now < NextEvaluationAt)
            {
                return false;
            }
            NextEvaluationAt = now + rules.reevaluateSeconds;
            // With no recent damage, or before minHoldSeconds has passed, the target stays, though
            // the next check is already rescheduled.
            if (maxRecent <= 0 || now - HeldSince < rules.minHoldSeconds)
            {
                return false;
            }
            var challenger = Best(living, maxRecent, true, current);
            if (challenger.id == 0)
            {
                return false;
            }
            double currentScore = Score(living[current].recent, maxRecent, living[current].distance);
            // The challenger must reach the current score plus switchMargin; exactly reaching it
            // switches.
            if (challenger.score < currentScore + rules.switchMargin)
            {
                return false;
            }
            Acquire(challenger.id, now);
            return true;
        }

        private void PruneDamage(double now)
        {
            damage.RemoveAll(entry => entry.at <= now - rules.damageWindowSeconds);
        }

        /// <summary>
        /// Picks the highest score, skipping index skip; ties go to the nearer candidate, then the
        /// lower id. With byScore false every score is 0, so the nearest wins. Returns id 0 when
        /// nothing is left.
        /// </summary>
        private (ulong id, double score) Best(List<(ulong id, double recent, double distance)> living, double maxRecent, bool byScore, int skip)
        {
            ulong best = 0;
            double bestScore = double.NegativeInfinity;
            double bestDistance = double.PositiveInfinity;
            for (int i = 0; i < living.Count; i++)
            {
                if (i == skip)
                {
                    continue;
                }
                var entry = living[i];
                double score = byScore ? Score(entry.recent, maxRecent, entry.distance) : 0;
                if (best == 0 || score > bestScore ||
                    (score == bestScore && (entry.distance < bestDistance || entry.distance == bestDistance && entry.id < best)))
                {
                    best = entry.id;
                    bestScore = score;
                    bestDistance = entry.distance;
                }
            }
            return (best, bestScore);
        }
    }
}
