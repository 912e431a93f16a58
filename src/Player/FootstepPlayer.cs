/*
 * Each Update, while simulation time advances, reads the Animator's Speed and Grounded parameters
 * and asks FootstepCadence whether the player just landed. Foot contacts are counted from the
 * Locomotion state's phase, or from distance travelled in other states. Any landing or step
 * resolves the surface under the transform through GroundSurfaceResolver and plays one sound
 * through the AudioManager. Several steps in one frame still play one sound, but all of them add
 * to StepCount. An executed player resets the cadence, and a swapped Animator controller triggers
 * a fresh parameter check.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Player
{
    // Plays footstep and landing sounds that depend on the ground surface:
    // soil, road or bridge. This component only observes — it never feeds
    // back into movement.
    [DisallowMultipleComponent]
    public sealed class FootstepPlayer : MonoBehaviour
    {
        [Header("소리")]
        [Tooltip("풀·흙 위. 도로도 다리도 없는 칸의 기본값이다.")]
        [SerializeField] private SoundDefinition soilStep;

        [Tooltip("설치된 도로 위. 자기가 깐 길을 밟는 순간 소리가 바뀌는 것이 이 게임의 재미다.")]
        [SerializeField] private SoundDefinition roadStep;

        [Tooltip("나무 다리 위.")]
        [SerializeField] private SoundDefinition bridgeStep;

        /// <summary>
        /// Used only when no landing sound is assigned; an assigned landing sound plays at scale 1.
        /// </summary>
        [Tooltip("착지음을 걸음보다 얼마나 크게 낼지. 발소리를 그대로 쓸 때 무게를 주는 값이다.")]
        [SerializeField, Range(1f, 2f)] private float landingVolumeScale = 1.35f;

        [Tooltip("공중에서 땅에 닿는 순간. **비워 두면 그 지면의 발소리를 대신 쓴다** — 보통 그 편이 낫다.")]
        [SerializeField] private SoundDefinition landing;

        [Header("리듬")]
        [Tooltip("한 걸음에 해당하는 이동거리(m). 작을수록 촘촘해진다. 달리기 속도와 함께 조정한다.")]
        [SerializeField, Min(.1f)] private float strideLength = 1.9f;

        [Tooltip("이 속도 아래는 정지로 본다(m/s). 벽에 막힌 제자리걸음을 걸러낸다.")]
        [SerializeField, Min(0f)] private float idleThreshold = 0.3f;

        [Tooltip("소리가 나는 자리의 보정(m). 발밑에서 나야 하므로 보통 0 이다.")]
        [SerializeField] private Vector3 footOffset = Vector3.zero;

        [Header("참조")]
        [Tooltip("비우면 자식에서 찾는다. 모델 프리팹(Visual)에 붙어 있다.")]
        [SerializeField] private Animator animator;

        [Tooltip("비우면 이 오브젝트에서 찾는다. 처형당한 몸이 계속 걷지 않게 하는 데 쓴다.")]
        [SerializeField] private PlayerExecutionState executionState;

        [Tooltip("비우면 GameManager.Instance.Audio 를 쓴다. Sandbox 씬에서는 씬의 것을 직접 연결한다.")]
        [SerializeField] private AudioManager audioManager;

        [Tooltip("비워 두면 씬에서 찾는다. 없는 씬(대기실)에서는 흙 소리로 폴백한다.")]
        [SerializeField] private RoadManager roadManager;
        [SerializeField] private BridgeManager bridgeManager;

        /// <summary>
        /// Built once in Awake from the serialized stride and threshold, so later Inspector changes
        /// to those fields do not reach it.
        /// </summary>
        FootstepCadence cadence;
        GroundSurfaceResolver surfaces;
        /// <summary>
        /// The AudioManager that Play resolved last, passed back to AudioManager.Resolve when no
        /// manager is assigned.
        /// </summary>
        AudioManager boundAudio;
        bool hasSpeedParameter;
        bool hasGroundedParameter;
        /// <summary>
        /// Compared by reference, so parameters are looked up again only after the controller
        /// object changes.
        /// </summary>
        RuntimeAnimatorController inspectedController;
        bool trackingContacts;
        /// <summary>
        /// Last half-cycle index seen in Locomotion; together with trackingContacts it lets
        /// CountContacts report at most one new contact per frame.
        /// </summary>
        int lastContact;

        /// <summary>
        /// Hashed once so each frame's parameter reads skip the string lookup.
        /// </summary>
        static readonly int SpeedId = Animator.StringToHash("Speed");
        static readonly int GroundedId = Animator.StringToHash("Grounded");

        public GroundSurface LastSurface { get; private set; }

        // Counts, for verification.
        public int StepCount { get; private set; }
        public int LandingCount { get; private set; }

        void Awake()
        {
            if (animator == null) animator = GetComponentInChildren<Animator>();
            if (executionState == null) executionState = GetComponent<PlayerExecutionState>();
            cadence = new FootstepCadence(strideLength, idleThreshold);
            surfaces = new GroundSurfaceResolver(roadManager, bridgeManager);
        }

        void OnEnable()
        {
            // Start each enable from a clean cadence.
            cadence?.Reset();
        }

        /// <summary>
        /// Without a Speed parameter nothing plays; a missing Grounded parameter is read as always
        /// grounded.
        /// </summary>
        bool IsReady()
        {
            if (animator == null) return false;

            var controller = animator.runtimeAnimatorController;
            if (controller == null) return false;
            if (!ReferenceEquals(controller, inspectedController))
            {
                // A new controller may have a different state machine, so the stored contact index
                // no longer applies.
                trackingContacts = false;
                inspectedController = controller;
                hasSpeedParameter = HasParameter(animator, "Speed");
                hasGroundedParameter = HasParameter(animator, "Grounded");
            }

            return hasSpeedParameter;
        }

        void Update()
        {
            if (!SimulationTime.Advancing) return;

            if (cadence == null || !IsReady()) return;

            if (executionState != null && executionState.IsExecuted)
            {
                // An executed body plays no footsteps.
                cadence.Reset();
                // Dropping the tracking makes the first Locomotion frame after this count one
                // contact again.
                trackingContacts = false;
                return;
            }

            float speed = animator.GetFloat(SpeedId);
            bool grounded = !hasGroundedParameter || animator.GetBool(GroundedId);

            if (cadence.ConsumeLanding(grounded))
            {
                LastSurface = surfaces.Resolve(transform.position);
                // An assigned landing sound plays at normal volume. Otherwise the surface's step
                // sound is reused, louder by landingVolumeScale.
                Play(landing != null ? landing : SoundFor(LastSurface), landing != null ? 1f : landingVolumeScale);
                LandingCount++;
            }

            // Locomotion has two foot-ground contacts per cycle. The shared
            // Animator phase tells us when each of those contacts happened;
            // measured speed remains the fallback for other states.
            int count = CountContacts(speed, grounded);
            if (count <= 0) return;

            // The surface is resolved once per frame, not once per step.
            LastSurface = surfaces.Resolve(transform.position);
            Play(SoundFor(LastSurface));
            // Counts every contact even though only one sound played.
            StepCount += count;
        }

        void OnDisable()
        {
            trackingContacts = false;
        }

        int CountContacts(float speed, bool grounded)
        {
            var state = animator.GetCurrentAnimatorStateInfo(0);
            if (!state.IsName("Locomotion"))
            {
                trackingContacts = false;
                // Other states fall back to distance-based stride counting.
                return cadence.Tick(speed, grounded, SimulationTime.deltaTime);
            }
            if (!grounded || speed < idleThreshold)
            {
                trackingContacts = false;
                return cadence.Tick(0f, grounded, SimulationTime.deltaTime);
            }
            // Two contacts per loop: normalizedTime 1.3 gives index 2 and 1.6 gives 3.
            int contact = Mathf.FloorToInt(state.normalizedTime * 2f);
            // The first tracked frame counts one contact. After that, the difference is clamped to
            // 0..1, so a skipped half-cycle adds only one and a drop in time after re-entering the
            // state adds none.
            int count = trackingContacts ? Mathf.Clamp(contact - lastContact, 0, 1) : 1;
            trackingContacts = true;
            lastContact = contact;
            return count;
        }

        SoundDefinition SoundFor(GroundSurface surface) => surface switch
        {
            GroundSurface.Road => roadStep != null ? roadStep : soilStep,
            GroundSurface.Bridge => bridgeStep != null ? bridgeStep : soilStep,
            _ => soilStep
        };

        void Play(SoundDefinition sound, float volumeScale = 1f)
        {
            if (sound == null) return;

            // Prefers the assigned manager, otherwise the one found last time, and caches whatever
            // AudioManager.Resolve returns; a null result skips the sound.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null) return;

            boundAudio.PlayOneShot(sound, transform.position + footOffset, volumeScale);
        }

        /// <summary>
        /// Linear scan of the controller's parameters by name, run only when the controller
        /// changes.
        /// </summary>
        static bool HasParameter(Animator target, string name)
        {
            if (target.runtimeAnimatorController == null) return false;
            foreach (var parameter in target.parameters)
                if (parameter.name == name) return true;
            return false;
        }
    }
}
