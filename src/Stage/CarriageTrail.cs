/*
 * Keeps a polyline of head positions, oldest first and newest last, so followers can ask for the
 * point and heading a given distance back along the path. Reset lays a straight tail behind the
 * head, and Record appends a point or stretches the last one as the head moves. TrimOlderThan
 * drops points that are no longer needed, and TrySample walks back from the head one segment at a
 * time. All distances are measured on the horizontal plane only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>마차 머리가 지나온 길을 평면 위 점들로 기록하고, 머리에서 일정 거리 뒤의 자리와 방향을 꺼내 준다.</summary>
    public sealed class CarriageTrail
    {
        /// <summary>리셋 직후 머리 뒤로 곧게 깔아 두는 꼬리 길이.</summary>
        public const float InitialTailLength = 100f;
        /// <summary>
        /// A new point closer than this to the last one is dropped unless it continues the previous
        /// direction.
        /// </summary>
        private const float MinPointSpacing = 0.01f;
        /// <summary>
        /// This is the cosine of the angle between successive steps; at or above it, the step
        /// counts as straight and only moves the last point.
        /// </summary>
        private const float CollinearCosine = 0.999999f;
        private const float MinSegmentLength = 0.0001f;

        private readonly List<Vector3> points = new List<Vector3>();

        public int Count => points.Count;

        public Vector3 Head => points.Count > 0 ? points[points.Count - 1] : Vector3.zero;

        /// <summary>기록을 비우고 head 뒤로 forward 반대 방향의 곧은 꼬리를 깐다.</summary>
        public void Reset(Vector3 head, Vector3 forward)
        {
            var direction = Vector3.ProjectOnPlane(forward, Vector3.up);
            // A vertical or zero forward falls back to world forward, so the tail still has a
            // direction.
            direction = direction.sqrMagnitude > Mathf.Epsilon ? direction.normalized : Vector3.forward;
            points.Clear();
            points.Add(head - direction * InitialTailLength);
            points.Add(head);
        }

        /// <summary>새 머리 자리를 기록한다. 직전 구간과 같은 방향이면 마지막 점을 옮기기만 한다.</summary>
        public void Record(Vector3 head)
        {
            var count = points.Count;
            if (count == 0)
            {
                points.Add(head);
                return;
            }

            var last = points[count - 1];
            var step = Planar(head - last);
            var stepLength = step.magnitude;
            // Steps shorter than MinSegmentLength are ignored entirely, even when they continue
            // the last segment.
            if (stepLength < MinSegmentLength)
            {
                return;
            }

            if (count >= 2)
            {
                var previous = Planar(last - points[count - 2]);
                var previousLength = previous.magnitude;
                // The collinear check runs before the spacing check, so even a tiny straight step
                // slides the head point forward and a straight run stays a single segment.
                if (previousLength >= MinSegmentLength &&
                    Vector3.Dot(previous / previousLength, step / stepLength) >= CollinearCosine)
                {
                    points[count - 1] = head;
                    return;
                }
            }

            // A turning step of at most 0.01 units is dropped, and the head point stays put until
            // the head moves further away.
            if (stepLength <= MinPointSpacing)
            {
                return;
            }
            points.Add(head);
        }

        /// <summary>머리에서 keepDistance 보다 먼 오래된 점들을 버린다. 그 거리를 덮는 구간은 남긴다.</summary>
        public void TrimOlderThan(float keepDistance)
        {
            // With two or fewer points nothing is trimmed, and the negated comparison also rejects
            // NaN.
            if (points.Count <= 2 || !(keepDistance >= 0f))
            {
                return;
            }

            var travelled = 0f;
            // Example: take points p0..p3 with segments of length 1 and keepDistance 1.5. At i = 3
            // travelled is 1, and at i = 2 it reaches 2, so RemoveRange(0, 1) drops p0. That
            // leaves p1 as the oldest point, and the remaining path still covers the full 1.5.
            for (var i = points.Count - 1; i > 0; i--)
            {
                travelled += PlanarDistance(points[i], points[i - 1]);
                if (travelled < keepDistance)
                {
                    continue;
                }
                if (i - 1 > 0)
                {
                    points.RemoveRange(0, i - 1);
                }
                return;
            }
        }

        /// <summary>머리에서 distance 만큼 뒤의 자리와 진행 방향. 기록보다 멀면 마지막 구간을 곧게 늘여 잰다.</summary>
        public bool TrySample(float distance, out Vector3 position, out Vector3 forward)
        {
            position = Head;
            forward = Vector3.forward;
            if (points.Count < 2 || !float.IsFinite(distance))
            {
                return false;
            }

            // A negative distance clamps to 0, which returns the head position itself.
            var remaining = Mathf.Max(0f, distance);
            var lastDirection = Vector3.zero;
            for (var i = points.Count - 1; i > 0; i--)
            {
                var from = points[i - 1];
                var to = points[i];
                var segment = to - from;
                segment.y = 0f;
                var length = segment.magnitude;
                if (length < MinSegmentLength)
                {
                    continue;
                }

                var direction = segment / length;
                lastDirection = direction;
                // Example: points (0,0,0) and (0,0,10) with distance 4 give position (0,0,6) and
                // forward (0,0,1).
                if (remaining <= length)
                {
                    position = to - direction * remaining;
                    forward = direction;
                    return true;
                }
                remaining -= length;
            }

            if (lastDirection == Vector3.zero)
            {
                return false;
            }
            // Past the oldest point, the direction of the oldest non-degenerate segment is
            // extended. With the same two points and distance 12, remaining is 2 and the result is
            // (0,0,−2).
            position = points[0] - lastDirection * remaining;
            forward = lastDirection;
            return true;
        }

        private static float PlanarDistance(Vector3 from, Vector3 to)
        {
            return Planar(to - from).magnitude;
        }

        private static Vector3 Planar(Vector3 vector)
        {
            vector.y = 0f;
            return vector;
        }
    }
}
