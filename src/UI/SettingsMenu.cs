/*
 * A single settings overlay, built entirely in code, lets the player edit settings on five tabs
 * and shows its own entry button only while nothing but the main menu scenes is loaded. SelectTab
 * rebuilds the visible page each time and registers closures in three lists: refreshers redraw
 * controls from GameSettings.Current, numberCommits push typed numbers, and numberDiscards drop
 * them. Every control edits through GameSettings.Preview. Apply first commits pending numbers and
 * then calls GameSettings.Apply, and Close calls GameSettings.Cancel. Escape and the cancel
 * buttons peel back one layer per press. The menu borrows an EventSystem and an InputManager, or
 * creates its own, and releases the ones it created.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    // 주 메뉴에서 여는 환경 설정 목록. 모든 변경은 GameSettings.Preview로 미리 보이고,
    // "적용"을 눌러야 저장됩니다.
    public sealed class SettingsMenu : MonoBehaviour
    {
        /// <summary>
        /// Runs at SubsystemRegistration so Instance starts null in each play session, even when
        /// static fields survive between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() => Instance = null;

        /// <summary>
        /// Used only when Open finds no InputManager, to build a private one that Close destroys.
        /// </summary>
        [SerializeField] private InputActionAsset inputActions;

        private SettingsUi ui;
        private RectTransform canvasRoot;
        private RectTransform window;
        private RectTransform body;
        private GameObject overlay;
        private GameObject entry;
        private GameObject closePrompt;
        /// <summary>
        /// Both arrays are indexed by tab index (0 language, 1 controls, 2 audio, 3 display, 4
        /// graphics), not by sidebar position.
        /// </summary>
        private readonly Button[] tabButtons = new Button[5];
        private readonly GameObject[] tabMarkers = new GameObject[5];
        private TMP_Text message;
        private TMP_Text closeCaption;
        private TMP_Text pageHeading;
        /// <summary>
        /// Covers the tabs, page, restore and apply buttons but not cancel, back or the message, so
        /// only those stay usable while a key is being rebound.
        /// </summary>
        private CanvasGroup editing;
        private InputManager input;
        /// <summary>
        /// Non-null only when Open had to create the InputManager; Close disables and destroys it.
        /// </summary>
        private InputManager ownedInput;
        /// <summary>
        /// Created lazily under this object; it is only ever disabled, never destroyed, and is
        /// reused.
        /// </summary>
        private EventSystem ownedEventSystem;
        /// <summary>
        /// Selection that was active before Open, restored by Close.
        /// </summary>
        private GameObject previousSelection;
        private IDisposable inputScope;
        private KeyBindingSettingsPanel keys;
        private ConfirmationDialog confirmation;
        private int tab;
        /// <summary>
        /// The three lists belong to the current page; SelectTab clears them before building a new
        /// one, so their closures never point at destroyed controls.
        /// </summary>
        private readonly List<Action> refreshers = new List<Action>();
        private readonly List<Action> numberCommits = new List<Action>();
        private readonly List<Action> numberDiscards = new List<Action>();
        /// <summary>
        /// Frame in which a number field last ended an edit, -1 before any. Escape or cancel in
        /// that same frame is swallowed, so the key that ended the edit does not also close the
        /// menu.
        /// </summary>
        private int numberEditEndedFrame = -1;
        /// <summary>
        /// Rebinding state at the last Refresh; Update compares it with the live state to notice
        /// when a rebind starts or ends.
        /// </summary>
        private bool wasCapturing;

        public static SettingsMenu Instance { get; private set; }
        public bool IsOpen { get; private set; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // Skipped in batch mode or when an instance already exists; the clone's Awake sets
            // Instance.
            if (Application.isBatchMode || Instance) return;
            SettingsMenu prefab = Resources.Load<SettingsMenu>("SettingsMenu");
            if (prefab) Instantiate(prefab);
            else Debug.LogError("SettingsMenu 리소스 프리팹이 없습니다.");
        }

        private void Awake()
        {
            // A second copy destroys itself, so the first instance is always the one kept.
            if (Instance && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
            // DontDestroyOnLoad is only valid in play mode.
            if (Application.isPlaying) DontDestroyOnLoad(gameObject);
            ui = new SettingsUi();
            BuildShell();
        }

        private void OnEnable()
        {
            // Destroy is deferred, so a duplicate destroyed in Awake still reaches OnEnable; the
            // guard keeps it from subscribing.
            if (Instance != this) return;
            SceneManager.sceneLoaded += SceneLoaded;
            SceneManager.sceneUnloaded += SceneUnloaded;
            SceneManager.activeSceneChanged += ActiveSceneChanged;
            GameSettings.Changed += Refresh;
            UpdateEntry();
        }

        private void OnDisable()
        {
            if (Instance != this) return;
            // Close runs first so unapplied previews are cancelled before the event handlers go
            // away.
            Close();
            SceneManager.sceneLoaded -= SceneLoaded;
            SceneManager.sceneUnloaded -= SceneUnloaded;
            SceneManager.activeSceneChanged -= ActiveSceneChanged;
            GameSettings.Changed -= Refresh;
            if (entry) entry.SetActive(false);
            // The component can be disabled while its GameObject stays active, so the child
            // EventSystem is switched off explicitly.
            if (ownedEventSystem) ownedEventSystem.gameObject.SetActive(false);
        }

        private void OnDestroy() { if (Instance == this) Instance = null; }

        /// <summary>
        /// Any scene change closes the menu, which drops unapplied previews, and then recomputes
        /// whether the entry button shows.
        /// </summary>
        private void SceneLoaded(Scene scene, LoadSceneMode mode) { Close(); UpdateEntry(); }
        private void SceneUnloaded(Scene scene) { Close(); UpdateEntry(); }
        private void ActiveSceneChanged(Scene oldScene, Scene nextScene) { Close(); UpdateEntry(); }

        /// <summary>
        /// True only when a scene named MainMenu is loaded and every loaded scene is MainMenu or
        /// Bootstrap. For example, MainMenu with Bootstrap gives true, and MainMenu with any
        /// gameplay scene gives false.
        /// </summary>
        private static bool IsMainMenuOnly()
        {
            bool mainMenu = SceneManager.GetSceneByName("MainMenu").isLoaded;
            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                string name = SceneManager.GetSceneAt(i).name;
                if (name != "MainMenu" && name != "Bootstrap") mainMenu = false;
            }
            return mainMenu;
        }

        private void UpdateEntry()
        {
            bool mainMenu = IsMainMenuOnly();
            // A JourneyMenuView anywhere hides the entry button even on the main menu.
            bool journeyMenu = FindAnyObjectByType<JourneyMenuView>() != null;
            entry.SetActive(mainMenu && !IsOpen && !journeyMenu);
            // An EventSystem is needed only when the entry button or the overlay can be clicked;
            // otherwise the owned one is turned off.
            if (mainMenu || IsOpen) EnsureEventSystem();
            else if (ownedEventSystem) ownedEventSystem.gameObject.SetActive(false);
        }

        public static void Show()
        {
            // Instantiate runs Awake synchronously, so after Install, Instance can already be set
            // and Open can run in the same call.
            if (Instance == null) Install();
            Instance?.Open();
        }

        public void Open()
        {
            // Ignored when already open, on a non-singleton copy, or while disabled.
            if (IsOpen || Instance != this || !isActiveAndEnabled) return;
            input = InputManager.Resolve(null);
            if (input == null && inputActions != null) input = ownedInput = InputManager.CreateSettingsInput(inputActions, transform);
            EnsureEventSystem();
            // Clearing the selection keeps keyboard or gamepad focus off controls hidden under the
            // overlay; the old selection is put back on close.
            previousSelection = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            EventSystem.current?.SetSelectedGameObject(null);
            IsOpen = true;
            // The scope returned here stays held until Close disposes it.
            inputScope = CursorPolicy.SuspendGameplay(false);
            CursorPolicy.SetSettingsOpen(true);
            overlay.SetActive(true);
            entry.SetActive(false);
            // Each Open starts on the language tab and rebuilds that page.
            SelectTab(0);
            SetMessage("변경 후 적용을 누르면 저장됩니다. 적용하지 않고 닫으면 저장할지 묻습니다.");
        }

        public void Close()
        {
            // Popups and pending choices are closed before IsOpen is cleared.
            if (!IsOpen) return;
            ui.CloseChoice();
            SoloBotGuideView.CancelOpen();
            if (confirmation != null) confirmation.Cancel();
            // IsOpen turns false before GameSettings.Cancel, so Refresh, which listens to
            // GameSettings.Changed, returns early if Cancel raises that event.
            IsOpen = false;
            input?.CancelRebind();
            // Called on every close, including the one after a successful Apply in SaveAndClose.
            GameSettings.Cancel();
            closePrompt.SetActive(false);
            overlay.SetActive(false);
            CursorPolicy.SetSettingsOpen(false);
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.Refresh();
            // The old selection is restored only if it is still active and is not a text field, so
            // closing never puts focus back into typing.
            if (previousSelection && previousSelection.activeInHierarchy
                && previousSelection.GetComponent<TMP_InputField>() == null
                && previousSelection.GetComponent<UnityEngine.UI.InputField>() == null)
                EventSystem.current?.SetSelectedGameObject(previousSelection);
            previousSelection = null;
            // The created InputManager is deactivated first so it stops at once, because Destroy
            // only takes effect at the end of the frame. DestroyImmediate is used outside play
            // mode, where Destroy is not allowed.
            if (ownedInput)
            {
                ownedInput.gameObject.SetActive(false);
                if (Application.isPlaying) Destroy(ownedInput.gameObject);
                else DestroyImmediate(ownedInput.gameObject);
                ownedInput = null;
            }
            // Cleared so Update and Refresh do not consult a manager that is no longer in use.
            input = null;
            UpdateEntry();
        }

        /// <summary>
        /// Returns true whenever the menu is open, so the cancel counts as handled even when it is
        /// ignored because a text field has focus or a number edit just ended this frame.
        /// </summary>
        public static bool TryHandleCancel()
        {
            if (Instance == null || !Instance.IsOpen) return false;
            if (Instance.ui.CancelChoice()) return true;
            if (InputManager.TextInputFocused || Instance.numberEditEndedFrame == Time.frameCount) return true;
            Instance.CancelOrClose();
            return true;
        }

        // "취소"는 열린 선택창 이하 우선순위를 모두 처리합니다: 선택창(ESC로 먼저 닫힘),
        // 입력 대기 취소(확인창 없이 즉시), 종료 확인창, 변경 사항이 있으면 저장 여부 확인창.
        private void CancelOrClose()
        {
            // Layer order: an open choice list, then a running rebind, then the dialogs and close
            // handled in CloseOrAskToSave.
            if (ui.CancelChoice()) return;
            // If a rebind finished in this same frame, the cancel that ended it does not also
            // close the menu.
            if (input != null && input.IsRebinding) input.CancelRebind();
            else if (input == null || input.RebindFinishedFrame != Time.frameCount) CloseOrAskToSave();
            // Updates the cancel caption and re-enables editing after a rebind is cancelled.
            Refresh();
        }

        /// <summary>
        /// Each call removes one layer. With unsaved changes, the first cancel shows the prompt and
        /// the second hides it again, so the menu closes only through the prompt's buttons or once
        /// nothing is unsaved.
        /// </summary>
        private void CloseOrAskToSave()
        {
            if (confirmation != null && confirmation.gameObject.activeSelf) { confirmation.Cancel(); return; }
            if (closePrompt.activeSelf) { closePrompt.SetActive(false); return; }
            if (GameSettings.HasUnsavedChanges) { closePrompt.SetActive(true); return; }
            Close();
        }

        /// <summary>
        /// If saving fails, the menu stays open with the error message from Apply, and only the
        /// prompt is hidden.
        /// </summary>
        private void SaveAndClose()
        {
            if (Apply()) Close();
            else closePrompt.SetActive(false);
        }

        /// <summary>
        /// Tells a caller whether a mouse input fell inside the cancel button, whose rect is the
        /// caption's parent.
        /// </summary>
        internal bool IsCancelClick(InputControl control)
            => control is { device: Mouse } && Mouse.current != null
                && RectTransformUtility.RectangleContainsScreenPoint(
                    (RectTransform)closeCaption.transform.parent, Mouse.current.position.ReadValue());

        public static void RefreshListenerVolume() => GameSettingsRuntime.RefreshListenerVolume();

        /// <summary>
        /// True only for an active session in the Stage phase whose roster lists the local client
        /// as host.
        /// </summary>
        public static bool CanReturnToRoom(IRoomSession session)
            => session != null && session.IsActive && session.Phase == RoomPhase.Stage
               && session.Roster != null && session.Roster.TryGet(session.LocalClientId, out var self) && self.IsHost;

        private void Update()
        {
            if (!IsOpen) return;
            // Rebinding starts and ends outside this class, so a change in that state is polled
            // here to redraw the caption and interactivity.
            if ((input != null && input.IsRebinding) != wasCapturing) Refresh();
            if (Keyboard.current == null || !Keyboard.current.escapeKey.wasPressedThisFrame) return;
            // Escape that finished a rebind, ended a number edit, or went to a focused text field
            // in this frame is left alone.
            if (input != null && input.RebindFinishedFrame == Time.frameCount) return;
            if (InputManager.TextInputFocused || numberEditEndedFrame == Time.frameCount) return;
            // Escape is forwarded to InputManager.RequestCancel rather than closing the menu
            // directly.
            InputManager.RequestCancel(null);
        }

        private void EnsureEventSystem()
        {
            // Any other active EventSystem takes precedence; the owned one is then turned off so
            // two do not run at once.
            foreach (EventSystem system in FindObjectsByType<EventSystem>())
                if (system != ownedEventSystem && system.isActiveAndEnabled)
                {
                    if (ownedEventSystem) ownedEventSystem.gameObject.SetActive(false);
                    return;
                }
            if (!ownedEventSystem)
            {
                // Uses the Input System UI module, which reads input through the Input System
                // package.
                GameObject created = new("Settings EventSystem", typeof(EventSystem), typeof(UnityEngine.InputSystem.UI.InputSystemUIInputModule));
                created.transform.SetParent(transform, false);
                ownedEventSystem = created.GetComponent<EventSystem>();
            }
            ownedEventSystem.gameObject.SetActive(true);
        }

        private void BuildShell()
        {
            // The whole UI is built once from Awake; later placements use anchor fractions of the
            // window.
            canvasRoot = ui.Rect("Settings canvas", transform);
            JourneyUi.Canvas(canvasRoot.gameObject, 32000);
            // Top-right entry button that opens the menu, inset 24 px and sized 120 by 48.
            Button entryButton = ui.Button(canvasRoot, "설정", Open, 120);
            entry = entryButton.gameObject;
            RectTransform entryRect = (RectTransform)entry.transform;
            entryRect.anchorMin = new Vector2(1, 1);
            entryRect.anchorMax = new Vector2(1, 1);
            entryRect.pivot = new Vector2(1, 1);
            entryRect.anchoredPosition = new Vector2(-24, -24);
            entryRect.sizeDelta = new Vector2(120, 48);

            RectTransform overlayRect = ui.Rect("Settings overlay", canvasRoot);
            SettingsUi.Fill(overlayRect);
            SettingsUi.Background(overlayRect, JourneyTheme.Cream);
            overlay = overlayRect.gameObject;
            window = ui.Rect("Settings window", overlayRect);
            SettingsUi.Fill(window);
            RectTransform paper = ui.Rect("Full screen parchment", window);
            SettingsUi.Fill(paper);
            RawImage image = paper.gameObject.AddComponent<RawImage>();
            image.texture = Resources.Load<Texture2D>("UI/HostNotebookPaper");
            // Shows only a crop of the texture: 0.30 to 0.65 horizontally and 0.42 to 0.52
            // vertically. raycastTarget is off so the image never catches clicks.
            image.uvRect = new Rect(.30f, .42f, .35f, .10f);
            image.raycastTarget = false;

            JourneyTheme.Crown(JourneyUi.Rect(window, "Crown", new Vector2(.06f, .785f), new Vector2(.09f, .83f)));
            SettingsUi.Place(ui.Text(window, "환경 설정", 60).rectTransform,
                new Vector2(.06f, .67f), new Vector2(.29f, .78f));
            Rule("Sidebar rule", new Vector2(.29f, .165f), new Vector2(.291f, .83f));
            Rule("Footer rule", new Vector2(.33f, .165f), new Vector2(.95f, .167f));
            RectTransform surface = ui.Rect("Settings surface", window);
            SettingsUi.Place(surface, new Vector2(.32f, .205f), new Vector2(.955f, .85f));
            JourneyTheme.Paper(surface, false);

            // Parent of everything that is locked during rebinding through the editing
            // CanvasGroup.
            RectTransform editable = ui.Rect("Editable settings", window);
            SettingsUi.Fill(editable);
            editing = editable.gameObject.AddComponent<CanvasGroup>();
            RectTransform sidebar = ui.Rect("Tabs", editable);
            SettingsUi.Place(sidebar, new Vector2(.06f, .17f), new Vector2(.26f, .63f));
            // Maps sidebar position to tab index, with labels listed by position; the last button
            // (position 4) opens tab 1, the controls page.
            int[] order = { 0, 2, 3, 4, 1 };
            string[] labels = { "언어", "음향", "디스플레이", "그래픽", "조작" };
            for (int position = 0; position < order.Length; ++position)
            {
                // Copied into a local so each button's lambda captures its own tab index rather
                // than the shared loop variable.
                int index = order[position];
                Button button = ui.Button(sidebar, labels[position], () => SelectTab(index), -1);
                tabButtons[index] = button;
                // Splits the sidebar into five rows from the top. For position 0, top is 0.8 and
                // the button spans 0.815 to 0.98; for position 4, top is 0 and it spans 0.015 to
                // 0.18.
                float top = 1 - (position + 1f) / order.Length;
                SettingsUi.Place((RectTransform)button.transform, new Vector2(0, top + .015f), new Vector2(1, top + .18f));
                JourneyTypography.SingleLine(button.GetComponentInChildren<TMP_Text>(), 32, FontWeight.Medium, false);
                TMP_Text marker = ui.Text(button.transform, "›", 42);
                // Negative anchors put the marker just left of its button, outside the button's
                // own rect.
                SettingsUi.Place(marker.rectTransform, new Vector2(-.16f, 0), new Vector2(-.035f, 1));
                tabMarkers[index] = marker.gameObject;
            }
            pageHeading = ui.Text(editable, "언어 설정", 32);
            SettingsUi.Place(pageHeading.rectTransform, new Vector2(.35f, .765f), new Vector2(.92f, .825f));
            body = ui.Scroll(editable);
            // The rect two levels above the scroll content is placed here, and SelectTab reads the
            // ScrollRect from the same rect.
            SettingsUi.Place((RectTransform)body.parent.parent, new Vector2(.35f, .22f), new Vector2(.93f, .755f));

            SettingsUi.Place((RectTransform)ui.Button(editable, "기본값 복원", RestoreDefaults).transform,
                new Vector2(.35f, .075f), new Vector2(.49f, .135f));
            // Cancel and back both go through the same layered CancelOrClose path.
            Button close = ui.Button(window, "취소", CancelOrClose);
            SettingsUi.Place((RectTransform)close.transform, new Vector2(.69f, .075f), new Vector2(.80f, .135f));
            closeCaption = close.GetComponentInChildren<TMP_Text>();
            // The lambda drops Apply's result; failure shows only through the message.
            Button save = ui.Button(editable, "적용", () => Apply());
            save.targetGraphic.color = SettingsUi.Gold;
            SettingsUi.Place((RectTransform)save.transform, new Vector2(.82f, .075f), new Vector2(.93f, .135f));
            // Message and cancel are under window, not editable, so they stay live during a
            // rebind.
            message = ui.Text(window, "", 18); message.fontStyle = FontStyles.Normal;
            message.alignment = TextAlignmentOptions.Center; message.color = SettingsUi.Muted;
            SettingsUi.Place(message.rectTransform, new Vector2(.33f, .025f), new Vector2(.95f, .065f));
            Button back = ui.Button(window, "‹  뒤로", CancelOrClose);
            back.name = "Back";
            SettingsUi.Place((RectTransform)back.transform, new Vector2(.035f, .900f), new Vector2(.140f, .960f));

            // The prompt is a child of the overlay, above the window, so it blocks the whole page
            // while shown.
            BuildClosePrompt(overlayRect);
            overlay.SetActive(false);
        }

        private void Rule(string name, Vector2 min, Vector2 max)
            => JourneyTheme.Divider(JourneyUi.Rect(window, name, min, max));

        private void BuildClosePrompt(Transform parent)
        {
            RectTransform blocker = ui.Rect("Unsaved changes prompt", parent);
            SettingsUi.Fill(blocker);
            // A 60% black layer across the overlay dims the page and catches clicks outside the
            // panel.
            SettingsUi.Background(blocker, new Color(0, 0, 0, 0.6f));
            RectTransform panel = ui.Column(blocker, "Unsaved changes", 24);
            panel.anchorMin = panel.anchorMax = panel.pivot = new Vector2(.5f, .5f);
            panel.sizeDelta = new Vector2(820, 270);
            SettingsUi.Paper(panel);
            TMP_Text text = ui.Text(panel, "적용하지 않은 변경이 있습니다.\n저장하고 닫을까요?", 22);
            JourneyTypography.Paragraph(text, 22);
            text.alignment = TextAlignmentOptions.Center;
            SettingsUi.Size(text, 64);
            RectTransform choices = ui.Row(panel, "Unsaved changes choices", 64);
            ui.Button(choices, "저장하고 닫기", SaveAndClose);
            // Discarding goes through Close, which calls GameSettings.Cancel.
            ui.Button(choices, "저장 안 함", Close);
            ui.Button(choices, "계속 편집", () => closePrompt.SetActive(false));
            closePrompt = blocker.gameObject;
            closePrompt.SetActive(false);
        }

        public bool Apply()
        {
            // Refused while closed or while a key is being captured.
            if (!IsOpen || (input != null && input.IsRebinding)) return false;
            // Text typed but not yet ended is committed first, so it is included in what gets
            // saved.
            CommitNumberEdits();
            bool applied = GameSettings.Apply(out string error);
            SetMessage(applied
                ? "설정을 저장했습니다."
                : "저장하지 못했습니다: " + error);
            return applied;
        }

        public void RestoreDefaults()
        {
            // Pending typed numbers are dropped first; otherwise a later Apply would commit them
            // over the defaults.
            if (!IsOpen || (input != null && input.IsRebinding)) return;
            DiscardNumberEdits();
            GameSettings.RestoreDefaults();
            SetMessage("전체 기본값을 불러왔습니다. 적용하면 저장되고, 취소하면 이전 설정으로 돌아갑니다.");
        }

        public void SetMessage(string value) { message.text = value; Refresh(); }

        /// <summary>
        /// Also records the rebinding state that Update compares against, locks editing during a
        /// rebind, and renames the cancel button to cancel the wait instead.
        /// </summary>
        public void Refresh()
        {
            if (!IsOpen) return;
            wasCapturing = input != null && input.IsRebinding;
            editing.interactable = !wasCapturing;
            closeCaption.text = wasCapturing
                ? "입력 대기 취소"
                : "취소";
            foreach (Action act in refreshers) act();
            if (keys != null) keys.Refresh();
        }

        // 입력 칸에서 값이 바뀌지만 저장은 "적용" 버튼 전까지 보류됩니다.
        public void CommitNumberEdits()
        {
            foreach (Action commit in numberCommits) commit();
        }

        /// <summary>
        /// Deselecting a focused field inside the page ends its edit. Because edited is already
        /// false, EndEdit then only redraws the stored value.
        /// </summary>
        private void DiscardNumberEdits()
        {
            foreach (Action discard in numberDiscards) discard();
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            if (selected && selected.GetComponent<TMP_InputField>() != null && selected.transform.IsChildOf(body))
                EventSystem.current.SetSelectedGameObject(null);
        }

        private void SelectTab(int index)
        {
            // Tabs cannot change while a key is being captured.
            if (input != null && input.IsRebinding) return;
            if (index < 0 || index >= tabButtons.Length) index = 0;
            ui.CloseChoice();
            // Pending numbers are committed before the page holding their fields is destroyed.
            CommitNumberEdits();
            tab = index;
            keys = null;
            refreshers.Clear();
            numberCommits.Clear();
            numberDiscards.Clear();
            // The headings are indexed by tab index, matching the tabButtons order rather than the
            // sidebar order.
            pageHeading.text = new[] {
                "언어 설정",
                "조작 설정",
                "음향 설정",
                "디스플레이 설정",
                "그래픽 설정"
            }[index];
            for (int button = 0; button < tabButtons.Length; ++button)
            {
                if (tabButtons[button] == null) continue;
                tabButtons[button].targetGraphic.color = button == index ? SettingsUi.Gold : new Color(1.08f, 1.08f, 1.06f, 1);
                tabMarkers[button].SetActive(button == index);
            }
            // Children are removed from the end. Each one is deactivated first because Destroy is
            // deferred, so the old page does not linger or lay out beside the new one this frame.
            for (int i = body.childCount - 1; i >= 0; --i)
            {
                Transform child = body.GetChild(i);
                child.gameObject.SetActive(false);
                if (Application.isPlaying) Destroy(child.gameObject);
                else DestroyImmediate(child.gameObject);
            }
            RectTransform panel = ui.Column(body, "Settings page");
            // The page grows to its preferred height so the scroll view can scroll the whole list.
            panel.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            if (tab == 1)
            {
                AddSlider(panel,
                    "마우스 감도",
                    v => v.sensitivityMultiplier, (v, x) => { v.sensitivityMultiplier = x; return v; }, 0.1f, 10.0f);
                AddChoice(panel, "Y축 반전",
                    v => v.invertY ? "켜짐" : "꺼짐",
                    (v, d) => { if (d % 2 != 0) v.invertY = !v.invertY; return v; },
                    () => new[] { "꺼짐", "켜짐" }, v => v.invertY ? 1 : 0);
                RectTransform keyPanel = ui.Column(panel, "Key bindings");
                keys = keyPanel.gameObject.AddComponent<KeyBindingSettingsPanel>();
                // Only the controls page gets a key panel; keys stays null on every other tab.
                keys.Build(ui, this, input);
            }
            else if (tab == 2) BuildAudio(panel);
            else if (tab == 3) BuildDisplay(panel);
            else if (tab == 4) BuildGraphics(panel);
            else BuildLanguage(panel);
            Refresh();
            // Value 1 scrolls the rebuilt page to its top.
            body.parent.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }

        private void Ask(string message, Action action)
        {
            // The dialog is created on first use and reused afterwards.
            if (confirmation == null) confirmation = ConfirmationDialog.Create(canvasRoot, null, "확인", false);
            confirmation.Show(message, action);
        }

        public void OpenSoloBotGuide()
        {
            if (!IsOpen || (input != null && input.IsRebinding)) return;
            SoloBotGuideView.Show(false, null, null);
        }

        /// <summary>
        /// Connects a slider and a text field to one value. Dragging snaps through format.Snap and
        /// previews immediately. Typing only sets edited until the edit ends, Apply commits it, or
        /// the tab changes. For example, if the player types 5 into sensitivity and presses apply
        /// without leaving the field, the commit closure runs EndEdit with 5 and previews it before
        /// saving.
        /// </summary>
        private void AddSlider(Transform parent, string label, Func<GameSettings.Values, float> read, Func<GameSettings.Values, float, GameSettings.Values> write, float min = 0, float max = 1, bool normalizedPercent = false)
        {
            SettingsNumberFormat format = SettingsNumberFormat.For(min, max, normalizedPercent);
            var (slider, field) = ui.Slider(parent, label, min, max, value =>
            {
                GameSettings.Values values = GameSettings.Current;
                // A slider value that already equals the stored one is not previewed again.
                if (!Mathf.Approximately(value, read(values))) GameSettings.Preview(write(values, format.Snap(value)));
            });
            field.contentType = format.Decimals == 0 ? TMP_InputField.ContentType.IntegerNumber : TMP_InputField.ContentType.DecimalNumber;
            bool edited = false;
            void ShowValueWithoutNotify()
            {
                float value = read(GameSettings.Current);
                slider.SetValueWithoutNotify(value);
                field.SetTextWithoutNotify(format.Format(value));
            }

            void EndEdit(string text)
            {
                // An edit that never changed the text only redraws the stored value.
                if (!edited) { ShowValueWithoutNotify(); return; }
                edited = false;
                numberEditEndedFrame = Time.frameCount;
                // Previews only when the parsed number formats differently from the current value,
                // so retyping the shown text changes nothing.
                if (format.TryParse(text, out float value)
                    && format.Format(value) != format.Format(read(GameSettings.Current)))
                    GameSettings.Preview(write(GameSettings.Current, value));
                ShowValueWithoutNotify();
            }

            ShowValueWithoutNotify();
            field.onValueChanged.AddListener(text =>
            {
                // Only text that differs from the formatted current value counts as an edit, so
                // the field's own redraws do not set the flag.
                if (text != format.Format(read(GameSettings.Current))) edited = true;
            });
            field.onEndEdit.AddListener(EndEdit);
            numberCommits.Add(() => { if (edited) EndEdit(field.text); });
            numberDiscards.Add(() => edited = false);
            refreshers.Add(() =>
            {
                // While an edit is pending, only the slider follows the settings, so the typed
                // text is kept.
                if (edited) slider.SetValueWithoutNotify(read(GameSettings.Current));
                else ShowValueWithoutNotify();
            });
        }

        /// <summary>
        /// Arrow presses pass a direction, and picking an item passes the item index minus the
        /// current index, so each step function only handles relative moves. For example, with the
        /// frame limit at 60 (index 2), picking 144 (index 5) gives a step of 3, and Wrap of 5 over
        /// 9 gives index 5, which is 144.
        /// </summary>
        private void AddChoice(Transform parent, string label, Func<GameSettings.Values, string> read, Func<GameSettings.Values, int, GameSettings.Values> step, Func<IReadOnlyList<string>> options, Func<GameSettings.Values, int> selected)
        {
            TMP_Text value = ui.Choice(parent, label,
                direction => GameSettings.Preview(step(GameSettings.Current, direction)),
                options, () => selected(GameSettings.Current),
                index => { GameSettings.Values cur = GameSettings.Current; GameSettings.Preview(step(cur, index - selected(cur))); });
            refreshers.Add(() => value.text = read(GameSettings.Current));
        }

        /// <summary>
        /// Fixed text with no control, so no closures are registered for this page.
        /// </summary>
        private void BuildLanguage(Transform parent)
        {
            RectTransform row = ui.Row(parent, "표시 언어", 72);
            TMP_Text label = ui.Text(row, "표시 언어", 22);
            SettingsUi.Size(label, 56, 208);
            TMP_Text value = ui.Text(row, "한국어", 24);
            SettingsUi.Size(value, 56, -1, 1);
            TMP_Text note = ui.Text(parent, "현재 한국어만 지원합니다.", 18);
            note.color = JourneyTheme.Muted;
            SettingsUi.Size(note, 56, -1, 0);
        }

        private void BuildAudio(Transform parent)
        {
            AddSlider(parent, "전체", v => v.masterVolume, (v, x) => { v.masterVolume = x; return v; });
            AddSlider(parent, "배경 음악", v => v.bgmVolume, (v, x) => { v.bgmVolume = x; return v; });
            AddSlider(parent, "효과음", v => v.sfxVolume, (v, x) => { v.sfxVolume = x; return v; });
            AddSlider(parent, "UI 효과음", v => v.uiVolume, (v, x) => { v.uiVolume = x; return v; });
            AddSlider(parent, "환경음", v => v.ambienceVolume, (v, x) => { v.ambienceVolume = x; return v; });
            AddSlider(parent, "음성", v => v.voiceVolume, (v, x) => { v.voiceVolume = x; return v; });
            // The microphone slider is not offered on WebGL.
            if (Application.platform != RuntimePlatform.WebGLPlayer)
                AddSlider(parent, "마이크 입력", v => v.microphoneVolume, (v, x) => { v.microphoneVolume = x; return v; });
        }

        private void BuildDisplay(Transform parent)
        {
            // Borderless full screen and windowed are always listed; the other two appear only
            // when DisplaySettingsPolicy supports them on this platform.
            List<FullScreenMode> modes = new() { FullScreenMode.FullScreenWindow, FullScreenMode.Windowed };
            if (DisplaySettingsPolicy.IsSupported(FullScreenMode.ExclusiveFullScreen, Application.platform)) modes.Add(FullScreenMode.ExclusiveFullScreen);
            if (DisplaySettingsPolicy.IsSupported(FullScreenMode.MaximizedWindow, Application.platform)) modes.Add(FullScreenMode.MaximizedWindow);
            AddChoice(parent, "화면 모드",
                v => ScreenModeLabel(DisplaySettingsPolicy.ResolveMode(v.screenMode, Application.platform)),
                (v, d) => { v.screenMode = modes[Wrap(modes.IndexOf(DisplaySettingsPolicy.ResolveMode(v.screenMode, Application.platform)) + d, modes.Count)]; return v; },
                () => modes.ConvertAll(ScreenModeLabel),
                v => modes.IndexOf(DisplaySettingsPolicy.ResolveMode(v.screenMode, Application.platform)));
            AddChoice(parent, "해상도",
                ResolutionLabel, StepResolution, () => ResolutionSizes().ConvertAll(size => size == Vector2Int.zero
                    ? ResolutionLabel(default)
                    : string.Format("{0} × {1}", size.x, size.y)),
                v => Mathf.Max(0, ResolutionSizes().IndexOf(new Vector2Int(v.resolutionWidth, v.resolutionHeight))));
            // -1 stands for no frame limit.
            int[] rates = { -1, 30, 60, 90, 120, 144, 165, 240, 360 };
            AddChoice(parent, "프레임 제한",
                v => v.targetFrameRate == -1 ? "제한 없음" : v.targetFrameRate + " FPS",
                (v, d) => { v.targetFrameRate = rates[Wrap(Array.IndexOf(rates, v.targetFrameRate) + d, rates.Length)]; return v; },
                () => Array.ConvertAll(rates, rate => rate == -1
                    ? "제한 없음"
                    : rate + " FPS"), v => Array.IndexOf(rates, v.targetFrameRate));
            AddToggle(parent, "수직 동기화", v => v.vSync, (v, x) => { v.vSync = x; return v; });
            AddToggle(parent, "FPS 표시", v => v.showFps, (v, x) => { v.showFps = x; return v; });
        }

        private void AddToggle(Transform parent, string label, Func<GameSettings.Values, bool> read, Func<GameSettings.Values, bool, GameSettings.Values> write)
        {
            // The pair previews on click, and the refresher highlights whichever one matches the
            // stored value.
            var (on, off) = ui.TogglePair(parent, label, enabled => GameSettings.Preview(write(GameSettings.Current, enabled)));
            refreshers.Add(() => {
                bool enabled = read(GameSettings.Current);
                on.targetGraphic.color = enabled ? SettingsUi.Gold : Color.white;
                off.targetGraphic.color = enabled ? Color.white : SettingsUi.Gold;
            });
        }

        private void BuildGraphics(Transform parent)
        {
            // A qualityLevel outside the names array is shown as project default; the list is
            // shifted by one so that default sits at index 0.
            string[] quality = UnityEngine.QualitySettings.names;
            List<string> qualityLabels = new() { "프로젝트 기본값" };
            qualityLabels.AddRange(quality);
            AddChoice(parent, "그래픽 품질",
                v => v.qualityLevel < 0 || v.qualityLevel >= quality.Length
                    ? "프로젝트 기본값" : quality[v.qualityLevel],
                (v, d) => { v.qualityLevel = Wrap(v.qualityLevel + 1 + d, quality.Length + 1) - 1; return v; },
                () => qualityLabels, v => v.qualityLevel + 1);
            AddSlider(parent, "밝기",
                v => v.brightness, (v, x) => { v.brightness = x; return v; }, 0.5f, 2f, true);
            AddSlider(parent, "대비",
                v => v.contrast, (v, x) => { v.contrast = x; return v; }, 0.5f, 2f);
            AddSlider(parent, "감마",
                v => v.gamma, (v, x) => { v.gamma = x; return v; }, 0.5f, 2f);
            AddSlider(parent, "전투 카메라 반응",
                v => v.cameraReaction, (v, x) => { v.cameraReaction = x; return v; });
        }

        /// <summary>
        /// Wraps negative indices as well. For example, Wrap(-1, 5) is 4 and Wrap(5, 5) is 0. A
        /// count of 0 would divide by zero.
        /// </summary>
        private static int Wrap(int index, int count) => ((index % count) + count) % count;
        /// <summary>
        /// Any other mode, FullScreenWindow included, gets the borderless full-screen label.
        /// </summary>
        internal static string ScreenModeLabel(FullScreenMode mode) => mode switch
        {
            FullScreenMode.Windowed => "창 모드",
            FullScreenMode.ExclusiveFullScreen => "전체 화면",
            FullScreenMode.MaximizedWindow => "최대화 창",
            _ => "전체 창"
        };
        /// <summary>
        /// Resolves the stored size to the one DisplaySettingsPolicy would use. It labels 0 by 0 as
        /// the display default and shows the resolved size, and adds an adjusted note when the
        /// resolved size differs from the request.
        /// </summary>
        private static string ResolutionLabel(GameSettings.Values values)
        {
            Vector2Int requested = new(values.resolutionWidth, values.resolutionHeight);
            Vector2Int desktop = GameSettingsRuntime.DesktopSize;
            Vector2Int current = DisplaySettingsPolicy.Resolve(requested,
                DisplaySettingsPolicy.GetSizes(Screen.resolutions, desktop),
                DisplaySettingsPolicy.DefaultSize(desktop, Application.platform));
            return requested == Vector2Int.zero
                ? string.Format("디스플레이 기본값 ({0} × {1})", current.x, current.y)
                : current == requested ? string.Format("{0} × {1}", current.x, current.y)
                : string.Format("{0} × {1} (지원 크기로 조정)", current.x, current.y);
        }

        private static List<Vector2Int> ResolutionSizes()
        {
            // Built fresh on every call from Screen.resolutions, with the 0 by 0 default entry
            // inserted in front.
            List<Vector2Int> sizes = DisplaySettingsPolicy.GetSizes(Screen.resolutions, GameSettingsRuntime.DesktopSize);
            sizes.Insert(0, new Vector2Int(0, 0));
            return sizes;
        }

        private static GameSettings.Values StepResolution(GameSettings.Values values, int direction)
        {
            List<Vector2Int> sizes = ResolutionSizes();
            // A stored size not in the list counts as index 0, so stepping forward from it lands
            // on the first real resolution.
            int index = sizes.IndexOf(new Vector2Int(values.resolutionWidth, values.resolutionHeight));
            Vector2Int size = sizes[Wrap(Mathf.Max(0, index) + direction, sizes.Count)];
            values.resolutionWidth = size.x; values.resolutionHeight = size.y;
            return values;
        }
    }
}
