/*
 * Builds and runs an in-game pause notebook: a canvas with a main menu of cards and a detail page
 * that reuses one primary button for the invite, leave and quit pages. Open builds the UI on first
 * use, makes sure an EventSystem exists, suspends gameplay input and shows the cursor; Close
 * undoes these and restores the earlier UI selection. The static current field keeps one notebook
 * open at a time and lets TryHandleCancel send cancel input to Back, which goes from a detail page
 * to the main page and from the main page to closing. Update hides the canvas while the settings
 * menu is open, refocuses the settings card afterwards, and shows each card's marker only while
 * that card is selected.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using TMPro;

namespace CallaDex.UI
{
    public sealed class PauseNotebookView : MonoBehaviour
    {
        static readonly Color Ink = JourneyTheme.Ink;

        /// <summary>
        /// The one open notebook. Open closes any other instance before taking this slot, and Close
        /// clears it only if it still points at this instance.
        /// </summary>
        static PauseNotebookView current;
        Canvas canvas;
        RectTransform root, paper, main, detail;
        TMP_Text title, notice, description;
        /// <summary>
        /// Handle from CursorPolicy.SuspendGameplay, held while the notebook is open and disposed
        /// in Close.
        /// </summary>
        System.IDisposable inputScope;
        /// <summary>
        /// UI selection captured when opening, restored by Close if it is still usable.
        /// </summary>
        GameObject previousSelection;
        Button settingsButton;
        readonly List<Button> mainButtons = new List<Button>();
        readonly List<Button> detailButtons = new List<Button>();
        /// <summary>
        /// Maps each card button to its marker object; Update shows a marker only while its button
        /// is the current selection.
        /// </summary>
        readonly Dictionary<Button, GameObject> markers = new Dictionary<Button, GameObject>();
        /// <summary>
        /// Null on the main page; otherwise "invite", "leave" or "quit". DetailAction switches on
        /// it, and Back uses it to choose between returning to the main page and closing.
        /// </summary>
        string page;
        /// <summary>
        /// Set while the settings menu covers the notebook, so Update can refocus the settings card
        /// once, on the first frame after that menu closes.
        /// </summary>
        bool settingsWereOpen;
        public bool IsOpen { get; private set; }

        /// <summary>
        /// Clears the static slot at subsystem registration, so a previous play session's instance
        /// is not kept when statics are not reset by a domain reload.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { current = null; }

        public void Open()
        {
            // Ignored when already open or when the component is inactive, so repeated calls never
            // stack input suspensions.
            if (IsOpen || !isActiveAndEnabled) return;
            if (current != null && current != this) current.Close();
            // Build runs only on the first open; root then stays hidden between opens.
            if (root == null) Build();
            root.gameObject.SetActive(true);
            // The fallback EventSystem is parented under root, so it is deactivated with root on
            // Close and destroyed with it in OnDestroy.
            if (EventSystem.current == null)
            {
                var ev = new GameObject("Pause EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
                ev.transform.SetParent(root, false);
                ev.GetComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            // Read after any fallback EventSystem is created, so in that case nothing was selected
            // and this is null.
            previousSelection = EventSystem.current?.currentSelectedGameObject;
            current = this;
            IsOpen = true;
            inputScope = CursorPolicy.SuspendGameplay();
            CursorPolicy.SetCursorVisible(this, true);
            canvas.enabled = true;
            // Every open starts on the main page, so reopening never shows a detail page left over
            // from last time.
            ShowMain();
        }

        public void Close()
        {
            // The guard lets Close run any number of times, which OnDisable and OnDestroy rely on
            // because both call it unconditionally.
            if (!IsOpen) return;
            IsOpen = false;
            // Reset so a settings menu that was open at close does not trigger a refocus on the
            // next open.
            settingsWereOpen = false;
            if (current == this) current = null;
            if (root != null) root.gameObject.SetActive(false);
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.SetCursorVisible(this, false);
            // Restores the earlier selection only if it is still active in the hierarchy and is
            // not a TMP input field; otherwise the selection is cleared.
            if (previousSelection != null && previousSelection.activeInHierarchy &&
                previousSelection.GetComponent<TMP_InputField>() == null)
                EventSystem.current?.SetSelectedGameObject(previousSelection);
            else EventSystem.current?.SetSelectedGameObject(null);
            previousSelection = null;
        }

        /// <summary>
        /// Returns true when an open notebook used the cancel by going back a page or closing, and
        /// false when none is open so the caller can handle it elsewhere.
        /// </summary>
        public static bool TryHandleCancel()
        {
            if (current == null || !current.IsOpen) return false;
            current.Back();
            return true;
        }

        void Back()
        {
            if (page != null)
            {
                ShowMain();
                return;
            }
            Close();
        }

        void OnDisable() => Close();
        /// <summary>
        /// Root is created as its own scene object, not a child of this one, so it has to be
        /// destroyed here; outside play mode DestroyImmediate is used because Destroy is not
        /// allowed there.
        /// </summary>
        void OnDestroy()
        {
            Close();
            if (root != null)
            {
                if (Application.isPlaying) Object.Destroy(root.gameObject);
                else Object.DestroyImmediate(root.gameObject);
            }
        }

        void Update()
        {
            if (!IsOpen) return;
            // While the settings menu is open the notebook canvas is hidden and no key or marker
            // handling runs.
            bool settingsOpen = SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen;
            canvas.enabled = !settingsOpen;
            if (settingsOpen)
            {
                settingsWereOpen = true;
                return;
            }
            if (settingsWereOpen)
            {
                settingsWereOpen = false;
                Focus(settingsButton);
            }
            // Key and marker handling is skipped whenever CursorPolicy reports no focus.
            if (!CursorPolicy.Focused) return;
            var keyboard = Keyboard.current;
            if (keyboard != null)
            {
                // Escape goes through InputManager.RequestCancel instead of calling Back directly;
                // if that closes the notebook, the next check returns before markers are touched.
                if (keyboard.escapeKey.wasPressedThisFrame) InputManager.RequestCancel();
                if (!IsOpen) return;
            }
            foreach (var marker in markers)
                marker.Value.SetActive(EventSystem.current?.currentSelectedGameObject == marker.Key.gameObject);
        }

        /// <summary>
        /// Links only active, interactable buttons into a vertical loop. With three enabled
        /// buttons, pressing up on index 0 goes to index 2, and pressing down on index 2 goes to
        /// index 0. Buttons that are skipped keep their earlier navigation.
        /// </summary>
        static void ConfigureNavigation(List<Button> buttons)
        {
            var enabled = buttons.FindAll(button => button.isActiveAndEnabled && button.IsInteractable());
            for (var i = 0; i < enabled.Count; i++)
                enabled[i].navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnUp = enabled[(i + enabled.Count - 1) % enabled.Count],
                    selectOnDown = enabled[(i + 1) % enabled.Count]
                };
        }
        static void Focus(Button button) => EventSystem.current?.SetSelectedGameObject(button.gameObject);

        void Build()
        {
            root = new GameObject("Pause notebook", typeof(RectTransform)).GetComponent<RectTransform>();
            canvas = JourneyUi.Canvas(root.gameObject, 31900);
            JourneyUi.Surface(JourneyUi.Rect(root, "Shade", Vector2.zero, Vector2.one), JourneyTheme.Shade);
            paper = JourneyUi.Rect(root, "Notebook", new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f));
            paper.sizeDelta = new Vector2(600f, 960f);
            JourneyTheme.NotebookTexture(JourneyUi.Rect(paper, "Paper and binding", Vector2.zero, Vector2.one), false);
            JourneyTheme.Crown(JourneyUi.Rect(paper, "Crown", new Vector2(0.48f, 0.925f), new Vector2(0.55f, 0.961f)));
            title = Label(paper, "Title", "행차 수첩", 40f, new Vector2(0.15f, 0.858f), new Vector2(0.91f, 0.924f));
            JourneyTypography.SingleLine(title, 40f, FontWeight.Bold);
            title.alignment = TextAlignmentOptions.Center;
            JourneyTheme.Divider(JourneyUi.Rect(paper, "Rule", new Vector2(0.15f, 0.83f), new Vector2(0.91f, 0.833f)));

            // The main and detail panels both fill the whole paper; ShowMain and ShowDetail switch
            // which one is active.
            main = JourneyUi.Rect(paper, "Menu", Vector2.zero, Vector2.one);
            Card(main, "Resume", "계속하기", 0.71f, Close, mainButtons);
            Card(main, "Invite", "친구 초대", 0.60f, ShowInvite, mainButtons);
            // Kept so Update can give focus back to this card after the settings menu closes.
            settingsButton = Card(main, "Settings", "환경 설정", 0.49f, () => SettingsMenu.Show(), mainButtons);
            Card(main, "Main menu", "메인 메뉴", 0.345f, () => Ask(false), mainButtons);
            Card(main, "Quit", "게임 종료", 0.235f, () => Ask(true), mainButtons);

            detail = JourneyUi.Rect(paper, "Details", Vector2.zero, Vector2.one);
            description = Label(detail, "Description", "", 28f, new Vector2(0.17f, 0.48f), new Vector2(0.88f, 0.79f));
            description.alignment = TextAlignmentOptions.Center;
            description.textWrappingMode = TextWrappingModes.Normal;
            JourneyTypography.Paragraph(description, 22f);
            // The detail page has exactly two buttons in this order. Index 0 is the shared primary
            // action whose caption ShowDetail replaces, and index 1 is Back; ShowInvite relies on
            // this order.
            Card(detail, "Primary", "", 0.35f, DetailAction, detailButtons);
            Card(detail, "Back", "돌아가기", 0.14f, ShowMain, detailButtons);

            notice = Label(paper, "Notice", "", 18f, new Vector2(0.15f, 0.045f), new Vector2(0.91f, 0.108f));
            notice.alignment = TextAlignmentOptions.Center;
            notice.fontStyle = FontStyles.Normal;
            // Corner arrow placed on root, outside the paper, that calls Back just like the cancel
            // key; its background is made clear so only the glyph shows.
            var back = JourneyUi.Button(root, "Back", "‹", new Vector2(0.014f, 0.918f), new Vector2(0.042f, 0.980f), Back);
            back.targetGraphic.color = Color.clear;
            back.GetComponentInChildren<TMP_Text>().fontSizeMax = 70f;
            back.GetComponentInChildren<TMP_Text>().fontSizeMin = 50f;
            // Built hidden; Open activates it.
            root.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates one card that spans 0.082 of the parent height upward from y, so y 0.71 covers
        /// 0.71 to 0.792. It registers the card's marker and click action, adds a pointer-enter
        /// handler that selects the card, and appends the button to the list in creation order,
        /// which sets the navigation order.
        /// </summary>
        Button Card(Transform parent, string name, string caption, float y, UnityEngine.Events.UnityAction action, List<Button> list)
        {
            var item = JourneyUi.Rect(parent, name, new Vector2(0.15f, y), new Vector2(0.91f, y + 0.082f));
            var backLayer = JourneyUi.Rect(item, "Card", Vector2.zero, Vector2.one);
            var paperLayer = backLayer.gameObject.AddComponent<HostModePaperGraphic>();
            paperLayer.color = new Color(1.1f, 1.1f, 1.08f, 1f);
            var shadow = paperLayer.gameObject.AddComponent<Shadow>();
            shadow.effectColor = new Color(0.13f, 0.15f, 0.10f, 0.18f);
            shadow.effectDistance = new Vector2(0f, -3f);
            paperLayer.raycastTarget = true;
            var button = item.gameObject.AddComponent<Button>();
            button.targetGraphic = paperLayer;
            JourneyTheme.Button(button, paperLayer);
            JourneyTypography.SingleLine(Label(item, "Caption", caption, 32f, new Vector2(0.10f, 0.13f), new Vector2(0.94f, 0.90f)), 32f);
            var marker = Label(item, "Selection", "›", 49f, new Vector2(-0.09f, 0.10f), new Vector2(-0.015f, 0.91f)).gameObject;
            markers[button] = marker;
            if (action != null) button.onClick.AddListener(action);
            var trigger = item.gameObject.AddComponent<EventTrigger>();
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
            // Hover selects only interactable cards, so a disabled copy button never takes focus
            // from the pointer.
            entry.callback.AddListener(_ => { if (button.IsInteractable()) Focus(button); });
            trigger.triggers.Add(entry);
            list.Add(button);
            return button;
        }

        static TMP_Text Label(Transform parent, string name, string value, float size, Vector2 min, Vector2 max)
        {
            var t = JourneyUi.Label(parent, name, value, size, min, max);
            t.color = Ink;
            return t;
        }

        void ShowMain()
        {
            page = null;
            title.text = "행차 수첩";
            main.gameObject.SetActive(true);
            detail.gameObject.SetActive(false);
            // The notice appears only while a room session is active.
            notice.text = RoomSession.Current.IsActive ? "메뉴를 열어도 함께하는 행차는 계속됩니다." : "";
            ConfigureNavigation(mainButtons);
            // The first card created, Resume, gets focus.
            Focus(mainButtons[0]);
        }

        void ShowDetail(string next, string heading, string text, string action)
        {
            page = next;
            title.text = heading;
            description.text = text;
            notice.text = "";
            main.gameObject.SetActive(false);
            detail.gameObject.SetActive(true);
            detailButtons[0].GetComponentInChildren<TMP_Text>().text = action;
            // Re-enabled on every visit because ShowInvite may have disabled it on an earlier one.
            detailButtons[0].interactable = true;
            ConfigureNavigation(detailButtons);
            Focus(detailButtons[0]);
        }

        string InviteCode()
        {
            var session = RoomSession.Current;
            if (!session.IsActive) return "";
            var value = session.JoinCode?.Trim() ?? "";
            if (JoinCodeParser.Classify(value, out var relayCode) == JoinCodeKind.RelayCode) return relayCode;
            var separator = value.LastIndexOf(':');
            return separator > 0 && System.Net.IPAddress.TryParse(value[..separator], out _) &&
                   ushort.TryParse(value[(separator + 1)..], out var port) && port > 0 ? value : "";
        }

        void ShowInvite()
        {
            var code = InviteCode();
            ShowDetail("invite", "친구 초대",
                code.Length > 0 ? $"친구에게 초대 코드 또는 LAN 주소를 알려주세요.\n\n{code}" : "현재 공유할 수 있는 초대 정보가 없습니다.",
                "코드 / 주소 복사");
            // Overrides the enable done in ShowDetail. Navigation is rebuilt again so it skips a
            // disabled copy button, and focus moves to Back when there is nothing to copy.
            detailButtons[0].interactable = code.Length > 0;
            ConfigureNavigation(detailButtons);
            if (code.Length == 0) Focus(detailButtons[1]);
        }

        void Ask(bool quit)
        {
            ShowDetail(quit ? "quit" : "leave", quit ? "게임 종료" : "메인 메뉴",
                quit ? "방을 떠나 게임을 종료할까요?" : "현재 방을 떠나\n메인 메뉴로 돌아갈까요?", "확인");
        }

        void DetailAction()
        {
            switch (page)
            {
                case "invite":
                    // The code is read again at click time because the session may have ended
                    // since the page opened; if it is empty, the page is redrawn with the copy
                    // button disabled.
                    var code = InviteCode();
                    if (code.Length > 0)
                    {
                        GUIUtility.systemCopyBuffer = code;
                        notice.text = "초대 정보를 복사했습니다.";
                    }
                    else ShowInvite();
                    break;
                case "leave":
                    // The notebook closes only if ReturnToStartScreen reports success; otherwise
                    // it stays open and shows a retry notice.
                    if (JourneyExit.ReturnToStartScreen()) Close();
                    else notice.text = "화면 전환을 준비 중입니다. 잠시 후 다시 시도해 주세요.";
                    break;
                case "quit":
                    // Close runs before Quit so the input suspension and cursor visibility are
                    // released first.
                    Close();
                    JourneyExit.Quit();
                    break;
            }
        }
    }
}
