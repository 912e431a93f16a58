/*
 * Runs the Mammoth's attack state machine. TryStart or TryStartStab picks a Charge, Slam or Stab
 * and opens its telegraph. Stab and Slam then go through Track, StrikeDue and MarkStruck, Charge
 * goes through Depart and AdvanceCharge, and Tick returns either to idle after recovery. Observe
 * must be fed each tick to build the dwell that can trigger a Slam. Charge stays locked until
 * Awaken, then runs on a seeded cooldown and sweeps its path in steps, recording each player hit
 * once per charge.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Boss
{
    public sealed class MammothAttacks
    {
        public MammothPattern Pattern { get; private set; }
        public MammothAttackPhase Phase { get; private set; } = MammothAttackPhase.None;
        public double StartedAt { get; private set; }
        public double StrikeAt { get; private set; }
        public double LockAt { get; private set; }
        public double EndAt { get; private set; }
        /// <summary>
        /// Infinity keeps Charge unavailable until Awaken sets a finite time.
        /// </summary>
        public double ChargeReadyAt { get; private set; } = double.PositiveInfinity;
        public double SlamReadyAt { get; private set; }
        public float Yaw { get; private set; }
        public ulong AttackTarget { get; private set; }
        public int ChargeCount { get; private set; }
        public bool ChargeHitResource { get; private set; }
        /// <summary>
        /// A stun applies only after a charge has ended, and then only if it hit a resource or was
        /// blocked; reaching the maximum distance with no resource hit does not stun.
        /// </summary>
        public bool ChargeShouldStun =>
            ChargeEnd != MammothChargeEnd.None &&
            (ChargeHitResource || ChargeEnd == MammothChargeEnd.Blocked);
        public float ChargeTravelled { get; private set; }
        public MammothChargeEnd ChargeEnd { get; private set; }
        public bool Busy => Phase != MammothAttackPhase.None;
        private readonly MammothAttackRules rules;
        private readonly ulong chargeSeed;
        /// <summary>
        /// Player ids already hit by the current charge; cleared when a charge starts.
        /// </summary>
        private readonly HashSet<ulong> chargeHits = new HashSet<ulong>();

        public MammothAttacks(MammothAttackRules rules, ulong chargeSeed = 0)
        {
            this.rules = rules ?? throw new ArgumentNullException(nameof(rules));
            // chargeSeed feeds the charge cooldown together with the count of charges so far.
            this.chargeSeed = chargeSeed;
        }

        public void Observe(double now, Vector2 boss, ulong target, Vector2? targetPosition)
        {
            // Losing the target, its position or slam range clears the dwell. The same target
            // still in range keeps its start time, and a different target restarts it at now.
            if (target == 0 || targetPosition is not Vector2 player ||
                (player - boss).magnitude > rules.slam.radius)
            {
                dwellTarget = 0;
                dwellSince = double.NaN;
                return;
            }
            if (dwellTarget == target && !double.IsNaN(dwellSince)) return;
            dwellTarget = target;
            dwellSince = now;
        }
        /// <summary>
        /// A target counts as dwelled only if it is the one Observe tracks and it has stayed in
        /// range for at least slam.dwellSeconds.
        /// </summary>
        public bool TargetDwelled(double now, ulong target) =>
            target != 0 && dwellTarget == target && !double.IsNaN(dwellSince) &&
            now - dwellSince >= rules.slam.dwellSeconds;

        public void Awaken(double now)
        {
            // Only the first finite call arms Charge, and it arms it at once; later calls leave
            // the cooldown alone.
            if (double.IsFinite(now) && double.IsPositiveInfinity(ChargeReadyAt)) ChargeReadyAt = now;
        }

        public bool TryStart(double now, Vector2 boss, ulong target, Vector2? targetPosition,
            IReadOnlyList<Vector2> living, bool cannotAdvance = false)
        {
            if (Busy || !double.IsFinite(now)) return false;
            bool demo = DemoBuild.Enabled;
            // Priority is Charge, then Slam, then Stab, and the first that qualifies starts.
            // nearby counts living positions within slam radius.
            int nearby = 0;
            if (living != null) foreach (Vector2 p in living)
                    if ((p - boss).magnitude <= rules.slam.radius) nearby++;
            bool hasTarget = target != 0 && targetPosition != null;
            // Charge needs a target with a position and an elapsed cooldown. The next cooldown
            // uses the count before it is incremented, and travel, end reason and the hit set are
            // reset for the new charge.
            if (hasTarget && now >= ChargeReadyAt)
            {
                Begin(MammothPattern.Charge, now, rules.charge.telegraphSeconds,
                    rules.charge.recoverySeconds, target);
                EndAt = double.PositiveInfinity; // a Charge has no fixed recovery end
                // Track stops re-aiming the charge lockSeconds before StrikeAt.
                LockAt = StrikeAt - rules.charge.lockSeconds;
                Yaw = YawToward(boss, targetPosition.Value, Yaw);
                ChargeReadyAt = now + (demo ? rules.charge.demoCooldownSeconds :
                    rules.charge.Cooldown(chargeSeed, ChargeCount));
                ChargeCount++;
                ChargeTravelled = 0;
                ChargeEnd = MammothChargeEnd.None;
                ChargeHitResource = false;
                chargeHits.Clear();
                return true;
            }
            // Slam never starts in demo builds. Otherwise it needs its cooldown plus either
            // crowdPlayers within radius or a dwelled target. It carries no target and sets LockAt
            // to now.
            if (!demo && now >= SlamReadyAt && (nearby >= rules.slam.crowdPlayers ||
                TargetDwelled(now, target)))
            {
                Begin(MammothPattern.Slam, now, rules.slam.telegraphSeconds, rules.slam.recoverySeconds, 0);
                LockAt = now;
                SlamReadyAt = now + rules.slam.cooldownSeconds;
                dwellSince = double.NaN; // the dwell spent on this slam
                return true;
            }
            // The range is StabReach when the boss cannot advance, stabCommitDistance otherwise.
            // TryStartStab still rejects anything beyond StabReach, so the effective range never
            // exceeds the reach. The 0.0001 margin keeps a target exactly at the limit in range.
            float stabRange = (cannotAdvance ? rules.StabReach : rules.stabCommitDistance) + 0.0001f;
            if (!hasTarget || (targetPosition.Value - boss).magnitude > stabRange) return false;
            return TryStartStab(now, boss, target, targetPosition.Value);
        }

        public bool TryStartStab(double now, Vector2 boss, ulong target, Vector2 aim)
        {
            // Starts a Stab at a given aim point, subject to the same idle and reach checks.
            if (Busy || !double.IsFinite(now) || (aim - boss).magnitude > rules.StabReach + 0.0001f)
                return false;
            Begin(MammothPattern.Stab, now, rules.stab.telegraphSeconds, rules.stab.recoverySeconds, target);
            LockAt = StrikeAt - rules.stab.lockSeconds;
            Yaw = YawToward(boss, aim, Yaw);
            return true;
        }

        public void Track(double now, Vector2 boss, Vector2? attackTargetPosition)
        {
            // Re-aims Stab and Charge during the telegraph until LockAt; after that the heading
            // stays fixed for the strike or the travel.
            if (Pattern != MammothPattern.Stab && Pattern != MammothPattern.Charge) return;
            if (Phase != MammothAttackPhase.Telegraph || now >= LockAt || attackTargetPosition == null) return;
            Yaw = YawToward(boss, attackTargetPosition.Value, Yaw);
        }

        /// <summary>
        /// Charge is excluded because it leaves its telegraph through Depart.
        /// </summary>
        public bool StrikeDue(double now) =>
            Phase == MammothAttackPhase.Telegraph && Pattern != MammothPattern.Charge && now >= StrikeAt;

        /// <summary>Ends a Charge windup and starts its travel. Kept apart from
        /// StrikeDue, whose consumers remain Stab and Slam.</summary>
        public bool Depart(double now)
        {
            if (Pattern != MammothPattern.Charge || Phase != MammothAttackPhase.Telegraph ||
                now < StrikeAt) return false;
            Phase = MammothAttackPhase.Charging;
            return true;
        }

        /// <summary>Sweeps one fixed step of charge travel from the boss's current
        /// position and returns the position reached this tick.
        ///
        /// The advance is split into sweep steps no longer than the rules sweep step.
        /// Hits, blocking, and max distance are all tested per step, so a body that
        /// only grazed the boss mid-path is still hit.
        ///
        /// Players along the path are recorded once each per charge. A charge that is
        /// blocked or reaches its max distance leaves Charging for its recovery, and
        /// recovery never collects hits.</summary>
        public Vector2 AdvanceCharge(double now, Vector2 from, float dt, Func<Vector2, bool> blocked,
            IReadOnlyList<(ulong id, Vector2 position)> players, List<ulong> newHits,
            Func<Vector2, Vector2, bool> impact = null)
        {
            // Outside Charging, or with a non-finite or non-positive dt, the start position comes
            // back unchanged.
            if (Phase != MammothAttackPhase.Charging || !float.IsFinite(dt) || dt <= 0) return from;
            MammothChargeRules charge = rules.charge;
            float yaw = Yaw * Mathf.Deg2Rad;
            // `Yaw` uses the sandbox's compass convention: cos puts the heading on +z.
            Vector2 forward = new Vector2(Mathf.Sin(yaw), Mathf.Cos(yaw));
            Vector2 position = from;
            // The budget is speed × dt capped by the distance left; with speed 20 and dt 0.05 it
            // is 1.0, but with 0.4 left only 0.4 is swept.
            float budget = Mathf.Min(charge.speed * dt, Mathf.Max(0, charge.maxDistance - ChargeTravelled));
            Sweep(ref position, forward, budget, blocked, players, newHits, impact);
            // Travel within 0.0001 of maxDistance counts as reaching it, which absorbs float drift
            // from the summed steps. Either end reason moves to Recovery with EndAt set from this
            // tick, and Resolve uses that EndAt to place the recovery clip.
            if (ChargeEnd == MammothChargeEnd.None && ChargeTravelled >= charge.maxDistance - 0.0001f)
                ChargeEnd = MammothChargeEnd.MaxDistance;
            if (ChargeEnd != MammothChargeEnd.None)
            {
                Phase = MammothAttackPhase.Recovery;
                EndAt = now + charge.recoverySeconds;
            }
            return position;
        }

        /// <summary>Advances toward the heading in sweep steps, stopping at the first
        /// blocked step.</summary>
        private void Sweep(ref Vector2 position, Vector2 forward, float budget, Func<Vector2, bool> blocked,
            IReadOnlyList<(ulong id, Vector2 position)> players, List<ulong> newHits,
            Func<Vector2, Vector2, bool> impact)
        {
            // Each step is at most sweepStep. The blocked probe sits one body radius past the
            // step's end, and a blocked step is neither taken nor counted as travel. The impact
            // callback can set ChargeHitResource but never clears it.
            while (budget > 0.000001f)
            {
                float step = Mathf.Min(rules.charge.sweepStep, budget);
                Vector2 to = position + forward * step;
                if (blocked != null && blocked(to + forward * MammothRules.Current.BodyRadius))
                {
                    ChargeEnd = MammothChargeEnd.Blocked;
                    return;
                }
                if (impact != null && impact(position, to)) ChargeHitResource = true;
                CollectHits(position, to, players, newHits);
                position = to;
                ChargeTravelled += step;
                budget -= step;
            }
        }

        private void CollectHits(Vector2 from, Vector2 to,
            IReadOnlyList<(ulong id, Vector2 position)> players, List<ulong> newHits)
        {
            if (players == null) return;
            // A player is hit when the step segment passes within body radius plus player radius.
            // Id 0 is ignored, chargeHits makes each id count once per charge, and newHits may be
            // null.
            float reach = MammothRules.Current.BodyRadius + rules.charge.playerRadius;
            foreach ((ulong id, Vector2 position) in players)
            {
                if (id == 0 || chargeHits.Contains(id) || SegmentDistance(from, to, position) > reach + 0.0001f)
                    continue;
                chargeHits.Add(id);
                newHits?.Add(id);
            }
        }

        /// <summary>
        /// Distance from p to the closest point on segment a-b, found by projecting onto the line
        /// and clamping to the ends; a zero-length segment measures from a. With a (0,0), b (2,0)
        /// and p (3,1), the projection 6/4 clamps to 1, giving √2 ≈ 1.414 from (2,0).
        /// </summary>
        public static float SegmentDistance(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 line = b - a;
            float lengthSq = line.sqrMagnitude;
            float along = lengthSq <= 0.000000000001f ? 0 :
                Mathf.Clamp01(Vector2.Dot(p - a, line) / lengthSq);
            return (a + line * along - p).magnitude;
        }

        /// <summary>Moves a telegraphed attack that reached its strike into its
        /// recovery.</summary>
        public void MarkStruck()
        {
            // EndAt was already set by Begin to StrikeAt plus recovery.
            if (Phase == MammothAttackPhase.Telegraph)
                Phase = MammothAttackPhase.Recovery;
        }

        public bool Tick(double now)
        {
            // Returns to idle only from Recovery once EndAt has passed; a Charge's EndAt stays
            // infinite until AdvanceCharge ends it. Charge counters and cooldowns are kept.
            if (Phase != MammothAttackPhase.Recovery || now < EndAt) return false;
            Phase = MammothAttackPhase.None;
            Pattern = MammothPattern.None;
            AttackTarget = 0;
            return true;
        }

        public bool Cancel()
        {
            // Drops any attack at once, whatever its phase; cooldowns already spent stay spent.
            if (!Busy) return false;
            Phase = MammothAttackPhase.None;
            Pattern = MammothPattern.None;
            AttackTarget = 0;
            return true;
        }

        public void Face(float yaw)
        {
            // Outside callers can set the heading only while idle, so during an attack the yaw is
            // changed only by the start calls and Track.
            if (!Busy) Yaw = yaw;
        }

        public float Damage => Pattern switch
        {
            MammothPattern.Slam => rules.slam.damage,
            MammothPattern.Stab => rules.stab.damage,
            MammothPattern.Charge => rules.charge.damage,
            _ => 0
        };

        /// <summary>
        /// Charge gives false here because its hits come from the sweep in AdvanceCharge.
        /// </summary>
        public bool Hits(Vector2 boss, Vector2 player) => Pattern switch
        {
            MammothPattern.Stab => StabHits(rules, boss, Yaw, player),
            MammothPattern.Slam => SlamHits(rules, boss, player),
            _ => false
        };

        /// <summary>
        /// A player is hit within StabReach and inside a cone of angleDegrees centred on the
        /// heading, where the dot product must reach distance × cos(half angle). With a 90° cone
        /// the cosine is about 0.707, so a player 2 straight ahead gives dot 2 ≥ 1.41. A player on
        /// top of the boss has distance 0 and passes.
        /// </summary>
        public static bool StabHits(MammothAttackRules rules, Vector2 boss, float yaw, Vector2 player)
        {
            float y = yaw * Mathf.Deg2Rad;
            // `Yaw` here is the sandbox compass heading: it is derived as
            // `atan2(x, z)` and `(sin, cos)` maps it back, so cos belongs on +z.
            Vector2 forward = new Vector2(Mathf.Sin(y), Mathf.Cos(y));
            Vector2 offset = player - boss;
            float distance = offset.magnitude;
            float cosine = Mathf.Cos(rules.stab.angleDegrees * 0.5f * Mathf.Deg2Rad);
            return distance <= rules.StabReach + 0.0001f &&
                   Vector2.Dot(offset, forward) >= distance * cosine - 0.0001f;
        }

        public static bool SlamHits(MammothAttackRules rules, Vector2 boss, Vector2 player)
            => (player - boss).magnitude <= rules.slam.radius + 0.0001f;

        /// <summary>Returns a compass yaw in degrees: 0 is +z and positive yaw turns
        /// toward +x, matching <see cref="Hits"/>. `fallback` is returned when the
        /// target overlaps the boss, so a Stab never reads an arbitrary compass
        /// heading.</summary>
        public static float YawToward(Vector2 from, Vector2 to, float fallback)
        {
            Vector2 offset = to - from;
            if (offset.sqrMagnitude <= 0.00000001f) return fallback;
            // Atan2(x, y) gives 0 for +z and 90 for +x, and negatives shift into 0..360, so (-1,
            // 0) maps from -90 to 270 and (0, -1) gives 180.
            float yaw = Mathf.Atan2(offset.x, offset.y) * Mathf.Rad2Deg;
            return yaw < 0 ? yaw + 360 : yaw;
        }

        /// <summary>
        /// Opens the telegraph with StrikeAt = now + telegraph and EndAt = StrikeAt + recovery.
        /// Callers then set LockAt, and Charge overrides EndAt.
        /// </summary>
        private void Begin(MammothPattern pattern, double now, double telegraph, double recovery, ulong target)
        {
            Pattern = pattern;
            Phase = MammothAttackPhase.Telegraph;
            StartedAt = now;
            StrikeAt = now + telegraph;
            EndAt = StrikeAt + recovery;
            AttackTarget = target;
        }

        /// <summary>
        /// A dwellTarget of 0 means no target is tracked, and a NaN dwellSince means no dwell is
        /// running, so after a Slam the next Observe restarts the dwell even for the same target.
        /// </summary>
        private ulong dwellTarget;
        private double dwellSince = double.NaN;
    }
}
