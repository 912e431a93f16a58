/*
 * Drives a world-space name tag that floats over a lobby player or a fixed anchor. It shows the
 * seat holder's name, ready colour, host crown and microphone and speaking state, and offers
 * nickname editing for the local player and a kick button for the host. In managed mode (a seat or
 * character is set) it subscribes to the active session's roster, and it re-checks that binding
 * and the followed player transform every 0.2 s of unscaled time. Roster and voice events update
 * the plate between those checks. Unmanaged instances follow their anchor and fade with distance.
 * Each LateUpdate positions the plate, turns it to the main camera and scales it so its height
 * stays a fixed fraction of the screen. While an edit is open, gameplay input stays blocked with
 * this component as owner.
 */
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// The high execution order makes this LateUpdate run after components with a lower order, so
    /// the actor's pose it reads is already final for the frame.
    /// </summary>
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(1100)]
    public sealed class WorldNameplate : MonoBehaviour
    {
        public static readonly Color ReadyColor = new Color(0.20f, 0.42f, 0.16f);
        /// <summary>
        /// Below a 16:9 aspect the screen fraction shrinks in proportion; at 4:3, 1.333 / 1.778 =
        /// 0.75, so 0.05 becomes 0.0375. The width cap is 1.15 times the captured minimum width,
        /// for example 420 becomes 483.
        /// </summary>
        private const float ReferenceAspect = 16f / 9f, MaxWidthScale = 1.15f;
        [SerializeField] private CanvasGroup group;
        [SerializeField] private RectTransform plate;
        [SerializeField] private TMP_Text label;
        /// <summary>
        /// A value of -1 means no seat; the plate then matches roster entries by character, but
        /// only if characterConfigured is set.
        /// </summary>
        [SerializeField] private int playerSeat = -1;
        [SerializeField] private CharacterId character;
        [SerializeField] private bool characterConfigured;
        [SerializeField] private Transform anchor;
        /// <summary>
        /// The sum of these two is the fixed height above the actor root. The head height alone is
        /// the fallback top of the body when no renderer bounds can be measured.
        /// </summary>
        [SerializeField] private float playerHeadHeight = 1.3f, playerClearance = 0.20f;
        [SerializeField, Min(0f)] private float clearance;
        [SerializeField, Min(1f)] private float visibleDistance = 12f;
        /// <summary>
        /// Unmanaged alpha is (visibleDistance - distance) / fadeMargin, clamped. With 12 and 2 the
        /// plate is fully opaque up to 10 units, half visible at 11 and hidden from 12.
        /// </summary>
        [SerializeField, Min(0.1f)] private float fadeMargin = 2f;
        [Tooltip("처음 배치한 이름표 높이를 화면 높이에 대한 비율로 고정한다. 거리와 해상도가 달라도 같은 크기로 읽힌다. 대기실 좌석 간격 때문에 이름표 가로가 화면 높이의 약 1/4을 넘으면 옆 이름표와 겹친다."), SerializeField, Range(0.02f, 0.2f)] private float screenHeight = 0.05f;
        [SerializeField] private bool microphoneUiEnabled = true;
        [SerializeField] private GameObject microphoneOn;
        [SerializeField] private GameObject microphoneOff;
        [SerializeField] private GameObject speakingBorder;
        [SerializeField] private Button microphoneButton;
        [SerializeField] private Button editButton;
        [SerializeField] private Button kickButton;
        [SerializeField] private TMP_InputField nicknameInput;
        private IRoomRoster roster;
        private Transform actor;
        /// <summary>
        /// Client id of the last matched roster entry. Voice events and the actor search are
        /// filtered by it.
        /// </summary>
        private ulong trackedClientId;
        /// <summary>
        /// Captured in Awake after BuildPaperPresentation has resized the plate. It is the floor
        /// for width fitting and the reference height for screen scaling.
        /// </summary>
        private Vector2 minimumSize;
        private float nextRefresh;
        private bool occupied, isHost, managed, local, microphoneEnabled, canEdit, canKick, editing;
        private string displayName = string.Empty;
        private Image hostCrown;
        private MicrophoneStatusGraphic microphoneIcon;
        private Renderer[] actorRenderers;
        /// <summary>
        /// Cache key for actorRenderers, so the renderer list is gathered again only when the
        /// followed actor changes.
        /// </summary>
        private Transform measuredActor;

        private void Awake()
        {
            // Styling runs first so that minimumSize records the restyled plate size and not the
            // prefab size.
            BuildPaperPresentation();
            if (plate != null) minimumSize = plate.rect.size;
            if (microphoneButton != null) microphoneButton.onClick.AddListener(ToggleMicrophone);
            if (editButton != null) editButton.onClick.AddListener(BeginNicknameEdit);
            if (kickButton != null) kickButton.onClick.AddListener(RequestKick);
            if (nicknameInput != null)
            {
                nicknameInput.richText = false;
                // Rich text is off so that tags typed into a nickname show literally instead of
                // being rendered.
                nicknameInput.onEndEdit.AddListener(SubmitNickname);
            }
        }

        private void OnEnable()
        {
            // The crown may not exist yet, because Awake skips all building when plate or label is
            // missing.
            if (hostCrown == null && label != null) BuildHostCrown();
            managed = playerSeat >= 0 || characterConfigured;
            if (label != null) label.richText = false;
            editing = false;
            PlayerVoiceActivity.Changed += HandleVoiceActivityChanged;
            // A zero deadline forces a roster and actor poll on the first LateUpdate after
            // enabling.
            nextRefresh = 0f;
            RefreshBinding();
        }

        private void OnDisable()
        {
            // FinishNicknameEdit cannot run once the plate is disabled, so the gameplay block is
            // released here or it would stay held.
            if (editing)
            {
                editing = false;
                InputManager.SetGameplayBlocked(this, false);
            }

            PlayerVoiceActivity.Changed -= HandleVoiceActivityChanged;
            if (microphoneIcon != null) microphoneIcon.SetSpeaking(false);
            // Clearing roster matters too. Otherwise the reference check in RefreshBinding would
            // see no change on the next enable and never resubscribe.
            if (roster != null) roster.OnChanged -= RefreshFromRoster;
            roster = null;
            actor = null;
            occupied = false;
        }

        public void SetText(string value)
        {
            if (label != null) label.text = value ?? string.Empty;
        }

        public void ConfigureAnchor(Transform value, float offset)
        {
            anchor = value;
            clearance = offset;
        }

        /// <summary>
        /// Refreshes at once against whatever roster is bound; if none is bound yet, the plate
        /// shows as empty until a poll binds one.
        /// </summary>
        public void ConfigureSeat(int seat)
        {
            playerSeat = seat;
            managed = true;
            RefreshFromRoster();
        }

        /// <summary>
        /// Takes effect on the next roster refresh, and only while playerSeat is negative.
        /// </summary>
        public void ConfigureCharacter(CharacterId value)
        {
            character = value;
            characterConfigured = true;
            managed = true;
        }

        private void RefreshBinding()
        {
            IRoomSession session = RoomSession.Current;
            // No roster is bound until the session is active and its roster is ready. Until then
            // the refresh below leaves a managed plate empty and transparent.
            IRoomRoster desired = session.IsActive && session.IsRosterReady ? session.Roster : null;
            // Subscriptions change only when the roster instance changes, so repeated polls never
            // add the handler twice.
            if (!ReferenceEquals(desired, roster))
            {
                if (roster != null) roster.OnChanged -= RefreshFromRoster;
                roster = desired;
                if (roster != null) roster.OnChanged += RefreshFromRoster;
            }

            RefreshFromRoster();
        }

        private void RefreshFromRoster()
        {
            if (!managed)
            {
                RefreshControls();
                return;
            }

            // Every flag is reset on each pass, so a seat that has just emptied clears all of its
            // state.
            occupied = isHost = local = microphoneEnabled = canEdit = canKick = false;
            if (roster != null)
            {
                IRoomSession session = RoomSession.Current;
                foreach (PlayerLobbyState entry in roster.Entries())
                {
                    // Matches by seat when one is set, otherwise by character id compared as an
                    // int. The break below means the first matching entry wins.
                    if (playerSeat >= 0 ? entry.Seat != playerSeat : entry.Character != (int)character) continue;
                    occupied = true;
                    isHost = entry.IsHost;
                    // Another client now holds this seat, so the old transform is dropped and
                    // ResolveActor looks up the new player.
                    if (trackedClientId != entry.ClientId) actor = null;
                    trackedClientId = entry.ClientId;
                    displayName = entry.DisplayName.ToString();
                    local = entry.ClientId == session.LocalClientId;
                    microphoneEnabled = entry.IsMicrophoneEnabled;
                    bool waiting = session.Phase == RoomPhase.WaitingRoom && !session.GameStarted;
                    // Editing is allowed only for the local player, in the waiting room before the
                    // game starts, and while that player is not ready.
                    canEdit = local && waiting && !entry.IsReady;
                    // Kicking needs the local client's own roster entry to be the host, and the
                    // target must be someone else.
                    canKick = !local && waiting && roster.TryGet(session.LocalClientId, out PlayerLobbyState self) && self.IsHost;
                    SetText(displayName);
                    if (label != null) label.color = entry.IsReady ? ReadyColor : WaitingRoomPaperLayout.Ink;
                    break;
                }
            }

            if (!occupied)
            {
                actor = null;
                SetText(string.Empty);
            }

            if (group != null) group.alpha = occupied ? 1f : 0f;
            // Closes an open editor when permission is lost, for example when the local player
            // becomes ready.
            if (editing && !canEdit) FinishNicknameEdit();
            RefreshControls();
            RefreshWidth();
        }

        private void RefreshControls()
        {
            // Do not depend on implicit visibility propagation from root.group. All managed children stay explicitly closed when no roster seat is occupied.
            bool visibleSeat = occupied && microphoneUiEnabled;
            SetActive(microphoneButton, visibleSeat);
            // The button is shown to everyone but can be pressed only on the local player's own
            // plate.
            if (microphoneButton != null) microphoneButton.interactable = visibleSeat && local;
            SetActive(microphoneOn, visibleSeat && microphoneEnabled);
            SetActive(microphoneOff, visibleSeat && !microphoneEnabled);
            if (microphoneIcon != null)
            {
                microphoneIcon.SetMuted(!microphoneEnabled);
                microphoneIcon.color = Color.white;
                microphoneIcon.SetSpeaking(ShowsSpeaking(PlayerVoiceActivity.IsSpeaking(trackedClientId)));
            }
            SetActive(speakingBorder, false);
            RefreshHostCrown();
            SetActive(editButton, canEdit && !editing);
            SetActive(kickButton, canKick);
            SetActive(nicknameInput, editing);
            // The input field occupies the same rect as the label, so the label is hidden while it
            // is shown.
            if (label != null) label.enabled = !editing;
            // && binds tighter than ||, so this reads (visibleSeat && local) || canEdit ||
            // canKick.
            bool interactive = visibleSeat && local || canEdit || canKick;
            if (group != null)
            {
                group.blocksRaycasts = interactive;
                group.interactable = interactive;
            }
        }

        /// <summary>
        /// Restyles the prefab in place. Each named child is reused if it exists and created only
        /// when missing. The on/off microphone objects are hidden and their references nulled, so
        /// the later SetActive calls on them do nothing and the status graphic alone shows
        /// microphone state.
        /// </summary>
        private void BuildPaperPresentation()
        {
            if (plate == null || label == null) return;
            plate.sizeDelta = new Vector2(420f, 118f);
            if (transform.Find("Background") is RectTransform background) WaitingRoomPaperLayout.NameplatePaper(background);
            WaitingRoomPaperLayout.Place(label.transform, new Vector2(0.30f, 0.18f), new Vector2(0.94f, 0.82f));
            JourneyTypography.SingleLine(label, 40f, FontWeight.Medium, true);
            label.alignment = TextAlignmentOptions.Center;
            label.color = WaitingRoomPaperLayout.Ink;
            BuildHostCrown();
            SetActive(microphoneOn, false);
            SetActive(microphoneOff, false);
            microphoneOn = microphoneOff = null;
            SetActive(speakingBorder, false);
            RectTransform divider = transform.Find("Microphone divider") as RectTransform ?? JourneyUi.Rect(transform, "Microphone divider", new Vector2(0.27f, 0.25f), new Vector2(0.27f, 0.73f));
            divider.sizeDelta = new Vector2(2f, 0f);
            JourneyTheme.Divider(divider);
            if (microphoneButton != null)
            {
                RectTransform rect = (RectTransform)microphoneButton.transform;
                rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
                rect.sizeDelta = new Vector2(74f, 74f);
                rect.anchoredPosition = new Vector2(63f, -2f);
                microphoneButton.transition = Selectable.Transition.None;
                microphoneButton.targetGraphic.color = Color.clear;
                microphoneButton.targetGraphic.canvasRenderer.SetColor(Color.white);
                foreach (TMP_Text text in microphoneButton.GetComponentsInChildren<TMP_Text>(true)) text.gameObject.SetActive(false);
                // The icon is stretched over the whole button with zero-to-one anchors.
                RectTransform iconRect = microphoneButton.transform.Find("Microphone status") as RectTransform ?? JourneyUi.Rect(microphoneButton.transform, "Microphone status", Vector2.zero, Vector2.one);
                microphoneIcon = iconRect.TryGetComponent(out MicrophoneStatusGraphic existingIcon) ? existingIcon : iconRect.gameObject.AddComponent<MicrophoneStatusGraphic>();
                microphoneIcon.color = Color.white;
                microphoneIcon.raycastTarget = false;
            }
            if (editButton != null)
            {
                // The edit button covers the label area with transparent graphics, so clicking the
                // name itself opens editing.
                WaitingRoomPaperLayout.Place(editButton.transform, new Vector2(0.30f, 0.18f), new Vector2(0.94f, 0.82f));
                editButton.targetGraphic.color = Color.clear;
                foreach (Image image in editButton.GetComponentsInChildren<Image>(true)) if (image.transform != editButton.transform) image.gameObject.SetActive(false);
                foreach (TMP_Text text in editButton.GetComponentsInChildren<TMP_Text>(true)) text.gameObject.SetActive(false);
            }
            if (kickButton != null)
            {
                // Negative y anchors put the kick button below the plate, at its right end.
                WaitingRoomPaperLayout.Place(kickButton.transform, new Vector2(0.71f, -0.31f), new Vector2(0.98f, -0.02f));
                kickButton.targetGraphic = WaitingRoomPaperLayout.PlainPaper((RectTransform)kickButton.transform, false);
                TMP_Text buttonText = kickButton.GetComponentInChildren<TMP_Text>();
                if (buttonText != null) buttonText.color = WaitingRoomPaperLayout.Ink;
                foreach (Image image in kickButton.GetComponentsInChildren<Image>(true)) if (image.transform != kickButton.transform) image.color = WaitingRoomPaperLayout.Ink;
            }
            if (nicknameInput != null)
            {
                WaitingRoomPaperLayout.Place(nicknameInput.transform, new Vector2(0.30f, 0.18f), new Vector2(0.94f, 0.82f));
                WaitingRoomPaperLayout.StyleInput(nicknameInput);
            }
        }

        private void BuildHostCrown()
        {
            // Anchored at the label's left edge (x 0.30), with a 24-unit offset.
            RectTransform rect = transform.Find("Host crown") as RectTransform ?? JourneyUi.Rect(transform, "Host crown", new Vector2(0.30f, 0.5f), new Vector2(0.30f, 0.5f));
            rect.sizeDelta = new Vector2(46f, 28f);
            rect.anchoredPosition = new Vector2(24f, 0f);
            hostCrown = rect.TryGetComponent(out Image existingCrown) ? existingCrown : rect.gameObject.AddComponent<Image>();
            hostCrown.sprite = WaitingRoomPaperLayout.HostCrown();
            hostCrown.color = Color.white;
            hostCrown.preserveAspect = true;
            hostCrown.raycastTarget = false;
            hostCrown.gameObject.SetActive(false);
        }

        private void RefreshHostCrown()
        {
            if (hostCrown == null || label == null) return;
            bool visible = occupied && isHost;
            SetActive(hostCrown, visible);
            Vector2 offsets = label.rectTransform.offsetMin;
            // When the crown shows, the label's left inset becomes 58 and the text is
            // left-aligned. The input field copies the inset so that text does not shift when
            // editing starts.
            offsets.x = visible ? 58f : 0f;
            label.rectTransform.offsetMin = offsets;
            label.alignment = visible ? TextAlignmentOptions.Left : TextAlignmentOptions.Center;
            if (nicknameInput != null)
            {
                RectTransform inputRect = (RectTransform)nicknameInput.transform;
                Vector2 inputOffsets = inputRect.offsetMin;
                inputOffsets.x = offsets.x;
                inputRect.offsetMin = inputOffsets;
            }
        }

        private bool ShowsSpeaking(bool speaking)
        {
            // Speaking is shown only on an occupied seat with the microphone UI on and the
            // microphone enabled; a muted player never shows as speaking.
            return speaking && occupied && microphoneUiEnabled && microphoneEnabled;
        }

        private void HandleVoiceActivityChanged(ulong clientId, bool speaking)
        {
            if (occupied && clientId == trackedClientId && microphoneIcon != null)
                microphoneIcon.SetSpeaking(ShowsSpeaking(speaking));
        }

        private void RefreshWidth()
        {
            if (plate == null || label == null) return;
            // Uses the preferred size of the current text. During editing the typed text is also
            // measured, so the plate grows while the user types.
            Vector2 size = label.GetPreferredValues(label.text);
            if (editing && nicknameInput != null && nicknameInput.textComponent != null)
                size = Vector2.Max(size, nicknameInput.textComponent.GetPreferredValues(nicknameInput.textComponent.text));
            // With a 420 minimum the width is capped at 483. If no minimum was captured, there is
            // no cap.
            NameplateWidth.Fit(plate, label.rectTransform, size, minimumSize, minimumSize.x > 0f ? minimumSize.x * MaxWidthScale : float.PositiveInfinity);
        }

        /// <summary>
        /// During an active dedicated session it searches DedicatedPlayerIdentity objects by
        /// ClientId and returns without falling back. Otherwise it takes the spawned
        /// LocalPlayerAuthority owned by the tracked client. Both paths scan the whole scene, which
        /// is why this runs only on the 0.2 s poll.
        /// </summary>
        private void ResolveActor()
        {
            if (!managed || !occupied) return;
            actor = null;
            INetworkAuthority authority = NetworkAuthority.Dedicated;
            if (authority != null && authority.IsSessionActive)
            {
                var dedicatedPlayers = FindObjectsByType<Player.DedicatedPlayerIdentity>(FindObjectsSortMode.None);
                foreach (var player in dedicatedPlayers)
                {
                    if (player.ClientId != trackedClientId) continue;
                    actor = player.transform;
                    return;
                }

                return;
            }

            var localPlayers = FindObjectsByType<Player.LocalPlayerAuthority>(FindObjectsSortMode.None);
            foreach (var player in localPlayers)
            {
                if (!player.IsSpawned || player.OwnerClientId != trackedClientId) continue;
                actor = player.transform;
                return;
            }
        }

        private void LateUpdate()
        {
            if (Time.unscaledTime >= nextRefresh)
            {
                nextRefresh = Time.unscaledTime + 0.2f;
                RefreshBinding();
                ResolveActor();
            }
            // An empty managed seat is neither moved nor scaled; the roster refresh has already
            // made it transparent.
            if (managed && !occupied) return;
            Transform actorToFollow = managed ? actor : anchor;
            if (actorToFollow != null)
            {
                // Hidden while the followed object is inactive. The alpha comes back when the next
                // frame's branch below sets it again.
                if (!actorToFollow.gameObject.activeInHierarchy)
                {
                    if (group != null) group.alpha = 0f;
                    return;
                }
                // A provisional position. MatchScreenScale and the distance fade read it, and for
                // managed plates PositionAroundActor then replaces it.
                transform.position = actorToFollow.position + Vector3.up * (managed ? playerHeadHeight + playerClearance : clearance);
            }
            // Refreshed every frame while editing so that the width follows typing.
            if (editing) RefreshWidth();
            Camera camera = Camera.main;
            if (camera == null) return;
            // Copying the camera rotation keeps the plate parallel to the screen.
            transform.rotation = camera.transform.rotation;
            MatchScreenScale(camera);
            if (group != null) group.alpha = managed
                ? 1f
                : Mathf.Clamp01((visibleDistance - Vector3.Distance(transform.position, camera.transform.position)) / Mathf.Max(0.1f, fadeMargin));
            if (managed && actor != null) PositionAroundActor(camera);
        }

        /// <summary>
        /// Projects every renderer bound corner to the screen and takes the highest y in front of
        /// the near plane. It then places the plate centre above that point by half the plate's
        /// screen fraction plus a gap, at the root's screen x and depth.
        /// </summary>
        private void PositionAroundActor(Camera camera)
        {
            if (measuredActor != actor)
            {
                measuredActor = actor;
                actorRenderers = actor.GetComponentsInChildren<Renderer>();
            }
            Vector3 root = camera.WorldToScreenPoint(actor.position);
            // The actor root is behind the camera, so the plate is hidden rather than projected to
            // a mirrored point.
            if (root.z <= camera.nearClipPlane)
            {
                if (group != null) group.alpha = 0f;
                return;
            }

            float topY = float.NegativeInfinity;
            foreach (Renderer renderer in actorRenderers)
            {
                // Particle renderers, disabled renderers and inactive objects are skipped, so
                // effects do not push the plate upward.
                if (renderer == null || !renderer.enabled || renderer is ParticleSystemRenderer || !renderer.gameObject.activeInHierarchy) continue;
                Bounds bounds = renderer.bounds;
                // Bits 0, 1 and 2 of the index choose min or max on x, y and z. For example, 5
                // (binary 101) gives max x, min y and max z.
                for (int index = 0; index < 8; index++)
                {
                    Vector3 corner = new Vector3(
                        (index & 1) == 0 ? bounds.min.x : bounds.max.x,
                        (index & 2) == 0 ? bounds.min.y : bounds.max.y,
                        (index & 4) == 0 ? bounds.min.z : bounds.max.z);
                    Vector3 screen = camera.WorldToScreenPoint(corner);
                    if (screen.z > camera.nearClipPlane) topY = Mathf.Max(topY, screen.y);
                }
            }

            // If bounds are temporarily unavailable, preserve the previous fixed body estimate.
            if (float.IsInfinity(topY)) topY = camera.WorldToScreenPoint(actor.position + Vector3.up * playerHeadHeight).y;
            // With a 1080 px high 16:9 screen and 0.05, the centre sits at topY + 1080 × (0.025 +
            // 0.012) ≈ topY + 40 px.
            float screenHeightPixels = camera.pixelHeight;
            float aspectResponse = Mathf.Min(1f, camera.aspect / ReferenceAspect);
            float resolutionHeight = screenHeight * aspectResponse;
            const float gap = 0.012f;
            // Reusing root.z keeps the plate at the actor's depth, so it lines up with the scale
            // computed in MatchScreenScale.
            transform.position = camera.ScreenToWorldPoint(new Vector3(root.x, topY + screenHeightPixels * (resolutionHeight * 0.5f + gap), root.z));
        }

        private void MatchScreenScale(Camera camera)
        {
            // After styling this is 118; the rect height is used only if nothing was captured.
            float measuredHeight = minimumSize.y > 0f ? minimumSize.y : (transform as RectTransform)?.rect.height ?? 0f;
            // Depth along the view axis rather than straight distance, which matches how
            // perspective size falls off.
            float depth = Vector3.Dot(transform.position - camera.transform.position, camera.transform.forward);
            if (measuredHeight <= 0f || depth <= camera.nearClipPlane) return;
            // For example, a 60° FOV at depth 10 gives 2 × 10 × tan 30° ≈ 11.55 units. The scale
            // is then 11.55 × 0.05 / 118 ≈ 0.0049, so the plate spans about 0.58 units, which is
            // 5% of the view.
            float worldHeight = camera.orthographic
                ? 2f * camera.orthographicSize
                : 2f * depth * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspectResponse = Mathf.Min(1f, camera.aspect / ReferenceAspect);
            float resolutionHeight = screenHeight * aspectResponse;
            transform.localScale = Vector3.one * (worldHeight * resolutionHeight / measuredHeight);
        }

        private void ToggleMicrophone()
        {
            // Only sends a request. microphoneEnabled changes only when the roster reports the new
            // state.
            if (occupied && local && microphoneUiEnabled) roster?.RequestMicrophone(!microphoneEnabled);
        }

        private void RequestKick()
        {
            if (occupied && canKick) RoomSession.Current.RequestKick(trackedClientId);
        }

        private void BeginNicknameEdit()
        {
            if (!canEdit || editing || nicknameInput == null) return;
            editing = true;
            InputManager.SetGameplayBlocked(this, true);
            // Matching typography keeps the text size and style the same when the label is swapped
            // for the input field.
            NameplateWidth.MatchTypography(label, nicknameInput.textComponent);
            nicknameInput.text = displayName;
            RefreshControls();
            nicknameInput.Select();
            nicknameInput.ActivateInputField();
        }

        private void SubmitNickname(string value)
        {
            if (!editing) return;
            // A request is sent only if the edit was not cancelled, is still allowed, is non-empty
            // after normalizing and differs from the current name. The editor closes in every
            // case.
            string requested = LobbyRoster.NormalizeDisplayName(value);
            if (!nicknameInput.wasCanceled && canEdit && requested.Length > 0 && requested != displayName)
                roster?.RequestDisplayName(requested);
            FinishNicknameEdit();
        }

        private void FinishNicknameEdit()
        {
            if (!editing) return;
            editing = false;
            InputManager.SetGameplayBlocked(this, false);
            if (nicknameInput != null && nicknameInput.isFocused) nicknameInput.DeactivateInputField(false);
            RefreshControls();
            RefreshWidth();
        }

        /// <summary>
        /// Null-tolerant helpers that call SetActive only when the state actually differs.
        /// </summary>
        private static void SetActive(Component component, bool active)
        {
            if (component != null) SetActive(component.gameObject, active);
        }

        private static void SetActive(GameObject target, bool active)
        {
            if (target != null && target.activeSelf != active) target.SetActive(active);
        }

    }
}
