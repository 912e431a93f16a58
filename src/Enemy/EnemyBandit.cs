/*
 * Tracks one bandit enemy's health, position, facing, role-dependent behavior, chase target, timed
 * melee strike, stacked movement slows and theft state. A caller drives it each tick. Sense or
 * MaintainRetaliation picks up or drops a target. AttackReady, MarkAttackStarted, TrackAttackAim
 * and TakeDueStrike move one strike from start to landing. StepObserved walks the waypoints given
 * to SetPath. Releases and new targets come back as EnemyBanditSense values. The static bomber
 * helpers list grid cells around goal points and pick a route to one from which a goal is in reach
 * and in sight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Combat;
using CallaDex.Network.Proto;
using CallaDex.Stage;

namespace CallaDex.Enemy
{
    /// <summary>
    /// Patrol is the zero value, and the constructor never assigns Behavior, so a new bandit starts
    /// in Patrol.
    /// </summary>
    public enum EnemyBanditBehavior
    {
        Patrol,
        Chase,
        Approach,
        Steal,
        Flee,
        Defeated,
        Idle
    }

    /// <summary>
    /// Gone means the target is absent or dead in the player list, Distance means it is
    /// ReleaseRange or more away, and PathLost means no route has been found for PathLostSeconds.
    /// </summary>
    public enum EnemyBanditReleaseReason
    {
        Gone,
        Distance,
        PathLost
    }

    /// <summary>
    /// Per-call snapshot of one player; Position uses x and y as the ground-plane coordinates
    /// compared against the bandit's Position.
    /// </summary>
    public readonly struct EnemyBanditPlayer
    {
        public readonly ulong Id;
        public readonly Vector2 Position;
        public readonly bool Alive;
        public readonly double Height;

        public EnemyBanditPlayer(
            ulong id,
            Vector2 position,
            bool alive,
            double height = 0)
        {
            Id = id;
            Position = position;
            Alive = alive;
            Height = height;
        }
    }

    /// <summary>
    /// A null Reason marks a newly acquired target; a non-null Reason marks a released one.
    /// </summary>
    public readonly struct EnemyBanditSense
    {
        public readonly ulong Target;
        public readonly EnemyBanditReleaseReason? Reason;

        public EnemyBanditSense(
            ulong target,
            EnemyBanditReleaseReason? reason)
        {
            Target = target;
            Reason = reason;
        }

        public bool Detected => Reason == null;
    }

    /// <summary>
    /// HitAt is the absolute time the strike lands, and AimYaw is the facing in degrees that the
    /// strike uses.
    /// </summary>
    public readonly struct EnemyBanditStrike
    {
        public readonly ulong Target;
        public readonly double HitAt;
        public readonly float AimYaw;

        public EnemyBanditStrike(
            ulong target,
            double hitAt,
            float aimYaw)
        {
            Target = target;
            HitAt = hitAt;
            AimYaw = aimYaw;
        }
    }

    /// <summary>
    /// All time arguments are absolute times in seconds on one clock, and most methods treat a
    /// non-finite time as nothing to do.
    /// </summary>
    public sealed class EnemyBandit
    {
        public const float Speed = 6f;
        public float MaxHealth { get; }
        public float MoveSpeed { get; }
        public const float DetectRange = 4f;
        public const float ReleaseRange = 10f;
        public const float MaxHp = 30f;
        public const double PathLostSeconds = 3;
        /// <summary>
        /// Subtracted from the speed factor while a thief carries goods, so with MoveSpeed 6 it
        /// moves at 6 × 0.8 = 4.8.
        /// </summary>
        public const float StolenGoodsSlow = 0.2f;
        /// <summary>
        /// Set by AcceptTheft; FleeStepSeconds uses it so movement never covers time from before
        /// the theft.
        /// </summary>
        private double? stolenAt;
        /// <summary>
        /// The MaxHp initializer is replaced in the constructor by the role's MaxHealth.
        /// </summary>
        public float Hp { get; private set; } = MaxHp;
        public ulong InstanceId { get; }
        public ulong SpawnEventId { get; }
        public EnemyRole Role { get; }
        public bool GaveUpStealing { get; private set; }
        public const float BomberReachRange = 2f;
        public const float BomberEnemyDamage = 50f;
        public const float BomberApproachRange = 8f;
        /// <summary>
        /// Lifetime of the debris record built by Debris.
        /// </summary>
        public const double BomberDebrisSeconds = 3;
        /// <summary>
        /// Set once by ArmDetonation; it is never cleared, so a bomber can be armed only once.
        /// </summary>
        private double? detonateAt;
        /// <summary>
        /// Goes false once Defeat runs, which also makes DetonationDue return null afterwards.
        /// </summary>
        public bool IsLivingBomber =>
            Role == EnemyRole.Bomber
            && Hp > 0
            && Behavior != EnemyBanditBehavior.Defeated;
        public double? DetonateAt => detonateAt;

        /// <summary>
        /// All four coordinates must be finite, the distance must be at most BomberReachRange plus
        /// a small tolerance, and the sight callback must pass; sight is called only when the other
        /// checks have already passed.
        /// </summary>
        public static bool BomberReached(
            Vector2 position,
            Vector2 king,
            Func<Vector2, Vector2, bool> sight)
        {
            return
                float.IsFinite(position.x)
                && float.IsFinite(position.y)
                && float.IsFinite(king.x)
                && float.IsFinite(king.y)
                && Length(king.x - position.x, king.y - position.y)
                    <= BomberReachRange + 1e-4f
                && sight(position, king);
        }

        /// <summary>
        /// Lazily filters the cells around the goal, mapping each cell's world x and z to a
        /// Vector2, and keeps only cells from which BomberReached holds.
        /// </summary>
        public static IEnumerable<EnemyNavigationCandidate> BomberGoals(
            Vector2 king,
            Func<Vector2, Vector2, bool> sight)
        {
            foreach (EnemyNavigationCandidate candidate
                     in BomberCells(king, BomberReachRange))
            {
                Vector2 position = new Vector2(
                    candidate.Position.x,
                    candidate.Position.z);
                if (BomberReached(position, king, sight))
                    yield return candidate;
            }
        }

        /// <summary>
        /// Single-goal form that wraps the point in a one-element array.
        /// </summary>
        public static bool TryBomberRoute(
            EnemyNavigation navigation,
            Vector2 king,
            Func<Vector2, Vector2, bool> sight,
            out EnemyNavigationRoute route)
        {
            return TryBomberRoute(
                navigation,
                new[] { king },
                sight,
                out route);
        }

        /// <summary>
        /// Prefers the nearest reachable cell that is already within strike reach of any goal,
        /// chosen by navigation.TryNearest. Otherwise it falls back to any cell within
        /// BomberApproachRange of a goal. The one closest to its goal in a straight line wins, and
        /// ties go to the shorter navigation distance. Returns false when no cell qualifies or
        /// TryRoute fails.
        /// </summary>
        public static bool TryBomberRoute(
            EnemyNavigation navigation,
            IReadOnlyList<Vector2> goals,
            Func<Vector2, Vector2, bool> sight,
            out EnemyNavigationRoute route)
        {
            var direct = new List<EnemyNavigationCandidate>();
            foreach (var goal in goals)
                direct.AddRange(BomberGoals(goal, sight));
            if (navigation.TryNearest(direct, out route))
                return true;
            EnemyNavigationCandidate? best = null;
            float bestSquared = float.PositiveInfinity;
            float bestDistance = float.PositiveInfinity;
            foreach (var goal in goals)
            {
                foreach (EnemyNavigationCandidate candidate
                         in BomberCells(goal, BomberApproachRange))
                {
                    float dx = candidate.Position.x - goal.x;
                    float dz = candidate.Position.z - goal.y;
                    float squared = dx * dx + dz * dz;
                    // BomberCells yields a square box, so this trims the corners to a circle; for
                    // a goal at (0,0), a cell centered at (7,7) has squared distance 98 > 64 and
                    // is skipped.
                    if (squared > BomberApproachRange * BomberApproachRange)
                    {
                        continue;
                    }
                    // Cells the navigation cannot measure a distance to are never chosen.
                    if (!navigation.TryDistance(
                            candidate,
                            out float distance))
                    {
                        continue;
                    }
                    if (squared < bestSquared ||
                        (squared == bestSquared && distance < bestDistance))
                    {
                        best = candidate;
                        bestSquared = squared;
                        bestDistance = distance;
                    }
                }
            }
            // With no candidate, best stays null and the method returns false without asking for a
            // route.
            return best is { } goalCell
                && navigation.TryRoute(goalCell, out route);
        }

        /// <summary>
        /// Yields the cell centers of every index in the box floor((p ± range)/2) on each axis, at
        /// height 0; for example, king.x 3 and range 2 give columns 0 through 2. A non-finite point
        /// yields nothing.
        /// </summary>
        static IEnumerable<EnemyNavigationCandidate> BomberCells(
            Vector2 king,
            float range)
        {
            if (!float.IsFinite(king.x) || !float.IsFinite(king.y))
                yield break;
            int minX = Mathf.FloorToInt((king.x - range) / 2f);
            int maxX = Mathf.FloorToInt((king.x + range) / 2f);
            int minY = Mathf.FloorToInt((king.y - range) / 2f);
            int maxY = Mathf.FloorToInt((king.y + range) / 2f);
            for (int x = minX; x <= maxX; x++)
            {
                for (int y = minY; y <= maxY; y++)
                {
                    Vector3 center = RoadGrid.CellToWorld(new Vector2Int(x, y), 0f);
                    yield return new EnemyNavigationCandidate(0, center);
                }
            }
        }

        /// <summary>
        /// Accepts only a living bomber that is not yet armed and a finite time. Arming drops the
        /// target, path and pending strike, so the bomber stops chasing and attacking.
        /// </summary>
        public bool ArmDetonation(double at)
        {
            if (!IsLivingBomber || detonateAt != null
                || !double.IsFinite(at))
                return false;
            detonateAt = at;
            Target = null;
            path.Clear();
            pendingStrike = null;
            attackAimLocked = false;
            return true;
        }

        /// <summary>
        /// Returns the armed time once now has reached it; detonateAt is not cleared, so every
        /// later call returns the same time while IsLivingBomber holds.
        /// </summary>
        public double? DetonationDue(double now)
        {
            if (!IsLivingBomber || detonateAt is not { } at
                || !double.IsFinite(now) || at > now)
                return null;
            return at;
        }

        /// <summary>
        /// Vector2 y maps to Z; debris dropped at 10 expires at 13.
        /// </summary>
        public static BanditDebris Debris(
            ulong instanceId,
            Vector2 position,
            double droppedAt)
        {
            return new BanditDebris
            {
                InstanceId = instanceId,
                X = position.x,
                Z = position.y,
                DroppedAt = droppedAt,
                ExpiresAt = droppedAt + BomberDebrisSeconds
            };
        }
        /// <summary>
        /// First clips dt by MovementSeconds, then, for a thief carrying goods, by the time since
        /// stolenAt. For example, with now 10.05, stolenAt 10.0 and dt 0.1, it returns 0.05.
        /// </summary>
        public float FleeStepSeconds(double now, float dt)
        {
            dt = MovementSeconds(now, dt);
            if (dt <= 0f)
                return 0f;
            if (Role == EnemyRole.Thief && stolenAt is { } at)
                return (float)Math.Min(dt, Math.Max(0, now - at));
            return dt;
        }
        /// <summary>
        /// Adds the carried-goods penalty and every stored slow rate, then scales MoveSpeed by the
        /// factor clamped at zero. With MoveSpeed 6, goods carried and one 0.5 slow, speed is 6 ×
        /// 0.3 = 1.8; slows of 0.7 and 0.6 give 0. Expired slows still count until
        /// RefreshMovementSlows removes them.
        /// </summary>
        public float EffectiveMoveSpeed
        {
            get
            {
                double stolenReduction = Role == EnemyRole.Thief
                    && Theft.HasStolen
                        ? StolenGoodsSlow
                        : 0;
                double reduction = stolenReduction;
                foreach (var slow in movementSlows.Values)
                    reduction += slow.Rate;
                return MoveSpeed * (float)Math.Max(0, 1 - reduction);
            }
        }

        /// <summary>
        /// Rejects effect id 0, a negative or non-finite rate and a non-finite end time. A zero
        /// rate removes the entry and still returns true. Rates above 1 are capped at 1, and
        /// reusing an id replaces its earlier rate and end time.
        /// </summary>
        public bool SetMovementSlow(
            ulong effectId,
            float rate,
            double until)
        {
            if (effectId == 0 || !float.IsFinite(rate)
                || rate < 0 || !double.IsFinite(until))
                return false;
            if (rate == 0)
            {
                movementSlows.Remove(effectId);
                return true;
            }
            movementSlows[effectId] = (Mathf.Min(1f, rate), until);
            return true;
        }

        /// <summary>
        /// Returns whether an entry for that id existed.
        /// </summary>
        public bool RemoveMovementSlow(ulong effectId)
            => movementSlows.Remove(effectId);

        /// <summary>
        /// Gathers ids first and removes them afterwards, because the dictionary cannot change
        /// while it is being enumerated; an entry whose Until equals now counts as expired.
        /// </summary>
        public void RefreshMovementSlows(double now)
        {
            if (!double.IsFinite(now))
                return;
            expiredMovementSlows.Clear();
            foreach (var slow in movementSlows)
            {
                if (slow.Value.Until <= now)
                    expiredMovementSlows.Add(slow.Key);
            }
            foreach (ulong effectId in expiredMovementSlows)
                movementSlows.Remove(effectId);
        }

        /// <summary>
        /// Keyed by effect id, so EffectiveMoveSpeed sums the rates in ascending id order every
        /// time.
        /// </summary>
        private readonly SortedDictionary<ulong, (float Rate, double Until)>
            movementSlows =
            new SortedDictionary<ulong, (float Rate, double Until)>();
        /// <summary>
        /// Scratch list reused across calls to RefreshMovementSlows.
        /// </summary>
        private readonly List<ulong> expiredMovementSlows = new List<ulong>();

        /// <summary>
        /// A hit makes a thief that has not given up, is alive and carries nothing drop its theft.
        /// It retaliates only if it has no target yet. When it already has a target, the theft is
        /// still cancelled but false is returned and the target is kept.
        /// </summary>
        public bool ReactToPlayerHit(ulong attacker)
        {
            if (Role != EnemyRole.Thief || GaveUpStealing
                || Hp <= 0 || Theft.HasStolen || attacker == 0)
                return false;
            Theft.Cancel();
            if (Target != null)
                return false;
            Target = attacker;
            Behavior = EnemyBanditBehavior.Chase;
            pathLostSince = null;
            path.Clear();
            pendingStrike = null;
            attackAimLocked = false;
            return true;
        }
        public Vector2 Position { get; private set; }
        public float Yaw { get; private set; }
        /// <summary>
        /// Starts at 0, so the first attack is ready as soon as the other conditions hold.
        /// </summary>
        public double NextAttackAt { get; private set; }
        /// <summary>
        /// Incremented at each MarkAttackStarted, so each started attack has its own number.
        /// </summary>
        public uint AttackSequence { get; private set; }
        public bool AttackPending => pendingStrike != null;
        /// <summary>
        /// Reset when a strike starts and set when TakeDueStrike hands it out.
        /// </summary>
        public bool AttackStruck { get; private set; }
        public EnemyBanditBehavior Behavior { get; private set; }
        public ulong? Target { get; private set; }

        /// <summary>
        /// Waypoints in order; StepObserved consumes them from the front.
        /// </summary>
        private readonly List<Vector2> path = new List<Vector2>();
        public EnemyTheft Theft { get; } = new EnemyTheft();
        public EnemyNavigationEscape Escape { get; } =
            new EnemyNavigationEscape();
        public EnemyNavigationCache NavigationCache { get; } =
            new EnemyNavigationCache();
        /// <summary>
        /// The time a retaliating thief's lost route turns into a PathLost release. It is null
        /// unless the thief is alive, has not given up, carries nothing, has a target and has
        /// recorded a route failure. A failure at 12.0 gives 15.0.
        /// </summary>
        public double? RetaliationPathDeadline
        {
            get
            {
                return Role == EnemyRole.Thief && !GaveUpStealing
                       && Hp > 0 && Target is { }
                       && !Theft.HasStolen
                       && pathLostSince is { } lost
                    ? lost + PathLostSeconds
                    : null;
            }
        }

        /// <summary>
        /// False for a non-finite now or when no deadline exists.
        /// </summary>
        public bool RetaliationPathCheckDue(double now)
            => RetaliationPathDeadline is { } deadline
               && double.IsFinite(now) && now >= deadline;

        /// <summary>
        /// Health and speed come from the role's stats; with no spawnedAt, MovementSeconds never
        /// shortens dt.
        /// </summary>
        public EnemyBandit(
            ulong instanceId,
            ulong spawnEventId,
            Vector2 position,
            EnemyRole role = EnemyRole.Aggressor,
            double? spawnedAt = null)
        {
            InstanceId = instanceId;
            SpawnEventId = spawnEventId;
            Position = position;
            Role = role;
            this.spawnedAt = spawnedAt;
            var stats = EnemyRoleRules.Current.Stats(role);
            MaxHealth = stats.maxHp;
            MoveSpeed = stats.moveSpeed;
            Hp = MaxHealth;
        }

        /// <summary>
        /// Keeps a step from covering time before the spawn. For example, with spawnedAt 5.00, now
        /// 5.03 and dt 0.1, it returns 0.03; a now earlier than the spawn gives 0, and so do
        /// non-finite or non-positive inputs.
        /// </summary>
        public float MovementSeconds(double now, float dt)
        {
            if (!double.IsFinite(now) || !float.IsFinite(dt) || dt <= 0f)
                return 0f;
            if (spawnedAt is not { } spawned)
                return dt;
            return (float)Math.Min(dt, Math.Max(0, now - spawned));
        }

        private readonly double? spawnedAt;

        /// <summary>
        /// Clamps into 0 through MaxHealth, and any result of zero runs Defeat.
        /// </summary>
        public void SetHp(float hp)
        {
            Hp = Mathf.Clamp(hp, 0, MaxHealth);
            if (Hp <= 0)
                Defeat();
        }

        /// <summary>
        /// Clears every chase, strike, path and slow state and cancels theft; detonateAt is left
        /// alone, but IsLivingBomber turns false.
        /// </summary>
        void Defeat()
        {
            Theft.Cancel();
            Behavior = EnemyBanditBehavior.Defeated;
            Target = null;
            pathLostSince = null;
            path.Clear();
            pendingStrike = null;
            attackAimLocked = false;
            movementSlows.Clear();
        }

        /// <summary>
        /// Distance between sight samples along a segment.
        /// </summary>
        const float SightStep = 0.25f;

        /// <summary>
        /// Time the route to the current target first failed; it is reset by a found route, a
        /// release or a new target.
        /// </summary>
        double? pathLostSince;
        EnemyBanditStrike? pendingStrike;
        /// <summary>
        /// Once true, TrackAttackAim holds Yaw at the strike's stored aim.
        /// </summary>
        bool attackAimLocked;

        static float Length(float dx, float dz) =>
            Mathf.Sqrt(dx * dx + dz * dz);

        /// <summary>
        /// Samples steps + 1 evenly spaced points, both ends included, and fails at the first
        /// blocked cell. A 1-unit segment gives 4 steps, sampled at 0, 0.25, 0.5, 0.75 and 1. A
        /// zero-length segment checks the start cell twice. Cells are floor(coordinate / cellSize),
        /// so negative coordinates map to negative indices.
        /// </summary>
        public static bool SightClear(
            Vector2 from,
            Vector2 to,
            float cellSize,
            Func<Vector2Int, bool> blocked)
        {
            float distance = Length(to.x - from.x, to.y - from.y);
            int steps = Math.Max(
                1,
                (int)Mathf.Ceil(distance / SightStep));
            for (int i = 0; i <= steps; i++)
            {
                float progress = i / (float)steps;
                float x = from.x + (to.x - from.x) * progress;
                float z = from.y + (to.y - from.y) * progress;
                var cell = new Vector2Int(
                    Mathf.FloorToInt(x / cellSize),
                    Mathf.FloorToInt(z / cellSize));
                if (blocked(cell))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A thief carrying goods goes to Flee and keeps its path; anything else goes to Patrol
        /// with the path cleared. Either way the strike is dropped and a release event is appended.
        /// </summary>
        void Release(
            ulong target,
            EnemyBanditReleaseReason reason,
            List<EnemyBanditSense> events)
        {
            Target = null;
            Behavior = Theft.HasStolen
                ? EnemyBanditBehavior.Flee
                : EnemyBanditBehavior.Patrol;
            pathLostSince = null;
            if (!Theft.HasStolen)
                path.Clear();
            pendingStrike = null;
            attackAimLocked = false;
            events.Add(new EnemyBanditSense(target, reason));
        }

        /// <summary>
        /// Releases with Gone whenever a target exists, without consulting any player list.
        /// </summary>
        public EnemyBanditSense? ReleaseUnavailableTarget()
        {
            if (Target is not { } target)
                return null;
            var events = new List<EnemyBanditSense>(1);
            Release(target, EnemyBanditReleaseReason.Gone, events);
            return events[0];
        }

        /// <summary>
        /// Only the first alive entry with the target's id is measured: at ReleaseRange or beyond
        /// it releases with Distance, and closer it keeps the target. If no alive entry matches,
        /// including when that player is present but dead, it falls back to a Gone release.
        /// </summary>
        public EnemyBanditSense? ReleaseIfTargetInvalid(
            IReadOnlyList<EnemyBanditPlayer> players)
        {
            if (Target is not { } target)
                return null;
            foreach (var player in players)
            {
                if (player.Id != target || !player.Alive)
                    continue;
                float distance = Length(
                    player.Position.x - Position.x,
                    player.Position.y - Position.y);
                if (distance >= ReleaseRange)
                {
                    var events = new List<EnemyBanditSense>(1);
                    Release(
                        target,
                        EnemyBanditReleaseReason.Distance,
                        events);
                    return events[0];
                }
                return null;
            }
            return ReleaseUnavailableTarget();
        }

        /// <summary>
        /// Runs only for a living thief carrying nothing that has a target. Once the route has
        /// failed for PathLostSeconds, it still waits while a pending strike lands before the
        /// deadline. For example, after a failure at 10 the deadline is 13; at 13.05, a strike due
        /// at 12.9 keeps the target until TakeDueStrike clears it.
        /// </summary>
        public EnemyBanditSense? MaintainRetaliation(
            double now,
            IReadOnlyList<EnemyBanditPlayer> players,
            Func<Vector2, float?> route)
        {
            if (Role != EnemyRole.Thief || Hp <= 0 || Theft.HasStolen
                || Target is not { } target)
            {
                return null;
            }
            if (ReleaseIfTargetInvalid(players) is { } invalid)
                return invalid;
            foreach (var player in players)
            {
                // ReleaseIfTargetInvalid returned null, so Target still holds a value here.
                if (!player.Alive || player.Id != Target.Value)
                    continue;
                if (route(player.Position) is not null)
                {
                    pathLostSince = null;
                    return null;
                }
                // A non-finite time never starts or advances the lost-route timer.
                if (!double.IsFinite(now))
                    return null;
                double lost = pathLostSince ??= now;
                double deadline = lost + PathLostSeconds;
                if (now < deadline)
                    return null;
                if (pendingStrike is { } pending
                    && pending.HitAt < deadline)
                {
                    return null;
                }
                var events = new List<EnemyBanditSense>(1);
                Release(
                    target,
                    EnemyBanditReleaseReason.PathLost,
                    events);
                return events[0];
            }
            return null;
        }

        /// <summary>
        /// For a living thief carrying goods, drops any target and strike and forces Flee while
        /// keeping the path; returns whether the target, the strike or the behavior changed.
        /// </summary>
        public bool ContinuePassiveEscape()
        {
            if (Role != EnemyRole.Thief || Hp <= 0 || !Theft.HasStolen)
                return false;
            bool changed = Target is not null || pendingStrike is not null
                || Behavior != EnemyBanditBehavior.Flee;
            Target = null;
            pathLostSince = null;
            pendingStrike = null;
            attackAimLocked = false;
            Behavior = EnemyBanditBehavior.Flee;
            return changed;
        }

        /// <summary>
        /// Compares squared distances, breaks ties with the lower Id, and returns null when no
        /// player is alive.
        /// </summary>
        public static EnemyBanditPlayer? NearestAlivePlayer(
            Vector2 position,
            IReadOnlyList<EnemyBanditPlayer> players)
        {
            EnemyBanditPlayer? result = null;
            float best = float.PositiveInfinity;
            foreach (var player in players)
            {
                if (!player.Alive)
                    continue;
                float distance = (player.Position - position).sqrMagnitude;
                if (distance < best ||
                    (distance == best && (result == null
                        || player.Id < result.Value.Id)))
                {
                    result = player;
                    best = distance;
                }
            }
            return result;
        }

        /// <summary>
        /// Yaw is Atan2(dx, dz) in degrees, normalized into 0–360: a target along +y gives 0, along
        /// +x gives 90 and along −x gives 270. Targets closer than 1e-4 leave the yaw unchanged.
        /// </summary>
        public void FaceToward(Vector2 target)
        {
            float dx = target.x - Position.x;
            float dz = target.y - Position.y;
            if (dx * dx + dz * dz <= 1e-8f)
                return;
            float degrees = Mathf.Atan2(dx, dz) * Mathf.Rad2Deg;
            Yaw = degrees < 0 ? degrees + 360f : degrees;
        }

        /// <summary>
        /// Bombers never attack players, and a thief stops attacking once it carries goods.
        /// </summary>
        bool CanAttackPlayers =>
            Role == EnemyRole.Aggressor
            || (Role == EnemyRole.Thief && !Theft.HasStolen);

        /// <summary>
        /// Needs Chase or Flee, a target, no strike in flight and the cooldown passed; the 1e-9
        /// margin lets a time equal to NextAttackAt count as ready despite rounding.
        /// </summary>
        public bool AttackReady(double now)
        {
            if (!CanAttackPlayers
                || Behavior is not EnemyBanditBehavior.Chase
                    and not EnemyBanditBehavior.Flee
                || Target == null || AttackPending || !double.IsFinite(now))
                return false;
            return now + 1e-9 >= NextAttackAt;
        }

        /// <summary>
        /// Starting at 20 means the hit lands at 20.18 and the next attack is ready at 21.0; the
        /// strike first aims along the current Yaw.
        /// </summary>
        public void MarkAttackStarted(double now)
        {
            if (!AttackReady(now))
                return;
            NextAttackAt = now + 1.0;
            AttackSequence++;
            AttackStruck = false;
            pendingStrike = new EnemyBanditStrike(
                Target.Value, now + 0.18, Yaw);
            attackAimLocked = false;
        }

        /// <summary>
        /// Until the lock, turns toward the target and copies the new yaw into the pending strike.
        /// The lock falls 0.1 s after the start, so a strike started at 20 (HitAt 20.18) locks at
        /// 20.1. With no strike pending, it only turns.
        /// </summary>
        public void TrackAttackAim(double now, Vector2 target)
        {
            if (pendingStrike is { } locked && attackAimLocked)
            {
                Yaw = locked.AimYaw;
                return;
            }
            FaceToward(target);
            if (pendingStrike is not { } strike)
                return;
            pendingStrike = new EnemyBanditStrike(
                strike.Target, strike.HitAt, Yaw);
            const double lockSeconds = 0.1;
            attackAimLocked = now + 1e-9 >= strike.HitAt - 0.18 + lockSeconds;
        }

        /// <summary>
        /// Drops any pending strike once the role can no longer attack. Otherwise it hands the
        /// strike out once HitAt is reached and clears it, so each strike is returned once.
        /// </summary>
        public bool TakeDueStrike(double now, out EnemyBanditStrike strike)
        {
            strike = default;
            if (!CanAttackPlayers)
            {
                pendingStrike = null;
                attackAimLocked = false;
                return false;
            }
            if (!double.IsFinite(now)
                || pendingStrike is not { } pending
                || now + 1e-9 < pending.HitAt)
                return false;
            strike = pending;
            pendingStrike = null;
            AttackStruck = true;
            attackAimLocked = false;
            return true;
        }

        /// <summary>
        /// Health rules come from CombatHealthRules; a Killed result runs Defeat.
        /// </summary>
        public HitOutcome ApplyHit(float damage, double hitAt)
        {
            var outcome =
                CombatHealthRules.ApplyHit(Hp, damage, 0, hitAt);
            Hp = outcome.HpAfter;
            if (outcome.Result == HitResult.Killed)
                Defeat();
            return outcome;
        }

        /// <summary>
        /// Works only for aggressors and thieves that gave up stealing, and only while not defeated
        /// and not carrying goods. An existing target is checked for Gone, Distance and PathLost
        /// first and kept if none applies. After a release in the same call, a new target may be
        /// acquired, so the list can hold a release followed by an acquisition.
        /// </summary>
        public List<EnemyBanditSense> Sense(
            double now,
            IReadOnlyList<EnemyBanditPlayer> players,
            Func<Vector2, float?> route,
            Func<Vector2, Vector2, bool> sight)
        {
            var result = new List<EnemyBanditSense>();
            if ((Role != EnemyRole.Aggressor && !GaveUpStealing)
                || Behavior == EnemyBanditBehavior.Defeated
                || Theft.HasStolen)
                return result;
            if (Target is { } currentTarget)
            {
                int index = -1;
                for (int i = 0; i < players.Count; i++)
                {
                    if (players[i].Id == currentTarget
                        && players[i].Alive)
                    {
                        index = i;
                        break;
                    }
                }
                if (index < 0)
                    Release(
                        currentTarget,
                        EnemyBanditReleaseReason.Gone,
                        result);
                else
                {
                    Vector2 target = players[index].Position;
                    if (Length(target.x - Position.x,
                              target.y - Position.y)
                        >= ReleaseRange)
                        Release(
                            currentTarget,
                            EnemyBanditReleaseReason.Distance,
                            result);
                    else if (route(target) is not null)
                        pathLostSince = null;
                    else
                    {
                        // The timer starts at the first failed route; a failure at 7 releases at
                        // any now of 10 or later.
                        double lost = pathLostSince ??= now;
                        if (now - lost
                            >= PathLostSeconds)
                            Release(
                                currentTarget,
                                EnemyBanditReleaseReason.PathLost,
                                result);
                    }
                }
                if (Target is not null)
                    return result;
            }
            // The initial best never matters, because the first candidate is always taken while
            // chosen is null.
            float best = 0;
            ulong? chosen = null;
            foreach (var player in players)
            {
                if (!player.Alive)
                    continue;
                var target = player.Position;
                float targetDistance = Length(target.x - Position.x,
                    target.y - Position.y);
                // Candidates must be within DetectRange, in sight and reachable; the closest by
                // route distance wins, with ties going to the lower Id.
                if (targetDistance > DetectRange)
                    continue;
                if (!sight(Position, target))
                    continue;
                if (route(target) is not { } distance)
                    continue;
                if (chosen == null || distance < best ||
                    (distance == best && player.Id < chosen.Value))
                {
                    chosen = player.Id;
                    best = distance;
                }
            }
            if (chosen is { } selected)
            {
                // Acquiring a target abandons any theft and clears the path, so the caller must
                // supply a new chase path.
                Theft.Cancel();
                Target = selected;
                Behavior = EnemyBanditBehavior.Chase;
                pathLostSince = null;
                path.Clear();
                result.Add(new EnemyBanditSense(selected, null));
            }
            return result;
        }

        /// <summary>
        /// Replaces the whole path.
        /// </summary>
        public void SetPath(IEnumerable<Vector2> points)
        {
            path.Clear();
            path.AddRange(points);
        }

        /// <summary>
        /// Applies only to a thief with no target, nothing stolen and no theft in progress.
        /// Afterwards Sense treats it like an aggressor and PrepareTheft refuses it.
        /// </summary>
        public void GiveUpStealing()
        {
            if (Role != EnemyRole.Thief || Target != null
                || Theft.HasStolen || Theft.CompleteAt != null)
                return;
            Theft.SetTarget(null);
            GaveUpStealing = true;
            SetPath(Array.Empty<Vector2>());
        }

        public bool Step(float dt, Func<Vector2, Vector2, bool> clear)
        {
            return StepObserved(dt, clear, null);
        }

        /// <summary>
        /// Does not move while approaching, stealing or fleeing with a target. Spends
        /// EffectiveMoveSpeed × dt of distance across successive waypoints. At speed 6 and dt 0.5,
        /// waypoints 1 and then 4 units apart give a move of 1 and then 2. Returns whether any
        /// movement happened.
        /// </summary>
        public bool StepObserved(
            float dt,
            Func<Vector2, Vector2, bool> clear,
            Action<Vector2, Vector2> onMoved)
        {
            if (Behavior == EnemyBanditBehavior.Approach ||
                Behavior == EnemyBanditBehavior.Steal ||
                (Behavior == EnemyBanditBehavior.Flee && Target != null))
                return false;
            if (!float.IsFinite(dt) || dt <= 0)
                return false;
            float remaining = EffectiveMoveSpeed * dt;
            bool moved = false;
            while (remaining > 0 && path.Count > 0)
            {
                Vector2 target = path[0];
                float dx = target.x - Position.x;
                float dz = target.y - Position.y;
                float distance = Length(dx, dz);
                // A waypoint already reached is dropped without spending any distance.
                if (distance <= 0.0001f)
                {
                    path.RemoveAt(0);
                    continue;
                }
                float step = Mathf.Min(
                    remaining,
                    distance);
                var next = new Vector2(
                    Position.x + dx / distance * step,
                    Position.y + dz / distance * step);
                // A blocked segment stops the step; the remaining distance is discarded and the
                // waypoint stays for the next call.
                if (!clear(Position, next))
                    break;
                float yaw = Mathf.Atan2(dx, dz) * Mathf.Rad2Deg;
                Yaw = yaw < 0 ? yaw + 360 : yaw;
                var previous = Position;
                Position = next;
                // Called once per segment moved, with the old and new positions.
                onMoved?.Invoke(previous, next);
                moved = true;
                remaining -= step;
                // The waypoint is dropped only when this segment reached it.
                if (step >= distance)
                    path.RemoveAt(0);
            }
            return moved;
        }

        /// <summary>
        /// Drops any pending strike. A theft that is underway but not yet complete is prepared
        /// again as unavailable at the current position, and the thief switches to Approach.
        /// Returns whether either of these happened.
        /// </summary>
        public bool Interrupt(double now)
        {
            bool interrupted = pendingStrike is not null;
            pendingStrike = null;
            attackAimLocked = false;
            if (!Theft.HasStolen && Theft.CompleteAt != null)
            {
                Theft.Prepare(now, Position, false);
                Behavior = EnemyBanditBehavior.Approach;
                interrupted = true;
            }
            return interrupted;
        }

        /// <summary>
        /// On a successful preparation the thief switches to Steal; on failure it falls back to
        /// Patrol.
        /// </summary>
        public bool PrepareTheft(double now, bool available)
        {
            if (Role != EnemyRole.Thief || GaveUpStealing || Hp <= 0 ||
                Target != null || Theft.HasStolen)
                return false;
            bool prepared = Theft.Prepare(now, Position, available);
            Behavior = prepared
                ? EnemyBanditBehavior.Steal
                : EnemyBanditBehavior.Patrol;
            return prepared;
        }

        /// <summary>
        /// Succeeds only from Steal and when Theft.Accept agrees. It then records stolenAt and
        /// forces Flee, and leaves the thief with an empty path and a reset Escape.
        /// </summary>
        public bool AcceptTheft(double now, Holding holding)
        {
            if (Role != EnemyRole.Thief || Hp <= 0 || Target != null ||
                Behavior != EnemyBanditBehavior.Steal ||
                !Theft.Accept(now, holding))
                return false;
            Behavior = EnemyBanditBehavior.Flee;
            stolenAt = now;
            ContinuePassiveEscape();
            path.Clear();
            Escape.Reset();
            return true;
        }
    }
}
