/*
 * Keeps the replicated lobby roster and room settings for a networked session, and relays chat,
 * team pings and voice signalling between players. The server is the only writer: it adds and
 * removes player entries as clients connect and leave, and it applies requests that clients send
 * through server RPCs or through the advance link after checking room phase, host rights, version
 * and rate limits. Clients change nothing directly; they send requests, then see the result when
 * the replicated list or settings variables change. Every list change and every settings version
 * bump is raised through OnRosterChanged, so UI only needs to listen to that one event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// Holds one PlayerLobbyState per connected client, with a unique seat and a claimed character.
    /// Room settings are guarded by settingsVersion, a counter the server increments on each
    /// accepted change, so requests built against stale settings are rejected.
    /// </summary>
    [RequireComponent(typeof(Unity.Netcode.NetworkObject))]
    public sealed class LobbyRoster : Unity.Netcode.NetworkBehaviour, IRoomRoster
    {
        /// <summary>
        /// Matches the UTF-8 payload that a FixedString32Bytes can hold, which is the type
        /// DisplayName is stored in and names are sent as.
        /// </summary>
        public const int DisplayNameUtf8ByteLimit = 29;

        /// <summary>
        /// Replicated list that only the server writes. Its items are structs, so every edit reads
        /// a copy, changes it and assigns it back at the same index, and that assignment is what
        /// replicates the change and fires OnListChanged.
        /// </summary>
        private Unity.Netcode.NetworkList<PlayerLobbyState> entries;
        private SessionDirector director;
        private NgoAdvanceLink requestLink;

        private readonly Unity.Netcode.NetworkVariable<bool> friendlyFire =
            new Unity.Netcode.NetworkVariable<bool>(false,
                Unity.Netcode.NetworkVariableReadPermission.Everyone,
                Unity.Netcode.NetworkVariableWritePermission.Server);
        /// <summary>
        /// Written by the server alongside mode, always equal to mode == Endless; the Endless
        /// property below is derived from mode instead.
        /// </summary>
        private readonly Unity.Netcode.NetworkVariable<bool> endless =
            new Unity.Netcode.NetworkVariable<bool>(false,
                Unity.Netcode.NetworkVariableReadPermission.Everyone,
                Unity.Netcode.NetworkVariableWritePermission.Server);
        private readonly Unity.Netcode.NetworkVariable<Proto.RunMode> mode =
            new Unity.Netcode.NetworkVariable<Proto.RunMode>(Proto.RunMode.Campaign,
                Unity.Netcode.NetworkVariableReadPermission.Everyone,
                Unity.Netcode.NetworkVariableWritePermission.Server);
        /// <summary>
        /// Incremented once per accepted settings change. Clients send the value they last saw, and
        /// the server drops settings or ready requests carrying an older one.
        /// </summary>
        private readonly Unity.Netcode.NetworkVariable<uint> settingsVersion =
            new Unity.Netcode.NetworkVariable<uint>(0,
                Unity.Netcode.NetworkVariableReadPermission.Everyone,
                Unity.Netcode.NetworkVariableWritePermission.Server);
        /// <summary>
        /// Server-side timestamps for per-sender rate limits, keyed by Netcode client id and
        /// cleared on despawn.
        /// </summary>
        private readonly Dictionary<ulong, double> lastChatAt = new Dictionary<ulong, double>();
        private readonly Dictionary<ulong, double> lastSignalAt = new Dictionary<ulong, double>();
        /// <summary>
        /// Per-sender voice budget: the start of the current one-second window and the number of
        /// messages relayed in it.
        /// </summary>
        private readonly Dictionary<ulong, (double Window, int Count)> voiceWindows =
            new Dictionary<ulong, (double, int)>();
        /// <summary>
        /// Scratch buffer rebuilt by FillClaims before each use, so its contents are only valid
        /// until the next fill.
        /// </summary>
        private readonly List<CharacterAssignmentPolicy.Claim> claims = new List<CharacterAssignmentPolicy.Claim>();
        /// <summary>
        /// Clients marked as kicked, so their later disconnect announces no separate Left notice.
        /// </summary>
        private readonly HashSet<ulong> kickedClients = new HashSet<ulong>();

        public Proto.RunMode Mode => mode.Value;
        public bool Endless => Mode == Proto.RunMode.Endless;

        event Action IRoomRoster.OnChanged { add => OnRosterChanged += value; remove => OnRosterChanged -= value; }
        /// <summary>
        /// The ready request carries the locally seen SettingsVersion, so a ready sent just before
        /// a settings change is refused on the server.
        /// </summary>
        void IRoomRoster.RequestReady(bool ready) => RequestReadyToggleRpc(ready, SettingsVersion);
        void IRoomRoster.RequestCharacter(int character) => RequestCharacterRpc(character);
        void IRoomRoster.RequestCharacterStep(int direction) => RequestCharacterStepRpc(direction);
        /// <summary>
        /// Normalized on the client so the name fits in the FixedString32Bytes argument; the server
        /// normalizes it again.
        /// </summary>
        void IRoomRoster.RequestDisplayName(string displayName) => SetDisplayNameRpc(NormalizeDisplayName(displayName ?? string.Empty));
        void IRoomRoster.RequestMicrophone(bool enabled) => RequestMicrophoneStateRpc(enabled);

        public event Action OnRosterChanged;

        public int Count => entries == null ? 0 : entries.Count;

        public bool FriendlyFire => friendlyFire.Value;
        public uint SettingsVersion => settingsVersion.Value;
        /// <summary>
        /// Local check for UI only: true when this client is the host and the room is waiting. The
        /// server repeats the host and phase checks in TryChangeSettingsServer.
        /// </summary>
        public bool CanChangeFriendlyFire
        {
            get
            {
                return IsSpawned && director != null && director.CurrentPhase == RoomPhase.WaitingRoom
                    && TryGet(NetworkManager.LocalClientId, out PlayerLobbyState local) && local.IsHost;
            }
        }

        /// <summary>
        /// Sends the full settings set, keeping the current mode and changing only friendly fire.
        /// If another change lands first, the ExpectedVersion sent here no longer matches and the
        /// server drops the request.
        /// </summary>
        public void RequestFriendlyFire(bool enabled)
        {
            NgoAdvanceLink link = IsSpawned ? NgoAdvanceLink.For(NetworkManager) : null;
            if (link == null) return;
            link.SendToAuthority(new Proto.Envelope
            {
                SetRoomSettings = new Proto.SetRoomSettings
                {
                    FriendlyFire = enabled,
                    ExpectedVersion = SettingsVersion,
                    Endless = Endless,
                    Mode = Mode
                }
            });
        }

        /// <summary>
        /// Server-side handler for advance-link requests. Envelopes that are not SetRoomSettings,
        /// or whose sender id cannot be mapped to a Netcode client id, are dropped.
        /// </summary>
        private void HandleAdvanceRequest(ulong senderPlayerId, Proto.Envelope envelope)
        {
            if (envelope == null || envelope.PayloadCase != Proto.Envelope.PayloadOneofCase.SetRoomSettings) return;
            if (!Advance.AdvancePlayerId.TryToNgo(senderPlayerId, out ulong clientId)) return;
            TryChangeSettingsServer(clientId, envelope.SetRoomSettings);
        }

        public void RequestEndless(bool enabled)
        {
            RequestMode(enabled ? Proto.RunMode.Endless : Proto.RunMode.Campaign);
        }

        /// <summary>
        /// Keeps the current friendly-fire value and sets the Endless flag to match the mode, so a
        /// server that falls back to the flag reaches the same mode.
        /// </summary>
        public void RequestMode(Proto.RunMode requestedMode)
        {
            NgoAdvanceLink link = IsSpawned ? NgoAdvanceLink.For(NetworkManager) : null;
            if (link == null) return;
            link.SendToAuthority(new Proto.Envelope
            {
                SetRoomSettings = new Proto.SetRoomSettings
                {
                    FriendlyFire = FriendlyFire,
                    Endless = requestedMode == Proto.RunMode.Endless,
                    Mode = requestedMode,
                    ExpectedVersion = SettingsVersion
                }
            });
        }

        public static bool IsSupportedMode(Proto.RunMode value) =>
            value == Proto.RunMode.Campaign || value == Proto.RunMode.Endless || value == Proto.RunMode.Challenge;

        /// <summary>
        /// Applies a settings request only on the server, only during the waiting room and only
        /// from the host entry. Example: version is 3, the host sends FriendlyFire true with
        /// ExpectedVersion 3, and the change is applied, the version becomes 4 and all ready flags
        /// are cleared. A second request still carrying 3 is then rejected.
        /// </summary>
        private bool TryChangeSettingsServer(ulong clientId, Proto.SetRoomSettings request)
        {
            if (!IsServer || request == null || director == null || director.CurrentPhase != RoomPhase.WaitingRoom)
                return false;
            if (!TryGet(clientId, out PlayerLobbyState sender) || !sender.IsHost) return false;
            // When Mode holds the enum's default value, the request's Endless flag decides between
            // Endless and Campaign.
            Proto.RunMode requestedMode = request.Mode == default(Proto.RunMode)
                ? (request.Endless ? Proto.RunMode.Endless : Proto.RunMode.Campaign)
                : request.Mode;
            // Demo builds accept only Campaign with friendly fire off.
            if (Core.DemoBuild.Enabled && (request.FriendlyFire || requestedMode != Proto.RunMode.Campaign))
                return false;
            if (!IsSupportedMode(requestedMode)) return false;
            // Requests that change nothing are rejected before the version check, so the version
            // only moves on a real change.
            if (friendlyFire.Value == request.FriendlyFire && Mode == requestedMode) return false;
            if (settingsVersion.Value != request.ExpectedVersion) return false;
            bool friendlyFireChanged = friendlyFire.Value != request.FriendlyFire;
            friendlyFire.Value = request.FriendlyFire;
            mode.Value = requestedMode;
            endless.Value = requestedMode == Proto.RunMode.Endless;
            settingsVersion.Value++;
            // Clearing every ready flag makes each player ready up again after seeing the new
            // settings; RequestReadyToggleRpc enforces this through the version check.
            ResetReadyServer();
            if (friendlyFireChanged)
                AnnounceServer(request.FriendlyFire ? RoomNotice.FriendlyFireOn : RoomNotice.FriendlyFireOff, sender.DisplayName.ToString());
            return true;
        }

        /// <summary>
        /// friendlyFire and mode have no callbacks of their own; every accepted change also bumps
        /// this version, so this one callback raises OnRosterChanged for all of them.
        /// </summary>
        private void HandleSettingsVersionChanged(uint previous, uint current)
        {
            OnRosterChanged?.Invoke();
        }

        private void Awake()
        {
            SceneObjects<LobbyRoster>.Register(this);
            // Netcode needs the list to exist before the object spawns, so it is created here
            // rather than in OnNetworkSpawn.
            entries = new Unity.Netcode.NetworkList<PlayerLobbyState>();
            director = GetComponent<SessionDirector>();
        }

        public override void OnDestroy()
        {
            SceneObjects<LobbyRoster>.Unregister(this);
            base.OnDestroy();
        }

        public override void OnNetworkSpawn()
        {
            // DontDestroyOnLoad only applies to root objects, so a parented roster stays tied to
            // its scene.
            if (transform.parent == null) DontDestroyOnLoad(gameObject);
            entries.OnListChanged += HandleListChanged;
            settingsVersion.OnValueChanged += HandleSettingsVersionChanged;
            // Only the server tracks connections and seeds its own entry, because only the server
            // writes the list. Clients receive entries through replication.
            if (IsServer)
            {
                NetworkManager.OnClientConnectedCallback += HandleClientConnected;
                NetworkManager.OnClientDisconnectCallback += HandleClientDisconnected;
                requestLink = NgoAdvanceLink.For(NetworkManager);
                if (requestLink != null) requestLink.RequestReceived += HandleAdvanceRequest;
                AddEntry(NetworkManager.LocalClientId);
            }
            OnRosterChanged?.Invoke();
        }

        /// <summary>
        /// Drops the rate-limit and kick state so a later spawn starts fresh, and removes every
        /// handler added in OnNetworkSpawn.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            lastChatAt.Clear();
            lastSignalAt.Clear();
            voiceWindows.Clear();
            kickedClients.Clear();
            if (entries != null) entries.OnListChanged -= HandleListChanged;
            settingsVersion.OnValueChanged -= HandleSettingsVersionChanged;
            if (requestLink != null)
            {
                requestLink.RequestReceived -= HandleAdvanceRequest;
                requestLink = null;
            }
            if (IsServer && NetworkManager != null)
            {
                NetworkManager.OnClientConnectedCallback -= HandleClientConnected;
                NetworkManager.OnClientDisconnectCallback -= HandleClientDisconnected;
            }
        }

        /// <summary>
        /// Yields entries lazily from the live list, so editing the list while a caller is
        /// iterating affects what it sees.
        /// </summary>
        public IEnumerable<PlayerLobbyState> Entries()
        {
            if (entries == null) yield break;
            for (int i = 0; i < entries.Count; i++) yield return entries[i];
        }

        /// <summary>
        /// Linear search by client id; returns a copy of the entry, so changing state does not
        /// alter the list.
        /// </summary>
        public bool TryGet(ulong clientId, out PlayerLobbyState state)
        {
            state = default;
            if (entries == null) return false;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].ClientId != clientId) continue;
                state = entries[i];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns -1 when the local client has no entry yet, for example on a client before the
        /// list has arrived.
        /// </summary>
        public int LocalSeat => TryGet(NetworkManager.LocalClientId, out PlayerLobbyState s) ? s.Seat : -1;

        /// <summary>
        /// minimumCount is raised to at least 1, so an empty roster is never all ready. Example:
        /// AllReady(2) with one ready entry returns false.
        /// </summary>
        public bool AllReady(int minimumCount)
        {
            if (entries == null) return false;
            if (entries.Count < Mathf.Max(1, minimumCount)) return false;
            for (int i = 0; i < entries.Count; i++)
                if (!entries[i].IsReady) return false;
            return true;
        }

        /// <summary>
        /// The host is skipped, so a roster holding only the host, or no entries at all, returns
        /// true.
        /// </summary>
        public bool AllGuestsReady()
        {
            if (entries == null) return false;
            for (int i = 0; i < entries.Count; i++)
            {
                PlayerLobbyState e = entries[i];
                if (!e.IsHost && !e.IsReady) return false;
            }
            return true;
        }

        /// <summary>
        /// Server only. Unknown clients and unchanged values are ignored, which avoids a write and
        /// a replicated change for nothing.
        /// </summary>
        public void SetReadyServer(ulong clientId, bool ready)
        {
            if (!IsServer || entries == null) return;
            int index = FindEntryIndex(clientId);
            if (index < 0) return;
            PlayerLobbyState entry = entries[index];
            if (entry.IsReady == ready) return;
            entry.IsReady = ready;
            entries[index] = entry;
        }

        /// <summary>
        /// Writes back only the entries that were ready, so entries already not ready send no
        /// change.
        /// </summary>
        public void ResetReadyServer()
        {
            if (!IsServer || entries == null) return;
            for (int i = 0; i < entries.Count; i++)
            {
                PlayerLobbyState entry = entries[i];
                if (!entry.IsReady) continue;
                entry.IsReady = false;
                entries[i] = entry;
            }
        }

        /// <summary>
        /// Rebuilds the claims from the current entries on each call, then asks the policy which
        /// client holds the character.
        /// </summary>
        public bool TryGetOwner(CharacterId id, out ulong clientId)
        {
            FillClaims();
            return CharacterAssignmentPolicy.TryGetOwner(claims, id, out clientId);
        }

        // ---------------- 서버 RPC: 캐릭터 선택 ----------------
        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server)]
        public void RequestCharacterRpc(int character, Unity.Netcode.RpcParams rpcParams = default)
        {
            // Claims are built from every entry, including the sender's own. The policy decides,
            // using game-started and the sender's ready state, whether the requested value is
            // allowed and which CharacterId it resolves to.
            if (entries == null) return;

            ulong sender = rpcParams.Receive.SenderClientId;
            bool gameStarted = director != null && director.GameStarted;

            int index = FindEntryIndex(sender);
            if (index < 0) return;

            PlayerLobbyState entry = entries[index];
            FillClaims();
            if (!CharacterAssignmentPolicy.CanClaim(claims, character, gameStarted, entry.IsReady,
                out CharacterId resolved)) return;
            entry.Character = (int)resolved;
            entries[index] = entry;
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server)]
        public void RequestCharacterStepRpc(int direction, Unity.Netcode.RpcParams rpcParams = default)
        {
            ulong sender = rpcParams.Receive.SenderClientId;
            if (director == null || director.CurrentPhase != RoomPhase.WaitingRoom
                || entries == null || direction == 0) return;
            int index = FindEntryIndex(sender);
            if (index < 0) return;
            PlayerLobbyState entry = entries[index];
            if (entry.IsReady) return;
            // An out-of-range stored value is treated as CharacterId 0, the same mapping
            // FillClaims uses.
            CharacterId current = (CharacterId)(CharacterIds.IsDefined(entry.Character) ? entry.Character : 0);
            FillClaims();
            if (!CharacterAssignmentPolicy.TryStep(claims, current, direction, out CharacterId next)) return;
            entry.Character = (int)next;
            entries[index] = entry;
        }

        // ---------------- 서버 RPC: 준비 토글 ----------------
        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server)]
        public void RequestReadyToggleRpc(bool ready, uint seenSettingsVersion,
            Unity.Netcode.RpcParams rpcParams = default)
        {
            if (director == null || director.CurrentPhase != RoomPhase.WaitingRoom) return;
            // Un-ready is always accepted during the waiting room, but ready is refused unless the
            // sender saw the current settings version.
            if (ready && seenSettingsVersion != settingsVersion.Value) return;

            ulong id = rpcParams.Receive.SenderClientId;
            SetReadyServer(id, ready);
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server, RequireOwnership = false)]
        public void SendTeamSignalRpc(int kind, Vector3 position,
            Unity.Collections.FixedString128Bytes scene,
            Unity.Netcode.RpcParams rpcParams = default)
        {
            ulong sender = rpcParams.Receive.SenderClientId;
            if (director == null || director.CurrentPhase != RoomPhase.Stage
                || !TeamSignal.IsValid(kind, position)
                || !TryGet(sender, out PlayerLobbyState state)
                || !NetworkManager.ConnectedClients.TryGetValue(sender, out Unity.Netcode.NetworkClient connected)
                || connected.PlayerObject == null)
                return;
            Unity.Netcode.NetworkObject sourcePlayer = connected.PlayerObject;
            UnityEngine.SceneManagement.Scene playerScene = sourcePlayer.gameObject.scene;
            if (playerScene.name != scene.ToString()) return;
            var stage = UnityEngine.Object.FindAnyObjectByType<Stage.StageManager>();
            if (stage != null && stage.CurrentState != Stage.StageStateType.InProgress) return;
            // Kind 0 carries a target point, which must lie within 120 units of the sender's
            // player. For every other kind the client's position is replaced below by the player's
            // own position.
            if (kind == 0
                && Vector3.Distance(sourcePlayer.transform.position, position) > 120f)
                return;
            double now = NetworkManager.ServerTime.Time;
            // Each sender may ping at most once per second of server time. Example: a ping at 10.2
            // is relayed, one at 10.9 is dropped, and one at 11.2 is relayed.
            if (lastSignalAt.TryGetValue(sender, out double previous) && now - previous < 1.0)
                return;
            lastSignalAt[sender] = now;
            if (kind != 0) position = sourcePlayer.transform.position;
            ReceiveTeamSignalRpc(sender, state.Seat, kind, position, scene);
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Everyone, RequireOwnership = true)]
        private void ReceiveTeamSignalRpc(ulong id, int seat, int kind, Vector3 position,
            Unity.Collections.FixedString128Bytes scene)
        {
            Transform local = LocalPlayer.Find();
            if (local != null && local.gameObject.scene.name == scene.ToString())
                TeamSignal.Deliver(new TeamSignalMessage(id, seat, (TeamSignalKind)kind,
                    position));
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server, RequireOwnership = false)]
        public void SendChatRpc(Unity.Collections.FixedString512Bytes text,
            Unity.Netcode.RpcParams rpcParams = default)
        {
            ulong sender = rpcParams.Receive.SenderClientId;
            if (director == null
                || director.CurrentPhase != RoomPhase.WaitingRoom
                || !TryGet(sender, out PlayerLobbyState state)
                || !RoomChat.IsValid(text.ToString())) return;
            double now = NetworkManager.ServerTime.Time;
            if (lastChatAt.TryGetValue(sender, out double prev) && now - prev < 1.0) return;
            lastChatAt[sender] = now;
            ReceiveChatRpc(state.DisplayName, text);
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Everyone, RequireOwnership = true)]
        private void ReceiveChatRpc(Unity.Collections.FixedString32Bytes name,
            Unity.Collections.FixedString512Bytes text)
        {
            RoomChat.Deliver(name.ToString(), text.ToString());
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Everyone, RequireOwnership = true)]
        private void ReceiveSystemChatRpc(int notice, Unity.Collections.FixedString32Bytes name)
        {
            RoomChat.DeliverNotice((RoomNotice)notice, name.ToString());
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server, RequireOwnership = false)]
        public void SendVoiceSignalRpc(ulong target, int kind, string sdp, string candidate,
            string sdpMid, int sdpMLineIndex, Unity.Netcode.RpcParams rpcParams = default)
        {
            ulong from = rpcParams.Receive.SenderClientId;
            var message = new VoiceSignalMessage(from, (VoiceSignalKind)kind, sdp, candidate,
                sdpMid, sdpMLineIndex);
            if (from == target || !TryGet(from, out _) || !TryGet(target, out _)
                || !VoiceSignal.IsValid(message)) return;
            double now = NetworkManager.ServerTime.Time;
            // Fixed one-second windows. Example: the first message at 5.0 opens window (5.0, 0)
            // and is counted as 1; messages 2 to 64 before 6.0 pass, the 65th is dropped, and the
            // first message at or after 6.0 opens a new window.
            if (!voiceWindows.TryGetValue(from, out (double Window, int Count) budget)
                || now - budget.Window >= 1.0) budget = (now, 0);
            if (budget.Count >= 64) return;
            voiceWindows[from] = (budget.Window, budget.Count + 1);
            VoiceSignalMessage relayed = message.RelayedFrom(from);
            // Sent only to the target client, using the fields returned by
            // message.RelayedFrom(from).
            ReceiveVoiceSignalRpc(from, kind, relayed.Sdp, relayed.Candidate, relayed.SdpMid,
                relayed.SdpMLineIndex,
                RpcTarget.Single(target, Unity.Netcode.RpcTargetUse.Temp));
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.SpecifiedInParams, RequireOwnership = true)]
        private void ReceiveVoiceSignalRpc(ulong from, int kind, string sdp, string candidate,
            string sdpMid, int sdpMLineIndex, Unity.Netcode.RpcParams rpcParams)
        {
            var message = new VoiceSignalMessage(from, (VoiceSignalKind)kind, sdp, candidate,
                sdpMid, sdpMLineIndex);
            VoiceSignal.Deliver(message);
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server, RequireOwnership = false)]
        public void RequestMicrophoneStateRpc(bool enabled, Unity.Netcode.RpcParams rpcParams = default)
        {
            if (!IsServer || entries == null) return;
            ulong id = rpcParams.Receive.SenderClientId;
            for (int i = 0; i < entries.Count; i++)
            {
                PlayerLobbyState entry = entries[i];
                if (entry.ClientId != id || entry.IsMicrophoneEnabled == enabled) continue;
                entry.IsMicrophoneEnabled = enabled;
                entries[i] = entry;
                return;
            }
        }

        [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server)]
        public void SetDisplayNameRpc(Unity.Collections.FixedString32Bytes displayName,
            Unity.Netcode.RpcParams rpcParams = default)
        {
            ulong id = rpcParams.Receive.SenderClientId;
            // Display names can only change in the waiting room.
            if (director == null || director.CurrentPhase != RoomPhase.WaitingRoom
                || entries == null) return;

            string requested = NormalizeDisplayName(displayName.ToString());
            if (requested.Length == 0) return;
            int index = FindEntryIndex(id);
            if (index < 0) return;

            PlayerLobbyState entry = entries[index];
            // Ready players keep their name, and an unchanged name causes no write.
            if (entry.IsReady || entry.DisplayName.ToString() == requested) return;
            entry.DisplayName = new Unity.Collections.FixedString32Bytes(requested);
            entries[index] = entry;
        }

        private void HandleClientConnected(ulong clientId)
        {
            AddEntry(clientId);
        }

        private void HandleClientDisconnected(ulong clientId)
        {
            DropEntry(clientId);
        }

        /// <summary>
        /// Server only, and idempotent: a client that already has an entry is skipped, which also
        /// covers the host entry added on spawn. The entry gets the lowest free seat, a fallback
        /// name, and a random character chosen among the unclaimed ones.
        /// </summary>
        private void AddEntry(ulong clientId)
        {
            if (!IsServer) return;
            if (TryGet(clientId, out _)) return;

            int seat = NextFreeSeat();
            if (seat < 0)
            {
                Debug.LogWarning($"{nameof(LobbyRoster)}: 남은 좌석이 없어 {clientId} 를 로스터에 넣지 못했다.", this);
                return;
            }

            ConnectionManager connections = ConnectionManager.Active;
            // Without an active ConnectionManager the name is built from seat + 1, so seat 0 is
            // shown as number 1.
            string fallback = connections != null ? connections.GetDisplayName(clientId, seat) : $"행차꾼 {seat + 1}";
            FillClaims();
            int free = CharacterAssignmentPolicy.CountFree(claims);
            // Random.Range with int arguments excludes the upper bound, so with 3 free characters
            // the index is 0, 1 or 2.
            CharacterId start = CharacterAssignmentPolicy.FreeAt(claims, UnityEngine.Random.Range(0, Mathf.Max(1, free)));
            entries.Add(new PlayerLobbyState
            {
                ClientId = clientId,
                Seat = seat,
                IsHost = clientId == Unity.Netcode.NetworkManager.ServerClientId,
                IsReady = false,
                IsMicrophoneEnabled = false,
                DisplayName = new Unity.Collections.FixedString32Bytes(NormalizeDisplayName(fallback)),
                Character = (int)start
            });
            // Flags the whole list dirty after the add, so it goes out in full.
            SendWholeRosterThisTick();
            // The host's own entry produces no Joined notice.
            if (clientId != NetworkManager.LocalClientId)
                AnnounceServer(RoomNotice.Joined, fallback);
        }

        /// <summary>
        /// Announces the kick right away, while the player still has an entry and a name. Record it
        /// before the client is disconnected so DropEntry does not also post Left.
        /// </summary>
        public void MarkKickedServer(ulong clientId)
        {
            if (!IsServer || !TryGet(clientId, out PlayerLobbyState player)) return;
            kickedClients.Add(clientId);
            AnnounceServer(RoomNotice.Kicked, player.DisplayName.ToString());
        }

        /// <summary>
        /// Notices are only sent from the server while the room is waiting, so joins and leaves
        /// during a stage post nothing.
        /// </summary>
        private void AnnounceServer(RoomNotice notice, string name)
        {
            if (!IsServer || !IsSpawned || director == null || director.CurrentPhase != RoomPhase.WaitingRoom) return;
            ReceiveSystemChatRpc((int)notice,
                new Unity.Collections.FixedString32Bytes(NormalizeDisplayName(name)));
        }

        /// <summary>
        /// The kicked mark is removed whether or not an entry exists, and the stored display name
        /// is forgotten in both cases too.
        /// </summary>
        private void DropEntry(ulong clientId)
        {
            if (!IsServer || entries == null) return;
            int index = FindEntryIndex(clientId);
            bool kicked = kickedClients.Remove(clientId);
            if (index >= 0)
            {
                string name = entries[index].DisplayName.ToString();
                entries.RemoveAt(index);
                SendWholeRosterThisTick();
                if (!kicked) AnnounceServer(RoomNotice.Left, name);
            }

            ConnectionManager cm = ConnectionManager.Active;
            if (cm != null) cm.ForgetDisplayName(clientId);
        }

        private void SendWholeRosterThisTick()
        {
            entries.SetDirty(true);
        }

        /// <summary>
        /// Picks the lowest seat index not in use, below the ConnectionManager's MaxPlayers, or
        /// below 4 without one. Example: with seats 0 and 2 taken it returns 1. When every seat is
        /// taken it returns -1.
        /// </summary>
        private int NextFreeSeat()
        {
            ConnectionManager cm = ConnectionManager.Active;
            int maxPlayers = cm != null ? cm.MaxPlayers : 4;

            for (int seat = 0; seat < maxPlayers; seat++)
            {
                bool taken = false;
                for (int i = 0; i < entries.Count; i++)
                {
                    if (entries[i].Seat != seat) continue;
                    taken = true;
                    break;
                }
                if (!taken) return seat;
            }
            return -1;
        }

        // 32바이트 고정 문자열에 들어가는 한글 캐릭터 이름을 최대 9글자로 맞춘다.
        public static string NormalizeDisplayName(string value)
        {
            // Whitespace-only or null input becomes empty, which SetDisplayNameRpc treats as a
            // rejected name.
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            string trimmed = value.Trim();
            char[] chars = trimmed.ToCharArray();
            int maxLength = chars.Length;
            // Drops characters from the end until the UTF-8 size fits. Example: 35 ASCII letters
            // are cut to 29.
            while (maxLength > 0
                && Encoding.UTF8.GetByteCount(chars, 0, maxLength) > DisplayNameUtf8ByteLimit)
                maxLength--;
            // If the cut falls between the two halves of a surrogate pair, the lone high surrogate
            // is removed as well, so an emoji at the limit is dropped whole rather than split.
            if (maxLength > 0 && maxLength < chars.Length
                && char.IsHighSurrogate(chars[maxLength - 1])) maxLength--;
            return trimmed.Substring(0, maxLength);
        }

        /// <summary>
        /// Snapshots every entry's client and character into the shared claims buffer, mapping
        /// undefined character values to CharacterId 0.
        /// </summary>
        private void FillClaims()
        {
            claims.Clear();
            if (entries == null) return;
            for (int i = 0; i < entries.Count; i++)
            {
                PlayerLobbyState e = entries[i];
                CharacterId character = (CharacterId)(CharacterIds.IsDefined(e.Character) ? e.Character : 0);
                claims.Add(new CharacterAssignmentPolicy.Claim(e.ClientId, character));
            }
        }

        /// <summary>
        /// Returns the index for write-back after a struct copy is edited, or -1 when the client
        /// has no entry.
        /// </summary>
        private int FindEntryIndex(ulong clientId)
        {
            if (entries == null) return -1;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].ClientId != clientId) continue;
                return i;
            }
            return -1;
        }

        private void HandleListChanged(Unity.Netcode.NetworkListEvent<PlayerLobbyState> changeEvent)
        {
            OnRosterChanged?.Invoke();
        }
    }
}
