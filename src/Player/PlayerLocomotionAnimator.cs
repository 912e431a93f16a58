/*
 * Feeds Speed, Grounded and MotionSpeed to the Animator for the locally controlled actor, and
 * accepts the same pair from elsewhere through ApplyReplicatedLocomotion. Each Update derives
 * horizontal speed from the CharacterController velocity and grounded state through a grace timer.
 * It stores both in fields exposed as TargetSpeed and AnimatorGrounded, then writes them only when
 * the controller has the needed parameters. IsReady records which parameters exist, once per
 * controller asset. ResetToIdle skips damping and jumps the Animator straight into the Locomotion
 * state.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Player
{
    // 이동 상태를 Animator에 흘려보낸다. 입력을 읽지도, 위치를 만지지도 않는다.
    //
    // 여기에는 Idle·Walk·Run을 고르는 상태기계가 없다.
    // Animator Controller의 Locomotion BlendTree가
    // "Speed" 값으로 Idle→Walk→Run을 스스로 정한다.
    //
    // 값 변화를 부드럽게 하는 것은 Animator의 Damping에 맡긴다.
    // 여기서 다시 보간하면 같은 곡선이 두 번 겹쳐 지연이 늘어난다.
    //
    // 공중 판정에는 유예 시간을 둔다.
    // CharacterController.isGrounded는 경사·계단·모서리에서 한 프레임씩 튀므로,
    // 첫 프레임에 곧바로 공중으로 보내면 점프 상태가 깜빡인다.
    [RequireComponent(typeof(CharacterController))]
    public class PlayerLocomotionAnimator : MonoBehaviour
    {
        /// <summary>
        /// These names must match the Animator Controller's parameters. Any parameter that is
        /// missing is skipped rather than written.
        /// </summary>
        public const string SpeedParameter = "Speed";
        public const string GroundedParameter = "Grounded";
        public const string MotionSpeedParameter = "MotionSpeed";

        [Header("References")]
        [Tooltip("비우면 자식에서 찾는다. 모델 프리팹(Visual)에 붙어 있다.")]
        [SerializeField] private Animator animator;

        [Header("Blend")]
        [Tooltip("속도 변화를 얼마나 부드럽게 따라갈지(초). 0이면 즉시 반응한다.")]
        [SerializeField, Min(0f)] private float speedDamping = 0.12f;
        /// <summary>
        /// This threshold is used twice: ResolveSpeed reports 0 below it, and ResolveMotionSpeed
        /// returns a rate of 1 below it.
        /// </summary>
        [Tooltip("이 속도 아래는 정지로 본다. 접지 보정용 미세 속도가 Run을 깨우지 않게 한다.")]
        [SerializeField, Min(0f)] private float idleThreshold = 0.15f;
        [Tooltip("접지가 이 시간만큼 끊겨야 공중으로 본다(초). CharacterController.isGrounded는 경사·계단에서 한 프레임씩 튀어서, 이걸 두지 않으면 점프 상태가 깜빡인다.")]
        [SerializeField, Min(0f)] private float airborneGrace = 0.08f;

        [Header("걸음 박자")]
        [Tooltip("걷기를 원래 박자로 재생할 게임 이동 속도. 발 보폭의 실측 속도가 아니다.")]
        [SerializeField, Min(0.01f)] private float walkClipSpeed = 4f;
        [Tooltip("달리기를 원래 박자로 재생할 게임 이동 속도.")]
        [SerializeField, Min(0.01f)] private float runClipSpeed = 8f;
        /// <summary>
        /// With 1.25 the playback rate stays within 0.8..1.25.
        /// </summary>
        [Tooltip("재생 배율의 상한. 하한은 이 값의 역수다. 1이면 제작한 박자를 유지한다.")]
        [SerializeField, Min(1f)] private float maxMotionSpeed = 1.25f;

        // 파라미터 해시는 문자열 비교 없이 파라미터를 가리킨다.
        private static readonly int SpeedId = Animator.StringToHash(SpeedParameter);
        private static readonly int GroundedId = Animator.StringToHash(GroundedParameter);
        private static readonly int MotionSpeedId = Animator.StringToHash(MotionSpeedParameter);

        private CharacterController characterController;
        /// <summary>
        /// This is compared by reference in IsReady, so swapping the controller asset triggers a
        /// new parameter scan.
        /// </summary>
        private RuntimeAnimatorController inspectedController;
        private bool hasSpeedParameter;
        private bool hasGroundedParameter;
        private bool hasMotionSpeedParameter;
        private PlayerMovement movement;

        // 파라미터가 있는지는 컨트롤러가 바뀔 때만 찾고, 프레임마다는 해시만 쓴다.
        private float ungroundedSeconds;
        private float targetSpeed;
        private bool animatorGrounded = true;
        private PlayerExecutionState execution;

        private PlayerMovement Movement
        {
            get { return movement != null ? movement : movement = GetComponent<PlayerMovement>(); }
        }

        public float TargetSpeed { get { return targetSpeed; } }
        public bool AnimatorGrounded { get { return animatorGrounded; } }

        /// <summary>
        /// Also makes sure PlayerFoxMove and PlayerToolWorkAnimation exist on this object, so they
        /// are present once this Awake has run.
        /// </summary>
        private void Awake()
        {
            PlayerFoxMove.Ensure(gameObject);
            if (GetComponent<PlayerToolWorkAnimation>() == null) gameObject.AddComponent<PlayerToolWorkAnimation>();
            characterController = GetComponent<CharacterController>();
            execution = GetComponent<PlayerExecutionState>();
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }
            // 찾지 못하면 경고만 남기고 갱신하지 않는다.
            if (animator == null)
            {
                Debug.LogWarning("PlayerLocomotionAnimator: Animator를 찾지 못해 애니메이션을 갱신하지 않는다.", this);
            }
        }

        /// <summary>
        /// Returns true when either Speed or Grounded exists, so MotionSpeed alone is not enough.
        /// The missing-Speed warning fires once per controller asset, not every frame.
        /// </summary>
        private bool IsReady()
        {
            if (animator == null)
            {
                return false;
            }
            RuntimeAnimatorController current = animator.runtimeAnimatorController;
            if (current == null)
            {
                return false;
            }

            if (current != inspectedController)
            {
                inspectedController = current;
                hasSpeedParameter = HasParameter(animator, SpeedParameter);
                hasGroundedParameter = HasParameter(animator, GroundedParameter);
                hasMotionSpeedParameter = HasParameter(animator, MotionSpeedParameter);

                if (!hasSpeedParameter)
                {
                    Debug.LogWarning("PlayerLocomotionAnimator: '" + current.name + "'에 'Speed' 파라미터가 없다.", this);
                }
            }

            return hasSpeedParameter || hasGroundedParameter;
        }

        private void Update()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            // 원격 캐릭터의 자세는 상태 통로가 정한다.
            // 지역 입력으로 값을 매다시면 움직임과 애니메이션이 따로 놀아 너저분해진다.
            if (!PlayerOwnership.CanControl(this))
            {
                return;
            }

            // A missing PlayerMovement does not count as disabled; only one that is present but
            // inactive does.
            bool movementDisabled = IsExecuted || !characterController.enabled || (Movement != null && !Movement.isActiveAndEnabled);

            // The values are stored even when no Animator is ready, so TargetSpeed and
            // AnimatorGrounded still reflect them.
            targetSpeed = movementDisabled ? 0f : ResolveSpeed();
            animatorGrounded = movementDisabled || ResolveGrounded();
            if (movementDisabled)
            {
                ungroundedSeconds = 0f;
            }

            if (!IsReady())
            {
                return;
            }

            WriteToAnimator(targetSpeed, animatorGrounded);
        }

        // 소유 권한이 기본 channel 하나에 커밋한 pair를 반영한다.
        public void ApplyReplicatedLocomotion(float speed, bool grounded)
        {
            // NaN and infinity become 0 and negative values are raised to 0. An executed actor is
            // forced to speed 0 and grounded. The local grace timer is not touched here.
            targetSpeed = IsExecuted || float.IsNaN(speed) || float.IsInfinity(speed) ? 0f : Mathf.Max(0f, speed);
            animatorGrounded = IsExecuted || grounded;
            if (!IsReady()) return;
            WriteToAnimator(targetSpeed, animatorGrounded);
        }

        private bool IsExecuted
        {
            get { return execution != null && execution.IsExecuted; }
        }

        /// <summary>
        /// The values are written without damping, so Speed drops to 0 at once instead of easing
        /// down. Twerk is looked up on every call because it is not in the cached checks.
        /// </summary>
        public void ResetToIdle()
        {
            targetSpeed = 0f;
            animatorGrounded = true;
            ungroundedSeconds = 0f;

            if (!IsReady())
            {
                return;
            }

            if (hasSpeedParameter)
            {
                animator.SetFloat(SpeedId, 0f);
            }
            if (hasGroundedParameter)
            {
                animator.SetBool(GroundedId, true);
            }
            if (hasMotionSpeedParameter)
            {
                animator.SetFloat(MotionSpeedId, 1f);
            }
            if (HasParameter(animator, "Twerk"))
            {
                animator.SetBool("Twerk", false);
            }

            // 값만 보내면 상태기계가 다음 갱신까지 현재 칸에 머문다.
            // 이동이 멈추는 순간 즉시 기본 자세로 옮긴다.
            // 상태가 없는 구성에서 모델을 잘못 초기화하지 않도록 확인한다.
            int idle = Animator.StringToHash("Base Layer.Locomotion");
            if (animator.isActiveAndEnabled && animator.HasState(0, idle))
            {
                animator.Play(idle, 0, 0f);
                animator.Update(0f);
            }
        }

        /// <summary>
        /// Reading Speed back right after the damped SetFloat gives the current smoothed value, not
        /// the target. Without a Speed parameter, the raw speed is used instead.
        /// </summary>
        private void WriteToAnimator(float speed, bool grounded)
        {
            if (hasSpeedParameter)
            {
                // Damping 인자는 Animator가 스스로 보간한다. Update에서 기다리지 않는다.
                animator.SetFloat(SpeedId, speed, speedDamping, SimulationTime.deltaTime);
            }
            if (hasGroundedParameter)
            {
                animator.SetBool(GroundedId, grounded);
            }
            float played = hasSpeedParameter ? animator.GetFloat(SpeedId) : speed;
            if (hasMotionSpeedParameter)
            {
                // Damping이 보간한 현재 값을 써서 재생 배율도 목표값과 함께 바뀌게 한다.
                animator.SetFloat(MotionSpeedId, ResolveMotionSpeed(played));
            }
        }

        private float ResolveSpeed()
        {
            Vector3 horizontal = characterController.velocity;
            horizontal.y = 0f;
            float magnitude = horizontal.magnitude;
            return magnitude < idleThreshold ? 0f : magnitude;
        }

        /// <summary>
        /// The rate only leaves 1 below walk speed or above run speed, because between them
        /// gameplayMagnitude equals the speed itself. With walk 4 and run 8: speed 6 gives a blend
        /// of 0.5, a magnitude of 6 and a rate of 1. Speed 2 gives 2/4 = 0.5, clamped up to 0.8.
        /// Speed 10 gives 10/8 = 1.25. If run is not above walk, blend stays 0.
        /// </summary>
        private float ResolveMotionSpeed(float speed)
        {
            if (speed < idleThreshold) return 1f;
            float walk = Mathf.Max(0.01f, walkClipSpeed), run = Mathf.Max(walk, runClipSpeed);
            float blend = run > walk ? Mathf.InverseLerp(walk, run, speed) : 0f;
            float gameplayMagnitude = Mathf.Lerp(walk, run, blend), visualCap = Mathf.Max(1f, maxMotionSpeed);
            return Mathf.Clamp(speed / gameplayMagnitude, 1f / visualCap, visualCap);
        }

        /// <summary>
        /// With a grace of 0.08 at 60 fps (a step of about 0.0167), the first four ungrounded
        /// frames still count as grounded. The fifth reaches 0.083 and turns airborne.
        /// </summary>
        private bool ResolveGrounded()
        {
            if (characterController.isGrounded)
            {
                ungroundedSeconds = 0f;
                return true;
            }

            ungroundedSeconds += SimulationTime.deltaTime;
            return ungroundedSeconds < airborneGrace;
        }

        /// <summary>
        /// Does a linear scan of the parameter list, so callers cache the result per controller.
        /// </summary>
        private static bool HasParameter(Animator target, string name)
        {
            if (target.runtimeAnimatorController == null)
            {
                return false;
            }

            foreach (AnimatorControllerParameter parameter in target.parameters)
            {
                if (parameter.name == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
