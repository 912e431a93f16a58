/*
 * Creates or joins a Netcode for GameObjects session through a provider picked by SessionMode
 * (Relay or Direct), tracks progress in SessionState, and closes every session through EndSession.
 * Initialize must run first: it binds the NetworkManager, turns on connection approval and
 * attaches the callbacks that approve joiners, move a client to Room and end the session on
 * disconnect or transport failure. HostAsync and JoinAsync stamp a fresh OperationId and then
 * await the provider. Any EndSession during the await replaces that id, so the stale call returns
 * a cancellation instead of touching state. The host also spawns a session root object and runs a
 * heartbeat coroutine against the provider, and QA launches wrap scene-load verification and can
 * make a join wait for approval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.QA.Runtime;
using CallaDex.Stage;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 인터넷 멀티플레이의 연결(NGO) 계층. 방을 만들고(호스트) 들어가며(클라이언트),
    /// 세션이 열리면 스폰하는 루트(SessionRootPrefab)가 대기방 로스터와 플레이어 스폰을 맡는다.
    ///
    /// 접속 경로는 Direct 와 Relay 다. Dedicated 는 이 컴포넌트를 쓰지 않고
    /// DedicatedSessionClient 로 붙는다.
    /// </summary>
    public sealed class ConnectionManager : MonoBehaviour, INetworkAuthority, IInitializable
    {
        /// <summary>
        /// Initial value of maxPlayers; the serialized field can override it per scene.
        /// </summary>
        public const int DefaultMaxPlayers = 4;

        /// <summary>
        /// Backing field of Active. Awake sets it, and OnDestroy clears it only while it still
        /// points at the instance being destroyed.
        /// </summary>
        private static ConnectionManager active;

        /// <summary>
        /// 캐시가 비어 있을 때 Active 를 마지막으로 찾아본 프레임. -1 은 한 번도 조회하지 않은 상태다.
        /// </summary>
        private static int lastLookupFrame = -1;

        /// <summary>
        /// NetworkManager 의 비공개 ShutdownInternal. reflection 으로만 닿으므로
        /// 이름이 바뀌면 조용히 null 이 된다.
        /// </summary>
        private static readonly MethodInfo ShutdownNow =
            typeof(NetworkManager).GetMethod("ShutdownInternal", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Passed to PrepareHostAsync and used as the cap in ApproveConnection. With 4, a request
        /// is refused once the connected ids, which include the host, already number 4, so the host
        /// plus three clients fill the room.
        /// </summary>
        [SerializeField, Tooltip("방 정원. GDD 기준 4명이다.")]
        private int maxPlayers = DefaultMaxPlayers;

        [Header("References")]
        [SerializeField, Tooltip("Unity.Netcode.NetworkManager. 비우면 Singleton 을 찾는다.")]
        private NetworkManager netcode;

        /// <summary>
        /// Spawned only on the host path, by SpawnSessionRoot after StartHost succeeds.
        /// </summary>
        [SerializeField, Tooltip("세션이 열리면 서버가 스폰하는 루트. 대기방 로스터와 플레이어 스폰 담당이 붙어 있다.")]
        private NetworkObject sessionRootPrefab;

        [Header("Session")]
        [SerializeField, Tooltip("화면에서 따로 고르지 않았을 때 쓸 접속 경로.")]
        private SessionMode defaultMode = SessionMode.Relay;

        [Header("Relay")]
        [SerializeField, Tooltip("Relay 서버에 붙을 종단점.\n\nDtls 가 지연이 가장 낮지만 UDP 아웃바운드가 열려 있어야 한다. 임의 고포트 UDP 를 막는 망(학교·사내)에서는 붙지 못하는데, 증상이 '1분 뒤 갑자기 끊김' 으로 나타나 알아채기 어렵다 - 호스트는 혼자 잘 돌아가고 전송 계층이 60번 재시도한 뒤에야 포기하기 때문이다. 그럴 때는 Wss(TCP 443)로 둔다 (S15P21A603-444).")]
        private RelayConnectionType relayConnectionType;

        [Header("개발 편의")]
        [SerializeField, Tooltip("켜면 화면이 Relay 를 요청해도 Direct 로 붙는다.\n\nRelay 는 할당 발급(HTTPS)까지는 되지만 실제 데이터 경로가 막히는 망이 있다 - 학교·사내망이 그렇다. 그런 곳에서 Bootstrap 플로우를 테스트하려면 이걸 켠다. 운영 입력창에 IP 를 노출하지 않기로 한 설계(D4)를 지키면서 개발 경로만 여는 장치다 (S15P21A603-444).\n\n에디터와 개발 빌드에서만 듣는다. 릴리스 빌드에서는 무시한다.")]
        private bool forceDirectSession = false;

        [Header("Direct")]
        [SerializeField, Tooltip("직접 연결로 방을 열 때 알려줄 주소. MPPM 테스트는 127.0.0.1 이면 된다.")]
        private string directAddress = "127.0.0.1";

        /// <summary>
        /// CreateProvider uses 7779 instead of this value for demo launches.
        /// </summary>
        [SerializeField]
        private ushort directPort = 7777;

        [SerializeField, Tooltip("접속에 실패했을 때 몇 번 재시도하고 포기할지. UnityTransport 기본값 60 은 1초 × 60번이라 Relay 가 막힌 망에서 1분 넘게 아무 말이 없다. 0 이면 UnityTransport 의 값을 그대로 쓴다 (S15P21A603-444).")]
        [Range(0f, 60f)]
        private int connectAttemptBudget = 10;

        [SerializeField, Tooltip("로비 하트비트 간격(초). 30초를 넘기면 방이 자동 삭제된다.")]
        [Range(5f, 25f)]
        private float lobbyHeartbeatSeconds = 15f;

        /// <summary>
        /// Display names keyed by NGO client id. ApproveConnection fills it, GetDisplayName reads
        /// it, ForgetDisplayName prunes one entry and EndSession clears it.
        /// </summary>
        private readonly Dictionary<ulong, string> approvedNames = new Dictionary<ulong, string>();
        /// <summary>
        /// Sent inside the connection payload by ApplyConnectionPayload; SetDisplayName replaces
        /// it.
        /// </summary>
        private string localDisplayName = "행차꾼";

        /// <summary>
        /// Provider of the current session. TearDownAsync takes it and sets this field to null, so
        /// each provider is cleaned up once, and the heartbeat stops when it finds null.
        /// </summary>
        private ISessionProvider provider;
        private Coroutine heartbeatRoutine;
        /// <summary>
        /// Realtime seconds at the start of the last Host or Join; 0 after EndSession, which makes
        /// HandleTransportFailure report -1.
        /// </summary>
        private float sessionStartedAt;
        /// <summary>
        /// The mode after ResolveMode, kept for the transport failure log.
        /// </summary>
        private SessionMode lastSessionMode;
        private NetworkObject sessionRoot;
        private NgoAdvanceLink advanceLink;
        /// <summary>
        /// Makes OnAuthorityGained fire at most once per instance; nothing resets it.
        /// </summary>
        private bool authorityAnnounced;
        /// <summary>
        /// Set only by JoinAsync with awaitApproval. HandleClientConnected completes it with
        /// success, and EndSession completes it with failure, including the Update timeout.
        /// </summary>
        private TaskCompletionSource<SessionResult> pendingQaJoin;
        /// <summary>
        /// Realtime deadline for pendingQaJoin, 30 seconds after StartClient is attempted.
        /// </summary>
        private double qaJoinDeadline;
        /// <summary>
        /// Re-entrancy guard: a nested EndSession made while one is already running returns at
        /// once.
        /// </summary>
        private bool endingSession;
        /// <summary>
        /// Scene manager whose verification delegates are currently replaced, with the delegates
        /// that were there before, restored by UnbindQaSceneSynchronization.
        /// </summary>
        private NetworkSceneManager qaSceneManager;
        private NetworkSceneManager.VerifySceneBeforeLoadingDelegateHandler previousLoadVerification;
        private NetworkSceneManager.VerifySceneBeforeUnloadingDelegateHandler previousUnloadVerification;

        /// <summary>
        /// True only in QA launches when the GameManager carries a DeveloperQaHome that reports
        /// recovery; HostAsync and JoinAsync refuse to start meanwhile.
        /// </summary>
        private static bool QaRecoveryInProgress
        {
            get
            {
                var manager = GameManager.Instance;
                return RuntimeLaunch.IsQa && manager != null &&
                    manager.GetComponent<DeveloperQaHome>()?.IsRecovering == true;
            }
        }

        /// <summary>
        /// 씬에 놓인 인스턴스. 캐시가 비어 있으면 씬을 훑어 찾되, 찾지 못했을 때는
        /// 프레임당 한 번만 훑는다.
        /// </summary>
        public static ConnectionManager Active
        {
            // Once found, the instance stays cached until OnDestroy clears it. If none exists, the
            // first call in frame N scans the scene, later calls in frame N return null without
            // scanning, and frame N+1 scans again.
            get
            {
                if (active != null) return active;
                int frame = Time.frameCount;
                if (lastLookupFrame == frame) return null;
                lastLookupFrame = frame;
                active = FindAnyObjectByType<ConnectionManager>();
                return active;
            }
            // Only Awake uses the setter.
            private set => active = value;
        }

        /// <summary>
        /// Cancellation token for the async flows. Every HostAsync, JoinAsync and EndSession
        /// replaces it, and those flows compare their captured copy after each await.
        /// </summary>
        public Guid OperationId { get; private set; } = Guid.NewGuid();

        public NetworkObject SessionRootPrefab => sessionRootPrefab;

        public SessionState State { get; private set; } = SessionState.Offline;

        /// <summary>호스트가 파티에게 알려 줄 방 코드. Direct/LocalHost 에서는 없다.</summary>
        public string JoinCode { get; private set; }

        /// <summary>마지막 실패 사유(사용자에게 보여줄 문장).</summary>
        public string LastError { get; private set; }

        public int MaxPlayers => maxPlayers;

        public bool IsHost => netcode != null && netcode.IsHost;

        /// <summary>
        /// Connecting counts as active, so IsAuthority already depends on the server role while a
        /// connection is being set up.
        /// </summary>
        public bool IsSessionActive => State != SessionState.Offline;

        /// <summary>
        /// While offline the local game is the authority; inside a session only the server (the
        /// host) is.
        /// </summary>
        public bool IsAuthority => !IsSessionActive || (netcode != null && netcode.IsServer);

        public ulong LocalClientId => netcode == null ? 0UL : netcode.LocalClientId;

        public event Action OnAuthorityGained;
        public event Action<ulong> OnClientConnected;
        public event Action<ulong> OnClientDisconnected;
        public event Action<SessionState> OnStateChanged;

        /// <summary>세션이 닫혔을 때 알림. reason 이 비어 있지 않으면 UI 가 보여 줄 사유다.</summary>
        public event Action<string> OnSessionEnded;

        /// <summary>
        /// A second instance removes itself only when the existing one is in a session; otherwise
        /// the newest instance takes over Active.
        /// </summary>
        private void Awake()
        {
            if (active != null && active != this && active.IsSessionActive)
            {
                Debug.LogWarning($"ConnectionManager: 세션 중인 인스턴스가 있어 {gameObject.name} 의 것은 제거한다.", this);
                Destroy(gameObject);
                return;
            }
            Active = this;
        }

        private void OnDestroy()
        {
            // In QA launches an open session is closed before destruction; EndSession returns at
            // once when already Offline.
            if (RuntimeLaunch.IsQa)
            {
                EndSession("연결 실행이 종료되었습니다.");
            }
            if (active == this)
            {
                active = null;
            }
            StopAdvanceLink();
            Unsubscribe();
        }

        private void Update()
        {
            // Only acts while a join waits for approval. EndSession clears pendingQaJoin and fails
            // the waiting JoinAsync with the timeout message.
            if (pendingQaJoin != null && Time.realtimeSinceStartupAsDouble >= qaJoinDeadline)
            {
                EndSession("30초 안에 참가 승인이 끝나지 않았습니다. 방장 주소·포트·실행 상태와 양쪽 구성을 확인하세요.");
            }
        }

        // ------------------------------------------------------------------
        // IInitializable
        // ------------------------------------------------------------------

        public IEnumerator Initialize()
        {
            // The handlers are attached only here and detached only in Unsubscribe. Approval must
            // be enabled for ApproveConnection to be called at all.
            if (netcode == null)
            {
                netcode = NetworkManager.Singleton;
            }
            if (netcode == null)
            {
                Debug.LogError("ConnectionManager: Unity.Netcode.NetworkManager 를 찾지 못해 멀티플레이가 동작하지 않는다.", this);
                yield break;
            }

            netcode.NetworkConfig.ConnectionApproval = true;
            netcode.NetworkConfig.EnableSceneManagement = true;
            netcode.OnClientConnectedCallback += HandleClientConnected;
            netcode.OnClientDisconnectCallback += HandleClientDisconnected;
            netcode.OnTransportFailure += HandleTransportFailure;
            netcode.OnServerStarted += ConfigureQaSceneSynchronization;
            netcode.OnClientStarted += ConfigureQaSceneSynchronization;
            netcode.ConnectionApprovalCallback = ApproveConnection;

            // Still offline here, so IsAuthority is true and the first Initialize raises
            // OnAuthorityGained.
            AnnounceAuthority();
            yield break;
        }

        public void SetDisplayName(string displayName)
        {
            // Null or blank input keeps the previous name. A new name reaches other players only
            // with the next Host or Join, when ApplyConnectionPayload reads it.
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                localDisplayName = displayName.Trim();
            }
        }

        // ------------------------------------------------------------------
        // 공개 API (MainMenu 의 진입 버튼이 호출한다)
        // ------------------------------------------------------------------

        /// <summary>
        /// 세션을 만들고 호스트가 된다.
        /// </summary>
        public async Task<SessionResult> HostAsync(SessionMode? mode = null)
        {
            // The first two guards use SessionResult.Fail directly, leaving State and LastError
            // alone; Fail would set State to Offline under a session that is still running.
            if (QaRecoveryInProgress)
            {
                return SessionResult.Fail("이전 QA 실행을 정리 중입니다. QA 홈 복귀가 끝난 뒤 다시 연결해 주세요.");
            }
            if (State != SessionState.Offline || netcode?.ShutdownInProgress == true)
            {
                return SessionResult.Fail("이미 연결 중이거나 이전 연결을 정리 중입니다.");
            }
            if (netcode == null)
            {
                return Fail("NetworkManager 가 없다.");
            }
            // The QA restriction checks the requested mode before ResolveMode runs.
            if (RuntimeLaunch.IsQa && (mode ?? defaultMode) != SessionMode.Direct)
            {
                return SessionResult.Fail("현재 개발자 QA는 LAN 직접 연결만 지원합니다.");
            }

            OperationId = Guid.NewGuid();
            var operation = OperationId;
            LastError = null;
            // Connecting is set before the first await, so a second Host or Join during
            // preparation hits the busy guard.
            SetState(SessionState.Connecting);
            var selectedMode = ResolveMode(mode ?? defaultMode);
            lastSessionMode = selectedMode;
            sessionStartedAt = Time.realtimeSinceStartup;
            provider = CreateProvider(selectedMode);

            SessionResult prepared = await provider.PrepareHostAsync(maxPlayers);
            // A changed id means EndSession ran during the await and already reset state, so the
            // stale call returns without touching it.
            if (operation != OperationId)
                return SessionResult.Fail("이전 방 생성 요청이 취소되었습니다.");
            if (!prepared.Success)
            {
                // Teardown awaits too, so the id is checked again before Fail resets state.
                await TearDownAsync(wasHost: true);
                if (operation != OperationId)
                    return SessionResult.Fail("이전 방 생성 요청이 취소되었습니다.");
                return Fail(prepared.Error);
            }

            // Must precede StartHost: ApproveConnection reads the host's own payload to record its
            // display name.
            ApplyConnectionPayload();

            if (!netcode.StartHost())
            {
                await TearDownAsync(wasHost: true);
                if (operation != OperationId)
                    return SessionResult.Fail("이전 방 생성 요청이 취소되었습니다.");
                string reason = selectedMode == SessionMode.Direct
                    ? $"방을 열지 못했다 ({directAddress}:{directPort}). 포트가 이미 사용 중일 수 있다."
                    : "호스트 시작에 실패했다.";
                return Fail(reason);
            }

            // Order matters: State is Room before AnnounceAuthority checks IsServer, and the
            // session root can only spawn once the host is running.
            JoinCode = prepared.JoinCode;
            SetState(SessionState.Room);
            // Only fires here if Initialize did not already announce authority.
            AnnounceAuthority();
            StartAdvanceLink();
            SpawnSessionRoot();
            StartHeartbeat();
            return SessionResult.Ok(JoinCode);
        }

        /// <summary>
        /// 세션에 참가한다. awaitApproval 이면 서버의 승인이 끝날 때까지 기다린다.
        /// </summary>
        public async Task<SessionResult> JoinAsync(
            string joinCode,
            SessionMode? mode = null,
            bool awaitApproval = false)
        {
            if (QaRecoveryInProgress)
            {
                return SessionResult.Fail("이전 QA 실행을 정리 중입니다. QA 홈 복귀가 끝난 뒤 다시 연결해 주세요.");
            }
            if (State != SessionState.Offline || netcode?.ShutdownInProgress == true)
            {
                return SessionResult.Fail("이미 연결 중이거나 이전 연결을 정리 중입니다.");
            }
            if (netcode == null)
            {
                return Fail("NetworkManager 가 없다.");
            }
            if (RuntimeLaunch.IsQa && (mode ?? defaultMode) != SessionMode.Direct)
            {
                return SessionResult.Fail("현재 개발자 QA는 LAN 직접 연결만 지원합니다.");
            }

            OperationId = Guid.NewGuid();
            var operation = OperationId;
            LastError = null;
            SetState(SessionState.Connecting);
            // ResolveMode runs on the raw request, and the raw value is kept to see whether the
            // mode was forced.
            var selectedMode = mode ?? defaultMode;
            lastSessionMode = ResolveMode(selectedMode);
            sessionStartedAt = Time.realtimeSinceStartup;
            provider = CreateProvider(lastSessionMode);

            // ResolveMode 가 경로를 Direct 로 바꾼 경우에만 설정된 Direct 주소를 넘긴다.
            string payload = lastSessionMode == SessionMode.Direct && selectedMode != SessionMode.Direct
                ? $"{directAddress}:{directPort}"
                : joinCode;
            SessionResult prepared = await provider.PrepareJoinAsync(payload);
            if (operation != OperationId)
                return SessionResult.Fail("이전 참가 요청이 취소되었습니다.");
            if (!prepared.Success)
            {
                await TearDownAsync(wasHost: false);
                if (operation != OperationId)
                    return SessionResult.Fail("이전 참가 요청이 취소되었습니다.");
                return Fail(prepared.Error);
            }

            ApplyConnectionPayload();

            // The deadline is set on every join, but Update checks it only while a completion
            // source exists.
            var pendingCompletion = awaitApproval
                ? new TaskCompletionSource<SessionResult>()
                : null;
            pendingQaJoin = pendingCompletion;
            qaJoinDeadline = Time.realtimeSinceStartupAsDouble + 30;
            if (!netcode.StartClient())
            {
                // Cleared before teardown, so Update cannot end the session over a start that
                // never happened.
                pendingQaJoin = null;
                await TearDownAsync(wasHost: false);
                if (operation != OperationId)
                    return SessionResult.Fail("이전 참가 요청이 취소되었습니다.");
                return Fail("참가 시작에 실패했다.");
            }
            StartAdvanceLink();

            JoinCode = prepared.JoinCode;
            // When waiting, State stays Connecting until HandleClientConnected sets Room and
            // completes the task, or EndSession fails it. Otherwise Room is set right after
            // StartClient, before the server has approved.
            if (pendingCompletion != null)
            {
                return await pendingCompletion.Task;
            }
            SetState(SessionState.Room);
            return SessionResult.Ok(JoinCode);
        }

        /// <summary>자발적으로 나간다(인게임 메뉴 '나가기').</summary>
        public void Leave() => EndSession(null);

        /// <summary>호스트가 참가자를 내보낸다.</summary>
        public bool KickClient(ulong clientId, string reason)
        {
            // Works only on the server and never on the host's own id; unknown ids also return
            // false.
            if (netcode == null || !netcode.IsServer || clientId == netcode.LocalClientId)
            {
                return false;
            }
            if (!netcode.ConnectedClients.ContainsKey(clientId))
            {
                return false;
            }
            netcode.DisconnectClient(clientId, reason);
            return true;
        }

        /// <summary>GameSessionHost 가 행차를 띄울 때 호출한다. 이때부터 새 참가자를 받지 않는다.</summary>
        public void MarkGameStarted()
        {
            // ApproveConnection refuses new players while InGame. Only Room moves to InGame; other
            // states are left as they are.
            if (State == SessionState.Room)
            {
                SetState(SessionState.InGame);
            }
        }

        /// <summary>
        /// 행차가 끝나 대기방으로 돌아왔을 때 상태를 Room 으로 되돌린다.
        /// </summary>
        public void MarkReturnedToRoom()
        {
            // Only InGame moves back to Room, which reopens approval to new players.
            if (State == SessionState.InGame)
            {
                SetState(SessionState.Room);
            }
        }

        // ------------------------------------------------------------------
        // 연결 승인
        // ------------------------------------------------------------------

        private void ApproveConnection(
            NetworkManager.ConnectionApprovalRequest request,
            NetworkManager.ConnectionApprovalResponse response)
        {
            // 접속 시점에는 플레이어 오브젝트를 만들지 않는다.
            response.CreatePlayerObject = false;
            // The decision is made synchronously, with no deferred approval.
            response.Pending = false;

            string displayName;
            // The host's own request is always approved, and its name is stored only when the
            // payload decodes.
            if (request.ClientNetworkId == netcode.LocalClientId)
            {
                // 호스트 자신의 페이로드는 버전 검사 없이 이름만 읽는다.
                if (LanJoinPayload.TryDecode(LanJoinPayload.UnwrapForThisRuntime(request.Payload), out uint _, out string _, out string localName)
                    && localName != null)
                {
                    approvedNames[request.ClientNetworkId] = localName;
                }
                response.Approved = true;
                return;
            }

            string failure;
            try
            {
                // Check returns null on success or a user-facing message on failure; any exception
                // is turned into the version-mismatch message.
                failure = LanJoinPayload.Check(
                    request.Payload,
                    LanJoinPayload.LocalProtocolVersion,
                    LanJoinPayload.LocalDataVersion,
                    out displayName);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                failure = "게임 버전이 서버와 다릅니다. 최신 빌드로 다시 시도해 주세요.";
                displayName = null;
            }

            if (failure != null)
            {
                response.Approved = false;
                // In QA launches only that exact version message is replaced with the hint about
                // code, data and launch configuration.
                response.Reason = RuntimeLaunch.IsQa && failure == "게임 버전이 서버와 다릅니다. 최신 빌드로 다시 시도해 주세요."
                    ? "QA 코드·자료·콘텐츠 정책 또는 실행 구성이 다릅니다. 양쪽을 같은 변경본과 Full/Demo 정책으로 다시 실행하세요."
                    : failure;
                return;
            }
            // Checked after the payload, so a mismatched build is told about the version even when
            // a game is running.
            if (State == SessionState.InGame)
            {
                response.Approved = false;
                response.Reason = "행차가 이미 시작됐다.";
                return;
            }
            if (IsSceneFlowTransitioning())
            {
                response.Approved = false;
                response.Reason = "방을 준비하는 중이다.";
                return;
            }
            // Example with maxPlayers 4: the host plus three clients gives a count of 4, so a
            // further request is refused.
            if (netcode.ConnectedClientsIds.Count >= maxPlayers)
            {
                response.Approved = false;
                response.Reason = $"방이 가득 찼다({maxPlayers}명).";
                return;
            }

            // The name is stored only for approved requests, so refused clients leave no entry.
            if (displayName != null)
            {
                approvedNames[request.ClientNetworkId] = displayName;
            }
            response.Approved = true;
        }

        // ------------------------------------------------------------------
        // 연결 콜백
        // ------------------------------------------------------------------

        private static bool IsSceneFlowTransitioning()
        {
            // False when there is no GameManager or no SceneFlow.
            var manager = GameManager.Instance;
            return manager != null && manager.SceneFlow != null && manager.SceneFlow.IsTransitioning;
        }

        private void HandleClientConnected(ulong clientId)
        {
            // On a client only its own connection changes state; the server just forwards every
            // id, its own included.
            if (!netcode.IsServer && clientId == netcode.LocalClientId)
            {
                // 자발적 종료(Leave)가 이미 상태를 Offline 으로 돌렸는데 이 콜백이 늦게 와
                // Room 으로 되돌리는 일을 막는다.
                if (State == SessionState.Offline || netcode.ShutdownInProgress)
                {
                    return;
                }
                SetState(SessionState.Room);
                // The completion is taken and the field cleared before completing, so Update and
                // EndSession no longer see it.
                var completion = pendingQaJoin;
                pendingQaJoin = null;
                if (completion != null)
                {
                    completion.TrySetResult(SessionResult.Ok(JoinCode));
                }
            }
            OnClientConnected?.Invoke(clientId);
        }

        private void HandleClientDisconnected(ulong clientId)
        {
            // The server only reports the departure. On a client any disconnect ends the session
            // with a message mapped from the NGO reason.
            if (netcode.IsServer)
            {
                OnClientDisconnected?.Invoke(clientId);
                return;
            }

            EndSession(DisconnectReasonMapper.ToUserMessage(netcode.DisconnectReason));
        }

        /// <summary>
        /// 전송 계층이 끝까지 접속을 시도하다 포기했다.
        ///
        /// 재시도는 하지 않고 세션을 닫는다. Relay 할당은 만든 쪽이 다시 만들어야 한다.
        /// </summary>
        private void HandleTransportFailure()
        {
            // -1 marks that no session start was recorded.
            float sinceStart = sessionStartedAt > 0f
                ? Time.realtimeSinceStartup - sessionStartedAt
                : -1f;
            Debug.LogError(
                $"ConnectionManager: 전송 계층이 죽어 세션을 닫는다. " +
                $"모드={lastSessionMode}, 세션 시작 후 {sinceStart:F1}초, " +
                $"호스트={netcode != null && netcode.IsServer}. " +
                "Relay 할당은 다시 만들어야 하며 지금은 재연결을 시도하지 않는다.",
                this);
            EndSession("네트워크 연결에 문제가 생겼다.");
        }

        // ------------------------------------------------------------------
        // 공통
        // ------------------------------------------------------------------

        private void EndSession(string reason, bool releasePortNow = false)
        {
            // Returns at once when already Offline or when nested inside a running EndSession.
            if (State == SessionState.Offline || endingSession)
            {
                return;
            }
            endingSession = true;
            // The new id makes any awaiting HostAsync or JoinAsync return a cancellation.
            OperationId = Guid.NewGuid();
            LastError = reason;
            var completion = pendingQaJoin;
            pendingQaJoin = null;
            // Taken before Shutdown so cleanup knows the role in the session being closed.
            bool wasHost = netcode != null && netcode.IsServer;

            StopHeartbeat();
            // The root is despawned before Shutdown, because DespawnSessionRoot only despawns
            // while netcode is still the server and the object is spawned.
            DespawnSessionRoot();
            StopAdvanceLink();
            if (netcode != null && (netcode.IsListening || netcode.IsClient))
            {
                netcode.Shutdown();
            }
            if (releasePortNow)
            {
                // Also closes the transport at once instead of waiting for NGO to release it.
                DisposeTransportNow();
            }
            // Not awaited. TearDownAsync takes and clears provider before its first await, so
            // provider is null when this line returns.
            _ = TearDownAsync(wasHost);

            approvedNames.Clear();
            JoinCode = null;
            sessionStartedAt = 0f;
            SetState(SessionState.Offline);
            endingSession = false;
            // The waiting join is completed and OnSessionEnded raised only after State is Offline,
            // so listeners see the closed state.
            completion?.TrySetResult(SessionResult.Fail(reason ?? "참가 요청을 취소했습니다."));
            OnSessionEnded?.Invoke(reason ?? string.Empty);
        }

        /// <summary>
        /// 전송 계층을 즉시 닫는다.
        ///
        /// NGO 의 비공개 ShutdownInternal 을 reflection 으로 부른다. 찾지 못하면 아무 일도
        /// 하지 않으며, 그 경우 포트는 다음 프레임에 풀린다.
        /// </summary>
        private void DisposeTransportNow()
        {
            if (netcode == null)
            {
                return;
            }
            try
            {
                // ShutdownNow is null when the private method was not found, and then only a
                // warning is logged.
                if (ShutdownNow != null)
                {
                    ShutdownNow.Invoke(netcode, null);
                }
                else
                {
                    Debug.LogWarning(
                        "ConnectionManager: NGO 의 즉시 정리 경로를 찾지 못했다. 포트는 다음 프레임에 풀린다.",
                        this);
                }
            }
            catch (Exception exception)
            {
                // Reflection wraps exceptions thrown by the invoked method, so GetBaseException
                // reports the inner cause.
                Debug.LogWarning(
                    $"ConnectionManager: 전송 계층을 바로 닫지 못했다 — {exception.GetBaseException().Message}",
                    this);
            }
        }

        /// <summary>
        /// Exceptions are logged and not rethrown, since EndSession discards this task.
        /// </summary>
        private async Task TearDownAsync(bool wasHost)
        {
            var completedProvider = provider;
            provider = null;
            if (completedProvider == null)
            {
                return;
            }
            try
            {
                await completedProvider.CleanupAsync(wasHost);
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"ConnectionManager: 세션 정리 실패 - {exception.Message}", this);
            }
        }

        /// <summary>
        /// Examples: flag on and Relay requested in the editor or a development build gives Direct.
        /// In a release build it gives Relay with a warning. Direct and Dedicated are always
        /// returned unchanged.
        /// </summary>
        private SessionMode ResolveMode(SessionMode requested)
        {
            if (!forceDirectSession)
            {
                return requested;
            }
            if (requested == SessionMode.Direct || requested == SessionMode.Dedicated)
            {
                return requested;
            }
            if (!Application.isEditor && !Debug.isDebugBuild)
            {
                Debug.LogWarning("ConnectionManager: forceDirectSession 은 릴리스 빌드에서 무시한다. " +
                                 $"{requested} 로 붙는다.", this);
                return requested;
            }
            Debug.LogWarning($"{nameof(ConnectionManager)}: forceDirectSession 이 켜져 있어 {requested} 요청을 " +
                             $"Direct({directAddress}:{directPort}) 로 바꿨다. Relay 를 검증할 때는 꼭 끈다.", this);
            return SessionMode.Direct;
        }

        private ISessionProvider CreateProvider(SessionMode mode)
        {
            // Dedicated sessions are rejected outright; this class only builds Relay and Direct
            // providers.
            if (mode == SessionMode.Dedicated)
            {
                throw new InvalidOperationException(
                    "SessionMode.Dedicated 는 ConnectionManager 를 쓰지 않는다. " +
                    "전용 서버에는 DedicatedSessionClient 로 붙는다.");
            }

            // Without a UnityTransport only an error is logged, and the transport setup below is
            // skipped.
            var transport = netcode != null ? netcode.GetComponent<UnityTransport>() : null;
            if (transport == null)
            {
                Debug.LogError("ConnectionManager: NetworkManager 에 UnityTransport 가 없다.", this);
            }
            else
            {
                // Transport setup runs again on every provider creation, so inspector changes
                // apply to the next Host or Join.
                NgoAdvanceLink.ConfigureTransport(transport);
                ApplyConnectAttemptBudget(transport);
            }

            switch (mode)
            {
                case SessionMode.Relay:
                    return new RelaySessionProvider(transport, relayConnectionType);

                case SessionMode.Direct:
                    return new DirectSessionProvider(
                        transport, directAddress,
                        DemoStageSession.IsDemoLaunch ? (ushort)7779 : directPort);

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, "알 수 없는 접속 경로다.");
            }
        }

        /// <summary>
        /// 접속 시도 한도(UnityTransport 기본 60번)를 connectAttemptBudget 으로 줄인다.
        /// 0 이면 UnityTransport 의 값을 그대로 둔다.
        /// </summary>
        private void ApplyConnectAttemptBudget(UnityTransport transport)
        {
            // Example: with a budget of 10 and a transport value of 60, the limit drops to 10 and
            // the change is logged; if it is already 10 nothing happens. Total wait is roughly
            // attempts × ConnectTimeoutMS.
            if (connectAttemptBudget <= 0)
            {
                return;
            }
            if (transport.MaxConnectAttempts == connectAttemptBudget)
            {
                return;
            }
            Debug.Log($"{nameof(ConnectionManager)}: 접속 시도 한도를 {transport.MaxConnectAttempts} → " +
                      $"{connectAttemptBudget} 로 낮춘다 (시도당 {transport.ConnectTimeoutMS}ms).");
            transport.MaxConnectAttempts = connectAttemptBudget;
        }

        private void AnnounceAuthority()
        {
            // Fires at most once per instance, the first time IsAuthority is true.
            if (authorityAnnounced || !IsAuthority)
            {
                return;
            }
            authorityAnnounced = true;
            OnAuthorityGained?.Invoke();
        }

        private SessionResult Fail(string error)
        {
            // Used for failures during an attempt: records the message, returns to Offline and
            // logs.
            LastError = error;
            SetState(SessionState.Offline);
            Debug.LogWarning($"ConnectionManager: {error}", this);
            return SessionResult.Fail(error);
        }

        private void Unsubscribe()
        {
            if (netcode == null)
            {
                return;
            }
            netcode.OnClientConnectedCallback -= HandleClientConnected;
            netcode.OnClientDisconnectCallback -= HandleClientDisconnected;
            netcode.OnTransportFailure -= HandleTransportFailure;
            netcode.OnServerStarted -= ConfigureQaSceneSynchronization;
            netcode.OnClientStarted -= ConfigureQaSceneSynchronization;
            UnbindQaSceneSynchronization();
            // The approval callback is cleared only while it still points here.
            if (netcode.ConnectionApprovalCallback == ApproveConnection)
            {
                netcode.ConnectionApprovalCallback = null;
            }
        }

        private void ConfigureQaSceneSynchronization()
        {
            // Runs on both server and client start. Outside QA, with no scene manager, or with the
            // same manager already wrapped, it does nothing.
            if (!RuntimeLaunch.IsQa || netcode.SceneManager == null || qaSceneManager == netcode.SceneManager)
            {
                return;
            }
            UnbindQaSceneSynchronization();
            qaSceneManager = netcode.SceneManager;
            // The previous delegates are kept so the QA checks chain onto them rather than
            // replacing them.
            previousLoadVerification = qaSceneManager.VerifySceneBeforeLoading;
            previousUnloadVerification = qaSceneManager.VerifySceneBeforeUnloading;
            qaSceneManager.VerifySceneBeforeLoading = VerifyQaContent;
            qaSceneManager.VerifySceneBeforeUnloading = VerifyQaUnload;
            if (netcode.IsServer)
            {
                // Only the server sets this; it asks clients to keep their loaded scenes and add
                // synchronized ones.
                qaSceneManager.SetClientSynchronizationMode(UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }
        }

        private bool VerifyQaContent(int index, string name, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            // A scene loads only if RuntimeSceneRoles allows it and the earlier delegate did not
            // return false; a missing earlier delegate yields null, which counts as allowed.
            return RuntimeSceneRoles.CanSynchronize(name) && previousLoadVerification?.Invoke(index, name, mode) != false;
        }

        private bool VerifyQaUnload(UnityEngine.SceneManagement.Scene scene)
        {
            // Persistent entry scenes are never unloaded by scene synchronization; otherwise the
            // earlier delegate decides as above.
            return !RuntimeSceneRoles.IsPersistentEntry(scene.name) && previousUnloadVerification?.Invoke(scene) != false;
        }

        private void UnbindQaSceneSynchronization()
        {
            if (qaSceneManager == null)
            {
                return;
            }
            // Each delegate is restored only if it is still the QA one, so a delegate installed
            // later by other code stays.
            if (qaSceneManager.VerifySceneBeforeLoading == VerifyQaContent)
            {
                qaSceneManager.VerifySceneBeforeLoading = previousLoadVerification;
            }
            if (qaSceneManager.VerifySceneBeforeUnloading == VerifyQaUnload)
            {
                qaSceneManager.VerifySceneBeforeUnloading = previousUnloadVerification;
            }
            qaSceneManager = null;
            previousLoadVerification = null;
            previousUnloadVerification = null;
        }

        /// <summary>
        /// Called before both StartHost and StartClient.
        /// </summary>
        private void ApplyConnectionPayload()
        {
            // 페이로드는 이 빌드의 버전과 표시 이름이다.
            netcode.NetworkConfig.ConnectionData = LanJoinPayload.ForThisBuild(localDisplayName);
        }

        /// <summary>
        /// 세션이 성립할 때 NGO 행차 링크를 열고 AdvanceLink.Ngo 에 등록한다.
        /// </summary>
        private void StartAdvanceLink()
        {
            // Any earlier link is stopped first. If Start fails, no link is kept or registered.
            StopAdvanceLink();
            var link = new NgoAdvanceLink(netcode);
            if (!link.Start())
            {
                return;
            }
            advanceLink = link;
            AdvanceLink.Ngo = link;
        }

        private void StopAdvanceLink()
        {
            var link = advanceLink;
            if (link == null)
            {
                return;
            }
            advanceLink = null;
            // The global slot is cleared only while it still holds this link.
            if (AdvanceLink.Ngo == link)
            {
                AdvanceLink.Ngo = null;
            }
            link.Stop();
        }

        /// <summary>clientId 의 표시 이름을 돌려준다. 승인 때 받은 이름이 없으면 자리 번호로 이름을 짓는다.</summary>
        public string GetDisplayName(ulong clientId, int seat)
        {
            // Example: with no stored name, seat 0 yields the default name followed by 1.
            if (approvedNames.TryGetValue(clientId, out var name) && !string.IsNullOrEmpty(name))
            {
                return name;
            }
            return $"행차꾼 {seat + 1}";
        }

        public void ForgetDisplayName(ulong clientId)
        {
            // Removing a missing id has no effect.
            approvedNames.Remove(clientId);
        }

        private void SpawnSessionRoot()
        {
            if (sessionRootPrefab == null)
            {
                Debug.LogWarning("ConnectionManager: 세션 루트 프리팹이 없어 대기방 로스터가 동작하지 않는다.", this);
                return;
            }
            // 소유는 서버(0). 씬과 함께 파괴되지 않는다.
            sessionRoot = netcode.SpawnManager.InstantiateAndSpawn(
                sessionRootPrefab, NetworkManager.ServerClientId, isPlayerObject: false);
        }

        /// <summary>
        /// On a client, or once already despawned, only the reference is dropped.
        /// </summary>
        private void DespawnSessionRoot()
        {
            if (sessionRoot == null)
            {
                return;
            }
            if (netcode != null && netcode.IsServer && sessionRoot.IsSpawned)
            {
                // 서버에서 디스폰하고 오브젝트도 파괴한다.
                sessionRoot.Despawn(destroy: true);
            }
            sessionRoot = null;
        }

        // ------------------------------------------------------------------
        // 로비 하트비트(호스트)
        // ------------------------------------------------------------------

        private void StartHeartbeat()
        {
            // Any earlier routine is stopped first, so at most one heartbeat runs.
            StopHeartbeat();
            heartbeatRoutine = StartCoroutine(HeartbeatRoutine());
        }

        private void StopHeartbeat()
        {
            if (heartbeatRoutine == null)
            {
                return;
            }
            StopCoroutine(heartbeatRoutine);
            heartbeatRoutine = null;
        }

        private IEnumerator HeartbeatRoutine()
        {
            var wait = new WaitForSecondsRealtime(lobbyHeartbeatSeconds);
            // The first keep-alive is sent after one full interval.
            while (State != SessionState.Offline)
            {
                yield return wait;
                var current = provider;
                // EndSession's teardown nulls the provider, which ends the routine even before
                // StopHeartbeat reaches it.
                if (current == null)
                {
                    yield break;
                }
                // The task is discarded, so keep-alive failures are not observed here.
                _ = current.KeepAliveAsync();
            }
        }

        private void SetState(SessionState next)
        {
            // OnStateChanged fires only on an actual change, so setting the same state twice
            // raises nothing.
            if (State == next)
            {
                return;
            }
            State = next;
            OnStateChanged?.Invoke(next);
        }
    }
}
