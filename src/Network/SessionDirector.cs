/*
 * Coordinates the room's phase on the server: it moves the session from the waiting room through
 * departure to a stage and back, publishes the phase through a NetworkVariable, and tells every
 * peer about transitions by RPC. Depart checks the roster, starts the authoritative run, prepares
 * the endless map or challenge chunks, and then either spawns in place or asks the scene flow to
 * load the target scene. HandleSceneLoaded and HandleSceneLoadFailed then finish or undo that
 * departure. For endless and challenge runs, clients report their map load result to the server,
 * which collects the reports and broadcasts one decision keyed by run and attempt ids. The shared
 * flags awaitingStageLoad, awaitingWaitingRoomLoad and terminalDepartureHandled decide which path
 * a load failure takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Network
{
    /// <summary>
    /// Runs on every peer, but phase changes, spawning and load decisions happen only on the server
    /// instance; the ClientsAndHost RPCs below are how the other peers learn about them.
    /// </summary>
    [RequireComponent(typeof(NetworkObject))]
    public sealed class SessionDirector : NetworkBehaviour
    {

        /// <summary>
        /// Takes effect only when no GameManager exists, because ShouldLoadScene is also true
        /// whenever GameManager.Instance is present.
        /// </summary>
        [Header("스테이지 진입")]
        [Tooltip("끄면 씬을 바꾸지 않고 지금 씬에서 바로 스폰한다. 한 씬짜리 테스트용.")]
        [SerializeField] private bool loadGameplayScene = true;

        /// <summary>
        /// Parsed case-insensitively into a SceneId at departure; a failed parse aborts the
        /// departure, except for challenge runs or when scenes are not loaded.
        /// </summary>
        [Tooltip("스테이지 씬 이름. Build Settings 에 들어 있어야 한다.")]
        [SerializeField] private string gameplaySceneName = "Gameplay";

        /// <summary>
        /// Read by ApplyAutoReady, which marks every roster seat ready through
        /// PlayerSessionManager.
        /// </summary>
        [Tooltip("스테이지에 들어가면 좌석을 자동으로 준비 완료로 만든다. 끄면 스테이지의 ReadyZone 이 시작 조건이 된다.")]
        [SerializeField] private bool autoReadyOnStageEnter = true;

        /// <summary>
        /// Prefers the bound NGO link's session and falls back to the static AdvanceLink.Session,
        /// so it still answers before BindChallengeLink has succeeded.
        /// </summary>
        private bool ActiveChallenge
        {
            get
            {
                AdvanceSession session = challengeLink?.Session ?? AdvanceLink.Session;
                return session.IsChallengeRun;
            }
        }

        /// <summary>무한과 챌린지의 스테이지 로드 실패는 세션의 끝이다 - 대기실 롤백으로 돌아가지 않는다.</summary>
        public static bool EndsOnLoadFailure(AdvanceSession session)
            => session.Journey.IsEndless || session.IsChallengeRun;

        /// <summary>
        /// Both references are filled from the same GameObject in Awake when left unassigned in the
        /// inspector.
        /// </summary>
        [SerializeField] private LobbyRoster roster;
        [SerializeField] private PlayerSpawnDirector spawnDirector;

        /// <summary>
        /// Server-side set of client ids that reported a valid endless load whose hash matches, for
        /// the pair endlessLoadRun/endlessLoadAttempt only.
        /// </summary>
        private readonly HashSet<ulong> endlessLoadedClients = new();
        private uint endlessLoadRun;
        private uint endlessLoadAttempt;
        /// <summary>
        /// Set once the decision for the current run/attempt pair has been broadcast; later reports
        /// for that pair are dropped.
        /// </summary>
        private bool endlessLoadAnswered;
        /// <summary>
        /// Replies arrive through the link callback and are only queued; Update confirms them on
        /// the server.
        /// </summary>
        private readonly Queue<(ulong Member, ChallengeChunkReady Reply)> challengeAnswers = new();
        /// <summary>
        /// Non-null only during a challenge departure that loads scenes with a bound link; cleared
        /// when the run stops being a challenge, and on despawn.
        /// </summary>
        private ChallengeDepartureGate challengeGate;
        private NgoAdvanceLink challengeLink;
        /// <summary>
        /// Ensures one ChallengeMapDecisionRpc per gate; reset whenever a new gate is built.
        /// </summary>
        private bool challengeDecisionSent;
        /// <summary>
        /// Set by FinishEndlessDeparture so that later rollbacks and load failures in the same
        /// departure do nothing; Depart resets it for each attempt that gets past the GameStarted
        /// check.
        /// </summary>
        private bool terminalDepartureHandled;
        /// <summary>
        /// Set at the start of each departure so failure handlers can send a challenge run to the
        /// terminal result path.
        /// </summary>
        private bool challengeDeparture;
        /// <summary>
        /// True from an accepted stage load request until the target scene arrives, a rollback, a
        /// terminal finish, or a return to the waiting room.
        /// </summary>
        private bool awaitingStageLoad;
        private SceneFlowManager sceneFlow;
        /// <summary>
        /// Scene that HandleSceneLoaded waits for. It is overwritten by the demo, endless,
        /// challenge or save-restore paths.
        /// </summary>
        private SceneId targetGameplayScene;
        /// <summary>
        /// Lets ResponseToLoadFailure tell a failed return trip apart from a failed departure.
        /// </summary>
        private bool awaitingWaitingRoomLoad;
        /// <summary>
        /// Re-entrancy guard, because spawning inside HandleRosterChanged can raise OnRosterChanged
        /// again.
        /// </summary>
        private bool handlingRosterChanged;

        /// <summary>
        /// Drops envelopes when no gate exists or when the payload is not ChallengeChunkReady.
        /// </summary>
        private void HandleChallengeRequest(ulong member, Envelope envelope)
        {
            if (challengeGate == null
                || envelope.PayloadCase != Envelope.PayloadOneofCase.ChallengeChunkReady) return;
            challengeAnswers.Enqueue((member, envelope.ChallengeChunkReady));
        }

        /// <summary>
        /// Lets the gate know which run-state version each member was last sent, so it can compare
        /// against their confirmation.
        /// </summary>
        private void HandleChallengeSent(ulong member, uint version)
            => challengeGate?.RecordSent(member, version);

        /// <summary>
        /// Passes chunk window changes from the authority to the gate while a challenge departure
        /// is in progress.
        /// </summary>
        private void HandleChallengeWindowChanged(
            System.Collections.Generic.IReadOnlyList<ChallengeChunk> chunks)
            => challengeGate?.WindowChanged(chunks);

        /// <summary>
        /// Server-only pump for the challenge gate: it confirms queued replies, refreshes
        /// membership, and sends the single map decision.
        /// </summary>
        private void Update()
        {
            if (!IsServer || challengeGate == null) return;

            // If the run is no longer a challenge, the gate and queued replies are dropped so
            // stale answers are never applied.
            if (!ActiveChallenge)
            {
                challengeGate = null;
                challengeAnswers.Clear();
                return;
            }

            while (challengeAnswers.Count > 0)
            {
                (ulong member, ChallengeChunkReady reply) = challengeAnswers.Dequeue();
                switch (challengeGate.Confirm(member, reply))
                {
                    // On a mismatched confirmation the ledger is touched before the run state is
                    // resent to that member, and the gate keeps waiting.
                    case ChallengeConfirmation.Resend:
                        challengeLink.Authority.Ledger.Touch();
                        challengeLink.Authority.SendRunStateTo(member);
                        Debug.LogWarning($"[Challenge] {member} 청크 확인 불일치, 상태를 다시 보냅니다.");
                        break;
                    case ChallengeConfirmation.Failed:
                        // 명확한 거부 응답은 다음 타임아웃까지 기다리지 않는다.
                        break;
                }
            }

            // Membership is refreshed every frame, so joins and leaves reach the gate even outside
            // HandleClientDisconnected.
            challengeGate.MembersChanged(NetworkManager.ConnectedClientsIds
                .Select(AdvancePlayerId.FromNgo));

            // After the decision is sent, replies are still drained and membership still updated,
            // but no second decision is sent.
            if (challengeDecisionSent) return;
            double now = Time.realtimeSinceStartupAsDouble;
            // Expiry and failure are checked before completion, so a gate that is both failed and
            // complete sends false.
            if (challengeGate.Expire(now) || challengeGate.Failed)
            {
                challengeDecisionSent = true;
                ChallengeMapDecisionRpc(challengeLink.Session.RunId, challengeLink.Session.AttemptId, false);
            }
            else if (challengeGate.Complete)
            {
                challengeDecisionSent = true;
                ChallengeMapDecisionRpc(challengeLink.Session.RunId, challengeLink.Session.AttemptId, true);
            }
        }

        /// <summary>챌린지 씬 로드 완료/실패를 서버에 확정한다. 이전 시도의 답은 받지 않는다.</summary>
        public void ReportChallengeMapLoaded(bool valid)
        {
            // Uses the NGO link's session for this NetworkManager when one exists; otherwise the
            // static session. Nothing is sent unless this object is spawned and the run is a
            // challenge.
            RunState run = (NgoAdvanceLink.For(NetworkManager)?.Session
                ?? AdvanceLink.Session).Run;
            if (!IsSpawned || run?.Context == null
                || run.Mode != CallaDex.Network.Proto.RunMode.Challenge) return;
            ChallengeMapLoadedRpc(run.Context.RunId, run.Context.AttemptId, valid);
        }

        /// <summary>
        /// The server ignores the report when there is no gate, the run is not a challenge, the run
        /// or attempt id is from another attempt, or the sender is no longer connected.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void ChallengeMapLoadedRpc(uint runId, uint attemptId, bool valid, RpcParams rpc = default)
        {
            if (challengeGate == null || !ActiveChallenge
                || challengeLink.Session.RunId != runId || challengeLink.Session.AttemptId != attemptId
                || !NetworkManager.ConnectedClients.ContainsKey(rpc.Receive.SenderClientId))
                return;
            challengeGate.SceneLoaded(AdvancePlayerId.FromNgo(rpc.Receive.SenderClientId), valid);
        }

        /// <summary>
        /// Runs on every peer including the host. Each peer finishes its own team-loading wait with
        /// the same verdict.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void ChallengeMapDecisionRpc(uint runId, uint attemptId, bool valid)
        {
            // sceneFlow is only cached after BindSceneFlow, so the GameManager's scene flow is
            // used as a fallback.
            var flow = sceneFlow ?? CallaDex.Core.GameManager.Instance?.SceneFlow;
            if (flow == null) return;
            // 값 API는 stale 값을 조용히 성공시킬 수 있으므로 현재 시도 식별자는 명시적으로 보낸다.
            flow.FinishChallengeTeamLoading(runId, attemptId, valid);
        }

        /// <summary>원격 선로딩 실패/해시 불일치를 서버에 보고한다. 전원 로드 completion을 영구 차단한다.</summary>
        public void ReportEndlessPreloadFailed(string hash)
        {
            // Sent only while spawned in an endless run, along with the ids of the current run
            // context.
            RunState run = AdvanceLink.Session.Run;
            if (!IsSpawned || run?.Context == null || run.Mode != CallaDex.Network.Proto.RunMode.Endless) return;
            EndlessPreloadFailedRpc(run.Context.RunId, run.Context.AttemptId, hash);
        }

        /// <summary>
        /// Accepted only when the ids match, the hash is non-empty and equal to run.NextLayoutHash,
        /// and the sender is connected; it then marks generation failed and ends the departure as a
        /// terminal result.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void EndlessPreloadFailedRpc(uint runId, uint attemptId, string hash, RpcParams rpc = default)
        {
            RunState run = AdvanceLink.Session.Run;
            if (run?.Context == null || run.Mode != CallaDex.Network.Proto.RunMode.Endless
                || run.Context.RunId != runId || run.Context.AttemptId != attemptId
                || string.IsNullOrEmpty(hash) || run.NextLayoutHash != hash
                || !NetworkManager.ConnectedClients.ContainsKey(rpc.Receive.SenderClientId)) return;
            AdvanceLink.Session.Journey.GenerationFailed();
            FinishEndlessDeparture();
        }

        /// <summary>
        /// Sends the client's current LayoutHash with the result, so the server can count a load
        /// against a different layout as a failure.
        /// </summary>
        public void ReportEndlessMapLoaded(bool valid)
        {
            RunState run = AdvanceLink.Session.Run;
            if (!IsSpawned || run?.Context == null || run.Mode != CallaDex.Network.Proto.RunMode.Endless) return;
            EndlessMapLoadedRpc(run.Context.RunId, run.Context.AttemptId, run.LayoutHash, valid);
        }

        /// <summary>
        /// Collects endless load reports on the server and broadcasts one verdict for each
        /// run/attempt pair.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void EndlessMapLoadedRpc(uint runId, uint attemptId, string hash, bool valid, RpcParams rpc = default)
        {
            RunState run = AdvanceLink.Session.Run;
            if (run?.Context == null || run.Mode != CallaDex.Network.Proto.RunMode.Endless
                || run.Context.RunId != runId || run.Context.AttemptId != attemptId
                || !NetworkManager.ConnectedClients.ContainsKey(rpc.Receive.SenderClientId)) return;
            // The first report for a new run/attempt pair resets the collected ids and the
            // answered flag.
            if (endlessLoadRun != runId || endlessLoadAttempt != attemptId)
            {
                endlessLoadRun = runId; endlessLoadAttempt = attemptId;
                endlessLoadAnswered = false; endlessLoadedClients.Clear();
            }
            if (endlessLoadAnswered) return;
            // A report whose hash differs from the server's LayoutHash counts as invalid, even if
            // the client said it loaded.
            valid &= hash == run.LayoutHash;
            if (valid) endlessLoadedClients.Add(rpc.Receive.SenderClientId);
            // A valid report returns early while any connected client is still missing from the
            // set; an invalid one falls through at once. Example: clients 0, 1 and 2 are
            // connected; valid reports from 0 and 1 return, and the valid report from 2 broadcasts
            // true. If client 1 had reported invalid first, false would go out immediately and
            // later reports would be dropped.
            foreach (ulong clientId in NetworkManager.ConnectedClientsIds)
                if (valid && !endlessLoadedClients.Contains(clientId)) return;
            endlessLoadAnswered = true;
            EndlessMapDecisionRpc(runId, attemptId, valid);
        }

        /// <summary>
        /// Runs on every peer. The ids let each scene flow reject a verdict that belongs to an
        /// older attempt.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void EndlessMapDecisionRpc(uint runId, uint attemptId, bool valid)
        {
            var flow = sceneFlow ?? CallaDex.Core.GameManager.Instance?.SceneFlow;
            if (flow == null) return;
            // 값 API는 stale 값을 조용히 성공시킬 수 있으므로 현재 시도 식별자는 명시적으로 보낸다.
            flow.FinishEndlessTeamLoading(runId, attemptId, valid);
        }
        public LobbyRoster Roster => roster;

        /// <summary>
        /// Replicated through the phase NetworkVariable, which only the server writes.
        /// </summary>
        public RoomPhase CurrentPhase => phase.Value;

        /// <summary>
        /// Not networked: the server sets it directly, and clients mirror it through the announce
        /// RPCs.
        /// </summary>
        public bool GameStarted { get; private set; }
        private NetworkVariable<RoomPhase> phase = new(RoomPhase.None);
        /// <summary>
        /// Reused list. The roster is copied here before spawning because spawning can change the
        /// roster while it is being walked.
        /// </summary>
        private readonly List<PlayerLobbyState> rosterSnapshot = new();
        /// <summary>
        /// Reused copy of the roster for ApplyAutoReady, for the same reason as rosterSnapshot.
        /// </summary>
        private readonly List<PlayerLobbyState> autoReadySnapshot = new();
        /// <summary>
        /// Raised on every peer by AnnounceGameStartedRpc and AnnounceDepartureCancelledRpc.
        /// </summary>
        public event Action OnGameStarted;
        public event Action OnDepartureCancelled;
        
        public bool ShouldLoadScene =>
            loadGameplayScene || CallaDex.Core.GameManager.Instance != null;
        /// <summary>
        /// Used only in the setup that does not load scenes, and only from the None phase; it sets
        /// WaitingRoom without spawning anyone.
        /// </summary>
        public void BeginStandaloneLobby()
        {
            if (!IsServer || ShouldLoadScene || CurrentPhase != RoomPhase.None) return;
            phase.Value = RoomPhase.WaitingRoom;
        }
        private void Awake()
        {
            if (roster == null) roster = GetComponent<LobbyRoster>();
            if (spawnDirector == null) spawnDirector = GetComponent<PlayerSpawnDirector>();
        }

        /// <summary>
        /// Binds the scene flow on every peer so that clients also receive load-failure callbacks.
        /// The server then subscribes to disconnects, the challenge link and roster changes. If the
        /// waiting room is already the additive scene, it is entered now.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            BindSceneFlow();
            if (!IsServer) return;

            NetworkManager.OnClientDisconnectCallback += HandleClientDisconnected;

            BindChallengeLink();

            if (roster != null) roster.OnRosterChanged += HandleRosterChanged;

            if (sceneFlow != null && sceneFlow.CurrentAdditiveScene == SceneId.WaitingRoom)
            {
                EnterWaitingRoom();
            }
        }

        /// <summary>
        /// Idempotent. If no link exists for this NetworkManager yet, the field stays null and
        /// BeginAuthoritativeRun retries later.
        /// </summary>
        private void BindChallengeLink()
        {
            if (challengeLink != null) return;
            challengeLink = NgoAdvanceLink.For(NetworkManager);
            if (challengeLink == null) return;
            challengeLink.RequestReceived += HandleChallengeRequest;
            challengeLink.RunStateSent += HandleChallengeSent;
            challengeLink.Authority.ChallengeWindowChanged += HandleChallengeWindowChanged;
        }


        /// <summary>
        /// Unsubscribes in the reverse order of the spawn bindings. Only the server holds the link,
        /// disconnect and roster subscriptions, and only the server resets the phase.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            if (sceneFlow != null)
            {
                sceneFlow.OnSceneLoaded -= HandleSceneLoaded;
                sceneFlow.OnSceneLoadFailed -= HandleSceneLoadFailed;
                sceneFlow = null;
            }
            if (!IsServer) return;
            if (challengeLink != null)
            {
                challengeLink.RequestReceived -= HandleChallengeRequest;
                challengeLink.RunStateSent -= HandleChallengeSent;
                // The authority may already be gone by despawn time, so that unsubscribe is
                // guarded separately.
                if (challengeLink.Authority != null)
                    challengeLink.Authority.ChallengeWindowChanged
                        -= HandleChallengeWindowChanged;
            }
            challengeGate = null;
            challengeLink = null;
            challengeAnswers.Clear();
            if (NetworkManager != null) NetworkManager.OnClientDisconnectCallback -= HandleClientDisconnected;
            if (roster != null) roster.OnRosterChanged -= HandleRosterChanged;

            awaitingWaitingRoomLoad = false;
            phase.Value = RoomPhase.None;
        }
        /// <summary>
        /// Skips the settings-version check; BeginDeparture(uint) is the checked overload.
        /// </summary>
        public bool BeginDeparture()
            => Depart(null);

        /// <summary>
        /// 클라이언트가 보던 버전을 확인한다. 누군가 그 뒤에 설정을 바꿨다면 행차하지 않는다.
        /// 직접 호출 경로는 seenSettingsVersion을 넘기지 않아도 되지만, UI 경로는 이 오버로드를 사용한다.
        /// </summary>
        public bool BeginDeparture(uint seenSettingsVersion)
            => Depart(seenSettingsVersion);

        /// <summary>
        /// Returns true when the departure is under way (a load was requested) or finished
        /// (in-place spawn). Returns false on any rejection or failure; failures after the phase
        /// changes are undone by RollbackDeparture or closed by FinishEndlessDeparture.
        /// </summary>
        private bool Depart(uint? seenSettingsVersion)
        {
            if (!IsServer)
            {
                Debug.LogWarning("SessionDirector: 서버만 행차를 시작할 수 있다.", this);
                return false;
            }

            if (GameStarted)
            {
                return false;
            }
            if (RuntimeLaunch.IsQa && !CallaDex.QA.Runtime.RuntimeReadiness
                    .Inspect(CallaDex.Core.GameManager.Instance).SessionServicesReady)
                return false;
            // Reset before the roster checks so that a terminal finish from an earlier attempt
            // does not silence this attempt's failure handling.
            terminalDepartureHandled = false;
            // Rejects a departure if the settings changed after the client saw them, for example
            // when version 4 was seen but the roster is at 5.
            if (seenSettingsVersion.HasValue && (roster == null || seenSettingsVersion.Value != roster.SettingsVersion))
                return false;
            if (roster == null || !roster.AllGuestsReady()) return false;
            // 데모는 캠페인 1판으로 강제한다(무한/챌린지 선택 무시).
            RunMode departureMode = DemoBuild.Enabled ? RunMode.Campaign : roster.Mode;
            // Recorded before anything can fail, so that RollbackDeparture and
            // HandleSceneLoadFailed send a challenge run to the terminal path.
            challengeDeparture = departureMode == RunMode.Challenge;
            // 이어하기면 저장본 스테이지로 바로 들어간다. 세션은 여기서 건네받고
            // 곧바로 소모해, 이어하기 뒤의 대기실·다음 캠페인 출발을 옛 저장본이 끌어가지 않게 한다.
            CampaignSaveData resumeFrom = CampaignSaveSession.PendingLoad;
            // Resuming needs scene loading, a pending save, campaign mode, a non-endless roster,
            // no demo launch, and a GameManager.
            bool campaignResume =
                ShouldLoadScene && resumeFrom != null
                && departureMode == RunMode.Campaign && !roster.Endless
                && !CallaDex.Stage.DemoStageSession.IsDemoLaunch
                && CallaDex.Core.GameManager.Instance != null;
            // Clears the pending save unless it is being resumed; a resumed save is cleared in
            // HandleSceneLoaded once the target scene arrives.
            if (!campaignResume) CampaignSaveSession.PendingLoad = null;

            // Challenge runs skip the parse because their target is set to SceneId.Challenge
            // below.
            if (ShouldLoadScene
                && departureMode != RunMode.Challenge
                && !SceneId.TryParse(gameplaySceneName, true, out targetGameplayScene))
            {
                Debug.LogError($"SessionDirector: '{gameplaySceneName}'은 유효한 SceneId가 아니다.", this);
                return false;
            }


            // The endless and challenge branches below can still overwrite this target.
            if (CallaDex.Stage.DemoStageSession.IsDemoLaunch)
                targetGameplayScene = SceneId.Demo;

            // The phase and GameStarted are committed before the run begins, so every failure path
            // below sees a departure that has started.
            phase.Value = RoomPhase.Departing;
            GameStarted = true;
            // Friendly fire is forced off in demo builds. Passing a null seed selects the seedless
            // BeginRun overload.
            BeginAuthoritativeRun(departureMode,
                !DemoBuild.Enabled && roster.FriendlyFire, null);

            // Endless is decided by roster.Endless, not by departureMode. If map generation
            // throws, the journey is marked as loading and then failed, so FinishEndlessDeparture
            // closes the run with a result.
            if (!DemoBuild.Enabled && roster.Endless)
            {
                targetGameplayScene = SceneId.Endless;
                try
                {
                    AdvanceLink.Current.Authority?.PrepareFlatMap(1u, roster.Count);
                }
                catch (Exception exception)
                {
                    Debug.LogWarning($"[Endless] Map generation failed: {exception.Message}");
                    AdvanceLink.Session.Journey.BeginLoading();
                    AdvanceLink.Session.Journey.LoadingFailed();
                    FinishEndlessDeparture();
                    return false;
                }
            }
            else if (departureMode == RunMode.Challenge)
            {
                // A gate is built only when scenes load and a link is bound. Every connected
                // client is recorded as sent at the current run version, and the decision flag and
                // queued replies are reset for the new gate.
                targetGameplayScene = SceneId.Challenge;
                try
                {
                    double now = Time.realtimeSinceStartupAsDouble;
                    AdvanceLink.Current.Authority?.PrepareChallenge(roster.Count);
                    if (ShouldLoadScene && challengeLink != null)
                    {
                        RunState run = challengeLink.Session.Run;
                        challengeGate = new ChallengeDepartureGate(
                            run.Context, run.Chunks, NetworkManager.ConnectedClientsIds
                                .Select(AdvancePlayerId.FromNgo), now);
                        foreach (ulong clientId in NetworkManager.ConnectedClientsIds)
                            challengeGate.RecordSent(
                                AdvancePlayerId.FromNgo(clientId), run.Version);
                        challengeDecisionSent = false;
                        challengeAnswers.Clear();
                    }
                }
                catch (Exception exception)
                {
                    // A failure to generate challenge chunks also ends through
                    // FinishEndlessDeparture rather than a rollback.
                    Debug.LogWarning($"[Challenge] Chunk generation failed: {exception.Message}");
                    FinishEndlessDeparture();
                    return false;
                }
            }

            ConnectionManager cm = ConnectionManager.Active;
            if (cm != null) cm.MarkGameStarted();
            // Example: resuming a save with clearedStage 3 announces 3 to every client; a fresh
            // departure announces 1.
            int startStageIndex = campaignResume ? resumeFrom.clearedStage : 1;
            AnnounceGameStartedRpc(startStageIndex);

            // Without scene loading, players are spawned into the current scene and the stage
            // phase starts at once.
            if (!ShouldLoadScene)
            {
                phase.Value = RoomPhase.Stage;
                if (spawnDirector != null) spawnDirector.SpawnAll(roster);
                ApplyAutoReady();
                return true;
            }

            // If the scene flow cannot be found, the departure is rolled back to the waiting room.
            BindSceneFlow();
            if (sceneFlow == null)
            {
                RollbackDeparture("SceneFlowManager 를 찾지 못했다");
                return false;
            }

            // 이어하기는 저장된 있던 곳으로 돌아가고, 본 캠페인은 다음 스테이지로 간다.
            if (spawnDirector != null) spawnDirector.DespawnAll();

            // Restoring from a save writes the scene it loads into targetGameplayScene, and
            // HandleSceneLoaded then waits for that scene.
            bool loading = campaignResume
                ? CallaDex.Core.GameManager.Instance.RestoreFromSave(resumeFrom, out targetGameplayScene)
                : sceneFlow.LoadScene(targetGameplayScene);
            if (!loading)
            {
                // Skips the rollback when FinishEndlessDeparture already ran during this
                // departure.
                if (!terminalDepartureHandled)
                    RollbackDeparture("씬 로드를 시작하지 못했다");
                return false;
            }

            // From here HandleSceneLoaded waits for targetGameplayScene, and HandleSceneLoadFailed
            // treats failures as failures of this departure.
            awaitingStageLoad = true;
            return true;
        }

        /// <summary>안내에서 확정한 런을 단일 권위 경계에서 시작한다.</summary>
        private void BeginAuthoritativeRun(RunMode mode, bool friendlyFire, ulong? seed)
        {
            // Depart always passes null, so the seeded overload is used only by other callers.
            if (seed is ulong accepted)
                AdvanceLink.Current.Authority?.BeginRun(mode, friendlyFire, accepted);
            else
                AdvanceLink.Current.Authority?.BeginRun(mode, friendlyFire);

            // Retried here because the link may only exist once a run has begun.
            BindChallengeLink();
            CallaDex.Core.GameManager.Instance?.RequestState(CallaDex.Core.GameStateType.Gameplay);
        }
        /// <summary>
        /// Server-only return from a stage to the waiting room; the result is reported to the
        /// caller as a bool.
        /// </summary>
        public bool ReturnToWaitingRoom()
        {
            if (!IsServer) return false;

            BindSceneFlow();

            // Without a GameManager the state is treated as Boot, which passes the Result check in
            // CanReturnToWaitingRoom.
            CallaDex.Core.GameStateType gameState =
                CallaDex.Core.GameManager.Instance != null
                    ? CallaDex.Core.GameManager.Instance.CurrentState
                    : CallaDex.Core.GameStateType.Boot;

            if (sceneFlow == null
                || !CanReturnToWaitingRoom(phase.Value, GameStarted, sceneFlow.IsTransitioning, gameState))
            {
                return false;
            }

            // Run state is cleared before the scene changes, so a stage-load event arriving late
            // is not taken for a departure.
            awaitingStageLoad = false;
            GameStarted = false;
            AdvanceLink.Current.Authority?.EndRun();
            phase.Value = RoomPhase.Departing;

            // Ready flags are reset so the next departure needs fresh readiness.
            if (roster != null) roster.ResetReadyServer();

            // 스테이지를 내리기 전에 현금을 비워 런 동전이 대기실·다음 런으로
            // 새어나가지 않는다. 로컬 플레이어의 지갑을 알기에 씬이 아직 올라와
            // 있을 때만 할 수 있다.
            CallaDex.Core.GameManager navigation = CallaDex.Core.GameManager.Instance;
            // Without an active stage, a default Scene value is passed to Prepare.
            if (navigation != null)
            {
                UnityEngine.SceneManagement.Scene stageScene = navigation.ActiveStage != null
                    ? navigation.ActiveStage.gameObject.scene
                    : default;
                CallaDex.Stage.MaintenanceCleanup.Prepare(navigation.PlayerSession, stageScene);
            }

            if (spawnDirector != null) spawnDirector.DespawnAll();

            ConnectionManager cm = ConnectionManager.Active;
            if (cm != null) cm.MarkReturnedToRoom();

            // Clients switch to the WaitingRoom state before the load is requested.
            AnnounceReturnedToWaitingRoomRpc();

            // A refused waiting-room load closes the session, because the stage has already been
            // emptied.
            if (!sceneFlow.LoadScene(SceneId.WaitingRoom))
            {
                EndSessionAfterWaitingRoomFailure("로드 요청이 받아들여지지 않았다");
                return false;
            }
            // HandleSceneLoaded clears this flag when the waiting room arrives;
            // ResponseToLoadFailure uses it to choose EndSession.
            awaitingWaitingRoomLoad = true;
            return true;
        }

        /// <summary>
        /// 마무리(결과/정비 살림)가 정리를 마련해 놓기 전에는 귀환할 수 없다.
        /// 결과 씬은 살림없이 떠 있어 이걸 건너뛰면 언로드와 적재가 엉킨다.
        /// </summary>
        public static bool CanReturnToWaitingRoom(
            RoomPhase phase, bool gameStarted, bool transitioning, CallaDex.Core.GameStateType state)
            => phase == RoomPhase.Stage
               && gameStarted
               && !transitioning
               && state != CallaDex.Core.GameStateType.Result;

        /// <summary>
        /// Undoes a started departure. Endless and challenge runs are closed as results instead,
        /// and nothing happens after a terminal finish.
        /// </summary>
        private void RollbackDeparture(string reason)
        {
            if (terminalDepartureHandled) return;
            // A challenge departure, or a session whose EndsOnLoadFailure is true, goes to the
            // terminal result instead of the waiting room.
            if (challengeDeparture || EndsOnLoadFailure(challengeLink?.Session ?? AdvanceLink.Session))
            {
                FinishEndlessDeparture();
                return;
            }
            Debug.LogError($"SessionDirector: 행차를 시작하지 못했다 - {reason}", this);

            // Run and connection state are reverted before the phase change and the cancellation
            // are announced to clients.
            GameStarted = false;
            AdvanceLink.Current.Authority?.EndRun();
            ConnectionManager cm = ConnectionManager.Active;
            if (cm != null) cm.MarkReturnedToRoom();

            phase.Value = RoomPhase.WaitingRoom;
            AnnounceDepartureCancelledRpc();

            // The phase and the cancellation RPC have already gone out, but if the waiting-room
            // scene is no longer the additive scene, the session is left.
            if (sceneFlow != null
                && sceneFlow.CurrentAdditiveScene != SceneId.WaitingRoom)
            {
                Debug.LogError("SessionDirector: 대기실 씬이 이미 내려가 복구할 수 없다 - 세션을 종료한다.", this);
                if (cm != null) cm.Leave();
                return;
            }

            // The save is pending here only if Depart was resuming it. The state is set to
            // WaitingRoom and the save load is started again, so a later departure can resume it.
            if (CampaignSaveSession.PendingLoad != null)
            {
                CampaignSaveData resumed = CampaignSaveSession.PendingLoad;
                CallaDex.Core.GameManager.Instance?.RequestState(CallaDex.Core.GameStateType.WaitingRoom);
                CampaignSaveSession.BeginLoad(resumed);
            }

            // Brings the roster's characters back into the waiting room.
            if (spawnDirector != null) spawnDirector.SpawnAll(roster);
        }

        /// <summary>
        /// Marks every roster seat ready on the server. It is skipped while the QA gate blocks
        /// gameplay; CompleteQaPreparation repeats it once that gate opens.
        /// </summary>
        private void ApplyAutoReady()
        {
            if (QA.Runtime.QaGameplayGate.Blocked(NetworkManager)) return;
            // 씬이 켜지고 서버가 계산하는 상태. ReadyZone 이 기다리는 조건이 된다.
            if (!autoReadyOnStageEnter || roster == null) return;
            // Auto-ready is skipped when no PlayerSessionManager can be resolved.
            PlayerSessionManager ctrl = PlayerSessionManager.Resolve();
            if (ctrl == null) return;

            autoReadySnapshot.Clear();
            foreach (PlayerLobbyState state in roster.Entries())
            {
                autoReadySnapshot.Add(state);
            }

            // The controller's synchronous observer may update this roster object.
            for (int i = 0; i < autoReadySnapshot.Count; i++)
            {
                // Walks the snapshot rather than the roster, because SetReady may change the
                // roster during the loop.
                ctrl.SetReady(autoReadySnapshot[i].Seat, true);
            }
        }

        /// <summary>QA accepted this runtime fingerprint, so QA clients may start input.</summary>
        public void CompleteQaPreparation()
        {
            // Repeats auto-ready that ApplyAutoReady skipped while the QA gate was blocked.
            if (IsServer && RuntimeLaunch.IsQa
                && !QA.Runtime.QaGameplayGate.Blocked(NetworkManager)) ApplyAutoReady();
        }
        /// <summary>
        /// Cached after the first success and cleared only on despawn; until a GameManager exists,
        /// every call looks again.
        /// </summary>
        private void BindSceneFlow()
        {
            if (sceneFlow != null) return;

            CallaDex.Core.GameManager gameManager = CallaDex.Core.GameManager.Instance;

            sceneFlow = gameManager != null ? gameManager.SceneFlow : null;

            if (sceneFlow != null)
            {
                sceneFlow.OnSceneLoaded += HandleSceneLoaded;
                sceneFlow.OnSceneLoadFailed += HandleSceneLoadFailed;
            }
        }

        /// <summary>
        /// Server-side reaction to every loaded scene. Scene-placed players are hidden first, then
        /// the scene is handled as a waiting-room return, a scene within the run, or the awaited
        /// departure target.
        /// </summary>
        private void HandleSceneLoaded(SceneId sceneId)
        {
            if (!IsServer) return;

            // Runs before the branches below, so any scene loaded during the stage phase has its
            // scene-placed players hidden.
            if (phase.Value == RoomPhase.Stage && GameStarted
                && spawnDirector != null)
                spawnDirector.HideScenePlacedPlayers();

            // The waiting-room load also clears the return flag here, however it was started.
            if (sceneId == SceneId.WaitingRoom)
            {
                awaitingWaitingRoomLoad = false;
                EnterWaitingRoom();
                return;
            }

            // When no departure is pending, this is a move within the running session, such as to
            // the next stage or to maintenance.
            if (!awaitingStageLoad)
            {
                // Endless, challenge, and any scene registered as a stage count as content scenes.
                bool contentScene = sceneId == SceneId.Endless
                    || sceneId == SceneId.Challenge
                    || CallaDex.Stage.StageDefinitionRegistry.LoadDefault().TryGetStage(sceneId, out _);
                if (GameStarted && phase.Value == RoomPhase.Stage
                    && (sceneId == SceneId.Maintenance || contentScene))
                {
                    UnityEngine.SceneManagement.Scene declaredScene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(
                        SceneFlowManager.GetSceneName(sceneId));
                    // If repositioning fails, the method returns before auto-ready too.
                    if (spawnDirector == null || !spawnDirector.RepositionAll(roster, declaredScene)) return;
                    // 정비의 원정대 캐릭터는 그 씬이 들고 온다. 처음 들어오는 사람은 씬 밖에
                    // 없으므로 누락자만 마저 올린다. 전원을 다시 올리는 SpawnAll 은 잠깐 겹치는
                    // 틈에 침범한 사람에게 그 겹침의 NetworkObject 를 뺏기게 했다.
                    if (sceneId == SceneId.Maintenance)
                        spawnDirector.SpawnMissing(roster);
                }
                // Content scenes auto-ready even when the phase or repositioning checks above did
                // not apply.
                if (GameStarted && contentScene) ApplyAutoReady();
                return;
            }

            // While a departure is pending, other scenes are ignored and awaitingStageLoad stays
            // set.
            if (sceneId != targetGameplayScene)
                return;

            awaitingStageLoad = false;

            // Computed before the pending save is cleared; only a resume that lands in Maintenance
            // begins an attempt below.
            bool campaignMaintenance =
                sceneId == SceneId.Maintenance && CampaignSaveSession.PendingLoad != null;
            CampaignSaveSession.PendingLoad = null;

            phase.Value = RoomPhase.Stage;
            if (spawnDirector != null) spawnDirector.SpawnAll(roster);

            // The attempt is numbered with GameManager's current stage index cast to uint.
            if (campaignMaintenance)
                AdvanceLink.Current.Authority?.BeginAttempt(
                    (uint)CallaDex.Core.GameManager.Instance.CurrentStageIndex);

            // Maintenance and Result leave readiness to their own flow; every other target is
            // auto-readied.
            switch (sceneId)
            {
                case SceneId.Maintenance:
                    break;
                case SceneId.Result:
                    break;
                default:
                    ApplyAutoReady();
                    break;
            }
        }

        /// <summary>
        /// Idempotent: a repeat call in WaitingRoom neither spawns again nor changes the phase.
        /// </summary>
        private void EnterWaitingRoom()
        {
            if (phase.Value == RoomPhase.WaitingRoom) return;
            phase.Value = RoomPhase.WaitingRoom;
            if (spawnDirector != null) spawnDirector.SpawnAll(roster);
        }

        /// <summary>대기실 또는 정비 안의 로스터 변경을 방문 씬에 반영한다.</summary>
        private void HandleRosterChanged()
        {
            // Acts only on the server, and only in the waiting room or in maintenance.
            if (!IsServer || roster == null || spawnDirector == null) return;

            bool waitingRoom = phase.Value == RoomPhase.WaitingRoom;
            if (!waitingRoom && !InMaintenance) return;

            // A nested roster change raised while spawning is dropped rather than handled again.
            if (handlingRosterChanged) return;
            handlingRosterChanged = true;
            try
            {
                rosterSnapshot.Clear();
                foreach (PlayerLobbyState state in roster.Entries())
                {
                    rosterSnapshot.Add(state);
                }

                // The waiting room ensures everyone is spawned; maintenance only adds players who
                // are missing, because that scene brings its own characters.
                for (int i = 0; i < rosterSnapshot.Count; i++)
                {
                    if (waitingRoom)
                    {
                        spawnDirector.EnsureSpawned(rosterSnapshot[i]);
                    }
                    else
                    {
                        spawnDirector.SpawnIfMissing(rosterSnapshot[i]);
                    }
                }

                // After maintenance spawns, combat state is published again so that new players
                // receive it.
                if (!waitingRoom)
                    CallaDex.Combat.CombatStateHub.Publish(AdvanceLink.Current);
            }
            finally { handlingRosterChanged = false; }
        }

        /// <summary>스테이지 본동이 정비 살림으로 뜯겨 있는 상태. 이때 들어온 손님은 정비 씬에 떨군다.</summary>
        private bool InMaintenance => phase.Value == RoomPhase.Stage
            && GameStarted
            && sceneFlow != null
            && !sceneFlow.IsTransitioning
            && sceneFlow.CurrentAdditiveScene == SceneId.Maintenance;


        /// <summary>
        /// Runs on every peer: a failed endless load is reported to the server even from clients,
        /// before the server-only handling.
        /// </summary>
        private void HandleSceneLoadFailed(SceneId sceneId, string reason)
        {
            if (sceneId == SceneId.Endless) ReportEndlessMapLoaded(false);
            if (!IsServer) return;
            if (terminalDepartureHandled) return;
            // A challenge departure that fails on its target scene, or any session where
            // EndsOnLoadFailure is true, ends as a result. A failed Result scene is left to the
            // response switch below.
            if ((challengeDeparture && sceneId == targetGameplayScene
                    && (awaitingStageLoad || phase.Value == RoomPhase.Departing))
                || EndsOnLoadFailure(challengeLink?.Session ?? AdvanceLink.Session))
            {
                if (sceneId != SceneId.Result)
                {
                    FinishEndlessDeparture();
                    return;
                }
            }

            // Example: a stage scene fails while awaitingStageLoad is true, so the departure is
            // rolled back; a waiting-room scene fails while awaitingWaitingRoomLoad is true, so
            // the session ends.
            switch (ResponseToLoadFailure(sceneId, awaitingStageLoad, awaitingWaitingRoomLoad))
            {
                case LoadFailureResponse.RollbackDeparture:
                    awaitingStageLoad = false;
                    RollbackDeparture(reason);
                    break;
                case LoadFailureResponse.EndSession:
                    awaitingWaitingRoomLoad = false;
                    EndSessionAfterWaitingRoomFailure(reason);
                    break;
            }
        }

        /// <summary>한 방문짜리인 무한의 막힌 끝은 롤백이 아니라 닫힌 보상 결과다.</summary>
        private void FinishEndlessDeparture()
        {
            // Idempotent. It parks the session in a started stage phase, then either delegates to
            // GameManager.FinishEndlessFailure or ends the run and loads Result itself.
            if (terminalDepartureHandled) return;
            terminalDepartureHandled = true;
            awaitingStageLoad = false;
            awaitingWaitingRoomLoad = false;
            GameStarted = true;
            phase.Value = RoomPhase.Stage;
            if (CallaDex.Core.GameManager.Instance != null)
            {
                CallaDex.Core.GameManager.Instance.FinishEndlessFailure();
                return;
            }
            // Without a GameManager, ShouldLoadScene is true only through loadGameplayScene, so
            // Result loads only in that setup.
            AdvanceLink.Current.Authority?.EndRun();
            if (ShouldLoadScene) sceneFlow?.LoadScene(SceneId.Result);
        }

        /// <summary>
        /// Outcome chosen by ResponseToLoadFailure and acted on in HandleSceneLoadFailed.
        /// </summary>
        public enum LoadFailureResponse
        {
            Ignore,
            RollbackDeparture,
            EndSession,
        }

        /// <summary>
        /// 아무것도 기다리지 않을 때의 실패는 진행 중인 출발과 무관하다(대기실 송환 경로의 실패).
        /// 거기서 출발을 되돌리면 멀쩡한 대기실 진입이 무너진다.
        /// </summary>
        public static LoadFailureResponse ResponseToLoadFailure(
            SceneId failed, bool awaitingStageLoad, bool awaitingWaitingRoomLoad)
        {
            // 출발을 막 되돌리려는 참에 대기실 로드가 실패했다. 또 롤백하면 일을 못 끝낸 채
            // 세션이 굳으므로 세션을 닫는다.
            if (awaitingWaitingRoomLoad && failed == SceneId.WaitingRoom)
                return LoadFailureResponse.EndSession;

            // EndSession is checked first, so a failed waiting room wins even when a stage load is
            // also pending; otherwise nothing is awaited unless a stage load is pending.
            if (!awaitingStageLoad) return LoadFailureResponse.Ignore;
            return LoadFailureResponse.RollbackDeparture;
        }

        /// <summary>대기실을 올리지 못하면 활주가 끝나지 않는다 - 영구히 굳지 않도록 세션을 닫는다.</summary>
        private void EndSessionAfterWaitingRoomFailure(string reason)
        {
            // Logs the reason and leaves through the active ConnectionManager when one exists.
            Debug.LogError(
                $"SessionDirector: 대기방 씬을 올리지 못했다({reason}) - 세션을 종료한다.", this);
            ConnectionManager cm = ConnectionManager.Active;
            if (cm != null) cm.Leave();
        }

        /// <summary>
        /// Refreshes the gate's members before despawning the leaver's objects, so a pending
        /// challenge decision no longer waits on them.
        /// </summary>
        private void HandleClientDisconnected(ulong clientId)
        {
            challengeGate?.MembersChanged(NetworkManager.ConnectedClientsIds
                .Select(AdvancePlayerId.FromNgo));
            if (spawnDirector != null) spawnDirector.DespawnFor(clientId);
        }

        /// <summary>
        /// Every peer records the start, switches to Gameplay, and applies the host's campaign
        /// stage index before OnGameStarted fires.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void AnnounceGameStartedRpc(int campaignStageIndex)
        {
            GameStarted = true;
            CallaDex.Core.GameManager.Instance?.RequestState(CallaDex.Core.GameStateType.Gameplay);
            CallaDex.Core.GameManager.Instance?.ApplyCampaignStageFromHost(campaignStageIndex);
            OnGameStarted?.Invoke();
        }

        /// <summary>
        /// Clients undo their started state and record the failed load and the return in the
        /// journey before the recovery notice and the event.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void AnnounceDepartureCancelledRpc()
        {
            GameStarted = false;
            // The host committed"started" before the load failed. Mirror the durable fact so the
            // owner re-enters in resume mode rather than as a fresh campaign.
            CallaDex.Network.Advance.AdvanceLink.Session.Journey.LoadingFailed();
            CallaDex.Network.Advance.AdvanceLink.Session.Journey.ReturnedToWaitingRoom();
            CallaDex.UI.EndlessRecoveryNotice.ShowIfNeeded();
            OnDepartureCancelled?.Invoke();
        }

        /// <summary>
        /// Only clears the started flag and requests the WaitingRoom state; the server drives the
        /// scene load.
        /// </summary>
        [Rpc(SendTo.ClientsAndHost)]
        private void AnnounceReturnedToWaitingRoomRpc()
        {
            GameStarted = false;
            CallaDex.Core.GameManager.Instance?.RequestState(CallaDex.Core.GameStateType.WaitingRoom);
        }
    }
}
