/*
 * Holds the last accepted RoomSnapshot as plain properties and a list of lobby entries. Apply
 * accepts a snapshot from a different room code, or a newer version of the same room. It then
 * replaces every field and the whole member list and raises OnChanged. Clear returns everything to
 * its empty values. Lookups scan the list in order and return the first match.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 서버의 RoomSnapshot 을 비추는 메모리 덮개. 방의 실재는 서버에 있다.
    /// </summary>
    public sealed class DedicatedRoomState
    {
        /// <summary>
        /// The whole list is replaced on each Apply and emptied by Clear. It is never edited one
        /// entry at a time.
        /// </summary>
        readonly List<PlayerLobbyState> entries = new List<PlayerLobbyState>();

        public string RoomCode { get; private set; } = string.Empty;
        public ulong HostClientId { get; private set; }
        public RoomPhase Phase { get; private set; }
        public int MaxPlayers { get; private set; }
        public uint Version { get; private set; }
        public bool FriendlyFire { get; private set; }
        public RunMode Mode { get; private set; } = RunMode.Campaign;
        public bool Endless => Mode == RunMode.Endless;
        public uint SettingsVersion { get; private set; }

        public event Action OnChanged;

        public int Count => entries.Count;
        /// <summary>
        /// This returns the live list itself, so it changes on the next Apply or Clear.
        /// </summary>
        public IEnumerable<PlayerLobbyState> Entries() => entries;

        public bool TryGet(ulong clientId, out PlayerLobbyState state)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                // The first entry with a matching ClientId wins.
                if (entries[i].ClientId == clientId)
                {
                    state = entries[i];
                    return true;
                }
            }
            state = default;
            return false;
        }

        public bool TryGetOwner(CharacterId id, out ulong clientId)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                // The first member whose Character equals the id is the owner.
                if (entries[i].Character == (int)id)
                {
                    clientId = entries[i].ClientId;
                    return true;
                }
            }
            clientId = 0UL;
            return false;
        }

        public bool AllGuestsReady()
        {
            for (int i = 0; i < entries.Count; i++)
            {
                // Only guests are checked, so an unready host is ignored. For example, a room with
                // an unready host and one ready guest gives true, and an empty room also gives
                // true.
                if (!entries[i].IsHost && !entries[i].IsReady) return false;
            }
            return true;
        }

        /// <summary>같은 방의 낡은 덮개는 버리고 바뀜 기별을 내지 않는다.</summary>
        public bool Apply(RoomSnapshot snapshot)
        {
            if (snapshot == null) return false;
            // For example, after room "X" at version 5 is applied, versions 5 and 4 of "X" are
            // rejected, while room "Y" at version 1 is accepted.
            if (string.Equals(RoomCode, snapshot.RoomCode, StringComparison.Ordinal) &&
                snapshot.Version <= Version) return false;

            RoomCode = snapshot.RoomCode ?? string.Empty;
            HostClientId = snapshot.HostClientId;
            Phase = ToRoomPhase(snapshot.Phase);
            MaxPlayers = (int)snapshot.MaxPlayers;
            Version = snapshot.Version;
            FriendlyFire = snapshot.Settings?.FriendlyFire ?? false;
            // A missing Settings gives Unspecified, and then the Endless flag decides: true gives
            // Endless, false or missing gives Campaign.
            Mode = snapshot.Settings?.Mode ?? RunMode.Unspecified;
            if (Mode == RunMode.Unspecified)
                Mode = snapshot.Settings?.Endless ?? false ? RunMode.Endless : RunMode.Campaign;
            SettingsVersion = snapshot.Settings?.SettingsVersion ?? 0;
            entries.Clear();
            foreach (RoomMember member in snapshot.Members) entries.Add(ToLobbyState(member));
            // OnChanged fires only after every field and entry has been replaced, so handlers see
            // a complete state.
            OnChanged?.Invoke();
            return true;
        }

        static RoomPhase ToRoomPhase(CallaDex.Network.Proto.RoomPhase phase)
        {
            switch (phase)
            {
                case CallaDex.Network.Proto.RoomPhase.Waiting: return RoomPhase.WaitingRoom;
                case CallaDex.Network.Proto.RoomPhase.Departing: return RoomPhase.Departing;
                case CallaDex.Network.Proto.RoomPhase.InGame: return RoomPhase.Stage;
                // Any phase not listed, including unknown values, maps to None.
                default: return RoomPhase.None;
            }
        }

        /// <summary>방에서 떨어지면 덮개를 비운다. 옛 명단이 그대로 남지 않게 한다.</summary>
        public void Clear()
        {
            // An already empty state returns without raising OnChanged, so repeated clears send no
            // repeated events.
            if (entries.Count == 0 && Version == 0U) return;
            entries.Clear();
            RoomCode = string.Empty;
            HostClientId = 0UL;
            Phase = RoomPhase.None;
            MaxPlayers = 0;
            Version = 0U;
            FriendlyFire = false;
            Mode = RunMode.Campaign;
            SettingsVersion = 0U;
            OnChanged?.Invoke();
        }

        static PlayerLobbyState ToLobbyState(RoomMember member)
        {
            // The display name goes through LobbyRoster.NormalizeDisplayName before it is stored
            // as a FixedString32Bytes.
            return new PlayerLobbyState
            {
                ClientId = member.ClientId,
                Seat = member.Seat,
                IsReady = member.Ready,
                IsHost = member.Host,
                IsMicrophoneEnabled = member.MicrophoneEnabled,
                DisplayName = new FixedString32Bytes(LobbyRoster.NormalizeDisplayName(member.DisplayName)),
                Character = member.Character,
            };
        }
    }
}
