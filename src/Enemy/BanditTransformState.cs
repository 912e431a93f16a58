/*
 * Buffers timestamped server positions and yaws and replays them at a render time that trails the
 * clock by about RenderDelaySeconds, interpolating between the two samples around it. Observe
 * appends samples, merges or drops same-time and repeated ones, and restarts the buffer on a first
 * sample, a backward clock, a long gap or a large jump; it returns true only for such a restart.
 * TrySample, called each frame, advances the render time, speeds up slightly after a stable
 * stretch, and derives a horizontal Speed from how far the shown position moved. Clear empties the
 * buffer so the next Observe restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    // 서버 위치 표본을 고정 지연으로 보간한다.
    public sealed class BanditTransformState
    {
        // 렌더 시각은 최신 표본보다 RenderDelaySeconds 뒤를 따라간다.
        // 표본이 ResetAfterSeconds 이상 끊기거나 SnapDistance 이상 튀면 다시 시작한다.
        public const double RenderDelaySeconds = 0.1;
        /// <summary>
        /// The current gap between the clock and the render time, updated by TrySample. It grows
        /// while the buffer runs dry and returns to the fixed delay on Reset and Clear.
        /// </summary>
        public double RenderDelay { get; private set; } =
            RenderDelaySeconds;
        /// <summary>
        /// Catch-up starts only after 0.5 s with no starved frame and no sample gap over 0.12 s.
        /// After that, each frame adds at most 10 percent of its elapsed time.
        /// </summary>
        const double StableBeforeCatchUpSeconds = 0.5;
        const double StableSampleIntervalSeconds = 0.12;
        const double CatchUpRate = 0.1;
        const double ResetAfterSeconds = 0.5;
        /// <summary>
        /// Samples arriving within 0.05 s with no measurable change are dropped. SnapDistance
        /// limits how far a jump can be before a restart, and Capacity limits the buffer length.
        /// </summary>
        const double DuplicateWindowSeconds = 0.05;
        const float SnapDistance = 6f;
        const int Capacity = 16;

        readonly List<Sample> samples = new List<Sample>(Capacity);
        /// <summary>
        /// renderTime is the buffer time being shown. lastClock is the previous TrySample clock,
        /// lastStarvedAt is the last frame whose render time would have passed the newest sample,
        /// and stableSince is the time of the last long sample gap.
        /// </summary>
        double renderTime;
        double lastClock;
        double lastStarvedAt;
        double stableSince;
        /// <summary>
        /// The position returned by the previous TrySample, used to derive Speed.
        /// </summary>
        Vector3 shownPosition;

        public float Speed { get; private set; }

        public bool Observe(Vector3 position, float yaw, double now)
        {
            if (!double.IsFinite(now) || !float.IsFinite(position.x) || !float.IsFinite(position.y)
                || !float.IsFinite(position.z) || !float.IsFinite(yaw)) return false;
            // The first sample restarts the buffer, and so does a sample older than the newest,
            // more than 0.5 s after it, or more than 6 units away.
            if (samples.Count == 0) return Reset(position, yaw, now);
            Sample latest = samples[samples.Count - 1];
            if (now < latest.Time || now - latest.Time > ResetAfterSeconds
                || Vector3.Distance(position, latest.Position) > SnapDistance)
            {
                return Reset(position, yaw, now);
            }
            // A second sample at the same time, within a microsecond, overwrites the newest
            // position and yaw but keeps its time.
            if (now - latest.Time <= 0.000001)
            {
                samples[samples.Count - 1] = new Sample(latest.Time, position, yaw);
                return false;
            }
            // 짧은 간격 안에 같은 위치·방향이 다시 오면 중복으로 본다.
            if (now - latest.Time < DuplicateWindowSeconds
                && (position - latest.Position).sqrMagnitude <= 0.00000001f
                && Mathf.Abs(Mathf.DeltaAngle(latest.Yaw, yaw)) <= 0.0001f) return false;
            // A gap over 0.12 s restarts the stable period, which postpones catch-up.
            if (now - latest.Time > StableSampleIntervalSeconds) stableSince = now;
            samples.Add(new Sample(now, position, yaw));
            // Keeps at most 16 samples by discarding the oldest.
            if (samples.Count > Capacity) samples.RemoveAt(0);
            return false;
        }

        bool Reset(Vector3 position, float yaw, double now)
        {
            samples.Clear();
            samples.Add(new Sample(now, position, yaw));
            renderTime = now - RenderDelaySeconds;
            lastClock = now;
            lastStarvedAt = now;
            stableSince = now;
            shownPosition = position;
            Speed = 0f;
            RenderDelay = RenderDelaySeconds;
            return true;
        }

        public bool TrySample(double now, out Vector3 position, out float yaw, float moveSpeedLimit = 6f)
        {
            position = default; yaw = 0f;
            if (!double.IsFinite(now) || samples.Count == 0) return false;
            Sample latest = samples[samples.Count - 1];
            // If the clock moved back since the last call, the buffer restarts from the newest
            // sample so render time never has to move backward.
            if (now < lastClock)
            {
                Reset(latest.Position, latest.Yaw, now);
                latest = samples[0];
            }
            double elapsed = Math.Max(0.0, now - lastClock);
            lastClock = now;
            double delayed = now - RenderDelaySeconds;
            // Normally render time advances exactly by the time that elapsed since the last call.
            double timeBudget = elapsed;
            // 500ms 이상 굳은 구간에서는 실제 경과 시간을 상한 10%까지 늘려 따라잡는다.
            double starvedFor = now - Math.Max(lastStarvedAt, stableSince);
            if (starvedFor >= StableBeforeCatchUpSeconds)
            {
                // The extra time is capped by how far render time would still trail the earlier of
                // the delay line and the newest sample after the normal advance. For example, with
                // 0.02 s elapsed and 0.05 s of lag, extra = min(0.002, 0.03) = 0.002, so render
                // time advances 0.022 s.
                double dilatedBudget = Math.Max(0.0, Math.Min(delayed, latest.Time) - renderTime - elapsed);
                timeBudget += Math.Min(elapsed * CatchUpRate, dilatedBudget);
            }
            // Render time never passes now minus the delay, nor the newest sample. A frame that
            // would pass the newest sample is marked as starved, which restarts the catch-up wait.
            double advanced = Math.Min(renderTime + timeBudget, delayed);
            if (advanced > latest.Time + 0.000001) lastStarvedAt = now;
            renderTime = Math.Min(advanced, latest.Time);
            RenderDelay = Math.Max(0.0, now - renderTime);
            Sample oldest = samples[0];
            // Outside the buffered range the nearest end sample is shown without interpolation.
            if (renderTime <= oldest.Time) { position = oldest.Position; yaw = oldest.Yaw; }
            else if (renderTime >= latest.Time) { position = latest.Position; yaw = latest.Yaw; }
            else
            {
                // Searches downward from the second-to-last sample for the pair around the render
                // time. Samples before the lower one are then dropped, because render time only
                // moves forward until the next reset.
                int y = samples.Count - 2;
                while (y > 0 && samples[y].Time > renderTime) y--;
                Sample a = samples[y], b = samples[y + 1];
                float t = Mathf.Clamp01((float)((renderTime - a.Time) / (b.Time - a.Time)));
                position = Vector3.LerpUnclamped(a.Position, b.Position, t);
                yaw = Mathf.LerpAngle(a.Yaw, b.Yaw, t);
                if (y > 0) samples.RemoveRange(0, y);
            }
            // Speed updates only when time has passed. It is the horizontal distance moved over
            // the elapsed time, clamped to the limit, which is 6 when the given limit is not
            // finite and positive. For example, 0.05 units in 0.016 s gives 3.125.
            if (elapsed > 0.000001)
            {
                Vector3 delta = position - shownPosition;
                float limit = float.IsFinite(moveSpeedLimit) && moveSpeedLimit > 0f ? moveSpeedLimit : 6f;
                Speed = Mathf.Clamp(new Vector2(delta.x, delta.z).magnitude / (float)elapsed, 0f, limit);
            }
            shownPosition = position;
            return true;
        }

        public void Clear()
        {
            samples.Clear();
            // These zeroed fields are overwritten by the Reset that the next Observe performs on
            // the empty buffer.
            renderTime = lastClock = lastStarvedAt = stableSince = 0.0;
            shownPosition = default;
            Speed = 0f;
            RenderDelay = RenderDelaySeconds;
        }

        /// <summary>
        /// One server sample: its time, position and yaw.
        /// </summary>
        readonly struct Sample
        {
            public readonly double Time;
            public readonly Vector3 Position;
            public readonly float Yaw;
            public Sample(double time, Vector3 position, float yaw)
            {
                Time = time;
                Position = position;
                Yaw = yaw;
            }
        }
    }
}
