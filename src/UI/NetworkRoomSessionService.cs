/*
 * Runs room create and join requests as Unity coroutines, over either a Netcode ConnectionManager
 * or a DedicatedSessionClient, and reports each result once through a completed callback with a
 * success flag and a message. Each request first calls BeginRequest, which raises
 * requestGeneration and closes whatever the previous request still owned. Every coroutine keeps
 * its own generation and quits without calling back once that value is no longer current. The
 * connection being set up is owned through pendingConnection or pendingDedicated until
 * TryHandOffConnection takes it, host scene sync releases it, or failure, cancel or OnDisable
 * closes it.
 */
using System;
using System.Collections;
using Unity.Netcode;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Stage;

namespace CallaDex.UI
{
    public sealed class NetworkRoomSessionService : MonoBehaviour
    {
        /// <summary>
        /// Reported when JoinCodeParser classifies the code as Invalid, for dedicated joins and for
        /// every NGO mode except Direct.
        /// </summary>
        public const string JoinFormatGuide = "초대 코드는 영문과 숫자 6자리입니다. 다시 확인해 주세요.";
        public const string JoinTimedOut = "방을 찾지 못했습니다. 초대 코드를 확인해 주세요.";
        private const string NoConnection = "네트워크 서비스를 찾을 수 없습니다.";

        [Tooltip("참가 확정을 기다리는 최대 시간(초). 넘기면 스스로 나가고 실패로 알린다. NGO 경로에만 쓴다.")]
        [SerializeField, Min(1f)] private float joinTimeoutSeconds = 15f;

        /// <summary>
        /// Handlers and the objects they are subscribed on are kept in fields, so
        /// CancelPendingRequest can unsubscribe them and not only the coroutine that added them.
        /// </summary>
        private Action<ulong> connectedHandler;
        private Action<string> endedHandler;
        private ConnectionManager waitingConnection;
        private NetworkSceneManager synchronizingScenes;
        private NetworkSceneManager.OnSynchronizeDelegateHandler synchronizeHandler;
        /// <summary>
        /// Connections this service still owns and must close if the request is dropped; null once
        /// handed off, released to host sync, or given up after a failure.
        /// </summary>
        private ConnectionManager pendingConnection;
        private DedicatedSessionClient pendingDedicated;
        /// <summary>
        /// Incremented by every cancel; each coroutine compares its captured copy after every yield
        /// to learn whether it was superseded.
        /// </summary>
        private int requestGeneration;

        private void OnDisable() { CancelPendingRequest(); }

        // 비동기 참가 흐름을 세대로 무효화한다: 내 coroutine 이 깨어났을 때 더 새로운 요청이
        // 시작됐으면 COMPLETION 을 덮어쓰지 않고 스스로 물러난다.
        public void CancelPendingRequest()
        {
            requestGeneration++;
            // Handlers come off before the connection is left, so the abandoned join's
            // endedHandler does not react to this service's own Leave.
            ReleaseWaitHandlers();
            var direct = pendingConnection;
            var dedicated = pendingDedicated;
            // Fields are cleared before closing, so anything re-entering the service while the
            // connections close finds nothing pending.
            pendingConnection = null;
            pendingDedicated = null;
            CloseConnections(direct, dedicated);
        }

        // 남아 있던 연결의 소유권을 넘긴다 - 넘긴 뒤에는 OnDisable 이 와도 닫지 않는다.
        // 넘기기에 실패하면 연결을 닫는다.
        public bool TryHandOffConnection(Func<bool> handOff)
        {
            // Ownership leaves the fields before handOff runs, so HasPendingConnection is false
            // during the call.
            var direct = pendingConnection;
            var dedicated = pendingDedicated;
            pendingConnection = null;
            pendingDedicated = null;
            var delivered = false;
            // delivered stays false if handOff throws, so the finally closes the connections both
            // when handOff returns false and when it throws.
            try { delivered = handOff(); return delivered; }
            finally { if (!delivered) CloseConnections(direct, dedicated); }
        }

        // 진행 중이던 연결을 닫는다.
        private static void CloseConnections(ConnectionManager connection, DedicatedSessionClient dedicated)
        {
            // 정책상 나감이라 ToMenu 로 끊는다.
            if (dedicated != null) dedicated.Disconnect(DisconnectReason.ToMenu);
            if (connection != null) connection.Leave();
        }

        private int BeginRequest()
        {
            CancelPendingRequest();
            // The value after the increment is this request's identity; any later request or
            // cancel makes it stale.
            return requestGeneration;
        }

