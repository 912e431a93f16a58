/*
 * Holds the network client id and seat given to a player replica, and keeps the component
 * registered in SceneObjects from Awake until it is destroyed.
 */
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>전용 네트워크 플레이어 복제본이 원격 피어의 연결 정체성을 들고 있는다.</summary>
    public sealed class DedicatedPlayerIdentity : MonoBehaviour
    {
        private void OnDestroy()
        {
            SceneObjects<DedicatedPlayerIdentity>.Unregister(this);
        }

        public ulong ClientId { get; private set; }
        /// <summary>
        /// Stays -1 until Assign is called.
        /// </summary>
        public int Seat { get; private set; } = -1;

        /// <summary>
        /// A ClientId of 0, the value before Assign, never counts as local.
        /// </summary>
        public bool IsLocal => ClientId != 0 && ClientId == NetworkAuthority.LocalClientId;

        private void Awake()
        {
            SceneObjects<DedicatedPlayerIdentity>.Register(this);
        }

        public void Assign(ulong clientId, int seat)
        {
            ClientId = clientId;
            Seat = seat;
        }
    }
}
