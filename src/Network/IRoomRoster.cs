/*
 * Room membership: lobby states keyed by client id, lookup of the client owning a character, a
 * guest readiness check, an OnChanged event, and void requests for ready flag, character, name and
 * microphone.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.Network
{
    public interface IRoomRoster
    {
        event Action OnChanged;

        int Count { get; }

        IEnumerable<PlayerLobbyState> Entries();

        bool TryGet(ulong clientId, out PlayerLobbyState state);

        bool TryGetOwner(CharacterId id, out ulong clientId);

        bool AllGuestsReady();

        void RequestReady(bool ready);

        void RequestCharacter(int character);

        void RequestCharacterStep(int direction);

        void RequestDisplayName(string displayName);

        void RequestMicrophone(bool enabled);
    }
}