        public IEnumerator CreateRoom(SessionMode mode, string displayName, Action<bool, string> completed)
        {
            var generation = BeginRequest();
            if (mode == SessionMode.Dedicated)
            {
                yield return ConnectDedicated(JoinIntent.Create, string.Empty, displayName, completed, generation);
                yield break;
            }

            var connection = ResolveConnection();
            // Fails at once without taking ownership of anything.
            if (connection == null) { completed?.Invoke(false, NoConnection); yield break; }

            connection.SetDisplayName(displayName);
            // Owned before HostAsync starts, so a cancel while hosting is in progress closes it.
            pendingConnection = connection;
            var hosting = connection.HostAsync(mode);
            while (!hosting.IsCompleted && generation == requestGeneration) yield return null;
            // A newer request or a cancel has already closed this connection through
            // CancelPendingRequest, so no callback is made.
            if (generation != requestGeneration) yield break;
            if (hosting.IsFaulted || hosting.IsCanceled)
            {
                pendingConnection = null;
                connection.Leave();
                // 원인을 보이게 기록한다.
                if (hosting.IsFaulted) Debug.LogException(hosting.Exception, this);
                completed?.Invoke(false, "방을 여는 중 오류가 났습니다.");
                yield break;
            }
            var started = hosting.Result;
            // A failed result only drops ownership; a successful one keeps the host connection
            // pending until it is handed off or cancelled.
            if (!started.Success) pendingConnection = null;
            completed?.Invoke(started.Success, started.Success ? string.Empty : started.Error);
        }

        public IEnumerator JoinRoom(SessionMode mode, string rawCode, string displayName, Action<bool, string> completed)
        {
            var generation = BeginRequest();
            if (mode == SessionMode.Dedicated)
            {
                if (JoinCodeParser.Classify(rawCode, out var code) == JoinCodeKind.Invalid)
                { completed?.Invoke(false, JoinFormatGuide); yield break; }
                yield return ConnectDedicated(JoinIntent.Join, code, displayName, completed, generation);
                yield break;
            }

            var joinCode = rawCode;
            // Direct mode passes rawCode through unchanged; other modes use the normalized code
            // from the parser.
            if (mode != SessionMode.Direct)
            {
                if (JoinCodeParser.Classify(rawCode, out var parsed) == JoinCodeKind.Invalid)
                { completed?.Invoke(false, JoinFormatGuide); yield break; }
                joinCode = parsed;
            }

            var connection = ResolveConnection();
            if (connection == null) { completed?.Invoke(false, NoConnection); yield break; }

            connection.SetDisplayName(displayName);
            pendingConnection = connection;
            var joining = connection.JoinAsync(joinCode, mode);
            while (!joining.IsCompleted && generation == requestGeneration) yield return null;
            if (generation != requestGeneration) yield break;
            if (joining.IsFaulted || joining.IsCanceled)
            {
                pendingConnection = null;
                connection.Leave();
                // 위 CreateRoom 과 같다 - 원인을 보이게 기록한다.
                if (joining.IsFaulted) Debug.LogException(joining.Exception, this);
                completed?.Invoke(false, "방에 붙는 중 오류가 났습니다.");
                yield break;
            }
            var joined = joining.Result;
            // A successful JoinAsync only starts the join; success is reported after the
            // confirmation wait below.
            if (!joined.Success) { pendingConnection = null; completed?.Invoke(false, joined.Error); yield break; }

            var connected = false;
            var failure = default(string);
            // Set just before the timeout's own Leave, so the session-end event it may raise does
            // not replace JoinTimedOut.
            var cancelling = false;
            waitingConnection = connection;
            // Only the local client id counts; other clients connecting do not end the wait.
            connectedHandler = clientId => { if (clientId == connection.LocalClientId) connected = true; };
            endedHandler = reason => { if (!cancelling) failure = DisconnectReasonMapper.ToUserMessage(reason); };
            connection.OnClientConnected += connectedHandler;
            connection.OnSessionEnded += endedHandler;

            // With no NetworkManager there is no scene manager, and host-sync release is not
            // wired.
            synchronizingScenes = NetworkManager.Singleton != null ? NetworkManager.Singleton.SceneManager : null;
            synchronizeHandler = clientId =>
            {
                // Once the host starts synchronizing this client, ReleaseToHostSync drops
                // ownership, so a later cancel will not Leave it.
                if (clientId == connection.LocalClientId) ReleaseToHostSync(connection);
            };
            if (synchronizingScenes != null)
                synchronizingScenes.OnSynchronize += synchronizeHandler;

            // For example, starting at 100 s with the default 15 gives a deadline of 115 s.
            var deadline = Time.realtimeSinceStartup + joinTimeoutSeconds;
            try
            {
                while (!connected && failure == null)
                {
                    // Leaving here runs the finally, which skips ReleaseWaitHandlers, because a
                    // newer request may already have put its own handlers in the same fields.
                    if (generation != requestGeneration) yield break;
                    if (Time.realtimeSinceStartup >= deadline)
                    {
                        // 응답 없는 방에서 영원히 멈추지 않는다. 스스로 나가고 실패로 알린다.
                        cancelling = true;
                        connection.Leave();
                        failure = JoinTimedOut;
                        break;
                    }
                    yield return null;
                }
            }
            finally { if (generation == requestGeneration) ReleaseWaitHandlers(); }
            // Stops here too if the request was cancelled in the same frame the wait ended.
            if (generation != requestGeneration) yield break;
            // 붙기에 실패한 참가의 아직 안 넘긴 연결을 남기지 않는다.
            if (!connected) pendingConnection = null;
            // 화면은 NetworkObject 스폰을 기다리지 않고, 확정된 클라이언트 참가만 본다.
            completed?.Invoke(connected, connected ? string.Empty : failure);
        }

