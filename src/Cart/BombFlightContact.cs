/*
 * Searches a thrown bomb's predicted path on the client for the first surface it meets. Each call
 * advances a time cursor in 0.02 s segments up to the earlier of now and ExplodeAt, casting each
 * segment. The first hit before ExplodeAt becomes a pending impact. A copy of it is handed out at
 * most once per 0.1 s until the flight changes. A new instance, throw time or revision restarts
 * the search, and a bomb that is not flying clears it.
 */
using System;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>Client-local cast for a thrown-bomb item flight.</summary>
    public sealed class BombFlightContact
    {
        private const double StepSeconds = 0.02, RetrySeconds = 0.1;
        private ulong instanceId;
        private double thrownAt, checkedUntil, retryAt;
        private uint revision;
        private ItemImpact pending;

        public Vector3? PendingPosition => pending == null
            ? null : new Vector3(pending.X, pending.Y, pending.Z);

        public bool TryReport(
            BombState bomb, double now, Transform ignored, out ItemImpact impact)
        {
            impact = null;
            var flight = bomb?.Flight;
            // A missing or landed flight, or a non-finite clock, clears all tracking so the next
            // throw starts fresh.
            if (flight == null || !flight.Flying || !double.IsFinite(now))
            {
                Reset();
                return false;
            }
            if (instanceId != bomb.InstanceId || thrownAt != flight.ThrownAt
                || revision != flight.Revision)
            {
                instanceId = bomb.InstanceId;
                thrownAt = flight.ThrownAt;
                revision = flight.Revision;
                // A new flight is swept from its start time, and any candidate from the old flight
                // is dropped.
                checkedUntil = flight.StartedAt;
                retryAt = 0;
                pending = null;
            }
            // The ledger decides the true fuse negotiation later, but a
            // remotely forecast owner must not broadcast an impact after its
            // observable clock has already reached that latest possible time.
            var end = Math.Min(now, bomb.ExplodeAt);
            // The sweep stops at the first stored candidate. A hit at or after ExplodeAt stores
            // nothing, so the cursor keeps advancing.
            while (pending == null && checkedUntil < end)
            {
                var next = Math.Min(checkedUntil + StepSeconds, end);
                var from = BombRegistry.PositionAt(bomb, checkedUntil);
                var to = BombRegistry.PositionAt(bomb, next);
                if (ItemThrowPhysics.Cast(from, to, ignored, out var hit, false))
                {
                    // Reuse the item fixed-step contract directly for its impact
                    // fraction; this stores only the client candidate.
                    float distance = Vector3.Distance(from, to);
                    // Time is interpolated linearly along the segment. Example: a 0.5 m segment
                    // over 0.02 s hit at 0.25 m gives a fraction of 0.5, so when is checkedUntil +
                    // 0.01.
                    double when = checkedUntil + (next - checkedUntil)
                        * Mathf.Clamp01(hit.distance / Mathf.Max(distance, 0.00001f));
                    var stopped = BombRegistry.PositionAt(bomb, when) + hit.normal * 0.02f;
                    // A normal with y at least 0.5 counts as landing. The stop point sits 0.02 off
                    // the surface along that normal.
                    if (when < bomb.ExplodeAt) pending = new ItemImpact
                    {
                        Revision = flight.Revision, Time = when,
                        X = stopped.x, Y = stopped.y, Z = stopped.z,
                        Landed = hit.normal.y >= 0.5f,
                        NormalX = hit.normal.x, NormalY = hit.normal.y, NormalZ = hit.normal.z
                    };
                }
                checkedUntil = next;
            }
            // While throttled this returns false, but the candidate stays pending for the next
            // retry.
            if (pending == null || now < retryAt) return false;
            retryAt = now + RetrySeconds;
            impact = pending.Clone();
            return true;
        }

        private void Reset()
        {
            instanceId = 0;
            thrownAt = checkedUntil = retryAt = 0;
            revision = 0;
            pending = null;
        }
    }
}
