/*
 * Envelope messaging for an advance session: send to the authority, broadcast or send to one
 * player, plus two receive events, one carrying a player id.
 */
using System;
using CallaDex.Core;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    public interface IAdvanceLink
    {
        bool IsAuthority { get; }

        ulong LocalPlayerId { get; }

        AdvanceSession Session { get; }

        AdvanceAuthority Authority { get; }

        void SendToAuthority(Envelope envelope);

        event Action<ulong, Envelope> RequestReceived;

        void Broadcast(Envelope envelope);

        void SendTo(ulong playerId, Envelope envelope);

        event Action<Envelope> Received;
    }
}
