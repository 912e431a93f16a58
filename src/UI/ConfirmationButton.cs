/*
 * A Button that shows the highlighted look only under pointer hover, and an outline only when
 * selected through keyboard or gamepad navigation. Pointer and selection callbacks track the
 * hovered and keyboardFocus flags. DoStateTransition reads those flags to map the Selected state
 * onto Normal or Highlighted. Releasing the left button off a button that is still selected hands
 * the selection to the dialog's cancel button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CallaDex.UI {
    public sealed class ConfirmationButton : Button {
        bool hovered, keyboardFocus;
        Outline focusOutline;

        /// <summary>
        /// Must run after targetGraphic is set. Without it, no outline is created. The outline is
        /// added once and starts disabled.
        /// </summary>
        internal void Configure() {
            ColorBlock colors = JourneyTheme.ButtonColors(false);
            colors.normalColor = colors.selectedColor = Color.white;
            this.colors = colors;
            if (targetGraphic == null) return;
            focusOutline = targetGraphic.GetComponent<Outline>();
            if (focusOutline == null) focusOutline = targetGraphic.gameObject.AddComponent<Outline>();
            focusOutline.effectColor = new Color32(16, 57, 62, 220);
            focusOutline.effectDistance = new Vector2(2f, -2f);
            focusOutline.useGraphicAlpha = true;
            focusOutline.enabled = false;
        }

        public override void OnPointerEnter(PointerEventData eventData) {
            keyboardFocus = false;
            hovered = true;
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData) {
            keyboardFocus = false;
            hovered = false;
            base.OnPointerExit(eventData);
        }

        public override void OnPointerDown(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) keyboardFocus = false;
            base.OnPointerDown(eventData);
        }

        public override void OnPointerUp(PointerEventData eventData) {
            if (eventData.button == PointerEventData.InputButton.Left) keyboardFocus = false;
            base.OnPointerUp(eventData);
            // Moves the selection to cancel when the pointer is released away from this
            // still-selected button.
            if (eventData.button == PointerEventData.InputButton.Left && !hovered &&
                EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) {
                GetComponentInParent<ConfirmationDialog>()?.SelectCancel();
            }
        }

        public override void OnSelect(BaseEventData eventData) {
            // An AxisEventData means the selection came from navigation input rather than a
            // pointer.
            keyboardFocus = eventData is AxisEventData;
            base.OnSelect(eventData);
        }

        public override void OnDeselect(BaseEventData eventData) {
            keyboardFocus = false;
            base.OnDeselect(eventData);
        }

        public override void OnMove(AxisEventData eventData) {
            if (eventData.moveDir != MoveDirection.None) keyboardFocus = true;
            base.OnMove(eventData);
            // Reapplies the state so the outline appears on the first move, even when the
            // selection state itself has not changed.
            DoStateTransition(currentSelectionState, false);
        }

        protected override void DoStateTransition(SelectionState state, bool instant) {
            if (focusOutline != null) {
                focusOutline.enabled = IsInteractable() && keyboardFocus &&
                                       state == SelectionState.Selected && !hovered;
            }
            // Pressed and Disabled pass through unchanged. Every other state becomes Highlighted
            // if hovered and Normal otherwise, so Selected without a hover looks Normal.
            SelectionState supported = state == SelectionState.Pressed ||
                                       state == SelectionState.Disabled
                ? state : hovered ? SelectionState.Highlighted : SelectionState.Normal;
            base.DoStateTransition(supported, instant);
        }

        /// <summary>
        /// Clears both flags so a re-enabled button starts without a highlight or outline.
        /// </summary>
        protected override void OnDisable() {
            hovered = keyboardFocus = false;
            if (focusOutline != null) focusOutline.enabled = false;
            base.OnDisable();
        }
    }
}
