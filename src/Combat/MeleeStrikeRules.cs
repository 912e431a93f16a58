using System;
using System.Collections.Generic;

namespace CallaDex.Combat
{
    /// <summary>
    /// Shared melee strike geometry and timing. A target is reachable when its horizontal distance is within reach, its
    /// height difference is no more than 1.5 units, and its direction is at most 40 degrees off the caster's facing.
    /// Targets are ranked by angular offset; equal angles go to the nearer target and then to the lower identifier.
    /// Line of sight samples the walkability grid along the segment and is blocked by any blocked cell other than the
    /// start and end cells.
    /// </summary>
    public static class MeleeStrikeRules
    {
        /// <summary>Player sword reach; the target's radius is added.</summary>
        public const double PlayerReach = 3.0;

        /// <summary>Bandit sword reach.</summary>
        public const double BanditReach = 2.0;

        /// <summary>Heading acceptance half-angle in degrees.</summary>
        public const double HalfAngleDegrees = 40.0;

        /// <summary>Maximum height difference between attacker and target.</summary>
        public const double MaxHeightDifference = 1.5;

        /// <summary>World side length of one walkability cell.</summary>
        public const double CellSize = 2.0;

        /// <summary>One-twentieth-cell sampling interval along a line of sight.</summary>
        public const double OcclusionStep = CellSize / 20.0;

        /// <summary>Time taken off the receipt time to give the declared strike start.</summary>
        public const double AimLockSeconds = 0.10;

        /// <summary>Strike duration in seconds.</summary>
        public const double StrikeSeconds = 0.18;

        /// <summary>Time between strikes in seconds.</summary>
        public const double CycleSeconds = 1.00;

        /// <summary>How early a strike start may be relative to the next permitted attack.</summary>
        public const double CadenceToleranceSeconds = 0.15;

        /// <summary>Damage of one bandit strike.</summary>
        public const float BanditDamage = 5f;

        private const double Epsilon = 0.0001;

        /// <summary>Folds any finite yaw into [0, 360) with deterministic modulo arithmetic.</summary>
        public static double FoldYaw(double yaw)
        {
            // C# remainder keeps the dividend's sign, so -30 % 360 is -30, and adding 360 gives
            // 330. Results lie in [0, 360).
            double wrapped = yaw % 360.0;
            return wrapped < 0 ? wrapped + 360.0 : wrapped;
        }

        /// <summary>Horizontal (x, z) straight-line distance.</summary>
        public static double HorizontalDistance(StrikePoint from, StrikePoint to)
        {
            double dx = to.X - from.X;
            double dz = to.Z - from.Z;
            return Math.Sqrt((dx * dx) + (dz * dz));
        }

        /// <summary>
        /// Shortest angle between the caster's facing and the direction to a target, in [0, 180] degrees. Coincident
        /// positions have no defined direction and deterministically read as aligned.
        /// </summary>
        public static double AngleOff(double aimYaw, StrikePoint from, StrikePoint to)
        {
            double dx = to.X - from.X;
            double dz = to.Z - from.Z;
            // Below this squared length the direction is numerically meaningless, so the target is
            // treated as dead ahead rather than taking atan2 of noise.
            if ((dx * dx) + (dz * dz) < 1e-12)
            {
                return 0;
            }

            // Identity yaw faces +z, so the bearing is atan2(east offset, north offset).
            double difference = FoldYaw((Math.Atan2(dx, dz) * (180.0 / Math.PI)) - aimYaw);
            // A fold of 300 means the target is 60 degrees the other way, so results above 180 are
            // mirrored into [0, 180].
            return difference <= 180.0 ? difference : 360.0 - difference;
        }

        /// <summary>Tests the distance, height, and heading constraints for one target.</summary>
        public static bool InReach(
            StrikePoint attacker,
            double aimYaw,
            double reach,
            StrikePoint target)
        {
            // Epsilon lets values that sit exactly on a limit pass despite floating-point
            // rounding. A target at 3.00005 units still counts at reach 3.
            return HorizontalDistance(attacker, target) <= reach + Epsilon
                && Math.Abs(target.Y - attacker.Y) <= MaxHeightDifference + Epsilon
                && AngleOff(aimYaw, attacker, target) <= HalfAngleDegrees + Epsilon;
        }

