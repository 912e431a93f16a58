/*
 * Server-side checking of player positions that sit on top of Unity Netcode's NetworkTransform.
 * Every pose the server accepts passes through ValidateRequest, whichever way it arrives: a client
 * request, a QA pose RPC, or the host's own body in ReportPose. Rejected poses are replaced by the
 * last approved position, and the owner gets a correction RPC. Poses that fall into the void
 * trigger a throttled recovery through ServerRelocate. Owners report their pose at most once per
 * network tick unless the support state changes. ApplyCorrection uses increasing correction ids to
 * drop stale corrections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Network.Advance;
using CallaDex.QA.Runtime;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

namespace CallaDex.Network
{
    [DefaultExecutionOrder(100)]
    public sealed class ValidatedPlayerTransform : NetworkTransform
    {
        /// <summary>
        /// Holds the approved position, the anchor and the recovery position shared by
        /// ServerRelocate and ValidateRequest.
        /// </summary>
        private readonly PositionValidation validation = new PositionValidation();
        /// <summary>
        /// Counts rejections per reason over this object's lifetime; a reason's entry appears on
        /// its first rejection.
        /// </summary>
        private readonly Dictionary<PositionRejection, ulong> rejections = new Dictionary<PositionRejection, ulong>();
        private readonly LandingReportTracker landingReports = new LandingReportTracker();
        /// <summary>
        /// The next* fields are server-time deadlines that throttle reporting, remote corrections,
        /// logging and void recovery independently of each other.
        /// </summary>
        private double nextReportAt;
        private double nextCorrectionAt;
        private double nextRejectionLogAt;
        private double nextRecoveryAt;
        /// <summary>
        /// Pre-incremented before each send, so the first correction carries id 1, which is above
        /// the owner's initial appliedCorrectionId of 0.
        /// </summary>
        private ulong correctionId;
        private ulong appliedCorrectionId;
        private Vector3 lastReported;
        private Quaternion lastRotation;
        private bool reported;
        private bool applyingQaPose;
        private NetworkPlayer player;
        private CharacterController controller;
        private HostRemotePlayerPresentation hostPresentation;
        protected override bool OnIsServerAuthoritative() => true;

        public override void OnNetworkSpawn()
        {
            // Authority is set before base.OnNetworkSpawn so the base spawn logic already sees
            // server authority.
            AuthorityMode = AuthorityModes.Server;
            base.OnNetworkSpawn();
            player = GetComponent<NetworkPlayer>();
            controller = GetComponent<CharacterController>();
            if (IsServer)
            {
                // Routes every client transform request through validation, so a client can only
                // move to positions the server approves.
                OnClientRequestChange = ValidateRequest;
            }

            reported = false;
            landingReports.Reset();
            if (IsServer && !validation.HasApproved)
            {
                // Gives validation a starting approved position at the spawn point; without one,
                // below-world poses could not be recovered.
                ServerRelocate(transform.position);
            }

            if (IsServer && !IsOwner)
            {
                // Only the host builds this, and only for other players' bodies; it is disposed on
                // despawn.
                hostPresentation = new HostRemotePlayerPresentation(transform);
            }
        }

        public override void OnNetworkDespawn()
        {
            if (hostPresentation != null)
            {
                hostPresentation.Dispose();
            }

            hostPresentation = null;
            base.OnNetworkDespawn();
        }

        public void ServerRelocate(Vector3 position)
        {
            if (!IsServer || !PositionValidation.Finite(position))
            {
                return;
            }

            // Targets below the world floor are swapped for the recovery position, or dropped
            // entirely if nothing has been approved yet.
            if (position.y < PositionValidationRules.Shared.minimumWorldY)
            {
                if (!validation.HasApproved)
                {
                    return;
                }

                position = validation.RecoveryPosition;
            }

            double now = SimulationTime.Server(NetworkManager.ServerTime.Time);
            validation.Relocate(position, now);
            PositionCorrection.Apply(gameObject, position, transform.eulerAngles.y);
            if (hostPresentation != null)
            {
                hostPresentation.Snap();
            }

            PlayerFallRecovery fall = GetComponent<PlayerFallRecovery>();
            if (fall != null)
            {
                fall.MarkSafePosition(position);
            }

            // Clearing the landing tracker and the reported flag makes the next ReportPose send
            // the relocated pose rather than skipping it as unchanged.
            landingReports.Reset();
            reported = false;
        }

        public bool IsMapPositionAllowed(Vector3 position)
        {
            StageObstructionMap map = SceneObjects<StageObstructionMap>.FindAny();
            // Uses the same map check as ValidateRequest but ignores timing and grounding, so it
            // answers only whether the spot itself is allowed.
            return PositionValidation.CheckMap(position, map != null ? map.Layout : null, NearPlatform(position)) ==
                PositionRejection.None;
        }

        public override void OnUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            // A living owner on a pure client skips the base update, so replicated state never
            // overwrites the pose this client moves itself. Once the player is dead, the base runs
            // and the body follows the server.
            if (IsOwner && !IsServer && (player == null || player.IsAlive))
            {
                return;
            }

            base.OnUpdate();
            ObserveCorpsePose();
        }

        public override void OnFixedUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            if (IsOwner && !IsServer && (player == null || player.IsAlive))
            {
                return;
            }

            base.OnFixedUpdate();
            ObserveCorpsePose();
        }

        private void ObserveCorpsePose()
        {
            if (IsServer)
            {
                return;
            }

            // Clients pass the replicated pose of a downed body on to the execution state after
            // each base update.
            PlayerExecutionState state = GetComponent<PlayerExecutionState>();
            if (state != null)
            {
                state.ObserveReplicatedDownedPose();
            }
        }

        private void LateUpdate()
        {
            if (IsLocalSimulationStep)
            {
                return;
            }

            ReportPose();
            if (hostPresentation != null)
            {
                hostPresentation.Tick(IsSpawned && IsServer && !IsOwner && SimulationTime.Advancing);
            }
        }

        private bool IsLocalSimulationStep =>
            IsOwner && SimulationTime.Paused && SimulationTime.Advancing;

        /// <summary>
        /// Only a living owner reports. The host validates its own pose here because no client
        /// request passes through OnClientRequestChange for it.
        /// </summary>
        private void ReportPose()
        {
            if (!IsSpawned || !IsOwner || (player != null && !player.IsAlive))
            {
                return;
            }

            if (QaGameplayGate.Blocked(NetworkManager) && !IsLocalSimulationStep)
            {
                return;
            }

            // Observe returns true on a grounded change worth reporting immediately, bypassing
            // both the tick throttle and the unchanged-pose check.
            bool supportEdge = landingReports.Observe(
                controller != null && controller.isGrounded);
            double now = SimulationTime.Server(NetworkManager.ServerTime.Time);
            Vector3 position = transform.position;
            Quaternion rotation = transform.rotation;
            if (IsServer)
            {
                (Vector3 accepted, Quaternion acceptedRotation, _) =
                    ValidateRequest(position, rotation, transform.localScale);
                position = accepted;
                rotation = acceptedRotation;
            }

            if (!IsLocalSimulationStep && !supportEdge && now < nextReportAt)
            {
                return;
            }

            // Clamps sends to one per network tick edge; see NextReportAt.
            nextReportAt = NextReportAt(now, NetworkManager.NetworkConfig.TickRate);
            // An unchanged pose is skipped: movement under 0.001 units (squared 0.000001) and
            // rotation under 0.1 degrees.
            if (!IsLocalSimulationStep && !supportEdge && reported &&
                (position - lastReported).sqrMagnitude < 0.000001f &&
                Quaternion.Angle(rotation, lastRotation) < 0.1f)
            {
                return;
            }

            // QA clients send their pose by RPC together with gate epoch, movement revision and
            // life token, so the server can drop poses from a previous round or life.
            if (RuntimeLaunch.IsQa && !IsServer)
            {
                if (!TryQaMovementLife(out ulong life))
                {
                    return;
                }

                SubmitQaPoseRpc(
                    position, rotation, QaGameplayGate.Epoch(NetworkManager), player.MovementRevision, life);
            }
            else
            {
                SetState(position, rotation, transform.localScale, true);
            }

            lastReported = position;
            lastRotation = rotation;
            reported = true;
        }

        public static double NextReportAt(double now, uint tickRate)
        {
            // A tick rate of 0 is treated as 1. Example: now 1.03 s at 30 Hz gives 30.9, floored
            // to 30, so the next report is at 31/30 ≈ 1.0333 s. The 1e-7 nudge keeps an exact edge
            // such as 1.0 s, computed as 29.99999999, on tick 30 rather than 29.
            double rate = Math.Max(1u, tickRate);
            double floorEdge = Math.Floor(now * rate + 0.0000001d);
            return (floorEdge + 1d) / rate;
        }

        private (Vector3 Position, Quaternion Rotation, Vector3 Scale) ValidateRequest(
            Vector3 position, Quaternion rotation, Vector3 scale)
        {
            // In QA runs, requests that did not arrive through SubmitQaPoseRpc are answered with
            // the approved position for non-owned bodies. The same happens for any body while the
            // gate is blocked, so only the QA RPC path can move players.
            if (RuntimeLaunch.IsQa && ((QaGameplayGate.Blocked(NetworkManager) &&
                    !IsLocalSimulationStep && !applyingQaPose) || (!IsOwner && !applyingQaPose)))
            {
                return (validation.HasApproved ? validation.Approved : transform.position,
                    transform.rotation, transform.localScale);
            }

            NetworkTime serverTime = NetworkManager.ServerTime;
            double now = SimulationTime.Server(serverTime.Time);
            if (player != null && !player.IsAlive)
            {
                // Dead bodies bypass validation and keep their current transform, leaving corpse
                // motion unchecked and unapproved.
                return (transform.position, transform.rotation, transform.localScale);
            }

            StageObstructionMap map = SceneObjects<StageObstructionMap>.FindAny();
            StageLayoutData layout = map != null ? map.Layout : null;
            bool atPlatform = NearPlatform(position);
            // The host reads its own controller; for remote bodies it relies on the grounded flag
            // the player object reports.
            bool grounded = IsOwner
                ? controller != null && controller.isGrounded
                : player != null && player.PositionGrounded;
            LandingSupport landing = LanPositionSupport.Query(controller, position, IsServer && IsOwner);
            /*
             * Without an encoded stage map the floor is unknown rather than absent.
             */
            if (layout == null && landing == LandingSupport.Unsupported)
            {
                landing = LandingSupport.Unknown;
            }

            PositionRejection rejected = validation.Check(position, now, layout, atPlatform, grounded, landing);

            // A non-finite rotation overrides whatever Check decided, so even a valid position
            // with a NaN rotation is rejected.
            if (!float.IsFinite(rotation.x) || !float.IsFinite(rotation.y) ||
                !float.IsFinite(rotation.z) || !float.IsFinite(rotation.w))
            {
                rejected = PositionRejection.NonFinite;
            }

            PositionValidationRules rules = PositionValidationRules.Shared;
            // Counts as falling into the void when the feet are below the recovery height and the
            // landing query did not confirm support, even though Check accepted the position.
            bool fellIntoVoid = position.y - rules.feetOffset < rules.recoveryFootHeight &&
                                landing != LandingSupport.Supported;
            if (validation.HasApproved &&
                (rejected == PositionRejection.BelowWorld ||
                 rejected == PositionRejection.None && fellIntoVoid ||
                 validation.Approved.y < rules.minimumWorldY ||
                 validation.Anchor.y < rules.minimumWorldY))
            {
                // Recovery runs once per correction interval; calls in between still return the
                // approved position without relocating again.
                if (now >= nextRecoveryAt)
                {
                    nextRecoveryAt = now + rules.correctionIntervalSeconds;
                    /*
                     * Correct both sides toward a validated position even when
                     * this body is the server's own and never reads a pose from
                     * the wire.
                     */
                    Vector3 recovery = validation.RecoveryPosition;
                    ServerRelocate(recovery);
                    // Accepted as grounded and supported, off any platform, so the recovery point
                    // becomes the new baseline for later checks.
                    validation.Accept(recovery, now, true, false, LandingSupport.Supported);
                    // The owner needs no RPC: ServerRelocate already moved the host's own object
                    // directly.
                    if (!IsOwner)
                    {
                        if (RuntimeLaunch.IsQa)
                        {
                            if (TryQaMovementLife(out ulong qaLife))
                            {
                                CorrectQaPositionRpc(
                                    recovery, transform.eulerAngles.y, ++correctionId,
                                    QaGameplayGate.Epoch(NetworkManager), player.MovementRevision, qaLife);
                            }
                        }
                        else
                        {
                            CorrectPositionRpc(recovery, transform.eulerAngles.y, ++correctionId);
                        }
                    }
                }

                return (validation.Approved, transform.rotation, transform.localScale);
            }

            if (rejected != PositionRejection.None)
            {
                rejections.TryGetValue(rejected, out ulong count);
                rejections[rejected] = ++count;
                if (IsOwner)
                {
                    // The host's own body is snapped back locally on every rejection with no
                    // throttle, since no message is involved.
                    PositionCorrection.Apply(gameObject, validation.Approved, transform.eulerAngles.y);
                }
                else if (now >= nextCorrectionAt)
                {
                    nextCorrectionAt = now + PositionValidationRules.Shared.correctionIntervalSeconds;
                    if (RuntimeLaunch.IsQa)
                    {
                        if (TryQaMovementLife(out ulong qaLife))
                        {
                            CorrectQaPositionRpc(
                                validation.Approved, transform.eulerAngles.y, ++correctionId,
                                QaGameplayGate.Epoch(NetworkManager), player.MovementRevision, qaLife);
                        }
                    }
                    else
                    {
                        CorrectPositionRpc(validation.Approved, transform.eulerAngles.y, ++correctionId);
                    }
                }

                return (validation.Approved, transform.rotation, transform.localScale);
            }

            // Only an unrejected, non-recovery pose updates the approved state.
            validation.Accept(position, now, grounded, atPlatform, landing);
            return (position, rotation, transform.localScale);
        }

        [Rpc(SendTo.Server)]
        private void SubmitQaPoseRpc(
            Vector3 position, Quaternion rotation, ulong qaEpoch, int movementRevision, ulong lifeToken)
        {
            if (!AcceptQaMovement(qaEpoch, movementRevision, lifeToken))
            {
                return;
            }

            // The flag lets ValidateRequest distinguish this path from plain client requests and
            // is cleared in finally even if validation throws.
            applyingQaPose = true;
            try
            {
                var accepted = ValidateRequest(position, rotation, transform.localScale);
                SetState(accepted.Position, accepted.Rotation, accepted.Scale, true);
            }
            finally
            {
                applyingQaPose = false;
            }
        }

        /// <summary>
        /// True when the position is within platformRadius of the carriage or of any active cart.
        /// </summary>
        private static bool NearPlatform(Vector3 position)
        {
            float radius = PositionValidationRules.Shared.platformRadius;
            KingCarriage carriage = SceneObjects<KingCarriage>.FindAny();
            if (carriage != null && Near(position, carriage.transform.position, radius))
            {
                return true;
            }

            foreach (CartTrainFollower cart in SceneObjects<CartTrainFollower>.Active)
            {
                if (Near(position, cart.transform.position, radius))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool Near(Vector3 a, Vector3 b, float radius)
        {
            // Compares only x and z, so height is ignored. Example: radius 2 and offset (1, 5, 1)
            // gives 1 + 1 = 2 ≤ 4, which counts as near.
            var delta = new Vector2(a.x - b.x, a.z - b.z);
            return delta.sqrMagnitude <= radius * radius;
        }

        private bool AcceptQaMovement(ulong epoch, int movementRevision, ulong lifeToken, bool state = false)
        {
            // The state flag picks AcceptState for server-to-owner corrections and Accept for
            // owner-to-server poses. Epoch, movement revision and life token must all match the
            // receiver's current values.
            if (RuntimeLaunch.IsQa &&
                (state
                    ? QaGameplayGate.AcceptState(NetworkManager, epoch)
                    : QaGameplayGate.Accept(NetworkManager, epoch, false)) &&
                player != null && player.IsAlive && player.MovementRevision == movementRevision &&
                TryQaMovementLife(out ulong life))
            {
                return life == lifeToken;
            }

            return false;
        }

        private bool TryQaMovementLife(out ulong life)
        {
            life = 0;
            if (player == null || !player.IsAlive)
            {
                return false;
            }

            // When the sprint query succeeds with its second output false, life is the first
            // output plus one, widened to ulong so it cannot wrap: 4294967295 becomes 4294967296.
            if (player.TrySprintChargeLife(out uint lowerBasePart, out bool macroSpacePart) &&
                !macroSpacePart)
            {
                life = unchecked(lowerBasePart + 1ul);
                return true;
            }

            // With no link found, a run counts as active and this fails. Otherwise, life stays 0
            // and succeeds only while a spawned SessionDirector is in the waiting room.
            if ((NgoAdvanceLink.For(NetworkManager)?.Session.IsRunActive ?? true) ||
                NetworkManager.SpawnManager == null)
            {
                return false;
            }

            foreach (NetworkObject candidate in NetworkManager.SpawnManager.SpawnedObjects.Values)
            {
                if (candidate.TryGetComponent(out SessionDirector director) &&
                    director.CurrentPhase == RoomPhase.WaitingRoom)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calls compile away unless UNITY_EDITOR or DEVELOPMENT_BUILD is defined. Output is
        /// throttled to one line per correction interval.
        /// </summary>
        [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        private void LogRejected(
            PositionRejection reason, ulong count, Vector3 position, bool grounded, LandingSupport landing,
            double now)
        {
            if (now < nextRejectionLogAt)
            {
                return;
            }

            nextRejectionLogAt = now + PositionValidationRules.Shared.correctionIntervalSeconds;
            Vector3 approved = validation.Approved;
            Vector3 anchor = validation.Anchor;
            UnityEngine.Debug.Log(FormattableString.Invariant(
                $"Position rejected: client={OwnerClientId} reason={reason} count={count} pos=({position.x:F3},{position.y:F3},{position.z:F3}) approved=({approved.x:F3},{approved.y:F3},{approved.z:F3}) anchor=({anchor.x:F3},{anchor.y:F3},{anchor.z:F3}) grounded={grounded} support={landing} elapsed={now - validation.ApprovedAt:F4}"), this);
        }

        [Rpc(SendTo.Owner, InvokePermission = RpcInvokePermission.Server)]
        private void CorrectPositionRpc(Vector3 position, float yaw, ulong id)
        {
            // Ignored in QA runs, where only CorrectQaPositionRpc with its epoch and life checks
            // may move the owner.
            if (!RuntimeLaunch.IsQa)
            {
                ApplyCorrection(position, yaw, id);
            }
        }

        [Rpc(SendTo.Owner, InvokePermission = RpcInvokePermission.Server)]
        private void CorrectQaPositionRpc(Vector3 position, float yaw, ulong id, ulong epoch,
            int movementRevision, ulong lifeToken)
        {
            if (!AcceptQaMovement(epoch, movementRevision, lifeToken, state: true))
            {
                return;
            }

            ApplyCorrection(position, yaw, id);
        }

        private void ApplyCorrection(Vector3 position, float yaw, ulong id)
        {
            // Drops duplicate or out-of-order corrections. A correction that fails to apply leaves
            // the id unrecorded, so a later correction can still apply.
            if (id <= appliedCorrectionId)
            {
                return;
            }

            PlayerExecutionState execution = GetComponent<PlayerExecutionState>();
            if (execution != null && execution.IsExecuted)
            {
                return;
            }

            if (PositionCorrection.Apply(gameObject, position, yaw))
            {
                appliedCorrectionId = id;
                reported = false;
                // Zeroing the deadline and the reported flag makes the next LateUpdate report the
                // corrected pose immediately.
                nextReportAt = 0d;
            }
        }
    }
}
