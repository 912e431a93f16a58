/*
 * Adapts the NGO connection manager, lobby roster and session director to the IRoomSession and
 * IRoomRoster interfaces, with empty implementations for when those objects are absent.
 * RoomSession.Current uses a dedicated session while it is active, and otherwise builds a fresh
 * NgoRoomSession around whatever ConnectionManager and LobbyRoster the scene holds. Every
 * NgoRoomSession member checks for a null collaborator and falls back to a fixed default. The file
 * also defines the network-serialized per-player run stats and lobby row structs.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network.Proto;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>대기실의 신원을 잇는다. NGO 구현체는 여기에만 둔다.</summary>
    public sealed class NgoRoomSession : IRoomSession
    {
        private readonly ConnectionManager connection;
        private readonly LobbyRoster roster;
        private readonly SessionDirector director;

        public NgoRoomSession(ConnectionManager connection, LobbyRoster roster, SessionDirector director)
        {
            this.connection = connection;
            this.roster = roster;
            this.director = director;
        }

        public bool IsActive => connection != null && connection.IsSessionActive;
        public ulong LocalClientId => connection != null ? connection.LocalClientId : 0;
        /// <summary>
        /// A null join code from the connection becomes an empty string. With no connection,
        /// MaxPlayers reports 4, the same value the empty session uses.
        /// </summary>
        public string JoinCode => connection != null ? (connection.JoinCode ?? string.Empty) : string.Empty;
        public int MaxPlayers => connection != null ? connection.MaxPlayers : 4;

        /// <summary>
        /// Roster never returns null: callers get the shared empty roster instead, and
        /// IsRosterReady tells them whether the real one exists.
        /// </summary>
        public IRoomRoster Roster => roster != null ? (IRoomRoster)roster : EmptyRoomRoster.Instance;
        public bool IsRosterReady => roster != null;

        public RoomPhase Phase => director != null ? director.CurrentPhase : RoomPhase.None;
        public bool GameStarted => director != null && director.GameStarted;
        public double? DepartureDeadline => null;

        /// <summary>
        /// Handlers go straight onto the connection's OnSessionEnded event. Removing through a
        /// different NgoRoomSession instance therefore still works, as long as it wraps the same
        /// connection. With no connection, the handler is dropped.
        /// </summary>
        public event System.Action<string> OnEnded
        {
            add { if (connection != null) connection.OnSessionEnded += value; }
            remove { if (connection != null) connection.OnSessionEnded -= value; }
        }

        public void RequestKick(ulong clientId)
        {
            // Kicking is allowed only for the host, and only during the waiting room phase.
            if (connection == null || !connection.IsHost || Phase != RoomPhase.WaitingRoom) return;
            // The host cannot kick itself, and an id that is not in the roster is ignored. The
            // roster marks the client as kicked before the connection disconnects it.
            if (clientId == LocalClientId || !Roster.TryGet(clientId, out _)) return;
            if (roster != null) roster.MarkKickedServer(clientId);
            connection.KickClient(clientId, "방장이 방에서 내보냈습니다.");
        }

        /// <summary>
        /// Without a roster the mode reads as Campaign, so Endless is false and mode requests are
        /// dropped.
        /// </summary>
        public CallaDex.Network.Proto.RunMode Mode => roster != null
            ? roster.Mode : CallaDex.Network.Proto.RunMode.Campaign;

        public void RequestMode(CallaDex.Network.Proto.RunMode mode)
        {
            roster?.RequestMode(mode);
        }

        public bool Endless => Mode == CallaDex.Network.Proto.RunMode.Endless;

        public void RequestEndless(bool enabled)
        {
            roster?.RequestEndless(enabled);
        }

        public bool FriendlyFire => roster != null && roster.FriendlyFire;

        /// <summary>
        /// With no roster, the settings version is 0 and friendly fire is off and cannot be
        /// changed.
        /// </summary>
        public uint SettingsVersion => roster != null ? roster.SettingsVersion : 0;
        public bool CanChangeFriendlyFire => roster != null && roster.CanChangeFriendlyFire;

        public void RequestFriendlyFire(bool enabled)
        {
            if (roster != null) roster.RequestFriendlyFire(enabled);
        }

        public void StartParade()
        {
            // The departure is tagged with the current settings version from the roster, which is
            // 0 when there is no roster.
            if (director == null) return;
            director.BeginDeparture(SettingsVersion);
        }

        public void ReturnToRoom()
        {
            // Only the host can send everyone back to the waiting room.
            if (connection == null || !connection.IsHost || director == null) return;
            director.ReturnToWaitingRoom();
        }

        public void Leave(RoomLeaveReason reason = RoomLeaveReason.Quit)
        {
            if (connection == null) return;
            // 떠나는 입구가 남길 이유를 NGO 구현체의 Leave는 받지 않는다.
            connection.Leave();
        }
    }

    /// <summary>명단이 없을 때 쓰는 빈 명단.</summary>
    internal sealed class EmptyRoomRoster : IRoomRoster
    {
        public static readonly EmptyRoomRoster Instance = new EmptyRoomRoster();
        private static readonly PlayerLobbyState[] Nobody = System.Array.Empty<PlayerLobbyState>();

        private EmptyRoomRoster() { }

        public event System.Action OnChanged { add { } remove { } }
        public int Count => 0;
        public IEnumerable<PlayerLobbyState> Entries() => Nobody;

        public bool TryGet(ulong clientId, out PlayerLobbyState state)
        {
            state = default;
            return false;
        }

        public bool TryGetOwner(CharacterId id, out ulong clientId)
        {
            clientId = 0;
            return false;
        }

        /// <summary>
        /// With no guests the check is vacuously true, so a host alone counts as all guests ready.
        /// The request methods do nothing.
        /// </summary>
        public bool AllGuestsReady() => true;
        public void RequestReady(bool ready) { }
        public void RequestCharacter(int character) { }
        public void RequestCharacterStep(int direction) { }
        public void RequestDisplayName(string displayName) { }
        public void RequestMicrophone(bool enabled) { }
    }

    /// <summary>
    /// 다른 진입점에서 대기실을 조종한다.
    /// </summary>
    public static class RoomSession
    {
        /// <summary>다른 세션 구현체(전용 서버). null 이면 로컬 NGO 연결.</summary>
        public static IRoomSession Dedicated { get; set; }

        public static IRoomSession Current
        {
            get
            {
                // A dedicated session is used only while it is active; an inactive one falls
                // through to the local lookup.
                if (Dedicated != null && Dedicated.IsActive) return Dedicated;

                var nc = ConnectionManager.Active;
                var r = SceneObjects<LobbyRoster>.FindAny();
                // Empty is returned only when neither a connection nor a roster exists. Either one
                // alone still yields an NgoRoomSession, with the other left null.
                if (nc == null && r == null) return Empty;
                // The director is looked up on the roster's own GameObject, so it is found only
                // when both components sit on the same object.
                var d = r != null ? r.GetComponent<SessionDirector>() : null;
                // A new wrapper is built on every read, so callers cannot rely on getting the same
                // reference from one read to the next.
                return new NgoRoomSession(nc, r, d);
            }
        }

        private static readonly EmptyRoomSession Empty = new EmptyRoomSession();

        /// <summary>
        /// Fallback used when there is no session: inactive, phase None, four max players, and
        /// every request a no-op.
        /// </summary>
        private sealed class EmptyRoomSession : IRoomSession
        {
            public bool IsActive => false;
            public ulong LocalClientId => 0;
            public string JoinCode => string.Empty;
            public int MaxPlayers => 4;
            public IRoomRoster Roster => EmptyRoomRoster.Instance;
            public bool IsRosterReady => false;
            public RoomPhase Phase => RoomPhase.None;
            public bool GameStarted => false;
            public double? DepartureDeadline => null;
            public event System.Action<string> OnEnded { add { } remove { } }
            public void RequestKick(ulong clientId) { }
            public void StartParade() { }
            public void ReturnToRoom() { }
            public void Leave(RoomLeaveReason reason = RoomLeaveReason.Quit) { }
        }
    }

    /// <summary>플레이어별 주행 기록.</summary>
    [System.Serializable]
    public struct PlayerRunStats : INetworkSerializable, System.IEquatable<PlayerRunStats>
    {
        public int Seat;
        public FixedString32Bytes DisplayName;
        public int Character;
        public bool Left;
        public int Carried;

        public int Stone, Sand, Wood, RoadsPlaced;
        public float DistanceMoved;
        public int Executions;
        public float EmoteSeconds;

        /// <summary>
        /// Fields are written and read in this order, not in declaration order (Carried comes after
        /// Wood). Both peers must share this order, so reordering or inserting a field changes the
        /// wire format.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref Seat);
            serializer.SerializeValue(ref DisplayName);
            serializer.SerializeValue(ref Character);
            serializer.SerializeValue(ref Left);
            serializer.SerializeValue(ref Stone);
            serializer.SerializeValue(ref Sand);
            serializer.SerializeValue(ref Wood);
            serializer.SerializeValue(ref Carried);
            serializer.SerializeValue(ref RoadsPlaced);
            serializer.SerializeValue(ref DistanceMoved);
            serializer.SerializeValue(ref Executions);
            serializer.SerializeValue(ref EmoteSeconds);
        }

        public bool Equals(PlayerRunStats other)
            => Seat == other.Seat
            && DisplayName.Equals(other.DisplayName)
            && Character == other.Character
            && Left == other.Left
            && Stone == other.Stone
            && Sand == other.Sand
            && Wood == other.Wood
            && Carried == other.Carried
            && RoadsPlaced == other.RoadsPlaced
            && Executions == other.Executions
            && EmoteSeconds.Equals(other.EmoteSeconds)
            && DistanceMoved.Equals(other.DistanceMoved);

        public override bool Equals(object obj) => obj is PlayerRunStats s && Equals(s);

        /// <summary>
        /// HashCode.Combine takes at most eight values, so the twelve fields are folded through two
        /// inner Combine calls. The outer call then uses exactly eight values.
        /// </summary>
        public override int GetHashCode()
            => System.HashCode.Combine(System.HashCode.Combine(Seat, DisplayName, Character, Left), Stone, Sand, Wood,
                Carried, RoadsPlaced, DistanceMoved, System.HashCode.Combine(Executions, EmoteSeconds));
    }

    /// <summary>대기실 한 줄.</summary>
    public struct PlayerLobbyState : INetworkSerializable, System.IEquatable<PlayerLobbyState>
    {
        public ulong ClientId;
        public int Seat;

        public bool IsReady;
        public bool IsHost;
        public bool IsMicrophoneEnabled;
        public FixedString32Bytes DisplayName;

        public int Character;

        /// <summary>
        /// The order of these calls defines the wire layout of a lobby row and must stay identical
        /// on sender and receiver.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref ClientId);
            serializer.SerializeValue(ref Seat);
            serializer.SerializeValue(ref IsReady);
            serializer.SerializeValue(ref IsHost);
            serializer.SerializeValue(ref IsMicrophoneEnabled);
            serializer.SerializeValue(ref DisplayName);
            serializer.SerializeValue(ref Character);
        }

        public bool Equals(PlayerLobbyState other)
            => ClientId == other.ClientId
            && Seat == other.Seat
            && IsReady == other.IsReady
            && IsHost == other.IsHost
            && IsMicrophoneEnabled == other.IsMicrophoneEnabled
            && Character == other.Character
            && DisplayName.Equals(other.DisplayName);

        public override bool Equals(object obj) => obj is PlayerLobbyState s && Equals(s);

        public override int GetHashCode()
            => System.HashCode.Combine(ClientId, Seat, IsReady, IsHost, IsMicrophoneEnabled, Character, DisplayName);
    }
}
