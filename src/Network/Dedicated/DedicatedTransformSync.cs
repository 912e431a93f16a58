using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// Replicates the local avatar through the dedicated authority. The avatar is
    /// still moved by its normal Input System controller on the executing client;
    /// this class only publishes sparse samples and installs received samples into
    /// the shared interpolation/extrapolation buffer.
    /// </summary>
    public sealed class DedicatedTransformSync
    {
        // Policy: a deadline-scheduled report every 50 ms while moving, plus an
        // immediate announcement when it comes to rest or starts moving. The rest
        // announcement keeps the 50 ms decoder prediction from running while
        // motionless, even under packet loss at the stop moment.
        public const float SendIntervalSeconds = 0.05f;
        /// <summary>
        /// Squared-distance test below compares against 0.0001 (0.01 squared), so a drift under 1
        /// cm since the last sample never counts as movement.
        /// </summary>
        private const float PositionThreshold = 0.01f;
        /// <summary>
        /// Compared through Mathf.DeltaAngle, so turning from 359.8 to 0.1 degrees is a 0.3 degree
        /// change and does not count as a turn.
        /// </summary>
        private const float YawThresholdDegrees = 0.5f;

        private readonly DedicatedSessionClient client;
        private float nextSendAt;
        private float lastSentAt;
        private Vector3 lastSentPosition;
        private float lastSentYaw;
        private Vector3 lastSentVelocity;
        private Vector2 lastPushIntent;
        private bool lastSentEmoting;
        private ToolType lastSentWorkingTool = ToolType.None;
        private float lastSentWorkSpeed;
        private float lastSentFoxMoveTime;
        /// <summary>
        /// Sent immediately on arrival rather than on a timer boundary, through the
        /// same <see cref="LandingReportTracker"/> the 3D path uses.
        /// </summary>
        private readonly LandingReportTracker landingReports = new LandingReportTracker();
        private bool lastSentGrounded = true;
        private bool sentOnce;
        /// <summary>
        /// Incremented before every send, so the first packet after Reset carries 1 and a receiver
        /// never sees 0 from this client.
        /// </summary>
        private uint sequence;
        /// <summary>
        /// Corrections must arrive with a strictly increasing id; Reset drops this to 0 so a new
        /// session accepts its first correction again.
        /// </summary>
        private ulong lastCorrectionId;

        /// <summary>
        /// Next deadline from a fixed schedule: an isolated spike or a landing
        /// re-anchors to `now`, but a preemptive early send (e.g. while decelerating
        /// to a push stop) must not drag the deadline forward or the cadence collapses
        /// to every frame if the player keeps nudging.
        /// </summary>
        public static float NextSendAt(float now, float previousDeadline, bool landed = false)
        {
            // Example: deadline 1.00, now 1.02 gives 1.05, keeping the grid; now 1.10 is a full
            // interval late, so it re-anchors to 1.15 instead of bursting catch-up sends.
            if (landed || now - previousDeadline >= SendIntervalSeconds)
            {
                return now + SendIntervalSeconds;
            }

            return previousDeadline + SendIntervalSeconds;
        }

        /// <summary>What one frame should announce about the avatar.</summary>
        public enum SendKind
        {
            None,
            Moving,
            Rest,
        }

        public int SentCount { get; private set; }
        public int ReceivedCount { get; private set; }

        public DedicatedTransformSync(DedicatedSessionClient client)
        {
            this.client = client;
        }

        public void Reset()
        {
            landingReports.Reset();
            nextSendAt = 0f;
            lastSentAt = 0f;
            lastSentVelocity = Vector3.zero;
            lastPushIntent = Vector2.zero;
            lastSentEmoting = false;
            lastSentGrounded = true;
            lastSentWorkingTool = ToolType.None;
            lastSentWorkSpeed = 0f;
            lastSentFoxMoveTime = 0f;
            sentOnce = false;
            sequence = 0;
            lastCorrectionId = 0;
        }

        public static SendKind Decide(
            bool sentOnce, Vector3 position, Vector3 lastSentPosition, float yaw, float lastSentYaw,
            Vector3 lastSentVelocity, bool flagsChanged = false)
        {
            // The first report after Reset or a correction is always sent as Moving, so a baseline
            // exists before any threshold comparison.
            if (!sentOnce)
            {
                return SendKind.Moving;
            }

            bool translated = (position - lastSentPosition).sqrMagnitude > PositionThreshold * PositionThreshold;
            bool turned = Mathf.Abs(Mathf.DeltaAngle(lastSentYaw, yaw)) > YawThresholdDegrees;
            if (translated || turned)
            {
                return SendKind.Moving;
            }

            // A pure stop is a rest in its own right: same cadence, but the
            // remote begins decelerating at once instead of after the macroscopic
            // threshold has had time to accumulate.
            if (flagsChanged || lastSentVelocity.sqrMagnitude > 0f)
            {
                return SendKind.Rest;
            }

            return SendKind.None;
        }

        public void Tick()
        {
            Report(controlledStep: false);
        }

        private void Report(bool controlledStep)
        {
            if (!client.IsWelcomed || client.Room.Phase != RoomPhase.Stage)
            {
                return;
            }

            // A controlled step bypasses the paused-simulation gate and the deadline, and it sends
            // even when Decide returns None.
            if (!controlledStep && !SimulationTime.Advancing)
            {
                return;
            }

            var local = client.Players.Local;
            if (local == null)
            {
                return;
            }

            if (IsExecuted(local))
            {
                return;
            }

            var controller = local.GetComponent<CharacterController>();
            // Observe runs every frame before the deadline check, so a landing is caught on the
            // frame it happens and can force an off-schedule send.
            bool landed = landingReports.Observe(controller != null && controller.isGrounded);

            // Unscaled time keeps the 50 ms cadence independent of any time scale applied to
            // gameplay.
            float now = SimulationTime.unscaledTime;
            if (!controlledStep && !landed && now < nextSendAt)
            {
                return;
            }

            var tr = local.transform;
            Vector3 position = tr.position;
            float yaw = tr.eulerAngles.y;
            var emote = local.GetComponent<PlayerEmote>();
            var animator = local.GetComponent<PlayerLocomotionAnimator>();
            bool emoting = emote != null && emote.IsPlaying;
            bool grounded = animator == null || animator.AnimatorGrounded;
            float foxMoveTime = local.GetComponent<PlayerFoxMove>()?.NetworkTime ?? 0f;
            ToolType workingTool = PlayerToolWorkAnimation.ReadLocalTool(local);
            // Clamped to 0.1..10 so a bad multiplier never reaches the wire; 0 is reserved to mean
            // no tool is in use.
            float workSpeed = workingTool != ToolType.None
                ? Mathf.Clamp(local.GetComponent<Resource.ResourceGatherer>().GatherSpeedMultiplier, 0.1f, 10f)
                : 0f;
            // A changed flag is a rest announcement even though nothing moved, so
            // remotes stop predicting movement on their 50 ms decoder.
            bool flagsChanged = landed || (sentOnce
                && (emoting != lastSentEmoting
                    || grounded != lastSentGrounded
                    || workingTool != lastSentWorkingTool
                    || workSpeed != lastSentWorkSpeed
                    || workingTool != ToolType.None));
            // Fox movement keeps announcing while active and for one extra send after it returns
            // to zero, so remotes see it end.
            flagsChanged |= foxMoveTime > 0f || lastSentFoxMoveTime > 0f;
            lastSentFoxMoveTime = foxMoveTime;
            // Push intent is only motion-source intent: do not wake decode for
            // a normal idle local in a platform-less field.
            var movement = local.GetComponent<PlayerMovement>();
            Vector2 moveIntent = movement != null ? movement.PushIntent : Vector2.zero;
            // Any held push (squared length over 0.001) or a change of intent (squared delta over
            // 0.0001) wakes a send; a zero intent that stays zero does not.
            flagsChanged |= moveIntent.sqrMagnitude > 0.001f
                || (moveIntent - lastPushIntent).sqrMagnitude > 0.0001f;
            // While riding a platform the standalone dedicated
            // server cannot reproduce its transform (there is no shared physics
            // tick with Unity), so keep announcing on every interval.
            flagsChanged |= movement != null && movement.RidingPlatform != null;

            SendKind decision = Decide(sentOnce, position, lastSentPosition, yaw, lastSentYaw, lastSentVelocity, flagsChanged);
            if (decision == SendKind.None && !controlledStep)
            {
                return;
            }

            Vector3 velocity = Vector3.zero;
            // Velocity is only derived for Moving after a prior sample; Rest and first packets
            // send zero so remotes stop extrapolating.
            if (decision == SendKind.Moving && sentOnce)
            {
                // Example: moved 0.2 m in 0.05 s gives 4 m/s; the 0.0001 s floor avoids dividing
                // by a near-zero interval.
                float dt = now - lastSentAt;
                if (dt > 0.0001f)
                {
                    velocity = (position - lastSentPosition) / dt;
                }
            }

            sequence++;
            client.Send(new Envelope
            {
                PlayerTransform = new PlayerTransform
                {
                    X = position.x,
                    Y = position.y,
                    Z = position.z,
                    Yaw = yaw,
                    Vx = velocity.x,
                    Vy = velocity.y,
                    Vz = velocity.z,
                    Sequence = sequence,
                    Emoting = emoting,
                    Grounded = grounded,
                    WorkingTool = (int)workingTool,
                    WorkSpeed = workSpeed,
                    FoxMoveTime = foxMoveTime,
                    FoxAirborne = movement != null && movement.IsFoxInvulnerable,
                    MoveIntentX = moveIntent.x,
                    MoveIntentZ = moveIntent.y,
                },
            });
            SentCount++;
            sentOnce = true;
            lastSentAt = now;
            lastSentPosition = position;
            lastSentYaw = yaw;
            lastSentVelocity = velocity;
            lastPushIntent = moveIntent;
            lastSentEmoting = emoting;
            lastSentGrounded = grounded;
            lastSentWorkingTool = workingTool;
            lastSentWorkSpeed = workSpeed;
            // Reschedule only after an actual send; returning early earlier leaves the old
            // deadline, so the next eligible frame sends.
            nextSendAt = NextSendAt(now, nextSendAt, landed);
        }

        /// <summary>
        /// While executed the inert corpse carries its own server-owned transform:
        /// it must not send local positions (the server ignores them anyway), and
        /// it must accept a remote player's transform broadcasts so other clients
        /// keep the corpse where the arc ended instead of freezing at the last
        /// point Lose delivered.
        /// </summary>
        private static bool IsExecuted(GameObject player)
        {
            var state = player != null ? player.GetComponent<PlayerExecutionState>() : null;
            return state != null && state.IsExecuted;
        }

        public void OnCorrection(PlayerPositionCorrection correction)
        {
            // Stale or foreign corrections are dropped: wrong client, old scene generation, a
            // repeated or older id, or a different run or attempt.
            if (correction == null
                || correction.ClientId != client.LocalClientId
                || correction.SceneGeneration != client.SceneGeneration
                || correction.CorrectionId <= lastCorrectionId
                || correction.Context == null
                || correction.Context.RunId != client.Advance.Session.RunId
                || correction.Context.AttemptId != client.Advance.Session.AttemptId) return;
            if (!client.Players.TryGetSpawned(client.LocalClientId, out GameObject local)
                || IsExecuted(local)) return;
            // The id is only recorded when the correction was applied, so a failed apply lets a
            // later copy with the same id still be accepted.
            if (!PositionCorrection.Apply(local, new Vector3(correction.X, correction.Y, correction.Z), correction.Yaw)) return;
            lastCorrectionId = correction.CorrectionId;
            // Clearing sentOnce and the deadline forces an immediate Moving report from the
            // corrected position, with no velocity computed across the jump.
            sentOnce = false;
            lastSentVelocity = Vector3.zero;
            nextSendAt = 0f;
        }

        /// <summary>
        /// Remote (and own-echo) transforms become interpolation samples on the shared
        /// simulation timeline. The single lerp in PlayerView consumes them, so a remote
        /// avatar can never drift to its own pace.
        /// </summary>
        public void OnTransforms(PlayerTransforms batch)
        {
            if (batch == null)
            {
                return;
            }

            foreach (var transform in batch.Transforms)
            {
                if (!client.Players.TryGetSpawned(transform.ClientId, out GameObject go))
                {
                    continue;
                }

                // Own-echo is skipped while the local controller drives the avatar;
                // once executed, the local corpse follows the server's broadcasts.
                if (transform.ClientId == client.LocalClientId && !IsExecuted(go))
                {
                    continue;
                }

                var nudge = go.GetComponent<PlayerNudge>();
                if (nudge != null)
                {
                    // Push intent is applied before the executed check, so it reaches every
                    // spawned avatar whose transform is not skipped.
                    nudge.ApplyRemote(new Vector2(transform.MoveIntentX, transform.MoveIntentZ));
                }

                // A server release without joints still arrives as flags and must
                // finalize even if the sampled transform batch is suppressed or
                // arrives after the corpse clock runs dry.
                var executed = go.GetComponent<PlayerExecutionState>();
                if (executed != null && executed.IsExecuted)
                {
                    var outcome = new Vector3(transform.X, transform.Y, transform.Z);
                    executed.ApplyReplicatedReleasePosition(outcome);
                    ReceivedCount++;
                    continue;
                }

                var interp = go.GetComponent<RemoteTransformInterpolator>();
                if (interp == null)
                {
                    // The interpolator is added lazily on the first sample and reads server time
                    // through the client's clock, so all remotes share one timeline.
                    interp = go.AddComponent<RemoteTransformInterpolator>();
                    interp.Configure(() => SimulationTime.Server(client.Clock.ToServerTime(Time.realtimeSinceStartup)), true);
                }

                interp.Push(
                    transform.ServerTimeSeconds,
                    new Vector3(transform.X, transform.Y, transform.Z),
                    transform.Yaw,
                    new Vector3(transform.Vx, transform.Vy, transform.Vz),
                    transform.Sequence,
                    transform.Emoting,
                    transform.Grounded,
                    transform.WorkingTool,
                    transform.WorkSpeed,
                    transform.FoxMoveTime);
                ReceivedCount++;
            }
        }
    }
}
