/*
 * Plays a short procedural crouch-and-land pose on a humanoid rig by rotating named bones on top
 * of the Animator's pose each frame. The timeline is the elapsed field, which this component never
 * advances itself: ApplyMovementTime and ApplyReplicatedTime set it, and Stop ends it. Update
 * undoes last frame's pose, reads the FoxMove input and asks PlayerMovement to begin the move.
 * LateUpdate, which runs after the Animator, samples the pose at elapsed. Each pose is reverted at
 * the start of the next Tick or Sample, so the offsets never stack from frame to frame.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Player
{
    [DefaultExecutionOrder(108)]
    [DisallowMultipleComponent]
    public sealed class PlayerFoxMove : MonoBehaviour
    {
        /// <summary>
        /// Length of the move in seconds. Elapsed equal to this value means idle, and it is also
        /// the starting value.
        /// </summary>
        public const float Duration = 0.9f;
        private PlayerMovement movement;
        private Animator animator;
        private Transform visual;
        private InputAction action;
        private readonly Dictionary<string, Joint> joints = new Dictionary<string, Joint>();
        private Transform hips;
        private Vector3 hipsRest, hipsBefore, hipsApplied;
        private float height, elapsed = Duration;
        private bool posed;
        public bool IsPlaying { get { return elapsed < Duration; } }
        /// <summary>
        /// While playing this reports at least 0.001, so 0 can stand for stopped.
        /// ApplyReplicatedTime turns 0 back into Duration.
        /// </summary>
        public float NetworkTime { get { return IsPlaying ? Mathf.Max(0.001f, elapsed) : 0f; } }
        /// <summary>
        /// Returns the existing component or adds one, so repeated calls never create duplicates.
        /// </summary>
        public static PlayerFoxMove Ensure(GameObject actor)
        {
            PlayerFoxMove existing = actor.GetComponent<PlayerFoxMove>();
            return existing != null ? existing : actor.AddComponent<PlayerFoxMove>();
        }
        private void Awake() { movement = GetComponent<PlayerMovement>(); }
        /// <summary>
        /// The move is refused while gameplay input is blocked, when an active room is not in the
        /// Stage phase, or while this actor carries a cart, gathers, attacks with a tool or emotes.
        /// Each of these companion components is checked only when it is present.
        /// </summary>
        private bool CanPlay()
        {
            IRoomSession session = RoomSession.Current;
            return PlayerOwnership.CanControl(this)
                && movement != null && movement.isActiveAndEnabled
                && !InputManager.GameplayBlocked
                && !PlayerActionGate.IsBlocked(gameObject)
                && (!session.IsActive || session.Phase == RoomPhase.Stage)
                && (!(GetComponent<PlayerCartCarry>() is PlayerCartCarry carry) || !carry.IsCarrying)
                && (!(GetComponent<ResourceGatherer>() is ResourceGatherer gatherer) || !gatherer.IsWorking)
                && (!(GetComponent<PlayerToolWorkAnimation>() is PlayerToolWorkAnimation work) || !work.IsAttacking)
                && (!(GetComponent<PlayerEmote>() is PlayerEmote emote) || !emote.IsPlaying);
        }

        internal bool CanPerform { get { return CanPlay(); } }
        /// <summary>
        /// The value is clamped into 0..Duration, so any value at or past Duration ends playback.
        /// </summary>
        internal void ApplyMovementTime(float seconds) { elapsed = Mathf.Clamp(seconds, 0f, Duration); }
        private void Update()
        {
            if (SimulationTime.Advancing) Tick(SimulationTime.deltaTime);
        }
        /// <summary>
        /// Restore runs even when this client does not control the actor, so a pose left by the
        /// last LateUpdate is still reverted. Starting needs the button pressed this frame, a
        /// grounded actor and no move in progress. PlayerMovement does the actual start.
        /// </summary>
        private void Tick(float deltaTime)
        {
            Restore();
            if (!PlayerOwnership.CanControl(this)) return;
            action = InputManager.Resolve()?.FindPresentationAction("Player/FoxMove");
            if (!CanPlay()) { Stop(); return; }
            if (!IsPlaying && action != null && action.WasPressedThisFrame() && movement.IsGrounded) movement.TryBeginFoxMove();
        }
        public void ApplyReplicatedTime(float seconds)
        {
            // NaN, infinity, any value outside the open range (0, Duration), or an executed actor
            // all map to Duration, meaning not playing.
            elapsed = !float.IsNaN(seconds) && !float.IsInfinity(seconds) && seconds > 0f && seconds < Duration
                && !(GetComponent<PlayerExecutionState>() is PlayerExecutionState execution && execution.IsExecuted)
                ? seconds : Duration;
        }
        /// <summary>
        /// Restore comes first, so the bones are back on the Animator's pose before the timeline
        /// ends.
        /// </summary>
        public void Stop() { Restore(); elapsed = Duration; movement?.CancelFoxMove(); }
        private void OnDisable() { Stop(); }
        /// <summary>
        /// An execution cancels the move outright. Otherwise the pose is sampled after the Animator
        /// has written this frame's bones.
        /// </summary>
        private void LateUpdate() { if (!SimulationTime.Advancing) return; if (GetComponent<PlayerExecutionState>() is PlayerExecutionState execution && execution.IsExecuted) { Stop(); return; } if (IsPlaying) Sample(elapsed); }

        /// <summary>
        /// Binding happens once: after hips is found, later calls return at once. Each bone's world
        /// matrix at bind time is rebuilt from the skinned meshes as the renderer matrix times the
        /// inverse bind pose. This keeps the rest pose independent of the current animation.
        /// </summary>
        private bool Bind()
        {
            if (hips != null) return true;
            animator = GetComponentInChildren<Animator>(); if (animator == null) return false;
            visual = animator.transform;
            Dictionary<Transform, Matrix4x4> bindPose = new Dictionary<Transform, Matrix4x4>();
            foreach (SkinnedMeshRenderer renderer in visual.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (renderer.sharedMesh == null) continue;
                Matrix4x4[] poses = renderer.sharedMesh.bindposes;
                for (int i = 0; i < poses.Length && i < renderer.bones.Length; i++)
                    if (renderer.bones[i] != null) bindPose[renderer.bones[i]] = renderer.transform.localToWorldMatrix * poses[i].inverse;
            }
            string[] names = { "Hips", "Spine", "Chest", "UpperChest", "Neck", "Head",
                "LeftUpperArm", "LeftLowerArm", "LeftHand", "RightUpperArm", "RightLowerArm", "RightHand",
                "LeftUpperLeg", "LeftLowerLeg", "LeftFoot", "RightUpperLeg", "RightLowerLeg", "RightFoot" };
            foreach (Transform bone in visual.GetComponentsInChildren<Transform>())
            {
                // Only the eighteen listed humanoid names that also have a bind pose become
                // joints.
                if (System.Array.IndexOf(names, bone.name) < 0 || !bindPose.TryGetValue(bone, out Matrix4x4 pose)) continue;
                // rest is the bone's rotation relative to its parent at bind time. A parent with
                // no bind pose falls back to its current world matrix. basis maps angles given in
                // actor space into the bone's bind frame for Pose.
                Matrix4x4 parentPose = bindPose.TryGetValue(bone.parent, out Matrix4x4 mapped) ? mapped : bone.parent.localToWorldMatrix;
                joints[bone.name] = new Joint { bone = bone, rest = (parentPose.inverse * pose).rotation,
                    basis = Quaternion.Inverse(pose.rotation) * transform.rotation };
                if (bone.name == "Hips") { hips = bone; hipsRest = (parentPose.inverse * pose).GetColumn(3); }
            }
            if (hips != null)
            {
                CharacterController capsule = GetComponent<CharacterController>();
                float floor = capsule != null ? capsule.center.y - capsule.height * 0.5f : 0f;
                // height is the bind height of the hips above the floor in actor space. The floor
                // is the capsule bottom, or the left foot when there is no capsule. For example,
                // capsule center 0.9 and height 1.8 give floor 0, and hips at 0.95 then give
                // height 0.95. The result is never below 0.1.
                if (capsule == null && joints.TryGetValue("LeftFoot", out Joint foot)) floor = transform.InverseTransformPoint(bindPose[foot.bone].GetColumn(3)).y;
                height = Mathf.Max(0.1f, transform.InverseTransformPoint(bindPose[hips].GetColumn(3)).y - floor);
            }
            return hips != null;
        }

        public void Sample(float seconds)
        {
            Restore();
            if (!Bind()) return;
            // raw is progress from 0 to 1. weight fades in over the first 10% and out over the
            // last 16%. Traced at seconds 0.45: raw is 0.5, weight is 1, crouch is about 0.93 (its
            // fade-out runs from raw 0.42 to 0.9) and landing is 0. The hips then pitch about 63
            // degrees and drop about 15% of height.
            float raw = Mathf.Clamp01(seconds / Duration), weight = Smooth(0f, .10f, raw) * (1f - Smooth(.84f, 1f, raw));
            if (weight <= 0f) return;
            // before holds the Animator's result, so Pose can blend from it and Restore can put it
            // back.
            foreach (Joint j in joints.Values) j.before = j.bone.localRotation;
            hipsBefore = hips.localPosition; posed = true;
            float crouch = Smooth(.015f, .16f, raw) * (1f - Smooth(.42f, Duration, raw));
            // landing has two bumps: a short one at the very start and a weaker one, scaled by
            // 0.65, from about raw 0.52 to 0.92.
            float landing = Smooth(0f, .10f, raw) * (1f - Smooth(.10f, .23f, raw))
                + .65f * Smooth(.52f, .62f, raw) * (1f - Smooth(.62f, .92f, raw));
            float stretch = 68f * crouch + 10f * landing;
            Pose("Hips", new Vector3(stretch, 0f, 0f), weight);
            Pose("Spine", new Vector3(-6f * crouch, 0f, 0f), weight); Pose("Chest", Vector3.zero, weight);
            Pose("UpperChest", Vector3.zero, weight);
            Pose("Neck", new Vector3(-14f * crouch, 0f, 0f), weight); Pose("Head", new Vector3(-23f * crouch, 0f, 0f), weight);
            foreach (string side in new[] { "Left", "Right" })
            {
                // mirror flips the sideways angles so the right limbs mirror the left.
                float mirror = side == "Left" ? 1f : -1f;
                Pose(side + "UpperArm", new Vector3(-80f * crouch + 18f * landing, 0f, mirror * 76f), weight);
                Pose(side + "LowerArm", new Vector3(0f, -mirror * (12f + 18f * landing), 0f), weight);
                Pose(side + "Hand", Vector3.zero, weight);
                Pose(side + "UpperLeg", new Vector3(-52f * landing - 22f * crouch, 0f, -mirror * 6f), weight);
                Pose(side + "LowerLeg", new Vector3(90f * landing + 18f * crouch, 0f, 0f), weight);
                Pose(side + "Foot", new Vector3(-25f * landing, 0f, 0f), weight);
            }
            float rise = height * (-.16f * crouch - .22f * landing);
            Vector3 worldOffset = transform.up * rise * transform.lossyScale.y;
            // The drop is taken along the actor's up axis and scaled by its vertical scale. It is
            // then converted into the hips' parent space and blended from the animated position by
            // weight.
            hips.localPosition = Vector3.Lerp(hipsBefore, hipsRest + hips.parent.InverseTransformVector(worldOffset), weight);
            hipsApplied = hips.localPosition;
            // applied records the rotations written this frame. Restore reverts only bones still
            // at these values, so anything the Animator rewrote is left alone.
            foreach (Joint j in joints.Values) j.applied = j.bone.localRotation;
        }

        private void Pose(string name, Vector3 angles, float weight)
        {
            if (!joints.TryGetValue(name, out Joint joint)) return;
            // Conjugating by basis turns an Euler offset, authored around actor axes, into a
            // rotation in the bone's local frame. At full weight the bone sits at rest times that
            // offset and ignores the animated rotation.
            Quaternion motion = joint.basis * Quaternion.Euler(angles) * Quaternion.Inverse(joint.basis);
            joint.bone.localRotation = Quaternion.Slerp(joint.before, joint.rest * motion, weight);
        }
        /// <summary>
        /// The tolerances are 0.01 degrees for rotation and a squared distance of 0.000001 (1 mm)
        /// for the hips.
        /// </summary>
        private void Restore()
        {
            if (!posed) return;
            foreach (Joint j in joints.Values) if (j.bone != null && Quaternion.Angle(j.bone.localRotation, j.applied) < .01f) j.bone.localRotation = j.before;
            if (hips != null && (hips.localPosition - hipsApplied).sqrMagnitude < .000001f) hips.localPosition = hipsBefore;
            posed = false;
        }
        private static float Smooth(float a, float b, float value) { return Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(a, b, value)); }
        /// <summary>
        /// This is a class, not a struct, so the foreach loops can write before and applied through
        /// the dictionary values.
        /// </summary>
        private sealed class Joint { public Transform bone; public Quaternion rest, basis, before, applied; }
    }
}
