using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Boss
{
    /// <summary>매머드의 보스 전용 평면 이동. CharacterController 를 쓰지 않는다.
    /// 위치·진행 방향은 같은 값에서 시작해 같은 dt 로 같은 결정론적 계산을 한다.
    /// 정면과의 차이가 walkTurnMaxDegrees 미만이면 걸으며 돌고, 그 밖이면 멈춰 제자리에서 몸을 튼다.</summary>
    public sealed class MammothMover
    {
        public MammothMover(Vector2 position)
        {
            Position = position;
        }

        public Vector2 Position { get; private set; }

        /// <summary>라디안이 아닌 도. 0 = +Z, +90 = +X.</summary>
        public float Yaw { get; private set; }

        private readonly List<Vector2> path = new List<Vector2>();

        /// <summary>SetPath/Step 으로 추종 중인 경로의 남은 꼭짓점(읽기 전용).</summary>
        public IReadOnlyList<Vector2> Path => path;

        public void SetPath(IEnumerable<Vector2> points)
        {
            path.Clear();
            if (points is not null) path.AddRange(points);
        }

        public void Stop() => path.Clear();

        public void Face(float yaw)
        {
            if (float.IsFinite(yaw)) Yaw = Mathf.Repeat(yaw, 360f);
            TurnRate = 0f;
            pivoting = false;
            pivotHold = 0f;
        }

        public void Place(Vector2 position)
        {
            path.Clear();
            Position = position;
        }

        public const float PivotHoldSeconds = 0.15f;
        bool pivoting;
        float pivotHold;

        /// <summary>경로를 따라 한 틱 움직이고, 움직였는지를 돌려준다.
        /// 정면과 다음 꼭짓점의 차이가 2° 를 넘으면 walkTurnMaxDegrees 안에서는 걸으며 돌고,
        /// 그 밖이거나 clear/walkTurnClear 가 막으면 멈춰 제자리에서 몸만 튼다(PivotHoldSeconds 동안 유지).
        /// 직진 중 clear 가 막으면 경로를 비운다. 한 스텝은 maxStepDistance 를 넘지 않는다.</summary>
        public bool Step(float dt, float speed, Vector2 target, float stopDistance, Func<Vector2, Vector2, bool> clear, float turnDegreesPerSecond = float.PositiveInfinity, float maxStepDistance = float.PositiveInfinity, float walkTurnMaxDegrees = 0f, Func<Vector2, Vector2, bool> walkTurnClear = null, float pivotDegreesPerSecond = 0f, float turnAcceleration = float.PositiveInfinity)
        {
            // Zero, negative or non-finite dt, a speed that is not positive (NaN included) or a
            // missing clear test leaves the mover untouched and reports no movement.
            if (!float.IsFinite(dt) || dt <= 0f || !(speed > 0f) || clear is null) return false;
            var budget = speed * dt;
            // The pivot hold counts down before steering, so a hold set on the previous tick still
            // applies this tick and runs out after about PivotHoldSeconds of ticks.
            pivotHold = Mathf.Max(0f, pivotHold - dt);
            Steer(dt, speed, target, stopDistance, turnDegreesPerSecond, walkTurnMaxDegrees, pivotDegreesPerSecond, turnAcceleration);
            var moved = false;
            while (budget > 0f && path.Count > 0)
            {
                var toTarget = (target - Position).magnitude;
                // The 0.0001 slack stops the walk once the target is within stopDistance, so
                // rounding error cannot leave it creeping a hair forward each tick.
                if (toTarget <= stopDistance + 0.0001f) break;
                var point = path[0];
                var toPoint = point - Position;
                var distance = toPoint.magnitude;
                // Vertices already reached are dropped without spending budget, which also keeps
                // the later divide by distance away from zero.
                if (distance <= 1e-4f)
                {
                    path.RemoveAt(0);
                    continue;
                }
                var wanted = Mathf.Atan2(toPoint.x, toPoint.y) * Mathf.Rad2Deg;
                var off = Mathf.Abs(Mathf.DeltaAngle(Yaw, wanted));
                if (off > 2f)
                {
                    // 걷기 회전이 안 되면 제자리에서 튼다.
                    var walk = WalkTurnScale(off, speed, turnDegreesPerSecond, distance, walkTurnMaxDegrees);
                    if (walk <= 0f)
                    {
                        pivoting = true;
                        pivotHold = PivotHoldSeconds;
                        break;
                    }
                    // Even when walking would be possible, a recent pivot holds the body in place
                    // until the hold runs out, so it does not flicker between pivoting and walking
                    // every tick.
                    if (pivotHold > 0f)
                    {
                        pivoting = true;
                        break;
                    }
                    // The step follows the current facing, not the vertex, so it is capped by the
                    // vertex distance, by what is left before stopDistance and by maxStepDistance.
                    var step = Mathf.Min(new[] { budget * walk, distance, Mathf.Max(0f, toTarget - stopDistance), maxStepDistance });
                    if (step <= 1e-5f) break;
                    var rad = Yaw * Mathf.Deg2Rad;
                    var next = Position + new Vector2(Mathf.Sin(rad), Mathf.Cos(rad)) * step;
                    // 몸이 지나는 구간과 끝까지의 나머지 직선(next→point) 둘 다 비어 있어야 걸으며 돈다.
                    if (walkTurnClear is not null && (!walkTurnClear(Position, next) || !walkTurnClear(next, point))
                        || !clear(Position, next))
                    {
                        // 진행 방향이 막힘 → 이 자리에서 몸을 튼다.
                        pivoting = true;
                        pivotHold = PivotHoldSeconds;
                        break;
                    }
                    pivoting = false;
                    Position = next;
                    moved = true;
                    // 도는 동안에는 같은 직선 거리를 못 간다 — 걷기 비율만큼 예산을 더 쓴다.
                    budget -= step / walk;
                    continue;
                }
                pivoting = false;
                // Facing is within 2° of the vertex here, so the move goes straight along toPoint
                // and ends any pivot.
                var advance = Mathf.Min(new[] { budget, distance, Mathf.Max(0f, toTarget - stopDistance), maxStepDistance });
                if (advance <= 1e-5f) break;
                var nextPos = Position + toPoint / distance * advance;
                if (!clear(Position, nextPos))
                {
                    // A blocked straight segment drops the whole path, so the caller has to plan a
                    // new one. A blocked walking turn only pivots instead.
                    path.Clear();
                    break;
                }
                Position = nextPos;
                moved = true;
                budget -= advance;
                // The vertex is removed only when this step reached it (within 1e-5), so a step
                // cut short by budget or maxStepDistance keeps it for the next tick.
                if (advance >= distance - 1e-5f) path.RemoveAt(0);
            }
            return moved;
        }

        public float TurnRate { get; private set; }

        void Steer(float dt, float speed, Vector2 target, float stopDistance, float turnDeg, float walkTurnMax, float pivotDeg, float accel)
        {
            while (path.Count > 0 && (path[0] - Position).sqrMagnitude <= 1e-8f) path.RemoveAt(0);
            if (path.Count == 0 || ((target - Position).magnitude <= stopDistance + 0.0001f))
            {
                TurnRate = 0f;
                return;
            }
            var toPoint = path[0] - Position;
            var error = Mathf.DeltaAngle(Yaw, Mathf.Atan2(toPoint.x, toPoint.y) * Mathf.Rad2Deg);
            // A pivot, whether marked earlier or needed now, may turn at the faster of the walking
            // and pivot rates. Walking turns stay at turnDeg.
            var cap = pivoting || (Mathf.Abs(error) > 2f && WalkTurnScale(Mathf.Abs(error), speed, turnDeg, toPoint.magnitude, walkTurnMax) <= 0f)
                ? Mathf.Max(turnDeg, pivotDeg)
                : turnDeg;
            TurnRate = NextTurnRate(TurnRate, error, cap, accel, dt);
            var turn = TurnRate * dt;
            // Clamping the turn to the remaining error stops the yaw from overshooting the heading
            // when the rate is high or the tick is long.
            if (Mathf.Sign(turn) == Mathf.Sign(error) && Mathf.Abs(turn) > Mathf.Abs(error)) turn = error;
            Yaw = Mathf.Repeat(Yaw + turn, 360f);
        }

        /// <summary>다음 회전 속도: 오차에서 멈출 수 있는 속도(√(2·가속·|오차|))를 cap 으로 자른 값으로
        /// 가속도만큼 다가간다. 가속도가 0 이하이거나 무한이면 곧바로 cap.</summary>
        public static float NextTurnRate(float rate, float error, float cap, float acceleration, float dt)
        {
            // A NaN, zero, negative or infinite acceleration is treated as instant, so the rate
            // jumps straight to the cap in the direction of the error.
            if (!(acceleration > 0f) || float.IsInfinity(acceleration)) return Mathf.Sign(error) * cap;
            // √(2·a·|error|) is the fastest rate that can still brake to zero at the heading. For
            // example, a = 90°/s² and error = 20° give 60°/s.
            var demand = Mathf.Sign(error) * Mathf.Min(cap, Mathf.Sqrt(2f * acceleration * Mathf.Abs(error)));
            return Mathf.MoveTowards(rate, demand, acceleration * dt);
        }

        /// <summary>걷기 회전 비율(0 = 제자리, 그밖은 cos(off) 만큼 걸으며 굽기).
        /// off 가 walkTurnMaxDegrees 미만이고 그 속도로 도는 호가 distance 안에 들 때만 걷는다.</summary>
        public static float WalkTurnScale(float off, float speed, float turnDegreesPerSecond, float distance, float walkTurnMaxDegrees)
        {
            // An infinite or non-positive turn rate always pivots, because no turning arc can be
            // measured with it.
            if (!(off < walkTurnMaxDegrees) || !(turnDegreesPerSecond > 0f) || float.IsInfinity(turnDegreesPerSecond)) return 0f;
            var factor = Mathf.Cos(off * Mathf.Deg2Rad);
            var a = turnDegreesPerSecond * Mathf.Deg2Rad;
            // h is the turn radius, speed·cos(off)/ω, and 2h·sin(off) is the chord of the arc
            // needed to swing through off. If that chord is longer than distance, the body would
            // miss the vertex, so it pivots in place instead.
            var h = factor * speed / a;
            return 2f * h * Mathf.Sin(off * Mathf.Deg2Rad) <= distance ? factor : 0f;
        }

        public void Reset(Vector2 position, float yaw)
        {
            path.Clear();
            Position = position;
            Yaw = yaw;
            TurnRate = 0f;
            pivoting = false;
            pivotHold = 0f;
        }
    }
}
