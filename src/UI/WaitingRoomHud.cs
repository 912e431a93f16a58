/*
 * Runs the waiting-room HUD. It finds a WaitingRoomContext, or falls back to RoomSession.Current,
 * follows that session's roster, and repaints the invite code, the ready and start buttons, the
 * character hint and the nickname field from that state. Awake wires the button listeners once and
 * OnDestroy removes them. OnEnable and OnDisable bind and release the input actions, the cursor
 * claim and the context and roster events. Update re-checks the binding every frame, so a session
 * that appears later, or a new client id or join code, rebinds and triggers a full Refresh. The
 * ready, start and character-step handlers re-evaluate Actions() before acting, so a stale
 * interactable flag cannot send a request the current state forbids.
 */
using System;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.WaitingRoom;
using RoomPhase = CallaDex.Network.RoomPhase;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class WaitingRoomHud : MonoBehaviour
    {
        /// <summary>
        /// Holds one text cell per relay-code character. When a LAN address is shown, slot 0 is
        /// restyled to hold the whole address and the other slots are hidden. These cells are only
        /// hidden when the paper layout supplies fullInviteCode.
        /// </summary>
        [SerializeField] private TMP_Text[] inviteCodeCharacters;
        [SerializeField] private Button copyButton;
        [SerializeField] private TMP_Text copyFeedbackText;
        /// <summary>
        /// Sets how long the copy confirmation stays up, measured against unscaled time. The Min
        /// attribute keeps the inspector value at 0.2 seconds or more.
        /// </summary>
        [SerializeField, Min(0.2f)] private float copyFeedbackSeconds = 1.2f;
        [SerializeField] private Button readyButton;
        [SerializeField] private TMP_Text readyButtonLabel;
        [SerializeField] private GameObject readyCheckmark;
        [SerializeField] private Button startJourneyButton;
        [SerializeField] private TMP_Text startJourneyButtonLabel;
        /// <summary>
        /// Only the action map and name of these references are used, to look up the matching
        /// presentation action on the resolved InputManager. The referenced action itself is never
        /// subscribed.
        /// </summary>
        [SerializeField] private InputActionReference previousCharacterAction;
        [SerializeField] private InputActionReference nextCharacterAction;
        [SerializeField] private Button leaveButton;
        [SerializeField] private Button settingsButton;
        [SerializeField] private GameObject leaveDialog;
        [SerializeField] private Button leaveConfirmButton;
        [SerializeField] private Button leaveCancelButton;
        /// <summary>
        /// If left unassigned, this is taken from the same object or added in Awake, so the Render
        /// call in RefreshRoleAction has a target after Awake.
        /// </summary>
        [SerializeField] private WaitingRoomCharacterHint characterHint;

        public const string StartJourneyLabel = "행차 시작";
        public const string StartingLabel = "시작 중...";

        /// <summary>
        /// Preferred source of the session. When no WaitingRoomContext exists, BindIfNeeded uses
        /// RoomSession.Current instead.
        /// </summary>
        private WaitingRoomContext context;
        private IRoomSession session;
        private IRoomRoster roster;
        /// <summary>
        /// The fields below keep the original anchors, alignment, wrapping and auto-size settings
        /// of slot 0. They are captured once so RestoreInviteCodeLayout can undo
        /// ApplyLanAddressLayout.
        /// </summary>
        private TMP_Text copyButtonLabel;
        private RectTransform inviteCodeLineRect;
        private Vector2 inviteCodeLineAnchorMin;
        private Vector2 inviteCodeLineAnchorMax;
        private TextAlignmentOptions inviteCodeLineAlignment;
        private TextWrappingModes inviteCodeLineWrappingMode;
        private float inviteCodeLineFontSizeMin;
        private bool inviteCodeLineAutoSizing;
        private bool inviteCodeLayoutCached;
        /// <summary>
        /// True while slot 0 carries the LAN layout. It makes both applying and restoring no-ops
        /// when repeated.
        /// </summary>
        private bool isLanAddressDisplayed;
        private InputAction previousAction;
        private InputAction nextAction;
        /// <summary>
        /// These arrow-key actions are created and disposed by this component, unlike
        /// previousAction and nextAction, which come from the InputManager.
        /// </summary>
        private InputAction previousKeyboardAction;
        private InputAction nextKeyboardAction;
        private InputManager boundInput;
        /// <summary>
        /// Holds the unscaled time at which Update hides the copy feedback.
        /// </summary>
        private float copyFeedbackUntil;
        private readonly CharacterHintProgress progress = new CharacterHintProgress();
        /// <summary>
        /// Last client id and join code seen by BindIfNeeded. A change in either forces a rebind
        /// even when the roster object stays the same.
        /// </summary>
        private ulong boundClientId;
        private string boundRoomCode;
        private TMP_Text fullInviteCode;
        private HostModeIconGraphic inviteModeIcon;
        private TMP_InputField nicknameInput;
        /// <summary>
        /// Last server-echoed name written to preferences, so the preference is written only when
        /// the echoed name differs.
        /// </summary>
        private string confirmedNickname;
        private readonly SoloGuideDeparture soloGuide = new SoloGuideDeparture();

        /// <summary>
        /// Counts as open while the leave dialog is active or the solo bot guide is showing. This
        /// feeds the action state, disables nickname editing and stops OpenSettings.
        /// </summary>
        private bool ModalOpen => (leaveDialog != null && leaveDialog.activeSelf) || SoloBotGuideView.IsOpen;

        /// <summary>
        /// Counts as starting once the game has started or the phase is Departing or Stage. For
        /// example, phase WaitingRoom with gameStarted true already counts as starting.
        /// </summary>
        public static bool IsStarting(RoomPhase phase, bool gameStarted) => gameStarted || phase == RoomPhase.Departing || phase == RoomPhase.Stage;

        private void Awake()
        {
            // The paper layout returns the full-code text and the nickname field. A non-null
            // fullInviteCode sends UpdateInviteCode down its single-text branch instead of the
            // per-character slots.
            fullInviteCode = WaitingRoomPaperLayout.Apply(transform, out nicknameInput);
            if (!DemoBuild.Enabled)
            {
                EndlessModeButton.Attach(transform);
                FriendlyFireOptionView.Attach(transform);
            }
            inviteModeIcon = copyButton != null ? copyButton.GetComponentInChildren<HostModeIconGraphic>() : null;
            if (nicknameInput != null)
            {
                // Selecting the field blocks gameplay input so typing does not also drive
                // gameplay. SubmitNickname lifts the block when editing ends.
                nicknameInput.onSelect.AddListener(_ => InputManager.SetGameplayBlocked(this, true));
                nicknameInput.onEndEdit.AddListener(SubmitNickname);
            }

            if (characterHint == null)
            {
                characterHint = GetComponent<WaitingRoomCharacterHint>();
            }
            if (characterHint == null)
            {
                characterHint = gameObject.AddComponent<WaitingRoomCharacterHint>();
            }
            characterHint.Bind(this);
            // Searches with includeInactive so the label is found even when the button starts
            // hidden.
            copyButtonLabel = copyButton != null ? copyButton.GetComponentInChildren<TMP_Text>(true) : null;
            // Captures slot 0's layout before any LAN address can restyle it.
            CacheInviteCodeLayout();
            copyButton?.onClick.AddListener(CopyInviteCode);
            readyButton?.onClick.AddListener(ToggleReady);
            startJourneyButton?.onClick.AddListener(StartJourney);
            leaveButton?.onClick.AddListener(ToggleLeaveDialog);
            settingsButton?.onClick.AddListener(OpenSettings);
            leaveConfirmButton?.onClick.AddListener(ConfirmLeave);
            leaveCancelButton?.onClick.AddListener(CloseLeaveDialog);
        }

        private void OnEnable()
        {
            // Cursor visibility is claimed with this component as owner and released again in
            // OnDisable.
            CursorPolicy.SetCursorVisible(this, true);
            if (leaveDialog != null)
            {
                leaveDialog.SetActive(false);
                // Adds the gate only when missing, so repeated enables do not stack duplicate
                // components.
                if (leaveDialog.GetComponent<GameplayMenuGate>() == null)
                {
                    leaveDialog.AddComponent<GameplayMenuGate>();
                }
            }
            if (copyFeedbackText != null)
            {
                copyFeedbackText.gameObject.SetActive(false);
            }
            // BindIfNeeded refreshes only on a change, and OnDisable leaves boundClientId and
            // boundRoomCode set. The trailing Refresh therefore repaints even when the binding
            // matches what it was before the disable.
            BindKeyboardCharacterInput();
            BindCharacterInput();
            BindIfNeeded();
            Refresh();
        }

        private void OnDisable()
        {
            // Releases any gameplay block this component placed through the nickname field.
            InputManager.SetGameplayBlocked(this, false);
            if (leaveDialog != null)
            {
                leaveDialog.SetActive(false);
            }
            CursorPolicy.SetCursorVisible(this, false);
            ReleaseCharacterInput();
            ReleaseKeyboardCharacterInput();
            // A pending solo guide is closed in its view before the departure state is cancelled.
            if (soloGuide.IsPending)
            {
                SoloBotGuideView.CancelOpen();
            }
            soloGuide.Cancel();
            // Unsubscribes before the references are nulled. Progress is reset so a later bind
            // starts character-change tracking fresh.
            if (context != null) context.OnCancelRequested -= HandleCancel;
            if (roster != null) roster.OnChanged -= Refresh;
            context = null; roster = null; session = null;
            progress.Reset();
        }

        private void OnDestroy()
        {
            // Removes the listeners added in Awake. The buttons stay wired across disable and
            // enable cycles.
            copyButton?.onClick.RemoveListener(CopyInviteCode);
            readyButton?.onClick.RemoveListener(ToggleReady);
            startJourneyButton?.onClick.RemoveListener(StartJourney);
            leaveButton?.onClick.RemoveListener(ToggleLeaveDialog);
            settingsButton?.onClick.RemoveListener(OpenSettings);
            leaveConfirmButton?.onClick.RemoveListener(ConfirmLeave);
            leaveCancelButton?.onClick.RemoveListener(CloseLeaveDialog);
        }

        private void Update()
        {
            // Runs every frame so an InputManager or session that appears later gets picked up.
            // Both calls return early when already bound and unchanged.
            BindCharacterInput();
            BindIfNeeded();
            // A pending solo departure that can no longer continue is dropped, and its guide view
            // is closed.
            if (soloGuide.IsPending && !soloGuide.CanContinue)
            {
                SoloBotGuideView.CancelOpen();
                soloGuide.Cancel();
            }
            // Buttons are repainted every frame because phase, server state and modal state can
            // change without a roster OnChanged event.
            RefreshRoleAction(session?.LocalClientId ?? 0);
            UpdateInviteCode();
            UpdateNickname();
            // Unscaled time so the countdown keeps running while paused.
            if (copyFeedbackText != null && Time.unscaledTime >= copyFeedbackUntil)
            {
                copyFeedbackText.gameObject.SetActive(false);
            }
        }

        private void BindIfNeeded()
        {
            if (context == null)
            {
                // Once found, the context stays cached and subscribed until OnDisable clears it.
                context = FindAnyObjectByType<WaitingRoomContext>();
                if (context != null) context.OnCancelRequested += HandleCancel;
            }

            // Either source must yield a session, because nextSession is read below without a null
            // check.
            IRoomSession nextSession = context != null ? context.Session : RoomSession.Current;
            // The roster is used only when the session is active and reports it ready; otherwise
            // it is null.
            IRoomRoster nextRoster = nextSession.IsActive && nextSession.IsRosterReady ? nextSession.Roster : null;
            // Rebinds when the roster instance, the local client id or the join code differs. For
            // example, a new join code on the same roster object still resets progress and
            // refreshes.
            bool changed = !ReferenceEquals(roster, nextRoster) || boundClientId != nextSession.LocalClientId
                || boundRoomCode != nextSession.JoinCode;
            // The session reference is updated even when nothing else changed, so later reads of
            // Phase and Mode use the newest object.
            session = nextSession;
            if (!changed) return;
            boundClientId = nextSession.LocalClientId;
            boundRoomCode = nextSession.JoinCode;

            if (roster != null) roster.OnChanged -= Refresh;
            roster = nextRoster;
            // Resets progress so a character seen under a previous roster or client is not counted
            // as a change.
            progress.Reset();
            if (roster != null) roster.OnChanged += Refresh;
            Refresh();
        }

        private void BindCharacterInput()
        {
            // Counts as bound once at least one presentation action was found. If both lookups
            // failed, resolution is retried on the next call.
            if (boundInput != null && (previousAction != null
                || nextAction != null)) return;

            ReleaseCharacterInput();
            boundInput = InputManager.Resolve(null);
            // With no InputManager yet, nothing is bound and the next Update tries again.
            if (boundInput == null) return;

            previousAction = ResolveCharacterAction(previousCharacterAction);
            nextAction = ResolveCharacterAction(nextCharacterAction);
            if (previousAction != null) previousAction.performed += Previous;
            if (nextAction != null) nextAction.performed += Next;
        }

        /// <summary>
        /// Maps a serialized reference to the InputManager's own action through a "map/name" path.
        /// For example, action Next in map UI becomes "UI/Next". Returns null for a missing
        /// reference or an action without a map.
        /// </summary>
        private InputAction ResolveCharacterAction(InputActionReference reference)
        {
            InputAction source = reference != null ? reference.action : null;
            if (source?.actionMap == null) return null;
            return boundInput.FindPresentationAction(
                source.actionMap.name + "/" + source.name);
        }

        private void ReleaseCharacterInput()
        {
            if (previousAction != null) previousAction.performed -= Previous;
            if (nextAction != null) nextAction.performed -= Next;
            previousAction = nextAction = null;
            // Clearing boundInput makes the next BindCharacterInput resolve everything again.
            boundInput = null;
        }

        private void ReleaseKeyboardCharacterInput()
        {
            if (previousKeyboardAction != null)
            {
                previousKeyboardAction.performed -= KeyboardPrevious;
                // These actions were created in BindKeyboardCharacterInput, so this component
                // disposes them.
                previousKeyboardAction.Dispose();
            }
            if (nextKeyboardAction != null)
            {
                nextKeyboardAction.performed -= KeyboardNext;
                nextKeyboardAction.Dispose();
            }
            previousKeyboardAction = nextKeyboardAction = null;
        }

        // One policy for enabling, pressing, and repainting the role action.
        private WaitingRoomActionState Actions()
        {
            // Only collects raw flags. The show and can decisions are read from
            // WaitingRoomActionState, so the buttons, click handlers and character hint all use
            // the same answer.
            bool hasLocal = TryGetLocal(out PlayerLobbyState local);
            bool sessionActive = session != null && session.IsActive;
            bool waiting = session?.Phase == RoomPhase.WaitingRoom;
            // Already leaving: clicks must not cancel the hand-over.
            bool starting = session != null && IsStarting(session.Phase, session.GameStarted);
            bool host = local.IsHost;
            bool ready = local.IsReady;
            bool allGuests = session != null && session.Roster.AllGuestsReady();
            bool modalOpen = ModalOpen;
            bool isChallenge = session != null && session.Mode == RunMode.Challenge;
            INetworkAuthority server = NetworkAuthority.Dedicated;
            // True only when a dedicated authority exists and reports its session active.
            bool serverAlive = server is not null && server.IsSessionActive;
            return new WaitingRoomActionState(sessionActive, hasLocal, waiting, starting, host, ready,
                allGuests, modalOpen, isChallenge, serverAlive);
        }

        private void Refresh()
        {
            // Observing the local character lets progress report whether the player changed
            // character since the last reset.
            if (TryGetLocal(out PlayerLobbyState local)) progress.Observe(local.Character);
            UpdateInviteCode();
            RefreshRoleAction(session?.LocalClientId ?? 0);
        }

        private void RefreshRoleAction(ulong localClientId)
        {
            WaitingRoomActionState actions = Actions();
            // Labels switch to StartingLabel once the room is starting, whether or not the buttons
            // are shown.
            bool starting = session != null && IsStarting(session.Phase, session.GameStarted);

            if (readyButton != null)
            {
                readyButton.gameObject.SetActive(actions.ShowReady);
                readyButton.interactable = actions.CanReady;
            }
            if (readyButtonLabel != null)
            {
                // Unless the room is starting, the label picks one of two ready strings from the
                // local ready flag.
                readyButtonLabel.text = starting ? StartingLabel : actions.Ready ? "준비 !" : "준비 ?";
            }
            if (readyCheckmark != null)
            {
                readyCheckmark.SetActive(actions.ShowReady && actions.Ready);
            }
            if (startJourneyButton != null)
            {
                startJourneyButton.gameObject.SetActive(actions.ShowStart);
                startJourneyButton.interactable = actions.CanStart;
            }
            // When no label was assigned, it is looked up once and cached.
            if (startJourneyButtonLabel == null && startJourneyButton != null)
            {
                startJourneyButtonLabel = startJourneyButton.GetComponentInChildren<TMP_Text>(true);
            }
            if (startJourneyButtonLabel != null)
            {
                startJourneyButtonLabel.text = starting ? StartingLabel : StartJourneyLabel;
            }

            bool hasLocal = TryGetLocal(out PlayerLobbyState local);
            // Passes -1 as the character when there is no local roster entry.
            characterHint?.Render(actions, hasLocal ? local.Character : -1, progress.HasChangedCharacter);
        }

        private bool TryGetLocal(out PlayerLobbyState local)
        {
            // local is set first so callers get the default value on every false return.
            local = default;
            // Short-circuits before touching Roster unless the session is active and its roster is
            // ready.
            return session != null && session.IsActive && session.IsRosterReady
                && session.Roster.TryGet(session.LocalClientId, out local);
        }

        private void ToggleReady()
        {
            if (Actions().CanReady && TryGetLocal(out PlayerLobbyState local))
            {
                // Sends the opposite of the roster's current ready flag, so the server-side state
                // decides what the toggle means.
                session.Roster.RequestReady(!local.IsReady);
            }
        }

        private void StartJourney()
        {
            if (!Actions().CanStart) return;
            // soloGuide.Request gets the session and SoloBotGuideView.Hidden. Only when it returns
            // true is the guide view shown, with soloGuide.Continue and Cancel as its callbacks.
            if (soloGuide.Request(session, SoloBotGuideView.Hidden))
            {
                SoloBotGuideView.Show(true, soloGuide.Continue, soloGuide.Cancel);
            }
        }

        public void ChangeCharacter(int direction)
        {
            // Ignored while gameplay input is blocked or a text field has focus, so arrow keys
            // used in the nickname field do not switch characters. Any non-zero direction is
            // clamped to one step: -3 becomes -1.
            if (!Actions().CanSelect || InputManager.GameplayBlocked || InputManager.TextInputFocused
                || direction == 0) return;
            session.Roster.RequestCharacterStep(direction < 0 ? -1 : 1);
        }

        private void Previous(InputAction.CallbackContext context)
        {
            // Keyboard presses are skipped here so that a keyboard press is handled only by the
            // arrow-key actions, not twice.
            if (context.control?.device is not Keyboard) ChangeCharacter(-1);
        }

        private void Next(InputAction.CallbackContext context)
        {
            if (context.control?.device is not Keyboard) ChangeCharacter(1);
        }

        private void BindKeyboardCharacterInput()
        {
            // Creates the actions once. OnDisable disposes and nulls them, so the next enable
            // builds fresh ones.
            if (previousKeyboardAction != null) return;
            previousKeyboardAction = new InputAction("Previous character", InputActionType.Button,
                "<Keyboard>/leftArrow");
            nextKeyboardAction = new InputAction("Next character", InputActionType.Button,
                "<Keyboard>/rightArrow");
            previousKeyboardAction.performed += KeyboardPrevious;
            nextKeyboardAction.performed += KeyboardNext;
            previousKeyboardAction.Enable();
            nextKeyboardAction.Enable();
        }

        private void KeyboardPrevious(InputAction.CallbackContext context) => ChangeCharacter(-1);
        private void KeyboardNext(InputAction.CallbackContext context) => ChangeCharacter(1);

        private void UpdateInviteCode()
        {
            // An inactive session or a null join code becomes the empty string, which IsLanAddress
            // rejects.
            string code = session != null && session.IsActive ? session.JoinCode ?? string.Empty : string.Empty;
            bool relayCode = JoinCodeParser.Classify(code, out string normalized) == JoinCodeKind.RelayCode;
            // Anything with a colon that is not a relay code counts as a LAN address, such as a
            // host:port string.
            bool lanCode = !relayCode && IsLanAddress(code);
            // The icon is marked dirty only when its Online flag actually changes, not every
            // frame.
            if (inviteModeIcon != null && inviteModeIcon.Online != session is DedicatedRoomSession)
            {
                inviteModeIcon.Online = session is DedicatedRoomSession;
                inviteModeIcon.SetVerticesDirty();
            }
            if (fullInviteCode != null)
            {
                // Relay codes show normalized with spacing 8, LAN addresses show trimmed with no
                // spacing, and anything else shows a dash.
                fullInviteCode.text = relayCode ? normalized : lanCode ? code.Trim() : "—";
                fullInviteCode.characterSpacing = relayCode ? 8 : 0;
                if (inviteCodeCharacters != null)
                {
                    // The per-character slots are hidden whenever the single full-code text is in
                    // use.
                    foreach (TMP_Text stale in inviteCodeCharacters)
                    {
                        if (stale != null) stale.gameObject.SetActive(false);
                    }
                }
            }
            else if (inviteCodeCharacters != null && inviteCodeCharacters.Length > 0 && lanCode)
            {
                // Slot 0 is widened to hold the whole address, and the other slots are hidden.
                ApplyLanAddressLayout();
                TMP_Text addressText = inviteCodeCharacters[0];
                if (addressText != null)
                {
                    addressText.text = code.Trim();
                    addressText.gameObject.SetActive(true);
                }
                for (int index = 1; index < inviteCodeCharacters.Length; index++)
                {
                    if (inviteCodeCharacters[index] != null) inviteCodeCharacters[index].gameObject.SetActive(false);
                }
            }
            else if (inviteCodeCharacters != null)
            {
                // Undoes any LAN restyling before the slots go back to one character each.
                RestoreInviteCodeLayout();
                for (int index = 0; index < inviteCodeCharacters.Length; index++)
                {
                    TMP_Text character = inviteCodeCharacters[index];
                    if (character == null) continue;
                    character.gameObject.SetActive(relayCode);
                    // Slots past the end of the normalized code show a dash. For example, a
                    // 6-character code in 8 slots leaves the last two as dashes.
                    if (relayCode) character.text = index < normalized.Length ? normalized[index].ToString() : "–";
                }
            }

            if (copyButton != null)
            {
                // The copy button is shown only when CopyInviteCode would have something to copy.
                bool hasCopyableCode = relayCode || lanCode;
                copyButton.gameObject.SetActive(hasCopyableCode);
                copyButton.interactable = hasCopyableCode;
            }
            if (copyButtonLabel != null) copyButtonLabel.text = lanCode ? "LAN 주소 복사" : "코드 복사";
            // Stale copy feedback is hidden once there is nothing to copy.
            if (!relayCode && !lanCode && copyFeedbackText != null) copyFeedbackText.gameObject.SetActive(false);
        }

        private void UpdateNickname()
        {
            if (nicknameInput == null) return;
            // Editing is allowed only before the local player is ready, during the WaitingRoom
            // phase, before the game starts, and with no modal open.
            bool editable = TryGetLocal(out PlayerLobbyState local)
                && !local.IsReady && session.Phase == RoomPhase.WaitingRoom && !session.GameStarted
                && !ModalOpen;
            nicknameInput.interactable = editable;
            // Never overwrites a focused field, so the server name cannot clobber an edit in
            // progress.
            if (!editable || nicknameInput.isFocused) return;
            string current = local.DisplayName.ToString();
            // The field mirrors the roster's display name, so a rejected request reverts to the
            // accepted value.
            nicknameInput.SetTextWithoutNotify(current);
            // Remember a deliberate edit so the next multiplayer entry opens
            // with the player's chosen nickname instead of the platform name.
            // The server echo (not the local keystroke) proves acceptance, so
            // a rejected value never becomes the remembered default.
            if (confirmedNickname != current)
            {
                confirmedNickname = current;
                RuntimePreferences.SetString("journey.nickname", current);
            }
        }

        private void SubmitNickname(string value)
        {
            // Lifts the gameplay block set on select first, even when the submission is then
            // refused.
            InputManager.SetGameplayBlocked(this, false);
            if (nicknameInput == null || nicknameInput.wasCanceled
                || !TryGetLocal(out PlayerLobbyState local) || local.IsReady
                || session.Phase != RoomPhase.WaitingRoom || session.GameStarted || ModalOpen) return;
            // Sends nothing when the normalized name is empty or equals the current name.
            string displayName = LobbyRoster.NormalizeDisplayName(value);
            if (displayName.Length > 0 && displayName != local.DisplayName.ToString()) session.Roster.RequestDisplayName(displayName);
        }

        private void CacheInviteCodeLayout()
        {
            // Needs slot 0 to exist. Otherwise the layout stays uncached and ApplyLanAddressLayout
            // does nothing.
            if (inviteCodeCharacters == null || inviteCodeCharacters.Length == 0 || inviteCodeCharacters[0] == null) return;
            TMP_Text lineText = inviteCodeCharacters[0];
            inviteCodeLineRect = lineText.rectTransform;
            inviteCodeLineAnchorMin = inviteCodeLineRect.anchorMin;
            inviteCodeLineAnchorMax = inviteCodeLineRect.anchorMax;
            inviteCodeLineAlignment = lineText.alignment;
            inviteCodeLineWrappingMode = lineText.textWrappingMode;
            inviteCodeLineFontSizeMin = lineText.fontSizeMin;
            inviteCodeLineAutoSizing = lineText.enableAutoSizing;
            inviteCodeLayoutCached = true;
        }

        private void ApplyLanAddressLayout()
        {
            if (!inviteCodeLayoutCached) CacheInviteCodeLayout();
            // Applying again while already applied is a no-op, so the stored originals keep their
            // pre-LAN values.
            if (!inviteCodeLayoutCached || isLanAddressDisplayed) return;
            // Horizontal anchors move to 35% and 80% of the parent, while the vertical anchors
            // keep their cached values.
            inviteCodeLineRect.anchorMin = new Vector2(0.35f, inviteCodeLineAnchorMin.y);
            inviteCodeLineRect.anchorMax = new Vector2(0.8f, inviteCodeLineAnchorMax.y);
            TMP_Text addressText = inviteCodeCharacters[0];
            addressText.alignment = TextAlignmentOptions.Center;
            addressText.textWrappingMode = TextWrappingModes.NoWrap;
            addressText.enableAutoSizing = true;
            // Auto-sizing may shrink the address to 14, or to the original minimum when that is
            // smaller.
            addressText.fontSizeMin = Mathf.Min(inviteCodeLineFontSizeMin, 14f);
            isLanAddressDisplayed = true;
        }

        private void RestoreInviteCodeLayout()
        {
            // Only undoes a layout that ApplyLanAddressLayout applied.
            if (!inviteCodeLayoutCached || !isLanAddressDisplayed) return;
            inviteCodeLineRect.anchorMin = inviteCodeLineAnchorMin;
            inviteCodeLineRect.anchorMax = inviteCodeLineAnchorMax;
            TMP_Text addressText = inviteCodeCharacters[0];
            addressText.alignment = inviteCodeLineAlignment;
            addressText.textWrappingMode = inviteCodeLineWrappingMode;
            addressText.fontSizeMin = inviteCodeLineFontSizeMin;
            addressText.enableAutoSizing = inviteCodeLineAutoSizing;
            isLanAddressDisplayed = false;
        }

        private void CopyInviteCode()
        {
            // Re-reads the join code at click time instead of relying on what is on screen.
            if (session == null || !session.IsActive) return;
            string code = session.JoinCode ?? string.Empty;
            bool relayCode = JoinCodeParser.Classify(code, out string normalized) == JoinCodeKind.RelayCode;
            if (!relayCode && !IsLanAddress(code)) return;
            // Copies the normalized relay code or the trimmed address, the same text
            // UpdateInviteCode shows.
            GUIUtility.systemCopyBuffer = relayCode ? normalized : code.Trim();
            if (copyFeedbackText != null)
            {
                copyFeedbackText.text = relayCode ? "코드를 복사했습니다" : "주소를 복사했습니다";
                copyFeedbackText.gameObject.SetActive(true);
            }
            // Update hides the feedback once unscaled time reaches this mark.
            copyFeedbackUntil = Time.unscaledTime + copyFeedbackSeconds;
        }

        /// <summary>
        /// A colon is the only LAN test. Null, empty and whitespace-only strings are rejected.
        /// </summary>
        private static bool IsLanAddress(string value) => !string.IsNullOrWhiteSpace(value) && value.Contains(":");

        private void HandleCancel()
        {
            // Cancel closes the top layer first: the solo guide, then the leave dialog, and only
            // then opens settings.
            if (SoloBotGuideView.IsOpen)
            {
                SoloBotGuideView.CancelOpen();
                soloGuide.Cancel();
            }
            else if (leaveDialog != null && leaveDialog.activeSelf) CloseLeaveDialog();
            else OpenSettings();
        }

        /// <summary>
        /// Settings never open over the leave dialog or the solo guide.
        /// </summary>
        private void OpenSettings() { if (!ModalOpen) SettingsMenu.Show(); }

        private void ToggleLeaveDialog()
        {
            // While the solo guide is open, the leave button dismisses the guide instead of
            // toggling the dialog.
            if (SoloBotGuideView.IsOpen)
            {
                SoloBotGuideView.CancelOpen();
                soloGuide.Cancel();
                return;
            }
            if (leaveDialog == null) return;
            leaveDialog.SetActive(!leaveDialog.activeSelf);
            // Repaints at once because ModalOpen feeds the action state.
            Refresh();
        }

        private void CloseLeaveDialog()
        {
            if (leaveDialog != null) leaveDialog.SetActive(false);
            Refresh();
        }

        private void ConfirmLeave()
        {
            // Closes the dialog before leaving. Without a context, confirming only closes the
            // dialog.
            CloseLeaveDialog();
            if (context != null) context.LeaveRoom();
        }
    }
}
