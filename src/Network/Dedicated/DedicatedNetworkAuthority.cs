using System;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 전용 서버 세션의 권위자. 판정은 언제나 서버가 하므로 이 클라이언트는 권위를 갖지 않는다.
    /// 접속자 드나듦은 방 덮개(DedicatedRoomState)가 알린다.
    /// </summary>
    public sealed class DedicatedNetworkAuthority : INetworkAuthority
    {
        private readonly DedicatedSessionClient client;

        public DedicatedNetworkAuthority(DedicatedSessionClient client)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public bool IsAuthority => false;
        public bool IsSessionActive => client.IsWelcomed;
        public ulong LocalClientId => client.LocalClientId;
        public bool IsRoomHost => IsSessionActive && LocalClientId != 0UL && client.Room.HostClientId == LocalClientId;

        // The server holds authority for the whole session, and joins and leaves are read from the room.
        public event Action OnAuthorityGained { add { } remove { } }
        public event Action<ulong> OnClientConnected { add { } remove { } }
        public event Action<ulong> OnClientDisconnected { add { } remove { } }
    }
}
