/*
 * Smooths remote poses by moving from the pose shown when the latest update arrived toward that
 * update over an estimated arrival interval. Snap jumps directly to a pose. Push starts a new leg,
 * and Sample gives the pose at a given time.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    // 네트워크로 도착한 위치·회전은 약 10Hz로 밀린다. 도착 순간에 맞추면 호스트 프레임과 이 PC 프레임의 어긋남이 움직임에 잘못으로 보였고,
    // 너무 늦추면 마차가 밀려 보였다. 이전 도착값에서 현재 도착값까지 도착 간격 동안 보간하면 이 어긋남이 가라앉는다.
    public sealed class ReplicatedPoseSmoother
    {
        public const float MinInterval = 0.02f;
        public const float MaxInterval = 0.3f;
        public const float DefaultInterval = 0.1f;

        private Vector3 fromPosition;
        private Vector3 toPosition;
        private Quaternion fromRotation = Quaternion.identity;
        private Quaternion toRotation = Quaternion.identity;
        private double receivedAt;
        private bool hasPose;

        public float Interval { get; private set; } = DefaultInterval;

        public void Snap(Vector3 position, Quaternion rotation, double now)
        {
            fromPosition = toPosition = position;
            fromRotation = toRotation = rotation;
            receivedAt = now;
            hasPose = true;
        }

        public void Push(Vector3 position, Quaternion rotation, double now)
        {
            if (!hasPose)
            {
                Snap(position, rotation, now);
                return;
            }

            // An identical pose is ignored, so neither the interval estimate nor the leg's start
            // time resets while the object is still.
            if (position == toPosition && rotation == toRotation)
            {
                return;
            }

            var gap = now - receivedAt;
            // Only gaps above 0 and below 0.6 update the estimate, moving it 30% of the way toward
            // the gap. Example: an interval of 0.1 and a gap of 0.2 give 0.13, which is then
            // clamped to the range 0.02 to 0.3.
            if (gap > 0d && gap < 0.6f)
            {
                Interval = Mathf.Clamp(Mathf.Lerp(Interval, (float)gap, 0.3f), MinInterval, MaxInterval);
            }

            // The new leg starts from the currently displayed pose, so an update that arrives
            // mid-leg causes no jump.
            Sample(now, out fromPosition, out fromRotation);
            toPosition = position;
            toRotation = rotation;
            receivedAt = now;
        }

        public void Sample(double now, out Vector3 position, out Quaternion rotation)
        {
            // Progress is clamped at 1, so the object holds the target once the interval ends.
            // With no pose yet, t = 1 yields the default zero position and identity rotation.
            var t = hasPose ? Mathf.Clamp01((float)((now - receivedAt) / Interval)) : 1f;
            position = Vector3.Lerp(fromPosition, toPosition, t);
            rotation = Quaternion.Slerp(fromRotation, toRotation, t);
        }
    }
}
