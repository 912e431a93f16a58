/*
 * Decides whether a player's cart action request is accepted. The ledger must admit the request's
 * context, and the request id must be nonzero and strictly greater than the last id accepted from
 * that player. Reset forgets all players.
 */
using System.Collections.Generic;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Cart
{
    /// <summary>The one native ledger rule for mutating cart actions.</summary>
    public sealed class CartActionRequestGate
    {
        /// <summary>
        /// Holds the last accepted request id per player; a player with no entry is treated as 0.
        /// </summary>
        readonly Dictionary<ulong, uint> last = new();

        public bool Accept(AdvanceLedger ledger, ulong playerId, CartActionRequest request)
        {
            if (playerId == 0 || request == null || !AdvanceGate.ServerAccepts(ledger.Admit(request.Context)))
                return false;
            last.TryGetValue(playerId, out var previous);
            // After id 5 is accepted, ids 5 and 3 are rejected and 6 is accepted; the ledger
            // admission above runs even for ids that are then refused here.
            if (request.RequestId == 0 || request.RequestId <= previous) return false;
            last[playerId] = request.RequestId;
            return true;
        }

        public void Reset() => last.Clear();
    }
}
