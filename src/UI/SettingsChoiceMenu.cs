/*
 * Builds a custom popup list for one settings choice. Opening adds a transparent overlay that
 * covers the whole canvas and holds a scrollable panel of option buttons, placed just below or
 * above the owner button. Labels, the current index and the pick callback arrive as delegates
 * through Build and are read again on every Open. SettingsUi.OpenChoice tracks the list that is
 * open. Picking, cancelling, an outside click or disabling the popup closes it and hands selection
 * back to the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Added to each option and to the list's scrollbar to relay selection and cancel events back
    /// to the popup.
    /// </summary>
    public sealed class SettingsChoiceItem : MonoBehaviour, ISelectHandler, ICancelHandler
    {
        internal Action Selected;
        internal Action Cancelled;
        public void OnSelect(BaseEventData data) => Selected?.Invoke();
        /// <summary>
        /// Use marks the cancel event consumed so other handlers do not also react to it.
        /// </summary>
        public void OnCancel(BaseEventData data) { Cancelled?.Invoke(); data.Use(); }
    }

    // Unity dropdown geometry shifts inside a scrollable, animated notebook.
    // Keep one root-sized transparent catcher and a sibling list beside the value.
    public sealed class SettingsChoicePopup : MonoBehaviour
    {
        SettingsUi ui; RectTransform anchor, overlay; Button owner;
        Func<IReadOnlyList<string>> options; Func<int> selected; UnityEngine.Events.UnityAction<int> pick;

        /// <summary>
        /// Build must run before Open. The delegates are evaluated on each Open, so the list
        /// reflects the current settings.
        /// </summary>
        internal void Build(SettingsUi ui, RectTransform anchor, Button owner, Func<IReadOnlyList<string>> options,
            Func<int> selected, UnityEngine.Events.UnityAction<int> pick)
        {
            this.ui = ui; this.anchor = anchor; this.owner = owner; this.options = options;
            this.selected = selected; this.pick = pick;
        }

        public void Open()
        {
            // Opening an already open list closes it, so the owner button acts as a toggle.
            if (overlay != null) { Close(); return; }
            IReadOnlyList<string> labels = options();
            if (labels.Count == 0) return;
            // Any other open choice closes first, leaving at most one list registered in
            // OpenChoice.
            ui.CloseChoice();
            ui.OpenChoice = this;
            RectTransform root = (RectTransform)GetComponentInParent<Canvas>().rootCanvas.transform;
            RectTransform visualRoot = anchor;
            RectTransform visualChild = visualRoot;
            // Walks up to the ancestor that is a direct child of the root canvas. If that ancestor
            // is the settings overlay, the next one down is used, so positioning is clamped to the
            // visible settings panel rather than the whole overlay.
            while (visualRoot.parent != root)
            {
                visualChild = visualRoot;
                visualRoot = (RectTransform)visualRoot.parent;
            }
            if (visualRoot.name == "Settings overlay") visualRoot = visualChild;
            overlay = ui.Rect("Choice list overlay", root); SettingsUi.Fill(overlay, 0f);
            SettingsUi.Background(overlay, Color.clear);
            RectTransform panel = ui.Rect("Choice list", overlay);
            // The clear full-screen backdrop receives presses that miss the panel and routes them
            // to OutsideClick.
            Listen(overlay.gameObject, EventTriggerType.PointerDown, OutsideClick);
            // Clicks inside the panel stop here so they never reach the backdrop.
            Listen(panel.gameObject, EventTriggerType.PointerDown, _ => { });
            JourneyTheme.Notebook(panel, false);
            ui.CellBorder(panel);
            RectTransform content = ui.Scroll(panel);
            ScrollRect scroll = content.parent.parent.GetComponent<ScrollRect>();
            // Removing scrollbar navigation keeps up and down presses cycling through the options.
            SettingsUi.Fill((RectTransform)scroll.transform, 8f); scroll.verticalScrollbar.navigation = new Navigation { mode = Navigation.Mode.None };
            Button[] items = new Button[labels.Count];
            int current = selected();
            for (int i = 0; i < labels.Count; i++)
            {
                int index = i;
                // Close runs before pick; index is copied per iteration so each lambda reports its
                // own option.
                Button item = ui.Button(content, labels[i], () => { Close(); pick(index); }, -1f);
                item.name = "Option " + i; item.targetGraphic.color = Color.white;
                item.colors = JourneyTheme.ButtonColors(i == current);
                SettingsChoiceItem marker = item.gameObject.AddComponent<SettingsChoiceItem>();
                marker.Selected = () => Reveal(scroll, (RectTransform)item.transform);
                marker.Cancelled = () => ui.CancelChoice();
                items[i] = item;
            }
            for (int i = 0; i < items.Length; i++)
            {
                Button item = items[i];
                item.navigation = new Navigation { mode = Navigation.Mode.Explicit,
                    selectOnUp = items[(i + items.Length - 1) % items.Length], selectOnDown = items[(i + 1) % items.Length] };
            }
            scroll.verticalScrollbar.gameObject.AddComponent<SettingsChoiceItem>().Cancelled = () => ui.CancelChoice();
            // Forces a layout pass so the owner's world corners are current before Position reads
            // them.
            Canvas.ForceUpdateCanvases();
            Position(panel, visualRoot, labels.Count);
            LayoutRebuilder.ForceRebuildLayoutImmediate(panel); Canvas.ForceUpdateCanvases();
            // An out-of-range current index, such as -1, is clamped to a valid option.
            Button active = items[Mathf.Clamp(current, 0, items.Length - 1)];
            EventSystem.current?.SetSelectedGameObject(active.gameObject);
            Reveal(scroll, (RectTransform)active.transform);
        }

        void Position(RectTransform panel, RectTransform root, int count)
        {
            Vector3[] corners = new Vector3[4];
            ((RectTransform)owner.transform).GetWorldCorners(corners);
            Vector3 min = root.InverseTransformPoint(corners[0]);
            Vector3 max = root.InverseTransformPoint(corners[2]);
            Rect screen = root.rect;
            // Open downward when possible; otherwise use the larger side.
            const float gap = 4f;
            // Each row takes 64 units, minus 8 for the final spacing, plus 24 of padding, with at
            // most 6 rows shown. For example, 3 options give 208 units and 10 options give 400,
            // with the rest scrolling.
            float contentHeight = Mathf.Min(count, 6) * 64 - 8 + 24;
            float availableBelow = Mathf.Max(0f, min.y - gap - screen.yMin - 8f);
            float availableAbove = Mathf.Max(0f, screen.yMax - 8f - max.y - gap);
            // The list opens below whenever it fits there, or when below has at least as much room
            // as above. Its height is then cut to the chosen side's space.
            bool below = availableBelow >= contentHeight || availableBelow >= availableAbove;
            float height = Mathf.Min(contentHeight, below ? availableBelow : availableAbove);
            float width = Mathf.Min(max.x - min.x, screen.width - 16f);
            // The list keeps the owner's width but stays at least 8 units inside each horizontal
            // edge of the visual root.
            float x = Mathf.Clamp(min.x, screen.xMin + 8f, screen.xMax - 8f - width);
            float y = below ? min.y - gap - height : max.y + gap;
            Vector3 p = overlay.InverseTransformPoint(root.TransformPoint(new Vector3(x, y, 0)));
            Vector3 q = overlay.InverseTransformPoint(root.TransformPoint(new Vector3(x + width, y + height, 0)));
            // The panel is anchored to the overlay's center with a bottom-left pivot, so p and q
            // become its lower-left and upper-right corners in overlay space.
            panel.anchorMin = panel.anchorMax = new Vector2(0.5f, 0.5f); panel.pivot = Vector2.zero;
            panel.anchoredPosition = new Vector2(p.x, p.y); panel.sizeDelta = new Vector2(q.x - p.x, q.y - p.y);
        }

        static void Reveal(ScrollRect scroll, RectTransform item)
        {
            // Scroll just enough to keep the selected item inside the viewport.
            Canvas.ForceUpdateCanvases();
            Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(scroll.viewport, item);
            Rect view = scroll.viewport.rect;
            Vector2 position = scroll.content.anchoredPosition;
            // Keeps a 4-unit margin: an item below the viewport raises the content, and one above
            // lowers it.
            if (bounds.min.y < view.yMin + 4f) position.y += view.yMin + 4f - bounds.min.y;
            else if (bounds.max.y > view.yMax - 4f) position.y -= bounds.max.y - view.yMax + 4f;
            // The content is clamped so it never scrolls past its first or last option.
            position.y = Mathf.Clamp(position.y, 0f, Mathf.Max(0f, scroll.content.rect.height - view.height));
            scroll.content.anchoredPosition = position;
            // StopMovement cancels any inertia left over from the jump.
            scroll.StopMovement();
        }

        // A left click outside closes the list and opens another choice under the pointer.
        void OutsideClick(BaseEventData data)
        {
            PointerEventData pointer = (PointerEventData)data;
            if (pointer.button != PointerEventData.InputButton.Left) return;
            Close();
            Canvas canvas = GetComponentInParent<Canvas>();
            // Overlay canvases take a null camera for screen-point tests.
            Camera camera = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera : null;
            foreach (SettingsChoicePopup other in FindObjectsByType<SettingsChoicePopup>(FindObjectsSortMode.None))
            {
                // Skips this popup and any choice whose owner is missing, inactive or not
                // interactable.
                if (other == this || other.owner == null || !other.owner.isActiveAndEnabled || !other.owner.IsInteractable()) continue;
                if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)other.owner.transform, pointer.position, camera))
                {
                    other.Open();
                    break;
                }
            }
            // The press is consumed so it does not also activate whatever lies beneath.
            data.Use();
        }

        public void Close()
        {
            if (overlay == null) return;
            RectTransform closing = overlay;
            // Clearing overlay first makes repeated Close calls return early.
            overlay = null;
            if (ui.OpenChoice == this) ui.OpenChoice = null;
            // Destroy takes effect later, so deactivating hides the list at once.
            closing.gameObject.SetActive(false);
            if (Application.isPlaying) Destroy(closing.gameObject);
            // Returning selection to the owner keeps keyboard and gamepad focus in the settings.
            if (owner != null && owner.isActiveAndEnabled) EventSystem.current?.SetSelectedGameObject(owner.gameObject);
        }
        void OnDisable() => Close();

        static void Listen(GameObject target, EventTriggerType type, UnityEngine.Events.UnityAction<BaseEventData> action)
        {
            EventTrigger trigger = target.GetComponent<EventTrigger>();
            // An existing EventTrigger is reused, and each call adds one more entry.
            if (trigger == null) trigger = target.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(action);
            trigger.triggers.Add(entry);
        }
    }
}
