/*
 * Drives the carriage's rolling, hoof, creak and whinny emitters from how fast its own transform
 * moves across the ground plane. On each advancing LateUpdate it measures planar speed and smooths
 * it exponentially. That speed becomes an intensity in [0, 1] and a moving flag, which start, stop
 * or rescale the emitters. OnEnable seeds the previous position and zeroes the speed, and
 * OnDisable silences every assigned emitter.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>마차에 붙여 두는 마차 소리 묶음 — 바퀴·말발굽·나무 수레의 삐걱임과, 이따금 터지는 말 울음.
    ///
    /// 이 컴포넌트는 **자기가 붙은 transform 이 움직인 양**만 보고 소리의 세기를 정한다. 게임 시간이
    /// 흐를 때(<see cref="SimulationTime.Advancing"/>)만 <c>LateUpdate</c> 에서 속도를 다시 잰다.</summary>
    [DisallowMultipleComponent]
    public sealed class CarriageSoundPlayer : MonoBehaviour
    {
        [Header("루프")]
        [Tooltip("바퀴 구르는 소리. 속도에 따라 볼륨과 음정이 오른다.")]
        [SerializeField] private LoopingSoundEmitter rollLoop;
        [Tooltip("말발굽. 구르기와 다른 오브젝트에 두면 소리의 자리를 따로 잡을 수 있다.")]
        [SerializeField] private LoopingSoundEmitter hoofLoop;

        [Tooltip("나무 수레가 삐걱거리는 소리. 움직일 때만 이따금 난다.")]
        [SerializeField] private IntervalSoundEmitter creak;

        [Header("울음")]
        [Tooltip("이따금 터지는 말 울음. 간격은 정의의 '반복' 항목에서 온다.")]
        [SerializeField] private IntervalSoundEmitter whinny;

        [Tooltip("멈춰 있을 때 울음 간격에 곱하는 값. 1 보다 작으면 잦아진다 — 답답해하는 느낌.")]
        [SerializeField, Min(0.05f)] private float stoppedWhinnyScale = 0.55f;

        [Header("속도")]
        [Tooltip("이 속도에서 세기가 1 이 된다(m/s). 마차의 최고 속도(완주 속도) 근처로 잡는다.")]
        [SerializeField, Min(0.01f)] private float fullSpeed = 4.5f;

        [Tooltip("이 속도 아래는 멈춘 것으로 본다(m/s). 클라이언트 보간의 잔떨림을 걸러내되, 가장 느린 행차보다 낮게 둔다.")]
        [SerializeField, Min(0f)] private float moveThreshold = 0.03f;

        [Tooltip("속도를 얼마나 부드럽게 따라갈지(초). 0 이면 즉시 반응하고 소리가 떨린다.")]
        [SerializeField, Min(0f)] private float speedDamping = 0.25f;

        [Tooltip("최고 속도의 몇 배를 넘으면 순간이동으로 보고 그 프레임을 버릴지. 낮추면 예민해진다.")]
        [SerializeField, Min(1.5f)] private float teleportSpeedFactor = 4f;

        private Vector3 lastPosition;
        private float smoothedSpeed;
        private bool hasLastPosition;

        /// <summary>지금 잰 속력(m/s). 부드럽게 걸러진 값이다.</summary>
        public float MeasuredSpeed => smoothedSpeed;

        /// <summary>움직이는 것으로 보는지 — 걸러진 속력이 moveThreshold 이상일 때.</summary>
        public bool IsMoving => smoothedSpeed >= moveThreshold;

        private void OnEnable()
        {
            // Seeding lastPosition here means that re-enabling after the carriage was moved
            // elsewhere does not read as one large jump.
            lastPosition = transform.position;
            hasLastPosition = true;
            smoothedSpeed = 0f;
            if (whinny != null)
            {
                // The whinny starts once on enable and keeps running whether or not the carriage
                // moves; movement only changes its interval scale.
                whinny.Play();
            }
        }

        private void OnDisable()
        {
            if (rollLoop != null)
            {
                rollLoop.StopImmediate();
            }
            if (hoofLoop != null)
            {
                hoofLoop.StopImmediate();
            }
            if (creak != null)
            {
                creak.Stop();
            }
            if (whinny != null)
            {
                whinny.Stop();
            }
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            Step(SimulationTime.deltaTime);
        }

        /// <summary>한 프레임을 처리한다.</summary>
        private void Step(float dt)
        {
            MeasureSpeed(dt);
            ApplyToEmitters();
        }

        /// <summary>이번 프레임에 움직인 양으로 속력을 다시 잰다. 순간이동으로 보이는 프레임은 버린다.</summary>
        private void MeasureSpeed(float dt)
        {
            var position = transform.position;
            if (!hasLastPosition)
            {
                lastPosition = position;
                hasLastPosition = true;
                return;
            }
            // A zero or negative step would divide by zero, so it is skipped without touching
            // lastPosition or the smoothed speed.
            if (dt <= 0f)
            {
                return;
            }

            var delta = position - lastPosition;
            // Vertical movement is dropped so that climbing or bobbing does not count as speed.
            delta.y = 0f;
            var measured = delta.magnitude / dt;
            // lastPosition advances even on a rejected teleport frame, so the next frame measures
            // from the new spot instead of seeing the jump again.
            lastPosition = position;

            // With the defaults the cutoff is 4.5 × 4 = 18 m/s, and a faster frame leaves
            // smoothedSpeed unchanged.
            if (measured > fullSpeed * teleportSpeedFactor)
            {
                // 순간이동한 프레임 — 속력으로 치지 않는다.
                return;
            }
            // This smoothing does not depend on frame rate. With dt = 0.02 and damping 0.25, k = 1
            // − e^−0.08 ≈ 0.077, so speed moves about 8% of the way toward the measurement each
            // frame. A damping of 0 gives k = 1, which copies the measurement directly.
            var k = speedDamping > 0f ? 1f - Mathf.Exp(-dt / speedDamping) : 1f;
            smoothedSpeed = Mathf.Lerp(smoothedSpeed, measured, k);
        }

        private void ApplyToEmitters()
        {
            var moving = IsMoving;
            // Intensity is speed as a fraction of fullSpeed, capped at 1; for example, 2.25 m/s
            // with fullSpeed 4.5 gives 0.5.
            var intensity = Mathf.Clamp01(smoothedSpeed / fullSpeed);
            Drive(rollLoop, moving, intensity);
            Drive(hoofLoop, moving, intensity);
            if (creak != null)
            {
                // At intensity 0.5 the creak interval scale is Lerp(1.5, 0.6, 0.5) = 1.05, and at
                // full speed it reaches 0.6.
                if (moving)
                {
                    // 빨리 가는 수레일수록 삐걱임이 잦은 것이 자연스럽다.
                    creak.IntervalScale = Mathf.Lerp(1.5f, 0.6f, intensity);
                    creak.Play();
                }
                else
                {
                    creak.Stop();
                }
            }
            if (whinny == null)
            {
                return;
            }
            whinny.IntervalScale = moving ? 1f : stoppedWhinnyScale;
        }

        private static void Drive(LoopingSoundEmitter emitter, bool moving, float intensity)
        {
            if (emitter == null)
            {
                return;
            }
            // Intensity is pushed before Play or Stop, so a loop that starts this frame starts at
            // the current level.
            emitter.SetIntensity(intensity);
            if (moving)
            {
                emitter.Play();
            }
            else
            {
                emitter.Stop();
            }
        }
    }
}
