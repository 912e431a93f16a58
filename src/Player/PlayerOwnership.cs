using CallaDex.Network;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 조작 자격의 단일 판단.
    /// 캐릭터를 조종할 수 있는지 묻는 코드가 모두 같은 식을 쓰도록 한곳에 둔다.
    /// </summary>
    public static class PlayerOwnership
    {
        /// <summary>이 캐릭터를 지금 조종할 수 있는지.</summary>
        public static bool CanControl(Component player)
        {
            if (player == null) return false;

            // A dedicated identity decides first, even when no network session is active.
            var dedicated = TryDedicated(player);
            if (dedicated.HasValue) return dedicated.Value;

            // With no active session, such as offline play, every character can be controlled.
            if (!NetworkAuthority.IsSessionActive) return true;
            var networkObject = player.GetComponentInParent<NetworkObject>();
            // An object that is not spawned yet cannot be controlled during a session, even if it
            // is owned.
            return networkObject != null && networkObject.IsSpawned && networkObject.IsOwner;
        }

        /// <summary>
        /// 전용 세션의 식별로 조작 대상을 정한다. 대상을 알 수 없으면 null.
        /// </summary>
        public static bool? TryDedicated(Component anyOfPlayer)
        {
            if (anyOfPlayer == null) return null;

            var identity = anyOfPlayer.GetComponentInParent<DedicatedPlayerIdentity>();
            if (identity != null)
                return identity.IsLocal;

            var dedicated = NetworkAuthority.Dedicated;
            // In an active dedicated session, an object without an identity belongs to no local
            // player.
            if (dedicated != null && dedicated.IsSessionActive)
                return false;

            return null;
        }
    }
}
