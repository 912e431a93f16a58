/*
 * A modal confirm/cancel overlay built in code. Show remembers the current selection, stores the
 * callback, brings the overlay to the front, suspends gameplay input, shows the cursor and selects
 * cancel. Confirm, Cancel and Escape all end in OnDisable, which drops the callback, releases the
 * input scope, hides the cursor and restores the earlier selection.
 */
using System;
using CallaDex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CallaDex.UI {
    public sealed class ConfirmationDialog : MonoBehaviour {
        TMP_Text message;
        Action confirmed;
        IDisposable inputScope;
        Button cancelButton;
        GameObject previousSelection;

        /// <summary>
        /// The overlay starts hidden. Explicit navigation wraps left and right between the two
        /// buttons. hoverOnly skips the themed confirm styling.
        /// </summary>
        public static ConfirmationDialog Create(Transform parent, TMP_FontAsset font = null,
                                                string confirmCaption = "확인",
                                                bool hoverOnly = false) {
            GameObject root = GameplayStatusUi.Overlay("Confirmation", parent);
            root.SetActive(false);
            ConfirmationDialog dialog = root.AddComponent<ConfirmationDialog>();
            RectTransform panel = GameplayStatusUi.Panel("Panel", root.transform, new Vector2(760f, 280f));
            dialog.message = GameplayStatusUi.Label("Message", panel, new Vector2(0f, 45f),
                                                    new Vector2(700f, 130f), 28f);
            Button confirm = GameplayStatusUi.Button(panel, confirmCaption,
                                                     new Vector2(-150f, -75f), dialog.Confirm, hoverOnly);
            if (!hoverOnly) JourneyTheme.Button(confirm, confirm.targetGraphic, true);
            dialog.cancelButton = GameplayStatusUi.Button(panel, "취소", new Vector2(150f, -75f),
                                                          dialog.Cancel, hoverOnly);
            confirm.navigation = new Navigation {
                mode = Navigation.Mode.Explicit,
                selectOnLeft = dialog.cancelButton,
                selectOnRight = dialog.cancelButton
            };
            dialog.cancelButton.navigation = new Navigation {
                mode = Navigation.Mode.Explicit,
                selectOnLeft = confirm,
                selectOnRight = confirm
            };
            // Also covers inactive labels.
            if (font != null) foreach (TMP_Text label in root.GetComponentsInChildren<TMP_Text>(true)) label.font = font;
            return dialog;
        }

        public void Show(string text, Action onConfirmed) {
            // The earlier selection is captured only when the dialog opens, so calling Show while
            // it is already open keeps the original.
            if (!gameObject.activeSelf) {
                previousSelection = EventSystem.current != null
                    ? EventSystem.current.currentSelectedGameObject : null;
            }
            confirmed = onConfirmed;
            message.text = text;
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
            // The input scope is taken only once, so repeated Show calls do not stack suspensions.
            if (inputScope == null) inputScope = CursorPolicy.SuspendGameplay(true);
            CursorPolicy.SetCursorVisible(this, true);
            SelectCancel();
        }

        internal void SelectCancel() {
            if (isActiveAndEnabled && cancelButton != null) {
                EventSystem.current?.SetSelectedGameObject(cancelButton.gameObject);
            }
        }

        public void Confirm() {
            // The callback is copied because Cancel clears it. It runs after the dialog is hidden,
            // so it may open the dialog again.
            Action action = confirmed;
            Cancel();
            action?.Invoke();
        }

        public void Cancel() {
            // Cleans up directly, which also covers an inactive dialog. If the dialog was active,
            // deactivating it runs OnDisable a second time, which finds the fields already
            // cleared.
            OnDisable();
            gameObject.SetActive(false);
        }

        void Update() {
            // Escape closes the dialog only when focus is held and no other handler has taken the
            // cancel this frame. It then claims the cancel for itself.
            if (CursorPolicy.Focused && !CursorPolicy.CancelConsumed
                && Keyboard.current?.escapeKey.wasPressedThisFrame == true) {
                CursorPolicy.ConsumeCancel();
                Cancel();
            }
        }

        void OnDisable() {
            confirmed = null;
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.SetCursorVisible(this, false);
            // The earlier selection is restored only if it is still active in the hierarchy.
            if (previousSelection != null && previousSelection.activeInHierarchy) {
                EventSystem.current?.SetSelectedGameObject(previousSelection);
            }
            previousSelection = null;
        }
    }
}
