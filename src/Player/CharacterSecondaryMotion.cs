/*
 * Adds procedural bends to ear, tail and head bones on top of the animated pose, driven by the
 * CharacterController's measured velocity rather than input. Each LateUpdate turns horizontal
 * speed into a damped 0–1 value and takes a 0–1 cycle phase from the Animator's layer 0 state or
 * from an internal clock. It passes both, with vertical velocity, to ApplyPose. Ear and tail bones
 * are reset to the local rotation captured in Awake and then rotated in world space, so angles
 * never pile up across frames. The head instead re-measures its base every frame, using the last
 * rotation it applied to tell whether the Animator rewrote it.
 */
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 귀·꼬리·머리에 2차 운동을 더한다. 이동 입력이 아니라 실제 속도를 읽는다.
    /// </summary>
    /// <remarks>
    /// 포즈는 LateUpdate에서 적는다. Animator가 본을 덮어쓰기 때문에
    /// 그보다 앞서 걸면 지워진다. 매 프레임 베이스 회전에서 다시 걸어
    /// 누적되지 않게 한다.
    ///
    /// 실행당한 몸은 건너뛴다. 물리 비활성과 애니메이터 중지 상태에서
    /// 이 컴포넌트만 살아 꼬리를 흔들면 실행 포즈가 무너진다.
    /// </remarks>
    public class CharacterSecondaryMotion : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("달리기 위상을 맞추는 데 쓴다. 비우면 자식에서 찾고, 없으면 시간 기반으로 흔든다.")]
        [SerializeField] private Animator animator;

        /// <summary>
        /// Used only for velocity; when it is absent, speed and vertical velocity stay zero, so
        /// only the idle ear sway and idle tail wag remain.
        /// </summary>
        private CharacterController characterController;
        private PlayerExecutionState execution;

        /// <summary>
        /// Each chain is ordered root first, following the names passed to Collect; bones that are
        /// not found are left out, so a chain can be shorter than its name list.
        /// </summary>
        private Segment[] earLeft = System.Array.Empty<Segment>();
        private Segment[] earRight = System.Array.Empty<Segment>();
        private Segment[] tail = System.Array.Empty<Segment>();
        private Transform head;
        /// <summary>
        /// headTracked becomes true after the first head pose, headApplied is the local rotation
        /// written then, and headBase is the pose measured before the offset was added.
        /// </summary>
        private bool headTracked;
        private Quaternion headBase = Quaternion.identity;
        private Quaternion headApplied = Quaternion.identity;

        [Header("Head")]
        [Tooltip("걸음에 맞춰 머리를 끄덕이는 각도. 사이클당 2회(발 디딜 때마다).")]
        [SerializeField] private float headNod = 5f;
        [Tooltip("걸음에 맞춰 머리가 좌우로 기우는 각도. 사이클당 1회.")]
        [SerializeField] private float headSway = 3.5f;

        [Header("Ears")]
        [Tooltip("최고 속도에서 귀가 뒤로 눕는 각도.")]
        [SerializeField] private float earSweepBack = 24f;
        [Tooltip("달릴 때 상하 바운스에 맞춰 귀가 튀는 각도. 사이클당 2회.")]
        [SerializeField] private float earBounce = 14f;
        [Tooltip("귀 끝(2번째 세그먼트)이 뿌리를 얼마나 따라가는지. 1이면 같은 각도로 꺾인다.")]
        [SerializeField, Range(0f, 1f)] private float earTipFollow = 0.55f;
        [Tooltip("귀 끝이 뿌리보다 얼마나 늦게 반응하는지(위상). 채찍처럼 보이게 한다.")]
        [SerializeField, Range(0f, 0.5f)] private float earTipLag = 0.12f;
        [Tooltip("멈춰 있을 때의 느린 흔들림. 완전 정지는 인형처럼 보인다.")]
        [SerializeField] private float earIdleSway = 2.5f;
        [Tooltip("공중에서 관성으로 젖혀지는 각도. 상승 중엔 뒤로, 낙하 중엔 앞으로.")]
        [SerializeField] private float earAirDrag = 10f;

        [Header("Tail")]
        [Tooltip("달릴 때 좌우로 흔드는 각도. 사이클당 1회.")]
        [SerializeField] private float tailWag = 13f;
        [Tooltip("멈춰 있을 때의 좌우 흔들림.")]
        [SerializeField] private float tailIdleWag = 4f;
        [Tooltip("달릴 때 꼬리를 드는 각도. 부호를 뒤집으면 반대로 든다.")]
        [SerializeField] private float tailLift = -9f;
        [Tooltip("꼬리 마디마다 늦게 따라오는 위상. 끝으로 갈수록 누적된다.")]
        [SerializeField, Range(0f, 0.4f)] private float tailSegmentLag = 0.09f;

        [Header("Response")]
        [Tooltip("이 속도(m/s)를 최고 속도로 보고 0~1로 정규화한다. PlayerMovement.SprintSpeed와 맞출 것.")]
        [SerializeField, Min(0.1f)] private float referenceSpeed = 7f;
        [Tooltip("속도 변화를 따라가는 시간(초).")]
        [SerializeField, Min(0f)] private float speedDamping = 0.12f;
        [Tooltip("Animator가 없을 때 쓰는 사이클 주파수(회/초).")]
        [SerializeField, Min(0.1f)] private float fallbackCadence = 1.5f;

        /// <summary>
        /// smoothedSpeed01 and speedVelocity are SmoothDamp's running value and velocity state;
        /// fallbackPhase is the 0–1 clock used when no usable Animator state exists.
        /// </summary>
        private float smoothedSpeed01;
        private float speedVelocity;
        private float fallbackPhase;

        private void Awake()
        {
            characterController = GetComponent<CharacterController>();
            execution = GetComponent<PlayerExecutionState>();
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }

            earLeft = Collect("Ear_L_01", "Ear_L_02");
            earRight = Collect("Ear_R_01", "Ear_R_02");
            tail = Collect("Tail_01", "Tail_02", "Tail_03");
            // The head is the first transform named Head, inactive ones included; it may stay
            // null, and then head motion is skipped.
            foreach (var transform in GetComponentsInChildren<Transform>(true))
            {
                if (transform.name != "Head")
                {
                    continue;
                }

                head = transform;
                break;
            }

            // A head alone does not keep the component running: with no ear or tail bone found it
            // disables itself, so LateUpdate never runs.
            if (earLeft.Length == 0 && earRight.Length == 0 && tail.Length == 0)
            {
                Debug.LogWarning(
                    "CharacterSecondaryMotion: 귀·꼬리 본을 찾지 못했다. SK_Master 스켈레톤(Ear_L_01 / Tail_01 ...)인지 확인할 것.",
                    this);
                enabled = false;
            }
        }

        private Segment[] Collect(params string[] names)
        {
            // Searches all descendants, inactive included, on each call and takes the first
            // transform matching each name. The result keeps the order of names, so index 0 is the
            // root, and each base is the bone's localRotation at that moment.
            var segments = new System.Collections.Generic.List<Segment>(names.Length);
            var transforms = GetComponentsInChildren<Transform>(true);
            foreach (var name in names)
            {
                foreach (var transform in transforms)
                {
                    if (transform.name != name)
                    {
                        continue;
                    }

                    segments.Add(new Segment
                    {
                        Bone = transform,
                        BaseLocalRotation = transform.localRotation
                    });
                    break;
                }
            }
            return segments.ToArray();
        }

        private void LateUpdate()
        {
            // While simulation time is paused nothing is written, so bones keep the Animator's
            // pose and the smoothing state stays frozen.
            if (!Core.SimulationTime.Advancing)
            {
                return;
            }

            if (execution != null && execution.IsExecuted)
            {
                // Zeroing the smoothing state makes the motion ramp up from rest if the body later
                // stops being executed.
                smoothedSpeed01 = 0f;
                speedVelocity = 0f;
                return;
            }

            var horizontalSpeed = 0f;
            var verticalVelocity = 0f;
            if (characterController != null)
            {
                var velocity = characterController.velocity;
                verticalVelocity = velocity.y;
                // Vertical velocity is split off first so jumping and falling don't count as
                // speed; it feeds only the ears' air term.
                velocity.y = 0f;
                horizontalSpeed = velocity.magnitude;
            }

            // Example: 3.5 m/s against a reference of 7 gives 0.5; anything at or above the
            // reference clamps to 1.
            var target01 = Mathf.Clamp01(horizontalSpeed / referenceSpeed);
            // Uses the simulation clock's deltaTime rather than Unity's frame time, with no cap on
            // how fast the value may change.
            smoothedSpeed01 = Mathf.SmoothDamp(
                smoothedSpeed01,
                target01,
                ref speedVelocity,
                speedDamping,
                float.PositiveInfinity,
                Core.SimulationTime.deltaTime);

            ApplyPose(smoothedSpeed01, ResolvePhase(), verticalVelocity);
        }

        private float ResolvePhase()
        {
            if (animator != null
                && animator.runtimeAnimatorController != null
                && animator.layerCount > 0)
            {
                // Only layer 0's current state is read. normalizedTime counts whole loops, so
                // Repeat keeps the fraction: 2.3 becomes 0.3. A zero-length state falls through to
                // the fallback clock.
                var state = animator.GetCurrentAnimatorStateInfo(0);
                if (state.length > 0f)
                {
                    return Mathf.Repeat(state.normalizedTime, 1f);
                }
            }

            // Advances by deltaTime times cadence and wraps: at 1.5 cycles per second and a 0.02 s
            // step, the phase moves 0.03 per frame, and only on frames that use it.
            fallbackPhase = Mathf.Repeat(
                fallbackPhase + Core.SimulationTime.deltaTime * fallbackCadence,
                1f);
            return fallbackPhase;
        }

        /// <summary>
        /// Public, so callers can drive a pose with explicit values; it writes bones directly.
        /// upAxis (the character's right vector) bends the ears, nods the head and lifts the tail;
        /// forwardAxis (its up vector) sweeps the tail sideways.
        /// </summary>
        public void ApplyPose(float speed01, float phase, float verticalVelocity)
        {
            var upAxis = transform.right;
            var forwardAxis = transform.up;

            // When both head amplitudes are about zero, the head is left completely untouched.
            if (head != null
                && (Mathf.Abs(headNod) > 0.01f || Mathf.Abs(headSway) > 0.01f))
            {
                if (headTracked && head.localRotation == headApplied)
                {
                    // 베이스를 추적하기 전에 우리가 건 자세를 걷어내고 잰다.
                    // 걷어내지 않으면 매 프레임 건 자세가
                    // 베이스로 굳어 머리가 넘어진 채 고정된다.
                    head.localRotation = headBase;
                }

                headBase = head.localRotation;
                // Nod runs two cycles per phase cycle and sway runs one. At full speed and phase
                // 0.125, nod = 5 × sin(π/2) = 5° and sway = 3.5 × sin(π/4) ≈ 2.5°.
                var nod = headNod * speed01 * Mathf.Sin(phase * 4f * Mathf.PI);
                var sway = headSway * speed01 * Mathf.Sin(phase * 2f * Mathf.PI);
                head.rotation =
                    Quaternion.AngleAxis(nod, upAxis)
                    * Quaternion.AngleAxis(sway, transform.forward)
                    * head.rotation;
                // Recorded after the rotation so that next frame's comparison recognises this
                // component's own write.
                headApplied = head.localRotation;
                headTracked = true;
            }

            // Vertical speed is scaled over ±6 m/s: rising at 3 m/s with earAirDrag 10 gives -5°,
            // and beyond 6 m/s either way it saturates at ±10°.
            var air = -earAirDrag * Mathf.Clamp(verticalVelocity / 6f, -1f, 1f);
            // The idle sway fades as speed rises and is gone at full speed.
            var ground = earIdleSway * (1f - speed01) * Mathf.Sin(phase * 2f * Mathf.PI);
            // Example at full speed on the ground, phase 0.125: -24 + 14 × sin(π/2) = -10°, since
            // the air and idle terms are zero.
            var rootAngle = -earSweepBack * speed01
                + earBounce * speed01 * Mathf.Sin(phase * 4f * Mathf.PI)
                + air
                + ground;

            // The tip evaluates the bounce at an earlier phase, so it peaks after the root. The
            // air and idle terms are not lagged, and the whole sum is scaled by earTipFollow.
            var tipPhase = phase - earTipLag;
            var tipAngle = earTipFollow * (
                -earSweepBack * speed01
                + earBounce * speed01 * Mathf.Sin(tipPhase * 4f * Mathf.PI)
                + air
                + ground);

            // Both ears get identical angles about the same axis.
            ApplyChain(earLeft, upAxis, rootAngle, tipAngle);
            ApplyChain(earRight, upAxis, rootAngle, tipAngle);

            if (tail.Length == 0)
            {
                return;
            }

            // With the defaults, the amplitude goes from 4° at rest to 13° at full speed, and is
            // 8.5° at speed 0.5.
            var wag = Mathf.Lerp(tailIdleWag, tailWag, speed01);
            for (var i = 0; i < tail.Length; i++)
            {
                var segment = tail[i];
                if (segment.Bone == null)
                {
                    continue;
                }

                // Restoring the Awake rotation first discards this frame's animated rotation on
                // the bone and stops angles from accumulating.
                segment.Bone.localRotation = segment.BaseLocalRotation;
                // Each later segment lags one more step: with 0.09, index 2 runs 0.18 of a cycle
                // behind the root.
                var lag = phase - tailSegmentLag * i;
                var sweep = wag * Mathf.Sin(lag * 2f * Mathf.PI);
                segment.Bone.rotation =
                    Quaternion.AngleAxis(sweep, forwardAxis)
                    * segment.Bone.rotation;

                // Only index 0 is lifted, by an amount that grows with speed and is zero at rest.
                if (i == 0 && Mathf.Abs(tailLift) > 0.01f)
                {
                    segment.Bone.rotation =
                        Quaternion.AngleAxis(tailLift * speed01, upAxis)
                        * segment.Bone.rotation;
                }
            }
        }

        /// <summary>
        /// For each bone it restores the captured base, then rotates about axis in world space: by
        /// rootAngle for index 0 and tipAngle for every later index. Bones that have become null
        /// are skipped.
        /// </summary>
        private static void ApplyChain(
            Segment[] chain,
            Vector3 axis,
            float rootAngle,
            float tipAngle)
        {
            for (var i = 0; i < chain.Length; i++)
            {
                var segment = chain[i];
                if (segment.Bone == null)
                {
                    continue;
                }

                segment.Bone.localRotation = segment.BaseLocalRotation;
                var angle = i == 0 ? rootAngle : tipAngle;
                segment.Bone.rotation = Quaternion.AngleAxis(angle, axis) * segment.Bone.rotation;
            }
        }

        /// <summary>
        /// Pairs a bone with its local rotation at collection time; writes go through the Transform
        /// reference, so copying the struct out of the array loses nothing.
        /// </summary>
        private struct Segment
        {
            public Transform Bone;
            public Quaternion BaseLocalRotation;
        }
    }
}
