/*
 * Poses the Mammoth rig by scrubbing an Animator held at speed 0 to explicit normalized times, so
 * each pose depends only on the clock and phase passed in. Resolve maps an attack clock or the
 * locomotion state to a clip name and time. Evaluate plays that clip and can layer a weighted turn
 * clip and a short entry blend on top, while Settle, EvaluateDeath and EvaluateIntroduction handle
 * stun, death and the sleep and wake phases. Each pose they write ends in Capture, which records
 * the bone pose and frame number so Reapply can restore it later in the same frame.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Boss
{
    /// <summary>Deterministic authored poses for the Mammoth. Encounter state drives
    /// the clip, authored local transform samples drive every sampled bone, and the
    /// Animator stays frozen (speed 0) so each pose is scrubbed explicitly.</summary>
    public sealed class MammothAnimationPlayer
    {
        /// <summary>
        /// Clip name plus normalized time handed to Animator.Play; the double time is narrowed to
        /// float.
        /// </summary>
        public readonly struct Sample
        {
            public readonly string State;
            public readonly float NormalizedTime;
            public Sample(string state, double time)
            {
                State = state;
                NormalizedTime = (float)time;
            }
        }

        /// <summary>
        /// Snapshot of an attack's pattern, phase and timestamps, built from either a live
        /// MammothAttacks or a display state, so Resolve reads both sources the same way.
        /// </summary>
        public readonly struct AttackClock
        {
            public readonly MammothPattern Pattern;
            public readonly MammothAttackPhase Phase;
            public readonly double StartedAt;
            public readonly double StrikeAt;
            public readonly double EndAt;
            public bool Busy => Phase != MammothAttackPhase.None;
            public AttackClock(MammothPattern pattern, MammothAttackPhase phase,
                double startedAt, double strikeAt, double endAt)
            {
                Pattern = pattern;
                // A None pattern forces a None phase, so Busy is false for a clock without a
                // pattern even if a phase was passed.
                Phase = pattern == MammothPattern.None ? MammothAttackPhase.None : phase;
                StartedAt = startedAt; StrikeAt = strikeAt; EndAt = endAt;
            }
            /// <summary>
            /// A null attack yields the default clock.
            /// </summary>
            public static AttackClock Of(MammothAttacks attack) =>
                attack == null ? default : new AttackClock(attack.Pattern, attack.Phase,
                    attack.StartedAt, attack.StrikeAt, attack.EndAt);
            public static AttackClock Of(in MammothDisplayState display)
            {
                // Display enums map onto attack enums, and any value without a match becomes None;
                // a None pattern then clears the phase in the constructor.
                MammothPattern pattern = display.Attack switch
                {
                    BossAttack.Stab => MammothPattern.Stab,
                    BossAttack.Slam => MammothPattern.Slam,
                    BossAttack.Charge => MammothPattern.Charge,
                    _ => MammothPattern.None
                };
                MammothAttackPhase phase = display.AttackPhase switch
                {
                    BossAttackPhase.Telegraph => MammothAttackPhase.Telegraph,
                    BossAttackPhase.Charging => MammothAttackPhase.Charging,
                    BossAttackPhase.Recovery => MammothAttackPhase.Recovery,
                    _ => MammothAttackPhase.None
                };
                return new AttackClock(pattern, phase,
                    display.AttackStartedAt, display.StrikeAt, display.AttackEndAt);
            }
        }

        private readonly Animator animator;
        private readonly Dictionary<string, int> stateHashes = new Dictionary<string, int>();
        /// <summary>
        /// Caches the full-path hash of "Base Layer.&lt;state&gt;" per state name, so repeated
        /// lookups of the same clip skip string formatting and hashing.
        /// </summary>
        private int StateHash(string state)
        {
            if (!stateHashes.TryGetValue(state, out int hash))
            {
                stateHashes[state] = hash = Animator.StringToHash($"Base Layer.{state}");
            }
            return hash;
        }
        /// <summary>
        /// sampled turns true once any pose has been written, and it gates the frozen shortcut, the
        /// entry blend and the stun settle. deathSampled marks that the pose from before death is
        /// already stored.
        /// </summary>
        private bool sampled;
        private bool deathSampled;
        /// <summary>
        /// Can be updated even when the matching state is missing from the controller, so it does
        /// not prove that a pose was applied.
        /// </summary>
        public MammothAnimationPlayer.Sample Current { get; private set; }

        public const double DeathSeconds = 4.8;
        public const double StunSettleSeconds = 0.25;

        /// <summary>
        /// These are parallel arrays indexed like bones. Index 0 is the Animator's own transform,
        /// which GetComponentsInChildren includes, and every loop starts at 1, so that root is
        /// never read or written. The base arrays hold the pose under the turn overlay and the pose
        /// before death; the entry arrays hold the pose blended out of on a family change or a
        /// stun; the final arrays hold the last capture for Reapply.
        /// </summary>
        private readonly Transform[] bones;
        private readonly Vector3[] basePositions;
        private readonly Quaternion[] baseRotations;
        private readonly Vector3[] entryPositions;
        private readonly Quaternion[] entryRotations;
        private readonly Vector3[] finalPositions;
        private readonly Quaternion[] finalRotations;
        /// <summary>
        /// Time.frameCount of the last capture; -1 means there is none, so Reapply does nothing.
        /// </summary>
        private int finalFrame = -1;
        private bool entryActive;
        /// <summary>
        /// Last family chosen by Evaluate (Idle, Pivot or Travel), or null after a stun or Reset.
        /// </summary>
        private string locomotionKind;
        private double entryAt;
        private bool stunned;
        private bool stunFromPose;
        private double stunAt;

        /// <summary>
        /// With a null Animator the arrays stay null; the evaluators return before touching them
        /// and Reapply checks bones. Root motion is turned off, culling is set to AlwaysAnimate,
        /// and every skinned mesh is set to recalculate its matrices on each render.
        /// </summary>
        public MammothAnimationPlayer(Animator target)
        {
            animator = target;
            if (animator == null) return;
            bones = animator.GetComponentsInChildren<Transform>();
            basePositions = new Vector3[bones.Length];
            baseRotations = new Quaternion[bones.Length];
            entryPositions = new Vector3[bones.Length];
            entryRotations = new Quaternion[bones.Length];
            finalPositions = new Vector3[bones.Length];
            finalRotations = new Quaternion[bones.Length];
            animator.applyRootMotion = false;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            foreach (var skinned in animator.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                skinned.forceMatrixRecalculationPerRender = true;
            }
        }

        public static Sample Resolve(MammothAttacks attack, double now, bool moving) =>
            Resolve(AttackClock.Of(attack), now, moving);

        public static Sample Resolve(in AttackClock attack, double now, bool moving)
        {
            // With no attack running, Walk advances one normalized unit every 2 s of absolute time
            // and Idle one every 3 s, unclamped.
            if (!attack.Busy) return new Sample(moving ? "Walk" : "Idle", now / (moving ? 2d : 3d));
            // Clamping elapsed to zero and the windup length to at least 0.0001 keeps a clock read
            // before its start, or one with StrikeAt equal to StartedAt, from going negative or
            // dividing by zero.
            double elapsed = Math.Max(0, now - attack.StartedAt);
            double length = Math.Max(0.0001, attack.StrikeAt - attack.StartedAt);
            // Each Charge phase has its own clip. Anticipation spans the windup; Charge runs
            // unclamped at two units per second from StrikeAt; ChargeRecover spans 0.65 s from the
            // start of recovery. AdvanceCharge sets EndAt to the end time plus recoverySeconds, so
            // subtracting recoverySeconds recovers the moment the charge stopped.
            if (attack.Pattern == MammothPattern.Charge)
            {
                if (attack.Phase == MammothAttackPhase.Telegraph)
                    return new Sample("Anticipation", Mathf.Clamp01((float)(elapsed / length)));
                if (attack.Phase == MammothAttackPhase.Charging)
                    return new Sample("Charge", (now - attack.StrikeAt) / 0.5);
                double recoveryStart = attack.EndAt - MammothRules.Current.Attacks.charge.recoverySeconds;
                return new Sample("ChargeRecover",
                    Mathf.Clamp01((float)((now - recoveryStart) / 0.65)));
            }
            // Stab and Slam map onto a single clip timeline where the strike lands at a fixed
            // fraction: 0.3/0.7 ≈ 0.429 for Sweep and 0.4/0.9 ≈ 0.444 for Slam. Example Stab with
            // StartedAt 10, StrikeAt 10.6 and EndAt 11.4: at 10.3 the time is 0.5 × 0.429 ≈ 0.214,
            // and at 11.0 it is 0.429 + 0.571 × 0.4 / 0.8 ≈ 0.714.
            bool stab = attack.Pattern == MammothPattern.Stab;
            double strikeNormalized = stab ? 0.3 / 0.7 : 0.4 / 0.9;
            double normalized = now <= attack.StrikeAt
                ? elapsed / length * strikeNormalized
                : strikeNormalized + (1 - strikeNormalized) *
                  (now - attack.StrikeAt) / Math.Max(0.0001, attack.EndAt - attack.StrikeAt);
            return new Sample(stab ? "Sweep" : "Slam", Mathf.Clamp01((float)normalized));
        }

        public void Evaluate(MammothAttacks attack, double now, bool moving, bool frozen = false,
            MammothTurningMotion.Pose turn = default, bool stun = false) =>
            Evaluate(AttackClock.Of(attack), now, moving, frozen, turn, stun);

        public void Evaluate(in AttackClock attack, double now, bool moving, bool frozen = false,
            MammothTurningMotion.Pose turn = default, bool stun = false)
        {
            // Without a controller or an active Animator nothing is sampled and finalFrame is left
            // alone, so Reapply skips this frame.
            if (animator == null || animator.runtimeAnimatorController == null ||
                !animator.isActiveAndEnabled) return;
            // Once a first pose exists, a frozen call keeps the previous capture; restamping
            // finalFrame lets Reapply restore it this frame without sampling anything.
            if (frozen && sampled)
            {
                finalFrame = Time.frameCount;
                return;
            }
            // A stun bypasses attack and locomotion entirely. stunned is cleared on the first call
            // without a stun, so the next stun restarts its settle.
            if (stun)
            {
                Settle(now);
                return;
            }
            stunned = false;
            bool attackIdle = !attack.Busy;
            // The family is Idle when standing with a negligible turn weight, and Pivot when
            // standing on a turn state whose name starts with Pivot. Anything else is Travel,
            // including any movement.
            string family = !moving && !(turn.Weight > 0.001f) ? "Idle" :
                !moving && turn.State != null && turn.State.StartsWith("Pivot") ? "Pivot" : "Travel";
            // A family change while no attack runs snapshots the current bones as the source of a
            // 0.24 s entry blend. locomotionKind is also updated during attacks, so leaving an
            // attack blends only if the family changed as well. Starting an attack cancels any
            // entry blend.
            if (attackIdle && sampled && family != locomotionKind)
            {
                entryAt = now;
                entryActive = true;
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    entryPositions[i] = bones[i].localPosition;
                    entryRotations[i] = bones[i].localRotation;
                }
            }
            if (!attackIdle) entryActive = false;
            locomotionKind = family;
            // A frozen call made before any pose exists shows Idle at 0. While walking with no
            // attack, a turn phase replaces the time-based Walk phase.
            Current = frozen ? new Sample("Idle", 0) : Resolve(attack, now, moving);
            if (!frozen && moving && attackIdle && turn.HasPhase)
                Current = new Sample("Walk", turn.Phase);
            int hash = StateHash(Current.State);
            // A state missing from the controller leaves the bones and the capture untouched.
            if (!animator.HasState(0, hash)) return;
            // With speed 0, Update(0) applies the played pose immediately without advancing time,
            // so each call is a pure scrub.
            animator.speed = 0;
            animator.Play(hash, 0, Current.NormalizedTime);
            animator.Update(0);
            // The turn overlay stores the base clip's pose, plays the turn clip, then blends each
            // bone from base toward turn by turn.Weight. Current then reports the turn clip.
            if (!frozen && attackIdle && turn.Weight > 0 && !string.IsNullOrEmpty(turn.State) &&
                animator.HasState(0, StateHash(turn.State)))
            {
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    basePositions[i] = bones[i].localPosition;
                    baseRotations[i] = bones[i].localRotation;
                }
                animator.Play(turn.State, 0, turn.Phase);
                animator.Update(0);
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    bones[i].localPosition =
                        Vector3.Lerp(basePositions[i], bones[i].localPosition, turn.Weight);
                    bones[i].localRotation =
                        Quaternion.Slerp(baseRotations[i], bones[i].localRotation, turn.Weight);
                }
                Current = new Sample(turn.State, turn.Phase);
            }
            if (attackIdle && entryActive)
            {
                // SmoothStep over 0.24 s from the snapshot toward the newly sampled pose; for
                // example, 0.12 s after the change the factor is 0.5. The blend stops once the
                // factor reaches 1.
                float entry = Mathf.SmoothStep(0, 1, (float)(now - entryAt) / 0.24f);
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    bones[i].localPosition = Vector3.Lerp(entryPositions[i], bones[i].localPosition, entry);
                    bones[i].localRotation = Quaternion.Slerp(entryRotations[i], bones[i].localRotation, entry);
                }
                if (entry >= 1) entryActive = false;
            }
            // Capture runs after every blend, so Reapply restores the final composited pose.
            sampled = true;
            Capture();
        }

        private void Settle(double now)
        {
            // The first stun call stamps stunAt and, if a pose already existed, snapshots it as
            // the blend source.
            if (!stunned)
            {
                stunned = true;
                stunAt = now;
                stunFromPose = sampled;
                if (sampled)
                {
                    for (int i = 1; i < bones.Length; i++)
                    {
                        if (bones[i] == null) continue;
                        entryPositions[i] = bones[i].localPosition;
                        entryRotations[i] = bones[i].localRotation;
                    }
                }
            }
            // Clearing locomotionKind on every stun call makes the first Evaluate after the stun
            // see a family change, so it blends out of the stunned pose.
            entryActive = false;
            locomotionKind = null;
            Current = new Sample("Idle", 0);
            int hash = StateHash("Idle");
            if (!animator.HasState(0, hash)) return;
            animator.speed = 0;
            animator.Play(hash, 0, 0);
            animator.Update(0);
            // The Idle pose at time 0 is approached over StunSettleSeconds; 0.125 s in, the factor
            // is 0.5. With no earlier pose the factor is 1 and Idle appears at once.
            float settle = stunFromPose
                ? Mathf.SmoothStep(0, 1, (float)((now - stunAt) / StunSettleSeconds)) : 1f;
            if (settle < 1)
            {
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    bones[i].localPosition =
                        Vector3.Lerp(entryPositions[i], bones[i].localPosition, settle);
                    bones[i].localRotation =
                        Quaternion.Slerp(entryRotations[i], bones[i].localRotation, settle);
                }
            }
            sampled = true;
            Capture();
        }

        private void Capture()
        {
            for (int i = 1; i < bones.Length; i++)
            {
                if (bones[i] == null) continue;
                finalPositions[i] = bones[i].localPosition;
                finalRotations[i] = bones[i].localRotation;
            }
            // The frame stamp limits Reapply to a pose captured in the current frame.
            finalFrame = Time.frameCount;
        }

        /// <summary>Restores the authored transforms sampled this frame after other
        /// LateUpdate consumers have had their normal chance to read them.</summary>
        public void Reapply()
        {
            // Only a capture or a frozen restamp from this frame is replayed.
            if (bones == null || finalFrame != Time.frameCount) return;
            for (int i = 1; i < bones.Length; i++)
            {
                if (bones[i] == null) continue;
                bones[i].localPosition = finalPositions[i];
                bones[i].localRotation = finalRotations[i];
            }
        }

        public void Reset()
        {
            // After this, the next Evaluate or stun starts without an entry or settle blend;
            // Current and the pose arrays are kept.
            sampled = deathSampled = entryActive = stunned = false;
            locomotionKind = null;
            finalFrame = -1;
        }

        /// <summary>Drives the dead phase away from the locomotion mixer so the
        /// authored death clip can play a single time. Bones capture while they still
        /// hold the previous pose, then blend into the clip over the first slice; the
        /// clip itself spans 4.8s.</summary>
        public bool EvaluateDeath(MammothPhase phase, double now, double diedAt)
        {
            if (phase != MammothPhase.Dead)
            {
                // Leaving Dead clears deathSampled, so a later death snapshots a fresh starting
                // pose.
                deathSampled = false;
                return false;
            }
            const double deathSeconds = DeathSeconds;
            double elapsed = Math.Max(0, now - diedAt);
            // Death time is elapsed / 4.8 clamped to 0..1; for example, 2.4 s after diedAt gives
            // 0.5. Current is set and true is returned even when the Animator cannot play, so
            // callers treat the dead phase as handled either way.
            Current = new Sample("Death", Mathf.Clamp01((float)(elapsed / deathSeconds)));
            if (animator == null || !animator.isActiveAndEnabled ||
                animator.runtimeAnimatorController == null) return true;
            int hash = StateHash("Death");
            if (!animator.HasState(0, hash)) return true;
            // Only the first death call stores the pose to blend from; later calls reuse it.
            if (!deathSampled)
            {
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    basePositions[i] = bones[i].localPosition;
                    baseRotations[i] = bones[i].localRotation;
                }
            }
            animator.speed = 0;
            animator.Play(hash, 0, Current.NormalizedTime);
            animator.Update(0);
            // Blends from the stored pose into the clip over 0.18 s with SmoothStep; 0.09 s in,
            // the factor is 0.5. A first call made after 0.18 s shows the clip without blending.
            const float blendSeconds = 0.18f;
            float blend = Mathf.SmoothStep(0, 1, (float)elapsed / blendSeconds);
            if (blend < 1)
            {
                for (int i = 1; i < bones.Length; i++)
                {
                    if (bones[i] == null) continue;
                    bones[i].localPosition = Vector3.Lerp(basePositions[i], bones[i].localPosition, blend);
                    bones[i].localRotation = Quaternion.Slerp(baseRotations[i], bones[i].localRotation, blend);
                }
            }
            deathSampled = sampled = true;
            Capture();
            return true;
        }

        /// <summary>Drives the two introduction clips without entering locomotion or
        /// attack selection.</summary>
        public bool EvaluateIntroduction(MammothPhase phase, double now, double awakeAt)
        {
            // Returns false outside Asleep and Waking so callers fall through to other evaluation;
            // otherwise it returns true even when no pose could be played.
            if (phase is not (MammothPhase.Asleep or MammothPhase.Waking)) return false;
            const double roarSeconds = 4.0;
            const double pose = 1.0;
            // Sleep advances one normalized unit every 4 s of absolute time, unclamped.
            Current = phase == MammothPhase.Asleep
                ? new Sample("Sleep", now / roarSeconds)
                : new Sample("WakeRoar",
                    Mathf.Clamp01((float)(pose + (now - awakeAt) / MammothRules.Current.WakeSeconds)));
            if (animator != null && animator.isActiveAndEnabled &&
                animator.runtimeAnimatorController != null)
            {
                int hash = StateHash(Current.State);
                if (animator.HasState(0, hash))
                {
                    animator.speed = 0;
                    animator.Play(hash, 0, Current.NormalizedTime);
                    animator.Update(0);
                    // Setting sampled here means a later locomotion family change blends from the
                    // introduction pose.
                    sampled = true;
                    Capture();
                }
            }
            return true;
        }
    }
}
