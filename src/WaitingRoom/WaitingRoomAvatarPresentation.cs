/*
 * Seats an existing character prefab on a waiting-room chair by moving only its child Animator's
 * transform so that the hip bone lands on the seat point. It first switches to a seated controller
 * and turns off locomotion animation and foot grounding. Configure captures the original settings
 * on its first call and can be repeated to update the client id and seat, and LateUpdate realigns
 * after animation has posed the hips. Restore, which OnDisable also runs, puts the captured
 * settings back and lets the next Configure capture them again.
 */
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    /// <summary>
    /// 공용 캐릭터 프리팹을 의자에 앉히는 대기실 전용 표현. 가시 모델(Animator)만 좌석에
    /// 맞춰 옮기고, 앉아 있는 동안 이동 애니메이션과 발 접지를 끈다. Restore 로 원래 상태를
    /// 되돌린다.
    /// </summary>
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(200)]
    public sealed class WaitingRoomAvatarPresentation : MonoBehaviour
    {
        private Animator animator;
        private RuntimeAnimatorController originalController;
        private Transform visual;
        private Transform hips;
        private Transform seat;
        private Vector3 seatLocalPosition;
        private Vector3 originalPosition;
        private Quaternion originalRotation;
        private bool originalRootMotion;
        private AnimatorCullingMode originalCullingMode;
        private PlayerLocomotionAnimator locomotion;
        private bool originalLocomotionEnabled;
        private FootGrounding grounding;
        private bool originalGroundingEnabled;
        private bool configured;
        /// <summary>
        /// Optional drop: the seat target starts dropHeight above the seat and eases down over
        /// dropDuration seconds of unscaled time.
        /// </summary>
        private float dropHeight;
        private float dropDuration;
        private float dropStartedAt;

        public ulong ClientId { get; private set; }

        public void Configure(
            ulong clientId,
            RuntimeAnimatorController seatedController,
            Transform seat = null,
            Vector3 seatLocalPosition = default,
            float dropHeight = 0f,
            float dropDuration = 0f)
        {
            ClientId = clientId;
            this.seat = seat;
            this.seatLocalPosition = seatLocalPosition;
            // Seat and id update on every call, but the capture and setup below run only once
            // until Restore clears configured, so repeated calls never overwrite the originals
            // with values that were already changed.
            if (configured) return;
            animator = GetComponentInChildren<Animator>(true);
            // If there is no animator, or the animator sits on this object itself, the
            // presentation stays unconfigured, and AlignToSeat and Restore do nothing.
            if (animator == null || animator.transform == transform) return;

            visual = animator.transform;
            originalPosition = visual.localPosition;
            originalRotation = visual.localRotation;
            originalController = animator.runtimeAnimatorController;
            originalRootMotion = animator.applyRootMotion;
            originalCullingMode = animator.cullingMode;
            // Only humanoid rigs expose a hips bone; without one, AlignToSeat only resets the
            // rotation and never moves the model onto the seat.
            hips = animator.isHuman ? animator.GetBoneTransform(HumanBodyBones.Hips) : null;
            locomotion = GetComponent<PlayerLocomotionAnimator>();
            if (locomotion != null)
            {
                originalLocomotionEnabled = locomotion.enabled;
                locomotion.enabled = false;
            }
            grounding = GetComponent<FootGrounding>();
            if (grounding != null)
            {
                originalGroundingEnabled = grounding.enabled;
                grounding.enabled = false;
            }
            animator.applyRootMotion = false;
            // AlwaysAnimate keeps the pose evaluated even when the model is off-screen, so the
            // hips position used for alignment stays current.
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            if (seatedController != null)
            {
                animator.runtimeAnimatorController = seatedController;
            }
            this.dropHeight = Mathf.Max(0f, dropHeight);
            this.dropDuration = Mathf.Max(0f, dropDuration);
            dropStartedAt = Time.unscaledTime;
            configured = true;
            if (animator.runtimeAnimatorController != null)
            {
                // A zero-time update poses the bones with the new controller, so the hips position
                // is valid for the alignment that follows immediately.
                animator.Update(0f);
            }
            AlignToSeat();
        }

        private void LateUpdate()
        {
            AlignToSeat();
        }

        private void AlignToSeat()
        {
            if (!configured || visual == null) return;

            if (seat != null && hips != null)
            {
                visual.rotation = seat.rotation * originalRotation;
                float progress = dropDuration > 0f
                    ? Mathf.Clamp01((Time.unscaledTime - dropStartedAt) / dropDuration)
                    : 1f;
                // Ease-out drop: with height 0.3 and duration 0.2, at 0.1 seconds progress is 0.5
                // and the offset is 0.3 × 0.75 = 0.225 meters; a zero duration gives no offset.
                float offset = dropHeight * (1f - progress * progress);
                Vector3 target = seat.TransformPoint(seatLocalPosition) + Vector3.up * offset;
                // Shifts the whole visual by the hips' error, so the hips end on the target rather
                // than the visual's pivot.
                visual.position += target - hips.position;
            }
            else
            {
                // With no seat or no hips, the model keeps its original local rotation and is not
                // repositioned.
                visual.localRotation = originalRotation;
            }
        }

        public void Restore()
        {
            if (!configured) return;
            if (visual != null)
            {
                visual.SetLocalPositionAndRotation(originalPosition, originalRotation);
            }
            if (animator != null)
            {
                animator.runtimeAnimatorController = originalController;
                animator.applyRootMotion = originalRootMotion;
                animator.cullingMode = originalCullingMode;
            }
            if (grounding != null)
            {
                grounding.enabled = originalGroundingEnabled;
            }
            if (locomotion != null)
            {
                locomotion.enabled = originalLocomotionEnabled;
            }
            configured = false;
        }

        private void OnDisable()
        {
            // Disabling the component or its object undoes the seating, so the changes last only
            // while the presentation is enabled.
            Restore();
        }
    }
}
