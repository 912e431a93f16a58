/*
 * Keeps one connection to a dedicated game server and mirrors its state on the client. The socket
 * thread only queues raw byte frames. Update, on the main thread, parses each Envelope and routes
 * it by payload case to lazily created state objects for the room, stage, world, carts, shop and
 * run data. A connect opens a socket, sends a ClientHello, and completes its task when
 * ServerWelcome arrives, or fails on a timeout, reject or close. A drop during an in-progress
 * challenge run can switch to resume mode, which retries with the resume token under
 * DedicatedResumePolicy. Scene directives set a generation number that filters stale signals, and
 * campaign saves are written once run, upgrade and shop state have all arrived for the current
 * scene.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading.Tasks;
using Google.Protobuf;
using CallaDex.Network.Advance;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.Voice;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CallaDex.Network.Dedicated
{
    // 전용 서버 세션의 단일 창구. 소켓이 진실이고 이쪽은 미러다.
    // 채팅·음성 시그널링은 서버가 릴레이한다.
    [DefaultExecutionOrder(100)]
    public sealed class DedicatedSessionClient : MonoBehaviour
    {
        /// <summary>
        /// Sent in every ClientHello that CreateHello builds, resume hellos included.
        /// </summary>
        public const uint ProtocolVersion = 1;

        /// <summary>
        /// Set in Awake by the first instance and cleared only when that same instance is
        /// destroyed. EnsureActive returns it instead of creating a second client.
        /// </summary>
        public static DedicatedSessionClient Active { get; private set; }

        /// <summary>
        /// Seat id taken from ServerWelcome. Zero means no session; RaiseEnded uses it with
        /// IsWelcomed to decide whether a session existed. A resume welcome carrying a different id
        /// ends the resume.
        /// </summary>
        public ulong LocalClientId { get; private set; }
        /// <summary>
        /// Room code from the last welcome. Resume hellos rejoin with it, and CanResumeChallenge
        /// requires it to be non-empty.
        /// </summary>
        public string JoinCode { get; private set; } = string.Empty;
        /// <summary>
        /// True from ServerWelcome until RaiseEnded or ResetSession. It stays true through a
        /// resume, so the session is still treated as live while reconnecting.
        /// </summary>
        public bool IsWelcomed { get; private set; }
        /// <summary>
        /// An open socket counts as connected even before any welcome has arrived.
        /// </summary>
        public bool IsConnected => socket != null && socket.IsOpen;
        // 서버의 진행 중인 챌린지 런과 현재 추가 씬을 보고 재접속을 허용한다.
        public bool IsResuming { get; private set; }
        /// <summary>
        /// Fixed for each connect by ConnectCore. A QA session never qualifies for resume in
        /// CanResumeChallenge.
        /// </summary>
        public bool IsQaSession { get; private set; }

        /// <summary>
        /// When set, CanResumeChallenge reads the active scene from here instead of GameManager's
        /// scene flow.
        /// </summary>
        public IDedicatedSceneHost SceneHost { get; set; }

        /// <summary>
        /// Points the client at an explicit URL and data version. It throws while a socket is open
        /// or a connect is pending, so the endpoint never changes under a live attempt. A config
        /// made earlier by this method is destroyed before it is replaced. The config loaded in
        /// Awake or ConnectCore is never destroyed here, because ownsConfig stays false for it.
        /// </summary>
        public void ConfigureStandalone(string serverUrl, string dataVersion, IDedicatedSceneHost sceneHost)
        {
            if (IsConnected || pendingConnect != null)
            {
                throw new InvalidOperationException("Disconnect before changing endpoint.");
            }

            if (ownsConfig && config != null)
            {
                Destroy(config);
            }

            config = DedicatedServerConfig.ForEndpoint(serverUrl);
            ownsConfig = true;
            // When set, CreateHello uses this instead of the static data catalog version.
            dataVersionOverride = dataVersion;
            SceneHost = sceneHost;
        }

        // 우리가 끊은 이유를 남긴다. 다른 이유로 실패한 흔적이 다음 접속을 오판하지 않도록 세션을 시작할 때 비운다.
        public string LastEndDetail { get; private set; } = string.Empty;
        /// <summary>
        /// Empty when no config has been loaded or assigned yet.
        /// </summary>
        public string ServerUrl => config != null ? config.ServerUrl : string.Empty;
        /// <summary>
        /// Generation of the last applied LoadScene. Dispatch drops team signals and solo bot
        /// states tagged with any other generation. It goes back to 0 when a session ends.
        /// </summary>
        public uint SceneGeneration { get; private set; }
        /// <summary>
        /// Count of byte frames queued by the socket thread that Update has not pumped yet.
        /// </summary>
        public int PendingIncoming => incoming.Count;
        /// <summary>
        /// Set from the latest accepted Pong. For example, a ping sent at 10.000 s whose pong
        /// arrives at 10.050 s gives 50 ms.
        /// </summary>
        public float LastRoundTripMs { get; private set; }

        /// <summary>
        /// Returns the longest single PumpIncoming drain since the last call and zeroes it, so each
        /// caller sees the worst case over its own interval.
        /// </summary>
        public float TakePumpWorstMs()
        {
            var worst = pumpWorstMs;
            pumpWorstMs = 0f;
            return worst;
        }

        public DedicatedRoomState Room { get; } = new DedicatedRoomState();
        public DedicatedRunStatsState RunStats { get; } = new DedicatedRunStatsState();
        /// <summary>
        /// Learns its offset to server time from pongs. Stage, Carts and the departure deadline all
        /// convert times through it.
        /// </summary>
        public ServerClock Clock { get; } = new ServerClock();
        /// <summary>
        /// Each subsystem below is created on first access and kept afterwards. Awake touches
        /// Stage, World, Carts and Advance, so the static replication hooks point at them from the
        /// start.
        /// </summary>
        public DedicatedSceneDirector Scenes => scenes ??= new DedicatedSceneDirector(this);
        public DedicatedPlayerSpawner Players => players ??= new DedicatedPlayerSpawner(this);
        public DedicatedTransformSync Transforms => transforms ??= new DedicatedTransformSync(this);
        /// <summary>
        /// Stage and Carts each get a server-time source built from the local realtime clock
        /// through Clock, plus Send for their outgoing messages.
        /// </summary>
        public DedicatedStageState Stage => stage ??= new DedicatedStageState(
            () => SimulationTime.Server(Clock.ToServerTime(UnityEngine.Time.realtimeSinceStartup)),
            Send);
        public DedicatedWorldState World => world ??= new DedicatedWorldState(Send);
        public DedicatedWorldView WorldView => worldView ??= new DedicatedWorldView(this, null);
        public DedicatedMaintenanceSync Maintenance => maintenance ??= new DedicatedMaintenanceSync(this);
        public DedicatedShopState Shop => shop ??= new DedicatedShopState(this);
        /// <summary>
        /// Set only by LoadScene, and only when returning to the lobby. It also makes
        /// TrySaveCampaignSnapshot skip runs at segment 1 or below.
        /// </summary>
        public bool CampaignSnapshotRetryMaintenance { get; private set; }
        /// <summary>
        /// True only while the current scene wants a snapshot and run, upgrade and shop state have
        /// each arrived since the last scene reset.
        /// </summary>
        public bool CampaignSnapshotReady => pendingCampaignSnapshot && campaignRunReceived && campaignUpgradesReceived && campaignShopReceived;
        public DedicatedCartState Carts => carts ??= new DedicatedCartState(
            () => SimulationTime.Server(Clock.ToServerTime(UnityEngine.Time.realtimeSinceStartup)),
            Send);
        public DedicatedAdvanceLink Advance => advance ??= new DedicatedAdvanceLink(this);

        /// <summary>
        /// Local time at which the departure countdown ends. OnDeparture sets it to null unless a
        /// departure is actually running.
        /// </summary>
        public double? DepartureDeadline { get; private set; }
        public uint DepartureGathered { get; private set; }
        public uint DepartureRequired { get; private set; }
        /// <summary>
        /// Raised by RaiseEnded with a user-facing reason, or with an empty string for a quiet end
        /// such as a local Disconnect. It does not fire for an attempt that was never welcomed.
        /// </summary>
        public event Action<string> OnEnded;

        // 장면마다 다른 원격 상태가 모르는 자리에 남지 않도록 한 번에 묶어 비운다.
        private void ResetSceneReplication()
        {
            pendingCampaignSnapshot = false;
            campaignRunReceived = campaignUpgradesReceived = campaignShopReceived = false;
            Shop.ResetScene();
            Stage.Reset();
            WorldView.Reset();
            World.Reset();
            Carts.Reset();
            Maintenance.Reset();
            // Bind follows the WorldView.Reset above, matching the bind in OnWelcome, so WorldView
            // is bound again for each new scene.
            WorldView.Bind();
        }

        /// <summary>
        /// Returns the existing client, or builds one on a new GameObject that survives scene
        /// loads. Awake on the new component makes it Active.
        /// </summary>
        public static DedicatedSessionClient EnsureActive()
        {
            if (Active != null) return Active;

            var go = new GameObject("DedicatedSessionClient");
            DontDestroyOnLoad(go);
            return go.AddComponent<DedicatedSessionClient>();
        }

        /// <summary>
        /// A developer QA launch fails at once without opening a socket. Otherwise the hello is
        /// built lazily inside ConnectCore, so an ArgumentException thrown while building it
        /// becomes a failed result rather than an exception.
        /// </summary>
        public Task<SessionResult> ConnectAsync(string displayName, JoinIntent intent, string roomCode)
        {
            if (RuntimeLaunch.IsQa)
            {
                return Task.FromResult(SessionResult.Fail(
                    "개발자 QA의 전용 서버 연결은 QA_09에서 지원합니다. 일반 실행이나 LAN QA를 사용해 주세요."));
            }

            return ConnectCore(() => new Envelope { ClientHello = CreateHello(displayName, intent, roomCode) }, false);
        }

        // 소켓을 여는 길은 하나다.
        private Task<SessionResult> ConnectCore(Func<Envelope> createGreeting, bool qa)
        {
            // Refuses a second attempt while one is pending, a resume is running, a socket is open
            // or a session is welcomed. Callers must Disconnect first.
            if (pendingConnect != null || IsResuming || IsConnected || IsWelcomed)
            {
                return Task.FromResult(SessionResult.Fail("이미 접속 중이거나 연결된 세션이 있습니다."));
            }

            // Covers the case where Awake's load left no config and ConfigureStandalone was never
            // called.
            if (config == null) config = DedicatedServerConfig.Load();

            // The detailed reason goes to LastEndDetail. The user only sees a generic message.
            if (!config.TryGetUri(out var uri, out var reason))
            {
                LastEndDetail = reason;
                return Task.FromResult(SessionResult.Fail("접속할 서버 주소가 올바르지 않습니다. 최신 빌드로 다시 시도해 주세요."));
            }

            Envelope greeting;
            try
            {
                greeting = createGreeting();
            }
            catch (ArgumentException failure)
            {
                return Task.FromResult(SessionResult.Fail(failure.Message));
            }

            // Session state is wiped before encoding, so sendSeq restarts from 0 and the hello
            // goes out with Seq 1.
            ResetSession();
            var hello = Encode(greeting);

            IsQaSession = qa;
            // RunContinuationsAsynchronously keeps awaiting code from running inline inside
            // OnWelcome or FailConnect while they are still updating state.
            pendingConnect = new TaskCompletionSource<SessionResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TickConnectTimeout fails the attempt once this deadline passes. For example,
            // starting at 12 s with a 10 s timeout fails at 22 s if no welcome has come.
            connectDeadline = UnityEngine.Time.realtimeSinceStartup + config.ConnectTimeoutSeconds;
            // Starts the silence timer from now, so a stale timestamp from an earlier session
            // cannot trip TickLiveness right after the welcome.
            lastServerMessageAt = UnityEngine.Time.realtimeSinceStartup;

            // 보낸 이어가기 저장을 기억해 두었다가 환영을 받으면 대기 중인 로드를 비운다.
            sentCampaignLoad = qa || greeting.ClientHello?.CampaignResume == null
                ? null : CampaignSaveSession.PendingLoad;
            // OpenSocket returns at once. The returned task is completed later on the main thread
            // by OnWelcome, FailConnect or a timeout.
            OpenSocket(uri, hello, config.ConnectTimeoutSeconds);
            return pendingConnect.Task;
        }

        // 소켓의 콜백은 수신 스레드에서 온다. 콜백은 자신을 연 소켓이 아직 현재 소켓일 때만 처리한다.
        private void OpenSocket(Uri uri, byte[] hello, float timeout)
        {
            // Each socket gets its own pair of closures that capture it. A late callback from a
            // socket that has since been replaced or detached finds socket pointing elsewhere and
            // does nothing.
            var opening = new DedicatedSocket();
            // The callbacks take this same lock, so swapping socket and the handlers here means no
            // callback can observe a half-switched socket.
            lock (socketCallbacks)
            {
                socket = opening;
                receiveCallback = bytes =>
                {
                    lock (socketCallbacks)
                    {
                        if (ReferenceEquals(socket, opening))
                        {
                            HandleBytes(bytes);
                        }
                    }
                };
                closeCallback = reason =>
                {
                    lock (socketCallbacks)
                    {
                        if (ReferenceEquals(socket, opening))
                        {
                            HandleSocketClosed(reason);
                        }
                    }
                };
                // Handlers are attached before ConnectAsync starts, so no early frame or close is
                // missed.
                opening.OnBytes += receiveCallback;
                opening.OnClosed += closeCallback;
            }

            // Fire-and-forget. A failed open only records a dropped hello; the attempt then ends
            // through TickConnectTimeout, or through TickResume's attempt deadline when resuming.
            _ = OpenAsync(opening, uri, hello, timeout);
        }

        /// <summary>
        /// While no socket is open, the envelope is counted as dropped and never encoded, so it
        /// does not use up a sequence number.
        /// </summary>
        public void Send(Envelope envelope)
        {
            if (envelope == null) return;

            if (!IsConnected)
            {
                DedicatedProtocolTrace.RecordDropped(envelope.PayloadCase);
                return;
            }

            DedicatedProtocolTrace.RecordSent(envelope.PayloadCase);

            socket.Send(Encode(envelope));
        }

        /// <summary>
        /// Does nothing when there is no socket, no pending attempt and no session. Otherwise it
        /// sends the Disconnect envelope before detaching the socket, completes any pending connect
        /// as cancelled, and raises OnEnded with an empty reason if a session had been welcomed.
        /// </summary>
        public void Disconnect(DisconnectReason reason)
        {
            if (socket == null && pendingConnect == null && !IsWelcomed) return;

            Send(new Envelope { Disconnect = new Disconnect { Reason = reason } });
            CloseSocket();
            IsResuming = false;
            FailConnect("접속을 취소했습니다.");
            RaiseEnded(string.Empty);
        }

        private void Awake()
        {
            // A second instance removes its whole GameObject, so only one client ever holds the
            // static registrations.
            if (Active != null && Active != this)
            {
                Destroy(gameObject);
                return;
            }

            Active = this;
            // This config is not owned, so ConfigureStandalone and OnDestroy never destroy it.
            config = DedicatedServerConfig.Load();
            // Wires the shared static hooks to this client's authority and subsystems. OnDestroy
            // clears only the hooks that still point at them.
            NetworkAuthority.Dedicated = new DedicatedNetworkAuthority(this);
            StageReplication.Dedicated = Stage;
            WorldReplication.Dedicated = World;
            CartReplication.Dedicated = Carts;
            AdvanceLink.Dedicated = Advance;
        }

        private void OnDestroy()
        {
            // 활성 인스턴스가 아니면 살아 있는 연결과 등록을 건드리지 않는다.
            if (Active != this) return;

            // Sends AppQuit and waits briefly before the registrations below are dropped.
            ShutdownSocket();
            Active = null;
            VoiceChatService.ResetDedicatedIceConfig();
            if (ownsConfig && config != null) Destroy(config);
            // Each hook is cleared only if it still holds this client's object (for the authority,
            // an object of this client's type), so a hook taken over by something else is left in
            // place.
            if (NetworkAuthority.Dedicated is DedicatedNetworkAuthority) NetworkAuthority.Dedicated = null;
            if (StageReplication.Dedicated == stage) StageReplication.Dedicated = null;
            if (WorldReplication.Dedicated == world) WorldReplication.Dedicated = null;
            if (CartReplication.Dedicated == carts) CartReplication.Dedicated = null;
            if (AdvanceLink.Dedicated == advance) AdvanceLink.Dedicated = null;
        }

        private void OnApplicationQuit() => ShutdownSocket();

        /// <summary>
        /// Incoming frames are pumped before the close flag is checked, so messages that arrived
        /// before a close are applied first. Timeouts, resume and liveness run afterwards, so they
        /// see this frame's welcome or close.
        /// </summary>
        private void Update()
        {
            PumpIncoming();
            PumpSocketClosed();
            TickConnectTimeout();
            TickResume();
            TickLiveness();
            TickPing();
            Maintenance.Tick();
            Shop.Tick();
            WorldView.Tick();
        }

        // 위치 전송은 그 프레임의 최종 몸 자리를 보낸다.
        private void LateUpdate()
        {
            // Position sending stops while resuming and restarts once CompleteResume clears
            // IsResuming.
            if (!IsResuming) Transforms.Tick();
        }

        /// <summary>
        /// A null display name, room code or application version is sent as an empty string.
        /// </summary>
        private ClientHello CreateHello(string displayName, JoinIntent intent, string roomCode)
        {
            return new ClientHello
            {
                ProtocolVersion = ProtocolVersion,
                DataVersion = dataVersionOverride ?? CallaDex.Stage.StaticDataCatalog.Version,
                DisplayName = displayName ?? string.Empty,
                Intent = intent,
                RoomCode = roomCode ?? string.Empty,
                ClientBuild = Application.version ?? string.Empty,
                // 만들기 요청일 때만 대기 중인 원정 저장을 서버로 옮긴다.
                CampaignResume = intent == JoinIntent.Create ? CampaignSave.ToProto(CampaignSaveSession.PendingLoad) : null,
                InstallId = InstallId.Value
            };
        }

        // 재접속은 같은 방 코드로 참가하고 이어가기 토큰을 싣는다.
        private ClientHello CreateResumeHello()
        {
            // A resume hello always uses Join, the stored room code and an empty display name.
            // CreateHello therefore attaches no campaign resume data to it.
            var hello = CreateHello(string.Empty, JoinIntent.Join, JoinCode);
            hello.ResumeToken = resumeToken;
            return hello;
        }

        // 연결은 메인 스레드 밖에서 맺고, 열린 뒤 ClientHello 를 보낸다.
        private async Task OpenAsync(DedicatedSocket opening, Uri uri, byte[] hello, float timeoutSeconds)
        {
            // After ConfigureAwait(false) this runs off the main thread, so it touches only the
            // socket and the trace. The timeout bounds only the connect. The hello is sent only
            // when the connect succeeds, and any exception, cancellation included, is recorded as
            // a dropped hello.
            try
            {
                using (var connecting = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)))
                {
                    await opening.ConnectAsync(uri, connecting.Token).ConfigureAwait(false);
                }

                opening.Send(hello);
                DedicatedProtocolTrace.RecordSent(Envelope.PayloadOneofCase.ClientHello);
            }
            catch (Exception)
            {
                DedicatedProtocolTrace.RecordDropped(Envelope.PayloadOneofCase.ClientHello);
            }
        }

        // 수신 스레드에서만 불린다 — 엔진에 닿는 일이 없도록 큐에만 넣는다.
        private void HandleBytes(byte[] bytes) => incoming.Enqueue(bytes);

        /// <summary>
        /// Runs on the socket thread inside the socketCallbacks lock. Both fields are volatile and
        /// the reason is written before the flag, so when PumpSocketClosed sees the flag set it
        /// also sees this reason.
        /// </summary>
        private void HandleSocketClosed(string reason)
        {
            socketClosedReason = reason;
            socketClosed = true;
        }

        /// <summary>
        /// Drains everything queued, including frames that arrive during the drain. Unparseable
        /// frames are logged and skipped without counting as server activity. Every parsed frame,
        /// whatever its payload, resets the silence timer.
        /// </summary>
        private void PumpIncoming()
        {
            if (incoming.IsEmpty) return;

            // Times the whole drain, including handlers, and keeps the maximum for
            // TakePumpWorstMs.
            pumpWatch.Restart();
            while (incoming.TryDequeue(out var bytes))
            {
                Envelope envelope;
                try
                {
                    envelope = Envelope.Parser.ParseFrom(bytes);
                }
                catch (InvalidProtocolBufferException failure)
                {
                    Debug.LogWarning($"봉투를 읽지 못해 버린다({bytes.Length}바이트): {failure.Message}");
                    DedicatedProtocolTrace.RecordUnreadable();
                    continue;
                }

                lastServerMessageAt = UnityEngine.Time.realtimeSinceStartup;
                DedicatedProtocolTrace.RecordReceived(envelope.PayloadCase);

                // 핸들러가 예외를 던져도 펌프를 멈추지 않는다.
                try
                {
                    Dispatch(envelope);
                }
                catch (Exception failure)
                {
                    Debug.LogException(failure, this);
                }
            }
            pumpWatch.Stop();
            var elapsed = (float)pumpWatch.Elapsed.TotalMilliseconds;
            if (elapsed > pumpWorstMs) pumpWorstMs = elapsed;
        }

        /// <summary>
        /// Every case returns. Payload cases with no handler are counted as ignored rather than
        /// treated as errors.
        /// </summary>
        private void Dispatch(Envelope envelope)
        {
            switch (envelope.PayloadCase)
            {
                case Envelope.PayloadOneofCase.ServerWelcome:
                    OnWelcome(envelope.ServerWelcome);
                    return;
                case Envelope.PayloadOneofCase.RoomSnapshot:
                    Room.Apply(envelope.RoomSnapshot);
                    return;
                case Envelope.PayloadOneofCase.ChatMessage:
                    if (envelope.ChatMessage.Notice != ChatNotice.Unspecified)
                    {
                        RoomChat.DeliverNotice(ToRoomNotice(envelope.ChatMessage.Notice), envelope.ChatMessage.DisplayName);
                    }
                    else
                    {
                        RoomChat.Deliver(envelope.ChatMessage.DisplayName, envelope.ChatMessage.Text);
                    }
                    return;
                case Envelope.PayloadOneofCase.VoiceSignalMessage:
                    var signal = VoiceSignal.FromWire(envelope.VoiceSignalMessage);
                    VoiceSignal.Deliver(in signal);
                    return;
                case Envelope.PayloadOneofCase.VoiceIceConfig:
                    // ICE settings that arrive before the welcome are discarded.
                    if (IsWelcomed) VoiceChatService.ApplyDedicatedIceConfig(envelope.VoiceIceConfig);
                    return;
                case Envelope.PayloadOneofCase.TeamSignalMessage:
                    var team = envelope.TeamSignalMessage;
                    // A signal from an earlier scene generation is dropped, so a marker cannot
                    // land in the wrong scene.
                    if (team.Generation == SceneGeneration)
                    {
                        TeamSignal.Deliver(new TeamSignalMessage(
                            team.ClientId,
                            team.Seat,
                            (TeamSignalKind)team.Kind,
                            new Vector3(team.X, team.Y, team.Z)));
                    }
                    else DedicatedProtocolTrace.RecordIgnored(envelope.PayloadCase);
                    return;
                case Envelope.PayloadOneofCase.SoloBotState:
                    if (envelope.SoloBotState.Generation == SceneGeneration)
                        CallaDex.Bot.SoloGatherBotService.ApplyRemote(envelope.SoloBotState);
                    else DedicatedProtocolTrace.RecordIgnored(envelope.PayloadCase);
                    return;
                case Envelope.PayloadOneofCase.DepartureState:
                    OnDeparture(envelope.DepartureState);
                    return;
                case Envelope.PayloadOneofCase.LoadScene:
                    // A resumed session that is told to load any scene other than the challenge
                    // finishes the resume at once, since there is no challenge map to wait for.
                    if (IsResuming && resumeWelcomed && envelope.LoadScene.SceneId != (int)SceneId.Challenge)
                    {
                        CompleteResume();
                    }

                    // 결과가 도착하기 전에는 결과 장면으로 넘어가지 않고, 가장 새 세대의 지시를 붙잡아 둔다.
                    if (envelope.LoadScene.SceneId == SceneCatalog.MissionResultsId && !RunStats.HasResults)
                    {
                        // Only the newest held directive is kept. Holding generation 7 and then
                        // receiving 8 keeps 8; a later 6 is ignored.
                        if (pendingResultScene == null || envelope.LoadScene.Generation > pendingResultScene.Generation)
                        {
                            pendingResultScene = envelope.LoadScene.Clone();
                        }
                        return;
                    }
                    pendingResultScene = null;
                    // Results are cleared on every scene but the results scene, so the results
                    // scene can still read them and the next results directive waits for its own.
                    if (envelope.LoadScene.SceneId != SceneCatalog.MissionResultsId) RunStats.Reset();
                    // Remote bot state and team signals from the old scene are cleared before the
                    // generation changes.
                    CallaDex.Bot.SoloGatherBotService.ClearRemote();
                    TeamSignal.Clear();
                    SceneGeneration = envelope.LoadScene.Generation;
                    ResetSceneReplication();
                    // Any scene other than the lobby counts as having departed, which Snapshot
                    // receives as an argument.
                    campaignSnapshotDeparted = envelope.LoadScene.SceneId != SceneCatalog.LobbyId;
                    // 로비 복귀에서만 정비 재시도 의사를 유지한다.
                    CampaignSnapshotRetryMaintenance = !campaignSnapshotDeparted && envelope.LoadScene.RetryMaintenance;
                    // The campaign clear and mission results scenes ask for no snapshot. Every
                    // other scene does, and the snapshot is written once run, upgrade and shop
                    // state arrive for it.
                    pendingCampaignSnapshot = envelope.LoadScene.SceneId != SceneCatalog.CampaignClearId
                        && envelope.LoadScene.SceneId != SceneCatalog.MissionResultsId;
                    Scenes.OnDirective(envelope.LoadScene);
                    return;
                case Envelope.PayloadOneofCase.PlayerTransforms:
                    // Before the transform sync sees the batch, a resuming client snaps its own
                    // pawn to the server's position.
                    if (IsResuming && resumeWelcomed) PlaceLocalOnResume(envelope.PlayerTransforms);
                    Transforms.OnTransforms(envelope.PlayerTransforms);
                    return;
                case Envelope.PayloadOneofCase.PlayerPositionCorrection:
                    Transforms.OnCorrection(envelope.PlayerPositionCorrection);
                    return;
                case Envelope.PayloadOneofCase.StageState:
                    // The team ready counts go to the journey only when Stage.Apply returns true.
                    if (Stage.Apply(envelope.StageState))
                        Advance.Session.Journey.ObserveTeamReady(Stage.StageReadyCount, Stage.StageMemberCount);
                    return;
                case Envelope.PayloadOneofCase.CarriagePose:
                    Stage.ApplyCarriage(envelope.CarriagePose);
                    return;
                case Envelope.PayloadOneofCase.RoadCells:
                    World.Apply(envelope.RoadCells);
                    return;
                case Envelope.PayloadOneofCase.Entities:
                    World.Apply(envelope.Entities);
                    return;
                case Envelope.PayloadOneofCase.ResourceNodes:
                    World.Apply(envelope.ResourceNodes);
                    return;
                case Envelope.PayloadOneofCase.PlayerStates:
                    World.Apply(envelope.PlayerStates);
                    // One of the two conditions TickResume needs before it can complete the
                    // resume.
                    if (IsResuming && resumeWelcomed) resumeStateReceived = true;
                    return;
                case Envelope.PayloadOneofCase.CartsState:
                    Carts.Apply(envelope.CartsState);
                    return;
                case Envelope.PayloadOneofCase.ExecutionPlayed:
                    Stage.ApplyExecution(envelope.ExecutionPlayed);
                    return;
                case Envelope.PayloadOneofCase.RevivalState:
                    Stage.ApplyRevival(envelope.RevivalState);
                    return;
                case Envelope.PayloadOneofCase.UpgradesState:
                    Carts.Apply(envelope.UpgradesState);
                    // Run, upgrade and shop state each set their own flag and call
                    // TrySaveCampaignSnapshot, so whichever of the three arrives last triggers the
                    // write.
                    campaignUpgradesReceived = true;
                    TrySaveCampaignSnapshot();
                    return;
                case Envelope.PayloadOneofCase.ShopState:
                    Shop.Apply(envelope.ShopState);
                    campaignShopReceived = true;
                    TrySaveCampaignSnapshot();
                    return;
                case Envelope.PayloadOneofCase.ShopResult:
                    Shop.Apply(envelope.ShopResult);
                    return;
                case Envelope.PayloadOneofCase.MaintenanceState:
                    Stage.ApplyMaintenance(envelope.MaintenanceState);
                    return;
                case Envelope.PayloadOneofCase.RunStats:
                    RunStats.Apply(envelope.RunStats);
                    // 결과를 기다리던 장면 지시를 이제 처리한다.
                    if (pendingResultScene != null)
                    {
                        // The held directive is cleared before it is dispatched again, and the
                        // recursive call goes through the same results check as a freshly received
                        // LoadScene.
                        var scene = pendingResultScene;
                        pendingResultScene = null;
                        Dispatch(new Envelope { LoadScene = scene });
                    }
                    return;
                case Envelope.PayloadOneofCase.RunState:
                    Advance.Deliver(envelope);
                    campaignRunReceived = true;
                    TrySaveCampaignSnapshot();
                    return;
                case Envelope.PayloadOneofCase.CombatState:
                case Envelope.PayloadOneofCase.CombatEvent:
                case Envelope.PayloadOneofCase.BanditSpawn:
                case Envelope.PayloadOneofCase.EffectsState:
                case Envelope.PayloadOneofCase.TeamUpgradesState:
                case Envelope.PayloadOneofCase.TradeResult:
                case Envelope.PayloadOneofCase.TributeResolved:
                case Envelope.PayloadOneofCase.ChestPayout:
                case Envelope.PayloadOneofCase.BombsState:
                case Envelope.PayloadOneofCase.CartActionResult:
                case Envelope.PayloadOneofCase.PardonState:
                case Envelope.PayloadOneofCase.BombExploded:
                case Envelope.PayloadOneofCase.PardonResult:
                case Envelope.PayloadOneofCase.BanditNotice:
                case Envelope.PayloadOneofCase.ChallengeProgress:
                case Envelope.PayloadOneofCase.ArrowFired:
                case Envelope.PayloadOneofCase.ArrowEnded:
                case Envelope.PayloadOneofCase.InstantHarvest:
                case Envelope.PayloadOneofCase.SprintChargeState:
                case Envelope.PayloadOneofCase.KingMoodEffects:
                    // These payloads go straight to the advance link without any handling here.
                    Advance.Deliver(envelope);
                    return;
                case Envelope.PayloadOneofCase.Ping:
                    OnServerPing(envelope.Ping);
                    return;
                case Envelope.PayloadOneofCase.Pong:
                    OnServerPong(envelope.Pong);
                    return;
                case Envelope.PayloadOneofCase.Reject:
                    OnReject(envelope.Reject);
                    return;
                case Envelope.PayloadOneofCase.Disconnect:
                    OnServerDisconnect(envelope.Disconnect);
                    return;
                default:
                    DedicatedProtocolTrace.RecordIgnored(envelope.PayloadCase);
                    return;
            }
        }

        // 재접속 중에는 서버가 보낸 좌표로 로컬 몸을 바로 옮긴다.
        private void PlaceLocalOnResume(PlayerTransforms batch)
        {
            // Only this client's entry matters. Players are spawned if the local pawn is missing,
            // and nothing moves if there is still no pawn after that.
            foreach (var resumed in batch.Transforms)
            {
                if (resumed.ClientId != LocalClientId) continue;

                if (Players.Local == null) Players.SpawnAll();
                var pawn = Players.Local;
                if (pawn == null) break;

                CallaDex.Player.PlayerSpawnPose.Apply(pawn.transform, new Vector3(resumed.X, resumed.Y, resumed.Z), resumed.Yaw, true);
                return;
            }
        }

        /// <summary>
        /// Lets transform sending resume and hides the reconnect overlay that BeginResume showed.
        /// </summary>
        private void CompleteResume()
        {
            IsResuming = false;
            resumeWelcomed = false;
            resumeStateReceived = false;
            CallaDex.UI.SceneLoadingOverlay.Instance?.HideImmediate();
        }

        /// <summary>
        /// Searches the loaded scenes on every call and returns false when no challenge map view
        /// exists.
        /// </summary>
        private static bool ChallengeMapReady()
        {
            var view = UnityEngine.Object.FindFirstObjectByType<CallaDex.Stage.ChallengeMapView>();
            return view != null && view.Ready;
        }

        /// <summary>
        /// RaiseEnded still fires here, because IsWelcomed survives through a resume.
        /// </summary>
        private void EndResume()
        {
            CloseSocket();
            RaiseEnded("서버와의 연결이 끊어졌다.");
        }

        private void OnWelcome(ServerWelcome welcome)
        {
            // 재접속인데 다른 자리를 받았으면 이어갈 수 없다.
            if (IsResuming && welcome.ClientId != LocalClientId)
            {
                LastEndDetail = "재접속 좌석이 바뀜";
                EndResume();
                return;
            }

            LocalClientId = welcome.ClientId;
            JoinCode = welcome.RoomCode ?? string.Empty;
            resumeToken = welcome.ResumeToken ?? string.Empty;
            if (welcome.Room != null) Room.Apply(welcome.Room);
            // For example, 5000 ms becomes 5 s. A zero keeps the current interval, and SendPing
            // still caps the spacing at ClientPingIntervalSeconds.
            if (welcome.PingIntervalMs > 0) pingIntervalSeconds = welcome.PingIntervalMs / 1000f;
            IsWelcomed = true;
            // The pending campaign load is cleared only if it is still the exact object sent in
            // the hello, so a load set in the meantime survives.
            if (sentCampaignLoad != null && ReferenceEquals(CampaignSaveSession.PendingLoad, sentCampaignLoad))
            {
                CampaignSaveSession.PendingLoad = null;
            }
            sentCampaignLoad = null;
            Players.Bind();
            // A resume welcome opens a 30 s window for player states and a ready map before
            // TickResume gives up.
            if (IsResuming)
            {
                resumeWelcomed = true;
                resumeAttemptDeadline = UnityEngine.Time.realtimeSinceStartup + 30f;
                if (Players.Local == null) Players.SpawnAll();
            }
            WorldView.Bind();
            // An immediate ping starts the clock offset and round-trip measurement right after the
            // welcome.
            SendPing();

            // The attempt is taken and nulled before it completes. A resume welcome has no pending
            // attempt, so nothing completes here.
            var welcomeAttempt = pendingConnect;
            pendingConnect = null;
            welcomeAttempt?.TrySetResult(SessionResult.Ok(JoinCode));
        }

        private void OnDeparture(DepartureState departure)
        {
            DepartureGathered = departure.Gathered;
            DepartureRequired = departure.Required;
            // A deadline is given only while departing, not cancelled, with a positive server
            // deadline and a known clock offset. Otherwise it is null, as after a cancel.
            DepartureDeadline = departure.Phase == Proto.RoomPhase.Departing && !departure.Cancelled
                                && departure.DeadlineServerSeconds > 0
                                && Clock.HasOffset
                ? Clock.ToLocalTime(departure.DeadlineServerSeconds)
                : null;
        }

        private void OnServerPing(Ping ping)
        {
            // Echoes the server's id and send time together with this client's local time, so the
            // server can measure its own round trip.
            Send(new Envelope
            {
                Pong = new Pong
                {
                    Id = ping.Id,
                    PingSenderTimeSeconds = ping.SenderTimeSeconds,
                    ResponderTimeSeconds = UnityEngine.Time.realtimeSinceStartup
                }
            });
        }

        private void OnServerPong(Pong pong)
        {
            // Ping ids are issued from 1 upward. An id of 0, or one above the last issued, such as
            // a pong left from before a resume reset the counters, is ignored. A sender time later
            // than now cannot come from this clock and is dropped too.
            if (pong.Id == 0 || pong.Id > lastIssuedPingId) return;

            var receivedAt = UnityEngine.Time.realtimeSinceStartup;
            if (pong.PingSenderTimeSeconds > receivedAt) return;

            LastRoundTripMs = (float)((receivedAt - pong.PingSenderTimeSeconds) * 1000.0);
            Clock.OnPong(pong.PingSenderTimeSeconds, pong.ResponderTimeSeconds, receivedAt);
        }

        /// <summary>
        /// During a resume, the reject closes only this attempt. The policy records whether the
        /// reason is terminal, and the session ends only once the policy has expired; otherwise
        /// TickResume tries again.
        /// </summary>
        private void OnReject(Reject reject)
        {
            var message = DisconnectReasonMapper.ToUserMessage(reject.Reason);
            LastEndDetail = string.IsNullOrEmpty(reject.Detail)
                ? $"거절 {reject.Reason}"
                : $"거절 {reject.Reason}: {reject.Detail}";
            if (!string.IsNullOrEmpty(reject.Detail))
            {
                UnityEngine.Debug.LogWarning($"서버가 거절했다({reject.Reason}): {reject.Detail}");
            }

            if (IsResuming)
            {
                CloseSocket();
                resumePolicy.Failed(UnityEngine.Time.realtimeSinceStartup, DedicatedResumePolicy.TerminalReject(reject.Reason));
                if (resumePolicy.Expired(UnityEngine.Time.realtimeSinceStartup)) EndResume();
                return;
            }

            CloseSocket();
            FailConnect(message);
            RaiseEnded(message);
        }

        private void OnServerDisconnect(Disconnect disconnect)
        {
            var message = DisconnectReasonMapper.ToUserMessage(disconnect.Reason);
            LastEndDetail = $"서버가 끊음 {disconnect.Reason}";
            if (IsResuming)
            {
                CloseSocket();
                resumeWelcomed = false;
                resumeStateReceived = false;
                // Only a timeout keeps a resume going. Any other server reason, a kick included,
                // ends the session at once.
                if (disconnect.Reason != DisconnectReason.Timeout)
                {
                    RaiseEnded(message);
                    return;
                }
                resumePolicy.Failed(UnityEngine.Time.realtimeSinceStartup, false);
                if (resumePolicy.Expired(UnityEngine.Time.realtimeSinceStartup)) EndResume();
                return;
            }

            // Outside a resume, the server's reason goes to ShouldResume together with whether the
            // challenge run can be resumed. If the answer is yes, BeginResume drops the socket and
            // no end is raised.
            if (DedicatedResumePolicy.ShouldResume(CanResumeChallenge(), false, false, disconnect.Reason))
            {
                BeginResume();
                return;
            }

            CloseSocket();
            FailConnect(message);
            RaiseEnded(message);
        }

        private void PumpSocketClosed()
        {
            if (!socketClosed) return;

            // 닫히기 전에 도착한 메시지를 먼저 처리한다.
            PumpIncoming();

            // The flag is cleared after the drain, so a close and its last messages are handled in
            // the same frame.
            socketClosed = false;
            var reason = socketClosedReason;
            socketClosedReason = null;
            // If the socket was already detached, this close needs no handling.
            if (socket == null) return;

            var hadReason = !string.IsNullOrEmpty(reason);
            if (hadReason)
            {
                LastEndDetail = reason;
                Debug.LogWarning($"전용 서버 연결이 닫혔다: {reason}", this);
            }
            else
            {
                // A close with no reason is treated as the server shutting down normally without
                // sending a Disconnect envelope.
                LastEndDetail = "서버가 정상 종료 절차로 연결을 닫음(Disconnect 봉투 없음)";
            }

            // During a resume, a closed socket counts as one failed attempt rather than the end of
            // the session.
            if (IsResuming)
            {
                CloseSocket();
                resumeWelcomed = false;
                resumeStateReceived = false;
                resumePolicy.Failed(UnityEngine.Time.realtimeSinceStartup, false);
                if (resumePolicy.Expired(UnityEngine.Time.realtimeSinceStartup)) EndResume();
                return;
            }

            // Whether the close came with a reason is passed to ShouldResume. Without a resume,
            // the user message and the OnEnded reason both depend on it.
            if (DedicatedResumePolicy.ShouldResume(CanResumeChallenge(), hadReason, false, null))
            {
                BeginResume();
                return;
            }

            CloseSocket();
            FailConnect(hadReason ? "서버에 연결하지 못했습니다. 잠시 뒤 다시 시도해 주세요." : "서버와의 연결이 끊어졌다.");
            RaiseEnded(hadReason ? "서버와의 연결이 끊어졌다." : string.Empty);
        }

        /// <summary>
        /// Only initial connects have a pending attempt; resume attempts are timed by TickResume
        /// instead. The socket is closed but RaiseEnded is not called, because no session existed
        /// yet.
        /// </summary>
        private void TickConnectTimeout()
        {
            if (pendingConnect == null) return;
            if (UnityEngine.Time.realtimeSinceStartup < connectDeadline) return;

            LastEndDetail = $"{config.ConnectTimeoutSeconds:F0}초 안에 ServerWelcome 이 오지 않음";
            CloseSocket();
            FailConnect("서버가 응답하지 않습니다. 잠시 뒤 다시 시도해 주세요.");
        }

        /// <summary>
        /// Any parsed server message counts as life. For example, with PongTimeoutSeconds at 5 and
        /// the last message at 100 s, the check trips on the first frame at or after 105 s.
        /// </summary>
        private void TickLiveness()
        {
            if (IsResuming) return;
            if (!IsWelcomed || socket == null) return;

            var silent = UnityEngine.Time.realtimeSinceStartup - lastServerMessageAt;
            if (silent < config.PongTimeoutSeconds) return;

            LastEndDetail = $"서버가 {silent:F1}초 동안 아무것도 보내지 않음";
            if (DedicatedResumePolicy.ShouldResume(CanResumeChallenge(), false, true, null))
            {
                BeginResume();
                return;
            }

            CloseSocket();
            RaiseEnded("서버와의 연결이 끊어졌다.");
        }

        /// <summary>
        /// Every condition must hold: not a QA session or QA launch, welcomed, a resume token and
        /// room code from the welcome, a challenge run whose stage is in progress, and the
        /// challenge scene active. SceneHost is used when set; otherwise GameManager's current
        /// additive scene is used.
        /// </summary>
        private bool CanResumeChallenge()
        {
            var activeScene = SceneHost != null
                ? SceneHost.CurrentScene
                : (GameManager.Instance != null ? GameManager.Instance.SceneFlow?.CurrentAdditiveScene : null);
            return !IsQaSession
                && !RuntimeLaunch.IsQa
                && IsWelcomed
                && !string.IsNullOrEmpty(resumeToken)
                && !string.IsNullOrEmpty(JoinCode)
                && Advance.Session.IsChallengeRun
                && Stage.StageState == (int)global::CallaDex.Stage.StageStateType.InProgress
                && activeScene == SceneId.Challenge;
        }

        /// <summary>
        /// IsWelcomed, LocalClientId and JoinCode are kept so the server can be asked for the same
        /// seat. The first attempt is left to TickResume, and an attempt deadline of 0 means no
        /// attempt is open.
        /// </summary>
        private void BeginResume()
        {
            CloseSocket();
            IsResuming = true;
            resumeWelcomed = false;
            resumeStateReceived = false;
            resumeAttemptDeadline = 0f;
            resumePolicy.Begin(UnityEngine.Time.realtimeSinceStartup);
            CallaDex.UI.SceneLoadingOverlay.Instance?.Show("재접속 중...");
        }

        /// <summary>
        /// Works in two phases. After a resume welcome, it waits for PlayerStates and a ready
        /// challenge map, and ends the session at the 30 s deadline. Before a welcome, an expired
        /// policy ends the session; an open socket is given until its attempt deadline; with no
        /// socket, TryStart decides when the next attempt may start and how long it may take.
        /// </summary>
        private void TickResume()
        {
            if (!IsResuming) return;
            var now = UnityEngine.Time.realtimeSinceStartup;
            if (resumeWelcomed)
            {
                if (resumeStateReceived && ChallengeMapReady()) CompleteResume();
                else if (now >= resumeAttemptDeadline) EndResume();
                return;
            }

            if (resumePolicy.Expired(now))
            {
                EndResume();
                return;
            }
            if (socket != null)
            {
                if (now < resumeAttemptDeadline) return;

                LastEndDetail = "재접속 응답 시간 초과";
                CloseSocket();
                resumePolicy.Failed(now, false);
                if (resumePolicy.Expired(now)) EndResume();
                return;
            }
            if (!resumePolicy.TryStart(now, config.ConnectTimeoutSeconds, out var retryTimeout)) return;
            if (!config.TryGetUri(out var uri, out var reason))
            {
                LastEndDetail = reason;
                EndResume();
                return;
            }

            // Counters restart for the new socket, so the resume hello gets Seq 1. A
            // lastIssuedPingId of 0 rejects pongs left over from the old connection.
            sendSeq = 0;
            nextPingId = 1;
            lastIssuedPingId = 0;
            nextPingAt = 0f;
            var hello = CreateResumeHello();
            resumeWelcomed = false;
            resumeStateReceived = false;
            resumeAttemptDeadline = now + retryTimeout;
            OpenSocket(uri, Encode(new Envelope { ClientHello = hello }), retryTimeout);
        }

        private void TickPing()
        {
            // No pings go out during a resume until the new socket has been welcomed.
            if (IsResuming && !resumeWelcomed) return;
            if (!IsWelcomed || socket == null) return;
            if (UnityEngine.Time.realtimeSinceStartup < nextPingAt)
            {
                return;
            }

            SendPing();
        }

        private void SendPing()
        {
            lastIssuedPingId = nextPingId;
            // If the increment wraps to 0, Max brings it back to 1, so 0 stays reserved as the id
            // that OnServerPong rejects.
            nextPingId = Math.Max(1U, nextPingId + 1);
            // The spacing is at most one second. A server interval of 5 s still pings every 1 s,
            // while 0.5 s pings every 0.5 s.
            nextPingAt = UnityEngine.Time.realtimeSinceStartup
                + Mathf.Min(pingIntervalSeconds, ClientPingIntervalSeconds);
            Send(new Envelope
            {
                Ping = new Ping
                {
                    Id = lastIssuedPingId,
                    SenderTimeSeconds = UnityEngine.Time.realtimeSinceStartup
                }
            });
        }

        /// <summary>
        /// A no-op without a pending attempt. Nulling the field first makes each attempt complete
        /// only once.
        /// </summary>
        private void FailConnect(string message)
        {
            var attempt = pendingConnect;
            if (attempt == null) return;

            pendingConnect = null;
            attempt.TrySetResult(SessionResult.Fail(message));
        }

        /// <summary>
        /// The ICE reset always runs. The rest runs only if a session was welcomed, and OnEnded
        /// fires last, so handlers see fully cleared state.
        /// </summary>
        private void RaiseEnded(string reason)
        {
            VoiceChatService.ResetDedicatedIceConfig();

            if (!IsWelcomed && LocalClientId == 0) return;

            IsWelcomed = false;
            IsResuming = false;
            resumeToken = string.Empty;
            LocalClientId = 0;
            JoinCode = string.Empty;
            DepartureDeadline = null;
            Room.Clear();
            RunStats.Reset();
            pendingResultScene = null;
            pendingCampaignSnapshot = false;
            campaignSnapshotDeparted = false;
            CampaignSnapshotRetryMaintenance = false;
            Clock.Reset();
            Scenes.Reset();
            Players.Reset();
            Transforms.Reset();
            Stage.Reset();
            WorldView.Reset();
            World.Reset();
            Carts.Reset();
            Maintenance.Reset();
            Shop.Reset();
            Advance.Reset();
            SceneGeneration = 0;
            OnEnded?.Invoke(reason ?? string.Empty);
        }

        /// <summary>
        /// Detaches synchronously so no further callbacks are handled, then closes and disposes
        /// without blocking the frame.
        /// </summary>
        private void CloseSocket()
        {
            var closing = DetachSocket();
            if (closing == null) return;

            _ = CloseAndDisposeAsync(closing);
        }

        // 수신 큐도 콜백과 같은 잠금 안에서 비운다.
        private DedicatedSocket DetachSocket()
        {
            lock (socketCallbacks)
            {
                var previous = socket;
                socket = null;
                if (previous != null)
                {
                    previous.OnBytes -= receiveCallback;
                    previous.OnClosed -= closeCallback;
                }

                receiveCallback = null;
                closeCallback = null;
                // Frames from the old socket are dropped so the next socket's pump never applies
                // them. The close flag is cleared for the same reason.
                while (incoming.TryDequeue(out _)) { }
                socketClosed = false;
                socketClosedReason = null;
                return previous;
            }
        }

        /// <summary>
        /// Gives the close up to CloseFlushBudget to finish before disposing.
        /// </summary>
        private static async Task CloseAndDisposeAsync(DedicatedSocket closing)
        {
            await closing.CloseAsync(CloseFlushBudget).ConfigureAwait(false);
            closing.Dispose();
        }

        /// <summary>
        /// Used on destroy and quit, when nothing will pump again. It sends AppQuit directly on the
        /// detached socket and blocks briefly instead of closing in the background.
        /// </summary>
        private void ShutdownSocket()
        {
            var closing = DetachSocket();
            if (closing == null) return;

            // 실제로 보냈는지로 적는다 — 닫힌 소켓의 Send 는 조용히 사라진다.
            if (closing.IsOpen) DedicatedProtocolTrace.RecordSent(Envelope.PayloadOneofCase.Disconnect);
            else DedicatedProtocolTrace.RecordDropped(Envelope.PayloadOneofCase.Disconnect);
            closing.Send(Encode(new Envelope { Disconnect = new Disconnect { Reason = DisconnectReason.AppQuit } }));
            // 종료가 멈추지 않도록 짧게만 기다린다.
            closing.CloseAsync(CloseFlushBudget).Wait(TimeSpan.FromMilliseconds(500));
            closing.Dispose();
        }

        /// <summary>
        /// Writes only when no dedicated room session exists or the local player hosts it, a
        /// campaign save is current, and the run is a campaign. A departed or retry-maintenance
        /// snapshot at segment 1 or below is skipped. Each skip clears the pending flag, but a null
        /// snapshot leaves it set, so the next of the three campaign messages tries again.
        /// </summary>
        private void TrySaveCampaignSnapshot()
        {
            if (!CampaignSnapshotReady) return;

            var session = RoomSession.Current as DedicatedRoomSession;
            if ((session != null && !session.IsLocalHost)
                || CampaignSaveSession.Current == null
                || Advance.Session.Run?.Mode != RunMode.Campaign
                || ((campaignSnapshotDeparted || CampaignSnapshotRetryMaintenance) && Advance.Session.Run.Segment <= 1))
            {
                pendingCampaignSnapshot = false;
                return;
            }
            var snapshot = CampaignSaveSession.Snapshot(GameManager.Instance, campaignSnapshotDeparted);
            if (snapshot == null) return;

            CampaignSaveSession.Write(snapshot);
            pendingCampaignSnapshot = false;
        }

        /// <summary>
        /// Clears everything from an earlier session before a new connect, including what
        /// RaiseEnded leaves alone: sequence and ping counters, the ping interval, departure counts
        /// and LastEndDetail.
        /// </summary>
        private void ResetSession()
        {
            IsQaSession = false;
            sentCampaignLoad = null;
            pendingCampaignSnapshot = false;
            campaignSnapshotDeparted = false;
            CampaignSnapshotRetryMaintenance = false;
            campaignRunReceived = campaignUpgradesReceived = campaignShopReceived = false;
            VoiceChatService.ResetDedicatedIceConfig();
            IsResuming = false;
            resumeToken = string.Empty;
            RunStats.Reset();
            pendingResultScene = null;
            while (incoming.TryDequeue(out _)) { }
            socketClosed = false;
            socketClosedReason = null;
            LastEndDetail = string.Empty;
            sendSeq = 0;
            nextPingId = 1;
            lastIssuedPingId = 0;
            nextPingAt = 0f;
            pingIntervalSeconds = DefaultPingIntervalSeconds;
            LastRoundTripMs = 0f;
            IsWelcomed = false;
            LocalClientId = 0;
            JoinCode = string.Empty;
            DepartureDeadline = null;
            DepartureGathered = 0;
            DepartureRequired = 0;
            Room.Clear();
            Clock.Reset();
            Scenes.Reset();
            Players.Reset();
            Transforms.Reset();
            Stage.Reset();
            Advance.Reset();
        }

        /// <summary>
        /// Any notice without a case here, Unspecified included, maps to None.
        /// </summary>
        private static RoomNotice ToRoomNotice(ChatNotice notice)
        {
            switch (notice)
            {
                case ChatNotice.Joined: return RoomNotice.Joined;
                case ChatNotice.Left: return RoomNotice.Left;
                case ChatNotice.Kicked: return RoomNotice.Kicked;
                case ChatNotice.FriendlyFireOn: return RoomNotice.FriendlyFireOn;
                case ChatNotice.FriendlyFireOff: return RoomNotice.FriendlyFireOff;
                default: return RoomNotice.None;
            }
        }

        /// <summary>
        /// The counter increments before it is assigned, so the first envelope after a reset
        /// carries Seq 1. Every envelope is marked reliable.
        /// </summary>
        private byte[] Encode(Envelope envelope)
        {
            sendSeq++;
            envelope.Seq = sendSeq;
            envelope.Reliable = true;
            return envelope.ToByteArray();
        }

        private DedicatedShopState shop;
        /// <summary>
        /// Written by the socket thread and read in Update; volatile keeps the reason visible once
        /// the flag is seen.
        /// </summary>
        private volatile string socketClosedReason;
        private volatile bool socketClosed;
        private DedicatedServerConfig config;
        private string dataVersionOverride;
        /// <summary>
        /// True only for a config created by ConfigureStandalone, which is the only kind this class
        /// destroys.
        /// </summary>
        private bool ownsConfig;
        private DedicatedSocket socket;
        /// <summary>
        /// Kept so DetachSocket can unsubscribe exactly the handlers it attached.
        /// </summary>
        private Action<byte[]> receiveCallback;
        private Action<string> closeCallback;
        /// <summary>
        /// Non-null only between ConnectCore and the welcome, failure or timeout. Resume attempts
        /// never set it.
        /// </summary>
        private TaskCompletionSource<SessionResult> pendingConnect;
        private float connectDeadline;
        private bool resumeWelcomed;
        private bool resumeStateReceived;
        /// <summary>
        /// Covers two waits: the end of one resume attempt before its welcome, and the 30 s window
        /// after a resume welcome.
        /// </summary>
        private float resumeAttemptDeadline;
        private uint sendSeq;
        /// <summary>
        /// The newest ping id sent. Pongs above it are rejected.
        /// </summary>
        private uint lastIssuedPingId;
        private float nextPingAt;
        private float lastServerMessageAt;
        private const float DefaultPingIntervalSeconds = 5f;
        /// <summary>
        /// Upper bound on ping spacing, whatever interval the server announces.
        /// </summary>
        private const float ClientPingIntervalSeconds = 1f;
        private float pumpWorstMs;
        /// <summary>
        /// A results-scene directive held until RunStats has results. RunStats dispatches it once
        /// they arrive.
        /// </summary>
        private LoadScene pendingResultScene;
        // 환영을 받은 뒤 대기 중인 로드와 비교하려고 기억해 둔 보낸 원정 저장.
        private CampaignSaveData sentCampaignLoad;
        private bool pendingCampaignSnapshot;
        /// <summary>
        /// True after loading any scene other than the lobby. It is passed to the snapshot and
        /// gates the segment check.
        /// </summary>
        private bool campaignSnapshotDeparted;
        private bool campaignRunReceived;
        private bool campaignUpgradesReceived;
        private bool campaignShopReceived;
        private DedicatedSceneDirector scenes;
        private DedicatedPlayerSpawner players;
        private DedicatedTransformSync transforms;
        private DedicatedStageState stage;
        private DedicatedWorldState world;
        private DedicatedWorldView worldView;
        private DedicatedMaintenanceSync maintenance;
        private DedicatedCartState carts;
        private DedicatedAdvanceLink advance;

        /// <summary>
        /// Filled by the socket thread and drained only on the main thread by PumpIncoming and
        /// DetachSocket.
        /// </summary>
        private readonly ConcurrentQueue<byte[]> incoming = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// Guards socket, the callbacks and the callbacks' check of the current socket.
        /// </summary>
        private readonly object socketCallbacks = new object();
        /// <summary>
        /// Decides resume retry timing and expiry. It is started by BeginResume and told of every
        /// failed attempt.
        /// </summary>
        private readonly DedicatedResumePolicy resumePolicy = new DedicatedResumePolicy();
        private string resumeToken = string.Empty;
        private uint nextPingId = 1;
        private float pingIntervalSeconds = DefaultPingIntervalSeconds;
        private readonly Stopwatch pumpWatch = new Stopwatch();

        /// <summary>
        /// Time allowed for a close to flush, both in the background close and in the blocking
        /// shutdown.
        /// </summary>
        private static readonly TimeSpan CloseFlushBudget = TimeSpan.FromMilliseconds(300);
    }
}
