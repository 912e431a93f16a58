/*
 * Runs every additive scene change, either locally through Unity's SceneManager or, in a networked
 * session where this peer has authority, through Netcode's NetworkSceneManager. A transition
 * starts in BeginTransition, which sets PendingScene and suspends gameplay input while it is set.
 * It ends in CompleteTransition or FailTransition, which clear it. Every async step checks
 * PendingScene again, so a cancelled or replaced transition stops without acting. Update re-binds
 * network load, unload and sync events and the session-end events from the connection and
 * dedicated clients, and polls the 30-second Endless and Challenge limits. A failure that leaves
 * no content scene tracked outside a session sends the game back to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.QA.Contracts;
using CallaDex.Stage;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Core
{
    public class SceneFlowManager : MonoBehaviour
    {
        /// <summary>
        /// How long RetryNetworkTransition keeps retrying a network unload while Netcode reports
        /// that another scene event is still in progress.
        /// </summary>
        private const float SceneEventRetrySeconds = 2f;
        /// <summary>
        /// Unity's load progress tops out at 0.9 before activation, so TrackLoadProgress divides by
        /// this to stretch 0..0.9 over 0..1; a raw 0.45 is reported as 0.5.
        /// </summary>
        private const float AsyncLoadProgressCeiling = 0.9f;

        /// <summary>
        /// True only while UnloadForDeveloperHome is inside its unload loop; the finally block
        /// resets it, and IsTransitioning reads it.
        /// </summary>
        private bool unloadingForDeveloperHome;
        /// <summary>
        /// Stays set if the cleanup stops on a timeout while an unload runs, so IsTransitioning
        /// keeps reporting true until that unload finishes.
        /// </summary>
        private AsyncOperation developerHomeUnload;
        /// <summary>
        /// Set by FailTransition and cleared by BeginTransition; IsStartedOrCompleted reads it to
        /// tell whether a request failed before returning.
        /// </summary>
        private bool lastTransitionFailed;
        /// <summary>
        /// Realtime start stamp for the Endless load limit, written in BeginTransition and compared
        /// in Update and CompleteTransition.
        /// </summary>
        private double endlessLoadStarted;
        /// <summary>
        /// Realtime start stamp for the Challenge load limit, written in BeginTransition and
        /// compared only in Update.
        /// </summary>
        private double challengeLoadStarted;
        /// <summary>
        /// The connection whose OnSessionEnded is subscribed, kept so the handler is removed from
        /// the same instance when ConnectionManager.Active changes.
        /// </summary>
        private ConnectionManager boundConnection;
        /// <summary>
        /// The dedicated client whose OnEnded is subscribed, tracked the same way as
        /// boundConnection.
        /// </summary>
        private DedicatedSessionClient boundDedicated;
        /// <summary>
        /// The Netcode scene manager whose events are subscribed; null while no NetworkManager is
        /// listening.
        /// </summary>
        private NetworkSceneManager networkSceneManager;

        /// <summary>
        /// QA-only coroutine that returns to the DeveloperLaunch entry scene by unloading, one at a
        /// time, every loaded scene that RuntimeSceneRoles does not mark as a persistent entry.
        /// Callers read DeveloperHomeCleanupError afterwards. It stays null on success and holds a
        /// message when the cleanup is refused, the entry scene is missing, the policy expires, or
        /// an unload cannot start. The policy is checked against the caller's start time before
        /// each unload and on every frame of the wait.
        /// </summary>
        public IEnumerator UnloadForDeveloperHome(QaWaitPolicy policy, double started)
        {
            // Cleared first so a message left by an earlier attempt is not taken as this run's
            // result.
            DeveloperHomeCleanupError = null;
            // Refuses outside QA runs, during any other transition, or while a connection session
            // is active.
            if (!RuntimeLaunch.IsQa || IsTransitioning || CallaDex.Network.ConnectionManager.Active is { IsSessionActive: true })
            {
                DeveloperHomeCleanupError = "세션 또는 씬 전환이 남아 있어 QA 홈을 정리할 수 없습니다.";
                yield break;
            }
            // The entry scene must already be loaded, because it becomes the active scene before
            // anything else is unloaded.
            Scene entry = SceneManager.GetSceneByName("DeveloperLaunch");
            if (!entry.IsValid() || !entry.isLoaded)
            {
                DeveloperHomeCleanupError = "개발자 진입 씬이 없어 QA 홈으로 복귀할 수 없습니다. Play를 종료해 주세요.";
                yield break;
            }

            // Set before the scenes are collected, so IsTransitioning blocks LoadScene for the
            // whole cleanup.
            unloadingForDeveloperHome = true;
            // Collected first, because unloading while walking SceneManager's index list would
            // shift the indices.
            var unload = new List<Scene>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded && !RuntimeSceneRoles.IsPersistentEntry(scene.name)) unload.Add(scene);
            }
            try
            {
                // The entry scene is made active first, so the active scene is never one of those
                // being unloaded.
                SceneManager.SetActiveScene(entry);
                // Tracking is dropped right away, before any unload finishes, so nothing treats a
                // leaving scene as current.
                CurrentAdditiveScene = null;
                foreach (Scene scene in unload)
                {
                    // Checked again per scene because state can change across the awaited unloads;
                    // the count guard keeps at least one scene loaded, since Unity cannot unload
                    // the last one.
                    if (!scene.IsValid() || !scene.isLoaded || SceneManager.loadedSceneCount <= 1) continue;
                    // Name kept before the unload for the error message and for mapping back to a
                    // SceneId afterwards.
                    string contentName = scene.name;
                    if (policy.HasExpired(started, Time.realtimeSinceStartupAsDouble))
                    {
                        DeveloperHomeCleanupError = "QA 씬 정리 대기 시간이 초과되었습니다. Play를 종료해 주세요.";
                        yield break;
                    }
                    // A null operation means Unity refused to start this unload.
                    developerHomeUnload = SceneManager.UnloadSceneAsync(scene);
                    if (developerHomeUnload == null)
                    {
                        DeveloperHomeCleanupError = "QA 씬 정리를 시작하지 못했습니다: " + contentName;
                        yield break;
                    }
                    while (!developerHomeUnload.isDone)
                    {
                        if (policy.HasExpired(started, Time.realtimeSinceStartupAsDouble))
                        {
                            DeveloperHomeCleanupError = "QA 씬 정리 대기 시간이 초과되었습니다. Play를 종료해 주세요.";
                            yield break;
                        }
                        yield return null;
                    }
                    developerHomeUnload = null;
                    // Only scenes that map to a SceneId raise OnSceneUnloaded; other scenes are
                    // removed without an event.
                    if (TryParseSceneId(contentName, out SceneId cleanedId)) OnSceneUnloaded?.Invoke(cleanedId);
                }
            }
            finally
            {
                // Runs after every early yield break as well as after normal completion, so the
                // flag does not stay set after this coroutine exits.
                unloadingForDeveloperHome = false;
            }
        }

        /// <summary>
        /// Backing field; writes go through the PendingScene property so the gameplay suspension
        /// always follows it.
        /// </summary>
        private SceneId? pendingScene;
        /// <summary>
        /// Handle from CursorPolicy.SuspendGameplay, held while a transition is pending; disposing
        /// it ends the suspension.
        /// </summary>
        private IDisposable gameplaySuspension;

        /// <summary>
        /// The non-persistent scene treated as the current content scene; null when none is
        /// tracked.
        /// </summary>
        public SceneId? CurrentAdditiveScene { get; private set; }
        /// <summary>
        /// OnSceneTransitionStarted fires for every transition, while OnSceneLoadStarted fires only
        /// when the loading overlay is wanted.
        /// </summary>
        public event Action<SceneId> OnSceneLoadStarted;
        public event Action<SceneId> OnSceneTransitionStarted;
        public event Action<SceneId, float> OnSceneLoadProgressChanged;
        /// <summary>
        /// Fires when a network-driven load has finished on this peer but the transition still
        /// waits for the network load-completed event.
        /// </summary>
        public event Action<SceneId> OnSceneLoadWaitingForNetwork;
        public event Action<SceneId> OnSceneLoaded;
        /// <summary>
        /// Carries the message for every failed or cancelled transition, including ones cancelled
        /// because a session ended.
        /// </summary>
        public event Action<SceneId, string> OnSceneLoadFailed;
        public event Action<SceneId> OnSceneUnloaded;
        /// <summary>
        /// True while a scene is pending, while the developer-home loop runs, or while that
        /// cleanup's last unload is still in progress.
        /// </summary>
        public bool IsTransitioning => PendingScene.HasValue || unloadingForDeveloperHome || (developerHomeUnload != null && !developerHomeUnload.isDone);
        public string DeveloperHomeCleanupError { get; private set; }

        /// <summary>
        /// A value takes the suspension once (??= keeps a second assignment from stacking another),
        /// and null releases it; the field and handle always change together.
        /// </summary>
        private SceneId? PendingScene
        {
            get => pendingScene;
            set
            {
                pendingScene = value;
                if (value.HasValue)
                    gameplaySuspension ??= CursorPolicy.SuspendGameplay(true);
                else
                {
                    gameplaySuspension?.Dispose();
                    gameplaySuspension = null;
                }
            }
        }

        /// <summary>
        /// Binds once on enable; Update keeps binding because the singletons can appear or be
        /// replaced later.
        /// </summary>
        private void OnEnable()
        {
            BindConnection();
            BindDedicated();
            BindNetworkSceneManager();
        }

        /// <summary>
        /// Clearing the pending scene on destroy releases any gameplay suspension still held.
        /// </summary>
        private void OnDestroy()
        {
            PendingScene = null;
        }

        private void Update()
        {
            BindConnection();
            BindDedicated();
            BindNetworkSceneManager();
            // Endless limit measured from endlessLoadStarted. Example: a load started at 100.0s
            // fails here at 130.0s, because 130.0 - 100.0 >= 30.0.
            if (PendingScene == SceneId.Endless && EndlessLoadExpired(endlessLoadStarted, Time.realtimeSinceStartupAsDouble))
                FailTransition(SceneId.Endless, "무한 맵 로딩이 30초를 넘었습니다. 이번 행차를 종료합니다.");
            // If the network load finished before the map was ready, the readiness report is tried
            // again here each frame until it is sent.
            if (PendingScene == SceneId.Challenge && challengeNetworkLoaded && !challengeLoadReported) ReportChallengeMapIfReady();
            // A map that reports a startup failure ends the Challenge transition at once, whatever
            // the elapsed time.
            if (PendingScene == SceneId.Challenge && FindAnyObjectByType<ChallengeMapView>() is { StartupFailed: true })
                FailTransition(SceneId.Challenge, "도전 맵 시작에 실패했습니다.");
            // The Challenge limit applies only outside an active Ngo link and only while a map
            // exists but is not ready; if no map is found, the pattern does not match and no
            // timeout fires here.
            if (PendingScene == SceneId.Challenge && EndlessLoadExpired(challengeLoadStarted, Time.realtimeSinceStartupAsDouble) &&
                !(AdvanceLink.Ngo is { IsActive: true }) &&
                FindAnyObjectByType<ChallengeMapView>() is { Ready: false })
                FailTransition(SceneId.Challenge, "도전 맵 로딩이 30초를 넘었습니다.");
            // FailTransition only raises the flag, so the menu return runs here, after that
            // failure's callbacks have finished.
            if (returnToMenuRequested) ReturnToMenuAfterFailure();
        }

        /// <summary>
        /// Shared 30-second limit used for both Endless and Challenge; the bound is inclusive, so
        /// exactly 30.0 seconds counts as expired.
        /// </summary>
        public static bool EndlessLoadExpired(double started, double now) => now - started >= 30.0;

        /// <summary>
        /// Forgets the menu-return coroutine so a later ResetForSessionEnd can start a new one,
        /// then drops every event subscription.
        /// </summary>
        private void OnDisable()
        {
            returnToMenu = null;
            UnbindConnection();
            UnbindDedicated();
            UnbindNetworkSceneManager();
        }

        /// <summary>
        /// Main request entry. With no active session it loads locally. In a session only the
        /// authority may change scenes, and it does so through NetworkSceneManager. Returns true
        /// when the transition is under way or already done. Example: with no session, if the local
        /// routine fails before its first yield (the scene is not in the build and there is no
        /// previous scene), PendingScene is null and lastTransitionFailed is true, so the call
        /// returns false.
        /// </summary>
        public bool LoadScene(SceneId sceneId, bool showLoading = true)
        {
            // A Result request first drops a still-pending Challenge or Endless load, so
            // IsTransitioning does not reject the result screen.
            AcceptRunResultDuringLoad(sceneId);
            if (IsTransitioning)
            {
                Debug.LogWarning(
                    $"{nameof(SceneFlowManager)}: {PendingScene} 전환 중이라 {sceneId} 요청을 받지 않았다.",
                    this
                );
                return false;
            }

            var connection = ConnectionManager.Active;
            if (connection == null || !connection.IsSessionActive)
            {
                BeginTransition(sceneId, showLoading);
                // StartCoroutine runs the routine up to its first yield before returning, so the
                // check below already sees an immediate completion or failure.
                StartCoroutine(LoadSceneRoutine(sceneId));
                return IsStartedOrCompleted(sceneId);
            }

            // Non-authority peers in a session are refused here; their scenes arrive through
            // network events or LoadSceneAsCommanded.
            if (!connection.IsAuthority)
            {
                Debug.LogWarning(
                    $"{nameof(SceneFlowManager)}: 클라이언트는 씬을 스스로 바꾸지 않는다. {sceneId} 요청을 받지 않았다.",
                    this
                );
                return false;
            }

            // Bound again on demand because the NetworkManager may have started listening since
            // the last Update.
            BindNetworkSceneManager();
            if (networkSceneManager == null)
            {
                Debug.LogWarning(
                    $"{nameof(SceneFlowManager)}: 네트워크 씬 관리자를 찾지 못해 {sceneId} 요청을 받지 않았다.",
                    this
                );
                return false;
            }

            BeginTransition(sceneId, showLoading);
            StartNetworkTransition(sceneId);
            return IsStartedOrCompleted(sceneId);
        }

        /// <summary>
        /// Load ordered by the server: skips the authority and network checks and always uses the
        /// local loader. A repeat order for the scene already pending counts as accepted, and a
        /// different pending scene is refused. Developer-home cleanup does not block it, and it
        /// returns true even if the routine then fails at once.
        /// </summary>
        public bool LoadSceneAsCommanded(SceneId sceneId, bool showLoading = true)
        {
            AcceptRunResultDuringLoad(sceneId);
            if (PendingScene == sceneId) return true;
            if (PendingScene.HasValue)
            {
                Debug.LogWarning($"{nameof(SceneFlowManager)}: {PendingScene} 전환 중이라 서버가 시킨 {sceneId} 를 받지 못했다.", this);
                return false;
            }
            BeginTransition(sceneId, showLoading);
            StartCoroutine(LoadSceneRoutine(sceneId));
            return true;
        }

        /// <summary>
        /// Running ReturnToMainMenuAfterSessionEnd coroutine; non-null blocks a second one from
        /// starting.
        /// </summary>
        private Coroutine returnToMenu;
        /// <summary>
        /// Running WaitForChallenge poller, stopped when a Result request takes over a pending
        /// Challenge load.
        /// </summary>
        private Coroutine challengeWait;
        /// <summary>
        /// Network load of the Challenge finished on this peer / readiness already sent to
        /// SessionDirector for this attempt; both reset in BeginTransition.
        /// </summary>
        private bool challengeNetworkLoaded, challengeLoadReported;
        /// <summary>
        /// Set by FinishChallengeTeamLoading; while an Ngo link is active, CompleteTransition waits
        /// for it.
        /// </summary>
        private bool challengeTeamAccepted;

        /// <summary>
        /// Handler for both session-end events. It cancels a pending transition by raising
        /// OnSceneLoadFailed directly, not through FailTransition, so neither lastTransitionFailed
        /// nor the failure menu-return flag is set. It then rebuilds CurrentAdditiveScene from the
        /// scenes actually loaded and schedules a menu return when a content scene is left behind.
        /// </summary>
        public void ResetForSessionEnd(string reason)
        {
            if (PendingScene.HasValue)
            {
                SceneId cancelledScene = PendingScene.Value;
                PendingScene = null;
                Debug.Log(
                    $"{nameof(SceneFlowManager)}: 세션이 끝나 {cancelledScene} 전환을 접었다. ({reason})",
                    this
                );
                OnSceneLoadFailed?.Invoke(
                    cancelledScene,
                    "세션이 끝나 씬 전환을 취소했다."
                );
            }

            // Non-pre-session scenes take priority; the main menu is tracked only when no other
            // recognised scene is loaded.
            SceneId? onlyPreSession = DetectLoadedScene(false);
            CurrentAdditiveScene = onlyPreSession ?? DetectLoadedScene(true);

            // 세션이 끊기면 그 자리에서 조작까지 막혀 메뉴로 되돌린다.
            if (isActiveAndEnabled && returnToMenu == null && ShouldReturnToMainMenu(CurrentAdditiveScene))
                returnToMenu = StartCoroutine(ReturnToMainMenuAfterSessionEnd(reason));
        }

        /// <summary>
        /// True for any tracked scene other than a pre-session scene or Tutorial; null gives false.
        /// </summary>
        private static bool ShouldReturnToMainMenu(SceneId? current)
        {
            return current is SceneId scene && !IsPreSessionScene(scene) && scene != SceneId.Tutorial;
        }

        /// <summary>
        /// Delayed menu return used after a session ends or when an orphaned scene is the only one
        /// left loaded.
        /// </summary>
        private IEnumerator ReturnToMainMenuAfterSessionEnd(string reason)
        {
            // 이어 열린 씬이 자리잡도록 두 프레임 쉰다.
            yield return null;
            yield return null;
            returnToMenu = null;
            // Gives up if a new transition started during the wait or the main menu is already
            // current.
            if (IsTransitioning || CurrentAdditiveScene == SceneId.MainMenu) yield break;
            var game = GameManager.Instance;
            if (game == null) yield break;
            // A null or empty reason, as passed by UnloadIfOrphaned, leaves any existing menu
            // notice in place.
            if (!string.IsNullOrEmpty(reason)) game.PendingMenuNotice = reason;
            game.RequestState(GameStateType.MainMenu);
            if (!LoadScene(SceneId.MainMenu)) Debug.LogError($"{nameof(SceneFlowManager)}: 세션이 끝났지만 메인 메뉴로 돌아가지 못했다.", this);
        }

        /// <summary>
        /// True while the scene is still pending (started) or when the last transition did not
        /// fail; BeginTransition resets the flag, so a synchronous success leaves it false.
        /// </summary>
        private bool IsStartedOrCompleted(SceneId sceneId)
        {
            return PendingScene == sceneId || !lastTransitionFailed;
        }

        /// <summary>
        /// Shared start step for every path. Endless and WaitingRoom update the journey first.
        /// Result may show the completion screen before the load and then skip the loading overlay,
        /// and every other scene dismisses that screen. Then PendingScene and the per-scene timers
        /// and flags are set, the failure flag is cleared, and the start events fire.
        /// </summary>
        private void BeginTransition(SceneId sceneId, bool showLoading)
        {
            if (sceneId == SceneId.Endless)
                AdvanceLink.Session.Journey.BeginLoading();
            if (sceneId == SceneId.WaitingRoom)
            {
                AdvanceLink.Session.Journey.ReturnedToWaitingRoom();
            }

            SettingsMenu.RefreshListenerVolume();

            if (sceneId == SceneId.Result)
            {
                // Uses the session's completion prefab when set, otherwise the result board from
                // the TeamSignalAssets resource.
                GameObject screenPrefab = DemoStageSession.CompletionScreenPrefab != null
                    ? DemoStageSession.CompletionScreenPrefab
                    : Resources.Load<TeamSignalAssets>("TeamSignalAssets")?.resultBoardPrefab;
                // When the completion screen is shown it replaces the overlay, so the overlay is
                // hidden and OnSceneLoadStarted is not raised.
                if (DemoCompletionScreen.ShowBeforeSceneLoad(screenPrefab))
                {
                    showLoading = false;
                    SceneLoadingOverlay.Instance?.HideImmediate();
                }
            }
            else DemoCompletionScreen.Dismiss();
            PendingScene = sceneId;
            if (sceneId == SceneId.Endless)
            {
                endlessLoadStarted = Time.realtimeSinceStartupAsDouble;
                // A fresh Endless attempt lifts the rejection left by an earlier failed or
                // superseded one.
                endlessLoadRejected = false;
            }
            // Each Challenge attempt starts with a new timer and with the network, report and team
            // flags cleared.
            if (sceneId == SceneId.Challenge) { challengeLoadStarted = Time.realtimeSinceStartupAsDouble; challengeNetworkLoaded = challengeLoadReported = challengeTeamAccepted = false; }
            lastTransitionFailed = false;
            OnSceneTransitionStarted?.Invoke(sceneId);
            if (showLoading) OnSceneLoadStarted?.Invoke(sceneId);
        }

        /// <summary>
        /// Can be called more than once per transition, because it returns early until the
        /// scene-specific checks pass. Challenge waits, under an Ngo link, for the team verdict; it
        /// fails on a missing or failed map and starts WaitForChallenge, which calls back, while
        /// the map is not ready. Endless fails when its time limit has passed or its map is not
        /// ready. After that, stage services are prepared, pending is cleared, and the scene
        /// becomes current and active.
        /// </summary>
        private void CompleteTransition(SceneId sceneId)
        {
            if (PendingScene != sceneId) return;
            if (sceneId == SceneId.Challenge)
            {
                if (AdvanceLink.Ngo is { IsActive: true } && !challengeTeamAccepted) return;
                var map = FindAnyObjectByType<ChallengeMapView>();
                // The scene is tracked before failing, so ShouldReturnToMenuAfter sees a loaded
                // content scene and does not send the game to the menu.
                if (map == null || map.StartupFailed) { CurrentAdditiveScene = sceneId; FailTransition(sceneId, "도전 맵 시작에 실패했습니다."); return; }
                if (!map.Ready)
                {
                    // Only one poller runs at a time, and only in play mode.
                    if (challengeWait == null && Application.isPlaying) challengeWait = StartCoroutine(WaitForChallenge());
                    return;
                }
                challengeWait = null;
            }
            if (sceneId == SceneId.Endless)
            {
                if (EndlessLoadExpired(endlessLoadStarted, Time.realtimeSinceStartupAsDouble))
                {
                    // Tracked before failing for the same reason as the Challenge branch: the
                    // loaded scene stays current instead of triggering a menu return.
                    CurrentAdditiveScene = sceneId;
                    FailTransition(sceneId, "무한 맵 로딩이 30초를 넘었습니다. 이번 행차를 종료합니다.");
                    return;
                }
                EndlessMapView map = FindAnyObjectByType<EndlessMapView>();
                if (map == null || !map.Ready)
                {
                    CurrentAdditiveScene = sceneId;
                    FailTransition(sceneId, "무한 맵 검증에 실패했습니다.");
                    return;
                }
            }
            // Stage services are prepared before pending clears and OnSceneLoaded fires, so
            // subscribers see prepared state.
            CombatAuthorityService.PrepareStage();
            ArrowFlightPresenter.PrepareStage();
            PendingScene = null;
            CurrentAdditiveScene = sceneId;

            // The loaded scene becomes Unity's active scene, so objects created afterwards are
            // placed in it.
            Scene loaded = SceneManager.GetSceneByName(GetSceneName(sceneId));
            if (loaded.IsValid() && loaded.isLoaded)
            {
                SceneManager.SetActiveScene(loaded);
            }

            if (sceneId == SceneId.Result) DemoCompletionScreen.SetReady(true);

            if (sceneId == SceneId.Endless)
            {
                // The journey is told whether a dedicated session is active when the Endless load
                // ends.
                AdvanceLink.Session.Journey.FinishLoading(NetworkAuthority.Dedicated?.IsSessionActive == true);
            }
            if (sceneId == SceneId.Maintenance || sceneId == SceneId.WaitingRoom)
            {
                EndlessRecoveryNotice.ShowIfNeeded();
            }
            OnSceneLoaded?.Invoke(sceneId);
            SettingsMenu.RefreshListenerVolume();
        }

        /// <summary>
        /// Polls each frame while Challenge is pending. Once the map is missing, failed or ready,
        /// it hands control back: to ReportChallengeMapIfReady under an active Ngo link, otherwise
        /// to CompleteTransition, and those then fail or finish the transition.
        /// </summary>
        private IEnumerator WaitForChallenge()
        {
            while (PendingScene == SceneId.Challenge)
            {
                var map = FindAnyObjectByType<ChallengeMapView>();
                if (map == null || map.StartupFailed || map.Ready) { challengeWait = null; if (AdvanceLink.Ngo is { IsActive: true }) ReportChallengeMapIfReady(); else CompleteTransition(SceneId.Challenge); yield break; }
                yield return null;
            }
            challengeWait = null;
        }

        /// <summary>
        /// Ignored unless sceneId is the pending scene, so late failures from stale routines do
        /// nothing. It clears pending and records the failure. For Challenge it sends a single
        /// failed readiness report under Ngo. For Endless it rejects later load completions and
        /// clears the preloader. Both keep a loaded scene tracked. A blank reason is replaced by a
        /// generic message naming the scene.
        /// </summary>
        private void FailTransition(SceneId sceneId, string reason)
        {
            if (PendingScene != sceneId) return;
            PendingScene = null;
            lastTransitionFailed = true;
            if (sceneId == SceneId.Challenge)
            {
                if (AdvanceLink.Ngo is { IsActive: true } && !challengeLoadReported) { challengeLoadReported = true; FindAnyObjectByType<SessionDirector>()?.ReportChallengeMapLoaded(false); }
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(sceneId));
                if (loaded.IsValid() && loaded.isLoaded) CurrentAdditiveScene = sceneId;
            }
            if (sceneId == SceneId.Endless)
            {
                endlessLoadRejected = true;
                EndlessMapPreloader.Clear();
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(sceneId));
                if (loaded.IsValid() && loaded.isLoaded) CurrentAdditiveScene = sceneId;
                AdvanceLink.Session.Journey.LoadingFailed();
            }
            string message = string.IsNullOrWhiteSpace(reason)
                ? $"{sceneId} 씬을 불러오지 못했습니다."
                : reason;
            Debug.LogError(
                $"{nameof(SceneFlowManager)}: {message}",
                this
            );
            // The flag is read by Update; it is raised only when nothing is tracked, no session is
            // active and the failed scene was not the main menu itself, which would otherwise
            // repeat forever.
            if (ShouldReturnToMenuAfter(sceneId)) returnToMenuRequested = true;
            OnSceneLoadFailed?.Invoke(sceneId, message);
        }

        // 본 씬에서 끊겼는데 메인 메뉴마저 못 연 채로 멈춰 두지 않는다.
        private bool returnToMenuRequested;

        // 올린 씬이 전부 치워져 열린 씬이 하나도 남지 않았을 때
        private bool ShouldReturnToMenuAfter(SceneId failedScene)
        {
            // A failed main menu load never schedules another main menu load.
            return failedScene != SceneId.MainMenu
                && CurrentAdditiveScene == null
                && !NetworkAuthority.IsSessionActive;
        }

        private void ReturnToMenuAfterFailure()
        {
            // Checked again when it runs, because a transition may have started or a scene may
            // have become tracked since the failure.
            returnToMenuRequested = false;
            if (IsTransitioning || CurrentAdditiveScene.HasValue) return;
            Debug.LogWarning($"{nameof(SceneFlowManager)}: 씬을 불러오지 못해 메인 메뉴로 돌아간다.", this);
            GameManager.Instance?.RequestState(GameStateType.MainMenu);
            LoadScene(SceneId.MainMenu);
        }

        /// <summary>
        /// Reports only for the pending scene; the clamp bounds the value stretched by
        /// AsyncLoadProgressCeiling to 0..1.
        /// </summary>
        private void ReportLoadProgress(SceneId sceneId, float progress)
        {
            if (PendingScene != sceneId) return;
            OnSceneLoadProgressChanged?.Invoke(sceneId, Mathf.Clamp01(progress));
        }

        private void MarkWaitingForNetwork(SceneId sceneId)
        {
            if (PendingScene != sceneId) return;
            OnSceneLoadWaitingForNetwork?.Invoke(sceneId);
        }

        /// <summary>
        /// Reports progress each frame until the operation finishes or the transition moves on. If
        /// the transition was replaced, it hands off to UnloadIfOrphaned. Otherwise it reports 1
        /// and, for network loads, marks the scene as waiting for the network completion event. A
        /// null operation skips straight to the final checks.
        /// </summary>
        private IEnumerator TrackLoadProgress(
            SceneId sceneId,
            AsyncOperation operation,
            bool waitsForNetwork
        )
        {
            while (PendingScene == sceneId && operation != null && !operation.isDone)
            {
                ReportLoadProgress(sceneId, operation.progress / AsyncLoadProgressCeiling);
                yield return null;
            }

            if (PendingScene != sceneId)
            {
                yield return UnloadIfOrphaned(sceneId, operation);
                yield break;
            }

            ReportLoadProgress(sceneId, 1f);
            if (waitsForNetwork) MarkWaitingForNetwork(sceneId);
        }

        /// <summary>
        /// Handles a load that finished after its transition was dropped. It waits for the load,
        /// then leaves the scene alone if a live session with a scene manager owns scenes or if the
        /// scene is pending or current again. If it is the only loaded scene, which Unity cannot
        /// unload, it is tracked and a menu return is scheduled; otherwise it is unloaded.
        /// </summary>
        private IEnumerator UnloadIfOrphaned(SceneId sceneId, AsyncOperation operation)
        {
            while (operation != null && !operation.isDone) yield return null;
            if (IsSessionAlive() && networkSceneManager != null) yield break;
            if (PendingScene == sceneId || CurrentAdditiveScene == sceneId) yield break;
            Scene loaded = SceneManager.GetSceneByName(GetSceneName(sceneId));
            if (!loaded.IsValid() || !loaded.isLoaded) yield break;
            if (SceneManager.loadedSceneCount <= 1)
            {
                CurrentAdditiveScene = sceneId;
                if (returnToMenu == null && isActiveAndEnabled)
                    returnToMenu = StartCoroutine(ReturnToMainMenuAfterSessionEnd(null));
                yield break;
            }
            Debug.Log($"{nameof(SceneFlowManager)}: 접힌 전환의 {sceneId} 씬이 늦게 올라와 내린다.", this);
            yield return SceneManager.UnloadSceneAsync(loaded);
        }

        /// <summary>
        /// A session counts as alive if the connection session is active or the dedicated client is
        /// connected.
        /// </summary>
        private static bool IsSessionAlive()
        {
            if (ConnectionManager.Active != null && ConnectionManager.Active.IsSessionActive) return true;
            return DedicatedSessionClient.Active != null && DedicatedSessionClient.Active.IsConnected;
        }

        /// <summary>
        /// Asks Netcode for an additive load; any status other than Started fails the transition.
        /// Completion arrives later in HandleNetworkLoadCompleted.
        /// </summary>
        private void StartNetworkLoad(SceneId sceneId)
        {
            if (networkSceneManager == null)
            {
                FailTransition(sceneId, "네트워크 씬 관리자를 찾지 못했습니다.");
                return;
            }

            SceneEventProgressStatus status = networkSceneManager.LoadScene(
                GetSceneName(sceneId),
                LoadSceneMode.Additive
            );
            if (status == SceneEventProgressStatus.Started) return;
            FailTransition(
                sceneId,
                $"{sceneId} 씬 네트워크 로드를 시작하지 못했습니다. ({status})"
            );
        }

        /// <summary>
        /// Authority-side network transition: unload the current scene, then load the target.
        /// Pre-session scenes were not loaded by Netcode, so they are unloaded locally. Other
        /// scenes are unloaded through Netcode, and HandleNetworkUnloadCompleted then starts the
        /// load. InternalNetcodeError falls back to a local unload, and SceneEventInProgress
        /// retries. A tracked scene that is no longer loaded is forgotten and the target is loaded
        /// directly.
        /// </summary>
        private void StartNetworkTransition(SceneId sceneId)
        {
            if (CurrentAdditiveScene.HasValue)
            {
                SceneId previousScene = CurrentAdditiveScene.Value;
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(previousScene));
                if (loaded.IsValid() && loaded.isLoaded)
                {
                    if (IsPreSessionScene(previousScene))
                    {
                        StartCoroutine(UnloadLocallyThenNetworkLoad(
                            previousScene, loaded, sceneId));
                        return;
                    }
                    // On Started nothing more happens here; the target load follows in
                    // HandleNetworkUnloadCompleted.
                    SceneEventProgressStatus status = networkSceneManager.UnloadScene(loaded);
                    switch (status)
                    {
                        case SceneEventProgressStatus.Started:
                            return;
                        case SceneEventProgressStatus.InternalNetcodeError:
                            StartCoroutine(UnloadLocallyThenNetworkLoad(
                                previousScene, loaded, sceneId));
                            return;
                        case SceneEventProgressStatus.SceneEventInProgress:
                            StartCoroutine(RetryNetworkTransition(sceneId));
                            return;
                        default:
                            FailTransition(
                                sceneId,
                                $"{previousScene} 씬 언로드를 시작하지 못했습니다. ({status})"
                            );
                            return;
                    }
                }
                CurrentAdditiveScene = null;
                OnSceneUnloaded?.Invoke(previousScene);
            }
            StartNetworkLoad(sceneId);
        }

        /// <summary>
        /// Unloads locally, then continues with the network load only if the target is still
        /// pending, so a transition replaced during the unload does not load.
        /// </summary>
        private IEnumerator UnloadLocallyThenNetworkLoad(SceneId previousScene, Scene loaded, SceneId target)
        {
            AsyncOperation operation = SceneManager.UnloadSceneAsync(loaded);
            if (operation != null) yield return operation;
            if (PendingScene != target) yield break;

            CurrentAdditiveScene = null;
            OnSceneUnloaded?.Invoke(previousScene);
            if (networkSceneManager == null)
            {
                FailTransition(target, "네트워크 씬 관리자를 찾지 못했습니다.");
                yield break;
            }
            StartNetworkLoad(target);
        }

        /// <summary>
        /// Retries the unload once per frame until the window passes. Example: started at 10.0s, it
        /// tries until 12.0s and then fails. It stops early if the target is no longer pending, and
        /// it loads straight away when the tracked scene is gone.
        /// </summary>
        private IEnumerator RetryNetworkTransition(SceneId target)
        {
            float deadline = Time.realtimeSinceStartup + SceneEventRetrySeconds;
            while (Time.realtimeSinceStartup < deadline)
            {
                yield return null;
                if (PendingScene != target) yield break;
                if (networkSceneManager == null)
                {
                    FailTransition(target, "네트워크 씬 관리자를 찾지 못했습니다.");
                    yield break;
                }
                if (!CurrentAdditiveScene.HasValue)
                {
                    StartNetworkLoad(target);
                    yield break;
                }

                Scene loaded = SceneManager.GetSceneByName(GetSceneName(CurrentAdditiveScene.Value));
                if (!loaded.IsValid() || !loaded.isLoaded)
                {
                    CurrentAdditiveScene = null;
                    StartNetworkLoad(target);
                    yield break;
                }

                SceneEventProgressStatus status = networkSceneManager.UnloadScene(loaded);
                if (status == SceneEventProgressStatus.Started) yield break;
                if (status != SceneEventProgressStatus.SceneEventInProgress)
                {
                    FailTransition(
                        target,
                        $"{CurrentAdditiveScene} 씬 언로드를 시작하지 못했습니다. ({status})"
                    );
                    yield break;
                }
            }
            FailTransition(target, "다른 씬 전환이 끝나지 않아 요청을 포기했다.");
        }

        /// <summary>
        /// Local path. It first drops the previous scene, announcing the unload before it runs, and
        /// unloads it only if another scene stays loaded. A target that is already loaded is
        /// reused. Otherwise it checks the build list, loads additively, tracks progress and checks
        /// the result. It finishes by clearing leftovers and completing.
        /// </summary>
        private IEnumerator LoadSceneRoutine(SceneId sceneId)
        {
            SceneId? previous = CurrentAdditiveScene;
            if (previous.HasValue)
            {
                Scene previousLoaded = SceneManager.GetSceneByName(GetSceneName(previous.Value));
                CurrentAdditiveScene = null;
                OnSceneUnloaded?.Invoke(previous.Value);
                if (previousLoaded.IsValid() && previousLoaded.isLoaded && SceneManager.loadedSceneCount > 1)
                {
                    AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(previousLoaded);
                    if (unloadOperation != null) yield return unloadOperation;
                }
                // Stops if another transition replaced this one during the unload.
                if (PendingScene != sceneId) yield break;
            }

            string sceneName = GetSceneName(sceneId);
            Scene existing = SceneManager.GetSceneByName(sceneName);
            if (existing.IsValid() && existing.isLoaded)
            {
                yield return UnloadLeftoverScenes(sceneId, previous);
                CompleteTransition(sceneId);
                yield break;
            }

            // Fails early when the scene name is not in the build settings, before Unity is asked
            // to load it.
            if (!Application.CanStreamedLevelBeLoaded(sceneName))
            {
                FailTransition(sceneId, sceneName + " 씬이 빌드에 없습니다.");
                yield break;
            }

            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (operation == null)
            {
                FailTransition(sceneId, sceneName + " 씬 로드를 시작하지 못했습니다.");
                yield break;
            }

            yield return TrackLoadProgress(sceneId, operation, false);
            // TrackLoadProgress has already handed an abandoned load to UnloadIfOrphaned, so this
            // routine just stops.
            if (PendingScene != sceneId) yield break;

            Scene loaded = SceneManager.GetSceneByName(sceneName);
            if (!loaded.IsValid() || !loaded.isLoaded)
            {
                FailTransition(sceneId, sceneName + " 씬 로드가 끝나지 않았습니다.");
                yield break;
            }

            yield return UnloadLeftoverScenes(sceneId, previous);
            CompleteTransition(sceneId);
        }

        /// <summary>
        /// Collects loaded names first, then unloads whatever LeftoverScenes picks. If a leftover
        /// is the active scene, the target becomes active first. OnSceneUnloaded fires for each,
        /// except the previous scene, which LoadSceneRoutine already announced.
        /// </summary>
        private IEnumerator UnloadLeftoverScenes(SceneId target, SceneId? previous)
        {
            var loadedNames = new List<string>();
            for (int index = 0; index < SceneManager.sceneCount; index++)
            {
                Scene scene = SceneManager.GetSceneAt(index);
                if (scene.isLoaded) loadedNames.Add(scene.name);
            }

            foreach (string name in LeftoverScenes(target, previous, loadedNames))
            {
                Scene leftover = SceneManager.GetSceneByName(name);
                if (!leftover.IsValid() || !leftover.isLoaded || SceneManager.loadedSceneCount <= 1) continue;

                Scene targetScene = SceneManager.GetSceneByName(GetSceneName(target));
                if (SceneManager.GetActiveScene() == leftover && targetScene.IsValid() && targetScene.isLoaded)
                    SceneManager.SetActiveScene(targetScene);

                AsyncOperation operation = SceneManager.UnloadSceneAsync(leftover);
                if (operation != null) yield return operation;

                if (TryParseSceneId(name, out SceneId unloadedScene) && unloadedScene != previous)
                    OnSceneUnloaded?.Invoke(unloadedScene);
            }
        }

        /// <summary>
        /// Picks which loaded scenes to unload: only names that map to a SceneId other than the
        /// target and the enum's default value. The previous scene always qualifies, and when the
        /// target is a pre-session scene every other mapped scene does too. Example: target
        /// Challenge, previous MainMenu, loaded {"MainMenu", "Challenge"} returns only "MainMenu",
        /// given that "MainMenu" maps to SceneId.MainMenu.
        /// </summary>
        public static List<string> LeftoverScenes(SceneId target, SceneId? previous, IEnumerable<string> loadedSceneNames)
        {
            var leftovers = new List<string>();
            foreach (string sceneName in loadedSceneNames)
            {
                if (TryParseSceneId(sceneName, out SceneId sceneId)
                    && sceneId != target
                    && sceneId != default(SceneId)
                    && (sceneId == previous || IsPreSessionScene(target)))
                {
                    leftovers.Add(sceneName);
                }
            }
            return leftovers;
        }

        /// <summary>
        /// Called every frame; subscriptions change only when the listening NetworkManager's scene
        /// manager instance changes, and the old one is always unbound first.
        /// </summary>
        private void BindNetworkSceneManager()
        {
            var manager = NetworkManager.Singleton;
            NetworkSceneManager next = manager != null && manager.IsListening ? manager.SceneManager : null;
            if (next == networkSceneManager) return;
            UnbindNetworkSceneManager();
            networkSceneManager = next;
            if (networkSceneManager == null) return;
            networkSceneManager.OnLoad += HandleNetworkLoadStarted;
            networkSceneManager.OnLoadEventCompleted += HandleNetworkLoadCompleted;
            networkSceneManager.OnUnloadEventCompleted += HandleNetworkUnloadCompleted;
            networkSceneManager.OnSynchronizeComplete += HandleNetworkSynchronizeComplete;
        }

        private void UnbindNetworkSceneManager()
        {
            if (networkSceneManager == null) return;
            networkSceneManager.OnLoad -= HandleNetworkLoadStarted;
            networkSceneManager.OnLoadEventCompleted -= HandleNetworkLoadCompleted;
            networkSceneManager.OnUnloadEventCompleted -= HandleNetworkUnloadCompleted;
            networkSceneManager.OnSynchronizeComplete -= HandleNetworkSynchronizeComplete;
            networkSceneManager = null;
        }

        /// <summary>
        /// Same swap pattern for the connection's session-end event; ReferenceEquals keeps it to a
        /// plain identity check.
        /// </summary>
        private void BindConnection()
        {
            var next = ConnectionManager.Active;
            if (ReferenceEquals(next, boundConnection)) return;
            UnbindConnection();
            boundConnection = next;
            if (boundConnection != null) boundConnection.OnSessionEnded += ResetForSessionEnd;
        }

        private void UnbindConnection()
        {
            if (boundConnection == null) return;
            boundConnection.OnSessionEnded -= ResetForSessionEnd;
            boundConnection = null;
        }

        /// <summary>
        /// Same swap pattern for the dedicated client's end event.
        /// </summary>
        private void BindDedicated()
        {
            var next = DedicatedSessionClient.Active;
            if (ReferenceEquals(next, boundDedicated)) return;
            UnbindDedicated();
            boundDedicated = next;
            if (boundDedicated != null) boundDedicated.OnEnded += ResetForSessionEnd;
        }

        private void UnbindDedicated()
        {
            if (boundDedicated == null) return;
            boundDedicated.OnEnded -= ResetForSessionEnd;
            boundDedicated = null;
        }

        /// <summary>
        /// OnLoad fires per client, so only the local client's event is used. A peer with no
        /// pending transition (a client following the server) starts one here. Progress is tracked
        /// with the network-wait step enabled.
        /// </summary>
        private void HandleNetworkLoadStarted(
            ulong clientId,
            string sceneName,
            LoadSceneMode _,
            AsyncOperation operation
        )
        {
            NetworkManager manager = NetworkManager.Singleton;
            if (manager != null && clientId != manager.LocalClientId) return;
            if (!TryParseSceneId(sceneName, out SceneId sceneId)) return;
            AcceptRunResultDuringLoad(sceneId);
            if (PendingScene == null) BeginTransition(sceneId, true);
            if (PendingScene != sceneId) return;
            StartCoroutine(TrackLoadProgress(sceneId, operation, true));
        }

        /// <summary>
        /// Set when an Endless load fails or a Result request replaces it, so a late load-completed
        /// event for Endless is ignored; BeginTransition clears it for a new Endless attempt.
        /// </summary>
        private bool endlessLoadRejected;

        /// <summary>
        /// Raised once the network load has finished or timed out for every client; any timed-out
        /// client fails the transition. Endless sends readiness to SessionDirector and waits for
        /// FinishEndlessTeamLoading. Challenge under an active Ngo link sends readiness and waits
        /// for FinishChallengeTeamLoading. Any other scene completes here.
        /// </summary>
        private void HandleNetworkLoadCompleted(
            string sceneName,
            LoadSceneMode _,
            List<ulong> __,
            List<ulong> clientsTimedOut
        )
        {
            if (!TryParseSceneId(sceneName, out SceneId sceneId)) return;
            AcceptRunResultDuringLoad(sceneId);
            if (sceneId == SceneId.Endless && endlessLoadRejected) return;
            if (PendingScene == null) BeginTransition(sceneId, true);
            if (PendingScene != sceneId) return;

            if (clientsTimedOut != null && clientsTimedOut.Count > 0)
            {
                FailTransition(
                    sceneId,
                    $"{clientsTimedOut.Count}명의 참가자가 {sceneId} 씬 로드 시간 내에 응답하지 못했습니다."
                );
                return;
            }

            if (sceneId == SceneId.Endless)
            {
                SessionDirector director = FindAnyObjectByType<SessionDirector>();
                EndlessMapView map = FindAnyObjectByType<EndlessMapView>();
                if (director == null || !director.IsSpawned)
                {
                    FailTransition(sceneId, "무한 맵 준비 확인을 보낼 수 없습니다.");
                    return;
                }
                // Completion is left to the team verdict in FinishEndlessTeamLoading.
                director.ReportEndlessMapLoaded(map != null && map.Ready);
                return;
            }

            if (sceneId == SceneId.Challenge && AdvanceLink.Ngo is { IsActive: true })
            {
                challengeNetworkLoaded = true;
                ReportChallengeMapIfReady();
                return;
            }

            CompleteTransition(sceneId);
        }

        // 도전은 모든 클라이언트의 준비 결과를 서버가 팀으로 모은 뒤 완료한다.
        private void ReportChallengeMapIfReady()
        {
            // These checks make sure at most one report is sent per Challenge attempt.
            if (PendingScene != SceneId.Challenge || !challengeNetworkLoaded || challengeLoadReported) return;
            var map = FindAnyObjectByType<ChallengeMapView>();
            if (map == null || map.StartupFailed)
            {
                challengeLoadReported = true;
                FindAnyObjectByType<SessionDirector>()?.ReportChallengeMapLoaded(false);
                FailTransition(SceneId.Challenge, "도전 맵 시작에 실패했습니다.");
                return;
            }
            // A map that is not ready yet sends nothing; Update and WaitForChallenge call this
            // again.
            if (map.Ready) { challengeLoadReported = true; FindAnyObjectByType<SessionDirector>()?.ReportChallengeMapLoaded(true); }
        }

        /// <summary>
        /// Server's team verdict for Challenge. It is ignored unless Challenge is pending and both
        /// run and attempt ids match the current context, so verdicts from earlier attempts are
        /// dropped.
        /// </summary>
        public void FinishChallengeTeamLoading(uint runId, uint attemptId, bool valid)
        {
            AdvanceContext ctx = AdvanceLink.Session.Context;
            if (PendingScene != SceneId.Challenge || ctx == null || ctx.RunId != runId || ctx.AttemptId != attemptId) return;
            if (!valid) { FailTransition(SceneId.Challenge, "팀의 도전 청크 준비에 실패했습니다."); return; }
            challengeTeamAccepted = true;
            // CompleteTransition may still wait here if this peer's map is not ready yet.
            CompleteTransition(SceneId.Challenge);
        }

        /// <summary>
        /// Server's team verdict for Endless, filtered by run and attempt ids like the Challenge
        /// version; it completes or fails the transition directly.
        /// </summary>
        public void FinishEndlessTeamLoading(uint runId, uint attemptId, bool valid)
        {
            AdvanceContext ctx = AdvanceLink.Session.Context;
            if (PendingScene != SceneId.Endless || ctx == null ||
                ctx.RunId != runId || ctx.AttemptId != attemptId)
                return;
            if (valid) CompleteTransition(SceneId.Endless);
            else FailTransition(SceneId.Endless,
                "팀의 무한 맵 준비에 실패했습니다. 이번 행차를 종료합니다.");
        }

        /// <summary>
        /// Lets a Result request take over a pending Challenge or Endless load without a failure
        /// event. The poller is stopped, the loaded scene stays tracked so the Result transition
        /// unloads it as the previous scene, and pending is cleared. Endless is taken over only on
        /// an endless journey; it is also marked rejected so a late completion is ignored.
        /// </summary>
        private void AcceptRunResultDuringLoad(SceneId sceneId)
        {
            if (sceneId == SceneId.Result && PendingScene == SceneId.Challenge)
            {
                if (challengeWait != null) StopCoroutine(challengeWait);
                challengeWait = null;
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(SceneId.Challenge));
                if (loaded.IsValid() && loaded.isLoaded) CurrentAdditiveScene = SceneId.Challenge;
                PendingScene = null;
                return;
            }
            if (sceneId == SceneId.Result && PendingScene == SceneId.Endless &&
                AdvanceLink.Session.Journey.IsEndless)
            {
                endlessLoadRejected = true;
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(SceneId.Endless));
                if (loaded.IsValid() && loaded.isLoaded) CurrentAdditiveScene = SceneId.Endless;
                PendingScene = null;
                EndlessMapPreloader.Clear();
            }
        }

        /// <summary>
        /// Clears tracking for the unloaded scene. On the authority with a pending target, it
        /// continues StartNetworkTransition by loading that target, unless any client timed out on
        /// the unload.
        /// </summary>
        private void HandleNetworkUnloadCompleted(
            string sceneName,
            LoadSceneMode _,
            List<ulong> __,
            List<ulong> clientsTimedOut
        )
        {
            if (!TryParseSceneId(sceneName, out SceneId unloadedScene)) return;

            if (CurrentAdditiveScene == unloadedScene)
            {
                CurrentAdditiveScene = null;
                OnSceneUnloaded?.Invoke(unloadedScene);
            }

            if (!PendingScene.HasValue || !HasNetworkAuthority()) return;
            SceneId targetScene = PendingScene.Value;
            if (clientsTimedOut != null && clientsTimedOut.Count > 0)
            {
                FailTransition(
                    targetScene,
                    $"{clientsTimedOut.Count}명의 참가자가 {unloadedScene} 씬 언로드 시간 내에 응답하지 못했습니다."
                );
                return;
            }
            StartNetworkLoad(targetScene);
        }

        /// <summary>
        /// Runs once a joining client has finished syncing with the server's scenes. It ignores
        /// servers and other clients' events. It then completes any pending transition or detects
        /// the content scene, and finally unloads the pre-session scenes that the synced content
        /// replaces.
        /// </summary>
        private void HandleNetworkSynchronizeComplete(ulong clientId)
        {
            NetworkManager manager = NetworkManager.Singleton;
            if (manager == null || manager.IsServer) return;
            if (clientId != manager.LocalClientId) return;

            if (PendingScene.HasValue) CompleteTransition(PendingScene.Value);
            else CurrentAdditiveScene = DetectLoadedScene(false);
            StartCoroutine(UnloadPreSessionScenesRoutine());
        }

        /// <summary>
        /// Unloads each loaded pre-session scene in turn, announcing each one, then tracks whatever
        /// content scene remains if nothing is tracked.
        /// </summary>
        private IEnumerator UnloadPreSessionScenesRoutine()
        {
            foreach (SceneId preSessionScene in PreSessionScenes)
            {
                Scene loaded = SceneManager.GetSceneByName(GetSceneName(preSessionScene));
                if (!loaded.IsValid() || !loaded.isLoaded) continue;

                if (CurrentAdditiveScene == preSessionScene) CurrentAdditiveScene = null;
                AsyncOperation operation = SceneManager.UnloadSceneAsync(loaded);
                if (operation != null) yield return operation;
                OnSceneUnloaded?.Invoke(preSessionScene);
            }

            if (!CurrentAdditiveScene.HasValue)
                CurrentAdditiveScene = DetectLoadedScene(false);
        }

        /// <summary>
        /// Linear lookup; PreSessionScenes is a one-element list.
        /// </summary>
        private static bool IsPreSessionScene(SceneId sceneId)
        {
            return Array.IndexOf(PreSessionScenes, sceneId) >= 0;
        }

        /// <summary>
        /// Returns the first loaded scene, in SceneManager order, that maps to a non-default
        /// SceneId, with pre-session scenes skipped unless requested; null when none match.
        /// </summary>
        private static SceneId? DetectLoadedScene(bool includePreSession)
        {
            for (int index = 0; index < SceneManager.sceneCount; index++)
            {
                Scene scene = SceneManager.GetSceneAt(index);
                if (!scene.isLoaded) continue;

                if (TryParseSceneId(scene.name, out SceneId detectedScene)
                    && detectedScene != default(SceneId)
                    && (includePreSession
                        || Array.IndexOf(PreSessionScenes, detectedScene) < 0))
                {
                    return detectedScene;
                }
            }
            return null;
        }

    /// <summary>
    /// An active ConnectionManager decides authority; without one, being the Netcode server counts
    /// as authority.
    /// </summary>
    private static bool HasNetworkAuthority()
        {
            if (ConnectionManager.Active != null)
                return ConnectionManager.Active.IsAuthority;
            NetworkManager manager = NetworkManager.Singleton;
            return manager != null && manager.IsServer;
        }

        /// <summary>
        /// Lookup order: Gameplay goes to the registry's first stage, then registry stage entries,
        /// then the fixed overrides, then the enum name. Example: with no registry entry,
        /// Maintenance resolves to "IntermissionSandbox".
        /// </summary>
        public static string GetSceneName(SceneId sceneId)
        {
            var registry = StageDefinitionRegistry.LoadDefault();
            if (sceneId == SceneId.Gameplay && registry.TryGetFirstStage(out var firstStage))
                return firstStage.SceneName;
            if (registry.TryGetStage(sceneId, out var stageDefinition))
                return stageDefinition.SceneName;

            return BaseSceneNameOverrides.TryGetValue(sceneId, out string sceneName) ? sceneName : sceneId.ToString();
        }

        /// <summary>
        /// Reverse of GetSceneName with the same lookup order; registry and override names match
        /// case-insensitively. The enum fallback is case-sensitive, and IsDefined rejects numeric
        /// strings that parse to undefined values.
        /// </summary>
        public static bool TryParseSceneId(string sceneName, out SceneId sceneId)
        {
            var registry = StageDefinitionRegistry.LoadDefault();
            if (registry.TryGetFirstStage(out var firstStage)
                && string.Equals(firstStage.SceneName, sceneName, StringComparison.OrdinalIgnoreCase))
            {
                sceneId = SceneId.Gameplay;
                return true;
            }

            if (registry.TryGetStageBySceneName(sceneName, out var stageDefinition))
            {
                sceneId = stageDefinition.SceneId;
                return true;
            }

            foreach (KeyValuePair<SceneId, string> sceneNameOverride in BaseSceneNameOverrides)
            {
                if (string.Equals(sceneNameOverride.Value, sceneName, StringComparison.OrdinalIgnoreCase))
                {
                    sceneId = sceneNameOverride.Key;
                    return true;
                }
            }

            return Enum.TryParse(sceneName, out sceneId) && Enum.IsDefined(typeof(SceneId), sceneId);
        }

        /// <summary>
        /// Scenes that exist outside a networked session; they are loaded and unloaded locally,
        /// never through Netcode.
        /// </summary>
        private static readonly SceneId[] PreSessionScenes =
        {
            SceneId.MainMenu
        };
        /// <summary>
        /// Scene names used when the stage registry has no entry for the id, checked before falling
        /// back to the enum name.
        /// </summary>
        private static readonly Dictionary<SceneId, string> BaseSceneNameOverrides = new()
        {
            { SceneId.Maintenance, "IntermissionSandbox" },
            { SceneId.Challenge, "Challenge" }
        };
    }
}
