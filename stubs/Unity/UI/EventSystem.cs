// Stand-in for UGUI's event system: EventSystem selection, raycasts against graphics, event data, handler interfaces, ExecuteEvents and EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem system;

        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }

        public GameObject selectedObject
        {
            get => system != null ? system.currentSelectedGameObject : null;
            set { if (system != null) system.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;

        private GameObject press;
        public GameObject pointerPress
        {
            get => press;
            set { if (press == value) return; lastPress = press; press = value; }
        }
    }

    public struct RaycastResult
    {
        private GameObject target;

        public GameObject gameObject { get => target; set => target = value; }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;

        /// <summary>
        /// Gives only the target's name, while Unity's RaycastResult.ToString also lists the
        /// module, distance, depth, sorting and world data.
        /// </summary>
        public override string ToString() => gameObject == null ? string.Empty : "Name: " + gameObject.name;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        private static readonly List<BaseRaycaster> raycasters = new List<BaseRaycaster>();

        internal static IReadOnlyList<BaseRaycaster> All => raycasters;

        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority => int.MinValue;

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        protected override void OnEnable() { base.OnEnable(); if (!raycasters.Contains(this)) raycasters.Add(this); }
        protected override void OnDisable() { raycasters.Remove(this); base.OnDisable(); }
    }

    /// <summary>Reads the pointer and text input the modules use.</summary>
    public class BaseInput : UIBehaviour
    {
        public virtual string compositionString => Input.compositionString;
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        private BaseInput defaultInput;

        public BaseInput inputOverride { get; set; }
        public BaseInput input => inputOverride != null ? inputOverride : defaultInput != null ? defaultInput : (defaultInput = GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>());
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();
        public virtual void ActivateModule() { }
        public virtual bool IsPointerOverGameObject(int pointerId) => false;

        protected override void OnEnable() { base.OnEnable(); eventSystem?.UpdateModules(); }
        protected override void OnDisable() { eventSystem?.UpdateModules(); base.OnDisable(); }

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var candidate in candidates) if (candidate.gameObject != null) return candidate;
            return new RaycastResult();
        }

        /// <summary>Sends exit/enter to the objects the pointer left and entered.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (currentPointerData.pointerEnter == newEnterTarget) return;
            var oldTargets = new List<GameObject>(currentPointerData.hovered);
            var newTargets = new List<GameObject>();
            for (var t = newEnterTarget != null ? newEnterTarget.transform : null; t != null; t = t.parent) newTargets.Add(t.gameObject);
            foreach (var old in oldTargets)
                if (old != null && !newTargets.Contains(old)) { ExecuteEvents.Execute(old, currentPointerData, ExecuteEvents.pointerExitHandler); currentPointerData.hovered.Remove(old); }
            foreach (var entered in newTargets)
                if (!oldTargets.Contains(entered)) { ExecuteEvents.Execute(entered, currentPointerData, ExecuteEvents.pointerEnterHandler); currentPointerData.hovered.Add(entered); }
            currentPointerData.pointerEnter = newEnterTarget;
        }
    }

    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private readonly List<BaseInputModule> modules = new List<BaseInputModule>();
        private GameObject selected;
        private bool selecting;

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[0] : null;
            set
            {
                int index = systems.IndexOf(value);
                // An EventSystem that is not in the list, such as a disabled one or null, is
                // ignored silently here, while Unity logs an error for it.
                if (index > 0) { systems.RemoveAt(index); systems.Insert(0, value); }
            }
        }

        public bool sendNavigationEvents { get; set; } = true;
        public GameObject firstSelectedGameObject { get; set; }
        public GameObject currentSelectedGameObject => selected;
        public GameObject lastSelectedGameObject { get; private set; }
        public bool alreadySelecting => selecting;
        public bool isFocused { get; private set; } = true;
        public BaseInputModule currentInputModule { get; private set; }

        public void UpdateModules()
        {
            modules.Clear();
            foreach (var module in GetComponents<BaseInputModule>()) if (module.isActiveAndEnabled) modules.Add(module);
            if (currentInputModule != null && !modules.Contains(currentInputModule)) currentInputModule = null;
            // The first active module becomes current here and is activated at once. Unity's
            // UpdateModules only refreshes the list. Unity's Update then asks each module whether
            // it is supported and should activate, and can switch modules frame by frame, which
            // this stub never does.
            if (currentInputModule == null && modules.Count > 0) { currentInputModule = modules[0]; currentInputModule.ActivateModule(); }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject target, BaseEventData pointer)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + target + "while already selecting an object.");
                return;
            }
            selecting = true;
            try
            {
                if (target == selected) return;
                var previous = selected;
                ExecuteEvents.Execute(previous, pointer, ExecuteEvents.deselectHandler);
                lastSelectedGameObject = previous;
                selected = target;
                ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                selecting = false;
            }
        }

        /// <summary>Every raycaster's hits at the pointer, the topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.All)
                if (raycaster != null && raycaster.isActiveAndEnabled) raycaster.Raycast(eventData, raycastResults);
            // This sort uses only sortingOrder, then depth, then index. Unity's comparer also
            // weighs each module's sortOrderPriority and render order, camera depth, sortingLayer
            // and distance, so hits from overlapping canvases or raycasters can order differently
            // here. For example, two overlay canvases with equal sortingOrder are decided by depth
            // alone.
            raycastResults.Sort((a, b) =>
            {
                int order = b.sortingOrder.CompareTo(a.sortingOrder);
                if (order != 0) return order;
                order = b.depth.CompareTo(a.depth);
                return order != 0 ? order : a.index.CompareTo(b.index);
            });
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this)) systems.Add(this);
            UpdateModules();
        }

        protected override void OnDisable()
        {
            // The current input module stays set when the system is disabled here. Unity
            // deactivates it and clears currentInputModule.
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (firstSelectedGameObject != null && selected == null) SetSelectedGameObject(firstSelectedGameObject);
        }

        protected virtual void Update()
        {
            if (current != this) return;
            // This stub sends the update-selected event from the EventSystem itself every frame.
            // In UGUI the input module's Process sends it, so a module that also sends it would
            // deliver it twice here.
            if (selected != null) ExecuteEvents.Execute(selected, new BaseEventData(this), ExecuteEvents.updateSelectedHandler);
            if (currentInputModule == null) UpdateModules();
            if (currentInputModule != null && currentInputModule.isActiveAndEnabled) currentInputModule.Process();
        }

        protected virtual void OnApplicationFocus(bool hasFocus) => isFocused = hasFocus;

        public override string ToString() => "EventSystem (selected: " + (selected != null ? selected.name : "none") + ")";
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IScrollHandler> scrollHandler { get; } = (h, d) => h.OnScroll(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T typed) return typed;
            throw new ArgumentException("Invalid type: " + data?.GetType() + " passed to event expecting " + typeof(T));
        }

        /// <summary>Calls the function on every enabled handler of type T on the object; true if any handled it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = new List<T>();
            foreach (var component in target.GetComponents<Component>())
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled)) handlers.Add(handler);
            foreach (var handler in handlers)
            {
                try { functor(handler, eventData); }
                catch (Exception exception) { Debug.LogException(exception); }
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            if (go == null) return false;
            foreach (var component in go.GetComponents<Component>())
                if (component is T && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled)) return true;
            return false;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
        IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates;

        public List<Entry> triggers { get => m_Delegates ??= new List<Entry>(); set => m_Delegates = value; }

        private void Run(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray())
                if (entry != null && entry.eventID == id) entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Run(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Run(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Run(EventTriggerType.PointerClick, eventData);
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => Run(EventTriggerType.InitializePotentialDrag, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Run(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Run(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Run(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Run(EventTriggerType.Drop, eventData);
        public virtual void OnScroll(PointerEventData eventData) => Run(EventTriggerType.Scroll, eventData);
        public virtual void OnUpdateSelected(BaseEventData eventData) => Run(EventTriggerType.UpdateSelected, eventData);
        public virtual void OnSelect(BaseEventData eventData) => Run(EventTriggerType.Select, eventData);
        public virtual void OnDeselect(BaseEventData eventData) => Run(EventTriggerType.Deselect, eventData);
        public virtual void OnMove(AxisEventData eventData) => Run(EventTriggerType.Move, eventData);
        public virtual void OnSubmit(BaseEventData eventData) => Run(EventTriggerType.Submit, eventData);
        public virtual void OnCancel(BaseEventData eventData) => Run(EventTriggerType.Cancel, eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas Canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                var canvas = Canvas;
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                // A ScreenSpaceCamera canvas with no worldCamera falls back to Camera.main here.
                // Unity's GraphicRaycaster returns null in that case, so it treats the canvas like
                // an overlay and only a WorldSpace canvas falls back to Camera.main.
                return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority => Canvas != null && Canvas.renderMode == RenderMode.ScreenSpaceOverlay ? Canvas.sortingOrder : base.sortOrderPriority;

        /// <summary>The raycast-target graphics of this canvas whose rect contains the pointer.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = Canvas;
            if (canvas == null) return;
            var camera = eventCamera;
            // Depth here is a transform's place in a pre-order walk of the canvas hierarchy,
            // counted by Number. Unity instead uses each graphic's depth from the CanvasRenderer,
            // skips graphics that were not drawn, computes a distance for camera canvases, and
            // applies blocking objects and reversed-graphic culling, none of which happens here.
            var order = new Dictionary<Transform, int>();
            Number(canvas.transform, order);
            int index = 0;
            foreach (var graphic in GraphicRegistry.All)
            {
                if (graphic == null || !graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.canvas != canvas) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position, camera)) continue;
                if (!graphic.Raycast(eventData.position, camera)) continue;
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    index = index++,
                    depth = order.TryGetValue(graphic.transform, out int depth) ? depth : 0,
                    sortingOrder = canvas.sortingOrder,
                    screenPosition = eventData.position,
                    worldPosition = graphic.transform.position
                });
            }
        }

        /// <summary>Draw order: a pre-order walk, so later siblings and children draw on top.</summary>
        private static void Number(Transform t, Dictionary<Transform, int> order)
        {
            order[t] = order.Count;
            foreach (Transform child in t) Number(child, order);
        }
    }
}
