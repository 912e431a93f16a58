/*
 * Exposes a dedicated-server room through IRoomSession and IRoomRoster. Every read comes from
 * client.Room, the DedicatedRoomState the client keeps up to date. Every request is an Envelope
 * sent through one send delegate, which the session and its roster share. A request does not
 * change any local value; the room's state only moves when the client's Room is updated later.
 */
using System;
using System.Collections.Generic;

using Unity.Collections;

using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 전용 서버 세션(DedicatedSessionClient) 위의 방. 요청은 envelope 로 서버에 보내고,
    /// 방 상태는 서버가 보낸 덮개(DedicatedRoomState)를 읽는다.
    /// </summary>
    public sealed class DedicatedRoomSession : IRoomSession
    {
        readonly DedicatedSessionClient client;
        readonly DedicatedRoomRoster roster;
        /// <summary>
        /// The send path is fixed at construction and given to the roster as well, so one
        /// substituted path carries every request from both.
        /// </summary>
        readonly Action<Envelope> send;

        public DedicatedRoomSession(DedicatedSessionClient client) : this(client, null)
        {
        }

        /// <param name="send">요청을 보내는 길. 비어 있으면 세션의 Send 를 쓴다.</param>
        public DedicatedRoomSession(DedicatedSessionClient client, Action<Envelope> send)
        {
            // A null client throws here, so after this point client is never null.
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            // Without a given send path, requests go through the client's own Send.
            this.send = send ?? client.Send;
            roster = new DedicatedRoomRoster(client, this.send);
        }

        public bool IsActive => client != null && client.IsWelcomed;
        /// <summary>
        /// A LocalClientId of 0 counts as unassigned. This keeps a cleared room, whose HostClientId
        /// is also 0, from reporting the local player as host.
        /// </summary>
        public bool IsLocalHost => IsActive && LocalClientId != 0UL && client.Room.HostClientId == LocalClientId;
        public ulong LocalClientId => client != null ? client.LocalClientId : 0UL;
        public string JoinCode => client != null ? client.JoinCode ?? string.Empty : string.Empty;

        public int MaxPlayers
        {
            get
            {
                int max = client != null ? client.Room.MaxPlayers : 0;
                // A MaxPlayers of 0, as in a cleared room, is reported as 4.
                return max > 0 ? max : 4;
            }
        }

        public IRoomRoster Roster => roster;
        public bool IsRosterReady => client != null && client.IsWelcomed;
        public RoomPhase Phase => client != null ? client.Room.Phase : RoomPhase.None;
        public bool GameStarted => Phase == RoomPhase.Stage;
        public double? DepartureDeadline => client != null ? client.DepartureDeadline : (double?)null;

        public event Action<string> OnEnded
        {
            // Handlers attach directly to the client's OnEnded event.
            add { if (client != null) client.OnEnded += value; }
            remove { if (client != null) client.OnEnded -= value; }
        }

        public void RequestKick(ulong clientId)
        {
            send(new Envelope { KickMember = new KickMember { ClientId = clientId } });
        }

        public RunMode Mode => client.Room.Mode;
        public bool Endless => Mode == RunMode.Endless;

        public void RequestEndless(bool enabled)
        {
            RequestMode(enabled ? RunMode.Endless : RunMode.Campaign);
        }

        public void RequestMode(RunMode mode)
        {
            // The current FriendlyFire is sent again so only the mode changes. Mode and the
            // Endless flag are set together: Endless gives Endless = true, and Campaign gives
            // false. ExpectedVersion carries the settings version this client last saw.
            send(new Envelope { SetRoomSettings = new SetRoomSettings
            {
                FriendlyFire = FriendlyFire,
                Endless = mode == RunMode.Endless,
                Mode = mode,
                ExpectedVersion = SettingsVersion,
            } });
        }

        public bool FriendlyFire => client.Room.FriendlyFire;
        public uint SettingsVersion => client.Room.SettingsVersion;
        public bool CanChangeFriendlyFire =>
            IsActive && Phase == RoomPhase.WaitingRoom && LocalClientId != 0UL && client.Room.HostClientId == LocalClientId;

        public void RequestFriendlyFire(bool enabled)
        {
            // The full settings are sent with only the flag changed, keeping the current mode and
            // the version last seen.
            send(new Envelope { SetRoomSettings = new SetRoomSettings { FriendlyFire = enabled, ExpectedVersion = SettingsVersion, Endless = Endless, Mode = Mode } });
        }

        public void StartParade()
        {
            // In a QA session, nothing is sent.
            if (client.IsQaSession) return;
            send(new Envelope { StartParade = new StartParade { SettingsVersion = SettingsVersion } });
        }

        public void ReturnToRoom()
        {
            send(new Envelope { ReturnToRoom = new ReturnToRoom() });
        }

        public void Leave(RoomLeaveReason reason = RoomLeaveReason.Quit)
        {
            // Leaving disconnects the whole client, using the wire reason mapped below.
            client?.Disconnect(ToWire(reason));
        }

        static DisconnectReason ToWire(RoomLeaveReason reason)
        {
            switch (reason)
            {
                case RoomLeaveReason.ToMenu: return DisconnectReason.ToMenu;
                case RoomLeaveReason.AppQuit: return DisconnectReason.AppQuit;
                // Quit and any other reason without its own case map to ClientQuit.
                default: return DisconnectReason.ClientQuit;
            }
        }
    }

    /// <summary>
    /// 전용 서버 방 명단. 방 상태 덮개(DedicatedRoomState)를 IRoomRoster 로 보인다. 실재는 서버이고,
    /// 여기서는 요청만 보낸다. 바뀜 방송이 온 뒤에야 명단이 바뀐다.
    /// </summary>
    internal sealed class DedicatedRoomRoster : IRoomRoster
    {
        readonly DedicatedSessionClient client;
        readonly Action<Envelope> send;

        public DedicatedRoomRoster(DedicatedSessionClient client, Action<Envelope> send)
        {
            this.client = client;
            this.send = send;
        }

        /// <summary>
        /// Room is read from the client on every access.
        /// </summary>
        DedicatedRoomState Room => client.Room;

        public event Action OnChanged
        {
            // A handler is attached to the Room object that is current at the moment of
            // subscribing.
            add { Room.OnChanged += value; }
            remove { Room.OnChanged -= value; }
        }

        public int Count => Room.Count;
        public IEnumerable<PlayerLobbyState> Entries() => Room.Entries();
        public bool TryGet(ulong clientId, out PlayerLobbyState state) => Room.TryGet(clientId, out state);
        public bool TryGetOwner(CharacterId id, out ulong clientId) => Room.TryGetOwner(id, out clientId);
        public bool AllGuestsReady() => Room.AllGuestsReady();

        public void RequestReady(bool ready)
        {
            // The ready request carries the settings version this client last saw.
            send(new Envelope { SetReady = new SetReady { Ready = ready, SettingsVersion = Room.SettingsVersion } });
        }

        public void RequestCharacter(int character)
        {
            send(new Envelope { SetCharacter = new SetCharacter { Character = character } });
        }

        public void RequestCharacterStep(int direction)
        {
            send(new Envelope { StepCharacter = new StepCharacter { Direction = direction } });
        }

        public void RequestDisplayName(string displayName)
        {
            // A null name is sent as an empty string.
            send(new Envelope { SetDisplayName = new SetDisplayName { DisplayName = displayName ?? string.Empty } });
        }

        public void RequestMicrophone(bool enabled)
        {
            send(new Envelope { SetMicrophone = new SetMicrophone { Enabled = enabled } });
        }
    }
}
