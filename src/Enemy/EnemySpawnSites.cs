using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>The pure half of enemy spawn placement: walkability and viewer sight live in
    /// <see cref="EnemySpawnSiteMap"/>, while the King-relative quadrant and the pair draw are
    /// decided here. Weights are integers out of 10000, never a float rate.</summary>
    public static class EnemySpawnSites
    {
        /// <summary>0 = ahead, 1 = King's right, 2 = behind, 3 = King's left; each diagonal
        /// belongs to the quadrant clockwise of it.</summary>
        public static int Quadrant(Vector2 king, Vector2 point)
        {
            var dx = point.x - king.x;
            var dy = point.y - king.y;
            // Uses ≥ on one diagonal edge and < on the other so every point, including each
            // diagonal, falls in exactly one quadrant; the King's own point falls to 3.
            if (dy > 0 && dx >= -dy && dx < dy) return 0;
            if (dx > 0 && dy <= dx && dy > -dx) return 1;
            if (dy < 0 && dx <= -dy && dx > dy) return 2;
            return 3;
        }

        /// <summary>The chance, out of 10000, that a pair shares one quadrant: 7000 on stage 6,
        /// 5000 on stage 7, always otherwise.</summary>
        public static uint SameQuadrantWeight(int stageNumber)
            => stageNumber switch { 6 => 7000, 7 => 5000, _ => 10000 };

        /// <summary>Picks <paramref name="count"/> distinct cells. A pair shares one quadrant with
        /// chance <paramref name="sameWeight"/> out of 10000 and otherwise lies in two; any further
        /// cells are drawn at random from those left.</summary>
        public static List<Vector2Int> Pick(IReadOnlyList<Vector2Int> cells, int count, uint sameWeight,
            Func<Vector2Int, int> quadrantOf, IEnemySpawnRandom random)
        {
            var picked = new List<Vector2Int>();
            // Empty input or a non-positive count yields an empty list and draws nothing.
            if (cells == null || cells.Count == 0 || count <= 0) return picked;
            if (count > 2)
            {
                // Larger waves place a pair first under the quadrant rule, then fill the rest
                // uniformly; the total is capped at the number of cells.
                picked = Pick(cells, 2, sameWeight, quadrantOf, random);
                while (picked.Count < Mathf.Min(count, cells.Count))
                {
                    var free = new List<Vector2Int>();
                    foreach (var c in cells)
                        if (!picked.Contains(c)) free.Add(c);
                    // Each extra cell redraws from the cells not yet picked, so no cell repeats.
                    picked.Add(free[(int)random.Draw(EnemySpawnRandomStream.Placement, (uint)free.Count)]);
                }
                return picked;
            }
            if (count == 1)
            {
                picked.Add(cells[(int)random.Draw(EnemySpawnRandomStream.Placement, (uint)cells.Count)]);
                return picked;
            }
            var quadrants = new int[cells.Count];
            var counts = new int[4];
            for (var i = 0; i < cells.Count; i++)
            {
                quadrants[i] = quadrantOf(cells[i]);
                // Quadrants outside 0..3 are clamped for counting but compared raw when choosing
                // mates.
                counts[Mathf.Clamp(quadrants[i], 0, 3)]++;
            }
            // One draw decides shared versus split; weight 10000 always chooses shared since draws
            // are below 10000.
            var wanted = random.Draw(EnemySpawnRandomStream.Placement, 10000) < sameWeight
                ? new[] { true }
                : new[] { false, true };   // A split pair falls back to a shared quadrant.
            foreach (var same in wanted)
            {
                var firsts = new List<int>();
                for (var i = 0; i < cells.Count; i++)
                {
                    var held = counts[Mathf.Clamp(quadrants[i], 0, 3)];
                    // A shared pair needs a first cell whose quadrant holds at least two cells; a
                    // split pair needs one with some cell in another quadrant.
                    if (same ? held >= 2 : cells.Count > held) firsts.Add(i);
                }
                if (firsts.Count == 0) continue;
                var first = firsts[(int)random.Draw(EnemySpawnRandomStream.Placement, (uint)firsts.Count)];
                var mates = new List<int>();
                for (var i = 0; i < cells.Count; i++)
                    if (i != first && ((quadrants[i] == quadrants[first]) == same)) mates.Add(i);
                // Mates cannot be empty: the filter above guarantees another cell with the wanted
                // quadrant relation.
                var second = mates[(int)random.Draw(EnemySpawnRandomStream.Placement, (uint)mates.Count)];
                picked.Add(cells[first]);
                picked.Add(cells[second]);
                return picked;
            }
            // No pair can be formed, so a single cell is placed.
            picked.Add(cells[(int)random.Draw(EnemySpawnRandomStream.Placement, (uint)cells.Count)]);
            return picked;
        }
    }

    #region Warning registry

    public sealed class EnemySpawnWarningSlot
    {
        public uint Order;
        public ulong InstanceId;
        public EnemyRole Role = EnemyRole.Aggressor;
        public Vector2Int Cell;
        public Vector2 Position;
        public int Quadrant;
        public EnemySpawnSlotStatus Status;
        public EnemySpawnCancelReason? Reason;

        /// <summary>
        /// Shallow copy is enough here, as every field is a value or an enum.
        /// </summary>
        public EnemySpawnWarningSlot Clone() => (EnemySpawnWarningSlot)MemberwiseClone();
    }

    public sealed class EnemySpawnNotice
    {
        public ulong EventId;
        public EnemySpawnNoticeStatus Status;
        public double WarnUntil;
        public List<EnemySpawnWarningSlot> Slots = new();

        public EnemySpawnNotice Clone()
        {
            var copy = (EnemySpawnNotice)MemberwiseClone();
            // Slots are cloned too so callers cannot change the live register through the returned
            // copy.
            copy.Slots = Slots.ConvertAll(s => s.Clone());
            return copy;
        }
    }

    /// <summary>The host's register of spawn warnings: each notice waits until its warn-until
    /// time, then its pending slots spawn or cancel.</summary>
    public sealed class EnemySpawnWarnings
    {
        /// <summary>The minimum warning, in seconds.</summary>
        public const double WarningSeconds = 5;

        readonly List<EnemySpawnNotice> live = new();
        public bool IsEmpty => live.Count == 0;

        /// <summary>Registers a warning whose slots all start pending and returns a copy of it.</summary>
        public EnemySpawnNotice Begin(ulong eventId, double warnUntil, List<EnemySpawnWarningSlot> slots)
        {
            // The caller's slot objects are reset and kept by the register, so later changes to
            // them alter the live notice.
            foreach (var slot in slots)
            {
                slot.Status = EnemySpawnSlotStatus.Pending;
                slot.Reason = null;
            }
            var notice = new EnemySpawnNotice
            {
                EventId = eventId, Status = EnemySpawnNoticeStatus.Warning, WarnUntil = warnUntil, Slots = slots,
            };
            live.Add(notice);
            // Only a copy leaves the register while it is still live.
            return notice.Clone();
        }

        public bool Contains(ulong instanceId)
            => live.Exists(n => n.Slots.Exists(s => s.InstanceId == instanceId));

        /// <summary>Cancels a pending slot; the notice resolves cancelled once every slot is.</summary>
        public EnemySpawnNotice Cancel(ulong instanceId, EnemySpawnCancelReason reason)
        {
            // Only a notice with this instance still pending matches; an already cancelled or
            // spawned slot returns null.
            var index = live.FindIndex(n => n.Slots.Exists(
                s => s.InstanceId == instanceId && s.Status == EnemySpawnSlotStatus.Pending));
            if (index < 0) return null;
            var notice = live[index];
            foreach (var slot in notice.Slots)
                if (slot.InstanceId == instanceId)
                {
                    slot.Status = EnemySpawnSlotStatus.Cancelled;
                    slot.Reason = reason;
                }
            // While other slots remain pending, the notice stays live and a copy is returned.
            if (notice.Slots.Exists(s => s.Status == EnemySpawnSlotStatus.Pending)) return notice.Clone();
            live.RemoveAt(index);
            notice.Status = EnemySpawnNoticeStatus.Cancelled;
            // The removed notice itself is returned, as the register no longer holds it.
            return notice;
        }

        /// <summary>Warnings whose time has passed at this host scene time.</summary>
        public List<ulong> Due(double now)
        {
            var due = new List<ulong>();
            foreach (var notice in live)
                if (now >= notice.WarnUntil) due.Add(notice.EventId);
            return due;
        }

        /// <summary>Takes the notice out of the register; each pending slot is cancelled with the
        /// reason <paramref name="decide"/> gives, or spawns when it gives none.</summary>
        public EnemySpawnNotice Resolve(ulong eventId,
            Func<EnemySpawnWarningSlot, EnemySpawnCancelReason?> decide)
        {
            var index = live.FindIndex(n => n.EventId == eventId);
            if (index < 0) return null;
            var notice = live[index];
            live.RemoveAt(index);
            foreach (var slot in notice.Slots)
                if (slot.Status == EnemySpawnSlotStatus.Pending)
                {
                    var reason = decide(slot);
                    if (reason is { } r) { slot.Status = EnemySpawnSlotStatus.Cancelled; slot.Reason = r; }
                    else slot.Status = EnemySpawnSlotStatus.Spawned;
                }
            // A notice counts as resolved if any slot spawned, and cancelled only when none did.
            notice.Status = notice.Slots.Exists(s => s.Status == EnemySpawnSlotStatus.Spawned)
                ? EnemySpawnNoticeStatus.Resolved : EnemySpawnNoticeStatus.Cancelled;
            return notice;
        }

        public void Clear() => live.Clear();
    }

    #endregion

    #region Wire mapping

    /// <summary>Maps the register and bandits onto the wire messages, the same way on host and
    /// client.</summary>
    public static class EnemySpawnWire
    {
        /// <summary>
        /// Notice and slot statuses map by name; any value not listed falls to Cancelled.
        /// </summary>
        public static CallaDex.Network.Proto.BanditSpawn ToProto(
            EnemySpawnNotice notice, CallaDex.Network.Proto.AdvanceContext context)
            => new()
            {
                Context = context?.Clone() ?? new(), EventId = notice.EventId,
                Status = notice.Status switch
                {
                    EnemySpawnNoticeStatus.Warning => CallaDex.Network.Proto.SpawnStatus.Warning,
                    EnemySpawnNoticeStatus.Resolved => CallaDex.Network.Proto.SpawnStatus.Resolved,
                    _ => CallaDex.Network.Proto.SpawnStatus.Cancelled,
                },
                Slots =
                {
                    notice.Slots.ConvertAll(s => new CallaDex.Network.Proto.SpawnSlot
                    {
                        Order = s.Order, X = s.Position.x, Z = s.Position.y, Quadrant = s.Quadrant,
                        Status = s.Status switch
                        {
                            EnemySpawnSlotStatus.Pending => CallaDex.Network.Proto.SpawnSlotStatus.Pending,
                            EnemySpawnSlotStatus.Spawned => CallaDex.Network.Proto.SpawnSlotStatus.Spawned,
                            _ => CallaDex.Network.Proto.SpawnSlotStatus.Cancelled,
                        },
                        WarnUntil = notice.WarnUntil, InstanceId = s.InstanceId,
                        Role = (CallaDex.Network.Proto.BanditRole)s.Role,
                        MaxHp = EnemyRoleRules.Current.Stats(s.Role).maxHp,
                        MoveSpeed = EnemyRoleRules.Current.Stats(s.Role).moveSpeed,
                        CancelReason = s.Status == EnemySpawnSlotStatus.Cancelled ? Reason(s.Reason)
                            : default,
                    }),
                },
            };

        /// <summary>A bandit's state for the wire.</summary>
        public static CallaDex.Network.Proto.BanditState ToProto(EnemyBandit bandit)
            => new()
            {
                InstanceId = bandit.InstanceId,
                Behavior = bandit.Behavior switch
                {
                    EnemyBanditBehavior.Chase => CallaDex.Network.Proto.BanditBehavior.Chase,
                    EnemyBanditBehavior.Defeated => CallaDex.Network.Proto.BanditBehavior.Defeated,
                    EnemyBanditBehavior.Steal => CallaDex.Network.Proto.BanditBehavior.Steal,
                    EnemyBanditBehavior.Flee => bandit.Target != null
                        ? CallaDex.Network.Proto.BanditBehavior.Blocked
                        : CallaDex.Network.Proto.BanditBehavior.Flee,
                    _ => CallaDex.Network.Proto.BanditBehavior.Approach,
                },
                Hp = bandit.Hp, MaxHp = bandit.MaxHealth, Role = (CallaDex.Network.Proto.BanditRole)bandit.Role,
                MoveSpeed = bandit.MoveSpeed,
                TargetClientId = bandit.Target ?? 0, NextAttackAt = bandit.NextAttackAt,
                TheftCompleteAt = bandit.Theft.CompleteAt ?? 0, AttackPending = bandit.AttackPending,
                AttackStruck = bandit.AttackStruck, AttackSequence = bandit.AttackSequence,
                X = bandit.Position.x, Z = bandit.Position.y, Yaw = bandit.Yaw,
                SpawnEventId = bandit.SpawnEventId, Stolen = bandit.Theft.Stolen,
            };

        static CallaDex.Network.Proto.SpawnCancelReason Reason(EnemySpawnCancelReason? reason)
            => reason switch
            {
                EnemySpawnCancelReason.CapReduced => CallaDex.Network.Proto.SpawnCancelReason.CapReduced,
                EnemySpawnCancelReason.SegmentEnded => CallaDex.Network.Proto.SpawnCancelReason.SegmentEnded,
                _ => CallaDex.Network.Proto.SpawnCancelReason.RecheckFailed,
            };
    }

    #endregion

    #region Theft candidates

    /// <summary>A holding a bandit may steal: where it lies, a copy of what it is, and where it
    /// came from.</summary>
    public readonly struct EnemyTheftCandidate
    {
        public readonly ulong GroundId;
        public readonly Vector2 Position;
        public readonly CallaDex.Network.Proto.Holding Holding;
        public readonly EnemyTheftSource Source;
        public readonly int SourceId;

        public EnemyTheftCandidate(ulong groundId, Vector2 position, CallaDex.Network.Proto.Holding holding,
            EnemyTheftSource source = EnemyTheftSource.Floor, int sourceId = 0)
        {
            // The holding is cloned so the candidate keeps its own copy; a null holding stays
            // null.
            GroundId = groundId; Position = position; Holding = holding?.Clone();
            Source = source; SourceId = sourceId;
        }
    }

    #endregion
}
