/*
 * Runs one persistent HUD that installs itself, lets the local player send team signals with a
 * press-and-release gesture, and shows teammates' signals, name tags, portraits, life and health.
 * Update follows input bindings, room and stage state to set visibility and drives the gesture
 * wheel, and OnSignal sends on release. Receive stores incoming messages per seat, and
 * RefreshRoster binds seats to room members or scene players every quarter second and on each
 * message. LateUpdate fills profile life and health from session and combat snapshots, and
 * PositionWorldMarkers projects name tags, head emojis and pings onto the canvas just before
 * canvases render.
 */
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Interaction;
using CallaDex.Player;
using CallaDex.Stage;
using TeamSignalMessage = CallaDex.Network.TeamSignalMessage;
using RoomPhase = CallaDex.Network.RoomPhase;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// A negative execution order runs this component's Update and LateUpdate ahead of
    /// default-order scripts in the same frame.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public sealed class TeamSignalHud : MonoBehaviour
    {
        /// <summary>
        /// The single live HUD. Install and Awake check it to keep one copy, and ResetInstance
        /// clears it at subsystem registration so a stale reference from a previous play session
        /// cannot stop Install.
        /// </summary>
        private static TeamSignalHud instance;

        /// <summary>
        /// Measured in world units and compared squared against the distance from the local player
        /// (or the camera) to a seat's occlusion point.
        /// </summary>
        public const float NameTagMaxDistance = 40f;
        /// <summary>
        /// Inset on each side of the name text; a 100-unit-wide name gives a 112-unit tag, clamped
        /// to 20..320.
        /// </summary>
        private const float NameTagPadding = 6f;
        private const float NameTagMaxWidth = 320f;
        private const float NameTagFontSize = 24f;
        private const float NameTagMaxFontSize = 40f;
        /// <summary>
        /// Scale is 4 divided by depth, clamped to 1..40/24; at depth 2 it is 2, capped to about
        /// 1.67, and at depth 8 it is 0.5, raised to 1, so tags only grow when close.
        /// </summary>
        private const float NameTagReferenceDepth = 4f;
        /// <summary>
        /// Minimum space kept between the top of a name tag and the bottom of the head emoji above
        /// it.
        /// </summary>
        private const float NameTagSignalGap = 8f;
        /// <summary>
        /// Indexed by seat, 0 to 3, to tint each profile.
        /// </summary>
        private static readonly Color[] SeatColors =
        {
            new Color32(94, 196, 230, 255), new Color32(242, 172, 86, 255),
            new Color32(166, 214, 113, 255), new Color32(211, 147, 221, 255)
        };

        /// <summary>
        /// Per-seat bundle of UI references, the currently bound scene player and the seat's signal
        /// state.
        /// </summary>
        private sealed class Slot
        {
            public PlayerProfileSlotView profile;
            public RectTransform head, ping, nameTag;
            public Image headIcon;
            public CanvasGroup headGroup, pingGroup;
            public TMP_Text pingName, playerName;
            /// <summary>
            /// actor, life and body are reset and rebound on every RefreshRoster, so they can be
            /// null between a member leaving and the next refresh.
            /// </summary>
            public Transform actor;
            public PlayerExecutionState life;
            public Renderer body;
            /// <summary>
            /// World position of the seat's most recent ping, drawn while the state reports the
            /// ping visible.
            /// </summary>
            public Vector3 pingPosition;
            /// <summary>
            /// Set by SetMember during the current refresh; a seat left unseen has its state
            /// removed and its profile hidden.
            /// </summary>
            public bool seen;
            public readonly TeamSignalSlotState state = new TeamSignalSlotState();
        }

        private TeamSignalHudView view;
        private TeamSignalAssets assets;
        private Canvas canvas;
        private RectTransform surface;
        /// <summary>
        /// Press and wheel state shared by OnSignal, Update and Cancel.
        /// </summary>
        private readonly SignalGesture gesture = new SignalGesture();
        /// <summary>
        /// Exactly four seats; Awake refuses a HUD prefab with any other slot count.
        /// </summary>
        private readonly Slot[] slots = new Slot[4];
        private readonly List<PlayerExecutionState> rosterPlayers = new List<PlayerExecutionState>();
        /// <summary>
        /// Reused hit buffer for occlusion rays; when it fills completely, BodyPointBlocked repeats
        /// the cast with RaycastAll so no hit is dropped.
        /// </summary>
        private readonly RaycastHit[] nameOcclusionHits = new RaycastHit[32];
        private readonly List<Renderer> nameOcclusionRenderers = new List<Renderer>();
        private InputManager input;
        private StageManager stage;
        /// <summary>
        /// Local player's transform, found lazily in Update and cleared on every scene load.
        /// </summary>
        private Transform local;
        /// <summary>
        /// hasAim and aim are captured when the signal is pressed, not on release.
        /// </summary>
        private bool visible, hasAim;
        private Vector3 aim;
        /// <summary>
        /// Real-time seconds of the next roster refresh; setting it to 0 forces a refresh on the
        /// next visible Update.
        /// </summary>
        private double nextRosterRefresh;
        /// <summary>
        /// Stage state seen on the previous Update, used to detect a return to Prepare.
        /// </summary>
        private StageStateType previousState;
        /// <summary>
        /// Last room join code seen; a change clears all views.
        /// </summary>
        private string roomCode;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetInstance() { instance = null; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // Skips creation when a HUD already exists, for example one placed in a scene.
            if (instance != null) return;
            GameObject host = new GameObject(nameof(TeamSignalHud));
            DontDestroyOnLoad(host);
            instance = host.AddComponent<TeamSignalHud>();
        }

        private void Awake()
        {
            // A component that has already built its view does nothing more.
            if (view != null) return;
            // A second copy removes its own object so only the registered instance subscribes to
            // events.
            if (instance != null && instance != this) { Destroy(gameObject); return; }
            instance = this;
            assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets");
            if (assets == null)
            {
                Debug.LogError("TeamSignalAssets is missing. Run Tools/UI/Build Team Signal Assets.");
                // Disabling the component leaves canvas null, which makes Update return at once.
                enabled = false; return;
            }
            if (assets.hudPrefab == null || assets.playerProfilesPrefab == null ||
                assets.hudPrefab.slots == null || assets.hudPrefab.slots.Length != 4)
            {
                Debug.LogError("TeamSignalAssets HUD/profile prefab references are missing.", this);
                enabled = false;
                return;
            }
            view = Instantiate(assets.hudPrefab, transform);
            view.name = assets.hudPrefab.name;
            canvas = view.canvas;
            surface = view.surface;
            InGameHudView.ConfigureScale(canvas.GetComponent<CanvasScaler>());
            // Hidden until Update decides the HUD should be visible.
            canvas.enabled = false;
            view.HideWheels();
            PlayerProfilesHudView profiles = Instantiate(assets.playerProfilesPrefab, surface);
            profiles.EnsureSlots();
            // HUD slot i and profile slot i are paired by index to form seat i.
            for (int i = 0; i < slots.Length; i++)
            {
                TeamSignalHudView.PlayerSlot slot = view.slots[i];
                slots[i] = new Slot
                {
                    profile = profiles.Slots[i],
                    head = slot.head,
                    ping = slot.ping,
                    headIcon = slot.headIcon,
                    headGroup = slot.headGroup,
                    pingGroup = slot.pingGroup,
                    pingName = slot.pingName
                };
                slots[i].profile.SetPresent(false);
                CreateNameTag(slots[i], i);
            }
            // Each subscription made here is removed in OnDestroy.
            SceneManager.sceneLoaded += SceneChanged;
            TeamSignal.Received += Receive;
            TeamSignal.Cleared += ClearViews;
            // willRenderCanvases fires after LateUpdate and before canvases draw, so markers use
            // the frame's final camera and player positions.
            Canvas.willRenderCanvases += PositionWorldMarkers;
        }

        private void OnDestroy()
        {
            // input is only set once Update has resolved an input manager.
            if (input != null)
            {
                input.OnSignalInput -= OnSignal;
                input.OnSignalCanceled -= Cancel;
            }
            SceneManager.sceneLoaded -= SceneChanged;
            TeamSignal.Received -= Receive;
            TeamSignal.Cleared -= ClearViews;
            Canvas.willRenderCanvases -= PositionWorldMarkers;
            // Only the registered instance cancels, so a duplicate destroyed in Awake does not
            // clear the shared TeamSignal.WheelOpen flag.
            if (instance == this) Cancel();
            if (instance == this) instance = null;
        }

        private void OnDisable()
        {
            // Duplicates and a component that failed setup have nothing of their own to clear
            // here.
            if (instance != this) return;
            ClearViews();
            visible = false;
            if (canvas != null) canvas.enabled = false;
        }

        /// <summary>
        /// Losing focus cancels the gesture so a key held while switching away does not leave the
        /// wheel open.
        /// </summary>
        private void OnApplicationFocus(bool focus) { if (!focus) Cancel(); }

        private void SceneChanged(Scene scene, LoadSceneMode mode)
        {
            // Clears cached scene references so Update finds the new scene's stage and local
            // player, and forces a roster refresh.
            local = null; stage = null; nextRosterRefresh = 0; visible = false;
            if (canvas != null) canvas.enabled = false;
            TeamSignal.Clear();
        }

        /// <summary>
        /// Called from many paths (focus loss, escape, input rebinding, unusable state) and may run
        /// when no gesture is active.
        /// </summary>
        private void Cancel()
        {
            gesture.Cancel();
            TeamSignal.WheelOpen = false;
            if (view != null) view.HideWheels();
        }

        private void ClearViews()
        {
            Cancel();
            foreach (Slot slot in slots)
            {
                // Awake can disable the component before filling slots, and OnDisable then reaches
                // this method with null slots.
                if (slot == null) continue;
                slot.state.Clear();
                slot.profile.SetEmoji(null);
                slot.profile.SetHealth(false);
                slot.head.gameObject.SetActive(false);
                slot.ping.gameObject.SetActive(false);
                slot.nameTag.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The gesture may start or continue only while the HUD is shown, a local player exists,
        /// and no modal input or solo guide is open.
        /// </summary>
        private bool CanUse =>
            isActiveAndEnabled && visible && local != null &&
            !InputManager.ModalInputBlocked && !SoloBotGuideView.IsOpen;

        private void Update()
        {
            // A null canvas means Awake failed or has not built the view yet.
            if (canvas == null) return;
            InputManager current = InputManager.Resolve();
            // Moves signal handlers to a newly resolved input manager and cancels any gesture
            // begun on the old one.
            if (input != current)
            {
                if (input != null)
                {
                    input.OnSignalInput -= OnSignal;
                    input.OnSignalCanceled -= Cancel;
                }
                input = current;
                if (input != null)
                {
                    input.OnSignalInput += OnSignal;
                    input.OnSignalCanceled += Cancel;
                }
                Cancel();
            }
            if (stage == null) stage = SceneObjects<StageManager>.FindAny();
            if (local == null) local = LocalPlayer.Find();
            IRoomSession room = RoomSession.Current;
            // Visible when a local player exists and either the room is in its Stage phase or,
            // with no active room, a stage manager exists; if there is a stage, its state must
            // also be Prepare or InProgress.
            bool nextVisible = local != null &&
                (room.IsActive ? room.Phase == RoomPhase.Stage : stage != null) &&
                (stage == null || stage.CurrentState == StageStateType.Prepare ||
                 stage.CurrentState == StageStateType.InProgress);
            // A different join code means a different room, so old signals and bindings are
            // dropped and the roster is refreshed at once.
            if (roomCode != room.JoinCode)
            {
                roomCode = room.JoinCode;
                ClearViews();
                nextRosterRefresh = 0;
            }
            // Views are cleared on every visibility change, and also when the stage drops back to
            // Prepare from another state.
            if (visible != nextVisible ||
                (stage != null && stage.CurrentState == StageStateType.Prepare &&
                 previousState != StageStateType.Prepare))
                ClearViews();
            if (stage != null) previousState = stage.CurrentState;
            visible = nextVisible;
            canvas.enabled = visible;
            // Runs after the visibility update so a gesture is cancelled the same frame the HUD
            // hides.
            if (!CanUse) Cancel();

            Keyboard keyboard = Keyboard.current;
            if (gesture.Pressed && (keyboard?.escapeKey.wasPressedThisFrame ?? false))
                Cancel();

            if (!visible) return;
            double now = Time.realtimeSinceStartupAsDouble;
            // Polls the roster every 0.25 real-time seconds rather than every frame.
            if (now >= nextRosterRefresh)
            {
                RefreshRoster();
                nextRosterRefresh = now + 0.25;
            }
            // The gesture advances with the raw mouse delta only while the signal is held, and the
            // wheel flag and drawing follow it each frame.
            if (!gesture.Pressed) return;
            gesture.Advance(now, Mouse.current?.delta.ReadValue() ?? Vector2.zero);
            TeamSignal.WheelOpen = gesture.Open;
            DrawWheel();
        }

        private void OnSignal(bool pressed)
        {
            // A press or release that arrives while the HUD is unusable only cancels.
            if (!CanUse) { Cancel(); return; }
            double now = Time.realtimeSinceStartupAsDouble;
            if (pressed)
            {
                // A repeated press while one is held is ignored.
                if (gesture.Pressed) return;
                IRoomSession room = RoomSession.Current;
                // With no active room, the count falls back to the scene's session players, or 1
                // when no session manager exists, so a lone player gets the solo gesture.
                int count = room.IsActive ? room.Roster.Count : (PlayerSessionManager.Resolve()?.Players.Count ?? 1);
                gesture.Solo = count <= 1;
                gesture.Begin(now);
                // The aim point is taken at press time from the screen centre.
                hasAim = CaptureAim(out aim);
                return;
            }
            // Release yields a signal kind index; a negative result means no signal was chosen.
            int deliberate = gesture.Release(now);
            TeamSignal.WheelOpen = false;
            view.HideWheels();
            // Kind 0 is the one sent at the aim point, so it is dropped when no aim was captured
            // at press; every other kind is sent at the local player's position.
            if (deliberate < 0 || (deliberate == 0 && !hasAim)) return;
            TeamSignal.Send((TeamSignalKind)deliberate,
                deliberate == 0 ? aim : local.position);
        }

        /// <summary>
        /// Casts 120 units from the viewport centre against every layer except Unity's built-in
        /// Ignore Raycast layer, ignoring triggers, and lets TeamSignalTargeting pick the point
        /// from all hits.
        /// </summary>
        private bool CaptureAim(out Vector3 point)
        {
            point = default;
            Camera camera = Camera.main;
            if (camera == null) return false;
            return TeamSignalTargeting.TrySelect(
                Physics.RaycastAll(camera.ViewportPointToRay(new Vector3(0.5f, 0.5f)), 120f, ~(1 << 2),
                    QueryTriggerInteraction.Ignore), local, out point);
        }

        private void Receive(TeamSignalMessage message)
        {
            // Messages are dropped while hidden or when their seat is outside 0..3.
            if (!visible || message.Seat < 0 || message.Seat >= slots.Length) return;
            // Refreshing first binds the seat to the current member before its state checks the
            // message's client id.
            RefreshRoster();
            Slot slot = slots[message.Seat];
            // The seat state may reject the message, in which case nothing is shown.
            if (!slot.state.Receive(message.ClientId, (int)message.Kind, Time.realtimeSinceStartupAsDouble)) return;
            if (message.Kind == TeamSignalKind.Ping)
            {
                // A ping only records its position; PositionWorldMarkers draws it while the state
                // reports it visible.
                slot.pingPosition = message.Position;
                return;
            }
            Sprite emoji = assets.Icon((int)message.Kind);
            slot.headIcon.sprite = emoji;
            slot.profile.SetEmoji(emoji);
        }

        /// <summary>
        /// Rebuilds seat bindings from scratch: every slot is unbound, then members are bound
        /// through SetMember, actors are attached, and seats not bound in this pass are removed.
        /// </summary>
        private void RefreshRoster()
        {
            if (view == null) return;
            SceneObjects<PlayerExecutionState>.CopyActiveTo(rosterPlayers);
            foreach (Slot slot in slots)
            {
                slot.seen = false; slot.actor = null; slot.life = null; slot.body = null;
            }

            IRoomSession room = RoomSession.Current;
            if (room.IsActive)
            {
                // In an active room the roster decides seats; microphone state is applied after
                // SetMember because SetMember resets it.
                foreach (PlayerLobbyState member in room.Roster.Entries())
                {
                    SetMember(member.Seat, member.ClientId, member.Character, member.DisplayName.ToString());
                    if (member.Seat >= 0 && member.Seat < slots.Length)
                        slots[member.Seat].profile.SetMicrophone(member.IsMicrophoneEnabled, PlayerVoiceActivity.IsSpeaking(member.ClientId));
                }
            }
            else
            {
                // Offline, each scene player takes the seat equal to its PlayerId, labelled with
                // the first literal when it is the local player and the second literal otherwise.
                foreach (PlayerExecutionState player in rosterPlayers)
                    SetMember(player.PlayerId, 0, 0, player.PlayerId == (local != null ? local.GetComponent<PlayerExecutionState>()?.PlayerId : -1) ? "나" : "동료");
                // A local player without a PlayerExecutionState still gets seat 0 when no scene
                // player claimed it.
                if (local != null && !slots[0].seen && local.GetComponent<PlayerExecutionState>() == null)
                    SetMember(0, 0, 0, "나");
            }
            foreach (PlayerExecutionState player in rosterPlayers)
            {
                // Scene players whose PlayerId is outside 0..3 have no seat.
                if (player.PlayerId < 0 || player.PlayerId >= 4) continue;
                if (room.IsActive)
                {
                    DedicatedPlayerIdentity identity = player.GetComponent<DedicatedPlayerIdentity>();
                    NetworkPlayer network = player.GetComponent<NetworkPlayer>();
                    // The player's client id comes from its dedicated identity, otherwise from the
                    // owner of a spawned network player; without either it cannot be matched.
                    ulong? actorClient = identity != null ? identity.ClientId
                        : network != null && network.IsSpawned ? network.OriginalOwnerClientId
                        : (ulong?)null;
                    // In a room, a scene player is attached only when its client id equals the
                    // seat's bound member, so an object left over from another member is never
                    // shown for this seat.
                    if (!actorClient.HasValue || actorClient.Value != slots[player.PlayerId].state.ClientId)
                        continue;
                }
                slots[player.PlayerId].actor = player.transform;
                slots[player.PlayerId].life = player;
                slots[player.PlayerId].body = player.GetComponent<PlayerLook>()?.BodyRenderer;
            }
            // Offline, seat 0 falls back to the local transform when no scene player was attached.
            if (!room.IsActive && slots[0].actor == null) slots[0].actor = local;
            // True when there is no stage, the stage's scene name does not parse to a scene id, or
            // the id is not Tutorial; profiles are shown only in that case.
            bool tutorial = stage == null ||
                !SceneFlowManager.TryParseSceneId(stage.gameObject.scene.name, out SceneId sceneId) ||
                sceneId != SceneId.Tutorial;
            foreach (Slot slot in slots)
            {
                if (!slot.seen) slot.state.Remove();
                slot.profile.SetPresent(slot.seen && tutorial);
            }
        }

        private void SetMember(int seat, ulong id, int character, string name)
        {
            if (seat < 0 || seat >= slots.Length) return;
            Slot slot = slots[seat];
            // A seat counts as changed when it was empty or is now bound to a different client id,
            // and then its emoji, health and name tag are reset.
            bool changed = !slot.state.Present || slot.state.ClientId != id;
            slot.state.Bind(id);
            slot.seen = true;
            if (changed)
            {
                slot.profile.SetEmoji(null);
                slot.profile.SetHealth(false);
                slot.nameTag.gameObject.SetActive(false);
            }
            // The name is sanitised and rich text is turned off, so markup in a display name is
            // shown as plain text.
            string sanitized = RoomChatRules.DisplayName(name);
            slot.pingName.text = sanitized;
            slot.pingName.richText = false;
            // Measuring text is skipped unless the seat changed or the name text differs.
            if (changed || slot.playerName.text != sanitized)
            {
                slot.playerName.text = sanitized;
                float textWidth = Mathf.Ceil(slot.playerName.GetPreferredValues(sanitized).x);
                slot.nameTag.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    Mathf.Clamp(textWidth + 2f * NameTagPadding, 20f, NameTagMaxWidth));
            }
            slot.profile.SetMember(sanitized, assets.ProfilePortrait(character),
                SeatColors[seat]);
            // Resets microphone state to unknown on every call; RefreshRoster sets it again
            // afterwards for room members.
            slot.profile.SetMicrophone(null, false);
        }

        private void LateUpdate()
        {
            if (!visible) return;
            double now = Time.realtimeSinceStartupAsDouble;
            PlayerSessionManager sessions = PlayerSessionManager.Resolve();
            IRoomSession room = RoomSession.Current;
            bool dedicatedLobby = room.IsActive;
            IAdvanceLink advance = AdvanceLink.Current;
            CombatState combat = CombatStateView.Latest;
            IStageNetworkState relay = StageReplication.Current;
            // Server time comes from stage replication when present, otherwise from the advance
            // authority, and may be null.
            double? serverNow = relay != null
                ? relay.ServerNow
                : advance.Authority?.Now;
            // Combat snapshots are used only when they belong to the run and attempt currently
            // active in the advance session.
            bool exactRun = combat != null &&
                           advance.Session.IsRunActive &&
                           combat.Context.RunId == advance.Session.RunId &&
                           combat.Context.AttemptId == advance.Session.AttemptId;
            foreach (Slot slot in slots)
            {
                // Profile emojis stay for 4 seconds, one longer than the head emoji above the
                // actor.
                slot.profile.SetEmoji(slot.state.EmojiVisible(now, 4d)
                    ? assets.Icon(slot.state.EmojiKind) : null);
                // In a room the player info is found by client id; offline it is found by the seat
                // number of the bound scene player.
                PlayerInfo info = dedicatedLobby
                    ? sessions?.FindByClientId(slot.state.ClientId)
                    : slot.life != null ? sessions?.FindBySeat(slot.life.PlayerId) : null;
                // Life comes from session info, then from the scene player, and is null when
                // neither is known.
                bool? life = info != null ? info.LifeState == PlayerLifeState.Executed
                    : slot.life != null ? slot.life.IsExecuted
                    : (bool?)null;
                slot.profile.SetLife(life);

                // This local bool shadows the field, so the local transform is reached through
                // this.local.
                bool local = slot.seen && (dedicatedLobby
                    ? slot.state.ClientId == room.LocalClientId
                    : slot.actor != null && slot.actor == this.local);
                // In a room the key is the client id, converted for the NGO link; offline only the
                // local seat gets a key, so other seats never read a combat snapshot.
                ulong combatKey = dedicatedLobby
                    ? advance is NgoAdvanceLink
                        ? AdvancePlayerId.FromNgo(slot.state.ClientId) : slot.state.ClientId
                    : local ? advance.LocalPlayerId : 0UL;
                if (slot.seen && combatKey != 0 && exactRun &&
                    CombatStateView.TryGetPlayer(combatKey, out PlayerCombat snapshot))
                {
                    // A seat is shown as dead when either the life state says executed or the
                    // snapshot's HP is 0 or less.
                    slot.profile.SetLife(life == true || snapshot.Hp <= 0f);
                    slot.profile.SetHealth(true, snapshot.Hp, snapshot.MaxHp,
                        serverNow is double at && double.IsFinite(at) && snapshot.ProtectedUntil > at);
                }
                else slot.profile.SetHealth(slot.seen);
            }
        }

        private void PositionWorldMarkers()
        {
            if (!visible || canvas == null || !canvas.enabled) return;
            Camera camera = Camera.main;
            // Distance limits are measured from the local player when known, otherwise from the
            // camera.
            Vector3 cameraPosition = local != null ? local.position
                : camera != null ? camera.transform.position : Vector3.zero;
            double now = Time.realtimeSinceStartupAsDouble;
            IRoomSession room = RoomSession.Current;
            foreach (Slot slot in slots)
            {
                bool localSlot = room.IsActive ? slot.state.ClientId == room.LocalClientId
                    : slot.actor != null && slot.actor == local;
                float emojiAge = (float)(now - slot.state.EmojiAt);
                float pingAge = (float)(now - slot.state.PingAt);
                bool dead = slot.life != null && slot.life.IsExecuted;
                bool hasBody = TryGetBodyPoints(slot, out Bounds body, out Vector3 torsoPoint,
                    out Vector3 headPoint);
                // An executed player is marked 0.3 above its body bounds, centred on them;
                // otherwise the actor's x and z are kept, with height from the body renderer's top
                // plus 0.3 or, without one, the actor's position plus 1.25 (0.8 when dead).
                Vector3 headWorld = slot.actor != null ? slot.actor.position : Vector3.zero;
                if (dead && (hasBody || slot.body != null))
                {
                    headWorld = body.center;
                    headWorld.y = body.max.y + 0.3f;
                }
                else
                {
                    headWorld.y = slot.body != null ? body.max.y + 0.3f
                        : headWorld.y + (dead ? 0.8f : 1.25f);
                }
                // A dead body's distance is measured from its bounds centre, since the actor
                // transform may not be where the body lies.
                Vector3 occlusionPoint = dead ? body.center
                    : slot.actor != null ? slot.actor.position : Vector3.zero;
                // Name tags are drawn only for bound, non-local seats with an actor within
                // NameTagMaxDistance.
                bool draw = camera != null && slot.seen && !localSlot && slot.actor != null &&
                    (occlusionPoint - cameraPosition).sqrMagnitude <=
                    NameTagMaxDistance * NameTagMaxDistance;
                if (draw)
                {
                    float depth = Vector3.Dot(camera.transform.forward,
                        headWorld - camera.transform.position);
                    float scale = camera.orthographic ? 1f
                        : Mathf.Clamp(NameTagReferenceDepth / Mathf.Max(depth, 0.01f), 1f,
                            NameTagMaxFontSize / NameTagFontSize);
                    slot.nameTag.localScale = Vector3.one * scale;
                    // A tag that projects off screen or whose torso and head points are both
                    // occluded is hidden.
                    draw = PlaceAt(slot.nameTag, camera, headWorld) &&
                           HasVisibleBody(slot, camera, torsoPoint, headPoint);
                }
                slot.nameTag.gameObject.SetActive(draw);
                // Head emojis last 3 seconds and need an actor even if the name tag is hidden.
                bool headVisible = camera != null && slot.state.EmojiVisible(now, 3d) &&
                    slot.actor != null;
                if (headVisible)
                {
                    headVisible = PlaceAt(slot.head, camera, headWorld);
                    // Lifts the emoji so its bottom sits NameTagSignalGap above the tag's top;
                    // with a tag at y 100, height 34, scale 1 and emoji bottom 130, it moves up by
                    // 134 + 8 - 130 = 12.
                    if (headVisible && draw)
                    {
                        float scaleY = Mathf.Abs(slot.nameTag.localScale.y);
                        float nameBottom = slot.nameTag.anchoredPosition.y +
                            (1f - slot.nameTag.pivot.y) * slot.nameTag.rect.height * scaleY;
                        float anchoredY = slot.head.anchoredPosition.y;
                        float emojiFootprintBottom = anchoredY -
                            slot.head.pivot.y * slot.head.rect.height * Mathf.Abs(slot.head.localScale.y);
                        slot.head.anchoredPosition += Vector2.up *
                            Mathf.Max(0f, nameBottom + NameTagSignalGap - emojiFootprintBottom);
                    }
                }
                slot.head.gameObject.SetActive(headVisible);
                slot.headGroup.alpha = Fade(emojiAge, 3f);

                // Pings ignore distance and occlusion and are clamped to the screen edges instead.
                bool pingVisible = camera != null && slot.state.PingVisible(now, 4d);
                if (pingVisible) PlacePing(slot.ping, camera, slot.pingPosition);
                slot.ping.gameObject.SetActive(pingVisible);
                slot.pingGroup.alpha = Fade(pingAge, 4f);
            }
        }

        /// <summary>
        /// Returns true only when the player reports downed torso and head bounds; otherwise it
        /// derives points from the body renderer or a synthetic box.
        /// </summary>
        private static bool TryGetBodyPoints(Slot slot, out Bounds bounds,
            out Vector3 torsoPoint, out Vector3 headPoint)
        {
            if (slot.life != null && slot.life.TryGetDownedBodyBounds(
                    out Bounds torso, out Bounds head))
            {
                bounds = torso;
                bounds.Encapsulate(head);
                torsoPoint = torso.center;
                headPoint = head.center;
                return true;
            }

            bool dead = slot.life != null && slot.life.IsExecuted;
            Vector3 mount = slot.actor != null ? slot.actor.position : Vector3.zero;
            // The fallback box is 0.5 wide and 1.2 tall centred 0.65 up when alive, or 0.4 tall
            // centred 0.25 up when dead.
            bounds = slot.body != null ? slot.body.bounds : new Bounds(
                mount + Vector3.up * (dead ? 0.25f : 0.65f),
                new Vector3(0.5f, dead ? 0.4f : 1.2f, 0.5f));
            // With the alive fallback (centre y 0.65, extent 0.6), the torso point is at 0.5 and
            // the head point at 1.04 above the mount.
            torsoPoint = bounds.center - Vector3.up * bounds.extents.y * 0.25f;
            headPoint = bounds.center + Vector3.up * bounds.extents.y * 0.65f;
            return false;
        }

        private bool HasVisibleBody(Slot slot, Camera camera, Vector3 torsoPoint, Vector3 headPoint)
        {
            // The body counts as visible when either the torso or the head point has a clear line
            // from the camera.
            return !BodyPointBlocked(slot, camera, torsoPoint) ||
                   !BodyPointBlocked(slot, camera, headPoint);
        }

        private bool BodyPointBlocked(Slot slot, Camera camera, Vector3 point)
        {
            Vector3 origin = camera.transform.position;
            Vector3 delta = point - origin;
            float distance = delta.magnitude;
            // A point at the camera itself is never blocked.
            if (distance < 0.001f) return false;
            Ray ray = new Ray(origin, delta / distance);
            // The mask adds highlight layers to the camera's culling mask and removes the Ignore
            // Raycast layer; triggers are included and judged by their renderers.
            int mask = HighlightLayerSwap.IncludeHighlightLayers(camera.cullingMask) & ~(1 << 2);
            int hitCount = Physics.RaycastNonAlloc(ray, nameOcclusionHits, distance, mask,
                QueryTriggerInteraction.Collide);
            if (hitCount == nameOcclusionHits.Length)
            {
                foreach (RaycastHit h in Physics.RaycastAll(ray, distance, mask,
                    QueryTriggerInteraction.Collide))
                {
                    if (BlocksNameTag(h.collider, slot, camera, ray, distance)) return true;
                }
                return false;
            }
            for (int i = 0; i < hitCount; i++)
            {
                if (BlocksNameTag(nameOcclusionHits[i].collider, slot, camera, ray,
                    distance)) return true;
            }
            return false;
        }

        /// <summary>
        /// Decides whether one hit hides the tag: the seat's own actor, the local player, river
        /// blockers and executed players never do.
        /// </summary>
        private bool BlocksNameTag(Collider collider, Slot slot, Camera camera, Ray ray, float distance)
        {
            if (collider == null ||
                collider.transform.IsChildOf(slot.actor) ||
                local != null && collider.transform.IsChildOf(local) ||
                collider.GetComponentInParent<StageRiverBlocker>() != null ||
                collider.GetComponentInParent<PlayerExecutionState>() is { IsExecuted: true })
                return false;
            // Solid colliders always block.
            if (!collider.isTrigger) return true;
            // Trigger colliders block only through active mesh or skinned renderers beneath them
            // that are drawn on a layer the camera sees and whose bounds the ray enters before the
            // target point.
            collider.GetComponentsInChildren(false, nameOcclusionRenderers);
            foreach (Renderer renderer in nameOcclusionRenderers)
            {
                if ((renderer is not MeshRenderer and not SkinnedMeshRenderer ||
                     !HighlightLayerSwap.IsDrawn(renderer)) ||
                    (camera.cullingMask &
                     (1 << HighlightLayerSwap.OriginalLayer(renderer.gameObject))) == 0)
                    continue;
                if (renderer.bounds.IntersectRay(ray, out float distanceToBounds) &&
                    distanceToBounds < distance) return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the tag at runtime under the HUD surface: bottom-centre pivot so it sits above
        /// the head point, first sibling so other surface content draws over it, and no raycast or
        /// interaction.
        /// </summary>
        private void CreateNameTag(Slot slot, int seat)
        {
            RectTransform root = new GameObject($"PlayerName{seat}",
                typeof(RectTransform), typeof(CanvasGroup)).GetComponent<RectTransform>();
            root.SetParent(surface, false);
            root.SetAsFirstSibling();
            root.anchorMin = root.anchorMax = new Vector2(0.5f, 0.5f);
            root.pivot = new Vector2(0.5f, 0f);
            root.sizeDelta = new Vector2(20f, 34f);
            CanvasGroup group = root.GetComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            group.interactable = false;

            TextMeshProUGUI text = new GameObject("Nickname", typeof(RectTransform))
                .AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(root, false);
            text.rectTransform.anchorMin = Vector2.zero; text.rectTransform.anchorMax = Vector2.one;
            // The text fills the tag minus NameTagPadding on each side, matching the width
            // SetMember computes.
            text.rectTransform.offsetMin = new Vector2(NameTagPadding, 2f);
            text.rectTransform.offsetMax = new Vector2(-NameTagPadding, -2f);
            JourneyTypography.SingleLine(text, NameTagFontSize, FontWeight.Bold, false);
            if (assets.font != null) text.font = assets.font;
            text.color = Color.white;
            text.alignment = TextAlignmentOptions.Center;
            text.outlineColor = new Color32(28, 43, 39, 255);
            text.outlineWidth = 0.15f;
            text.enableAutoSizing = false;
            text.overflowMode = TextOverflowModes.Ellipsis;
            // Rich text and control-character parsing are off so names render literally.
            text.richText = false;
            text.parseCtrlCharacters = false;
            text.raycastTarget = false;
            slot.nameTag = root;
            slot.playerName = text;
            root.gameObject.SetActive(false);
        }

        /// <summary>
        /// Full opacity until 0.3 seconds before the duration ends, then linear to 0; with duration
        /// 3 and age 2.85 the alpha is 0.5, and a negative age gives 0.
        /// </summary>
        private static float Fade(float age, float duration)
            => age < 0f ? 0f : Mathf.Clamp01((duration - age) / 0.3f);

        /// <summary>
        /// Maps a projected world point to a point inside bounds inset by margin, so off-screen
        /// pings stick to the nearest edge.
        /// </summary>
        public static Vector2 PingScreenPoint(Vector3 projected, Rect bounds, float margin)
        {
            Vector2 center = bounds.center;
            Vector2 point = new Vector2(projected.x, projected.y);
            // A point behind the camera projects mirrored, so it is flipped through the centre and
            // pushed past the bounds to land on the opposite edge.
            if (projected.z <= 0f)
            {
                Vector2 opposite = center - point;
                if (opposite.sqrMagnitude < 0.001f) opposite = Vector2.down;
                point = center + opposite.normalized * Mathf.Max(bounds.width, bounds.height);
            }
            // The inset never exceeds half the smaller side, so each clamp range stays valid; on
            // 1920 by 1080 with margin 80, x is kept in 80..1840.
            float inset = Mathf.Min(margin, Mathf.Min(bounds.width, bounds.height) * 0.5f);
            return new Vector2(Mathf.Clamp(point.x, bounds.xMin + inset, bounds.xMax - inset),
                Mathf.Clamp(point.y, bounds.yMin + inset, bounds.yMax - inset));
        }

        /// <summary>
        /// The edge margin is 80 canvas units converted to screen pixels with the canvas scale
        /// factor.
        /// </summary>
        private void PlacePing(RectTransform rect, Camera camera, Vector3 position)
        {
            Vector2 screen = PingScreenPoint(camera.WorldToScreenPoint(position),
                new Rect(0f, 0f, Screen.width, Screen.height),
                80f * canvas.scaleFactor);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(surface,
                screen, null, out Vector2 local);
            rect.anchoredPosition = local;
        }

        /// <summary>
        /// Returns false and leaves the rect where it was when the point is behind the camera or
        /// outside the screen.
        /// </summary>
        private bool PlaceAt(RectTransform rect, Camera camera, Vector3 position)
        {
            Vector3 screen = camera.WorldToScreenPoint(position);
            if (screen.z <= 0f || screen.x < 0f || screen.x > Screen.width ||
                screen.y < 0f || screen.y > Screen.height) return false;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(surface,
                screen, null, out Vector2 local);
            rect.anchoredPosition = local;
            return true;
        }

        /// <summary>
        /// Only the view draws the wheel; this class passes it the current gesture.
        /// </summary>
        private void DrawWheel()
        {
            view.DrawWheel(gesture);
        }
    }
}
