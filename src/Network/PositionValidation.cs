/*
 * Checks whether a player-reported position is plausible against tunable rules read once from a
 * JSON resource. PositionValidation keeps per-player state: the last approved position and time,
 * an anchor height for an absolute climb cap, a recovery position, and a grace window after a
 * server relocation. Check only reads that state; Accept and Relocate change it, so a caller
 * checks a position first and accepts it if it passes. LanPositionSupport probes physics under a
 * character's feet to produce the LandingSupport value that Check and Accept take, and
 * PositionCorrection moves a player's body to a corrected pose.
 */
using System;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>위치 검증 규칙. Resources의 JSON에서 한 번 읽어 공유한다.</summary>
    [Serializable]
    public sealed class PositionValidationRules
    {
        /// <summary>
        /// Filled by JsonUtility by field name. gravity must be negative, or the square root in
        /// Check gets a negative argument and its rise limit becomes NaN.
        /// </summary>
        public float jumpHeight, gravity, maxHorizontalSpeed, maxGapSeconds;
        public float horizontalSlack, verticalSlack, ascentSlack, slopeRisePerMeter, landingTolerance;
        public float feetOffset, supportRadius, supportTolerance, platformRadius, platformRise;
        public float boundaryMargin, correctionIntervalSeconds, relocationGraceSeconds, relocationRadius;
        public float minimumWorldY;
        public float recoveryFootHeight;
        public Vector3[] maintenanceSpawns;

        /// <summary>
        /// Loaded on first access and then kept for the life of the process; later changes to the
        /// asset are not re-read.
        /// </summary>
        static PositionValidationRules cached;

        public static PositionValidationRules Shared
        {
            get
            {
                if (cached is null)
                {
                    var asset = Resources.Load<TextAsset>("StageData/position-validation");
                    // Throws on every access until the asset exists, because the cache stays null.
                    if (asset == null) throw new InvalidOperationException("Missing position-validation.json");
                    cached = JsonUtility.FromJson<PositionValidationRules>(asset.text);
                }
                return cached;
            }
        }
    }

    /// <summary>
    /// Reports a landing exactly once per air-to-ground transition. The first observation never
    /// counts: the sequence false, true returns false, then true.
    /// </summary>
    public sealed class LandingReportTracker
    {
        bool observed, wasGrounded;

        public bool Observe(bool grounded)
        {
            bool landed = observed && !wasGrounded && grounded;
            observed = true;
            wasGrounded = grounded;
            return landed;
        }

        /// <summary>
        /// The chained assignment clears both flags, so the next Observe again cannot report a
        /// landing.
        /// </summary>
        public void Reset() => observed = wasGrounded = false;
    }

    public sealed class PositionValidation
    {
        /// <summary>
        /// Reference height for the absolute climb cap. Accept moves it only on descents, supported
        /// landings, trusted platform landings or relocations, so rises accepted while airborne add
        /// up against it.
        /// </summary>
        Vector3 anchor;
        /// <summary>
        /// Negative infinity means no grace window is open.
        /// </summary>
        double relocationUntil = double.NegativeInfinity;

        public Vector3 Approved { get; private set; }
        public double ApprovedAt { get; private set; }
        public bool HasApproved { get; private set; }
        public Vector3 RecoveryPosition { get; private set; }
        public Vector3 Anchor => anchor;

        public void Relocate(Vector3 position, double now)
        {
            var rules = PositionValidationRules.Shared;
            // Non-finite times, non-finite positions and positions below the world floor are
            // ignored without any error.
            if (!Finite(position) || !double.IsFinite(now) || position.y < rules.minimumWorldY) return;
            Approved = anchor = position;
            RecoveryPosition = position;
            ApprovedAt = now;
            HasApproved = true;
            // For this long after a relocation, positions near the new spot pass in Check
            // regardless of speed or rise.
            relocationUntil = now + rules.relocationGraceSeconds;
        }

        public PositionRejection Check(Vector3 position, double now, StageLayoutData layout, bool platform = false,
            bool grounded = false, LandingSupport landing = LandingSupport.Unsupported)
        {
            if (!Finite(position) || !double.IsFinite(now)) return PositionRejection.NonFinite;
            var map = CheckMap(position, layout, platform);
            // Until a position has been approved, only the map checks apply.
            if (map != PositionRejection.None || !HasApproved) return map;

            var rules = PositionValidationRules.Shared;
            float distance = Horizontal(position - Approved);
            // 재배치 유예 시간 안에 그 자리 둘레라면 그대로 받는다.
            if (now <= relocationUntil && distance <= rules.relocationRadius && Mathf.Abs(position.y - Approved.y) <= rules.relocationRadius) return PositionRejection.None;
            // Elapsed time is clamped to between 0 and maxGapSeconds. With example values of speed
            // 8, elapsed 0.5 and slack 1, up to 5 units of horizontal travel pass; a long silence
            // cannot earn unlimited distance.
            float elapsed = (float)Math.Clamp(now - ApprovedAt, 0, rules.maxGapSeconds);
            if (distance > rules.maxHorizontalSpeed * elapsed + rules.horizontalSlack)
                return PositionRejection.HorizontalSpeed;
            // Descending is never rejected here; only rises are limited.
            if (position.y > Approved.y)
            {
                // The platform bonus applies only while the absolute height is at most
                // platformRise + 1.5 + jumpHeight + ascentSlack.
                float platformAllowance = platform && position.y <= rules.platformRise + 1.5f + rules.jumpHeight + rules.ascentSlack ? rules.platformRise : 0f;
                // The launch speed of a jump that peaks at jumpHeight. With example values gravity
                // -20 and jumpHeight 1.6 it is sqrt(64) = 8 per second, multiplied by elapsed to
                // bound the rise.
                float jumpCeiling = Mathf.Sqrt(-2f * rules.gravity * rules.jumpHeight);
                bool supportedClimb = landing == LandingSupport.Supported;
                // A rise proportional to horizontal distance is allowed when the feet are
                // supported, or when the player claims grounded and support could not be checked.
                float slopeAllowance = supportedClimb || (grounded && landing == LandingSupport.Unknown)
                    ? distance * rules.slopeRisePerMeter : 0f;
                // Rejects if the rise from the last approved position beats the rate bound, or,
                // unless support is Supported or Unknown, if the height above the anchor exceeds
                // one jump plus slack.
                if (position.y - Approved.y > jumpCeiling * elapsed + rules.verticalSlack + slopeAllowance + platformAllowance
                    || (!supportedClimb && landing != LandingSupport.Unknown && position.y - anchor.y > rules.jumpHeight + rules.ascentSlack + platformAllowance))
                    return PositionRejection.VerticalRise;
            }
            return PositionRejection.None;
        }

        public void Accept(Vector3 position, double now, bool grounded, bool platform = false,
            LandingSupport landing = LandingSupport.Unsupported)
        {
            var rules = PositionValidationRules.Shared;
            if (!Finite(position) || !double.IsFinite(now) || position.y < rules.minimumWorldY) return;
            // The recovery position follows only the first approved position and supported
            // landings, so it stays on solid ground.
            if (!HasApproved || landing == LandingSupport.Supported) RecoveryPosition = position;
            bool trustedPlatformLanding = platform && grounded && position.y <= rules.platformRise + 1.5f;
            bool trustedAuthorityPose = now <= relocationUntil && Horizontal(position - Approved) <= rules.relocationRadius && Mathf.Abs(position.y - Approved.y) <= rules.relocationRadius;
            if (!HasApproved || position.y < anchor.y || landing == LandingSupport.Supported || trustedPlatformLanding || trustedAuthorityPose) anchor = position;
            Approved = position;
            ApprovedAt = now;
            HasApproved = true;
            // Any accepted position ends a relocation grace window early.
            relocationUntil = double.NegativeInfinity;
        }

        public static PositionRejection CheckMap(Vector3 position, StageLayoutData layout, bool platform)
        {
            var result = CheckMap(position, layout);
            // The platform exemption only overrides OutsideMap and only near platform height;
            // other rejections stand.
            return result == PositionRejection.OutsideMap && platform
                && position.y <= PositionValidationRules.Shared.platformRise + 1.5f ? PositionRejection.None : result;
        }

        public static PositionRejection CheckMap(Vector3 position, StageLayoutData layout)
        {
            if (!Finite(position)) return PositionRejection.NonFinite;
            if (position.y < PositionValidationRules.Shared.minimumWorldY) return PositionRejection.BelowWorld;
            if (layout == null) return PositionRejection.None;
            float margin = PositionValidationRules.Shared.boundaryMargin;
            // Cells are 2 units wide, so x is valid from -margin to GridSize.x*2+margin, and z
            // spans rows OriginY through OriginY+GridSize.y.
            float cell = 2f;
            if (position.x < -margin || position.x > layout.GridSize.x * cell + margin
                || position.z < layout.OriginY * cell - margin || position.z > (layout.OriginY + layout.GridSize.y) * cell + margin)
                return PositionRejection.OutsideMap;
            var horizontalCell = RoadGrid.WorldToCell(position);
            foreach (var mountain in layout.MountainCells)
            {
                if (horizontalCell != mountain) continue;
                float supportRadius = margin + PositionValidationRules.Shared.supportRadius;
                float minX = horizontalCell.x * cell, minZ = horizontalCell.y * cell;
                // Only the cell's interior, shrunk by margin plus supportRadius on each side, is
                // rejected. With a 2-unit cell and 0.5 of shrink, 0.5 to 1.5 is blocked and the
                // edges stay allowed.
                if (position.x > minX + supportRadius && position.x < minX + cell - supportRadius
                    && position.z > minZ + supportRadius && position.z < minZ + cell - supportRadius)
                    return PositionRejection.Mountain;
            }
            return PositionRejection.None;
        }

        public static bool Finite(Vector3 p) => float.IsFinite(p.x) && float.IsFinite(p.y) && float.IsFinite(p.z);
        /// <summary>
        /// Ignores height, so vertical motion never counts toward horizontal speed.
        /// </summary>
        static float Horizontal(Vector3 p) => new Vector2(p.x, p.z).magnitude;
    }

    public static class LanPositionSupport
    {
        /// <summary>
        /// Eight unit directions at 45-degree steps, scaled by the body radius to ring the feet
        /// with rays.
        /// </summary>
        static readonly Vector2[] Footprint =
        {
            new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1),
            new Vector2(.7071068f, .7071068f), new Vector2(-.7071068f, .7071068f),
            new Vector2(.7071068f, -.7071068f), new Vector2(-.7071068f, -.7071068f)
        };

        public static LandingSupport Query(CharacterController controller, Vector3 position, bool authoritativeOwner = false)
        {
            // Without a controller, support cannot be checked, so the result is Unknown rather
            // than Unsupported.
            if (controller == null) return LandingSupport.Unknown;
            if (!PositionValidation.Finite(position)) return LandingSupport.Unsupported;
            // Shortcut for the owning side: a grounded, active controller whose transform is
            // within 0.001 of the position is trusted without casting.
            if (authoritativeOwner && controller.enabled && controller.gameObject.activeInHierarchy && controller.isGrounded
                && (position - controller.transform.position).sqrMagnitude < .000001f) return LandingSupport.Supported;
            var rules = PositionValidationRules.Shared;
            var tr = controller.transform;
            var s = tr.lossyScale;
            // The widest horizontal scale sets the radius, so a stretched body is probed by its
            // larger side.
            float radius = controller.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
            // World-space bottom of the capsule: the position plus the scaled center offset, minus
            // half the scaled height.
            float feetY = position.y + tr.TransformVector(controller.center).y - controller.height * Mathf.Abs(s.y) * .5f;
            var center = position + tr.TransformVector(controller.center);
            // The sphere starts with its bottom one tolerance above the feet, so a 2×tolerance
            // cast reaches one tolerance below them.
            center.y = feetY + radius + rules.supportTolerance;
            // Pushes pending transform changes into the physics scene so the casts see current
            // collider positions.
            Physics.SyncTransforms();
            // 발 높이+tolerance에서 가운데로 내려 쏘아 지지를 본다.
            var rayOrigin = center; rayOrigin.y = feetY + rules.supportTolerance;
            // Starting one tolerance above the feet and casting down twice that covers feetY ±
            // tolerance.
            foreach (var hit in Physics.RaycastAll(rayOrigin, Vector3.down, rules.supportTolerance * 2, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                if (IsSupport(hit, feetY, rules.supportTolerance)) return LandingSupport.Supported;
            // 몸통 반경의 구를 내려 본다.
            foreach (var hit in Physics.SphereCastAll(center, radius, Vector3.down, rules.supportTolerance * 2,
                Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                if (IsSupport(hit, feetY, rules.supportTolerance, radius)) return LandingSupport.Supported;
            // 몸통 가장자리 8방향에서도 내려 쏜다.
            foreach (var c in Footprint)
                foreach (var hit in Physics.RaycastAll(
                    rayOrigin + new Vector3(c.x * radius, 0, c.y * radius), Vector3.down,
                    rules.supportTolerance * 2, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                    if (IsSupport(hit, feetY, rules.supportTolerance)) return LandingSupport.Supported;
            return LandingSupport.Unsupported;
        }

        static bool IsSupport(RaycastHit hit, float feetY, float tolerance, float radius = 0)
        {
            var collider = hit.collider;
            // For sphere hits, the contact point is lowered by radius*(1-normal.y) on slopes; flat
            // ground keeps its height, and rays pass radius 0.
            float supportY = hit.point.y - radius * (1 - hit.normal.y);
            // Rejects walls and overhangs (normal.y near or below zero), hits at distance zero,
            // and any hit whose support height is more than one tolerance from the feet.
            if (collider == null || hit.normal.y <= .001f || hit.distance <= 0 || Mathf.Abs(supportY - feetY) > tolerance) return false;
            // Other characters, players and items never count as ground.
            if (collider.GetComponentInParent<CharacterController>() != null
                || collider.GetComponentInParent<Player.PlayerMovement>() != null
                || collider.GetComponentInParent<Player.NetworkPlayer>() != null
                || collider.GetComponentInParent<CallaDex.Items.Item>() != null) return false;
            // Only static colliders or kinematic bodies count; a dynamic rigidbody does not.
            var body = collider.attachedRigidbody;
            return body == null || body.isKinematic;
        }
    }

    public static class PositionCorrection
    {
        public static bool Apply(GameObject player, Vector3 position, float yaw)
        {
            // Returns false and moves nothing on non-finite input or a missing player.
            if (player == null || !PositionValidation.Finite(position) || !float.IsFinite(yaw)) return false;
            var downed = player.GetComponent<Player.PlayerExecutionState>();
            if (downed != null && downed.IsExecuted)
            {
                // 처형된 몸은 전용 경로로 옮긴다.
                downed.MoveDownedTo(position);
                return true;
            }

            var movement = player.GetComponent<Player.PlayerMovement>();
            // Returns false when a non-executed player has no PlayerMovement.
            if (movement == null) return false;
            // Transform만 옮기지 않고 이동 컴포넌트의 Teleport 경로로 옮긴다.
            movement.Teleport(position);
            // Only yaw is set; pitch and roll are reset to zero.
            player.transform.rotation = Quaternion.Euler(0, yaw, 0);
            return true;
        }
    }
}
