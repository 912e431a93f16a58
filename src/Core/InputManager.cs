/*
 * Turns Input System callbacks into gameplay C# events and a routed cancel. It uses a per-instance
 * clone of a serialized action asset, and the clone's binding overrides follow GameSettings.
 * Handlers drop presses or send zero vectors while the simulation is paused or gameplay is
 * blocked. CursorPolicy.Changed drives HandleBlockChanged, which stops held inputs on entering a
 * block and re-reads move and sprint on leaving it. Interactive rebinding holds a gameplay lock
 * under its own owner and disables the edited action until FinishRebind undoes both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

namespace CallaDex.Core
{
    /// <summary>
    /// Awake and OnDestroy register and unregister the instance with SceneObjects, while the static
    /// Active set holds an instance only between OnEnable and OnDisable.
    /// </summary>
    public class InputManager : MonoBehaviour, IInitializable
    {
        [SerializeField]
        private InputActionAsset inputActions;
        private InputActionAsset runtimeActions;
        /// <summary>
        /// Override string last loaded into the clone. RefreshBindings reloads only when the
        /// settings string differs, and creating a new clone resets this to null.
        /// </summary>
        private string loadedBindings;
        private bool wasSimulationPaused;
        private bool wasBlocked;
        /// <summary>
        /// Per-instance key that lets a rebind take and release its own entry in the shared lock
        /// set.
        /// </summary>
        private readonly object rebindOwner = new();
        private static readonly GameplayInputLocks Locks = new();
        private static readonly HashSet<InputManager> Active = new();
        /// <summary>
        /// Frame on which signal selection closed. For the rest of that frame GameplayBlocked stays
        /// true and RequestCancel drops the cancel; -1 matches no frame.
        /// </summary>
        private static int signalClosedFrame = -1;
        private InputAction moveAction;
        private InputAction interactAction;
        private InputAction workAction;
        private InputAction sprintAction;
        private InputAction jumpAction;
        private InputAction dropAction;
        private InputAction lookAction;
        private InputAction cancelAction;
        private InputAction signalAction;
        private InputAction emoteAction;
        /// <summary>
        /// Frame of the last FinishRebind. RequestCancel drops any cancel on that frame, so the key
        /// that ended the rebind is not handled a second time.
        /// </summary>
        public int RebindFinishedFrame { get; private set; } = -1;

        public bool IsRebinding => rebind != null;
        private InputActionRebindingExtensions.RebindingOperation rebind;
        private InputAction rebindingAction;
        private bool restoreActionEnabled;
        /// <summary>
        /// True only while OnApplyBinding writes settings, so RefreshBindings does not cancel the
        /// rebind over the settings change that the rebind itself caused.
        /// </summary>
        private bool applyingRebind;
        /// <summary>
        /// Reset at each BeginRebind and filled by GameSettings.TryRebind inside OnApplyBinding;
        /// OnComplete passes it to the finished callback.
        /// </summary>
        private string rebindError;
        private Action<string> rebindFinished;

        /// <summary>
        /// The object starts inactive so AddComponent runs no Awake or OnEnable before the source
        /// asset is assigned. Activating it then registers the instance and builds and enables the
        /// clone from that asset.
        /// </summary>
        internal static InputManager CreateSettingsInput(InputActionAsset source, Transform parent)
        {
            var gameObject = new GameObject("Settings input");
            gameObject.SetActive(false);
            gameObject.transform.SetParent(parent, false);
            var instance = gameObject.AddComponent<InputManager>();
            instance.inputActions = source;
            gameObject.SetActive(true);
            return instance;
        }

        /// <summary>
        /// Builds the clone on first read and resets loadedBindings, so the next refresh loads
        /// overrides into the new clone. Every read also runs RefreshBindings, and the result stays
        /// null while no source asset is set.
        /// </summary>
        public InputActionAsset RuntimeActions
        {
            get
            {
                if (runtimeActions == null && inputActions != null)
                {
                    runtimeActions = Instantiate(inputActions);
                    runtimeActions.name = inputActions.name + " (Runtime)";
                    loadedBindings = null;
                }

                RefreshBindings();
                return runtimeActions;
            }
        }

        /// <summary>
        /// Runs on every RuntimeActions read and on GameSettings.Changed. It does nothing until a
        /// clone exists or while the override string is unchanged.
        /// </summary>
        private void RefreshBindings()
        {
            if (runtimeActions == null)
            {
                return;
            }

            var bindings = GameSettings.Current.bindingOverrides;
            if (loadedBindings == bindings)
            {
                return;
            }

            // A rebind in progress is cancelled before an outside settings change reloads the
            // asset; the flag exempts the reload triggered by the rebind's own preview.
            if (IsRebinding && !applyingRebind)
            {
                CancelRebind();
            }
            loadedBindings = bindings;
            KeyBindingSettings.Load(runtimeActions, bindings);
        }

        /// <summary>
        /// Rebinds without waiting for a key press. On success the whole set of overrides on the
        /// clone is serialized back into the previewed settings.
        /// </summary>
        public bool TryRebind(string actionName, int slot, string path, out string error, string part = null)
        {
            var action = FindPresentationAction(actionName);
            var bindingIndex = KeyBindingSettings.FindSlot(action, slot, part);
            if (!GameSettings.TryRebind(action, bindingIndex, path, out error))
            {
                return false;
            }
            PreviewBindings();
            return true;
        }
        /// <summary>
        /// Cancels any running rebind first, then previews the current settings with an empty
        /// override string.
        /// </summary>
        public void RestoreDefaultBindings()
        {
            CancelRebind();
            var values = GameSettings.Current;
            values.bindingOverrides = string.Empty;
            GameSettings.Preview(values);
        }

        private void PreviewBindings()
        {
            var values = GameSettings.Current;
            values.bindingOverrides = KeyBindingSettings.Save(runtimeActions);
            GameSettings.Preview(values);
        }

        /// <summary>
        /// Fails with a message when the manager is inactive, cancel is blocked, a rebind is
        /// already running or no binding matches the slot. Otherwise it starts an operation that
        /// ends in FinishRebind.
        /// </summary>
        public bool BeginRebind(string actionName, int slot, Action<string> finished, out string error, string part = null,
            Func<InputControl, bool> cancelFromControl = null)
        {
            error = null;
            if (!isActiveAndEnabled)
            {
                error = "입력 관리자가 활성화되어 있지 않습니다.";
                return false;
            }
            if (CursorPolicy.CancelBlocked)
            {
                error = "창에 포커스가 없거나 씬을 전환 중입니다.";
                return false;
            }
            if (IsRebinding)
            {
                error = "진행 중인 키 변경을 완료하거나 취소하세요.";
                return false;
            }

            var action = FindPresentationAction(actionName);
            var bindingIndex = KeyBindingSettings.FindSlot(action, slot, part);
            if (bindingIndex < 0)
            {
                error = "변경할 키 슬롯을 찾을 수 없습니다.";
                return false;
            }

            // State is saved before the lock and Disable so FinishRebind can undo them; the Input
            // System does not rebind an enabled action.
            rebindingAction = action;
            restoreActionEnabled = action.enabled;
            rebindFinished = finished;
            rebindError = null;
            SetGameplayBlocked(rebindOwner, true);
            action.Disable();
            try
            {
                // Accepts only button controls from keyboard or mouse, cancels on Escape and sets
                // a ten-second timeout.
                rebind = action.PerformInteractiveRebinding(bindingIndex)
                .WithExpectedControlType("Button")
                .WithControlsHavingToMatchPath("<Keyboard>")
                .WithControlsHavingToMatchPath("<Mouse>")
                .WithCancelingThrough("<Keyboard>/escape")
                .WithTimeout(10f)
                .OnPotentialMatch(operation =>
                {
                    // The first candidate ends the operation at once: it is cancelled when the
                    // caller's predicate claims that control and completed otherwise.
                    if (cancelFromControl != null && cancelFromControl(operation.selectedControl))
                    {
                        operation.Cancel();
                    }
                    else
                    {
                        operation.Complete();
                    }
                })
                .OnApplyBinding((operation, path) =>
                {
                    // Held for the whole apply step, including PreviewBindings, so the resulting
                    // settings change does not cancel this operation; finally resets it even if
                    // TryRebind throws.
                    applyingRebind = true;
                    try
                    {
                        if (GameSettings.TryRebind(action, bindingIndex, path, out rebindError))
                        {
                            PreviewBindings();
                        }
                    }
                    finally
                    {
                        applyingRebind = false;
                    }
                })
                .OnComplete(operation => FinishRebind(rebindError))
                .OnCancel(operation => FinishRebind("키 변경을 취소했습니다."));
                rebind.Start();
                return true;
            }
            catch (Exception exception)
            {
                error = exception.Message;
                FinishRebind(error);
                return false;
            }
        }

        /// <summary>
        /// Does nothing without a running rebind; otherwise the operation's OnCancel handler runs
        /// FinishRebind with the cancel message.
        /// </summary>
        public void CancelRebind() => rebind?.Cancel();

        private void FinishRebind(string error)
        {
            RebindFinishedFrame = Time.frameCount;
            // The field is cleared before Dispose and the callback is taken out before it runs. A
            // callback that begins a new rebind therefore sees IsRebinding false, and its new
            // state is not wiped.
            var operation = rebind;
            rebind = null;
            operation?.Dispose();
            if (restoreActionEnabled && isActiveAndEnabled)
            {
                rebindingAction?.Enable();
            }
            rebindingAction = null;
            SetGameplayBlocked(rebindOwner, false);
            var finished = rebindFinished;
            rebindFinished = null;
            finished?.Invoke(error);
        }

        /// <summary>
        /// Cancels a rebind before destroying the clone; outside play mode DestroyImmediate is
        /// used, because Destroy is not allowed there.
        /// </summary>
        private void OnDestroy()
        {
            SceneObjects<InputManager>.Unregister(this);
            CancelRebind();
            if (runtimeActions == null)
            {
                return;
            }

            if (Application.isPlaying)
            {
                Destroy(runtimeActions);
            }
            else
            {
                DestroyImmediate(runtimeActions);
            }
        }

        private void Awake() => SceneObjects<InputManager>.Register(this);

        public static InputManager Resolve(InputManager preferred = null)
        {
            if (preferred != null) return preferred;
            if (GameManager.Instance != null && GameManager.Instance.Input != null)
                return GameManager.Instance.Input;
            return SceneObjects<InputManager>.FindAny();
        }
        public InputAction FindPresentationAction(string actionName) => RuntimeActions != null ? RuntimeActions.FindAction(actionName, false) : null;

        public event Action<bool> OnSignalInput;
        public event Action OnSignalCanceled;
        public event Action OnEmoteInput;
        public event Action<Vector2> OnMoveInput;
        public event Action OnInteractInput;
        public event Action<bool> OnSprintInput;
        public event Action OnJumpInput;
        public event Action OnDropInput;
        public event Action<Vector2> OnLookInput;
        public event Action OnInteractStarted;
        public event Action OnInteractCanceled;
        public event Action OnWorkStarted;
        public event Action OnWorkCanceled;
        public bool IsWorking { get; private set; }
        public bool IsSprinting { get; private set; }
        public event Action OnCancelInput;
        public bool IsInteracting { get; private set; }
        public static bool SignalSelectionActive { get; private set; }

        public IEnumerator Initialize()
        {
            yield break;
        }

        /// <summary>
        /// True only when the selected, active object has an enabled and focused TextMeshPro or
        /// legacy UI input field.
        /// </summary>
        public static bool TextInputFocused
        {
            get
            {
                var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                if (selected == null || !selected.activeInHierarchy)
                {
                    return false;
                }

                var tmpInput = selected.GetComponent<TMPro.TMP_InputField>();
                var input = selected.GetComponent<UnityEngine.UI.InputField>();
                return (tmpInput != null && tmpInput.isActiveAndEnabled && tmpInput.isFocused)
                    || (input != null && input.isActiveAndEnabled && input.isFocused);
            }
        }

        /// <summary>
        /// RequestCancel stops at this check while the lock set reports a block for the current
        /// frame or a text field has focus.
        /// </summary>
        internal static bool UiInputBlocked => Locks.IsBlocked(Time.frameCount) || TextInputFocused;
        public static bool ModalInputBlocked => CursorPolicy.GameplayBlocked;
        /// <summary>
        /// Modal blocks, open signal selection and the frame on which signal selection closed all
        /// count. The setter only forwards to CursorPolicy, so setting false while signal selection
        /// is open still reads back true.
        /// </summary>
        public static bool GameplayBlocked { get => ModalInputBlocked || SignalSelectionActive || signalClosedFrame == Time.frameCount; set => CursorPolicy.SetGameplayBlocked(value); }
        /// <summary>
        /// Adds simulation pause to GameplayBlocked; the discrete handlers for emote, interact,
        /// jump, drop and work start use this wider check.
        /// </summary>
        public static bool GameplayInputBlocked => SimulationTime.Paused || GameplayBlocked;

        /// <summary>
        /// Repeated calls with the same value do nothing. Opening stops held gameplay input on
        /// every enabled instance without raising a signal cancel, while closing records the frame
        /// instead.
        /// </summary>
        public static void SetSignalSelectionActive(bool active)
        {
            if (SignalSelectionActive == active) return;
            SignalSelectionActive = active;
            if (!active) { signalClosedFrame = Time.frameCount; return; }
            foreach (var input in new List<InputManager>(Active))
                if (input != null) input.StopGameplay(cancelSignal: false);
        }

        /// <summary>
        /// Returns early when the lock set reports no change. A release marks the cancel consumed
        /// in CursorPolicy, and in either case CursorPolicy is then refreshed.
        /// </summary>
        public static void SetGameplayBlocked(object owner, bool blocked)
        {
            if (!Locks.Set(owner, blocked, Time.frameCount)) return;
            if (!blocked) CursorPolicy.ConsumeCancel();
            CursorPolicy.Refresh();
        }

        /// <summary>
        /// Runs at subsystem registration so shared state from a previous play session does not
        /// carry over when domain reload is skipped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            Locks.Clear();
            Active.Clear();
            SignalSelectionActive = false;
            signalClosedFrame = -1;
        }

        /// <summary>
        /// Sends zeroed move and look, sprint false, and cancels for interact and work, whether or
        /// not those were held. Setting wasBlocked lets HandleBlockChanged resume input later.
        /// </summary>
        private void StopGameplay(bool cancelSignal = true)
        {
            wasBlocked = true;
            IsSprinting = false;
            IsInteracting = false;
            IsWorking = false;
            OnMoveInput?.Invoke(Vector2.zero);
            OnLookInput?.Invoke(Vector2.zero);
            OnSprintInput?.Invoke(false);
            if (cancelSignal) OnSignalCanceled?.Invoke();
            OnInteractCanceled?.Invoke();
            OnWorkCanceled?.Invoke();
        }

        private void Update()
        {
            var paused = SimulationTime.Paused;
            // Handlers ignore callbacks while paused. On the frame a pause ends, move and sprint
            // are re-read from the live actions, and a button released during the pause cancels
            // its held state.
            if (wasSimulationPaused && !paused && !GameplayBlocked)
            {
                OnMoveInput?.Invoke(moveAction != null ? moveAction.ReadValue<Vector2>() : Vector2.zero);
                IsSprinting = sprintAction != null && sprintAction.IsPressed();
                OnSprintInput?.Invoke(IsSprinting);
                if (IsInteracting && interactAction?.IsPressed() != true)
                {
                    IsInteracting = false;
                    OnInteractCanceled?.Invoke();
                }
                if (IsWorking && workAction?.IsPressed() != true)
                {
                    IsWorking = false;
                    OnWorkCanceled?.Invoke();
                }
            }
            wasSimulationPaused = paused;
            // Compares the current block state with the one last acted on, which also catches the
            // one-frame signalClosedFrame block. Example: if signal selection closed on frame 100,
            // GameplayBlocked is true only on frame 100, so on frame 101 it differs from
            // wasBlocked and CursorPolicy is refreshed.
            if (wasBlocked != GameplayBlocked) CursorPolicy.Refresh();
        }

        private void HandleBlockChanged()
        {
            if (CursorPolicy.CancelBlocked && IsRebinding) CancelRebind();
            if (GameplayBlocked)
            {
                // Held input is stopped once on entering a block. If a modal block arrives while
                // signal selection is open, it is stopped again, and the signal is cancelled only
                // when a modal block is part of the cause.
                if (!wasBlocked || ModalInputBlocked && SignalSelectionActive) StopGameplay(cancelSignal: ModalInputBlocked);
                return;
            }
            if (!wasBlocked) return;
            wasBlocked = false;
            // Leaving a block resyncs move and sprint from the live actions; interact and work
            // were cancelled on entry and wait for a new press.
            OnMoveInput?.Invoke(moveAction != null ? moveAction.ReadValue<Vector2>() : Vector2.zero);
            IsSprinting = sprintAction != null && sprintAction.IsPressed();
            OnSprintInput?.Invoke(IsSprinting);
        }

        private void OnEnable()
        {
            Active.Add(this);
            CursorPolicy.Changed += HandleBlockChanged;
            GameSettings.Changed += RefreshBindings;
            // Taken before any actions are read, so the first CursorPolicy change compares against
            // the block state at enable time.
            wasBlocked = GameplayBlocked;
            var actions = RuntimeActions;
            if (actions == null)
            {
                return;
            }

            RefreshBindings();
            moveAction = actions.FindAction("Player/Move");
            interactAction = actions.FindAction("Player/Interact");
            workAction = actions.FindAction("Player/Attack");
            sprintAction = actions.FindAction("Player/Sprint");
            jumpAction = actions.FindAction("Player/Jump");
            dropAction = actions.FindAction("Player/Drop");
            lookAction = actions.FindAction("Player/Look");
            cancelAction = actions.FindAction("UI/Cancel");
            signalAction = actions.FindAction("Player/Signal");
            emoteAction = actions.FindAction("Player/Emote");
            if (emoteAction != null)
            {
                emoteAction.performed += HandleEmote;
                emoteAction.Enable();
            }
            if (signalAction != null)
            {
                signalAction.performed += HandleSignal;
                signalAction.canceled += HandleSignal;
                signalAction.Enable();
            }
            if (moveAction != null)
            {
                moveAction.performed += HandleMove;
                moveAction.canceled += HandleMove;
                moveAction.Enable();
            }
            if (interactAction != null)
            {
                interactAction.started += HandleInteractStarted;
                interactAction.performed += HandleInteract;
                interactAction.canceled += HandleInteractCanceled;
                interactAction.Enable();
            }
            if (workAction != null)
            {
                workAction.performed += HandleWorkStarted;
                workAction.canceled += HandleWorkCanceled;
                workAction.Enable();
            }
            if (sprintAction != null)
            {
                sprintAction.performed += HandleSprint;
                sprintAction.canceled += HandleSprint;
                sprintAction.Enable();
            }
            if (jumpAction != null)
            {
                jumpAction.performed += HandleJump;
                jumpAction.Enable();
            }
            if (dropAction != null)
            {
                dropAction.performed += HandleDrop;
                dropAction.Enable();
            }
            if (lookAction != null)
            {
                lookAction.performed += HandleLook;
                lookAction.canceled += HandleLook;
                lookAction.Enable();
            }
            if (cancelAction != null)
            {
                cancelAction.performed += HandleCancel;
                cancelAction.Enable();
            }
            actions.Enable();
        }

        private void OnDisable()
        {
            // Runs while the instance is being disabled, so FinishRebind leaves the edited action
            // disabled because the component is no longer active.
            CancelRebind();
            GameSettings.Changed -= RefreshBindings;
            Active.Remove(this);
            if (emoteAction != null) emoteAction.performed -= HandleEmote;
            CursorPolicy.Changed -= HandleBlockChanged;
            if (signalAction != null) { signalAction.performed -= HandleSignal; signalAction.canceled -= HandleSignal; }
            if (moveAction != null)
            {
                moveAction.performed -= HandleMove;
            }
            if (moveAction != null)
            {
                moveAction.canceled -= HandleMove;
            }
            if (interactAction != null)
            {
                interactAction.started -= HandleInteractStarted;
            }
            if (interactAction != null)
            {
                interactAction.performed -= HandleInteract;
            }
            if (interactAction != null)
            {
                interactAction.canceled -= HandleInteractCanceled;
            }
            if (workAction != null)
            {
                workAction.performed -= HandleWorkStarted;
            }
            if (workAction != null)
            {
                workAction.canceled -= HandleWorkCanceled;
            }
            if (sprintAction != null)
            {
                sprintAction.performed -= HandleSprint;
            }
            if (sprintAction != null)
            {
                sprintAction.canceled -= HandleSprint;
            }
            if (jumpAction != null)
            {
                jumpAction.performed -= HandleJump;
            }
            if (dropAction != null)
            {
                dropAction.performed -= HandleDrop;
            }
            if (lookAction != null)
            {
                lookAction.performed -= HandleLook;
            }
            if (lookAction != null)
            {
                lookAction.canceled -= HandleLook;
            }
            if (cancelAction != null)
            {
                cancelAction.performed -= HandleCancel;
            }
            runtimeActions?.Disable();
            StopGameplay();
        }

        /// <summary>
        /// Press and release both arrive here: performed is true on press and false on the canceled
        /// callback. Pause or a modal block turns either one into OnSignalCanceled.
        /// </summary>
        private void HandleSignal(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                OnSignalCanceled?.Invoke();
                return;
            }
            if (ModalInputBlocked)
            {
                OnSignalCanceled?.Invoke();
                return;
            }
            OnSignalInput?.Invoke(context.performed);
        }

        private void HandleEmote(InputAction.CallbackContext context)
        {
            if (!GameplayInputBlocked) OnEmoteInput?.Invoke();
        }

        private void HandleInteractStarted(InputAction.CallbackContext context)
        {
            if (GameplayInputBlocked)
            {
                return;
            }

            IsInteracting = true;
            OnInteractStarted?.Invoke();
        }

        /// <summary>
        /// Release is gated only on pause, not on blocks; a release during a pause is picked up by
        /// Update when the pause ends.
        /// </summary>
        private void HandleInteractCanceled(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                return;
            }

            IsInteracting = false;
            OnInteractCanceled?.Invoke();
        }

        private void HandleWorkStarted(InputAction.CallbackContext context)
        {
            if (GameplayInputBlocked || IsWorking)
            {
                return;
            }

            IsWorking = true;
            OnWorkStarted?.Invoke();
        }

        private void HandleWorkCanceled(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                return;
            }

            IsWorking = false;
            OnWorkCanceled?.Invoke();
        }

        private void HandleSprint(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                return;
            }

            // The canceled callback has performed false, so releasing the key, or any block, ends
            // sprint.
            IsSprinting = context.performed && !GameplayBlocked;
            OnSprintInput?.Invoke(IsSprinting);
        }

        private void HandleMove(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                return;
            }

            var value = GameplayBlocked ? Vector2.zero : context.ReadValue<Vector2>();
            OnMoveInput?.Invoke(value);
        }

        private void HandleLook(InputAction.CallbackContext context)
        {
            if (SimulationTime.Paused)
            {
                return;
            }

            var value = GameplayBlocked ? Vector2.zero : context.ReadValue<Vector2>();
            OnLookInput?.Invoke(value);
        }

        private void HandleInteract(InputAction.CallbackContext context)
        {
            if (!GameplayInputBlocked)
            {
                OnInteractInput?.Invoke();
            }
        }

        private void HandleJump(InputAction.CallbackContext context)
        {
            if (!GameplayInputBlocked)
            {
                OnJumpInput?.Invoke();
            }
        }

        private void HandleDrop(InputAction.CallbackContext context)
        {
            if (!GameplayInputBlocked)
            {
                OnDropInput?.Invoke();
            }
        }

        private void HandleCancel(InputAction.CallbackContext context) => RequestCancel(this);

        /// <summary>
        /// Order of precedence: any running rebind takes the cancel, and a rebind finished this
        /// frame swallows it. After that come the UI views in the listed order, and only then the
        /// gameplay owner.
        /// </summary>
        public static void RequestCancel(InputManager preferred = null)
        {
            if (CursorPolicy.CancelBlocked || CursorPolicy.CancelConsumed) return;
            foreach (var input in new List<InputManager>(Active))
            {
                if (input == null) continue;
                if (input.IsRebinding)
                {
                    CursorPolicy.ConsumeCancel();
                    input.CancelRebind();
                    return;
                }
                if (input.RebindFinishedFrame == Time.frameCount) return;
            }
            if (UI.SoloBotGuideView.TryHandleCancel()) { CursorPolicy.ConsumeCancel(); return; }
            if (UI.SettingsMenu.TryHandleCancel()) { CursorPolicy.ConsumeCancel(); return; }
            if (UI.PauseNotebookView.TryHandleCancel()) { CursorPolicy.ConsumeCancel(); return; }
            if (UI.JourneyMenuView.TryHandleCancel()) { CursorPolicy.ConsumeCancel(); return; }
            // A UI lock, a focused text field or a just-closed signal selection drops the cancel
            // without marking it consumed.
            if (UiInputBlocked || signalClosedFrame == Time.frameCount) return;
            CursorPolicy.ConsumeCancel();
            var owner = Resolve(preferred);
            // While signal selection is open, the cancel goes to OnSignalCanceled instead of
            // raising OnCancelInput.
            if (SignalSelectionActive) owner?.OnSignalCanceled?.Invoke();
            else owner?.OnCancelInput?.Invoke();
        }
        private void OnApplicationFocus(bool focused) => CursorPolicy.SetFocus(focused);
    }
}
