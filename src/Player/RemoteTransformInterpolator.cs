using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// Renders a remote player character GameObject (the transform subtree the animator,
    /// name tag and appearance components all read) between server snapshots, instead of teleporting it
    /// on every packet arrival.
    ///
    /// Every remote snapshot already carries its server simulation time, so the body is rendered
    /// <see cref="RenderDelay"/> seconds behind the newest simulation time, linearly interpolating
    /// between the two buffered snapshots that straddle it, and briefly extrapolating along the last
    /// known velocity when the buffer runs dry.
    /// </summary>
    public sealed class RemoteTransformInterpolator : MonoBehaviour
    {
        /// <summary>Seconds the rendered body trails the newest simulation time.</summary>
        public const double RenderDelaySeconds = 0.10;

        /// <summary>Upper clamp for adaptive delay; keeps a bad spike tolerable while still very responsive.</summary>
        public const double MaxRenderDelaySeconds = 0.30;

        /// <summary>
        /// Render delay grows by half of each starved frame's elapsed time, so a starved 50 ms
        /// frame adds 25 ms, up to MaxRenderDelaySeconds.
        /// </summary>
        private const double StarvedAdvanceRatio = 0.5;
        /// <summary>
        /// The smallest lead over a whole relax window must stay above this before the delay may
        /// shrink.
        /// </summary>
        private const double ComfortableLeadSeconds = 0.06;
        /// <summary>
        /// No relaxing until this long after the last starved frame, so the delay doesn't go up and
        /// down on alternating spikes.
        /// </summary>
        private const double RelaxAfterStarvedSeconds = 5.0;
        private const double RelaxWindowSeconds = 3.0;
        /// <summary>
        /// Each full relax window trims this much, so coming down from 0.30 to 0.10 takes ten
        /// windows of at least three seconds each.
        /// </summary>
        private const double RelaxStepSeconds = 0.02;

        /// <summary>
        /// How far past the newest snapshot the body keeps moving (along its last velocity) when no newer
        /// snapshot has arrived yet. Past this the last pose simply holds.
        /// </summary>
        public const double MaxExtrapolationSeconds = 0.25;

        /// <summary>
        /// Once past <see cref="MaxExtrapolationSeconds"/>, the extrapolated drift eases back to zero over
        /// this window instead of leaving a visible stutter when the next snapshot lands.
        /// </summary>
        public const double ExtrapolationReturnSeconds = 0.25;

        /// <summary>
        /// Oldest snapshot is dropped once this many are buffered, which bounds memory when Render
        /// stops consuming.
        /// </summary>
        private const int Capacity = 32;

        private struct Sample
        {
            public double Time;
            public Vector3 Position;
            public float Yaw;
            public Vector3 Velocity;
            /// <summary>Replicated: the player is melee-emoting — drives the emote animation remotely.</summary>
            public bool Emoting;
            public bool Grounded;
            /// <summary>Replicated deliberate gathering tool.</summary>
            public CallaDex.Resource.ToolType WorkingTool;
            /// <summary>Replicated time-only gathering speed.</summary>
            public float WorkSpeed;
            /// <summary>Replicated fox-move clock so late joiners adopt the consumed flight budget.</summary>
            public float FoxMoveTime;
        }

        /// <summary>
        /// Ordered by strictly increasing Time; Push rejects anything not newer than the last
        /// entry.
        /// </summary>
        private readonly List<Sample> buffer = new List<Sample>(Capacity);
        private Func<double> serverNow;
        private bool adaptiveDelay;
        /// <summary>
        /// NaN marks "no previous clock", so the first AdaptDelay call counts zero elapsed time.
        /// </summary>
        private double lastClock = double.NaN;
        private double lastStarvedAt = double.NegativeInfinity;
        private double relaxWindowStart = double.NaN;
        private double relaxWindowMinLead = double.MaxValue;
        private uint lastSequence;
        private bool hasSequence;
        private bool snappedOnce;
        private PlayerLocomotionAnimator locomotion;
        private PlayerEmote emote;
        private PlayerExecutionState executionState;
        /// <summary>True while a fixed simulation step is being committed (player solid collision).</summary>
        private bool committingSimulation;
        /// <summary>
        /// True when this client drives the body itself: dedicated ownership says so, or
        /// the spawned NetworkObject is owned locally.
        /// </summary>
        private bool LocallyDriven => PlayerOwnership.TryDedicated(this) == true || GetComponent<Unity.Netcode.NetworkObject>() is { IsSpawned: true, IsOwner: true };

        /// <summary>Current adaptive render delay in seconds.</summary>
        public double RenderDelay { get; private set; } = RenderDelaySeconds;

        /// <summary>Body is in a melee emote this frame — UI skips its gathering response.</summary>
        public bool CurrentEmoting { get; private set; }

        /// <summary>Rendered horizontal speed (m/s) this frame — drives the animator parameters.</summary>
        public float CurrentSpeed { get; private set; }

        /// <summary>Rendered grounding state this frame — the animator must not override it with its own probe.</summary>
        public bool CurrentGrounded { get; private set; } = true;

        /// <summary>Deliberate sample-time gathering tool.</summary>
        public ToolType CurrentWorkingTool { get; private set; }

        /// <summary>Replicated time-only work speed; movement never samples it.</summary>
        public float CurrentWorkSpeed { get; private set; } = 1f;

        /// <summary>Active remote transform buffers, rendered by the frame's single lifecycle pass.</summary>
        public static IReadOnlyList<RemoteTransformInterpolator> Active => active;
        /// <summary>
        /// Shared across all instances; entries are added in OnEnable and removed in OnDisable.
        /// </summary>
        private static readonly List<RemoteTransformInterpolator> active = new List<RemoteTransformInterpolator>();

        private void OnEnable() => active.Add(this);

        private void OnDisable()
        {
            active.Remove(this);
            // Stops any fox move running on a body that no longer renders here.
            GetComponent<PlayerFoxMove>()?.Stop();
        }

        /// <summary>
        /// <paramref name="adaptiveDelaySeconds"/> additively tunes render delay for remote players
        /// from snapshot arrival behavior.
        /// </summary>
        public void Configure(Func<double> serverNowSeconds, bool adaptiveDelaySeconds = false)
        {
            // Clears the buffer first so a new clock source never interpolates against snapshots
            // stamped by the old one.
            ResetBuffer();
            serverNow = serverNowSeconds;
            adaptiveDelay = adaptiveDelaySeconds;
            if (locomotion == null) locomotion = GetComponent<PlayerLocomotionAnimator>();
            if (emote == null) emote = GetComponent<PlayerEmote>();
        }

        /// <summary>Adds a snapshot. Out-of-order / duplicate sequence numbers and non-increasing
        /// simulation times are dropped.</summary>
        public void Push(double serverTime, Vector3 position, float yaw, Vector3 velocity, uint sequence) => Push(serverTime, position, yaw, velocity, sequence, false, true);

        /// <summary>Adds a snapshot including melee-emote state; see Push above.</summary>
        public void Push(double serverTime, Vector3 position, float yaw, Vector3 velocity, uint sequence, bool emoting, bool grounded, int workingTool = 0, float workSpeed = 1f, float foxMoveTime = 0f)
        {
            // The client that owns this body simulates it itself; its snapshots are not rendered here.
            if (LocallyDriven) return;
            // A single non-finite field drops the whole snapshot before it can poison the
            // transform or the interpolation maths.
            if (double.IsNaN(serverTime) || double.IsInfinity(serverTime) || !Finite(position) || !Finite(velocity) || float.IsNaN(yaw) || float.IsInfinity(yaw)) return;
            // Signed difference of the unsigned sequences handles wraparound: 1 after 0xFFFFFFFF
            // gives +2 and is accepted. Sequence 0 skips this check and does not update
            // lastSequence.
            if (sequence != 0 && hasSequence && unchecked((int)(sequence - lastSequence)) <= 0) return;
            // Interpolation needs strictly increasing times; an equal time would give a zero span.
            if (buffer.Count > 0 && serverTime <= buffer[buffer.Count - 1].Time) return;

            if (sequence != 0) { lastSequence = sequence; hasSequence = true; }

            // First snapshot: adopt its position outright so the body doesn't glide in from whatever stale
            // transform it was spawned at.
            if (!snappedOnce)
            {
                transform.position = position;
                transform.rotation = Quaternion.Euler(0f, yaw, 0f);
                snappedOnce = true;
            }

            // RemoveAt(0) shifts every element, which stays cheap because the buffer holds at most
            // 32.
            if (buffer.Count >= Capacity) buffer.RemoveAt(0);
            buffer.Add(new Sample
            {
                Time = serverTime,
                Position = position,
                Yaw = yaw,
                Velocity = velocity,
                Emoting = emoting,
                Grounded = grounded,
                WorkingTool = workingTool is >= 1 and <= 3 ? (ToolType)workingTool : ToolType.None,
                WorkSpeed = float.IsNaN(workSpeed) || float.IsInfinity(workSpeed) ? 1f : Mathf.Clamp(workSpeed, 0.1f, 10f),
                FoxMoveTime = foxMoveTime
            });
        }

        /// <summary>Forgets buffered snapshots (used when the body is re-spawned or ownership changes).</summary>
        public void ResetBuffer()
        {
            GetComponent<PlayerFoxMove>()?.Stop();
            buffer.Clear();
            lastSequence = 0;
            hasSequence = snappedOnce = false;
            // lastClock and relaxWindowStart both restart as "unset", so delay adaptation begins
            // fresh.
            lastClock = relaxWindowStart = double.NaN;
            lastStarvedAt = double.NegativeInfinity;
            relaxWindowMinLead = double.MaxValue;
            RenderDelay = RenderDelaySeconds;
            SampleLead = 0.0;
            CurrentSpeed = 0f;
            CurrentEmoting = false;
            CurrentGrounded = true;
            CurrentWorkingTool = ToolType.None;
            CurrentWorkSpeed = 1f;
        }

        private static bool Finite(Vector3 value) => !float.IsNaN(value.x) && !float.IsInfinity(value.x) && !float.IsNaN(value.y) && !float.IsInfinity(value.y) && !float.IsNaN(value.z) && !float.IsInfinity(value.z);

        /// <summary>Sample time minus interpolation sample time (diagnostic).</summary>
        public double SampleLead { get; private set; }

        /// <summary>Packet count currently available to the jitter buffer.</summary>
        public int BufferedSamples => buffer.Count;

        /// <summary>Adjusts only after a full render-delay window so one jitter spike cannot create a one-tick target.</summary>
        private void AdaptDelay(double now, double lastSampleTime)
        {
            // Elapsed time is clamped to the range 0 to 0.25 s, so a stall or a clock going
            // backwards cannot jump the delay.
            double deltaTime = double.IsNaN(lastClock) ? 0.0 : Math.Max(0.0, Math.Min(now - lastClock, 0.25));
            lastClock = now;
            // Lead of 0 or more means the newest snapshot is at or past the render point; a
            // negative lead means the renderer is starving.
            double sampleLead = lastSampleTime - (now - RenderDelay);
            if (sampleLead < 0.0)
            {
                RenderDelay = Math.Min(MaxRenderDelaySeconds, RenderDelay + deltaTime * StarvedAdvanceRatio);
                lastStarvedAt = now;
                relaxWindowStart = now;
                relaxWindowMinLead = double.MaxValue;
                return;
            }
            if (double.IsNaN(relaxWindowStart)) relaxWindowStart = now;
            if (sampleLead < relaxWindowMinLead) relaxWindowMinLead = sampleLead;
            // Only a full window of samples may judge the minimum lead.
            if (now - relaxWindowStart < RelaxWindowSeconds) return;
            if (now - lastStarvedAt >= RelaxAfterStarvedSeconds && relaxWindowMinLead > ComfortableLeadSeconds && RenderDelay > RenderDelaySeconds)
                RenderDelay = Math.Max(RenderDelaySeconds, RenderDelay - RelaxStepSeconds);
            // Starts the next window whether or not the delay was relaxed.
            relaxWindowStart = now;
            relaxWindowMinLead = double.MaxValue;
        }

        private void Update()
        {
            // Nothing is rendered while simulation time is paused.
            if (SimulationTime.Advancing) Render();
        }

        private void Render()
        {
            if (LocallyDriven) return;
            if (serverNow == null || buffer.Count == 0) return;
            double now = serverNow();
            if (double.IsNaN(now) || double.IsInfinity(now)) return;
            Sample newest = buffer[buffer.Count - 1];
            // Delay is not adapted during a commit, because that render uses the newest sample
            // directly.
            if (adaptiveDelay && !committingSimulation) AdaptDelay(now, newest.Time);
            // During a simulation commit the body snaps to the newest snapshot instead of lagging
            // behind it.
            double renderTime = committingSimulation ? newest.Time : now - RenderDelay;
            SampleLead = newest.Time - renderTime;

            Vector3 position;
            float yaw;
            Vector3 velocity;
            Sample active;
            // Render time before the oldest snapshot holds the oldest pose with zero speed.
            if (renderTime <= buffer[0].Time)
            {
                position = buffer[0].Position;
                yaw = buffer[0].Yaw;
                velocity = Vector3.zero;
                active = buffer[0];
            }
            else if (renderTime >= newest.Time)
            {
                // No newer snapshot yet: keep easing along the last known velocity briefly, then hold.
                double extra = renderTime - newest.Time;
                double drift = Math.Min(extra, MaxExtrapolationSeconds);
                Vector3 flat = new Vector3(newest.Velocity.x, 0f, newest.Velocity.z);
                Vector3 extrapolated = flat * (float)drift;
                // Beyond the limit, settle ramps 0 to 1 over ExtrapolationReturnSeconds, pulling
                // the drift back to the last real position; at extra 0.375 it is halfway.
                float settle = extra > MaxExtrapolationSeconds ? Mathf.Clamp01((float)((extra - MaxExtrapolationSeconds) / ExtrapolationReturnSeconds)) : 0f;
                position = newest.Position + extrapolated * (1f - settle);
                yaw = newest.Yaw;
                // Reported speed drops to zero once extrapolation reaches its cap, so the animator
                // stops walking.
                velocity = extra < MaxExtrapolationSeconds ? flat : Vector3.zero;
                active = newest;
            }
            else
            {
                // Searches backward from the newest pair; the loop stops at index 0, and the
                // earlier branches guarantee buffer[0].Time is below renderTime.
                int index = buffer.Count - 2;
                while (index > 0 && buffer[index].Time > renderTime) index--;
                Sample from = buffer[index];
                Sample to = buffer[index + 1];
                float span = (float)(to.Time - from.Time);
                // A near-zero span would divide by zero, so the later sample is used outright.
                float t = span > 1e-6f ? Mathf.Clamp01((float)(renderTime - from.Time) / span) : 1f;
                position = Vector3.LerpUnclamped(from.Position, to.Position, t);
                yaw = Mathf.LerpAngle(from.Yaw, to.Yaw, t);
                velocity = span > 1e-6f ? (to.Position - from.Position) / span : Vector3.zero;
                // Discrete flags come from the earlier sample and are not blended.
                active = from;
                // Older buffered pairs are never revisited; dropping them here keeps Update O(fresh pose).
                if (index > 0) buffer.RemoveRange(0, index);
            }

            // Execution overlay: the executed pose is server-published and replicated
            // (PlayerExecutionState); buffered snapshots must not override it. Stop movement and
            // remove gather presentation for the whole hold.
            if (executionState == null) executionState = GetComponent<PlayerExecutionState>();
            // The transform is left untouched for the whole execution hold, and CurrentEmoting and
            // CurrentGrounded keep their previous values.
            if (executionState != null && executionState.IsExecuted)
            {
                CurrentSpeed = 0f;
                CurrentWorkingTool = ToolType.None;
                return;
            }

            transform.position = position;
            transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            CurrentSpeed = new Vector2(velocity.x, velocity.z).magnitude;
            CurrentEmoting = active.Emoting;
            CurrentGrounded = active.Grounded;
            // The tool is hidden while emoting or once the render point is more than 0.5 s past
            // the newest snapshot.
            CurrentWorkingTool = active.Emoting || renderTime - newest.Time > 0.5 ? ToolType.None : active.WorkingTool;
            CurrentWorkSpeed = active.WorkSpeed;
            if (locomotion != null) locomotion.ApplyReplicatedLocomotion(CurrentSpeed, active.Grounded);
            if (emote != null) emote.ApplyReplicatedEmote(active.Emoting);
            // Fox-move time is advanced by how far render time is past the sample, never backward;
            // zero means no fox move.
            PlayerFoxMove.Ensure(gameObject).ApplyReplicatedTime(active.FoxMoveTime > 0f ? active.FoxMoveTime + (float)Math.Max(0.0, renderTime - active.Time) : 0f);
        }
    }
}
