/*
 * Points Unity Transport straight at an address and port, with no relay or lobby step in between.
 * The constructor fixes a default host address and port, and the rest of the class falls back to
 * them. PrepareHostAsync listens on every interface and returns an "address:port" join code. If
 * that address is loopback, it shows a LAN IPv4 address from LanAddressResolver instead.
 * PrepareJoinAsync reads a code through TryParseEndpoint and sets the transport to connect there.
 * Every method returns a task that has already completed, and keep-alive and cleanup do no work.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 로컬 직접 접속 세션. Relay·Lobby 클라우드가 필요 없다.
    /// LAN/VPN처럼 주소에 바로 닿는 환경에서 쓴다.
    ///
    /// 코드 형식: <c>"&lt;주소&gt;:&lt;포트&gt;"</c> (예: <c>192.168.0.10:7777</c>), 포트 생략 시 기본 포트 사용.
    /// </summary>
    public sealed class DirectSessionProvider : ISessionProvider
    {
        /// <summary>서버는 모든 인터페이스에서 대기한다 (0.0.0.0).</summary>
        private const string ListenAllInterfaces = "0.0.0.0";

        private readonly UnityTransport transport;
        private readonly string hostAddress;
        private readonly ushort hostPort;

        public DirectSessionProvider(UnityTransport transport, string hostAddress, ushort hostPort)
        {
            this.transport = transport;
            // A blank address falls back to the loopback literal, and any other address is trimmed
            // before it is stored.
            this.hostAddress = string.IsNullOrWhiteSpace(hostAddress) ? "127.0.0.1" : hostAddress.Trim();
            // A port of 0 counts as unset and becomes 7777.
            this.hostPort = hostPort == 0 ? (ushort)7777 : hostPort;
        }

        public SessionMode Mode => SessionMode.Direct;

        public Task<SessionResult> PrepareHostAsync(int maxPlayers)
        {
            if (transport == null)
                return Task.FromResult(SessionResult.Fail("UnityTransport 를 찾지 못했다."));

            // The third argument is the listen address, so the server binds to all interfaces
            // while the connection data still holds hostAddress.
            transport.SetConnectionData(hostAddress, hostPort, ListenAllInterfaces);

            var display = hostAddress;
            // A loopback host address is useless to other machines, so the displayed code uses the
            // LAN address when one is found and keeps the loopback text when none is.
            if (LanAddressResolver.IsLoopback(hostAddress)
                && LanAddressResolver.TryGetLocalIPv4(out var lanAddress))
            {
                display = lanAddress;
            }
            return Task.FromResult(SessionResult.Ok($"{display}:{hostPort}"));
        }

        public Task<SessionResult> PrepareJoinAsync(string joinCode)
        {
            if (transport == null)
                return Task.FromResult(SessionResult.Fail("UnityTransport 를 찾지 못했다."));

            // When parsing fails, the transport keeps its earlier connection data.
            if (!TryParseEndpoint(joinCode, out var address, out var port))
                return Task.FromResult(SessionResult.Fail("주소 형식이 \"127.0.0.1:7777\" 이어야 한다."));

            transport.SetConnectionData(address, port);
            return Task.FromResult(SessionResult.Ok($"{address}:{port}"));
        }

        public Task KeepAliveAsync() => Task.CompletedTask;

        public Task CleanupAsync(bool wasHost) => Task.CompletedTask;

        private bool TryParseEndpoint(string raw, out string address, out ushort port)
        {
            // The outputs start as the constructor's defaults, so a code without a port connects
            // on hostPort.
            address = hostAddress;
            port = hostPort;

            if (string.IsNullOrWhiteSpace(raw))
                return false;

            var trimmed = raw.Trim();
            var separator = trimmed.LastIndexOf(':');
            if (separator < 0)
            {
                // 포트 생략 → 기본 포트.
                address = trimmed;
                return true;
            }

            address = trimmed[..separator];
            var portText = trimmed[(separator + 1)..];
            // A port that is not numeric or is out of range, such as "99999", only logs a warning
            // and falls back to hostPort instead of failing.
            if (!ushort.TryParse(portText, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                Debug.LogWarning($"{nameof(DirectSessionProvider)}: 포트 \"{portText}\" 를 읽지 못해 {hostPort} 를 쓴다.");
                port = hostPort;
            }

            // A code like ":7777" leaves an empty address and is rejected here.
            return !string.IsNullOrWhiteSpace(address);
        }
    }
}
