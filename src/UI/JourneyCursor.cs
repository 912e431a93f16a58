/*
 * Sets the game's custom mouse cursor and keeps TextMeshPro input fields redrawn during IME
 * composition. JourneyCursor loads a texture from Resources before the first scene loads and
 * installs it, with a hotspot scaled to the texture's size. JourneyInputComposition watches
 * composition text each frame and forces a label update when composition starts or stops, or when
 * the placeholder is still visible during composition.
 */
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public static class JourneyCursor
    {
        /// <summary>
        /// The hotspot is a fixed fraction of the texture size, so any resolution keeps the same
        /// point: a 627×627 texture gives (70, 67).
        /// </summary>
        public static Vector2 Hotspot(Texture2D texture)
        {
            return new Vector2(
                texture.width * (70f / 627f),
                texture.height * (67f / 627f));
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Apply()
        {
            var cursor = Resources.Load<Texture2D>("UI/JourneyCursor");
            // If the texture is missing, the system cursor is left in place.
            if (cursor == null) return;
            Cursor.SetCursor(cursor, Hotspot(cursor), CursorMode.Auto);
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(TMP_InputField))]
    [DefaultExecutionOrder(100)]
    public sealed class JourneyInputComposition : MonoBehaviour
    {
        private bool wasSelected;
        private bool hadComposition;

        /// <summary>
        /// Reads composition from the current input module's input source, or from the legacy Input
        /// class when there is no event system or module.
        /// </summary>
        public static bool HasComposition
        {
            get
            {
                var module = EventSystem.current != null ? EventSystem.current.currentInputModule : null;
                var input = module != null ? module.input : null;
                return !string.IsNullOrEmpty(input != null ? input.compositionString : Input.compositionString);
            }
        }

        private void LateUpdate()
        {
            var field = GetComponent<TMP_InputField>();
            bool selected = field.isFocused || EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject;
            bool composing = !field.readOnly && HasComposition;
            // Refreshes while selected, or on the frame after losing focus if not composing, and
            // only when composition toggled or a visible placeholder would hide composing text.
            if ((selected || wasSelected && !composing) && (composing != hadComposition || composing && field.placeholder != null && field.placeholder.enabled)) field.ForceLabelUpdate();
            wasSelected = selected;
            // Recorded only while selected, so losing focus mid-composition counts as a toggle on
            // the next frame.
            hadComposition = selected && composing;
        }
    }
}
