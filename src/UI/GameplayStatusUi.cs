/*
 * Builds the parts of gameplay status screens in code: an overlay canvas, a full-screen shade, a
 * notebook-styled panel, centred labels and buttons. Each helper except Canvas makes a child
 * centred on its parent through MaintenanceDepartureView and styles it with JourneyTheme colours
 * and shapes. Button reuses Label for its text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Creation-layout primitives for the gameplay status panels.
    /// </summary>
    internal static class GameplayStatusUi
    {
        /// <summary>
        /// A higher order draws above other overlay canvases. An interactive canvas gets a
        /// raycaster and, only when the scene has no current EventSystem, a new one using the Input
        /// System module, parented under this canvas.
        /// </summary>
        internal static Transform Canvas(string name, Transform owner, int order, bool interactive)
        {
            GameObject canvas = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.transform.SetParent(owner, false);
            Canvas surface = canvas.GetComponent<Canvas>();
            surface.renderMode = RenderMode.ScreenSpaceOverlay;
            surface.sortingOrder = order;
            InGameHudView.ConfigureScale(canvas.GetComponent<CanvasScaler>());
            if (interactive)
            {
                canvas.AddComponent<GraphicRaycaster>();
                if (EventSystem.current == null)
                {
                    GameObject eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(UnityEngine.InputSystem.UI.InputSystemUIInputModule));
                    eventSystem.transform.SetParent(canvas.transform, false);
                }
            }
            return canvas.transform;
        }

        internal static GameObject Overlay(string name, Transform parent)
        {
            RectTransform rect = MaintenanceDepartureView.MakeRect(name, parent, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
            // Switches from centre anchoring to stretching over the whole parent with zero
            // offsets, so the shade covers the parent at any size.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            rect.gameObject.AddComponent<Image>().color = JourneyTheme.Shade;
            return rect.gameObject;
        }

        internal static RectTransform Panel(string name, Transform parent, Vector2 size)
        {
            RectTransform rect = MaintenanceDepartureView.MakeRect(name, parent, new Vector2(0.5f, 0.5f), Vector2.zero, size);
            JourneyTheme.Notebook(rect, false);
            return rect;
        }

        internal static TMP_Text Label(string name, Transform parent, Vector2 position, Vector2 size, float fontSize)
        {
            TMP_Text text = MaintenanceDepartureView.MakeLabel(name, parent, new Vector2(0.5f, 0.5f), position, size, fontSize);
            text.alignment = TextAlignmentOptions.Center;
            text.color = JourneyTheme.Ink;
            return text;
        }

        internal static Button Button(
            Transform parent,
            string text,
            Vector2 position,
            UnityAction action,
            bool hoverOnly = false)
        {
            // The rect is named after the button text and is 240 by 65 units.
            RectTransform rect = MaintenanceDepartureView.MakeRect(text, parent, new Vector2(0.5f, 0.5f), position, new Vector2(240, 65));
            Graphic background = JourneyTheme.Paper(rect, true);
            // With hoverOnly, a ConfirmationButton is added instead of a plain Button and is
            // configured after the theme has styled it.
            Button button = hoverOnly ? rect.gameObject.AddComponent<ConfirmationButton>() : rect.gameObject.AddComponent<Button>();
            JourneyTheme.Button(button, background, false);
            if (button is ConfirmationButton hoverButton)
            {
                hoverButton.Configure();
            }

            button.onClick.AddListener(action);
            // The label is centred on the button and inset 16 units on each side and 8 at the top
            // and bottom.
            TMP_Text label = Label("Label", rect, Vector2.zero, new Vector2(208, 49), 24f);
            JourneyTypography.SingleLine(label, 24f, FontWeight.Medium, false);
            label.text = text;
            return button;
        }
    }
}
