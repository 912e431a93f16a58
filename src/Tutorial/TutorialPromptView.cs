/*
 * Shows the current tutorial objective from TutorialDirector and offers a skip button and skip
 * key. If no label is serialized, EnsureView builds its own overlay canvas with a mission card and
 * a skip button. It also attaches TutorialObjectiveTransition, after which Refresh hands all
 * objective presentation to that transition instead of writing the label directly. Refresh runs
 * every Update, and also after Bind and Skip, to keep visibility and button state in step with the
 * director. A skip needs both CanEndNow and CanAcceptInput. The component creates an EventSystem
 * only when none exists and destroys it again on disable.
 */
using CallaDex.Core;
using CallaDex.Resource;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace CallaDex.Tutorial
{
    [DisallowMultipleComponent]
    public sealed class TutorialPromptView : MonoBehaviour
    {
        [SerializeField] TutorialDirector director; [SerializeField] GameObject root; [SerializeField] TMP_Text label, skipHint, progressLabel; [SerializeField] Button skipButton; [SerializeField] TMP_FontAsset font;
        [SerializeField] Key skipKey = Key.F1;
        RectTransform buttonRect; bool built; GameObject ownedEvents; TutorialKeycapGraphic objectiveKeys;
        TutorialObjectiveTransition objectiveTransition;
        /// <summary>
        /// The director is found lazily and cached. Unity's null check on a destroyed director
        /// makes the next access search again.
        /// </summary>
        TutorialDirector Director => director ? director : director = FindAnyObjectByType<TutorialDirector>();
        public bool CanEndNow => Director != null && Director.isActiveAndEnabled && !Director.IsFinished && !Director.StepsDone;
        /// <summary>
        /// A paused director overrides a modal input block, but the story presenter and signal
        /// selection can still block input.
        /// </summary>
        bool CanAcceptInput => TutorialStoryPresenter.CanReadInput && !InputManager.SignalSelectionActive
            && ((Director != null && Director.IsPresentationPaused) || !InputManager.ModalInputBlocked);

        public void Bind(TutorialDirector value) { director = value; EnsureView(); Refresh(); }
        /// <summary>
        /// Removing Skip before adding it means repeated enables never register it twice. The
        /// EventSystem made here is kept in ownedEvents so OnDisable removes only the one this view
        /// created.
        /// </summary>
        void OnEnable() { EnsureView(); if (EventSystem.current == null) { ownedEvents = new GameObject("TutorialEventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule)); ownedEvents.transform.SetParent(transform, false); ownedEvents.GetComponent<InputSystemUIInputModule>().AssignDefaultActions(); } if (skipButton != null) { skipButton.onClick.RemoveListener(Skip); skipButton.onClick.AddListener(Skip); } Refresh(); }
        /// <summary>
        /// Destroy only takes effect at the end of the frame, so the object is deactivated first to
        /// stop its input module at once.
        /// </summary>
        void OnDisable() { if (objectiveTransition != null) objectiveTransition.ResetPresentation(); if (skipButton != null) skipButton.onClick.RemoveListener(Skip); if (ownedEvents != null) { ownedEvents.SetActive(false); Destroy(ownedEvents); ownedEvents = null; } }
        /// <summary>
        /// Refresh runs before the key check, so the skip conditions use this frame's director
        /// state.
        /// </summary>
        void Update() { Refresh(); if (CanEndNow && CanAcceptInput && Keyboard.current != null && Keyboard.current[skipKey].wasPressedThisFrame) Skip(); }

        public void Refresh()
        {
            TutorialDirector activeDirector = Director;
            // Text is null when there is no director or it is disabled, and null counts as nothing
            // to show.
            string text = activeDirector != null && activeDirector.isActiveAndEnabled ? activeDirector.CurrentText : null;
            bool visible = !string.IsNullOrEmpty(text);
            if (objectiveTransition != null)
            {
                // True when there is no active director, when it has finished, or when its
                // presentation is paused. It is passed to Present.
                bool playing = activeDirector == null || !activeDirector.isActiveAndEnabled || activeDirector.IsFinished
                    || activeDirector.IsPresentationPaused;
                // In this branch the root is always kept active and visibility is left to the
                // transition.
                if (root != null) root.SetActive(true);
                // A missing director is sent as step index -1. The heading is the current step's
                // MainObjective if there is one. Otherwise, once finished, it is one of two
                // strings chosen by WasSkipped, and before finishing it is a third string.
                objectiveTransition.Present(activeDirector != null ? activeDirector.CurrentStepIndex : -1, text,
                    activeDirector?.CurrentStep?.Text, activeDirector != null && activeDirector.IsCurrentStepSatisfied,
                    playing, Time.unscaledDeltaTime,
                    activeDirector?.CurrentStep?.MainObjective
                    ?? (activeDirector != null && activeDirector.IsFinished
                        ? (activeDirector.WasSkipped ? "튜토리얼 종료" : "튜토리얼 완료")
                        : "튜토리얼 마무리"));
            }
            else if (label != null)
            {
                // Only a root separate from this object is hidden. Deactivating this GameObject
                // would disable the component and stop its Update, so it could never show again.
                if (root != null && root != gameObject) root.SetActive(visible);
                label.enabled = visible;
                // Comparing first avoids reassigning the text every frame. The keycaps are rebuilt
                // from the step's template text only when the displayed text actually changes.
                if (label.text != (text ?? ""))
                {
                    label.text = text ?? "";
                    objectiveKeys?.FromTemplate(activeDirector != null ? activeDirector.CurrentStep?.Text : null);
                }
            }
            if (progressLabel != null) progressLabel.gameObject.SetActive(false);
            if (skipHint != null)
            {
                // Wraps the key's name in a color tag that uses Ink's RGB hex.
                string keycap = string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(TutorialPaperStyle.Ink), skipKey);
                skipHint.text = "건너뛰기 - " + keycap;
                skipHint.alignment = TextAlignmentOptions.MidlineRight;
                skipHint.gameObject.SetActive(CanEndNow);
            }
            // The button appears whenever skipping is possible, but it only responds while input
            // is accepted.
            if (skipButton != null) { skipButton.gameObject.SetActive(CanEndNow); skipButton.interactable = CanAcceptInput; }
            // Re-pins the button to the top-right corner, 24 pixels in, on every refresh.
            if (buttonRect != null) buttonRect.anchorMax = buttonRect.pivot = buttonRect.anchorMin = Vector2.one;
            if (buttonRect != null) buttonRect.anchoredPosition = new Vector2(-24, -24);
        }
        /// <summary>
        /// Both conditions are checked again because a button click can reach this method as well
        /// as the key. Refreshing right away updates the UI in the same frame.
        /// </summary>
        void Skip() { if (!CanEndNow || !CanAcceptInput) return; Director.Skip(); Refresh(); }

        /// <summary>
        /// The built flag makes this run only once. A serialized label means a scene-authored view,
        /// which is used as it is.
        /// </summary>
        public void EnsureView()
        {
            if (built) return; built = true;
            if (label != null) return;
            var canvas = GetComponent<Canvas>(); if (canvas == null) canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 35;
            var scaler = GetComponent<CanvasScaler>(); if (scaler == null) scaler = gameObject.AddComponent<CanvasScaler>();
            InGameHudView.ConfigureScale(scaler);
            if (GetComponent<GraphicRaycaster>() == null) gameObject.AddComponent<GraphicRaycaster>();
            // Font choice falls back from the serialized font, to the TeamSignalAssets resource
            // font, to the TextMeshPro default.
            if (font == null) { var assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets"); font = assets != null && assets.font != null ? assets.font : TMP_Settings.defaultFontAsset; }
            // The mission card hangs 24 pixels in from the right and 96 down from the top. It
            // becomes the root that Refresh shows and hides.
            var fixedCard = Rect("Mission", transform, Vector2.one, new Vector2(-24, -96), new Vector2(640, 164)); root = fixedCard.gameObject;
            var fixedObjective = Label("Main objective", fixedCard, Vector2.one, new Vector2(-12, -8), new Vector2(616, 44), 32f);
            fixedObjective.alignment = TextAlignmentOptions.TopRight;
            fixedObjective.color = new Color32(255, 237, 184, 255);
            // The task area starts 52 pixels down, under the 44-tall heading.
            var taskRect = Rect("Current task", fixedCard, Vector2.one, new Vector2(0, -52), new Vector2(640, 112));
            label = Label("Objective", taskRect, Vector2.one, new Vector2(-12, -8), new Vector2(616, 96), 28f); label.alignment = TextAlignmentOptions.TopRight; label.color = Color.white; label.wordSpacing = 5; objectiveKeys = TutorialKeycapGraphic.Attach(label); objectiveKeys.DarkKeyText = true;
            // Once this component exists, Refresh takes the transition branch instead of writing
            // the label itself.
            objectiveTransition = taskRect.gameObject.AddComponent<TutorialObjectiveTransition>();
            objectiveTransition.Bind(label, objectiveKeys, fixedObjective);
            var skipRect = Rect("EndTutorial", transform, Vector2.one, new Vector2(-24, -24), new Vector2(300, 62)); buttonRect = skipRect;
            // A transparent Image gives the whole 300×62 rect a surface that receives clicks for
            // the button.
            var skipFill = skipRect.gameObject.AddComponent<Image>(); skipFill.color = Color.clear;
            // With navigation off, keyboard or gamepad navigation never selects the skip button.
            skipButton = skipRect.gameObject.AddComponent<Button>(); var colors = skipButton.colors; colors.highlightedColor = colors.selectedColor = new Color32(255, 234, 172, 255); colors.pressedColor = new Color32(225, 204, 149, 255); skipButton.colors = colors; skipButton.navigation = new Navigation { mode = Navigation.Mode.None };
            // The hint text is the button's target graphic, so the highlight and press tints color
            // the text.
            skipHint = Label("Hint", skipRect, new Vector2(.5f, .5f), Vector2.zero, new Vector2(278, 40), 20f); skipHint.alignment = TextAlignmentOptions.MidlineRight; skipHint.color = Color.white; skipButton.targetGraphic = skipHint;
            TutorialKeycapGraphic.Attach(skipHint).SetKeys(new[] { skipKey.ToString() });
        }
        /// <summary>
        /// Unlike TutorialPaperStyle.Rect, this always creates a new object. The pivot equals the
        /// anchor, so the position is an offset from that corner.
        /// </summary>
        static RectTransform Rect(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size) { var r = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>(); r.SetParent(parent, false); r.gameObject.layer = 5; r.anchorMin = r.anchorMax = r.pivot = anchor; r.anchoredPosition = position; r.sizeDelta = size; return r; }
        /// <summary>
        /// Labels ignore raycasts so they never block clicks. Rich text is off, and text that is
        /// too long is cut off with an ellipsis.
        /// </summary>
        TMP_Text Label(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size, float fontSize) { var text = Rect(name, parent, anchor, position, size).gameObject.AddComponent<TextMeshProUGUI>(); JourneyTypography.Apply(text, fontSize); text.font = font; text.color = TutorialPaperStyle.Ink; text.raycastTarget = false; text.outlineWidth = 0; text.outlineColor = Color.clear; text.richText = false; text.textWrappingMode = TextWrappingModes.Normal; text.overflowMode = TextOverflowModes.Ellipsis; return text; }
    }
}
