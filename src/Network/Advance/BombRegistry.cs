/*
 * Keeps the authoritative list of bombs and moves each one between holders: a cart output, a
 * player's hands, or the ground, where it may also be in flight. HandToPlayer and Pickup put a
 * bomb in a player's hands. DropFromPlayer and Release put it down, Impact advances a thrown
 * bomb's flight, Ignite and Release light fuses, and Due plus Remove retire exploded bombs. Every
 * successful change increments Version, and rejected calls change nothing. Get, Due and ToProto
 * hand out Clone() results rather than the stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Cart;
using CallaDex.Items;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Advance
{
    public sealed class BombRegistry
    {
        /// <summary>
        /// Spawn keeps InstanceId non-zero and unique here, which is what lets 0 mean "no bomb" in
        /// the lookups below.
        /// </summary>
        readonly List<BombState> bombs = new List<BombState>();

        public IReadOnlyList<BombState> Bombs => bombs;
        public uint Version { get; private set; }
        public BombState Get(ulong id) => Find(id)?.Clone();

        /// <summary>
        /// Returns the first bomb the player holds, or 0 for empty hands; HandToPlayer and Pickup
        /// use it to refuse a second bomb.
        /// </summary>
        public ulong HeldBy(ulong player)
        {
            foreach (var b in bombs) if (b.HolderKind == HolderKind.Player && b.HolderId == player) return b.InstanceId;
            return 0;
        }
        /// <summary>
        /// Without an active flight the stored coordinates are the answer. Otherwise the position
        /// is computed from the launch point and velocity, with elapsed time clamped at zero, so
        /// now 1.0 against StartedAt 1.2 yields the launch point itself.
        /// </summary>
        public static Vector3 PositionAt(BombState b, double now)
        {
            var f = b.Flight;
            if (f == null || !f.Flying) return new Vector3(b.X, b.Y, b.Z);
            return ItemThrowPhysics.Position(new Vector3(f.X, f.Y, f.Z), new Vector3(f.Vx, f.Vy, f.Vz), (float)Math.Max(0, now - f.StartedAt));
        }

        /// <summary>
        /// Rejects null, id 0 and an id already present; stores a clone, so later edits to the
        /// caller's object do not reach the registry.
        /// </summary>
        public bool Spawn(BombState bomb)
        {
            if (bomb == null || bomb.InstanceId == 0 || Find(bomb.InstanceId) != null) return false;
            bombs.Add(bomb.Clone());
            Version++;
            return true;
        }
        /// <summary>
        /// Here HolderId carries the cart kind rather than a player id.
        /// </summary>
        public ulong AtCartOutput(ulong cartKind)
        {
            foreach (var b in bombs) if (b.HolderKind == HolderKind.CartOutput && b.HolderId == cartKind) return b.InstanceId;
            return 0;
        }
        public bool HandToPlayer(ulong instanceId, ulong playerId)
        {
            if (playerId == 0 || HeldBy(playerId) != 0) return false;
            var b = Find(instanceId);
            if (b == null || b.HolderKind != HolderKind.CartOutput) return false;
            b.HolderKind = HolderKind.Player;
            b.HolderId = playerId;
            Version++;
            return true;
        }

        /// <summary>
        /// Lit bombs keep their fuse, and the ids of unlit ones (ExplodeAt &lt;= 0) are returned.
        /// Version rises once even if several bombs moved, and not at all if none did.
        /// </summary>
        public List<ulong> DropFromPlayer(ulong playerId, float x, float z)
        {
            var unlit = new List<ulong>();
            var held = false;
            foreach (var b in bombs) if (b.HolderKind == HolderKind.Player && b.HolderId == playerId)
            {
                b.HolderKind = HolderKind.Ground;
                b.HolderId = 0;
                b.X = x; b.Y = 0; b.Z = z;
                b.Flight = null;
                held = true;
                if (b.ExplodeAt <= 0) unlit.Add(b.InstanceId);
            }
            if (held) Version++;
            return unlit;
        }

        /// <summary>
        /// An already lit bomb is refused, so its fuse cannot be pushed back; the holder is not
        /// checked. With now 10 and fuseSeconds 3, ExplodeAt becomes 13.
        /// </summary>
        public bool Ignite(ulong instanceId, double now, double fuseSeconds)
        {
            var b = Find(instanceId);
            if (b == null || b.ExplodeAt > 0) return false;
            b.LitAt = now;
            b.ExplodeAt = now + fuseSeconds;
            Version++;
            return true;
        }

        // Bombs whose fuse time has come, in explosion order; the caller resolves
        // these and then removes them.
        public List<BombState> Due(double now)
        {
            var due = new List<BombState>();
            foreach (var b in bombs) if (b.ExplodeAt > 0 && b.ExplodeAt <= now) due.Add(b.Clone());
            // Ties on ExplodeAt fall back to InstanceId, so bombs due at the same instant come out
            // in a fixed order.
            due.Sort((a, c) =>
            {
                var d = a.ExplodeAt.CompareTo(c.ExplodeAt);
                return d != 0 ? d : a.InstanceId.CompareTo(c.InstanceId);
            });
            return due;
        }

        /// <summary>
        /// Returns the stored instance itself, or null for an unknown id.
        /// </summary>
        public BombState Remove(ulong instanceId)
        {
            var b = Find(instanceId);
            if (b == null) return null;
            bombs.Remove(b);
            Version++;
            return b;
        }
        public bool Clear()
        {
            if (bombs.Count == 0) return false;
            bombs.Clear();
            Version++;
            return true;
        }

        public BombsState ToProto(AdvanceContext context)
        {
            var message = new BombsState { Version = Version, Context = context?.Clone() };
            foreach (var b in bombs) message.Bombs.Add(b.Clone());
            return message;
        }

        BombState Find(ulong instanceId)
        {
            foreach (var b in bombs) if (b.InstanceId == instanceId) return b;
            return null;
        }

        /// <summary>
        /// Only a bomb lying still on the ground can be taken, by a player with empty hands and
        /// with a finite, positive now. A lit bomb whose ExplodeAt is still ahead is picked up with
        /// its fuse running.
        /// </summary>
        public bool Pickup(ulong id, ulong player, double now)
        {
            if (player == 0 || !double.IsFinite(now) || now <= 0) return false;
            var bomb = Find(id);
            if (HeldBy(player) != 0 ||
                bomb == null || bomb.HolderKind != HolderKind.Ground ||
                bomb.Flight is { Flying: true } || (bomb.ExplodeAt > 0 && bomb.ExplodeAt <= now)) return false;
            bomb.HolderKind = HolderKind.Player;
            bomb.HolderId = player;
            bomb.Flight = null;
            Version++;
            return true;
        }

        /// <summary>
        /// Only the current holder may release, with finite time, point and velocity and a fuse not
        /// yet due; an unlit bomb is lit here with DestructionCartRules.Current.fuseSeconds.
        /// </summary>
        public bool Release(ulong id, ulong player, Vector3 point, Vector3? velocity, double now)
        {
            var bomb = Find(id);
            if (bomb == null || bomb.HolderKind != HolderKind.Player || bomb.HolderId != player ||
                !double.IsFinite(now) || now <= 0 || !float.IsFinite(point.sqrMagnitude) ||
                (velocity is { } v && !float.IsFinite(v.sqrMagnitude)) ||
                (bomb.ExplodeAt > 0 && bomb.ExplodeAt <= now)) return false;
            if (bomb.ExplodeAt <= 0)
            {
                bomb.LitAt = now;
                bomb.ExplodeAt = now + DestructionCartRules.Current.fuseSeconds;
            }
            bomb.HolderKind = HolderKind.Ground;
            bomb.HolderId = 0;
            bomb.X = point.x; bomb.Y = point.y; bomb.Z = point.z;
            bomb.Flight = velocity is { } v2
                ? new ItemFlight { Owner = player, Revision = 1, Flying = true, X = point.x, Y = point.y, Z = point.z, Vx = v2.x, Vy = v2.y, Vz = v2.z, StartedAt = now, ThrownAt = now } : null;
            Version++;
            return true;
        }
        /// <summary>
        /// Accepts a reported hit only from the flight's owner, with the matching revision below
        /// 16, timed between the flight start and now + 0.15 and before ExplodeAt. Release starts
        /// at revision 1 and each accepted hit adds one, so at most 15 hits count per throw.
        /// </summary>
        public bool Impact(ulong id, ulong player, ItemImpact hit, double now)
        {
            if (hit is null || !double.IsFinite(now) || now <= 0) return false;
            var bomb = Find(id);
            var f = bomb?.Flight;
            if (f is not { Flying: true } || f.Owner != player || f.Revision != hit.Revision || f.Revision >= 16u ||
                !double.IsFinite(hit.Time) || hit.Time < f.StartedAt || hit.Time > now + 0.15 || hit.Time >= bomb.ExplodeAt) return false;
            var p = new Vector3(hit.X, hit.Y, hit.Z);
            var n = new Vector3(hit.NormalX, hit.NormalY, hit.NormalZ);
            if (!float.IsFinite(p.sqrMagnitude) || !float.IsFinite(n.sqrMagnitude)) return false;
            var length = n.magnitude;
            if (length is < 0.5f or > 1.5f) return false;
            n /= length;
            // The reported point must lie within 1 unit of the prediction horizontally and
            // vertically: predicted (3, 1, 4) against reported (3.6, 1.2, 4.6) gives a horizontal
            // gap of about 0.85 and passes.
            var expected = PositionAt(bomb, hit.Time) - p;
            var horizontal = new Vector2(expected.x, expected.z).magnitude;
            if (horizontal > 1f || Mathf.Abs(expected.y) > 1f) return false;
            // Landing needs a normal within 60 degrees of straight up (n.y >= 0.5); steeper
            // surfaces reflect the velocity the bomb has at the hit time.
            var landed = hit.Landed && n.y >= 0.5f;
            var beforeWall = ItemThrowPhysics.Velocity(new Vector3(f.Vx, f.Vy, f.Vz), (float)(hit.Time - f.StartedAt));
            var v = landed ? Vector3.zero : ItemThrowPhysics.AfterWall(beforeWall, n);
            bomb.X = p.x; bomb.Y = p.y; bomb.Z = p.z;
            // The next segment starts at the hit point and time, advancing the revision and
            // keeping the original ThrownAt.
            bomb.Flight = new ItemFlight { Owner = player, Revision = f.Revision + 1, Flying = !landed, X = p.x, Y = p.y, Z = p.z, Vx = v.x, Vy = v.y, Vz = v.z, StartedAt = hit.Time, ThrownAt = f.ThrownAt };
            Version++;
            return true;
        }
    }
}
