using CallaDex.Combat;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>The stun state as read for a player.
    ///
    /// Read-only: it answers "is this player stunned at the server's
    /// present?" from the session's <c>MovementEffects</c> state through
    /// <c>StunView</c>. Nothing here writes the effects state; it only
    /// observes it.
    ///
    /// The player id comes from the dedicated identity's <c>ClientId</c>.
    /// Without one, it comes from the owner id of a spawned NetworkObject
    /// through <see cref="AdvancePlayerId"/>. When neither is available,
    /// player id 1 is used.</summary>
    public static class PlayerStun
    {
        public static bool IsStunned(GameObject actor)
        {
            // A destroyed or missing actor counts as not stunned.
            if (actor == null)
            {
                return false;
            }

            ulong playerId = PlayerId(actor);
            // A zero id is treated as not stunned without reading the effects state; an identity's
            // ClientId of 0 lands here.
            return playerId != 0
                && StunView.Active(
                    AdvanceLink.Current.Session.MovementEffects,
                    CombatantKind.Player,
                    playerId,
                    CombatPlayers.ServerNow());
        }

        public static ulong PlayerId(GameObject actor)
        {
            // The identity wins over the NetworkObject owner, even when both are present.
            DedicatedPlayerIdentity identity = actor.GetComponentInParent<DedicatedPlayerIdentity>();
            if (identity != null)
            {
                return identity.ClientId;
            }

            NetworkObject networkObject = actor.GetComponentInParent<NetworkObject>();
            // The owner id is only used once the object is spawned; otherwise the fallback id 1 is
            // returned, so an unspawned actor reads player 1's stun state.
            return networkObject != null && networkObject.IsSpawned
                ? AdvancePlayerId.FromNgo(networkObject.OwnerClientId)
                : 1UL;
        }
    }
}
