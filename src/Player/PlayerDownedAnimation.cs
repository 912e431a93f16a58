/*
 * Poses a skinned humanoid rig procedurally while the player is downed. CaptureStandingPose must
 * run first: it finds the child Animator, records the standing pose, maps bones by name and builds
 * the joint table. BeginCollapse then blends the rig from that pose into a face-up lying pose over
 * CollapseDuration seconds. Advance drives the blend each frame, and the skinned torso and head
 * are kept above a floor height. When the corpse reports a carrier, the body is instead draped
 * over the carrier's back, pushed clear of its skin, with spring-driven swinging limbs. Any pose
 * change sets markerBodyFrame to -1 so that TryGetBodyBounds measures again.
 */
using CallaDex.Core;
using Unity.Collections;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// Order 150 makes this component's LateUpdate run after scripts at the default order of 0.
    /// </summary>
    [DefaultExecutionOrder(150), DisallowMultipleComponent]
    public sealed class PlayerDownedAnimation : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the fall blend. Advance maps elapsed time to t = elapsed /
        /// CollapseDuration, clamped to 0..1.
        /// </summary>
        public const float CollapseDuration = 1.05f;
        /// <summary>
        /// World-unit gaps. GroundClearance is kept between floor and body, CarryClearance is the
        /// margin for head overlap tests and also scales the turn rate in the swing target, and
        /// BackContactClearance is the gap between the two backs.
        /// </summary>
        const float GroundClearance = 0.003f, CarryClearance = 0.025f, BackContactClearance = 0.004f;
        /// <summary>
        /// Number of height slices used when comparing the carrier's back with the carried body's
        /// front.
        /// </summary>
        const int CarryProfileBins = 32;
        Animator animator;
        Transform visual;
        /// <summary>
        /// Filled by CaptureStandingPose with one entry for each named bone that exists in the rig.
        /// </summary>
        readonly System.Collections.Generic.List<Joint> joints = new System.Collections.Generic.List<Joint>();
        /// <summary>
        /// Bone lookup by name. If two transforms share a name, the later one in hierarchy order
        /// wins.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, Transform> bones = new System.Collections.Generic.Dictionary<string, Transform>();
        /// <summary>
        /// bodySkins comes from the downed rig at capture; carrierSkins comes from the carrier's
        /// rig in SetCarrier and is null when the carrier has no Animator.
        /// </summary>
        System.Collections.Generic.List<BodySkin> bodySkins, carrierSkins;
        /// <summary>
        /// Scratch buffers that BackContactSeparation refills on every call, so no allocation
        /// happens per frame.
        /// </summary>
        readonly float[] carrierBackProfile = new float[CarryProfileBins];
        readonly float[] carriedFrontProfile = new float[CarryProfileBins];
        readonly System.Collections.Generic.List<Vector3> vertices = new System.Collections.Generic.List<Vector3>();
        /// <summary>
        /// Created lazily by MeasureBody as a bake target and released in OnDestroy.
        /// </summary>
        Mesh measurement;
        /// <summary>
        /// original* is the visual's standing local pose, restored at the end. start* is the
        /// captured world pose in parent space, and rest* is the lying pose the fall ends in.
        /// </summary>
        Vector3 originalPosition, startPosition, restPosition, capturedWorldPosition;
        Quaternion originalRotation, startRotation, restRotation, capturedWorldRotation, headViewBasis;
        /// <summary>
        /// A NaN floor disables every floor clamp and the eye and hand floor limits.
        /// </summary>
        float elapsed, floor;
        /// <summary>
        /// transported freezes the pose at t = 1 with no breathing and no floor clamp. SetCarrier
        /// sets it, so the body stays that way after being put down.
        /// </summary>
        bool active, transported;
        PlayerCorpse corpse;
        PlayerCorpseCarrier carrier;
        Transform carrierHips, carrierChest;
        Vector3 lastCarrierPosition, lastCarrierVelocity;
        /// <summary>
        /// groundedHeadLift is in degrees and groundedHeadRaise in world units; both are found by
        /// AlignRestPoseToFloor. carryPhase drives the walking bob.
        /// </summary>
        float lastCarrierYaw, carryPhase, carryWeight, groundedHeadLift, groundedHeadRaise;
        /// <summary>
        /// Spring state in degrees: x is the pitch swing along the carrier's heading, y the
        /// sideways swing.
        /// </summary>
        Vector2 swing, swingVelocity;
        BodyBounds markerBody;
        Matrix4x4 markerVisualMatrix;
        /// <summary>
        /// -1 marks the cached body bounds as stale.
        /// </summary>
        int markerBodyFrame = -1;

        /// <summary>
        /// True only during the first CollapseDuration seconds, and never once transported.
        /// </summary>
        public bool IsCollapsing { get { return active && !transported && elapsed < CollapseDuration; } }
        public bool IsCarried { get { return active && carrier != null; } }

        /// <summary>
        /// Returns false when no Animator is found or it sits on this object itself, since the
        /// visual must be a child that can be moved. On success it returns whether any joint bone
        /// was found.
        /// </summary>
        public bool CaptureStandingPose()
        {
            markerBodyFrame = -1;
            animator = GetComponentInChildren<Animator>();
            if (animator == null || animator.transform == transform) return false;
            // Without a locomotion animator, or before the Animator has initialized, the bones may
            // not hold a standing pose yet, so idle is applied first.
            if (!animator.isInitialized || GetComponent<PlayerLocomotionAnimator>() == null) EvaluateIdle();
            visual = animator.transform;
            originalPosition = visual.localPosition;
            originalRotation = visual.localRotation;
            // The world pose is kept so the fall starts where the body stood, even if the parent
            // moves before BeginCollapse.
            capturedWorldPosition = visual.position;
            capturedWorldRotation = visual.rotation;
            bodySkins = CollectBodySkins(visual);
            corpse = GetComponent<PlayerCorpse>();
            bones.Clear();
            foreach (Transform b in visual.GetComponentsInChildren<Transform>(true)) bones[b.name] = b;
            joints.Clear();
            // Each Add gives two Euler offsets in degrees about the visual's axes: the first is
            // the bend held early in the fall, the second the lying bend. Bones missing from the
            // rig are skipped without error.
            Add("Hips", new Vector3(16, -3, 3), new Vector3(0, -3, 0));
            Add("Spine", new Vector3(14, 0, -4), new Vector3(2, 0, 0));
            Add("Chest", new Vector3(9, 0, -3), Vector3.zero);
            Add("UpperChest", new Vector3(4, 0, 0), Vector3.zero);
            Add("Neck", new Vector3(8, -6, 2), new Vector3(5, 0, 0));
            Add("Head", new Vector3(10, -8, 3), new Vector3(12, -12, 3));
            Add("Tail_01", Vector3.zero, new Vector3(0, 95, 0));
            Add("Tail_02", Vector3.zero, new Vector3(0, 15, 0));
            Add("LeftUpperArm", new Vector3(-40, 0, -15), new Vector3(-5, -5, -4));
            Add("LeftLowerArm", new Vector3(-55, 0, 0), new Vector3(-8, 0, 0));
            Add("LeftHand", new Vector3(10, 0, 0), new Vector3(6, 0, 3));
            Add("RightUpperArm", new Vector3(-30, 0, 18), new Vector3(-3, 4, 5));
            Add("RightLowerArm", new Vector3(-50, 0, 0), new Vector3(-12, 0, 0));
            Add("RightHand", new Vector3(8, 0, 0), new Vector3(8, 0, -3));
            Add("LeftUpperLeg", new Vector3(-38, 0, -6), new Vector3(-8, 0, -8));
            Add("LeftLowerLeg", new Vector3(75, 0, 0), new Vector3(20, 0, 0));
            Add("LeftFoot", new Vector3(-18, 0, 0), new Vector3(-12, 0, 0));
            Add("RightUpperLeg", new Vector3(-28, 0, 7), new Vector3(-4, 0, 6));
            Add("RightLowerLeg", new Vector3(58, 0, 0), new Vector3(15, 0, 0));
            Add("RightFoot", new Vector3(-12, 0, 0), new Vector3(-8, 0, 0));
            return joints.Count > 0;
        }

        /// <summary>
        /// Stores the bone's local rotation at capture time as Start, which ApplyPose blends away
        /// from during the first 30% of the fall.
        /// </summary>
        void Add(string name, Vector3 brace, Vector3 rest)
        {
            foreach (Transform b in visual.GetComponentsInChildren<Transform>(true)) if (b.name == name) { joints.Add(new Joint { Bone = b, Start = b.localRotation, Brace = brace, Rest = rest }); return; }
        }

        /// <summary>
        /// Does nothing unless CaptureStandingPose succeeded. It leaves the rig at the start of the
        /// fall, t = 0.
        /// </summary>
        public void BeginCollapse(float groundHeight)
        {
            if (visual == null || joints.Count == 0) return;
            EvaluateIdle();
            Transform head = Bone("Head");
            // After this, head.rotation * headViewBasis equals visual.rotation *
            // Inverse(originalRotation) for the idle head. The view then follows every later head
            // turn.
            if (head != null) headViewBasis = Quaternion.Inverse(head.rotation) * visual.rotation * Quaternion.Inverse(originalRotation);
            foreach (Joint j in joints)
            {
                // Neutral values are read after EvaluateIdle, so RestoreStandingPose returns bones
                // to the idle pose, not to Start.
                j.Neutral = j.Bone.localRotation;
                j.NeutralPosition = j.Bone.localPosition;
                // Rotation from the bone's frame to the visual's. ApplyPose uses it so the same
                // Euler offsets bend every bone about the visual's axes, whatever the bone's own
                // orientation.
                j.Basis = Quaternion.Inverse(j.Bone.rotation) * visual.rotation;
            }
            floor = groundHeight;
            restPosition = originalPosition;
            Vector3 right = transform.right;
            // Yaw-only heading taken from the right vector: Euler(0, θ, 0) maps Vector3.right to
            // (cos θ, 0, -sin θ), so θ = Atan2(-right.z, right.x) keeps the facing and drops pitch
            // and roll.
            Quaternion terminalBody = Quaternion.Euler(0f, Mathf.Atan2(-right.z, right.x) * Mathf.Rad2Deg, 0f);
            // The -90° pitch turns forward into up and up into back. With originalRotation at
            // identity, the body ends on its back with its front facing the sky.
            restRotation = Quaternion.Inverse(visual.parent.rotation) * terminalBody * Quaternion.Euler(-90f, 0f, 0f) * originalRotation;
            startPosition = visual.parent.InverseTransformPoint(capturedWorldPosition);
            startRotation = Quaternion.Inverse(visual.parent.rotation) * capturedWorldRotation;
            elapsed = 0f; transported = false; carrier = null; active = true;
            groundedHeadLift = 0f;
            groundedHeadRaise = 0f;
            // Evaluates and floor-snaps the t = 1 pose to fix restPosition; ApplyPose(0, 0) then
            // puts the rig back at the start.
            AlignRestPoseToFloor();
            ApplyPose(0f, 0f);
        }

        void LateUpdate()
        {
            // The pose only advances, by SimulationTime.deltaTime, while SimulationTime.Advancing
            // is true.
            if (SimulationTime.Advancing) Advance(SimulationTime.deltaTime);
        }

        // Torso and head bounds of the posed body; classification follows
        // skinning weights, cached per frame and visual transform.
        public bool TryGetBodyBounds(out Bounds torso, out Bounds head)
        {
            torso = head = default;
            if (!active || visual == null) return false;

            Matrix4x4 visualMatrix = visual.localToWorldMatrix;
            // Measurement bakes meshes, so it runs at most once per frame unless the visual moved.
            // Pose changes clear markerBodyFrame to force a new measure.
            if (markerBodyFrame != Time.frameCount || markerVisualMatrix != visualMatrix)
            {
                markerBody = MeasureBody(bodySkins, Matrix4x4.identity);
                markerBodyFrame = Time.frameCount;
                markerVisualMatrix = visualMatrix;
            }
            if (!markerBody.HasTorso && !markerBody.HasHead) return false;
            // If only one part was measured, it stands in for both, so callers always get two
            // usable bounds.
            torso = markerBody.HasTorso ? markerBody.Torso : markerBody.Head;
            head = markerBody.HasHead ? markerBody.Head : torso;
            return true;
        }

        // View from the head bone; while lying on the ground the eye stays
        // above the floor.
        public bool TryGetViewPose(out Vector3 position, out Quaternion rotation)
        {
            Transform head = Bone("Head");
            position = default; rotation = Quaternion.identity;
            if (!active || head == null) return false;
            rotation = head.rotation * headViewBasis;
            // Eye point 0.035 above and 0.1 in front of the head along the view rotation.
            position = head.position + rotation * new Vector3(0f, 0.035f, 0.1f);
            // The 0.12 floor limit applies only while lying on the ground, not while carried or
            // transported.
            if (carrier == null && !transported && !float.IsNaN(floor)) position.y = Mathf.Max(position.y, floor + 0.12f);
            return true;
        }

        // Parameters may hold stale values, and Grounded=false would select
        // the airborne state, so the idle state is forced and evaluated at once.
        void EvaluateIdle()
        {
            if (animator.runtimeAnimatorController == null || !animator.isActiveAndEnabled) return;
            foreach (AnimatorControllerParameter p in animator.parameters)
            {
                // Hashes are read from the controller's own parameters, so a controller lacking
                // any of these names is left alone.
                if (p.name == "Speed") animator.SetFloat(p.nameHash, 0f);
                else if (p.name == "MotionSpeed") animator.SetFloat(p.nameHash, 1f);
                else if (p.name == "Grounded") animator.SetBool(p.nameHash, true);
                else if (p.name == "Twerk") animator.SetBool(p.nameHash, false);
            }
            // A full-path hash. Play at normalized time 0 followed by Update(0) applies the pose
            // at once without advancing time.
            int idle = Animator.StringToHash("Base Layer.Locomotion");
            if (!animator.HasState(0, idle)) return;
            animator.Play(idle, 0, 0f); animator.Update(0f);
        }

        public void Advance(float deltaTime)
        {
            if (!active || visual == null) return;
            // Negative deltas are ignored, so elapsed never runs backward.
            elapsed += Mathf.Max(0f, deltaTime);
            PlayerCorpseCarrier nextCarrier = corpse != null ? corpse.VisualCarrier : null;
            // The carrier is polled every call, so pick-up and put-down take effect within one
            // frame.
            if (nextCarrier != carrier) SetCarrier(nextCarrier);
            if (carrier != null) { AdvanceCarry(deltaTime); return; }
            float t = transported ? 1f : Mathf.Clamp01(elapsed / CollapseDuration);
            // Breathing starts after the fall and fades in over the next second. At elapsed = 1.55
            // it is sin(0.5 × 1.45) × 0.5 ≈ 0.33, which ApplyPose turns into about 0.23° on Chest.
            float breath = transported ? 0f : Mathf.Sin(Mathf.Max(0f, elapsed - CollapseDuration) * 1.45f) * Mathf.Clamp01(elapsed - CollapseDuration);
            ApplyPose(t, breath);
            if (!transported)
            {
                // Once settled, the body is snapped exactly onto the floor. It is stored as
                // restPosition so the next frame's ApplyPose starts from there.
                ClampToFloor(t >= 1f);
                if (t >= 1f) restPosition = visual.localPosition;
            }
        }

        public void SettleForTransport()
        {
            if (!active) return;
            // From here on Advance holds the final pose without breathing or floor clamping,
            // unless a carrier takes over.
            transported = true;
            PlayerCorpseCarrier nextCarrier = corpse != null ? corpse.VisualCarrier : null;
            if (nextCarrier != carrier) SetCarrier(nextCarrier);
            if (carrier != null) return;
            ApplyPose(1f, 0f);
        }

        // Terrain may later replace the startup guess with a better sample.
        public void SetGroundHeight(float groundHeight)
        {
            // NaN samples are ignored, so a valid floor is never replaced by "no floor".
            if (float.IsNaN(groundHeight)) return;
            floor = groundHeight;
            if (!active || visual == null) return;
            float t = transported ? 1f : Mathf.Clamp01(elapsed / CollapseDuration);
            AlignRestPoseToFloor();
            // A settled or transported body is left in the rest pose AlignRestPoseToFloor just
            // applied. A fall still in progress is re-posed at its current t.
            if (t < 1f) { ApplyPose(t, 0f); ClampToFloor(); }
        }

        public void RestoreStandingPose()
        {
            // The cache is cleared even when inactive, so stale bounds are never returned after a
            // new capture.
            markerBodyFrame = -1;
            if (!active) return;
            active = false; carrier = null;
            swing = swingVelocity = Vector2.zero;
            if (visual != null) { visual.localPosition = originalPosition; visual.localRotation = originalRotation; }
            foreach (Joint j in joints)
                if (j.Bone != null) { j.Bone.localRotation = j.Neutral; j.Bone.localPosition = j.NeutralPosition; }
        }

        /// <summary>
        /// t runs over 0..1. Joints leave Start during 0..0.3, the root turns during 0.2..0.82, the
        /// root reaches restPosition at 0.76, and bends move from brace to rest during 0.22..0.94.
        /// </summary>
        void ApplyPose(float t, float breath)
        {
            // Every pose change clears the bounds cache.
            markerBodyFrame = -1;
            float settle = Smooth(Mathf.InverseLerp(0.2f, 0.82f, t));
            visual.localRotation = Quaternion.Slerp(startRotation, restRotation, settle);
            visual.localPosition = Vector3.Lerp(startPosition, restPosition, Smooth(Mathf.Clamp01(t / 0.76f)));
            // One small ground rebound gives the fall a landing beat before
            // the settled breath.
            float rebound = Mathf.Sin(Mathf.PI * Mathf.Clamp01(t / 0.6f)) * 0.12f;
            // The rebound peaks at 0.12 down at t = 0.3 and is zero from t = 0.6. At t = 0.5 it is
            // sin(150°) × 0.12 = 0.06.
            visual.position += Vector3.down * rebound;
            foreach (Joint j in joints)
            {
                // Positions are reset every call because the neck is moved in world space below;
                // without this the shifts would pile up frame after frame.
                j.Bone.localPosition = j.NeutralPosition;
                float settled = Smooth(Mathf.InverseLerp(0.22f, 0.94f, t));
                Vector3 euler = Vector3.Lerp(j.Brace, j.Rest, settled);
                if (j.Bone.name == "Chest") euler.x += breath * 0.7f;
                if (j.Bone.name == "UpperChest") euler.x += breath * 0.35f;
                if (j.Bone.name == "Neck") euler.x += groundedHeadLift * 0.4f * settled;
                if (j.Bone.name == "Head") euler.x += groundedHeadLift * 0.6f * settled;
                // Conjugating by Basis turns an Euler rotation about the visual's axes into the
                // bone's local frame.
                Quaternion bend = j.Basis * Quaternion.Euler(euler) * Quaternion.Inverse(j.Basis);
                Quaternion target = j.Neutral * bend;
                j.Bone.localRotation = Quaternion.Slerp(j.Start, target, Smooth(Mathf.Clamp01(t / 0.3f)));
            }
            Transform neck = Bone("Neck");
            // groundedHeadRaise takes effect only as the root settles, so the standing start is
            // unaffected.
            if (neck != null) neck.position += Vector3.up * groundedHeadRaise * settle;
            RelaxGroundArm("Left", -1f, Smooth(Mathf.InverseLerp(0.35f, 0.95f, t)));
            RelaxGroundArm("Right", 1f, Smooth(Mathf.InverseLerp(0.35f, 0.95f, t)));
        }

        /// <summary>
        /// Returns null for names the rig lacks; every caller checks for that.
        /// </summary>
        Transform Bone(string name) { Transform b; return bones.TryGetValue(name, out b) ? b : null; }

        // Lays each arm out sideways toward the ground, kept above the floor
        // while lying there.
        void RelaxGroundArm(string side, float sign, float weight)
        {
            Transform upper = Bone(side + "UpperArm"), lower = Bone(side + "LowerArm"), hand = Bone(side + "Hand");
            // Arms stay under joint control until t = 0.35, when weight becomes positive.
            if (upper == null || lower == null || hand == null || weight <= 0f) return;
            float armLength = Vector3.Distance(upper.position, lower.position) + Vector3.Distance(lower.position, hand.position);
            Vector3 outward = visual.right * sign;
            // With an arm 0.6 long, the target is 0.3 down, 0.21 outward and 0.42 along -visual.up
            // from the shoulder.
            Vector3 target = upper.position + Vector3.down * armLength * 0.5f + outward * armLength * 0.35f - visual.up * (armLength * 0.7f);
            // Keeps the hand target at least half an arm length above the floor while lying.
            if (!transported && !float.IsNaN(floor)) target.y = Mathf.Max(target.y, floor + armLength * 0.5f);
            SolveLimb(upper, lower, hand, target, outward + visual.up * 0.25f, weight);
        }

        void SetCarrier(PlayerCorpseCarrier next)
        {
            // Spring and cached carrier data are reset on every change, including when the carrier
            // becomes null.
            carrier = next; carrierHips = null; carrierChest = null; carrierSkins = null;
            carryWeight = 0f; swing = swingVelocity = Vector2.zero;
            lastCarrierVelocity = Vector3.zero;
            if (carrier == null) return;
            Animator a = carrier.GetComponentInChildren<Animator>();
            if (a != null && a.isHuman) {
                carrierHips = a.GetBoneTransform(HumanBodyBones.Hips);
                // UpperChest is preferred and Chest used when the rig lacks it. Both stay null for
                // non-humanoid rigs, which uses the fallbacks in AdvanceCarry.
                carrierChest = a.GetBoneTransform(HumanBodyBones.UpperChest) ?? a.GetBoneTransform(HumanBodyBones.Chest);
            }
            if (a != null) carrierSkins = CollectBodySkins(a.transform);
            lastCarrierPosition = carrier.transform.position;
            lastCarrierYaw = carrier.transform.eulerAngles.y;
            carryPhase = 0f;
            // Also set when the carrier arrives, so after being put down the body holds its final
            // pose without breathing or floor clamping.
            transported = true;
        }

        void AdvanceCarry(float deltaTime)
        {
            markerBodyFrame = -1;
            // Caps the step at 0.1 s so a long frame cannot make speed or acceleration spike.
            float dt = Mathf.Clamp(deltaTime, 0f, 0.1f);
            Vector3 displacement = carrier.transform.position - lastCarrierPosition;
            float yaw = carrier.transform.eulerAngles.y;
            Vector3 velocity = dt > 1e-4f ? displacement / dt : Vector3.zero;
            // A move of more than 2 m in one frame is treated as a jump, and velocity is zeroed.
            if (displacement.sqrMagnitude > 4f) velocity = Vector3.zero; // checkpoint teleport
            // Velocity expressed in the carrier's yaw frame, with z along its heading.
            Vector3 localVelocity = Quaternion.Inverse(Quaternion.Euler(0f, yaw, 0f)) * velocity;
            Vector3 localAcceleration = dt > 1e-4f ? (velocity - lastCarrierVelocity) / dt : Vector3.zero;
            localAcceleration = Quaternion.Inverse(Quaternion.Euler(0f, yaw, 0f)) * localAcceleration;
            // Turn rate in degrees per second, taking the shortest way around 360°.
            float turn = dt > 1e-4f ? Mathf.DeltaAngle(lastCarrierYaw, yaw) / dt : 0f;
            float speed = new Vector2(localVelocity.x, localVelocity.z).magnitude;
            // The phase advances π per 1.9 m, so one bob cycle spans 3.8 m. Each frame counts at
            // most 1 m.
            carryPhase += Mathf.Min(displacement.magnitude, 1f) / 1.9f * Mathf.PI;
            // Bob strength reaches full at 5 m/s and changes by at most 3 per second.
            carryWeight = Mathf.MoveTowards(carryWeight, Mathf.Clamp01(speed / 5f), dt * 3f);
            // The body leans against acceleration by 0.35° per m/s², clamped to ±6°, plus a bob of
            // up to 8° in pitch. The sideways value also leans against turning.
            Vector2 target = new Vector2(
                Mathf.Clamp(-localAcceleration.z * 0.35f, -6f, 6f) + Mathf.Sin(carryPhase) * carryWeight * 8f,
                Mathf.Clamp(-localAcceleration.x * 0.35f - turn * CarryClearance, -6f, 6f));
            // Explicit spring steps of at most 1/120 s, stiffness 36 and damping 7, stay stable
            // for any dt. For dt = 0.05 that is six steps. A dt of zero runs none.
            for (float remaining = dt; remaining > 0f; )
            {
                float step = Mathf.Min(remaining, 1f / 120f);
                swingVelocity += ((target - swing) * 36f - swingVelocity * 7f) * step;
                swing += swingVelocity * step;
                // Swing is capped at 16° total.
                swing = Vector2.ClampMagnitude(swing, 16f);
                remaining -= step;
            }
            lastCarrierPosition = carrier.transform.position;
            lastCarrierVelocity = velocity;
            lastCarrierYaw = yaw;
            Quaternion heading = Quaternion.Euler(0f, yaw, 0f);
            Vector3 forward = heading * Vector3.forward, right = heading * Vector3.right;

            // Face the carrier's heading with a slight forward tilt.
            visual.rotation = heading * Quaternion.Euler(-10f, 0f, 0f) * originalRotation;
            // The root is reset first so the world-space offsets below start from the standing
            // placement each frame.
            visual.localPosition = originalPosition;
            foreach (Joint j in joints)
            {
                j.Bone.localPosition = j.NeutralPosition;
                Vector3 brace = Vector3.zero;
                switch (j.Bone.name)
                {
                    case "Spine": brace.x = -14f; break;
                    case "Chest": brace.x = -10f; break;
                    case "Neck": brace = new Vector3(-5f, -6f, 2f); break;
                    case "Head": brace = new Vector3(-12f, -10f, 8f); break;
                    case "LeftHand": case "RightHand": brace.x = 12f; break;
                    case "LeftFoot": brace.x = 12f; break;
                    case "RightFoot": brace.x = 12f; break;
                }
                // The same visual-axis bend as in ApplyPose, applied in full with no blend from
                // Start.
                j.Bone.localRotation = j.Neutral * j.Basis * Quaternion.Euler(brace) * Quaternion.Inverse(j.Basis);
            }
            Transform hips = Bone("Hips"), neck = Bone("Neck");
            if (hips == null) return;
            // Hip-to-neck length scales the offsets below; 0.28 is used when the rig has no Neck.
            float neckSeparation = neck != null ? Vector3.Distance(hips.position, neck.position) : 0.28f;
            // Without a humanoid carrier, the hip point is taken 0.65 below the carrier's origin.
            Vector3 carrierHipPoint = carrierHips != null ? carrierHips.position : carrier.transform.position - Vector3.up * 0.65f;
            Vector3 carrierBackPoint = carrierChest != null
                ? carrierChest.position + Vector3.up * neckSeparation * 0.05f
                : carrierHipPoint + Vector3.up * neckSeparation * 0.65f;
            // Puts the carried hips on the carrier's back point before separation is measured.
            visual.position += carrierBackPoint - hips.position;

            // Push the carried body back until its skinned torso clears the
            // carrier's, then move the neck back while the head still overlaps.
            Matrix4x4 bodyFrame = Matrix4x4.Rotate(Quaternion.Inverse(heading));
            // The frame rotates by the inverse heading, so z is the carrier's forward axis. That
            // is the axis the passes below compare and push along.
            BodyBounds carrierBody = MeasureBody(carrierSkins, bodyFrame);
            BodyBounds carried = MeasureBody(bodySkins, bodyFrame);
            // Both lists are non-null here, because a null list measures no torso;
            // BackContactSeparation depends on that.
            if (carried.HasTorso && carrierBody.HasTorso)
            {
                for (int pass = 0; pass < 5; pass++)
                {
                    // The neck move changes the skin, so later passes measure again.
                    if (pass > 0) carried = MeasureBody(bodySkins, bodyFrame);
                    float separation = BackContactSeparation(carrierBody, carried);
                    // Separation can be negative. The body then moves forward until the backs are
                    // exactly BackContactClearance apart.
                    visual.position -= forward * separation;
                    // Keeps the head bounds in step with the root move without baking again.
                    carried.Head.center -= Vector3.forward * separation;
                    if (!carried.HasHead || neck == null) break;
                    float neckNeeded = RequiredSeparation(carrierBody.Torso, carried.Head);
                    if (carrierBody.HasHead) neckNeeded = Mathf.Max(neckNeeded, RequiredSeparation(carrierBody.Head, carried.Head));
                    if (neckNeeded <= 1e-4f) break;
                    neck.position -= forward * neckNeeded;
                }
            }
            else visual.position -= forward * neckSeparation * 1.6f; // no measured torsos
            Dangle("Left", -1f, forward, right);
            Dangle("Right", 1f, forward, right);
        }

        // Compares the carrier's rear and the carried body's front torso
        // profiles, binned by height over their shared range; falls back to
        // the torso bounds when they share no height or no bin.
        float BackContactSeparation(BodyBounds carrierBody, BodyBounds carriedBody)
        {
            // Shared height of both torsos. For torsos spanning 0.9..1.5 and 1.1..1.8 it is
            // 1.1..1.5, so each bin is 0.0125 tall.
            float lower = Mathf.Max(carrierBody.Torso.min.y, carriedBody.Torso.min.y);
            float upper = Mathf.Min(carrierBody.Torso.max.y, carriedBody.Torso.max.y);
            if (upper - lower < 1e-3f)
                return carriedBody.Torso.max.z - carrierBody.Torso.min.z + BackContactClearance;

            for (int i = 0; i < CarryProfileBins; i++) {
                carrierBackProfile[i] = float.PositiveInfinity;
                carriedFrontProfile[i] = float.NegativeInfinity;
            }
            // Reads the TorsoPoints written by the most recent MeasureBody of each skin list in
            // the carrier frame, so those calls must come first.
            FillProfile(carrierSkins, lower, upper, carrierBackProfile, true);
            FillProfile(bodySkins, lower, upper, carriedFrontProfile, false);
            float needed = float.NegativeInfinity;
            // Only heights where both bodies have points count, and the worst overlap decides.
            for (int i = 0; i < CarryProfileBins; i++)
                if (float.IsFinite(carrierBackProfile[i]) && float.IsFinite(carriedFrontProfile[i]))
                    needed = Mathf.Max(needed, carriedFrontProfile[i] - carrierBackProfile[i] + BackContactClearance);
            return float.IsFinite(needed) ? needed : carriedBody.Torso.max.z - carrierBody.Torso.min.z + BackContactClearance;
        }

        static void FillProfile(System.Collections.Generic.List<BodySkin> sources, float lower,
            float upper, float[] profile, bool rear)
        {
            foreach (BodySkin source in sources) IncludeProfile(source.TorsoPoints, lower, upper, profile, rear);
        }

        static void IncludeProfile(Vector3[] points, float lower, float upper, float[] profile, bool rear)
        {
            foreach (Vector3 point in points) {
                if (point.y < lower || point.y > upper) continue;
                // A point at exactly upper would index past the end, so it is clamped into the
                // last bin.
                int index = Mathf.Clamp((int)((point.y - lower) / (upper - lower) * profile.Length), 0, profile.Length - 1);
                // The carrier's back is its smallest z, the carried front its largest z.
                profile[index] = rear ? Mathf.Min(profile[index], point.z) : Mathf.Max(profile[index], point.z);
            }
        }

        static float RequiredSeparation(Bounds carrierBody, Bounds carriedBody)
        {
            // Vertical overlap allows a CarryClearance margin; sideways overlap must be real.
            if (carriedBody.max.y < carrierBody.min.y - CarryClearance
                || carriedBody.min.y > carrierBody.max.y + CarryClearance
                || carriedBody.max.x < carrierBody.min.x || carriedBody.min.x > carrierBody.max.x)
                return 0f; // no overlap
            // For a head at max z 0.1 against a torso at min z -0.05, this returns 0.175. It never
            // returns below zero.
            return Mathf.Max(0f, carriedBody.max.z - carrierBody.min.z + CarryClearance);
        }

        // Lets the arms and legs hang from the carried body, swayed by the
        // carry swing.
        void Dangle(string side, float sign, Vector3 forward, Vector3 right)
        {
            // Swing degrees become radians, used as small sideways offsets: 8° gives about 0.14.
            Vector3 sway = forward * (swing.x * Mathf.Deg2Rad) + right * (swing.y * Mathf.Deg2Rad);
            Transform upper = Bone(side + "UpperArm"), lower = Bone(side + "LowerArm"), hand = Bone(side + "Hand");
            if (upper != null && lower != null && hand != null)
            {
                float length = Vector3.Distance(upper.position, lower.position) + Vector3.Distance(lower.position, hand.position);
                // Mostly down and ahead. The left arm takes the full sway and the right 0.8 of it,
                // so the arms do not move in lockstep.
                Vector3 direction = (Vector3.down + forward * 0.8f + sway * (sign < 0 ? 1f : 0.8f) + right * sign * 0.08f).normalized;
                // Aiming at 98% of the length keeps the arm slightly bent.
                SolveLimb(upper, lower, hand, upper.position + direction * length * 0.98f, right * sign + forward * 0.2f, 1f);
            }
            Transform thigh = Bone(side + "UpperLeg"), shin = Bone(side + "LowerLeg"), foot = Bone(side + "Foot");
            if (thigh == null || shin == null || foot == null) return;
            float upperLength = Vector3.Distance(thigh.position, shin.position), lowerLength = Vector3.Distance(shin.position, foot.position);
            // The knee spreads sideways and forward; the thigh is turned so the shin joint points
            // there.
            Vector3 knee = thigh.position + (Vector3.down * 0.4f + right * sign * 0.6f + forward * 0.75f).normalized * upperLength;
            thigh.rotation = Quaternion.FromToRotation(shin.position - thigh.position, knee - thigh.position) * thigh.rotation;
            Vector3 lag = (Vector3.down + sway * 0.7f + forward * 0.08f).normalized;
            // The shin hangs under gravity with 0.7 of the sway.
            shin.rotation = Quaternion.FromToRotation(foot.position - shin.position, lag * lowerLength) * shin.rotation;
        }

        /// <summary>
        /// Two-bone solve by the law of cosines. weight blends from the previous rotations, where 0
        /// leaves the limb unchanged and 1 applies the full solve.
        /// </summary>
        static void SolveLimb(Transform upper, Transform lower, Transform end, Vector3 target, Vector3 bendHint, float weight)
        {
            Quaternion oldUpper = upper.rotation, oldLower = lower.localRotation;
            Vector3 root = upper.position;
            float a = Vector3.Distance(root, lower.position), b = Vector3.Distance(lower.position, end.position);
            if (a < 1e-4f || b < 1e-4f) return;
            Vector3 direction = target - root;
            // The reach is clamped so a triangle always exists: above |a - b| and below 99.5% of a
            // + b.
            float length = Mathf.Clamp(direction.magnitude, Mathf.Abs(a - b) + 1e-4f, (a + b) * 0.995f);
            direction = direction.sqrMagnitude > 1e-6f ? direction.normalized : Vector3.down;
            Vector3 hint = Vector3.ProjectOnPlane(bendHint, direction);
            if (hint.sqrMagnitude < 1e-6f) hint = Vector3.Cross(direction, Vector3.forward);
            if (hint.sqrMagnitude < 1e-6f) hint = Vector3.Cross(direction, Vector3.right);
            // Distance from the root along the reach to the elbow's foot. With a = 0.3, b = 0.25
            // and length 0.4 it is 0.234, and the elbow sits 0.188 off that line toward the hint.
            float along = (a * a - b * b + length * length) / (2f * length);
            Vector3 bend = root + direction * along + hint.normalized * Mathf.Sqrt(Mathf.Max(0f, a * a - along * along));
            upper.rotation = Quaternion.FromToRotation(lower.position - root, bend - root) * upper.rotation;
            lower.rotation = Quaternion.FromToRotation(end.position - lower.position, root + direction * length - lower.position) * lower.rotation;
            Quaternion newLower = lower.localRotation;
            upper.rotation = Quaternion.Slerp(oldUpper, upper.rotation, weight);
            // The lower bone is blended in local space, so it stays relative to the already
            // blended upper bone.
            lower.localRotation = Quaternion.Slerp(oldLower, newLower, weight);
        }

        // Lifts the body so the lowest torso vertex sits just above the floor;
        // when aligning the rest pose it is also lowered onto it.
        void ClampToFloor(bool alignRestPose = false)
        {
            if (float.IsNaN(floor)) return;
            BodyBounds b = MeasureBody(bodySkins, Matrix4x4.identity);
            if (!b.HasTorso) return;
            float min = b.Torso.min.y;
            // A plain clamp only lifts. Alignment also lowers a floating body onto floor +
            // GroundClearance.
            if (alignRestPose || min < floor + GroundClearance) visual.position += Vector3.up * (floor + GroundClearance - min);
        }

        /// <summary>
        /// Leaves the rig in the settled rest pose and sets restPosition, groundedHeadLift and
        /// groundedHeadRaise. Callers re-pose if they need another t.
        /// </summary>
        void AlignRestPoseToFloor()
        {
            ApplyPose(1f, 0f);
            ClampToFloor(true);
            restPosition = visual.localPosition;

            // While the head is below the floor, lift it in 5° steps, then
            // raise the neck by any remaining overlap.
            for (int correction = 0; correction < 13 && !float.IsNaN(floor); correction++) {
                // At most 13 steps of 5°, stopping at the 65° cap.
                BodyBounds bounds = MeasureBody(bodySkins, Matrix4x4.identity);
                if (!bounds.HasHead || bounds.Head.min.y >= floor + GroundClearance || groundedHeadLift >= 65f) break;
                groundedHeadLift += 5f;
                ApplyPose(1f, 0f);
            }
            ApplyPose(1f, 0f);
            // Lifting the head can move the torso, so the body is snapped again before the neck
            // fallback.
            ClampToFloor(true);
            restPosition = visual.localPosition;
            for (int correction = 0; correction < 3 && !float.IsNaN(floor); correction++) {
                BodyBounds bounds = MeasureBody(bodySkins, Matrix4x4.identity);
                if (!bounds.HasHead || bounds.Head.min.y >= floor + GroundClearance) break;
                // For a head 0.02 under floor + GroundClearance, the neck is raised by 0.02.
                // ApplyPose applies it in full at t = 1.
                groundedHeadRaise += floor + GroundClearance - bounds.Head.min.y;
                ApplyPose(1f, 0f);
                ClampToFloor(true);
                restPosition = visual.localPosition;
            }
        }

        // Vertices are sorted into torso and head by their dominant bone once,
        // at capture; each measure bakes the current skinned mesh.
        static System.Collections.Generic.List<BodySkin> CollectBodySkins(Transform root)
        {
            var skins = new System.Collections.Generic.List<BodySkin>();
            // Only active renderers with CPU-readable meshes are used, since the vertices must be
            // read back.
            foreach (SkinnedMeshRenderer skin in root.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                Mesh mesh = skin.sharedMesh;
                if (mesh == null || !mesh.isReadable) continue;
                Transform[] bones = skin.bones;
                var torso = new System.Collections.Generic.List<int>();
                var head = new System.Collections.Generic.List<int>();
                // Weights are stored flat; counts gives each vertex's share, walked with the
                // running index w.
                NativeArray<BoneWeight1> weights = mesh.GetAllBoneWeights();
                NativeArray<byte> counts = mesh.GetBonesPerVertex();
                int w = 0;
                for (int v = 0; v < counts.Length; v++)
                {
                    float dominant = 0f;
                    string bone = null;
                    for (int c = 0; c < counts[v]; c++)
                    {
                        BoneWeight1 influence = weights[w++];
                        // The strongest influence wins, and on ties the first is kept. A vertex
                        // with no valid positive weight gets no bone.
                        if (influence.boneIndex < bones.Length && bones[influence.boneIndex] != null && influence.weight > dominant)
                        {
                            dominant = influence.weight;
                            bone = bones[influence.boneIndex].name;
                        }
                    }
                    // Vertices driven by limbs, the tail or nothing are left out of both sets.
                    switch (bone)
                    {
                        case "Hips": case "Spine": case "Chest": case "UpperChest":
                            torso.Add(v); break;
                        case "Neck": case "Head":
                            head.Add(v); break;
                    }
                }
                // TorsoPoints is allocated once here and overwritten by each MeasureBody.
                skins.Add(new BodySkin { Renderer = skin, Torso = torso.ToArray(), Head = head.ToArray(), TorsoPoints = new Vector3[torso.Count] });
            }
            return skins;
        }

        /// <summary>
        /// The Has flags tell whether the matching Bounds holds any point; otherwise it is default.
        /// </summary>
        struct BodyBounds { public Bounds Torso, Head; public bool HasTorso, HasHead; }

        /// <summary>
        /// Torso and Head index the mesh's vertices; TorsoPoints holds the last measured torso
        /// positions.
        /// </summary>
        sealed class BodySkin { public SkinnedMeshRenderer Renderer; public int[] Torso, Head; public Vector3[] TorsoPoints; }

        /// <summary>
        /// Bounds are merged over all skins. With identity they are in world space; otherwise the
        /// world points pass through worldToFrame. Stored indices assume the baked mesh keeps the
        /// shared mesh's vertex order.
        /// </summary>
        BodyBounds MeasureBody(System.Collections.Generic.List<BodySkin> sources, Matrix4x4 worldToFrame)
        {
            BodyBounds b = default;
            if (sources == null) return b;
            if (measurement == null) measurement = new Mesh { name = "Downed body surface measurement" };
            foreach (BodySkin source in sources)
            {
                SkinnedMeshRenderer skin = source.Renderer;
                if (skin == null || skin.sharedMesh == null) continue;
                // Every skin bakes into the same mesh, so vertices are read out before the next
                // bake.
                skin.BakeMesh(measurement, true);
                measurement.GetVertices(vertices);
                Matrix4x4 transform = worldToFrame * skin.transform.localToWorldMatrix;
                // Torso positions are also kept for BackContactSeparation.
                for (int i = 0; i < source.Torso.Length; i++) { Vector3 point = transform.MultiplyPoint3x4(vertices[source.Torso[i]]); source.TorsoPoints[i] = point; Include(ref b.Torso, ref b.HasTorso, point); }
                for (int i = 0; i < source.Head.Length; i++) Include(ref b.Head, ref b.HasHead, transform.MultiplyPoint3x4(vertices[source.Head[i]]));
            }
            return b;
        }

        static void Include(ref Bounds bounds, ref bool found, Vector3 point)
        {
            // The first point starts a zero-size box, so the origin is never pulled in by default
            // Bounds.
            if (found) bounds.Encapsulate(point);
            else { bounds = new Bounds(point, Vector3.zero); found = true; }
        }

        /// <summary>
        /// Smoothstep, 3t² - 2t³. At t = 0.25 it gives 0.156 and at t = 0.5 it gives 0.5.
        /// </summary>
        static float Smooth(float t) => t * t * (3f - 2f * t);

        void OnDestroy()
        {
            if (measurement == null) return;
            // Destroy is deferred and only usable in play mode, so edit mode uses
            // DestroyImmediate.
            if (Application.isPlaying) Destroy(measurement); else DestroyImmediate(measurement);
        }

        /// <summary>
        /// Start is the bone's pose at capture, Neutral and NeutralPosition its idle pose at
        /// BeginCollapse, Basis maps bone to visual space, and Brace and Rest are Euler bends in
        /// degrees.
        /// </summary>
        sealed class Joint { public Transform Bone; public Quaternion Start, Neutral, Basis; public Vector3 NeutralPosition, Brace, Rest; }
    }
}
