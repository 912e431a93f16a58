using System;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 전용 서버가 보낸 비행(ItemFlight)을 같은 중력 법칙으로 그린다. 던진 사람의 사본만 세계에
    /// 부딪히는지 살펴 닿은 자리를 서버에 알리고, 튕김·착지는 서버가 새 판으로 돌려준다.
    /// </summary>
    public sealed class DedicatedItemFlight : MonoBehaviour
    {
        private uint entityId;
        private ulong localClientId;
        private Func<double> serverNow;
        private Action<ItemImpact> reportImpact;
        /// <summary>
        /// The last applied flight; null once the server no longer sends one.
        /// </summary>
        private ItemFlight flight;
        /// <summary>
        /// The revision whose impact was already reported; the item waits at the contact until
        /// the server answers with a newer revision.
        /// </summary>
        private uint? reportedRevision;
        private Vector3 slideFrom;
        private Vector3 slideTo;
        private float slideSeconds;
        private double slideStartedAt;

        public bool IsFlying => flight != null && flight.Flying;
        public bool IsSliding => slideSeconds > 0f && Now - slideStartedAt < slideSeconds;
        /// <summary>
        /// Seconds since the throw, 0 when the item is not flying.
        /// </summary>
        public double Age => IsFlying ? Math.Max(0d, Now - flight.ThrownAt) : 0d;

        private double Now => serverNow != null ? serverNow() : SimulationTime.timeAsDouble;

        public void Configure(uint entityId, ulong localClientId, Func<double> serverNow, Action<ItemImpact> reportImpact)
        {
            this.entityId = entityId;
            this.localClientId = localClientId;
            this.serverNow = serverNow;
            this.reportImpact = reportImpact;
        }

        public void Apply(ItemFlight next)
        {
            if (next == null)
            {
                // The server dropped the flight: the item rests where it is.
                flight = null;
                reportedRevision = null;
                return;
            }
            // An older revision arriving late never rewinds the flight.
            if (flight != null && next.Revision < flight.Revision) return;
            bool changed = flight == null || !flight.Equals(next);
            if (!changed) return;

            bool wasFlying = IsFlying;
            flight = next.Clone();
            if (!flight.Flying)
            {
                // Landed: roll from where the replica is drawn to the server's rest point.
                slideFrom = transform.position;
                slideTo = new Vector3(flight.X, flight.Y, flight.Z);
                slideSeconds = wasFlying ? ItemThrowPhysics.SlideSeconds(slideFrom, slideTo) : 0f;
                slideStartedAt = Now;
                if (slideSeconds <= 0f) transform.position = slideTo;
            }
            else
            {
                slideSeconds = 0f;
            }
        }

        private void Update()
        {
            if (!SimulationTime.Advancing || flight == null) return;
            double now = Now;
            if (!flight.Flying)
            {
                if (slideSeconds <= 0f) return;
                transform.position = ItemThrowPhysics.SlidePosition(slideFrom, slideTo, slideSeconds,
                    (float)Math.Max(0d, now - slideStartedAt));
                if (now - slideStartedAt >= slideSeconds) slideSeconds = 0f;
                return;
            }
            if (reportedRevision == flight.Revision) return;

            var origin = new Vector3(flight.X, flight.Y, flight.Z);
            var velocity = new Vector3(flight.Vx, flight.Vy, flight.Vz);
            Vector3 target = ItemThrowPhysics.Position(origin, velocity, (float)Math.Max(0d, now - flight.StartedAt));
            // Only the thrower's copy looks for the world; the others follow the path until the
            // server sends the bounce or the landing.
            if (localClientId != 0UL && flight.Owner == localClientId
                && ItemThrowPhysics.Cast(transform.position, target, transform, out RaycastHit hit))
            {
                // Faces looking up are ground; the rest are walls, as the authority judges them.
                bool landed = hit.normal.y >= 0.5f;
                Vector3 stop = landed
                    ? hit.point
                    : transform.position + (target - transform.position).normalized * Mathf.Max(0f, hit.distance - 0.02f);
                transform.position = stop;
                reportedRevision = flight.Revision;
                reportImpact?.Invoke(new ItemImpact
                {
                    EntityId = entityId,
                    Revision = flight.Revision,
                    Time = now,
                    X = stop.x,
                    Y = stop.y,
                    Z = stop.z,
                    Landed = landed,
                    NormalX = hit.normal.x,
                    NormalY = hit.normal.y,
                    NormalZ = hit.normal.z,
                });
                return;
            }
            transform.position = target;
        }
    }
}
