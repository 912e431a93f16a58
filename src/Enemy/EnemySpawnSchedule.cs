/*
 * Spends an enemy budget over a stage's progress timeline. A Tick that reaches the next draw time
 * runs a round: it blocks if the budget is full, or rolls for success, and on success reserves
 * roles up to the cap set by the human count and the stage or endless segment. Reservations become
 * alive through MarkSpawned and leave through Cancel, Remove or Stop. Calls that carry a stale
 * attempt number are ignored. Every change is reported through OnEvent, and a Capture snapshot
 * copies the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.Enemy
{
    /// <summary>Owns Advance enemy reservation, cancellation, and budget accounting.</summary>
    public sealed class EnemySpawnSchedule
    {
        /// <summary>
        /// Pending reservations are kept oldest first; cap reductions and Stop cancel from the end,
        /// so the newest go first.
        /// </summary>
        private readonly List<EnemySpawnReservation> pending = new();
        private readonly SortedSet<ulong> alive = new();
        /// <summary>
        /// Roles cover both pending and alive instances, which is what lets BomberOccupied block a
        /// second bomber.
        /// </summary>
        private readonly SortedDictionary<ulong, EnemyRole> roles = new();
        /// <summary>
        /// Ids that have spawned once stay here even after removal, so the same id can never spawn
        /// twice.
        /// </summary>
        private readonly HashSet<ulong> consumed = new();
        private readonly IEnemySpawnRandom random;
        private readonly IEnemySpawnIds ids;
        private readonly uint attempt;
        private readonly int stageNumber;
        private uint endlessSegment;
        private uint round;
        private uint generated;
        private uint consecutiveFailures;
        private int humans, cap;
        private bool running;
        private double progressSeconds, nextDrawAt = 30d;

        public event Action<EnemySpawnEvent> OnEvent;
        public bool BomberOccupied => roles.ContainsValue(EnemyRole.Bomber);
        public IReadOnlyList<EnemySpawnReservation> Reservations => pending.AsReadOnly();
        public int Occupied => alive.Count + pending.Count;
        public uint Attempt => attempt;

        public EnemySpawnSchedule(int stageNumber, uint attempt, IEnemySpawnRandom random,
            IEnemySpawnIds ids, uint endlessSegment = 0)
        {
            this.endlessSegment = endlessSegment;
            this.random = random ?? throw new ArgumentNullException(nameof(random));
            this.ids = ids ?? throw new ArgumentNullException(nameof(ids));
            this.stageNumber = stageNumber;
            this.attempt = attempt;
        }

        /// <summary>
        /// Only stages 3 to 7 allow enemies: stage 5 with 6 humans gives 4, and stage 2 gives 0.
        /// </summary>
        public static int Cap(int stageNumber, int humans)
        {
            if (humans <= 0 || stageNumber < 3 ||
                stageNumber > 7) return 0;
            return Math.Min(humans, 4);
        }

        public static uint SuccessWeight(int stageNumber) =>
            stageNumber >= 3 &&
            stageNumber <= 7
                ? 5000u
                : 0;

        /// <summary>
        /// A nonzero endless segment switches both the cap and the success weight to the endless
        /// rules.
        /// </summary>
        private int CapacityFor(int humanCount)
        {
            int bounded = Math.Clamp(humanCount, 0, 4);
            return endlessSegment > 0
                ? CallaDex.Stage.EndlessDifficulty.Cap(endlessSegment, bounded)
                : Cap(stageNumber, bounded);
        }

        /// <summary>
        /// Legacy and undefined enum values are rejected. A Thief needs ground tribute.
        /// </summary>
        public bool CanReserveRole(EnemyRole role, int humanCount, bool hasGroundTribute) =>
            role != EnemyRole.Legacy && Enum.IsDefined(typeof(EnemyRole), role) &&
            Occupied < CapacityFor(humanCount) &&
            (role != EnemyRole.Bomber || !BomberOccupied) &&
            (role != EnemyRole.Thief || hasGroundTribute);

        public void Tick(double progress, int humanCount, bool hasGroundTribute = false,
            Func<bool> groundTributeAvailable = null)
        {
            // Progress that is not finite or goes backwards is ignored, so progressSeconds only
            // grows.
            if (!double.IsFinite(progress) || progress < progressSeconds) return;
            progressSeconds = progress;
            running = true;
            ReconcileHumans(humanCount);
            // With a zero cap, no rounds are counted and the draw time does not advance.
            if (cap == 0 || progress < nextDrawAt) return;
            round++;
            int remaining = Math.Max(0, cap - Occupied);
            // A round fails when the success roll is at or above the weight; 5000 gives 50%. After
            // two failures in a row the roll is skipped, so a third round in a row cannot fail.
            // Endless weights are raised to at least 5000.
            if (remaining == 0) Emit(EnemySpawnEventKind.BudgetBlocked);
            else if (consecutiveFailures < 2u &&
                     random.Draw(EnemySpawnRandomStream.Success, 10000u) >=
                         (endlessSegment > 0 ? Math.Max(5000u, CallaDex.Stage.EndlessDifficulty.SuccessWeight(endlessSegment)) : SuccessWeight(stageNumber)))
            { consecutiveFailures++; Emit(EnemySpawnEventKind.RoundFailed); }
            else
            {
                consecutiveFailures = 0;
                // The callback, when given, replaces the flag and is checked once per round.
                bool tributeReady = groundTributeAvailable?.Invoke() ?? hasGroundTribute;
                // Every reservation in one round shares this event id, and their order starts at
                // 1.
                ulong eventId = ids.NextEventId();
                for (uint order = 1; order <= remaining; order++)
                {
                    EnemyRole role = EnemyRoleRules.Select(
                        random.Draw(EnemySpawnRandomStream.Role, 10000u),
                        tributeReady, BomberOccupied);
                    // This checks against the current state, which a handler of an earlier
                    // Reserved event may have changed; the first refusal ends the round.
                    if (!CanReserveRole(role, humans, tributeReady)) break;
                    var entry = new EnemySpawnReservation(ids.NextInstanceId(), eventId,
                        order, progress, role);
                    roles.Add(entry.InstanceId, role);
                    pending.Add(entry);
                    Emit(EnemySpawnEventKind.Reserved, entry);
                    // A handler that called Stop during this round ends the loop.
                    if (!running) break;
                }
            }
            // The next draw is timed from this tick, so a late tick pushes it back: a tick at 31.5
            // sets it to 61.5.
            nextDrawAt = progress + 30d;
        }

        /// <summary>
        /// Only pending entries are cancelled. With a new cap of 2, one alive and three pending,
        /// the two newest are cancelled; alive enemies beyond the cap stay.
        /// </summary>
        public void ReconcileHumans(int humanCount)
        {
            humans = Math.Clamp(humanCount, 0, 4);
            cap = CapacityFor(humans);
            int limit = Math.Max(0, cap - alive.Count);
            while (pending.Count > limit)
                Cancel(attempt, pending[^1].InstanceId, EnemySpawnCancelReason.CapReduced);
        }

        public void SetEndlessSegment(uint segment)
        {
            // A segment of 0 becomes 1, so this always applies endless rules.
            endlessSegment = Math.Max(1u, segment);
            ReconcileHumans(humans);
        }

        public bool Cancel(uint expectedAttempt, ulong instanceId, EnemySpawnCancelReason reason)
        {
            if (expectedAttempt != attempt) return false;
            int index = pending.FindIndex(r => r.InstanceId == instanceId);
            if (index < 0) return false;
            EnemySpawnReservation entry = pending[index];
            pending.RemoveAt(index);
            roles.Remove(instanceId);
            Emit(EnemySpawnEventKind.Cancelled, entry, reason);
            return true;
        }

        /// <summary>
        /// Spawning works only between the first Tick and a Stop. The entry moves from pending to
        /// alive and keeps its role.
        /// </summary>
        public bool MarkSpawned(uint expectedAttempt, ulong instanceId)
        {
            if (expectedAttempt != attempt || !running || consumed.Contains(instanceId)) return false;
            int index = pending.FindIndex(r => r.InstanceId == instanceId);
            if (index < 0) return false;
            EnemySpawnReservation entry = pending[index];
            pending.RemoveAt(index);
            consumed.Add(instanceId);
            alive.Add(instanceId);
            generated++;
            Emit(EnemySpawnEventKind.Spawned, entry);
            return true;
        }

        public bool Remove(uint expectedAttempt, ulong instanceId)
        {
            // Only alive instances can be removed. The event carries no event id because the
            // reservation is gone by then.
            if (expectedAttempt != attempt || !alive.Remove(instanceId)) return false;
            roles.Remove(instanceId);
            OnEvent?.Invoke(new EnemySpawnEvent(EnemySpawnEventKind.Removed, round, 0, instanceId));
            return true;
        }

        public void Stop()
        {
            // A second Stop, with nothing running or pending, emits no duplicate Stopped event.
            if (!running && pending.Count == 0) return;
            running = false;
            while (pending.Count > 0)
                Cancel(attempt, pending[^1].InstanceId, EnemySpawnCancelReason.SegmentEnded);
            // Consumed ids and the counters survive Stop. A later Tick sets running again.
            alive.Clear();
            roles.Clear();
            Emit(EnemySpawnEventKind.Stopped);
        }

        public EnemySpawnScheduleSnapshot Capture()
        {
            // Alive ids and roles are copied from sorted collections, so snapshots list them in
            // ascending id order. The reservation objects themselves are shared, but they are
            // read-only.
            var aliveCopy = new ulong[alive.Count];
            alive.CopyTo(aliveCopy);
            var rolesCopy = new KeyValuePair<ulong, EnemyRole>[roles.Count];
            roles.CopyTo(rolesCopy, 0);
            return new EnemySpawnScheduleSnapshot
            {
                Attempt = attempt, Round = round, Generated = generated,
                StageNumber = stageNumber, Humans = humans, Cap = cap,
                Running = running, ProgressSeconds = progressSeconds,
                NextDrawAt = nextDrawAt, ConsecutiveFailures = consecutiveFailures,
                Reservations = pending.ToArray(), Alive = aliveCopy, Roles = rolesCopy,
            };
        }

        /// <summary>
        /// Events without an entry report 0 for the event and instance ids.
        /// </summary>
        private void Emit(EnemySpawnEventKind kind, EnemySpawnReservation entry = null,
            EnemySpawnCancelReason? reason = null)
        {
            OnEvent?.Invoke(new EnemySpawnEvent(kind, round,
                entry?.EventId ?? 0, entry?.InstanceId ?? 0, reason));
        }
    }

    /// <summary>One reserved future enemy.</summary>
    public sealed class EnemySpawnReservation
    {
        public ulong InstanceId { get; }
        public ulong EventId { get; }
        /// <summary>
        /// Order is the 1-based position within the reserving round, and ReservedAt is the progress
        /// in seconds at that round.
        /// </summary>
        public uint Order { get; }
        public double ReservedAt { get; }
        public EnemyRole Role { get; }

        public EnemySpawnReservation(ulong instanceId, ulong eventId,
            uint order, double reservedAt, EnemyRole role = EnemyRole.Aggressor)
        {
            InstanceId = instanceId;
            EventId = eventId;
            Order = order;
            ReservedAt = reservedAt;
            Role = role;
        }
    }

    public sealed class EnemySpawnScheduleSnapshot
    {
        public uint Attempt, Round, Generated, ConsecutiveFailures;
        public int StageNumber, Humans, Cap;
        public double ProgressSeconds, NextDrawAt;
        public bool Running;
        public EnemySpawnReservation[] Reservations;
        public ulong[] Alive;
        public KeyValuePair<ulong, EnemyRole>[] Roles;
    }

    public readonly struct EnemySpawnEvent
    {
        public readonly EnemySpawnEventKind Kind;
        public readonly uint Round;
        public readonly ulong EventId;
        public readonly ulong InstanceId;
        /// <summary>
        /// Reason is set only on Cancelled events.
        /// </summary>
        public readonly EnemySpawnCancelReason? Reason;

        public EnemySpawnEvent(EnemySpawnEventKind kind, uint round,
            ulong eventId = 0, ulong instanceId = 0, EnemySpawnCancelReason? reason = null)
        {
            Kind = kind;
            Round = round;
            EventId = eventId;
            InstanceId = instanceId;
            Reason = reason;
        }
    }
}
