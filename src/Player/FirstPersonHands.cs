/*
 * Draws a first-person arm mesh under cameraMount and poses it once per frame in camera space.
 * OnEnable caches the player's gatherer, attack input, carry and installer components and
 * subscribes to their events; the handlers start, pause or reset the shared swing. ApplyPlacement
 * hides the arm unless the owner is in first person and alive. Otherwise it builds the arm and rig
 * through EnsureArm, advances bob, breathing, look lag and swing in AdvanceMotion, poses the rig,
 * and then Place derives position, rotation and scale from the viewport, field of view and wall
 * distance. placementFrame makes repeated calls in one frame compute only once.
 */
using CallaDex.Cosmetics;
using CallaDex.Resource;
using System;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>1인칭으로 도는 팔. 시야 맨 아래에 떠 있는 주먹이다.
    ///
    /// <para><b>팔 형태는 카메라의 자식에 물리지 않는다.</b> 카메라가 매 프레임 자세를 베껴 가는
    /// <c>cameraMount</c> 아래에 두고, 매 프레임 스스로 자세를 잡는다.</para>
    /// </summary>
    [DefaultExecutionOrder(100)]
    public sealed class FirstPersonHands : MonoBehaviour
    {
        [Header("연결")]
        [Tooltip("1인칭인지 물어볼 대상. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerLook look;
        [Tooltip("팔을 매달 곳. 카메라가 매 프레임 이 자세를 베껴 가므로 카메라 공간과 같다.")]
        [SerializeField] private Transform cameraMount;
        /// <summary>
        /// Looked up by the character's skin mesh in TryResolveEntry, which supplies the hand mesh,
        /// its joints and an optional second-submesh material.
        /// </summary>
        [Tooltip("종족 캐릭터 메시별 팔 메시 대응표. 이것만 꽂아 두면 종족은 런타임에 가른다.")]
        [SerializeField] private FirstPersonHandCatalog catalog;
        /// <summary>
        /// Overrides ResolveMesh, but the arm still only shows when this mesh equals the catalog
        /// entry's HandMesh, because EnsureArm otherwise clears resolvedMesh.
        /// </summary>
        [Tooltip("대응표를 거치지 않고 쓸 팔 메시. 보통 비워 둔다 - 한 종족만 시험할 때 쓴다.")]
        [SerializeField] private Mesh handMesh;
        /// <summary>
        /// Goes on submesh 0. Submesh 1 takes catalog.PawMaterial when that is set.
        /// </summary>
        [Tooltip("비우면 캐릭터 스킨의 머티리얼을 그대로 쓴다 - 종족이 바뀌면 손 색도 따라온다.")]
        [SerializeField] private Material handMaterial;
        /// <summary>
        /// Filled in and kept by ResolveMaterialSource the first time a skin is found.
        /// </summary>
        [Tooltip("머티리얼을 가져올 캐릭터 스킨. 비우면 아바타 아래에서 찾는다.")]
        [SerializeField] private SkinnedMeshRenderer materialSource;

        /// <summary>메시는 척골 끝(손목)에서 주먹까지이므로 잰 길이의 대부분이 손이다.
        /// 앞팔을 얼마나 병행으로 둘지는 이 비율로 정한다.</summary>
        private const float PawAlongArm = 0.85f;

        /// <summary>
        /// Applied about armDirection in Place, after the mesh's up axis has been turned onto that
        /// direction.
        /// </summary>
        [Tooltip("팔 축을 중심으로 비트는 각도(도). 손등이 보이게 맞춘다.")]
        [SerializeField] private float twist;

        /// <summary>
        /// Created lazily by EnsureArm as a child of cameraMount. OnDestroy destroys it.
        /// </summary>
        private Transform arm;
        /// <summary>
        /// Set to the rig's wrist joint whenever a rig is built. It is returned by
        /// TryGetHandAnchor.
        /// </summary>
        private Transform handAnchor;
        /// <summary>
        /// True only when the catalog entry matches the resolved mesh and has at least two joints.
        /// </summary>
        private bool hasHandPose;
        /// <summary>
        /// Null whenever no hand pose is available. ApplyPlacement then keeps the renderer off.
        /// </summary>
        private Mesh resolvedMesh;

        /// <summary>
        /// Falls back to this object's rotation when no mount is assigned.
        /// </summary>
        public Quaternion ViewRotation => cameraMount != null ? cameraMount.rotation : transform.rotation;
        private CharacterController controller;
        private ResourceGatherer gatherer;
        private CallaDex.Combat.PlayerAttackInput attack;
        private CallaDex.Combat.BowPosePresenter bowPresentation;
        private CallaDex.Stage.RoadInstaller roadInstaller;
        private CallaDex.Stage.BridgeInstaller bridgeInstaller;
        private PlayerExecutionState executionState;
        private PlayerCarry carry;
        private PlayerLootCarry loot;
        private PlayerRoadTileCarry roadTileCarry;
        private HandSocket toolSocket;
        private HeldToolVisual heldToolVisual;
        private FirstPersonHandRig rig;
        /// <summary>
        /// The previous frame's mount rotation. AdvanceMotion turns the change into look lag, and
        /// hasLastLook false gives a zero target on the first frame after a reset.
        /// </summary>
        private Quaternion lastMountRotation;
        private Vector2 lookLag;
        private bool hasLastLook;
        private float breathingPhase;

        /// <summary>
        /// Walk cycle in radians, wrapped to 0..2π. It drives sideways sway, vertical rise and
        /// roll.
        /// </summary>
        [NonSerialized] private float phase;
        /// <summary>
        /// Frame number of the last placement. -1 forces the next call to compute.
        /// </summary>
        [NonSerialized] private int placementFrame = -1;
        [NonSerialized] private float bobWeight;
        /// <summary>
        /// 1 means idle. PlayThrow sets it to 0, and AdvanceMotion brings it back to 1 over 0.22 s.
        /// </summary>
        private float throwProgress = 1f;
        private SkinnedMeshRenderer armRenderer;
        private Camera frameCamera;
        /// <summary>
        /// Reused for material comparison and assignment. Its capacity of 2 matches the two
        /// submeshes handled.
        /// </summary>
        private readonly System.Collections.Generic.List<Material> armMaterials = new System.Collections.Generic.List<Material>(2);
        private readonly FirstPersonSwing swing = new FirstPersonSwing();

        /// <summary>
        /// Ratio of the wall-limited distance to pawDistance, reduced while looking down. Other
        /// code can read it to match the arm's apparent size.
        /// </summary>
        public float PresentationScale { get; private set; } = 1f;

        /// <summary>
        /// Resolves lazily from parents (including this object) and writes the result back into the
        /// field.
        /// </summary>
        private PlayerLook Look => look != null ? look : look = GetComponentInParent<PlayerLook>();

        private void OnEnable()
        {
            // 리그 없이 남은 옛 분리 팔 하나만 안전하게 제거합니다.
            if (rig == null && arm != null)
            {
                if (armRenderer != null) armRenderer.enabled = false;
                Destroy(arm.gameObject);
                arm = null;
                armRenderer = null;
                handAnchor = null;
            }

            // Every lookup runs again on each enable, so components added or removed while
            // disabled are picked up.
            controller = GetComponentInParent<CharacterController>();
            gatherer = GetComponentInParent<ResourceGatherer>();
            roadInstaller = GetComponentInParent<CallaDex.Stage.RoadInstaller>();
            bridgeInstaller = GetComponentInParent<CallaDex.Stage.BridgeInstaller>();
            executionState = GetComponentInParent<PlayerExecutionState>();
            carry = GetComponentInParent<PlayerCarry>();
            loot = GetComponentInParent<PlayerLootCarry>();
            roadTileCarry = GetComponentInParent<PlayerRoadTileCarry>();
            // Searches children, including inactive ones. The socket is read from the same object
            // as the visual.
            heldToolVisual = GetComponentInChildren<HeldToolVisual>(true);
            toolSocket = heldToolVisual != null ? heldToolVisual.GetComponent<HandSocket>() : null;
            // Clears per-enable motion state so the first placement after enabling starts from
            // rest, without stale look lag.
            placementFrame = -1;
            hasLastLook = false;
            swing.Reset();
            lookLag = Vector2.zero;
            // Each subscription here is matched by an unsubscribe in OnDisable on the same cached
            // reference.
            if (gatherer != null)
            {
                gatherer.OnGatherStarted += HandleGatherStarted;
                gatherer.OnHeldToolChanged += HandleEquipmentChanged;
            }
            // Attack input is only taken from the gatherer's object. Without a gatherer, no attack
            // events drive the swing.
            attack = gatherer != null ? CallaDex.Combat.PlayerAttackInput.Ensure(gatherer.gameObject) : null;
            if (attack != null)
            {
                attack.Cadence.Started += HandleAttackStarted;
                attack.Cadence.Canceled += HandleAttackCanceled;
                attack.AttackRejected += HandleAttackRejected;
                attack.AttackConfirmed += HandleAttackConfirmed;
            }
            if (roadInstaller != null)
                roadInstaller.OnInstallRequested += HandleRoadInstalled;
            if (bridgeInstaller != null)
                bridgeInstaller.OnBridgeInstalled += HandleBridgeInstalled;
        }

        private void OnDisable()
        {
            if (gatherer != null)
            {
                gatherer.OnGatherStarted -= HandleGatherStarted;
                gatherer.OnHeldToolChanged -= HandleEquipmentChanged;
            }
            if (attack != null)
            {
                attack.Cadence.Started -= HandleAttackStarted;
                attack.Cadence.Canceled -= HandleAttackCanceled;
                attack.AttackRejected -= HandleAttackRejected;
                attack.AttackConfirmed -= HandleAttackConfirmed;
            }
            if (roadInstaller != null)
                roadInstaller.OnInstallRequested -= HandleRoadInstalled;
            if (bridgeInstaller != null)
                bridgeInstaller.OnBridgeInstalled -= HandleBridgeInstalled;
            // Hides the arm and zeroes motion state so re-enabling starts from a neutral pose.
            if (armRenderer != null) armRenderer.enabled = false;
            phase = bobWeight = 0f;
            throwProgress = 1f;
            placementFrame = -1;
            swing.Reset();
        }

        private void OnDestroy()
        {
            // The rig is disposed before the arm object it was built on is destroyed.
            rig?.Dispose();
            if (arm == null) return;
            // Destroy cannot be used outside play mode, so edit mode uses DestroyImmediate.
            if (Application.isPlaying) Destroy(arm.gameObject);
            else DestroyImmediate(arm.gameObject);
        }

        /// <summary>
        /// Gather starts, road installs and bridge installs all route to PlaySwing.
        /// </summary>
        private void HandleGatherStarted(ResourceNode node) => PlaySwing();

        /// <summary>채집 외에 길·다리를 놓을 때도 부른다 — 들고 있는 도구의 휘두르기를 재생한다.</summary>
        public void PlaySwing()
        {
            // With no tool held, the inspector swingDuration is used. Otherwise the tool's own
            // motion duration is used.
            ToolType tool = gatherer != null ? gatherer.HeldTool : ToolType.None;
            swing.Play(tool, tool == ToolType.None ? swingDuration : FirstPersonToolMotion.Duration(tool));
        }

        private void HandleEquipmentChanged(ToolType tool)
        {
            // 들고 있는 것이 막 바뀐 팔을 채집 모션의 자세에서 팔지 않는다.
            swing.Reset();
        }

        private void HandleAttackStarted(CallaDex.Combat.AttackInputEvent attackEvent)
        {
            // A fixed 0.45 s one-shot swing. Its direction flag comes from
            // CombatAttackMotion.Reverse of the attack outbox's presentation id.
            swing.PlayOnce(
                attackEvent.Tool,
                0.45f,
                CallaDex.Combat.CombatAttackMotion.Reverse(attack.Outbox.PresentationId));
        }
        /// <summary>
        /// A canceled attack drops the swing at once. A rejected one eases back to rest over 0.08
        /// s.
        /// </summary>
        private void HandleAttackCanceled(CallaDex.Combat.AttackInputEvent attackEvent) => swing.Reset();
        private void HandleAttackRejected(CallaDex.Combat.AttackInputEvent attackEvent) => swing.ReturnToRest(0.08f);
        private void HandleAttackConfirmed(CallaDex.Combat.AttackResolution resolution)
        {
            // On a confirmed hit, the swing freezes for the attacker's feedback pause length.
            swing.Pause(CallaDex.Combat.CombatFeedbackRules.ForAttacker(in resolution, 0f).PauseSeconds);
        }
        private void HandleRoadInstalled(Vector2Int cell, CallaDex.Stage.RoadTilePiece piece) => PlaySwing();
        private void HandleBridgeInstalled(Vector2Int cell) => PlaySwing();

        /// <summary>핸드 리그가 잡혔으면 그 손목 관절의 자세다(앞팔 비틀림·휘두르기를 손에 싣는다).
        /// 아직 잡히지 않았으면 팔 전체다.</summary>
        public Quaternion ArmRotation => arm != null
            ? arm.rotation * (rig != null ? rig.WristMotion * Quaternion.Inverse(rig.HoldRotation) : Quaternion.identity)
            : Quaternion.identity;

        /// <summary>손목 관절 좌표계에서 도구 파지 중심까지 가는 거리 — <see cref="HeldToolVisual"/>이
        /// 이만큼 되돌려 놓아 도구를 주먹에 맞춘다.</summary>
        public Vector3 ToolGripOffset => rig == null ? Vector3.zero : rig.ToolGrip;

        /// <summary>
        /// Reflects the last decision made in ApplyPlacement, so it can lag until the next
        /// placement.
        /// </summary>
        public bool IsVisible => armRenderer != null && armRenderer.enabled;

        internal bool TryGetCarrySurfaceBounds(Transform space, out Bounds bounds)
        {
            bounds = default;
            // Returns false with default bounds while the arm is hidden or no rig exists.
            return IsVisible && rig != null && rig.TryGetCarrySurfaceBounds(space, out bounds);
        }

        public void PlayThrow()
        {
            // A throw only starts while the arm is shown. It then traces the forward arc applied
            // near the end of Place.
            if (!IsVisible) return;
            throwProgress = 0f;
        }

        public bool TryGetHandAnchor(out Transform anchor)
        {
            // Placing first keeps the anchor current even when this is called before LateUpdate.
            // The frame guard stops motion from advancing twice.
            ApplyPlacement();
            anchor = handAnchor;
            // The anchor is written out even when the result is false, so callers must check the
            // return value.
            return isActiveAndEnabled && hasHandPose && armRenderer != null && armRenderer.enabled;
        }

        private void LateUpdate()
        {
            // Skipped while simulation time is not advancing, which freezes the pose.
            // DefaultExecutionOrder(100) runs this after default-order scripts.
            if (CallaDex.Core.SimulationTime.Advancing) ApplyPlacement();
        }

        /// <summary>최종 카메라가 확정된 뒤 손목을 다시 놓습니다.</summary>
        public void ApplyPlacement()
        {
            // Any failed condition hides the arm and resets all motion, so returning to first
            // person starts from rest.
            if (!isActiveAndEnabled || !IsOwner() || Look == null || !Look.isActiveAndEnabled || !Look.IsFirstPerson
                || cameraMount == null || (executionState != null && executionState.IsExecuted))
            {
                if (armRenderer != null) armRenderer.enabled = false;
                phase = bobWeight = 0f;
                throwProgress = 1f;
                placementFrame = -1;
                hasLastLook = false;
                lookLag = Vector2.zero;
                swing.Reset();
                return;
            }

            // LateUpdate와 TryGetHandAnchor가 함께 불러도 같은 프레임에는 한 번만 계산한다
            // (도구 요동이 두 배로 쌓이지 않게).
            if (Application.isPlaying && placementFrame == Time.frameCount) return;

            // May leave the arm missing or the mesh null. The renderer check below and the
            // visibility rule handle both cases.
            EnsureArm();
            if (arm == null || armRenderer == null) return;

            // Uses the scene camera, not cameraMount, for field of view and aspect.
            Camera cam = ResolveCamera();
            if (cam == null) { armRenderer.enabled = false; return; }

            bool holdingTool = gatherer != null && gatherer.HeldTool != ToolType.None;
            // 들거나 끄는 동안에는 팔이 대상을 향해 내려왔다가 다시 올라와야 한다.
            bool carrying = carry != null && !carry.IsEmpty
                || loot != null && !loot.IsEmpty
                || roadTileCarry != null && roadTileCarry.HasRoadTile
                || (GetComponentInParent<PlayerCartCarry>()?.IsCarrying ?? false);
            // The arm shows only with a usable mesh and something to present. For example, empty
            // hands, no swing and a finished throw give a hidden arm.
            armRenderer.enabled = resolvedMesh != null && (holdingTool || carrying || swing.IsActive || throwProgress < 1f);
            // Recorded before motion advances, so a hidden arm still counts as placed this frame.
            placementFrame = Time.frameCount;
            // Edit mode skips motion, so the preview holds a static pose.
            if (Application.isPlaying) AdvanceMotion();
            if (bowPresentation == null) bowPresentation = GetComponent<CallaDex.Combat.BowPosePresenter>();
            // 1 minus the bow aim weight. At full aim, look lag and breathing passed to the rig
            // drop to zero.
            float scopeVisibility = 1f - (bowPresentation != null ? bowPresentation.Pose.AimWeight(bowPresentation.Now) : 0f);

            if (rig != null)
            {
                // Sword and bow switch the rig to forearm-only posing.
                rig.SetForearmOnly(gatherer != null
                    && (gatherer.HeldTool == ToolType.Sword || gatherer.HeldTool == ToolType.Bow));
                // Edit mode passes a fixed step of 1. Grip radius is divided by the arm scale (at
                // least 0.1) into rig units, with 0.027 when there is no tool visual.
                rig.Pose(Application.isPlaying ? Core.SimulationTime.deltaTime : 1f,
                    holdingTool || (swing.IsActive && !carrying),
                    carrying,
                    toolSocket != null ? toolSocket.FirstPersonLocalRotation : Quaternion.identity,
                    lookLag * scopeVisibility,
                    Mathf.Sin(breathingPhase) * scopeVisibility,
                    heldToolVisual != null ? heldToolVisual.GripRadius / Mathf.Max(0.1f, scale) : 0.027f);
            }

            Place(cam);
        }

        private void AdvanceMotion()
        {
            // Example: at 60 fps each frame adds about 0.0167 / 0.22 ≈ 0.076, so a throw lasts
            // about 13 frames.
            throwProgress = Mathf.Min(1f, throwProgress + Core.SimulationTime.deltaTime / 0.22f);
            Quaternion mount = cameraMount.rotation;
            Vector2 targetLag = Vector2.zero;
            if (hasLastLook && Core.SimulationTime.deltaTime > 0f)
            {
                // Rotation change expressed in the previous mount frame. DeltaAngle maps Euler
                // values like 359° to -1°.
                Vector3 delta = (Quaternion.Inverse(lastMountRotation) * mount).eulerAngles;
                // Turns angle per frame into angular speed times lookSway, with yaw negated.
                // Example: 2° of yaw in 0.016 s is 125°/s, times 0.045 ≈ 5.6, which is clamped to
                // magnitude 3.
                targetLag = new Vector2(-Mathf.DeltaAngle(0f, delta.y), Mathf.DeltaAngle(0f, delta.x))
                    * (lookSway / Mathf.Max(0.001f, Core.SimulationTime.deltaTime));
                targetLag = Vector2.ClampMagnitude(targetLag, 3f);
            }
            lastMountRotation = mount;
            hasLastLook = true;
            // Exponential approach at rate 10/s, so the smoothing does not depend on frame rate.
            lookLag = Vector2.Lerp(lookLag, targetLag, 1f - Mathf.Exp(-Core.SimulationTime.deltaTime * 10f));
            // Breathing advances at 1.8 rad/s, about 3.5 s per breath, wrapped to 0..2π.
            breathingPhase = Mathf.Repeat(breathingPhase + Core.SimulationTime.deltaTime * 1.8f, Mathf.PI * 2f);
            Vector3 velocity = controller != null && controller.enabled ? controller.velocity : Vector3.zero;
            float speed = new Vector2(velocity.x, velocity.z).magnitude;
            // Walk bob needs ground contact and more than 0.3 m/s of horizontal speed.
            bool moving = controller != null && controller.isGrounded && speed > 0.3f;
            if (moving)
                phase = Mathf.Repeat(phase + speed * Core.SimulationTime.deltaTime / Mathf.Max(0.1f, strideLength) * Mathf.PI, Mathf.PI * 2f);

            // Bob fades in or out linearly over bobBlendTime seconds.
            bobWeight = Mathf.MoveTowards(bobWeight, moving ? 1f : 0f, Core.SimulationTime.deltaTime / Mathf.Max(0.01f, bobBlendTime));

            // While the gatherer is working, swing time is scaled by its gather speed multiplier
            // and the swing is told to keep looping.
            bool torching = gatherer != null && gatherer.IsWorking;
            swing.Advance(
                Core.SimulationTime.deltaTime * (torching ? gatherer.GatherSpeedMultiplier : 1f),
                torching,
                gatherer != null ? gatherer.HeldTool : ToolType.None);
        }

        private void Place(Camera cam)
        {
            if (bowPresentation == null) bowPresentation = GetComponent<CallaDex.Combat.BowPosePresenter>();
            // The bow's FOV multiplier divides the camera's field of view, so the arm is framed as
            // if unzoomed.
            float hand = bowPresentation != null ? bowPresentation.FovMultiplier : 1f;
            // Half the view height at unit depth. Multiplying by distance later gives meters.
            float halfHeight = Mathf.Tan(cam.fieldOfView / hand * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * cam.aspect;
            // Eases 0 to 1 across downwardPitchRange. Example: range 25..55 and pitch 40 give
            // InverseLerp 0.5, and SmoothStep keeps it at 0.5.
            float downward = Mathf.SmoothStep(
                0f,
                1f,
                Mathf.InverseLerp(
                    downwardPitchRange.x,
                    Mathf.Max(downwardPitchRange.x + 0.01f, downwardPitchRange.y),
                    Look.Pitch));
            // Example: (0.78, 0.14) + (0.06, -0.22) × 0.5 = (0.81, 0.03), moving the fist right
            // and down while looking down.
            Vector2 viewport = pawViewport + downwardViewportOffset * downward;
            // Maps 0..1 viewport coordinates to -1..1 and then to the unit-depth extent. For
            // example, x 0.78 becomes 0.56 × halfWidth.
            float px = (viewport.x * 2f - 1f) * halfWidth;
            float py = (viewport.y * 2f - 1f) * halfHeight;
            float distance = ResolveDistance(cam);
            // Example: a wall pulls the distance to 0.3 with pawDistance 0.45 and no downward
            // look, giving 0.667, so the arm shrinks and keeps its screen size.
            PresentationScale = distance / Mathf.Max(0.15f, pawDistance) * Mathf.Lerp(1f, downwardScale, downward);
            float finalScale = scale * PresentationScale;

            // The fist's target point in mount space, on the ray through the chosen viewport
            // point.
            Vector3 pawPos = new Vector3(px * distance, py * distance, distance);

            // 팔꿈치를 카메라(눈) 쪽에 둔다 - 화면 밖 아래·뒤에서 들어와 손목이 화면에 보이고
            // 주먹까지 뻗는 '몸의 팔'로 읽힌다.
            Vector3 armDir = armDirection.normalized;
            float aim = 1f - (bowPresentation != null ? bowPresentation.Pose.AimWeight(bowPresentation.Now) : 0f);
            // Places the elbow end armLength back along armDir so the fist lands on pawPos. Bob
            // and look-lag offsets are cancelled by bow aim and scaled with presentation size.
            arm.localPosition = pawPos - armDir * (armLength * finalScale)
                + new Vector3(
                    Mathf.Sin(phase) * bobSway * bobWeight * aim + lookLag.x * 0.002f * aim,
                    -Mathf.Abs(Mathf.Cos(phase)) * bobRise * bobWeight * aim + Mathf.Sin(breathingPhase) * idleBreathing * aim,
                    0f) * PresentationScale;

            // Turns the mesh's up axis onto armDir, then twists about that axis.
            Quaternion dirRot = Quaternion.AngleAxis(twist, armDir) * Quaternion.FromToRotation(Vector3.up, armDir);

            // 리그가 섰으면 '손목을 잡는 자세'로 돌린다: 중립 파지 위치가 팔 방향 선 위에 오도록
            // 도구 무게만큼 옮긴다.
            if (rig != null)
            {
                // Shifts the arm so the neutral grip sits on the arm line, in proportion to the
                // held tool's weight.
                Vector3 gripped = dirRot * rig.HoldRotation * rig.NeutralGripPosition;
                arm.localPosition += (armDir * armLength - gripped) * (rig.ToolWeight * finalScale);
            }

            // Default swingAngle 32 gives 1. A value of 64 gives 2, which overshoots the curve
            // through SlerpUnclamped.
            float motion = swingAngle / 32f;
            // 휘두르기는 들고 있는 도구가 실제로 도는 회전 그대로다(곡선별 매핑).
            FirstPersonToolMotion.Pose fp = swing.Motion;
            Quaternion amt = Quaternion.SlerpUnclamped(Quaternion.identity, fp.Rotation, motion);
            Quaternion motionFrame = Quaternion.AngleAxis(Mathf.Sin(phase) * bobWeight * aim * bobRoll, Vector3.forward)
                * dirRot * (rig != null ? rig.HoldRotation : Quaternion.identity);

            // Swing translation is applied at a quarter of its scaled size.
            arm.localPosition += fp.Position * (motion * finalScale * 0.25f);

            Quaternion actionIntent = Quaternion.Slerp(
                Quaternion.identity,
                amt,
                rig != null ? 0.25f : 1f);
            arm.localRotation = actionIntent * motionFrame;
            rig?.ApplyActionRotation(Quaternion.Inverse(arm.localRotation) * amt * motionFrame);
            // Uniform scale, so armLength and grip offsets computed above stay consistent.
            arm.localScale = Vector3.one * finalScale;

            // Sword attacks aim the held blade's up axis toward the swing direction. The direction
            // is clamped to y ≥ 0.15 and |z| ≥ 0.45, the turn is limited to 60° and weighted by
            // SwordWeight, and the arm keeps only motionFrame while the rig takes the rest.
            if (swing.IsSwordAttack && rig != null && toolSocket != null)
            {
                Quaternion heldRotation = dirRot * toolSocket.FirstPersonLocalRotation;
                Vector3 requestedLocalDirection = fp.Rotation * Vector3.up;
                requestedLocalDirection = new Vector3(
                    requestedLocalDirection.x,
                    Mathf.Max(0.15f, requestedLocalDirection.y),
                    Mathf.Max(0.45f, Mathf.Abs(requestedLocalDirection.z))).normalized;
                Quaternion swordMotion = Quaternion.FromToRotation(
                    heldRotation * Vector3.up,
                    requestedLocalDirection);
                swordMotion = Quaternion.RotateTowards(Quaternion.identity, swordMotion, 60f);
                float swordAmount = swing.SwordWeight;
                swordMotion = Quaternion.Slerp(Quaternion.identity, swordMotion, swordAmount);
                arm.localRotation = motionFrame;
                rig.ApplyActionRotation(
                    Quaternion.Inverse(arm.localRotation) * swordMotion * motionFrame);

                // 재지향 때문에 손목 위치도 같이 바뀌면 장비 축과 기준 원점이 비틀려
                // 도구가 손잡이에서 떨어집니다. 원점을 다시 잡아 같은 손잡이에 둡니다.
                Vector3 gripOffset = arm.InverseTransformPoint(
                    rig.Wrist.TransformPoint(rig.ToolGrip));
                // Solves the arm position so the tool grip lands on pawPos plus the swing offset.
                arm.localPosition = pawPos + fp.Position * finalScale
                    - arm.localRotation * (gripOffset * finalScale);
            }
            // 던지기는 앞·위로 한 번 뻗었다 돌아오는 호를 그린다.
            float curlSweep = Mathf.Sin(throwProgress * Mathf.PI);
            // curlSweep is 0 at the start and end of a throw and 1 at its middle. This peaks at 16
            // cm forward and 4 cm up before scaling.
            arm.localPosition += new Vector3(-0.025f, 0.04f, 0.16f) * (curlSweep * PresentationScale);
            Vector3 bowFovHand = bowPresentation != null ? bowPresentation.HandOffset : Vector3.zero;
            // The bow's hand offset is added unscaled.
            arm.localPosition += bowFovHand;
            // Pushes the arm forward by depth × (ProjectionDepth − 1). A factor of 1 leaves it in
            // place.
            arm.localPosition += Vector3.forward
                * ((pawPos.z + bowFovHand.z)
                    * (CallaDex.Combat.BowPresentationRules.ProjectionDepth(cam.fieldOfView, hand) - 1f));
        }

        private float ResolveDistance(Camera cam)
        {
            // A margin of zero or less turns wall checks off and keeps the configured distance.
            if (wallMargin <= 0f) return pawDistance;

            float distance = pawDistance;
            // The carried corpse's colliders are excluded, along with the player's own colliders
            // and climb guards.
            var carrier = GetComponent<PlayerCorpseCarrier>();
            PlayerCorpse carried = carrier != null ? carrier.CarriedCorpse : null;
            Transform carriedRoot = carried != null ? carried.transform : null;
            // Casts as far as the configured distance plus the margin, so walls just beyond the
            // fist still pull it back. Triggers are ignored.
            RaycastHit[] hits = Physics.RaycastAll(
                cameraMount.position, cameraMount.forward,
                distance + wallMargin, wallMask, QueryTriggerInteraction.Ignore);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider.transform.IsChildOf(transform)) continue;
                if (carriedRoot != null && hit.collider.transform.IsChildOf(carriedRoot)) continue;
                if (Stage.StageRiverBlocker.IsClimbGuard(hit.collider)) continue;
                // Example: a hit at 0.4 m with margin 0.1 gives 0.3. The result never drops below
                // 0.15.
                distance = Mathf.Min(distance, Mathf.Max(0.15f, hit.distance - wallMargin));
            }
            return distance;
        }

        private void EnsureArm()
        {
            if (cameraMount == null) return;

            Mesh resolved = ResolveMesh();
            resolvedMesh = resolved;
            // With no mesh, the arm is hidden and any existing arm object is kept for later.
            if (resolved == null)
            {
                if (armRenderer != null) armRenderer.enabled = false;
                hasHandPose = false;
                return;
            }

            // Created once. Shadows are off in both directions so the arm neither casts nor
            // receives them.
            if (arm == null)
            {
                var go = new GameObject("FirstPersonArm");
                go.transform.SetParent(cameraMount, false);
                arm = go.transform;
                armRenderer = go.AddComponent<SkinnedMeshRenderer>();
                armRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                armRenderer.receiveShadows = false;
            }

            // Recomputed on every call from the current mesh bounds.
            armLength = Mathf.Max(0.05f, resolved.bounds.max.y * PawAlongArm);
            Material source = ResolveMaterial();
            Material pawMaterial = catalog != null && catalog.PawMaterial != null ? catalog.PawMaterial : source;
            armRenderer.GetSharedMaterials(armMaterials);
            // Materials are reassigned only when the count or the slots differ. A single-submesh
            // mesh gets only the source material.
            if (armMaterials.Count != resolved.subMeshCount
                || armMaterials[0] != source
                || resolved.subMeshCount > 1 && armMaterials[1] != pawMaterial)
            {
                armMaterials.Clear();
                armMaterials.Add(source);
                if (resolved.subMeshCount > 1) armMaterials.Add(pawMaterial);
                armRenderer.SetSharedMaterials(armMaterials);
            }
            // The entry must match this exact mesh and have at least two joints, or no rig is
            // built.
            hasHandPose = TryResolveEntry(out FirstPersonHandCatalog.Entry entry)
                && entry.HandMesh == resolved && entry.Joints != null && entry.Joints.Length > 1;
            if (hasHandPose)
            {
                // The rig is rebuilt only when the mesh changes. The old one is disposed first.
                if (rig == null || rig.Mesh != resolved)
                {
                    rig?.Dispose();
                    rig = new FirstPersonHandRig(arm, armRenderer, entry);
                    handAnchor = rig.Wrist;
                }
            }
            // Clearing this makes ApplyPlacement keep the renderer off.
            if (!hasHandPose) resolvedMesh = null;
        }

        private Mesh ResolveMesh()
        {
            // The handMesh override wins over the catalog.
            if (handMesh != null) return handMesh;
            return TryResolveEntry(out FirstPersonHandCatalog.Entry entry) ? entry.HandMesh : null;
        }

        /// <summary>이 플레이어의 종족에 꽂힌 팔 묶음. 대응이 없으면 false다 — 그 종족의 손을
        /// 끼우면 솔기가 맞지 않아 메시를 만들지 않는다.</summary>
        private bool TryResolveEntry(out FirstPersonHandCatalog.Entry entry)
        {
            entry = default;
            if (catalog == null) return false;
            SkinnedMeshRenderer source = ResolveMaterialSource();
            // 의상 착색은 메시를 복제해 꽂아 둔다. 원본으로 거슬러 가야 대응표에서 찾힌다.
            CosmeticClothingColor tint = GetComponentInParent<CosmeticClothingColor>();
            // False when no skin is found or the catalog has no entry for its mesh.
            return source != null
                && catalog.TryFind(tint != null ? tint.OriginalMesh(source) : source.sharedMesh, out entry);
        }

        private Material ResolveMaterial()
        {
            if (handMaterial != null) return handMaterial;
            SkinnedMeshRenderer source = ResolveMaterialSource();
            CosmeticClothingColor tint = GetComponentInParent<CosmeticClothingColor>();
            // Prefers the tint component's original material. Without a skin, the result is null.
            return tint != null ? tint.OriginalMaterial(source) : source != null ? source.sharedMaterial : null;
        }

        /// <summary>팔의 메시와 머티리얼을 가를 캐릭터 스킨. 지정된 것, 시점의 본체 렌더러,
        /// 루트 아래 첫 스킨 순으로 찾는다.</summary>
        private SkinnedMeshRenderer ResolveMaterialSource()
        {
            // Once a skin is found it is kept in the field, so later calls skip the search.
            if (materialSource != null) return materialSource;

            materialSource = Look != null ? Look.BodyRenderer as SkinnedMeshRenderer : null;
            if (materialSource != null) return materialSource;

            Transform root = transform.root;
            if (root != null) materialSource = root.GetComponentInChildren<SkinnedMeshRenderer>(true);
            return materialSource;
        }

        /// <summary>
        /// The cached camera is reused while it is active and enabled. Otherwise the scene camera
        /// is looked up again.
        /// </summary>
        private Camera ResolveCamera()
        {
            if (frameCamera != null && frameCamera.isActiveAndEnabled)
                return frameCamera;
            frameCamera = OwnerCameraRig.FindSceneCamera();
            return frameCamera;
        }

        /// <summary>
        /// Non-owners never see the arm, because ApplyPlacement hides it.
        /// </summary>
        private bool IsOwner() => PlayerOwnership.CanControl(this);

        [Header("화면 위 자리")]
        [Tooltip("발(주먹)을 둘 화면 좌표. (0,0)이 왼쪽 아래, (1,1)이 오른쪽 위다.")]
        [SerializeField] private Vector2 pawViewport = new Vector2(0.78f, 0.14f);
        [Tooltip("발까지의 거리(m). 가까우면 크게 보이고 벽에 잘 파고든다.")]
        [SerializeField, Min(0.15f)] private float pawDistance = 0.45f;
        [Tooltip("팔꿈치에서 발로 가는 방향(카메라 기준). 화면 밖 아래·뒤에서 들어와야 팔로 읽힌다.")]
        [SerializeField] private Vector3 armDirection = new Vector3(-0.3f, 0.55f, 0.78f);
        /// <summary>
        /// Overwritten by EnsureArm from the mesh bounds. This value only applies before any mesh
        /// is resolved.
        /// </summary>
        [NonSerialized] private float armLength = 0.25f;
        [Tooltip("팔 크기. 1이면 캐릭터 실제 크기다.")]
        [SerializeField, Min(0.1f)] private float scale = 1f;

        [Header("아래 보기 시야 확보")]
        [SerializeField] private Vector2 downwardPitchRange = new Vector2(25f, 55f);
        [SerializeField] private Vector2 downwardViewportOffset = new Vector2(0.06f, -0.22f);
        /// <summary>
        /// Scale multiplier reached at full downward look.
        /// </summary>
        [SerializeField, Range(0.3f, 1f)] private float downwardScale = 0.65f;

        [Header("벽 회피")]
        [Tooltip("눈앞에 벽이 있으면 팔을 당긴다. 0이면 당기지 않는다.\n오버레이 카메라를 두지 않는 이유는 이 프로젝트가 '한 씬에 카메라 한 대'를 전제로 하기 때문이다(OwnerCameraRig).")]
        [SerializeField] private LayerMask wallMask = ~0;
        [Tooltip("벽까지 이만큼 남기고 당긴다(m).")]
        [SerializeField, Min(0f)] private float wallMargin = 0.1f;

        [Header("걸음과 휘두르기")]
        [SerializeField, Min(0.1f)] private float strideLength = 1.9f;
        [SerializeField, Min(0f)] private float bobSway = 0.018f;
        [SerializeField, Min(0f)] private float bobRise = 0.012f;
        /// <summary>
        /// Degrees of roll about the view axis at the peak of the walk cycle.
        /// </summary>
        [SerializeField] private float bobRoll = 2f;
        [SerializeField, Min(0.01f)] private float bobBlendTime = 0.15f;
        /// <summary>
        /// Used only for swings with no tool held.
        /// </summary>
        [SerializeField, Min(0.05f)] private float swingDuration = 0.55f;
        [SerializeField] private float swingAngle = 32f;

        [Header("손의 여유 움직임")]
        [Tooltip("마우스로 고개를 돌릴 때 손이 따라오는 회전량.")]
        [SerializeField, Min(0f)] private float lookSway = 0.045f;
        /// <summary>
        /// Vertical breathing amplitude, scaled by PresentationScale and removed while aiming a
        /// bow.
        /// </summary>
        [SerializeField, Min(0f)] private float idleBreathing = 0.003f;
    }
}
