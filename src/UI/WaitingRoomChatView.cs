/*
 * Runs a waiting-room chat panel whose widgets are created in code the first time the component is
 * enabled. Each frame, Update polls RoomSession.Current and rebinds when the roster, join code or
 * local client id changes. Roster entries and incoming RoomChat.Received messages feed
 * WaitingRoomChatLog, and Render copies the log into a scroll view only when its Revision changes.
 * Enter, the field's submit and the send button all go through Send, which hands text to
 * RoomChatSender.TrySend with RoomChat.Send. IME composition state is tracked so that an Enter
 * pressed during composition is deferred rather than sent half-composed. While editing, gameplay
 * input is blocked through InputManager, and CloseInput releases it.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UI;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(-200)]
    public sealed class WaitingRoomChatView : MonoBehaviour
    {
        private TMP_InputField input;
        private GameObject surface, reopen;
        private TMP_Text history, status;
        private ScrollRect scroll;
        private Button send;
        /// <summary>
        /// Holds the chat lines and roster-derived lines; its Revision is what tells Render that
        /// the text must be redrawn.
        /// </summary>
        private readonly WaitingRoomChatLog log = new WaitingRoomChatLog();
        private readonly RoomChatSender sender = new RoomChatSender();
        private IRoomRoster roster;
        private IRoomSession boundSession;
        private Keyboard keyboard;
        private string roomCode;
        private ulong localId;
        private RoomPhase observedPhase;
        private bool editing;
        private bool refocus;
        private bool composing;
        /// <summary>
        /// Last value of JourneyInputComposition.HasComposition seen by ObserveComposition, kept so
        /// that only changes stamp compositionFrame.
        /// </summary>
        private bool tmpComposing;
        private bool hadSession;
        private bool collapsed;
        /// <summary>
        /// Frame on which editing began; Submit ignores that frame so the Enter that opened the
        /// field does not also send.
        /// </summary>
        private int openedFrame = -1;
        /// <summary>
        /// Last frame on which composition state changed; sends are refused on that frame because
        /// the committed text may not be in the field yet.
        /// </summary>
        private int compositionFrame = -1;
        /// <summary>
        /// Revision last copied into the history text; Render does nothing while it still matches
        /// the log.
        /// </summary>
        private int renderedRevision = -1;
        /// <summary>
        /// -1 means no deferred submit; otherwise this is the last frame on which a deferred Enter
        /// may still be sent.
        /// </summary>
        private int pendingSubmitUntilFrame = -1;
        /// <summary>
        /// Example: Submit on frame 100 while composing sets 103; if composition ends on 101, the
        /// send happens on 102 (first frame after compositionFrame); if it is still composing after
        /// 103, the request is dropped.
        /// </summary>
        private const int PendingSubmitFrames = 3;
        /// <summary>
        /// True if either the keyboard's IME event or the shared composition source reports an
        /// active composition.
        /// </summary>
        private bool IsComposing => composing || JourneyInputComposition.HasComposition;
        /// <summary>
        /// Typing and sending are allowed only in WaitingRoom with the roster ready; the Departing
        /// phase still shows the panel but read-only.
        /// </summary>
        private bool CanChat
        {
            get
            {
                var s = RoomSession.Current;
                return s.IsActive && !s.GameStarted && s.IsRosterReady && s.Phase == RoomPhase.WaitingRoom;
            }
        }

        /// <summary>
        /// Build returns early once widgets exist, so re-enabling does not duplicate the UI.
        /// </summary>
        private void OnEnable()
        {
            Build();
            RefreshVisibility();
            RoomChat.Received += Receive;
            BindKeyboard();
        }

        /// <summary>
        /// Unhooks every subscription taken in OnEnable and Update; CloseInput also releases the
        /// gameplay block.
        /// </summary>
        private void OnDisable()
        {
            RoomChat.Received -= Receive;
            UnbindSession();
            if (keyboard != null)
                keyboard.onIMECompositionChange -= CompositionChanged;
            keyboard = null;
            CloseInput();
        }

        /// <summary>
        /// Losing application focus closes the field and lifts the gameplay block.
        /// </summary>
        private void OnApplicationFocus(bool focused)
        {
            if (!focused)
                CloseInput();
        }

        /// <summary>
        /// Called every Update because Keyboard.current can change; the composition handler moves
        /// to the new device, and composing is reset because it described the old one.
        /// </summary>
        private void BindKeyboard()
        {
            var current = Keyboard.current;
            if (keyboard == current)
                return;
            if (keyboard != null)
                keyboard.onIMECompositionChange -= CompositionChanged;
            keyboard = current;
            if (keyboard != null)
                keyboard.onIMECompositionChange += CompositionChanged;
            composing = false;
        }

        private void CompositionChanged(IMECompositionString text)
        {
            // A non-empty composition string means the IME is still composing.
            composing = text.Count > 0;
            compositionFrame = Time.frameCount;
        }

        private void ObserveComposition()
        {
            var current = JourneyInputComposition.HasComposition;
            if (current != tmpComposing)
                compositionFrame = Time.frameCount;
            tmpComposing = current;
        }

        /// <summary>
        /// Order matters: visibility and device bindings are refreshed first, then session binding,
        /// then deferred submits, then keys, and Render last so it sees this frame's log changes.
        /// </summary>
        private void Update()
        {
            RefreshVisibility();
            BindKeyboard();
            ObserveComposition();
            var session = RoomSession.Current;
            if (!session.IsActive)
            {
                // hadSession makes the disconnect handling run once per session instead of every
                // frame.
                if (hadSession)
                    EndSession("방 연결이 종료되었습니다.");
            }
            else if (session.IsRosterReady)
            {
                // Any change of roster, join code or local id is treated as a new room: old
                // handlers are removed, and log, send throttle and typed text are wiped.
                if (roster != session.Roster || roomCode != session.JoinCode || localId != session.LocalClientId)
                {
                    UnbindSession();
                    log.Clear();
                    sender.Reset();
                    CloseInput();
                    input.text = string.Empty;
                    boundSession = session;
                    roster = session.Roster;
                    collapsed = false;
                    roomCode = session.JoinCode;
                    localId = session.LocalClientId;
                    hadSession = true;
                    // Handlers are attached to the stored roster and session so that UnbindSession
                    // later removes them from the same objects.
                    roster.OnChanged += ObserveRoster;
                    boundSession.OnEnded += EndSession;
                    ObserveRoster();
                }
                // A phase change alone may not raise roster OnChanged, so the phase is compared
                // each frame.
                if (observedPhase != session.Phase)
                    ObserveRoster();
            }

            input.interactable = CanChat;
            // Sends a deferred Enter once composition has ended and at least one frame has passed
            // since it changed.
            if (pendingSubmitUntilFrame >= 0 && !IsComposing && Time.frameCount > compositionFrame)
            {
                pendingSubmitUntilFrame = -1;
                if (editing)
                    Send();
            }
            else if (Time.frameCount > pendingSubmitUntilFrame)
            {
                pendingSubmitUntilFrame = -1;
            }

            send.interactable = CanChat && sender.CanSend(input.text, Time.unscaledTimeAsDouble) && !IsComposing;
            // Closes the field as soon as chat becomes unavailable, such as on entering Departing.
            if (!CanChat)
                CloseInput();

            // Esc closes the field only when no settings or help overlay is open and the cancel
            // press was not already consumed elsewhere.
            if (keyboard != null && editing && keyboard.escapeKey.wasPressedThisFrame
                && CursorPolicy.Focused && !CursorPolicy.CancelConsumed
                && !CursorPolicy.SettingsOpen && !CursorPolicy.HelpOpen)
            {
                CloseInput();
            }
            else if (keyboard != null && !editing && CanChat && !InputManager.GameplayBlocked
                && (keyboard.enterKey.wasPressedThisFrame || keyboard.numpadEnterKey.wasPressedThisFrame))
            {
                Expand();
                OpenInput();
            }
            Render();
        }

        /// <summary>
        /// Focus is applied here, after UI events, so that the field reactivated after a submit
        /// stays active.
        /// </summary>
        private void LateUpdate()
        {
            RefreshVisibility();
            if (refocus && editing && CanChat)
            {
                input.Select();
                input.ActivateInputField();
                refocus = false;
            }
            else if (editing && EventSystem.current != null)
            {
                var selected = EventSystem.current.currentSelectedGameObject;
                if (selected != input.gameObject && selected != send.gameObject)
                    CloseInput();
            }
        }

        /// <summary>
        /// Converts each roster entry into a log member, turning the display name into a string,
        /// and records the phase so Update can detect its next change.
        /// </summary>
        private void ObserveRoster()
        {
            if (roster == null || !RoomSession.Current.IsActive)
                return;
            var members = new List<WaitingRoomChatLog.Member>();
            foreach (var state in roster.Entries())
            {
                members.Add(new WaitingRoomChatLog.Member(
                    state.ClientId, state.DisplayName.ToString(), state.IsReady, state.IsHost));
            }
            observedPhase = RoomSession.Current.Phase;
            log.Observe(members, observedPhase);
        }

        private void UnbindSession()
        {
            if (roster != null)
                roster.OnChanged -= ObserveRoster;
            if (boundSession != null)
                boundSession.OnEnded -= EndSession;
            roster = null;
            boundSession = null;
        }

        /// <summary>
        /// Hides the panel and leaves the log holding a single system line; clearing hadSession
        /// stops Update from repeating this.
        /// </summary>
        private void EndSession(string reason)
        {
            UnbindSession();
            CloseInput();
            hadSession = false;
            surface.SetActive(false);
            input.text = string.Empty;
            sender.Reset();
            log.Clear();
            log.System("방 연결이 종료되었습니다.");
            Render();
        }

        /// <summary>
        /// openedFrame is set only on the transition into editing, so repeated calls from onSelect
        /// or Send do not move it.
        /// </summary>
        private void OpenInput()
        {
            if (!CanChat)
                return;
            if (!editing)
                openedFrame = Time.frameCount;
            editing = true;
            refocus = true;
            // The block is keyed by this component and released in CloseInput.
            InputManager.SetGameplayBlocked(this, true);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != input.gameObject)
                EventSystem.current.SetSelectedGameObject(input.gameObject);
            status.text = "Enter 전송 · Esc 닫기";
        }

        /// <summary>
        /// Resets every editing flag and any deferred submit; the null checks allow calls before
        /// Build has created the widgets.
        /// </summary>
        private void CloseInput()
        {
            editing = false;
            refocus = false;
            composing = false;
            pendingSubmitUntilFrame = -1;
            if (input != null)
            {
                input.DeactivateInputField(false);
                var eventSystem = EventSystem.current;
                // Clears selection only if it is on this panel, leaving other UI selections alone.
                if (eventSystem != null && (eventSystem.currentSelectedGameObject == input.gameObject
                    || eventSystem.currentSelectedGameObject == send.gameObject))
                {
                    eventSystem.SetSelectedGameObject(null);
                }
            }
            InputManager.SetGameplayBlocked(this, false);
            if (status != null)
                status.text = CanChat ? "Enter로 채팅 · 최대 120자" : "대기실에서 채팅할 수 있습니다";
        }

        /// <summary>
        /// refocus is set before the early returns so the field is reactivated in LateUpdate even
        /// when nothing is sent.
        /// </summary>
        private void Submit(string text)
        {
            if (!editing)
                return;
            refocus = true;
            if (Time.frameCount == openedFrame)
                return;
            ObserveComposition();
            // Composition still active or just changed: defer for PendingSubmitFrames frames
            // instead of sending now.
            if (IsComposing || Time.frameCount == compositionFrame)
            {
                pendingSubmitUntilFrame = Time.frameCount + PendingSubmitFrames;
                return;
            }
            Send();
        }

        /// <summary>
        /// Rechecked here because the send button and the deferred path reach Send without going
        /// through Submit.
        /// </summary>
        private void Send()
        {
            ObserveComposition();
            if (!CanChat || IsComposing || Time.frameCount == compositionFrame)
                return;
            // Keeps editing active after a button click, which would otherwise move selection off
            // the field.
            OpenInput();
            // On success the field is cleared; on refusal the text stays and a retry hint is shown
            // instead.
            if (sender.TrySend(input.text, Time.unscaledTimeAsDouble, RoomChat.Send))
            {
                input.text = string.Empty;
                return;
            }
            status.text = "내용을 확인하고 잠시 후 다시 전송해 주세요";
        }

        private void Receive(string name, string text)
        {
            // Messages arriving while chat is unavailable are discarded, not logged.
            if (!CanChat)
                return;
            log.Chat(name, text);
            Render();
        }

        /// <summary>
        /// The panel is visible in WaitingRoom or Departing; when collapsed, only the reopen handle
        /// shows.
        /// </summary>
        private void RefreshVisibility()
        {
            var session = RoomSession.Current;
            bool visible = session.IsActive && !session.GameStarted
                && (session.Phase == RoomPhase.WaitingRoom || session.Phase == RoomPhase.Departing);
            bool shown = visible && !collapsed;
            bool handleShown = visible && collapsed;
            if (reopen.activeSelf != handleShown)
                reopen.SetActive(handleShown);
            // Returns early when already matching, so input is closed and cleared only on the
            // transition to hidden.
            if (surface.activeSelf == shown)
                return;
            if (!shown)
            {
                CloseInput();
                input.text = string.Empty;
            }
            surface.SetActive(shown);
        }

        /// <summary>
        /// Collapsing ends editing before the surface is hidden.
        /// </summary>
        private void Collapse()
        {
            collapsed = true;
            CloseInput();
            RefreshVisibility();
        }

        private void Expand()
        {
            if (!collapsed)
                return;
            collapsed = false;
            RefreshVisibility();
        }

        /// <summary>
        /// The view sticks to the bottom if it was within 0.02 of the bottom or the text fit
        /// without scrolling; otherwise the user's scroll offset is restored.
        /// </summary>
        private void Render()
        {
            if (renderedRevision == log.Revision)
                return;
            bool atBottom = scroll.verticalNormalizedPosition <= 0.02f
                || history.preferredHeight <= scroll.viewport.rect.height;
            var position = scroll.content.anchoredPosition;
            history.text = log.Text;
            // Forces the size fitter to resize the content to the new text before the scroll
            // position is applied.
            Canvas.ForceUpdateCanvases();
            if (atBottom)
                scroll.verticalNormalizedPosition = 0f;
            else
                scroll.content.anchoredPosition = position;
            renderedRevision = log.Revision;
        }

        /// <summary>
        /// Anchors are fractions of the parent rect; the font is taken from any child TMP_Text,
        /// falling back to TMP's default.
        /// </summary>
        private void Build()
        {
            if (input != null)
                return;
            var source = GetComponentInChildren<TMP_Text>(true);
            var font = source != null ? source.font : TMP_Settings.defaultFontAsset;
            var root = Rect("RoomChat", transform, new Vector2(.015f, .025f), new Vector2(.325f, .35f), Vector2.zero, Vector2.zero);
            surface = root.gameObject;
            // Starts hidden; RefreshVisibility shows it once a session qualifies.
            surface.SetActive(false);
            WaitingRoomPaperLayout.Paper(root);

            var viewport = Rect("HistoryViewport", root,
                new Vector2(.095f, .43f), new Vector2(.90f, .78f), Vector2.zero, Vector2.zero);
            viewport.gameObject.AddComponent<Image>().color = Color.clear;
            viewport.gameObject.AddComponent<RectMask2D>();
            // Content is anchored and pivoted at the top so that as the size fitter grows it, the
            // text extends downward inside the masked viewport.
            var content = Rect("History", viewport, new Vector2(0, 1), Vector2.one, Vector2.zero, Vector2.zero);
            content.pivot = new Vector2(0, 1);
            history = content.gameObject.AddComponent<TextMeshProUGUI>();
            Style(history, font, 22);
            JourneyTypography.Paragraph(history, 22);
            history.alignment = TextAlignmentOptions.TopLeft;
            content.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            scroll = viewport.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = viewport;
            scroll.content = content;
            scroll.horizontal = false;
            scroll.movementType = ScrollRect.MovementType.Clamped;
            scroll.scrollSensitivity = 22f;

            status = Label("Status", root, "Enter로 채팅 · 최대 120자", font, 18, Vector2.zero, Vector2.zero, false);
            WaitingRoomPaperLayout.Place(status.transform, new Vector2(.095f, .115f), new Vector2(.90f, .20f));

            var field = Rect("ChatInput", root, new Vector2(.095f, .23f), new Vector2(.71f, .38f), Vector2.zero, Vector2.zero);
            field.gameObject.AddComponent<Image>().color = new Color32(8, 24, 32, 255);
            input = field.gameObject.AddComponent<TMP_InputField>();
            var area = Rect("TextArea", field, Vector2.zero, Vector2.one, new Vector2(8, 2), new Vector2(-8, -2));
            area.gameObject.AddComponent<RectMask2D>();
            var text = Label("Text", area, "", font, 22, Vector2.zero, Vector2.zero, true);
            text.color = new Color32(242, 235, 217, 255);
            var placeholder = Label("Placeholder", area, "메시지 입력…", font, 22, Vector2.zero, Vector2.zero, true);
            placeholder.color = new Color32(162, 187, 186, 255);
            input.textViewport = area;
            input.textComponent = text;
            input.placeholder = placeholder;
            WaitingRoomPaperLayout.StyleInput(input);
            // Rich text is off so typed tags appear literally, and the 120 limit matches the hint
            // shown in the status line.
            input.richText = false;
            input.characterLimit = 120;
            // Single-line mode makes Enter raise onSubmit instead of inserting a newline.
            input.lineType = TMP_InputField.LineType.SingleLine;
            // Text is kept when the field loses focus or Esc is pressed, so closing does not lose
            // a draft.
            input.resetOnDeActivation = false;
            input.restoreOriginalTextOnEscape = false;
            input.onFocusSelectAll = false;
            // Clicking into the field enters editing the same way Enter does.
            input.onSelect.AddListener(_ => OpenInput());
            input.onSubmit.AddListener(Submit);

            send = MakeButton("Send", root, "전송", font, new Vector2(352, 36), new Vector2(426, 70));
            WaitingRoomPaperLayout.Place(send.transform, new Vector2(.735f, .23f), new Vector2(.915f, .38f));
            send.targetGraphic = WaitingRoomPaperLayout.PlainPaper((RectTransform)send.transform, true);
            var sendLabel = send.GetComponentInChildren<TMP_Text>();
            sendLabel.color = WaitingRoomPaperLayout.Ink;
            JourneyTypography.SingleLine(sendLabel, 24, FontWeight.Medium);
            send.onClick.AddListener(Send);
            var close = MakeButton("CloseInput", root, "닫기", font,
                new Vector2(366, 221), new Vector2(426, 249));
            WaitingRoomPaperLayout.Place(close.transform, new Vector2(.76f, .80f), new Vector2(.915f, .91f));
            close.targetGraphic = WaitingRoomPaperLayout.PlainPaper((RectTransform)close.transform, false);
            close.GetComponentInChildren<TMP_Text>().color = WaitingRoomPaperLayout.Ink;
            close.onClick.AddListener(Collapse);
            // Parented to this object rather than the panel, so the reopen handle stays usable
            // while the panel is hidden.
            reopen = MakeButton("OpenChat", transform, "채팅", font,
                new Vector2(24, 24), new Vector2(104, 58)).gameObject;
            WaitingRoomPaperLayout.Place(reopen.transform, new Vector2(.020f, .030f), new Vector2(.105f, .090f));
            reopen.GetComponent<Button>().targetGraphic = WaitingRoomPaperLayout.Paper((RectTransform)reopen.transform, false);
            reopen.GetComponentInChildren<TMP_Text>().color = WaitingRoomPaperLayout.Ink;
            reopen.GetComponent<Button>().onClick.AddListener(Expand);
            reopen.SetActive(false);
        }

        /// <summary>
        /// Creates a UI object under parent with the given anchors and pixel offsets, keeping local
        /// layout rather than world position.
        /// </summary>
        private static RectTransform Rect(string name, Transform parent, Vector2 min, Vector2 max, Vector2 offsetMin, Vector2 offsetMax)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = min;
            rect.anchorMax = max;
            rect.offsetMin = offsetMin;
            rect.offsetMax = offsetMax;
            return rect;
        }

        /// <summary>
        /// Rich text and control-character parsing are off so received chat shows literally;
        /// raycasts are off so labels never block clicks.
        /// </summary>
        private static void Style(TMP_Text text, TMP_FontAsset font, float size)
        {
            JourneyTypography.Apply(text, size); text.richText = false; text.parseCtrlCharacters = false;
            text.color = WaitingRoomPaperLayout.Muted; text.raycastTarget = false;
        }

        /// <summary>
        /// With stretch the label fills its parent and min and max act as inset offsets; without
        /// it, zero anchors make min and max an absolute pixel rect.
        /// </summary>
        private static TMP_Text Label(string name, Transform parent, string value, TMP_FontAsset font, float size,
            Vector2 min, Vector2 max, bool stretch = false)
        {
            var text = Rect(name, parent, Vector2.zero, stretch ? Vector2.one : Vector2.zero, min, max)
                .gameObject.AddComponent<TextMeshProUGUI>();
            Style(text, font, size);
            text.text = value;
            text.alignment = TextAlignmentOptions.MidlineLeft;
            return text;
        }

        /// <summary>
        /// Navigation is disabled so arrow keys cannot move selection onto these buttons.
        /// </summary>
        private static Button MakeButton(string name, Transform parent, string value, TMP_FontAsset font, Vector2 min, Vector2 max)
        {
            var objectRect = Rect(name, parent, Vector2.zero, Vector2.zero, min, max);
            var image = objectRect.gameObject.AddComponent<Image>();
            image.color = new Color32(49, 80, 88, 255);
            var button = objectRect.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            button.navigation = new Navigation { mode = Navigation.Mode.None };
            var text = Label("Label", objectRect, value, font, 24, Vector2.zero, Vector2.zero, true);
            JourneyTypography.SingleLine(text, 24, FontWeight.Medium);
            text.alignment = TextAlignmentOptions.Center;
            return button;
        }
    }
}
