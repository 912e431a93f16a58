using System;
using System.Collections.Generic;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 전용 서버 세션의 권위자. 판정은 언제나 서버가 하므로 이 클라이언트는 권위를 갖지 않는다.
    /// 접속자 드나듦은 방 덮개(DedicatedRoomState)의 명단 변화로 알린다.
    /// </summary>
    public sealed class DedicatedNetworkAuthority : INetworkAuthority
    {
        private readonly DedicatedSessionClient client;
        private readonly HashSet<ulong> members = new HashSet<ulong>();

        public DedicatedNetworkAuthority(DedicatedSessionClient client)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
            client.Room.OnChanged += HandleRoomChanged;
        }

        public bool IsAuthority => false;
        public bool IsSessionActive => client != null && client.IsWelcomed;
        public ulong LocalClientId => client != null ? client.LocalClientId : 0UL;
        public bool IsRoomHost => IsSessionActive && LocalClientId != 0UL && client.Room.HostClientId == LocalClientId;

        // The server holds authority for the whole session, so it is never gained here.
        public event Action OnAuthorityGained { add { } remove { } }
        public event Action<ulong> OnClientConnected;
        public event Action<ulong> OnClientDisconnected;

        private void HandleRoomChanged()
        {
            var current = new HashSet<ulong>();
            foreach (PlayerLobbyState entry in client.Room.Entries()) current.Add(entry.ClientId);

            var left = new List<ulong>();
            foreach (ulong clientId in members)
            {
                if (!current.Contains(clientId)) left.Add(clientId);
            }
            var joined = new List<ulong>();
            foreach (ulong clientId in current)
            {
                if (!members.Contains(clientId)) joined.Add(clientId);
            }

            // The remembered roster is replaced before the events run, so a handler that reads
            // the room sees the same members as this authority.
            members.Clear();
            members.UnionWith(current);
            foreach (ulong clientId in left) OnClientDisconnected?.Invoke(clientId);
            foreach (ulong clientId in joined) OnClientConnected?.Invoke(clientId);
        }
    }
}
