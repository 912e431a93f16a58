/*
 * Drives a sword swing on a humanoid rig from authored per-bone rotation tracks, loaded once from
 * a JSON resource and shared by all instances. Each instance binds to the rig entry for its
 * Animator's avatar, and two avatars reuse the fox tracks. Apply works over the pose already on
 * the bones: it saves each bone's local rotation, blends toward the sampled authored rotation, and
 * then softly limits how far the neck and head moved. Restore puts the saved rotations back.
 * FirstPerson samples only the fox hand and grip tracks.
 */
using System;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Combat
{
    /// <summary>Authored current-avatar retargets for bounded baseline-relative sword motion.</summary>
    public sealed class SwordClipMotion
    {
        /// <summary>
        /// The rotations array is indexed like Library.bones; hand and grip are read only by
        /// FirstPerson.
        /// </summary>
        [Serializable] public sealed class Frame
        {
            public Quaternion[] rotations;
            public Vector3 hand;
            public Quaternion grip;
        }
        /// <summary>
        /// clips[0] is used forward and clips[1] in reverse by both Apply and FirstPerson; the
        /// source timing fields are not read here.
        /// </summary>
        [Serializable] public sealed class Clip
        {
            public string source;
            public float sourceStart;
            public float sourceHit;
            public float sourceEnd;
            public Frame[] frames;
        }
        [Serializable] public sealed class Rig
        {
            public string avatar;
            public Clip[] clips;
        }
        [Serializable] public sealed class Library
        {
            /// <summary>
            /// Frames per second, used to turn seconds into frame indices.
            /// </summary>
            public int sampleRate;
            /// <summary>
            /// HumanBodyBones values, one per rotation slot in every frame.
            /// </summary>
            public int[] bones;
            public Rig[] rigs;
        }

        static Library library;
        readonly Rig rig;
        readonly Transform[] bones;
        /// <summary>
        /// Local rotations captured by the latest Apply and written back by Restore.
        /// </summary>
        readonly Quaternion[] rest;
        readonly Transform head, neck, character;
        /// <summary>
        /// Set by Apply, so Restore undoes a pose at most once.
        /// </summary>
        bool posed;

        static Library Data
        {
            get
            {
                // Loaded on first access and kept for the process.
                if (library == null)
                    library = JsonUtility.FromJson<Library>(
                        Resources.Load<TextAsset>("Combat/SwordClips").text);
                return library;
            }
        }

        public SwordClipMotion(Animator animator)
        {
            string avatarName = animator.avatar.name;
            // These two avatars share the fox retarget; every other avatar needs its own rig
            // entry.
            string clipAvatar = avatarName == "Platypus_SK_MasterAvatar"
                || avatarName == "Axolotl_SK_MasterAvatar"
                ? "fox_SK_MasterAvatar" : avatarName;
            rig = Array.Find(Data.rigs, r => r.avatar == clipAvatar);
            // Construction fails outright rather than running without tracks.
            if (rig == null)
                throw new InvalidOperationException("Sword clips must be retargeted for avatar: " + avatarName);
            bones = new Transform[Data.bones.Length];
            rest = new Quaternion[bones.Length];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = animator.GetBoneTransform((HumanBodyBones)Data.bones[i]);
            head = animator.GetBoneTransform(HumanBodyBones.Head);
            neck = animator.GetBoneTransform(HumanBodyBones.Neck);
            character = animator.transform;
        }

        /// <summary>
        /// The first-person sword hand: the fox retarget's hand track, forward or reverse clip.
        /// </summary>
        public static FirstPersonToolMotion.Pose FirstPerson(float seconds, bool reverse)
        {
            var source = Array.Find(Data.rigs, r => r.avatar == "fox_SK_MasterAvatar");
            if (source == null)
                throw new InvalidOperationException("Sword clips must hold the fox_SK_MasterAvatar rig.");
            // The boolean picks the reverse clip at index 1; the hand position is lerped and the
            // grip slerped between neighbouring frames.
            Sample(source.clips[reverse ? 1 : 0], seconds, out Frame a, out Frame b, out float t);
            return new FirstPersonToolMotion.Pose(Vector3.Lerp(a.hand, b.hand, t), Quaternion.Slerp(a.grip, b.grip, t));
        }

        /// <summary>
        /// Blends the authored bone rotations over this frame's animated pose by weight, then
        /// bounds how far the neck and head were carried away from their animation.
        /// </summary>
        public void Apply(float time, bool reverse, float weight)
        {
            // World rotations taken before the sword write are the baseline the softening measures
            // against.
            Quaternion neckBaseline = neck != null ? neck.rotation : Quaternion.identity;
            Quaternion headBaseline = head != null ? head.rotation : Quaternion.identity;
            Sample(rig.clips[reverse ? 1 : 0], time, out Frame a, out Frame b, out float t);
            for (int i = 0; i < bones.Length; i++)
            {
                if (bones[i] == null) continue;
                // rest is refreshed on every call, so Restore returns to this frame's pose from
                // before the write.
                rest[i] = bones[i].localRotation;
                var authored = Quaternion.Slerp(a.rotations[i], b.rotations[i], t);
                // A weight of 0 keeps the existing pose, and 1 takes the authored rotation fully.
                bones[i].localRotation = Quaternion.Slerp(rest[i], authored, weight);
            }
            posed = true;
            if (neck != null) neck.rotation = SoftenHeadRotation(neckBaseline, neck.rotation);
            if (head != null) head.rotation = SoftenHeadRotation(headBaseline, head.rotation);
        }

        static void Sample(Clip clip, float seconds, out Frame a, out Frame b, out float t)
        {
            // The time is clamped into the frame range. Example: at 30 samples per second, 0.25 s
            // gives 7.5, so frames 7 and 8 are blended with t = 0.5.
            float exact = Mathf.Clamp(seconds * Data.sampleRate, 0f, clip.frames.Length - 1);
            int first = Mathf.FloorToInt(exact);
            t = exact - first;
            a = clip.frames[first];
            // At or past the last frame, both samples are the same frame.
            b = clip.frames[Mathf.Min(first + 1, clip.frames.Length - 1)];
        }

        public void Restore()
        {
            // With no pose applied there is nothing saved to restore.
            if (!posed) return;
            for (int i = 0; i < bones.Length; i++)
                if (bones[i] != null) bones[i].localRotation = rest[i];
            posed = false;
        }

        // Bound bent-neck deviation from this frame's same-bone animation after the sword write.
        Quaternion SoftenHeadRotation(Quaternion baseline, Quaternion source)
        {
            // The deviation is the world-space rotation the sword write added on top of the
            // baseline.
            var deviation = source * Quaternion.Inverse(baseline);
            deviation.ToAngleAxis(out float angle, out var axis);
            // Folds the angle into -180..180 so the shorter way round is limited.
            if (angle > 180) angle -= 360;
            // A negligible change returns the baseline exactly.
            if (Mathf.Abs(angle) < 0.0001f) return baseline;
            // Apply the rig hierarchy (neck→head) in the Animator's root basis.
            var local = character.InverseTransformDirection(axis) * angle;
            // Keep AdvanceJaw's free-range attack readable while never shortening it below authored extremes.
            local = new Vector3(SoftLimit(local.x * 0.35f, 12), SoftLimit(local.y * 0.5f, 24),
                SoftLimit(local.z * 0.18f, 6));
            // The result is the length of the softened rotation vector in degrees. For example, a
            // 60° turn about the character's x axis becomes 60 × 0.35 = 21, then tanh(21/12) × 12
            // ≈ 11.3°.
            float limited = local.magnitude;
            return limited < 0.0001f ? baseline
                : Quaternion.AngleAxis(limited, character.TransformDirection(local / limited)) * baseline;
        }

        // Same contract as AdvanceJaw/FoxModelAnimation: zero at origin, limit asymptote.
        static float SoftLimit(float value, float limit) => (float)Math.Tanh(value / limit) * limit;
    }
}
