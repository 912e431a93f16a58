// Stand-in for the Input System's UI input module: turns the mouse and keyboard state of each frame into pointer, scroll, move, submit and cancel events.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : BaseInputModule
    {
        private readonly List<RaycastResult> hits = new List<RaycastResult>();
        private PointerEventData pointer;
        private Vector2 lastPosition;

        public InputActionAsset actionsAsset { get; set; }
        public InputActionReference point { get; set; }
        public InputActionReference leftClick { get; set; }
        public InputActionReference scrollWheel { get; set; }
        public InputActionReference move { get; set; }
        public InputActionReference submit { get; set; }
        public InputActionReference cancel { get; set; }
        public bool deselectOnBackgroundClick { get; set; } = true;

        /// <summary>Uses the default UI bindings: mouse pointer, left click, wheel, arrow keys, Enter and Escape.</summary>
        public void AssignDefaultActions()
        {
            // The built-in default set covers only keyboard and mouse; Unity's default UI actions
            // also bind gamepad, joystick, touch and tracked devices and add right and middle
            // click.
            var asset = ScriptableObject.CreateInstance<InputActionAsset>();
            asset.LoadFromJson(DefaultActions);
            actionsAsset = asset;
            point = InputActionReference.Create(asset.FindAction("UI/Point"));
            leftClick = InputActionReference.Create(asset.FindAction("UI/Click"));
            scrollWheel = InputActionReference.Create(asset.FindAction("UI/ScrollWheel"));
            move = InputActionReference.Create(asset.FindAction("UI/Navigate"));
            submit = InputActionReference.Create(asset.FindAction("UI/Submit"));
            cancel = InputActionReference.Create(asset.FindAction("UI/Cancel"));
        }

        /// <summary>
        /// The pointerId argument is ignored, so the answer always concerns the single mouse
        /// pointer; Unity's module looks up the pointer with the given id.
        /// </summary>
        public override bool IsPointerOverGameObject(int pointerId) => pointer != null && pointer.pointerEnter != null;

        /// <summary>
        /// This stub reads Mouse.current and Keyboard.current directly, so the point, click,
        /// scroll, move, submit and cancel references have no effect on the events sent; Unity's
        /// module drives its events from those actions.
        /// </summary>
        public override void Process()
        {
            var system = eventSystem;
            if (system == null || !system.isFocused) return;
            ProcessPointer(system);
            ProcessKeyboard(system);
        }

        private void ProcessPointer(EventSystem system)
        {
            var mouse = Mouse.current;
            if (mouse == null) return;
            pointer ??= new PointerEventData(system) { pointerId = 0 };
            var position = mouse.position.ReadValue();
            pointer.Reset();
            pointer.delta = position - lastPosition;
            lastPosition = position;
            pointer.position = position;
            pointer.scrollDelta = mouse.scroll.ReadValue();
            // Only the left button is handled here; Unity's module also sends right and middle
            // button events.
            pointer.button = PointerEventData.InputButton.Left;
            system.RaycastAll(pointer, hits);
            var hit = FindFirstRaycast(hits);
            pointer.pointerCurrentRaycast = hit;
            HandlePointerExitAndEnter(pointer, hit.gameObject);

            if (mouse.leftButton.wasPressedThisFrame)
            {
                pointer.pressPosition = position;
                pointer.pointerPressRaycast = hit;
                pointer.eligibleForClick = true;
                var pressed = ExecuteEvents.ExecuteHierarchy(hit.gameObject, pointer, ExecuteEvents.pointerDownHandler);
                pointer.pointerPress = pressed ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
                pointer.rawPointerPress = hit.gameObject;
                pointer.pointerClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
                pointer.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(hit.gameObject);
                if (pointer.pointerDrag != null) ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.initializePotentialDrag);
                if (hit.gameObject == null && deselectOnBackgroundClick) system.SetSelectedGameObject(null, pointer);
            }

            if (mouse.leftButton.isPressed && pointer.pointerDrag != null && pointer.delta.sqrMagnitude > 0f)
            {
                if (!pointer.dragging)
                {
                    ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.beginDragHandler);
                    pointer.dragging = true;
                    pointer.eligibleForClick = false;
                }
                ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.dragHandler);
            }

            if (mouse.leftButton.wasReleasedThisFrame)
            {
                ExecuteEvents.Execute(pointer.pointerPress, pointer, ExecuteEvents.pointerUpHandler);
                var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
                if (pointer.eligibleForClick && pointer.pointerClick != null && pointer.pointerClick == clickTarget)
                {
                    pointer.clickCount++;
                    ExecuteEvents.Execute(pointer.pointerClick, pointer, ExecuteEvents.pointerClickHandler);
                }
                if (pointer.dragging && pointer.pointerDrag != null)
                {
                    ExecuteEvents.ExecuteHierarchy(hit.gameObject, pointer, ExecuteEvents.dropHandler);
                    ExecuteEvents.Execute(pointer.pointerDrag, pointer, ExecuteEvents.endDragHandler);
                }
                pointer.eligibleForClick = false;
                pointer.dragging = false;
                pointer.pointerPress = null;
                pointer.pointerClick = null;
                pointer.pointerDrag = null;
                pointer.rawPointerPress = null;
            }

            if (pointer.scrollDelta.sqrMagnitude > 0f)
                ExecuteEvents.ExecuteHierarchy(hit.gameObject, pointer, ExecuteEvents.scrollHandler);
        }

        private void ProcessKeyboard(EventSystem system)
        {
            var keyboard = Keyboard.current;
            var selected = system.currentSelectedGameObject;
            if (keyboard == null || selected == null || !system.sendNavigationEvents) return;
            var data = new BaseEventData(system);
            if (keyboard.enterKey.wasPressedThisFrame || keyboard.numpadEnterKey.wasPressedThisFrame)
                ExecuteEvents.Execute(selected, data, ExecuteEvents.submitHandler);
            if (keyboard.escapeKey.wasPressedThisFrame && system.currentSelectedGameObject != null)
                ExecuteEvents.Execute(system.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            var direction = MoveDirection.None;
            Vector2 vector = Vector2.zero;
            // Each arrow key sends one move event on the frame it goes down; unlike Unity's
            // module, holding the key does not repeat moves.
            if (keyboard.leftArrowKey.wasPressedThisFrame) { direction = MoveDirection.Left; vector = Vector2.left; }
            else if (keyboard.rightArrowKey.wasPressedThisFrame) { direction = MoveDirection.Right; vector = Vector2.right; }
            else if (keyboard.upArrowKey.wasPressedThisFrame) { direction = MoveDirection.Up; vector = Vector2.up; }
            else if (keyboard.downArrowKey.wasPressedThisFrame) { direction = MoveDirection.Down; vector = Vector2.down; }
            if (direction != MoveDirection.None && system.currentSelectedGameObject != null)
                ExecuteEvents.Execute(system.currentSelectedGameObject, new AxisEventData(system) { moveDir = direction, moveVector = vector }, ExecuteEvents.moveHandler);
        }

        private const string DefaultActions = @"{
  ""name"": ""DefaultInputActions"",
  ""maps"": [ { ""name"": ""UI"", ""id"": """", ""actions"": [
    { ""name"": ""Navigate"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" },
    { ""name"": ""Submit"", ""type"": ""Button"" },
    { ""name"": ""Cancel"", ""type"": ""Button"" },
    { ""name"": ""Point"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" },
    { ""name"": ""Click"", ""type"": ""PassThrough"", ""expectedControlType"": ""Button"" },
    { ""name"": ""ScrollWheel"", ""type"": ""PassThrough"", ""expectedControlType"": ""Vector2"" } ],
    ""bindings"": [
    { ""name"": ""Arrows"", ""path"": ""2DVector"", ""action"": ""Navigate"", ""isComposite"": true },
    { ""name"": ""up"", ""path"": ""<Keyboard>/upArrow"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Navigate"", ""isPartOfComposite"": true },
    { ""name"": ""down"", ""path"": ""<Keyboard>/downArrow"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Navigate"", ""isPartOfComposite"": true },
    { ""name"": ""left"", ""path"": ""<Keyboard>/leftArrow"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Navigate"", ""isPartOfComposite"": true },
    { ""name"": ""right"", ""path"": ""<Keyboard>/rightArrow"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Navigate"", ""isPartOfComposite"": true },
    { ""path"": ""*/{Submit}"", ""action"": ""Submit"" },
    { ""path"": ""<Keyboard>/enter"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Submit"" },
    { ""path"": ""<Keyboard>/escape"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Cancel"" },
    { ""path"": ""<Mouse>/position"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Point"" },
    { ""path"": ""<Mouse>/leftButton"", ""groups"": ""Keyboard&Mouse"", ""action"": ""Click"" },
    { ""path"": ""<Mouse>/scroll"", ""groups"": ""Keyboard&Mouse"", ""action"": ""ScrollWheel"" } ] } ],
  ""controlSchemes"": [ { ""name"": ""Keyboard&Mouse"", ""bindingGroup"": ""Keyboard&Mouse"", ""devices"": [ { ""devicePath"": ""<Keyboard>"" }, { ""devicePath"": ""<Mouse>"" } ] } ]
}";
    }
}