        /// <summary>
        /// True when no wall blocks the straight segment. The segment is sampled at one-twentieth-cell steps; a sample
        /// in a blocked cell other than the start or end cell refuses the segment. Without a grid the segment is clear.
        /// </summary>
        public static bool SegmentClear(StrikePoint from, StrikePoint to, Func<int, int, bool> blockedCell)
        {
            // A null grid means no occlusion data, so every segment counts as clear.
            if (blockedCell == null)
            {
                return true;
            }

            int fromCellX = CellOf(from.X);
            int fromCellZ = CellOf(from.Z);
            int toCellX = CellOf(to.X);
            int toCellZ = CellOf(to.Z);
            double distance = HorizontalDistance(from, to);
            // With 0.1-unit steps, a 5-unit segment takes 50 steps and 51 samples, endpoints
            // included. Coincident points still sample once.
            int steps = Math.Max(1, (int)Math.Ceiling(distance / OcclusionStep));
            for (int index = 0; index <= steps; index++)
            {
                // Sampling by fraction rather than by adding the step each time keeps the last
                // sample exactly on the end point.
                double amount = (double)index / steps;
                int cellX = CellOf(from.X + ((to.X - from.X) * amount));
                int cellZ = CellOf(from.Z + ((to.Z - from.Z) * amount));
                // The attacker's and target's own cells are skipped, so a combatant standing in a
                // blocked cell can still strike and be struck.
                if (cellX == fromCellX && cellZ == fromCellZ)
                {
                    continue;
                }

                if (cellX == toCellX && cellZ == toCellZ)
                {
                    continue;
                }

                if (blockedCell(cellX, cellZ))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses a target by smallest angular offset, then nearer distance, then identifier so exact ties are
        /// stable. Dead, unreachable, or occluded candidates are ignored; players are only eligible when friendly fire
        /// is on, and the attacker never is.
        /// </summary>
        public static bool TrySelectPlayerTarget(
            ulong attackerId,
            StrikePoint attacker,
            double aimYaw,
            IReadOnlyList<StrikeCandidate> candidates,
            bool friendlyFire,
            Func<int, int, bool> blockedCell,
            out StrikeCandidate target)
        {
            target = default;
            bool found = false;
            double bestAngle = 0;
            double bestDistance = 0;
            if (candidates == null)
            {
                return false;
            }

            foreach (StrikeCandidate candidate in candidates)
            {
                // Non-player candidates are never filtered by friendly fire, and the attacker is
                // excluded even when friendly fire is on.
                if (!candidate.Alive
                    || (candidate.Kind == CombatTargetKind.Player
                        && (candidate.Id == attackerId || !friendlyFire)))
                {
                    continue;
                }

                // Reach grows by the candidate's radius, so a radius-0.5 target is hit out to 3.5
                // units.
                if (!InReach(attacker, aimYaw, PlayerReach + candidate.Radius, candidate.Position)
                    || !SegmentClear(attacker, candidate.Position, blockedCell))
                {
                    continue;
                }

                double angle = AngleOff(aimYaw, attacker, candidate.Position);
                double distance = HorizontalDistance(attacker, candidate.Position);
                // The first eligible candidate is taken without comparison, because bestAngle and
                // bestDistance only become meaningful after it.
                if (!found || Precedes(angle, distance, candidate, bestAngle, bestDistance, target))
                {
                    target = candidate;
                    bestAngle = angle;
                    bestDistance = distance;
                    found = true;
                }
            }

            return found;
        }

        /// <summary>True when a bandit at its current facing and reach strikes a sampled player position.</summary>
        public static bool BanditStrikeLands(StrikePoint bandit, double banditYaw, StrikePoint target, Func<int, int, bool> blockedCell)
        {
            return InReach(bandit, banditYaw, BanditReach, target)
                && SegmentClear(bandit, target, blockedCell);
        }

        /// <summary>
        /// Admits a strike whose declared start, the aim lock time before receipt, is no earlier than the next permitted
        /// attack less the cadence tolerance. The admitted start never precedes the next permitted attack.
        /// </summary>
        public static bool TryAcceptStart(double receivedAt, double nextAttackAt, out double startAt)
        {
            startAt = 0;
            // NaN or infinity would slip past the comparison below, so non-finite times are
            // refused first.
            if (!double.IsFinite(receivedAt) || !double.IsFinite(nextAttackAt))
            {
                return false;
            }

            double declared = receivedAt - AimLockSeconds;
            // A strike received at 1.20 declares a start of 1.10. With the next attack at 1.25 it
            // passes, because 1.10 + 0.15 is not below 1.25, and it starts at 1.25.
            if (declared + CadenceToleranceSeconds + Epsilon < nextAttackAt)
            {
                return false;
            }

            // Clamping stops the tolerance from letting strikes creep earlier with each cycle.
            startAt = Math.Max(declared, nextAttackAt);
            return true;
        }

        /// <summary>Player damage for a weapon.</summary>
        public static float WeaponDamage(int weapon)
        {
            // The second argument is always 0 here.
            return CombatHealthRules.FinalWeaponDamage(weapon, 0);
        }

        private static int CellOf(double coordinate)
        {
            // Floor rather than truncation puts -0.5 in cell -1, not cell 0, so cells stay uniform
            // across the origin.
            return (int)Math.Floor(coordinate / CellSize);
        }

        private static bool Precedes(
            double angle,
            double distance,
            StrikeCandidate candidate,
            double bestAngle,
            double bestDistance,
            StrikeCandidate best)
        {
            // Angles within Epsilon count as equal and fall through to distance, so rounding noise
            // cannot reorder near-ties.
            if (Math.Abs(angle - bestAngle) > Epsilon)
            {
                return angle < bestAngle;
            }

            if (Math.Abs(distance - bestDistance) > Epsilon)
            {
                return distance < bestDistance;
            }

            // When the identifier is equal, a player ranks ahead of other kinds, so a player and a
            // non-player that share an id still order the same way every time.
            return candidate.Id != best.Id ? candidate.Id < best.Id : KindRank(candidate.Kind) < KindRank(best.Kind);
        }

        private static int KindRank(CombatTargetKind kind)
        {
            switch (kind)
            {
                case CombatTargetKind.Player:
                    return 1;
                default:
                    return 2;
            }
        }
    }
}
