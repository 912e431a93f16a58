/*
 * Computes item throw velocities in two ways: TryLaunch turns an aim direction into a free throw,
 * and TryPlan solves an arc that reaches a chosen ground target within a range. TryVelocity
 * chooses between them by whether a target exists, and TryAimTarget supplies that target by
 * raycasting along the aim. Both solvers search over flight time using
 * ItemThrowPhysics.FlightFactors, whose factor, span and drop values stand in for ideal
 * ballistics. Every public entry point rejects non-finite input by returning false.
 */
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Items
{
// 조준 광선이 끝나는 곳이 목표. 목표 지점은 그 광선이 실제로 맞은 바닥이며,
// 사거리 밖이면 쏘지 않는다.
public static class ThrowAim
{
    public const float Speed = 10.1137f;
    /// <summary>
    /// Base speed for free throws, scaled by the square root of the range multiplier.
    /// </summary>
    const float LegacySpeed = 9f;
    const double ReferenceHeight = 1d;
    public const float Momentum = 0.5f;
    /// <summary>
    /// Caps how much of the thrower's own velocity can carry into a free throw.
    /// </summary>
    public const float MaxBodySpeed = 10f;

    public const float MinLaunchPitch = 20f;
    public const float RaiseFromPitch = -30f;
    public const float RaiseToPitch = 45f;
    public const float MaxRise = 0.5f;
    public const float RiseSlope = 0.5f;
    public const float MaxDrop = 30f;
    const float AimSlack = 4f;
    const float GroundProbeAbove = 3f;
    const float FallbackDrop = 1f;

    /// <summary>
    /// Finds how long an ideal throw with vertical speed oldVy takes to land ReferenceHeight below
    /// its start, then searches for the flight time whose FlightFactors drop equals the ideal
    /// 0.5·t² at that time; the velocity scale is the ideal time divided by that time's span.
    /// </summary>
    static float LaunchScale(float oldVy)
    {
        const double gravity = 22.0725f;
        var oldSpeed = (double)oldVy;
        // This is the positive root of 0.5·g·t² − v·t − h = 0.
        var oldTime = (oldSpeed +
            System.Math.Sqrt(oldSpeed * oldSpeed + 2d * gravity * ReferenceHeight)) /
            gravity;
        var requiredDrop = 0.5d * oldTime * oldTime;
        double low = 0d, high = oldTime * 2d + 1d;
        double factor, span, drop;
        // Doubles the upper bound until its drop reaches the requirement, at most 32 times; the
        // bisection below assumes drop grows with time.
        for (var doubling = 0; doubling < 32; doubling++)
        {
            ItemThrowPhysics.FlightFactors(high, out factor, out span, out drop);
            if (drop < requiredDrop) high *= 2d;
        }
        for (var index = 0; index < 48; index++)
        {
            var middle = (low + high) * 0.5d;
            ItemThrowPhysics.FlightFactors(middle, out factor, out span, out drop);
            if (drop < requiredDrop) low = middle;
            else high = middle;
        }
        ItemThrowPhysics.FlightFactors((low + high) * 0.5d, out factor, out span, out drop);
        return (float)(oldTime / span);
    }

    public static float LaunchPitch(float aimPitch)
    {
        // Example: a level aim of 0 degrees maps to 20 + 30/75 × 25 = 30 degrees, and the ends of
        // the ramp meet -30 → 20 and 45 → 45 without a jump.
        if (aimPitch >= RaiseToPitch) return aimPitch;
        if (aimPitch <= RaiseFromPitch) return MinLaunchPitch;
        return MinLaunchPitch +
            (aimPitch - RaiseFromPitch) /
                (RaiseToPitch - RaiseFromPitch) *
                (RaiseToPitch - MinLaunchPitch);
    }

    public static bool TryLaunch(Vector3 direction,
                                 float multiplier,
                                 Vector3 body,
                                 out Vector3 velocity)
    {
        velocity = default;
        // NaN은 크기와 상한 비교를 모두 통과하므로 속도석으로 들어가기 전에 여기서 막는다.
        if (!Finite(direction) || !Finite(body) ||
            float.IsNaN(multiplier) || float.IsInfinity(multiplier) ||
            multiplier < 0f) return false;
        var magnitude = Mathf.Sqrt(direction.x * direction.x +
                                   direction.y * direction.y +
                                   direction.z * direction.z);
        if (magnitude < 0.0001f) return false;

        direction /= magnitude;
        var horizontal = Mathf.Sqrt(direction.x * direction.x +
                                    direction.z * direction.z);
        // A straight up or down aim has no heading to rebuild, so its pitch is left as aimed.
        if (horizontal >= 0.0001f)
        {
            // Rebuilds a unit direction from the remapped pitch while keeping the original
            // horizontal heading.
            var pitch = LaunchPitch(Mathf.Atan2(direction.y, horizontal) *
                                    Mathf.Rad2Deg) * Mathf.Deg2Rad;
            var scale = Mathf.Cos(pitch);
            direction = new Vector3(
                direction.x / horizontal * scale,
                Mathf.Sin(pitch),
                direction.z / horizontal * scale);
        }
        // Example: multiplier 2 gives 9 × 1.414 ≈ 12.7; under ideal ballistics range grows in
        // proportion to the multiplier.
        var speed = LegacySpeed * Mathf.Sqrt(multiplier);
        // A falling thrower's downward speed is discarded, while horizontal and upward motion
        // still carry into the throw.
        var ownBody = new Vector3(body.x, Mathf.Max(0f, body.y), body.z);
        var bodySpeed = Mathf.Sqrt(ownBody.x * ownBody.x + ownBody.y * ownBody.y +
                                   ownBody.z * ownBody.z);
        if (bodySpeed > MaxBodySpeed) ownBody *= MaxBodySpeed / bodySpeed;
        velocity = new Vector3(direction.x * speed + ownBody.x * Momentum,
                               direction.y * speed + ownBody.y * Momentum,
                               direction.z * speed + ownBody.z * Momentum);
        // The whole vector is scaled by a factor derived from its own vertical part.
        velocity *= LaunchScale(velocity.y);
        return true;
    }

    public static bool TryVelocity(Vector3 release,
                                   Vector3 direction,
                                   Vector3? target,
                                   float multiplier,
                                   Vector3 body,
                                   out Vector3 velocity)
    {
        // With a target, the range is the stage-0 maximum times the multiplier and the thrower's
        // velocity is ignored; without one the free throw is used.
        if (target.HasValue)
            return TryPlan(release, target.Value,
                PlayerThrowRules.Current.MaxRange(0u) * multiplier, out velocity);
        return TryLaunch(direction, multiplier, body, out velocity);
    }

    public static bool TryPlan(Vector3 origin,
                               Vector3 target,
                               float maxRange,
                               out Vector3 velocity)
    {
        velocity = default;
        if (!Finite(origin) || !Finite(target) ||
            float.IsNaN(maxRange) || float.IsInfinity(maxRange) || maxRange < 0f)
            return false;

        var dx = target.x - origin.x;
        var dz = target.z - origin.z;
        var wholeDistance = Mathf.Sqrt(dx * dx + dz * dz);
        // A target beyond range keeps its direction but the arc is planned for maxRange, so the
        // item lands short.
        var distance = Mathf.Min(wholeDistance, maxRange);
        // A target straight above or below, or a zero range, yields zero velocity and still
        // reports success.
        if (wholeDistance < 0.0001f || distance <= 0f)
        {
            velocity = Vector3.zero;
            return true;
        }

        // Example: a target 2 units higher but only 0.6 away gives a rise of min(2, 0.5, 0.3) =
        // 0.3; drops are limited to 30.
        var rise = Mathf.Max(-MaxDrop,
            Mathf.Min(target.y - origin.y, Mathf.Min(MaxRise, distance * RiseSlope)));
        var directionX = dx / wholeDistance;
        var directionZ = dz / wholeDistance;

        // Finds the flight time at which derivative stops being negative; that time's level and
        // vertical speeds become the candidate arc.
        double low = 0d, high = 1d;
        double level, vertical, derivative;
        for (var doubling = 0; doubling < 32; doubling++)
        {
            RequiredVelocity(distance, rise, high, out level, out vertical, out derivative);
            if (derivative < 0d) high *= 2d;
        }
        for (var index = 0; index < 48; index++)
        {
            var middle = (low + high) * 0.5d;
            RequiredVelocity(distance, rise, middle, out level, out vertical, out derivative);
            if (derivative < 0d) low = middle;
            else high = middle;
        }
        var time = (low + high) * 0.5d;
        RequiredVelocity(distance, rise, time, out level, out vertical, out derivative);

        // 발사 속도가 Speed보다 느리면 더 짧은 비행 시간으로 Speed에 맞춘다.
        const double speedLimit = (double)Speed * Speed;
        // The search runs between zero and the found time and assumes speed falls as time grows
        // there; it settles where speed squared meets Speed squared.
        if (level * level + vertical * vertical < speedLimit)
        {
            low = 0d;
            high = time;
            for (var index = 0; index < 48; index++)
            {
                var middle = (low + high) * 0.5d;
                RequiredVelocity(distance, rise, middle, out level, out vertical, out derivative);
                if (level * level + vertical * vertical > speedLimit) low = middle;
                else high = middle;
            }
            time = (low + high) * 0.5d;
        }
        // Recomputed because the loop's last call used a midpoint, not the final time.
        RequiredVelocity(distance, rise, time, out level, out vertical, out derivative);
        velocity = new Vector3(directionX * (float)level,
            (float)vertical, directionZ * (float)level);
        return true;
    }

    static void RequiredVelocity(double distance, double rise, double time,
                                 out double level, out double vertical, out double derivative)
    {
        const double gravity = 22.0725f;
        ItemThrowPhysics.FlightFactors(time, out var factor, out var span, out var drop);
        // Vertical displacement plus the gravity-scaled drop is what the launch must cover;
        // dividing it by span gives the vertical speed.
        var lifted = rise + gravity * drop;
        level = distance / span;
        vertical = lifted / span;
        derivative = gravity * span * span * lifted -
                     factor * (distance * distance + lifted * lifted);
    }

    public static bool TryAimTarget(Vector3 aimOrigin,
                                    Vector3 aimDirection,
                                    Vector3 release,
                                    float maxRange,
                                    Transform ignored,
                                    out Vector3 target)
    {
        target = default;
        if (!Finite(aimOrigin) || !Finite(aimDirection) || !Finite(release) ||
            aimDirection.sqrMagnitude < 0.000001f ||
            float.IsNaN(maxRange) || maxRange <= 0f) return false;

        // The ray reaches past the range by the aim-to-release gap plus slack, so a point within
        // range of the release is not cut off by measuring from the aim origin.
        var limit = maxRange + Vector3.Distance(aimOrigin, release) + AimSlack;
        if (!Nearest(Physics.RaycastAll(aimOrigin, aimDirection.normalized, limit,
                         ~0, QueryTriggerInteraction.Ignore),
                     ignored, true, out var hit)) return false;
        // Hitting a player retargets to the ground under them; any other surface point is pushed
        // 0.12 along its normal.
        var character = hit.collider.GetComponentInParent<PlayerCarry>();
        var point = character != null
            ? Ground(character.transform.position, ignored) + Vector3.up * 0.12f
            : hit.point + hit.normal * 0.12f;
        var dx = point.x - release.x;
        var dz = point.z - release.z;
        // Range is checked horizontally from the release point; an out-of-range hit fails here
        // instead of being clamped as in TryPlan.
        if (dx * dx + dz * dz > maxRange * maxRange) return false;
        target = point;
        return true;
    }

    // 아래 바닥을 찾는다. 찾지 못하면 약간 낮은 곳으로 잡는다.
    static Vector3 Ground(Vector3 at, Transform ignored)
    {
        // Probes from 3 above down to 30 below and ignores players; with no hit the point is taken
        // 1 unit below the query.
        if (!Nearest(Physics.RaycastAll(at + Vector3.up * GroundProbeAbove, Vector3.down,
                         GroundProbeAbove + MaxDrop, ~0, QueryTriggerInteraction.Ignore),
                     ignored, false, out var hit))
            return at + Vector3.down * FallbackDrop;
        return hit.point;
    }

    static bool Nearest(RaycastHit[] hits, Transform ignored, bool people, out RaycastHit nearest)
    {
        nearest = default;
        var nearestDistance = float.PositiveInfinity;
        foreach (var candidate in hits)
        {
            // Keeps the nearest hit that passes the filters, so the order of RaycastAll results
            // does not matter; it skips the ignored hierarchy, items, climb guards, and players
            // unless people is true.
            if (candidate.distance >= nearestDistance) continue;
            if (ignored != null && candidate.transform.IsChildOf(ignored)) continue;
            if (!people && candidate.collider.GetComponentInParent<PlayerCarry>() != null) continue;
            if (candidate.collider.GetComponentInParent<Item>() != null) continue;
            if (StageRiverBlocker.IsClimbGuard(candidate.collider)) continue;
            nearest = candidate;
            nearestDistance = candidate.distance;
        }
        return !float.IsPositiveInfinity(nearestDistance);
    }

    static bool Finite(Vector3 v) =>
        !float.IsNaN(v.x) && !float.IsInfinity(v.x) &&
        !float.IsNaN(v.y) && !float.IsInfinity(v.y) &&
        !float.IsNaN(v.z) && !float.IsInfinity(v.z);
}
}
