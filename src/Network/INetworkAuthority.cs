using System;

namespace CallaDex.Network
{
    /// <summary>
    /// 월드의 권위.
    /// </summary>
    public interface INetworkAuthority
    {
        bool IsAuthority { get; }

        bool IsSessionActive { get; }

        ulong LocalClientId { get; }

        event Action OnAuthorityGained;
        event Action<ulong> OnClientConnected;
        event Action<ulong> OnClientDisconnected;

        /// <summary>방 호스트 여부. 기본은 권위와 같다.</summary>
        bool IsRoomHost => IsAuthority;
    }
}
