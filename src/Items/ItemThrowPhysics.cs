/*
 * Models a thrown item with linear air drag and gravity in closed form, so any instant can be
 * evaluated directly rather than stepped. Motion turns FlightFactors' terms into position and
 * velocity. ItemFlightState stores either the launch or the post-landing slide that SlideSeconds
 * and SlidePosition describe, and PositionAt replays it from StartedAt. AfterWall sets the
 * velocity after a surface hit, and Cast sweeps the item's sphere between two points against world
 * geometry.
 */
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Items
{
    // One gravity law shared by the ballistic preview and the thrown item. Server and clients
    // evaluate it from the origin and launch velocity, so neither receives per-tick snapshots.
    public static class ItemThrowPhysics
    {
        private const float FlightSpeedMultiplier = 1.5f;
        public const float Speed = 9f;
        public const float Gravity = 22.0725f;
        public const double AirDrag = 0.6;
        public const float Radius = 0.12f;
        public const float SlopeHopSeconds = 0.2f;
        // The roll covers the span divided by a constant ground speed, so a short ramp is crossed
        // slowly while a long one is bounded. A drop instead finishes in its own free fall.
        public const float SlideSpeed = 2.5f;
        public const float MinSlideSeconds = 0.25f;
        public const float MaxSlideSeconds = 0.6f;
        private const float SlideDropHeight = 0.05f;

        public static bool TryVelocity(Vector3 direction, out Vector3 velocity)
        {
            velocity = Vector3.zero;
            float sqr = direction.sqrMagnitude;
            // Rejects non-finite and near-zero directions so normalising cannot yield NaN; any
            // valid direction launches at Speed.
            if (float.IsNaN(sqr) || float.IsInfinity(sqr) || sqr < 0.0001f)
            {
                return false;
            }
            velocity = direction.normalized * Speed;
            return true;
        }

        /// <summary>
        /// With drag k and time t, decay is e^(-kt), a = (1 - decay)/k is the distance a unit
        /// velocity covers, and b = (t - a)/k is the drop under unit acceleration. Below kt 0.001
        /// Taylor series replace these, since 1 - decay would lose precision to cancellation. At t
        /// 1, kt 0.6 gives decay 0.549, a 0.752 and b 0.413.
        /// </summary>
        internal static void FlightFactors(double seconds, out double decay, out double a, out double b)
        {
            double t = System.Math.Max(0d, seconds);
            double x = AirDrag * t;
            decay = System.Math.Exp(-x);
            a = x < 0.001 ? t * (1d - x / 2d + x * x / 6d - x * x * x / 24d + x * x * x * x / 120d)
                : (1d - decay) / AirDrag;
            b = x < 0.001 ? t * t * (0.5d - x / 6d + x * x / 24d - x * x * x / 120d + x * x * x * x / 720d)
                : (t - a) / AirDrag;
        }

        public static Vector3 Motion(Vector3 origin, Vector3 velocity, float seconds, out Vector3 currentVelocity)
        {
            double decay, referenceA, referenceB;
            FlightFactors(seconds, out decay, out referenceA, out referenceB);
            // Solves dv/dt = -kv - g: horizontal speed only decays, while vertical speed tends
            // toward the terminal g/k, about 36.8 per second downward.
            currentVelocity = new Vector3((float)(velocity.x * decay),
                (float)(velocity.y * decay - Gravity * referenceA),
                (float)(velocity.z * decay));
            return new Vector3((float)(origin.x + velocity.x * referenceA),
                (float)(origin.y + velocity.y * referenceA - Gravity * referenceB),
                (float)(origin.z + velocity.z * referenceA));
        }

        public static Vector3 Position(Vector3 origin, Vector3 velocity, float seconds)
        {
            return Motion(origin, velocity, seconds, out _);
        }

        public static Vector3 Velocity(Vector3 initial, float seconds)
        {
            Vector3 current;
            Motion(Vector3.zero, initial, seconds, out current);
            return current;
        }

        public static float SlideSeconds(Vector3 from, Vector3 to)
        {
            // A drop of 0.5 gives √(2 · 0.5 / 22.07), about 0.21 s. A level roll of 1 m gives 0.4
            // s, 0.3 m is raised to 0.25 s and 2 m is cut to 0.6 s.
            float drop = from.y - to.y;
            if (drop > SlideDropHeight)
            {
                // Dropping onto a lower standing face takes the height of the fall, not the general roll.
                return Mathf.Sqrt(2f * drop / Gravity);
            }
            Vector2 horizontal = new Vector2(to.x - from.x, to.z - from.z);
            return Mathf.Clamp(horizontal.magnitude / SlideSpeed, MinSlideSeconds, MaxSlideSeconds);
        }

        public static Vector3 SlidePosition(Vector3 from, Vector3 to, float seconds, float t)
        {
            if (seconds <= 0f || t >= seconds)
            {
                return to;
            }
            float fraction = Mathf.Clamp01(t / seconds);
            // When seconds came from SlideSeconds, this free fall reaches to.y just as time runs
            // out; the Max stops any overshoot below it.
            if (from.y - to.y > SlideDropHeight)
            {
                return new Vector3(Mathf.Lerp(from.x, to.x, fraction),
                    Mathf.Max(to.y, from.y - 0.5f * Gravity * t * t),
                    Mathf.Lerp(from.z, to.z, fraction));
            }
            // Eased, so the roll starts at the throw height and arrives at the standing height.
            return Vector3.Lerp(from, to, 1f - (1f - fraction) * (1f - fraction));
        }

        public static Vector3 AfterWall(Vector3 velocity, Vector3 normal)
        {
            // Faces with normal.y at or below 0, and faces no steeper than 60 degrees (normal.y ≥
            // 0.5), leave only falling motion; only steeper upward faces let the item hop along
            // them.
            if (normal.y <= 0f || normal.y >= 0.5f)
            {
                return new Vector3(0f, Mathf.Min(0f, velocity.y), 0f);
            }
            Vector3 grade = Vector3.ProjectOnPlane(Vector3.down, normal);
            Vector3 tangent = grade.normalized;
            double a, b;
            FlightFactors(ItemThrowPhysics.SlopeHopSeconds, out _, out a, out b);
            // Keeps the downhill part of the velocity and adds a push off the face, sized so that
            // drag and gravity return the item to the face's plane exactly SlopeHopSeconds later.
            // g·b/a is about 2.25 at 0.2 s, so normal.y 0.4 gives about 0.90 along the normal.
            return tangent * Mathf.Max(0f, Vector3.Dot(velocity, tangent)) + normal * ((float)(Gravity * b / a) * normal.y);
        }

        // World geometry only. Players and carried or thrown items are not collision volumes.
        public static bool Cast(Vector3 from, Vector3 to, Transform ignored, out RaycastHit nearest, bool ignoreVehicles = false)
        {
            nearest = default;
            Vector3 delta = to - from;
            float length = delta.magnitude;
            if (length < 0.00001f)
            {
                return false;
            }
            float best = float.PositiveInfinity;
            // Sweeps a sphere of Radius over all layers, ignoring triggers, and keeps the hit with
            // the smallest distance.
            foreach (RaycastHit hit in Physics.SphereCastAll(from, Radius, delta / length, length, ~0, QueryTriggerInteraction.Ignore))
            {
                if (ignored != null && hit.transform.IsChildOf(ignored))
                {
                    continue;
                }
                if (hit.collider.GetComponentInParent<Player.PlayerCarry>() != null
                    || hit.collider.GetComponentInParent<Item>() != null)
                {
                    continue;
                }
                if (ignoreVehicles && VehicleFootprint.IsVehicle(hit.collider))
                {
                    continue;
                }
                RaycastHit cast = hit;
                // Unity reports a shape already overlapping at the start with distance 0 and a
                // zero point. The point is rebuilt one radius from the start against the normal;
                // for a vehicle the normal becomes the reversed horizontal motion, and a purely
                // vertical move skips it.
                if (cast.distance <= 0f && cast.point == Vector3.zero)
                {
                    if (VehicleFootprint.IsVehicle(cast.collider))
                    {
                        Vector3 horizontal = new Vector3(delta.x, 0f, delta.z);
                        if (horizontal.sqrMagnitude <= 0.0001f * length * length)
                        {
                            continue;
                        }
                        cast.normal = -horizontal.normalized;
                    }
                    cast.point = from - cast.normal * Radius;
                }
                if (cast.distance < best)
                {
                    nearest = cast;
                    best = cast.distance;
                }
            }
            return !float.IsPositiveInfinity(best);
        }
    }

    public struct ItemFlightState : INetworkSerializable, System.IEquatable<ItemFlightState>
    {
        public bool Launched;
        public bool Flying;
        public Vector3 Origin;
        public Vector3 Velocity;
        public double StartedAt;
        // The item rolls from SlideFrom to Origin over SlideSeconds once it lands; before that
        // instant it rests at SlideFrom.
        public Vector3 SlideFrom;
        public float SlideSeconds;

        /// <summary>
        /// Elapsed time is clamped at zero, so an instant before StartedAt gives the start of the
        /// flight or slide.
        /// </summary>
        public Vector3 PositionAt(double now)
        {
            if (!Flying)
            {
                return SlideSeconds > 0f
                    ? ItemThrowPhysics.SlidePosition(SlideFrom, Origin, SlideSeconds, (float)System.Math.Max(0d, now - StartedAt))
                    : Origin;
            }
            return ItemThrowPhysics.Position(Origin, Velocity, (float)System.Math.Max(0d, now - StartedAt));
        }

        /// <summary>
        /// The same method both writes and reads, so this field order is the wire layout on every
        /// side.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref Launched);
            serializer.SerializeValue(ref Flying);
            serializer.SerializeValue(ref Origin);
            serializer.SerializeValue(ref Velocity);
            serializer.SerializeValue(ref StartedAt);
            serializer.SerializeValue(ref SlideFrom);
            serializer.SerializeValue(ref SlideSeconds);
        }

        /// <summary>
        /// Compares every field exactly, so a change in any one field counts as a different state.
        /// </summary>
        public bool Equals(ItemFlightState other)
        {
            return Launched == other.Launched
                && Flying == other.Flying
                && Origin.Equals(other.Origin)
                && Velocity.Equals(other.Velocity)
                && StartedAt.Equals(other.StartedAt)
                && SlideFrom.Equals(other.SlideFrom)
                && SlideSeconds.Equals(other.SlideSeconds);
        }
    }
}
