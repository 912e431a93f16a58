/*
 * Drives the animator's Twerk bool for a player character from one shared active flag. For the
 * locally controlled player, an emote input event toggles the flag, and it is cleared when the
 * character moves, leaves the ground, is executed or has gameplay input blocked. For other
 * characters, the flag comes only from replicated state. BindInput ties Toggle to the input
 * manager's emote event whenever this object may be controlled. Update rebinds and writes the flag
 * to the animator each frame while simulation time advances. IsReady caches whether the current
 * controller has the parameter.
 */
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 이모트(트월킹).
    /// 입력으로 켜고 끈다. 움직이거나 공중에 뜨면 풀린다.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public class PlayerEmote : MonoBehaviour
    {
        /// <summary>
        /// Must match a bool parameter in the animator controller; IsReady searches for it by this
        /// name and writes use the hash in TwerkId.
        /// </summary>
        public const string TwerkParameter = "Twerk";

        [Header("References")]
        [Tooltip("비우면 자식에서 찾는다. 모델 프리팹(Visual)에 붙어 있다.")]
        [SerializeField] private Animator animator;

        [Header("Cancel")]
        [Tooltip("움직이면 이모트를 푼다.")]
        [SerializeField] private bool cancelOnMove = true;
        [Tooltip("이 속도(m/s)를 넘으면 움직인 것으로 본다.")]
        [SerializeField, Min(0f)] private float moveThreshold = 0.3f;
        [Tooltip("공중에 뜨면 이모트를 푼다.")]
        [SerializeField] private bool cancelOnAir = true;

        private CharacterController characterController;
        /// <summary>
        /// Together with hasParameter, caches the parameter check for this controller so the
        /// parameter list is scanned only when the controller reference changes.
        /// </summary>
        private RuntimeAnimatorController inspectedController;
        private bool hasParameter;
        private bool active;
        private static readonly int TwerkId = Animator.StringToHash(TwerkParameter);

        private PlayerExecutionState execution;
        private InputManager input;

        /// <summary>트월킹 중인지 여부.</summary>
        public bool IsPlaying => active;

        private void Awake()
        {
            characterController = GetComponent<CharacterController>();
            // May be null; every use checks for null and then treats the character as not
            // executed.
            execution = GetComponent<PlayerExecutionState>();

            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }

            if (animator == null)
            {
                Debug.LogWarning("PlayerEmote: Animator를 찾지 못했다.", this);
            }
        }

        private void OnEnable()
        {
            BindInput();
        }

        /// <summary>
        /// 조종 권한이 있을 때만 입력 매니저에 붙는다.
        /// </summary>
        private void BindInput()
        {
            // Resolves to null when control is not allowed, so a character that loses control gets
            // detached below.
            InputManager manager = PlayerOwnership.CanControl(this) ? InputManager.Resolve() : null;
            // Update calls this every frame, so an unchanged manager returns here instead of
            // resubscribing.
            if (input == manager)
            {
                return;
            }

            if (input != null)
            {
                // Detach from the old manager before swapping, so Toggle never stays subscribed to
                // two managers.
                input.OnEmoteInput -= Toggle;
            }

            input = manager;

            if (input != null)
            {
                input.OnEmoteInput += Toggle;
            }
        }

        private void OnDisable()
        {
            if (input != null)
            {
                input.OnEmoteInput -= Toggle;
            }

            input = null;
            // Re-enabling always starts with the emote off.
            active = false;

            if (animator != null && hasParameter && animator.runtimeAnimatorController != null)
            {
                animator.SetBool(TwerkId, false);
            }
        }

        /// <summary>
        /// Animator와 Twerk 파라미터를 쓸 수 있는지 확인한다.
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

            // 컨트롤러가 바뀌면 파라미터 탐색을 다시 해야 한다
            if (current != inspectedController)
            {
                inspectedController = current;
                // Reset before scanning so a controller without the parameter does not inherit the
                // previous controller's result; the warning fires once per change.
                hasParameter = false;

                foreach (AnimatorControllerParameter parameter in animator.parameters)
                {
                    if (parameter.name == TwerkParameter)
                    {
                        hasParameter = true;
                        break;
                    }
                }

                if (!hasParameter)
                {
                    Debug.LogWarning($"PlayerEmote: '{current.name}'에 '{TwerkParameter}' 파라미터가 없다.", this);
                }
            }

            return hasParameter;
        }

        /// <summary>
        /// 서버가 보낸 이모트를 원격 캐릭터에 적용한다.
        /// </summary>
        public void ApplyReplicatedEmote(bool playing) {
            // An executed character stays off whatever the server sends. The flag is stored even
            // if the animator is not ready, but Update never writes it for remote characters.
            active = playing && (execution == null || !execution.IsExecuted);
            if (!IsReady()) {
                return;
            }

            animator.SetBool(TwerkId, active);
        }

        private void Toggle()
        {
            // The toggle is ignored unless this is the local player's own transform with input
            // unblocked, it is not executed, and any active room is in the Stage phase.
            if (!isActiveAndEnabled
                || !PlayerOwnership.CanControl(this)
                || LocalPlayer.Find() != transform
                || InputManager.GameplayBlocked
                || (execution != null && execution.IsExecuted)
                || (RoomSession.Current.IsActive && RoomSession.Current.Phase != RoomPhase.Stage)
                || !IsReady())
            {
                return;
            }

            active = !active;
            animator.SetBool(TwerkId, active);
        }

        private void Update()
        {
            // 일시정지 중에는 파라미터를 그대로 둔다.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            BindInput();

            // Characters without control stop here; only ApplyReplicatedEmote sets their
            // parameter.
            if (!PlayerOwnership.CanControl(this))
            {
                return;
            }

            // 입력이 막히면 풀어 준다.
            if (InputManager.GameplayBlocked)
            {
                // Cleared before the readiness check, so blocked input cancels the emote even when
                // nothing can be written yet.
                active = false;
            }

            if (!IsReady())
            {
                return;
            }

            // 처형당하면 트월킹을 푼다.
            if (execution != null && execution.IsExecuted)
            {
                active = false;
                animator.SetBool(TwerkId, false);
                return;
            }

            if (active && ShouldCancel())
            {
                active = false;
            }

            // Written every frame, so the animator always matches the flag after a toggle or
            // cancel.
            animator.SetBool(TwerkId, active);
        }

        private bool ShouldCancel()
        {
            // isGrounded reflects the controller's most recent Move call.
            if (cancelOnAir && !characterController.isGrounded)
            {
                return true;
            }

            if (cancelOnMove)
            {
                Vector3 velocity = characterController.velocity;
                velocity.y = 0f;
                if (velocity.magnitude > moveThreshold)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