        // 전용 서버에 붙고, 성공하면 전용 방 세션을 등록한다.
        private IEnumerator ConnectDedicated(JoinIntent intent, string roomCode, string displayName, Action<bool, string> completed, int generation)
        {
            // Checked on entry so a request superseded before this step starts does nothing.
            if (generation != requestGeneration) yield break;
            var client = DedicatedSessionClient.EnsureActive();
            // The standalone server settings are applied only to a client that is not yet
            // connected.
            if (DemoStageSession.IsDemoLaunch && !client.IsConnected)
                client.ConfigureStandalone(DemoStageSession.ServerUrl, DemoStageSession.DataVersion, null);
            // Owned before ConnectAsync, so a cancel while connecting disconnects it.
            pendingDedicated = client;
            var connecting = client.ConnectAsync(displayName, intent, roomCode);
            while (!connecting.IsCompleted && generation == requestGeneration) yield return null;
            if (generation != requestGeneration) yield break;
            if (connecting.IsFaulted || connecting.IsCanceled)
            {
                pendingDedicated = null;
                // 위 경로들과 같다 - 원인을 보이게 기록한다.
                client.Disconnect(DisconnectReason.ToMenu);
                if (connecting.IsFaulted) Debug.LogException(connecting.Exception, this);
                completed?.Invoke(false, "전용 서버에 붙는 중 오류가 났습니다.");
                yield break;
            }
            var result = connecting.Result;
            if (!result.Success) { pendingDedicated = null; completed?.Invoke(false, result.Error); yield break; }
            // On success pendingDedicated stays set until TryHandOffConnection or a cancel.
            RoomSession.Dedicated = new DedicatedRoomSession(client);
            completed?.Invoke(true, string.Empty);
        }

        /// <summary>
        /// Null checks let this run when nothing is subscribed; all handler fields end up null
        /// either way.
        /// </summary>
        private void ReleaseWaitHandlers()
        {
            if (waitingConnection != null)
            {
                if (connectedHandler != null) waitingConnection.OnClientConnected -= connectedHandler;
                if (endedHandler != null) waitingConnection.OnSessionEnded -= endedHandler;
            }

            if (synchronizingScenes != null && synchronizeHandler != null)
                synchronizingScenes.OnSynchronize -= synchronizeHandler;

            waitingConnection = null;
            connectedHandler = null;
            endedHandler = null;
            synchronizingScenes = null;
            synchronizeHandler = null;
        }

        // 호스트가 내 씬 동기화를 시작하면 연결은 더 이상 이 서비스가 닫지 않는다.
        public void ReleaseToHostSync(ConnectionManager connection)
        {
            // Only the exact instance still pending is released; any other connection, or null, is
            // ignored.
            if (connection != null && pendingConnection == connection) pendingConnection = null;
        }

        public bool HasPendingConnection => pendingConnection != null || pendingDedicated != null;

        private static ConnectionManager ResolveConnection()
        {
            // The GameManager's connection is used first, then ConnectionManager.Active; the
            // result can still be null.
            var gameManager = GameManager.Instance;
            if (gameManager != null && gameManager.Connection != null) return gameManager.Connection;
            return ConnectionManager.Active;
        }
    }
}
