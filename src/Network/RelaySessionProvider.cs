/*
 * Prepares a multiplayer session through Unity Relay and a private Unity Lobby, so players outside
 * the local network can reach a host running on a player's own machine. The host signs in, creates
 * a Relay allocation and its join code, points the UnityTransport at the chosen relay endpoint,
 * then creates a private lobby whose member-only data carries that join code; the lobby code is
 * what the host shares. A joiner goes the other way: lobby code, then the stored relay join code,
 * then joining the allocation and setting up the transport. The joinedLobby field links the two
 * prepare methods to the heartbeat and cleanup calls. Errors come back as SessionResult.Fail
 * messages instead of escaping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Networking.Transport.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// Unity Gaming Services 의 Relay 를 써서 Internet 망 밖의 친구가 같은 게임에 참가한다.
    /// Relay 가 호스트에 들어오는 경로를 대신 뚫어 주므로
    /// 호스팅은 방장의 PC 에서 계속 돌고, Dedicated 서버 호스팅 없이 비용이 0이다.
    ///
    /// 전송 계층이 NGO 의 `UnityTransport` 로 바뀐다는 점만 IpSessionProvider 와 다르고,
    /// 씬 진입·호스트 이관·세션 종료 로직은 이 아래 계층이 맡으므로 `NetworkSessionManager` 와 `RunBackground`
    /// 의 동작은 세션 출처(SessionMode)와 무관하게 같다.
    /// </summary>
    public sealed class RelaySessionProvider : ISessionProvider
    {
        /// <summary>Lobby 의 멤버에게 보이는 Data 에 넣는 Key 이름. ≤12자.</summary>
        private const string RelayJoinCodeKey = "relayJoinCode";

        /// <summary>Lobby 를 만들 때 쓰는 방 이름.</summary>
        private const string LobbyName = "왕의 행차";

        /// <summary>
        /// Each Prepare method checks this for null before doing any work, and ApplyRelayData
        /// writes the relay settings into it.
        /// </summary>
        private readonly UnityTransport transport;
        /// <summary>
        /// This is only the preferred endpoint type. SelectEndpoint falls back to the first
        /// endpoint Relay offers when no endpoint matches.
        /// </summary>
        private readonly RelayConnectionType connectionType;

        /// <summary>방장이 만들었거나 참가자가 들어간 Lobby.</summary>
        private Lobby joinedLobby;

        public RelaySessionProvider(UnityTransport transport, RelayConnectionType connectionType = RelayConnectionType.Dtls)
        {
            this.transport = transport;
            this.connectionType = connectionType;
        }

        public SessionMode Mode => SessionMode.Relay;

        /// <summary>Host 가 넘겨주는 초대 코드(Lobby Code). 만들기 전에는 null.</summary>
        public string LobbyCode => joinedLobby?.LobbyCode;

        /// <summary>
        /// Sign-in has to succeed before any Relay or Lobby call. For example, maxPlayers 4 asks
        /// Relay for 3 connections but creates a lobby with 4 slots, because the host also counts
        /// as a lobby member. A maxPlayers of 1 or less still requests 1 connection.
        /// </summary>
        public async Task<SessionResult> PrepareHostAsync(int maxPlayers)
        {
            if (transport == null)
            {
                return SessionResult.Fail("UnityTransport 를 찾지 못했다.");
            }

            var signedIn = await EnsureSignedInAsync();
            if (signedIn != null)
            {
                return SessionResult.Fail(signedIn);
            }

            try
            {
                // 방장은 Host 본인이 한 자리를 차지하므로 접속할 사람 수는 하나 적다.
                var allocation = await RelayService.Instance.CreateAllocationAsync(Mathf.Max(1, maxPlayers - 1));
                // This Relay join code is not the invite code. It goes only into the lobby data,
                // and joiners read it from there.
                var joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
                Debug.Log($"{nameof(RelaySessionProvider)}: Relay 할당 {allocation.AllocationId} 을 만들었다 "
                    + $"(maxConnections={Mathf.Max(1, maxPlayers - 1)}).");
                var endpoint = SelectEndpoint(allocation.ServerEndpoints);
                // The host passes no host connection data, so ApplyRelayData uses the host's own
                // connection data in that position.
                ApplyRelayData(endpoint, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData, null);

                var options = new CreateLobbyOptions
                {
                    IsPrivate = true, // 공개 목록에 안 뜬다 — 초대 코드를 받은 사람만 들어온다.
                    Data = new Dictionary<string, DataObject>
                    {
                        {
                            RelayJoinCodeKey,
                            new DataObject(DataObject.VisibilityOptions.Member, joinCode)
                        }
                    }
                };
                joinedLobby = await LobbyService.Instance.CreateLobbyAsync(LobbyName, maxPlayers, options);
                // The lobby code returned here is what joiners type into PrepareJoinAsync.
                return SessionResult.Ok(joinedLobby.LobbyCode);
            }
            catch (Exception exception)
            {
                return SessionResult.Fail(Describe(exception));
            }
        }

        /// <summary>
        /// The code is trimmed and upper-cased before the lookup, so " abcd12 " is searched as
        /// "ABCD12".
        /// </summary>
        public async Task<SessionResult> PrepareJoinAsync(string joinCode)
        {
            if (transport == null)
            {
                return SessionResult.Fail("UnityTransport 를 찾지 못했다.");
            }

            if (string.IsNullOrWhiteSpace(joinCode))
            {
                return SessionResult.Fail("초대 코드를 입력해야 한다.");
            }

            var signedIn = await EnsureSignedInAsync();
            if (signedIn != null)
            {
                return SessionResult.Fail(signedIn);
            }

            try
            {
                joinedLobby = await LobbyService.Instance.JoinLobbyByCodeAsync(joinCode.Trim().ToUpperInvariant());

                // By this point the lobby has already been joined and joinedLobby is set. A later
                // CleanupAsync can therefore still remove this player from it.
                if (joinedLobby.Data == null
                    || !joinedLobby.Data.TryGetValue(RelayJoinCodeKey, out var dataObject)
                    || string.IsNullOrEmpty(dataObject.Value))
                {
                    return SessionResult.Fail("방에 접속 정보가 없다. 방장이 아직 준비 중일 수 있다.");
                }

                var allocation = await RelayService.Instance.JoinAllocationAsync(dataObject.Value);
                Debug.Log($"{nameof(RelaySessionProvider)}: Relay 할당 {allocation.AllocationId} 에 참가했다.");
                var endpoint = SelectEndpoint(allocation.ServerEndpoints);
                // HostConnectionData identifies the host's side of the allocation, so this
                // client's transport connects toward the host.
                ApplyRelayData(endpoint, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData, allocation.HostConnectionData);
                return SessionResult.Ok(joinedLobby.LobbyCode);
            }
            catch (Exception exception)
            {
                return SessionResult.Fail(Describe(exception));
            }
        }

        /// <summary>로비가 만료되지 않도록 Heartbeat 를 보낸다.</summary>
        public async Task KeepAliveAsync()
        {
            // Before a prepare succeeds, or after CleanupAsync, there is no lobby to keep alive,
            // so no request is sent.
            if (joinedLobby == null)
            {
                return;
            }

            try
            {
                await LobbyService.Instance.SendHeartbeatPingAsync(joinedLobby.Id);
            }
            catch (Exception exception)
            {
                // 잠깐의 실패로 세션을 끊지는 않는다 — 다음 주기에 다시 보낸다.
                Debug.LogWarning($"{nameof(RelaySessionProvider)}: 로비 하트비트 실패 - {Describe(exception)}");
            }
        }

        /// <summary>방을 정리한다. 빈 로비를 남기지 않는다.</summary>
        public async Task CleanupAsync(bool wasHost)
        {
            // The field is cleared before any await. A later heartbeat or a second cleanup call
            // then returns at once, even if the delete or remove below fails.
            var lobby = joinedLobby;
            joinedLobby = null;

            if (lobby == null)
            {
                return;
            }

            try
            {
                // The host deletes the whole lobby. A guest removes only itself, which needs a
                // signed-in PlayerId, so a guest that is not signed in sends nothing.
                if (wasHost)
                {
                    await LobbyService.Instance.DeleteLobbyAsync(lobby.Id);
                }
                else if (AuthenticationService.Instance.IsSignedIn)
                {
                    await LobbyService.Instance.RemovePlayerAsync(lobby.Id, AuthenticationService.Instance.PlayerId);
                }
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"{nameof(RelaySessionProvider)}: 로비 정리 실패 - {Describe(exception)}");
            }
        }

        /// <summary>Unity 서비스를 초기화하고 익명으로 로그인한다. 실패하면 이유 문자열을 돌려준다.</summary>
        private static async Task<string> EnsureSignedInAsync()
        {
            try
            {
                // Initialization and sign-in each run only when needed, so calling this again
                // after it succeeds costs no extra service calls. A null return means success, and
                // any string is the failure reason.
                if (UnityServices.State == ServicesInitializationState.Uninitialized)
                {
                    await UnityServices.InitializeAsync();
                }

                if (!AuthenticationService.Instance.IsSignedIn)
                {
                    await AuthenticationService.Instance.SignInAnonymouslyAsync();
                }

                return null;
            }
            catch (Exception exception)
            {
                return "Unity 서비스 로그인 실패 - " + Describe(exception);
            }
        }

        /// <summary>
        /// Relay 가 돌려준 접속 종단점 중 고른다. 기본은 dtls. 후보에 없으면 첫 번째로 대체하되
        /// WARN 을 남긴다 — 그 종단점은 이 망에서 막혀 있을 수 있어, 전송이 실패해도 원인이 코드 검증으로
        /// 가려져서는 안 된다.
        /// </summary>
        private RelayServerEndpoint SelectEndpoint(List<RelayServerEndpoint> endpoints)
        {
            // This exception is raised inside the caller's try block, so it reaches the UI as a
            // failed SessionResult.
            if (endpoints == null || endpoints.Count == 0)
            {
                throw new InvalidOperationException("Relay 가 접속 종단점을 주지 않았다.");
            }

            var wanted = ToEndpointName(connectionType);
            RelayServerEndpoint selected = null;
            // The first endpoint whose type name matches wins.
            foreach (var endpoint in endpoints)
            {
                if (endpoint.ConnectionType == wanted)
                {
                    selected = endpoint;
                    break;
                }
            }

            // The fallback is the first endpoint in Relay's list, whatever its type.
            if (selected == null)
            {
                selected = endpoints[0];
                Debug.LogWarning($"{nameof(RelaySessionProvider)}: 요청한 Relay 종단점 {wanted} 이 없어 "
                    + $"{selected.ConnectionType} 로 붙는다. 후보=[{DescribeEndpoints(endpoints)}]. "
                    + "이 망에서 그 경로가 막혀 있으면 약 1분 뒤 전송 실패로 세션이 닫힌다.");
            }

            Debug.Log($"{nameof(RelaySessionProvider)}: Relay 종단점 {selected.ConnectionType} "
                + $"{selected.Host}:{selected.Port} (secure={selected.Secure}, websocket={selected.ConnectionType == "wss"}) 를 골랐다. "
                + $"선호={wanted}, 후보=[{DescribeEndpoints(endpoints)}]");
            return selected;
        }

        private static string ToEndpointName(RelayConnectionType type)
        {
            // Every value other than Udp and Wss maps to "dtls".
            return type switch
            {
                RelayConnectionType.Udp => "udp",
                RelayConnectionType.Wss => "wss",
                _ => "dtls"
            };
        }

        /// <summary>선택한 종단점으로 NGO 의 Relay 경로를 구성한다 — 전송 계층만 바뀌고 호스트 이관은 그대로다.</summary>
        private void ApplyRelayData(RelayServerEndpoint endpoint, byte[] allocationId, byte[] key,
            byte[] connectionData, byte[] hostConnectionData)
        {
            // WebSockets follow the endpoint actually selected, not connectionType. If a requested
            // "wss" fell back to another type, WebSockets are turned off.
            var useWebSockets = endpoint.ConnectionType == "wss";
            transport.UseWebSockets = useWebSockets;
            // Relay reports the port as an int, and the transport takes a ushort. On the host,
            // hostConnectionData is null, so its own connectionData fills that slot.
            transport.SetRelayServerData(new RelayServerData(
                endpoint.Host,
                (ushort)endpoint.Port,
                allocationId,
                connectionData,
                hostConnectionData ?? connectionData,
                key,
                endpoint.Secure,
                useWebSockets));
        }

        private static string DescribeEndpoints(List<RelayServerEndpoint> endpoints)
        {
            // Each endpoint is listed as its type plus security, for example "dtls(secure),
            // udp(plain)", for the log messages in SelectEndpoint.
            var names = new List<string>(endpoints.Count);
            foreach (var endpoint in endpoints)
            {
                names.Add($"{endpoint.ConnectionType}({(endpoint.Secure ? "secure" : "plain")})");
            }
            return string.Join(", ", names);
        }

        /// <summary>
        /// Lobby and Relay exceptions get their service Reason added before the message, as "Relay
        /// 오류(reason): message". Any other exception gives only its message.
        /// </summary>
        private static string Describe(Exception exception)
        {
            if (exception is LobbyServiceException lobbyException)
            {
                return $"로비 오류({lobbyException.Reason}): {lobbyException.Message}";
            }

            if (exception is RelayServiceException relayException)
            {
                return $"Relay 오류({relayException.Reason}): {relayException.Message}";
            }

            return exception.Message;
        }
    }
}
