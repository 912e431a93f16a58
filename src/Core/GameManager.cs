/*
 * Bootstrap singleton that survives scene loads, initializes the shared services one after
 * another, then picks the first scene and drives the run state machine. InitializeAll steps nested
 * coroutines itself, so an exception becomes InitializationError; RuntimeReady and
 * OnBootstrapReady follow only after every step succeeds. RequestState, the maintenance methods
 * and the scene-flow callbacks share awaitingMaintenanceReady, maintenanceDepartureFrom,
 * maintenanceRetriesStage and CurrentStageIndex. Entering Maintenance raises the waiting flag,
 * departure records the index it left from, and the load-completed or load-failed callback then
 * commits or rolls back that departure. Run and economy changes are made only where
 * NetworkAuthority reports authority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallaDex.Boss;
using CallaDex.Cart;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.QA.Contracts;
using CallaDex.QA.Runtime;
using CallaDex.Stage;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace CallaDex.Core
{
    /// <summary>
    /// Creates the common services, then moves the scene flow into the main menu.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [SerializeField] private SceneFlowManager sceneFlowManager;
        /// <summary>
        /// Lets scenes whose data still uses the field name networkManager keep filling this
        /// reference.
        /// </summary>
        [FormerlySerializedAs("networkManager")]
        [SerializeField] private ConnectionManager connectionManager;
        [SerializeField] private PlayerSessionManager playerSessionManager;
        [SerializeField] private UpgradePointWallet upgradePointWallet;
        [SerializeField] private CartUpgradeManager cartUpgradeManager;
        [SerializeField] private CartRoster cartRoster;
        [SerializeField] private JobManager jobManager;
        [SerializeField] private InputManager inputManager;
        [SerializeField] private AudioManager audioManager;
        [SerializeField] private UIManager uiManager;
        /// <summary>
        /// Optional here; GetActiveStages loads the default registry on first use when this is
        /// unassigned.
        /// </summary>
        [SerializeField] private StageDefinitionRegistry stageDefinitionRegistry;

        /// <summary>
        /// EnsureCurrentRunInitialized resets run state only when TryBegin returns true for the
        /// authority and the current run id.
        /// </summary>
        readonly RuntimeRunBoundary runBoundary = new RuntimeRunBoundary();
        /// <summary>
        /// Set on the first InitializeAll pass so a second call exits at once.
        /// </summary>
        bool initializationStarted;
        /// <summary>
        /// Kept so GuardInitialization can stop the initialization coroutine when its wait policy
        /// expires.
        /// </summary>
        Coroutine initializationRoutine;

        public static GameManager Instance { get; private set; }
        public GameStateType CurrentState { get; private set; }
        public event Action<GameStateType> OnStateChanged;
        public event Action OnBootstrapReady;
        public bool RuntimeReady { get; private set; }
        public string InitializationError { get; private set; }

        public event Action<StageContext> OnEnteringMaintenance;
        /// <summary>
        /// True from the moment a Maintenance load is requested until a departure is made or the
        /// flag is rolled back. It blocks a second EnterMaintenance and gates TryDepartMaintenance.
        /// </summary>
        bool awaitingMaintenanceReady;
        /// <summary>
        /// Limits the demo bread top-up to one per run; InitializeNewRunState clears it.
        /// </summary>
        bool demoMaintenanceBreadGranted;
        /// <summary>
        /// Set when a failed attempt returns to Maintenance. The next departure then reloads the
        /// same stage index instead of advancing.
        /// </summary>
        bool maintenanceRetriesStage;
        public bool MaintenanceRetriesStage => maintenanceRetriesStage;

        public bool AwaitingMaintenanceDeparture => awaitingMaintenanceReady;
        /// <summary>
        /// Also true after a departure has fired but before its destination finishes loading, while
        /// maintenanceDepartureFrom still holds the old index.
        /// </summary>
        public bool IsMaintenancePhase => awaitingMaintenanceReady || maintenanceDepartureFrom >= 0;

        /// <summary>Exposes the scene loading API to common services and UI.</summary>
        public SceneFlowManager SceneFlow => sceneFlowManager;
        /// <summary>Exposes the Netcode/Relay connection scope.</summary>
        public ConnectionManager Connection => connectionManager;
        /// <summary>Exposes the cross-scene player registry.</summary>
        public PlayerSessionManager PlayerSession => playerSessionManager;
        /// <summary>Exposes the common job definition service.</summary>
        public JobManager Job => jobManager;
        /// <summary>Exposes the common input service.</summary>
        public InputManager Input => inputManager;
        /// <summary>Exposes the common audio service.</summary>
        public AudioManager Audio => audioManager;
        /// <summary>Exposes the common UI service.</summary>
        public UIManager UI => uiManager;
        /// <summary>Exposes the cross-scene upgrade point wallet so in-round Bread pickups can pay into it.</summary>
        public UpgradePointWallet UpgradePoints => upgradePointWallet;
        /// <summary>Exposes the player-cart team purchase manager used during delivery and maintenance.</summary>
        public CartUpgradeManager CartUpgrades => cartUpgradeManager;
        /// <summary>Which carts the crew owns.</summary>
        public CartRoster CartRoster => cartRoster;

        /// <summary>
        /// Set by RegisterStageContext; only UnregisterStageContext with the same context clears
        /// it.
        /// </summary>
        public StageContext ActiveStage { get; private set; }

        /// <summary>A notice the main menu shows once.</summary>
        public string PendingMenuNotice { get; set; }

        /// <summary>
        /// Reading also clears the notice, so a second call returns null until PendingMenuNotice is
        /// set again.
        /// </summary>
        public string TakePendingMenuNotice()
        {
            string notice = PendingMenuNotice;
            PendingMenuNotice = null;
            return notice;
        }

        void Awake()
        {
            // DontDestroyOnLoad must apply to a root GameObject.
            if (Instance != null && Instance != this)
            {
                // Only the first instance survives. A later copy destroys its whole GameObject and
                // returns before it can claim Instance.
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(transform.root.gameObject);
        }

        void Start()
        {
            // A duplicate whose deferred Destroy has not happened yet may still reach Start; this
            // keeps it from starting a second initialization.
            if (Instance != this) return;
            initializationRoutine = StartCoroutine(InitializeAll());
            // The timeout guard runs only in QA launches with an active composition, because its
            // limit comes from those settings.
            if (RuntimeLaunch.IsQa && RuntimeComposition.Active != null)
                StartCoroutine(GuardInitialization());
        }

        IEnumerator GuardInitialization()
        {
            // realtimeSinceStartup is unaffected by Time.timeScale, so the timeout measures wall
            // time even while the game is paused.
            double started = Time.realtimeSinceStartupAsDouble;
            QaWaitPolicy policy = RuntimeComposition.Active.Settings.RuntimeReady;
            // The loop ends as soon as initialization either succeeds or records an error.
            while (!RuntimeReady && InitializationError == null)
            {
                if (policy.HasExpired(started, Time.realtimeSinceStartupAsDouble))
                {
                    InitializationError = "공통 런타임 초기화 대기 시간이 초과되었습니다. Play를 종료하고 설정을 확인해 주세요.";
                    // Stopping the routine leaves RuntimeReady false, so OnBootstrapReady never
                    // fires after a timeout.
                    if (initializationRoutine != null) StopCoroutine(initializationRoutine);
                    Debug.LogError(InitializationError, this);
                    yield break;
                }
                yield return null;
            }
        }

        void OnEnable()
        {
            if (sceneFlowManager != null)
            {
                // These handlers receive every scene load and failure, not only Maintenance ones;
                // each handler filters by its own state.
                sceneFlowManager.OnSceneLoadFailed += HandleMaintenanceLoadFailed;
                sceneFlowManager.OnSceneLoaded += HandleMaintenanceLoadCompleted;
                sceneFlowManager.OnSceneTransitionStarted += HandleSceneTransitionStarted;
            }
        }

        void OnDisable()
        {
            if (sceneFlowManager != null)
            {
                sceneFlowManager.OnSceneLoadFailed -= HandleMaintenanceLoadFailed;
                sceneFlowManager.OnSceneLoaded -= HandleMaintenanceLoadCompleted;
                sceneFlowManager.OnSceneTransitionStarted -= HandleSceneTransitionStarted;
            }
        }

        void HandleSceneTransitionStarted(SceneId sceneId)
        {
            // The player registry is cleared when the transition to the waiting room starts, not
            // when the load completes.
            if (sceneId == SceneId.WaitingRoom && playerSessionManager != null)
                playerSessionManager.ClearForWaitingRoom();
        }

        IEnumerator InitializeAll()
        {
            if (initializationStarted) yield break;
            initializationStarted = true;

            // Materializes the per-process instance.
            _ = RuntimeLaunch.Current;

            // These services are required. The wallet, cart upgrade manager and roster are
            // optional and only produce warnings in InitializeServices.
            if (sceneFlowManager == null || connectionManager == null || playerSessionManager == null
                || jobManager == null || inputManager == null || audioManager == null || uiManager == null)
            {
                InitializationError = "필수 공통 서비스 참조가 없습니다.";
                Debug.LogError($"{nameof(GameManager)}: {InitializationError}", this);
                yield break;
            }

            // C# cannot yield from a try block that has a catch, so nested enumerators are stepped
            // by hand on a stack. For example, InitializeServices yields
            // connectionManager.Initialize(); that enumerator is pushed and stepped until MoveNext
            // returns false, then popped, and the parent's next MoveNext moves on to
            // playerSessionManager.
            var steps = new Stack<IEnumerator>();
            steps.Push(InitializeServices());
            while (steps.Count != 0)
            {
                IEnumerator current = steps.Peek();
                bool hasNext = false;
                object yielded = null;
                try
                {
                    // MoveNext runs inside try, so an exception thrown at any nesting depth lands
                    // in the catch below.
                    hasNext = current.MoveNext();
                    if (hasNext) yielded = current.Current;
                }
                catch (Exception error)
                {
                    InitializationError = error.Message;
                    Debug.LogException(error, this);
                }
                // An error from this step, or one already recorded elsewhere, ends initialization
                // without publishing readiness.
                if (InitializationError != null) yield break;
                if (!hasNext)
                {
                    var exhausted = steps.Pop() as IDisposable;
                    exhausted?.Dispose();
                    continue;
                }
                // A yielded IEnumerator becomes the next step to drive. Anything else, such as
                // null or a YieldInstruction, goes to Unity to wait on.
                if (yielded is IEnumerator child) { steps.Push(child); continue; }
                yield return yielded;
            }

            // Readiness is published only after the whole stack has finished; a failing subscriber
            // stops view selection.
            if (!PublishRuntimeReady()) yield break;
            yield return SelectInitialView();
        }

        /// <summary>Publishes readiness once.</summary>
        bool PublishRuntimeReady()
        {
            // Returning false on a recorded error keeps readiness from being published after a
            // timeout or a failed step.
            if (InitializationError != null) return false;
            if (RuntimeReady) return true;

            // Set before the event fires so subscribers already see RuntimeReady as true.
            RuntimeReady = true;
            try
            {
                OnBootstrapReady?.Invoke();
                return true;
            }
            catch (Exception error)
            {
                // A throwing subscriber also stops later subscribers of the multicast event, so
                // readiness is withdrawn and turned into an initialization error.
                RuntimeReady = false;
                InitializationError = "공통 서비스 준비 알림 처리 실패: " + error.Message;
                Debug.LogException(error, this);
                return false;
            }
        }

        /// <summary>
        /// InitializeAll drives this sequence one step at a time, so each service's Initialize
        /// finishes before the next one begins.
        /// </summary>
        IEnumerator InitializeServices()
        {
            // 1) Connection scope.
            yield return connectionManager.Initialize();

            // 2) Player registry.
            yield return playerSessionManager.Initialize();

            // 3) Upgrade point wallet: gains a point from every in-round Bread pickup.
            if (upgradePointWallet != null)
                yield return upgradePointWallet.Initialize();
            else
                Debug.LogWarning($"{nameof(GameManager)}: 업그레이드 포인트 지갑이 연결되지 않아 포인트 수급과 소비가 동작하지 않는다.", this);

            // 3b) Cart upgrade manager.
            if (cartUpgradeManager != null)
                yield return cartUpgradeManager.Initialize();
            else
                Debug.LogWarning($"{nameof(GameManager)}: 수레 업그레이드 매니저가 연결되지 않아 업그레이드 구매와 효과 적용이 동작하지 않는다.", this);

            // 3c) Which carts the crew owns.
            if (cartRoster != null)
                yield return cartRoster.Initialize();
            else
                Debug.LogWarning($"{nameof(GameManager)}: 수레 명부가 연결되지 않아 씬에 놓인 기본 편성만 쓴다. 정비에서 산 수레가 다음 스테이지로 넘어가지 않는다.", this);

            // 4) Common job service.
            yield return jobManager.Initialize();

            // 5) Common input service.
            yield return inputManager.Initialize();

            // 6) Common audio service.
            yield return audioManager.Initialize();

            // 7) Common UI service.
            yield return uiManager.Initialize();
        }

        /// <summary>
        /// Shows the intro, then loads the main menu or the first-launch tutorial.
        /// </summary>
        IEnumerator SelectInitialView()
        {
            // QA launches skip the intro and scene loading: they enter MainMenu state, attach the
            // developer home and hide the loading overlay immediately.
            if (RuntimeLaunch.IsQa)
            {
                RequestState(GameStateType.MainMenu);
                DeveloperQaHome.Attach(this);
                SceneLoadingOverlay.Instance?.HideImmediate();
                yield break;
            }

            // Demo launches always go to the main menu; other launches let FirstLaunchTutorial
            // choose the first scene.
            SceneId initialScene = DemoStageSession.IsDemoLaunch
                ? SceneId.MainMenu
                : FirstLaunchTutorial.InitialScene;

            if (!DemoStageSession.IsDemoLaunch)
            {
                StartupIntroPlayer intro = StartupIntroPlayer.Create(transform);
                // The intro may be skipped only when the main menu follows, so a first launch
                // shows it in full; it is destroyed once it finishes.
                yield return intro.Play(allowSkip: initialScene == SceneId.MainMenu);
                Destroy(intro.gameObject);
            }

            // The state is switched before the scene load is requested.
            RequestState(GameStateType.MainMenu);
            LoadInitialScene(initialScene);
        }

        // --- First-launch tutorial provisioning -------------------------------
        // First launch shows the quick tutorial instead of going straight to the
        // main menu. The flag is recorded only once the tutorial actually loads,
        // so a failed load cannot permanently skip the player's first introduction.
        void LoadInitialScene(SceneId initialScene)
        {
            // Only a tutorial load is watched, because only that load records the first-launch
            // flag.
            if (initialScene == SceneId.Tutorial)
                WatchFirstLaunch();
            // If the load request is refused, the watchers are removed at once. Removing handlers
            // that were never added is a no-op for C# events.
            if (!sceneFlowManager.LoadScene(initialScene, showLoading: true)) UnwatchFirstLaunch();
        }

        void WatchFirstLaunch()
        {
            sceneFlowManager.OnSceneLoaded += HandleFirstLaunchSceneLoaded;
            sceneFlowManager.OnSceneLoadFailed += HandleFirstLaunchSceneLoadFailed;
        }

        void UnwatchFirstLaunch()
        {
            sceneFlowManager.OnSceneLoaded -= HandleFirstLaunchSceneLoaded;
            sceneFlowManager.OnSceneLoadFailed -= HandleFirstLaunchSceneLoadFailed;
        }

        void HandleFirstLaunchSceneLoaded(SceneId scene)
        {
            UnwatchFirstLaunch();
            // Any completed load ends the watch, but the flag is recorded only when the loaded
            // scene is the tutorial.
            if (scene == SceneId.Tutorial) FirstLaunchTutorial.RecordOpened();
        }

        void HandleFirstLaunchSceneLoadFailed(SceneId scene, string reason) => UnwatchFirstLaunch();
        // ---------------------------------------------------------------------

        /// <summary>Run/economy mutation is host-authoritative; a Client only reads the replicated result.</summary>
        static bool HasAuthority => NetworkAuthority.IsAuthority;

        /// <summary>
        /// Switches the top-level state. It resets or installs run state on entering Gameplay and
        /// ends the advertised run on leaving it.
        /// </summary>
        public void RequestState(GameStateType nextState)
        {
            // Evaluated before the same-state check, so requesting Gameplay while already in
            // Gameplay still resets state when a new authority run id is accepted.
            bool networkedRunInstalled = nextState == GameStateType.Gameplay
                && HasAuthority
                && EnsureCurrentRunInitialized();
            if (CurrentState == nextState) return;
            // Leaving Gameplay for any other state clears the campaign save session and all
            // maintenance flags.
            if (CurrentState == GameStateType.Gameplay && nextState != GameStateType.Gameplay)
            {
                // Leaving Gameplay ends the current expedition/challenge.
                CampaignSaveSession.Clear();
                maintenanceRetriesStage = false;
                awaitingMaintenanceReady = false;
                maintenanceDepartureFrom = -1;
            }
            if (nextState == GameStateType.Gameplay)
            {
                // Falls back to a local reset when no networked run was installed by this call. A
                // client always resets, and so does a host with no run context or run id 0. A host
                // whose run id was already begun keeps its state.
                if (!networkedRunInstalled
                    && (!HasAuthority || AdvanceLink.Current.Session.Context == null || AdvanceLink.Current.Session.Context.RunId == 0))
                    InitializeNewRunState();
            }
            else if (HasAuthority)
            {
                // Clear the advertised run when leaving Gameplay.
                AdvanceLink.Current.Authority?.EndRun();
            }

            // Assigned before the event so handlers that read CurrentState see the new value.
            CurrentState = nextState;
            OnStateChanged?.Invoke(nextState);
        }

        /// <summary>
        /// Returns true only with authority both globally and on the link, a non-null link
        /// authority, a nonzero run id, and runBoundary accepting that id. Only then is the run
        /// state reset.
        /// </summary>
        public bool EnsureCurrentRunInitialized()
        {
            IAdvanceLink link = AdvanceLink.Current;
            uint activeRunId = link.Session.Context?.RunId ?? 0;
            if (!HasAuthority || !link.IsAuthority || link.Authority == null
                || activeRunId == 0
                || !runBoundary.TryBegin(link.Authority, activeRunId)) return false;
            InitializeNewRunState();
            return true;
        }

        private void InitializeNewRunState()
        {
            // Stage indices are 1-based: 1 is the first entry of GetActiveStages.
            CurrentStageIndex = 1;
            awaitingMaintenanceReady = false;
            demoMaintenanceBreadGranted = false;
            maintenanceRetriesStage = false;
            maintenanceDepartureFrom = -1;
            // Run statistics reset on every peer, but the shared economy resets only on the
            // authority.
            RunStatsTracker.Instance?.ResetRun();
            if (HasAuthority)
                ResetRunEconomy();
        }

        void ResetRunEconomy()
        {
            // Static services and per-run rewards are reset together with the optional wallet,
            // upgrade and roster components.
            TeamUpgradeService.ResetRun();
            SprintChargeService.ResetRun();
            if (upgradePointWallet != null) upgradePointWallet.ResetRun();
            if (cartUpgradeManager != null) cartUpgradeManager.ResetRun();
            if (cartRoster != null) cartRoster.ResetRun();
            MammothRunRewards.ResetCurrentRun();
        }

        public void RegisterStageContext(StageContext context)
        {
            // The previous context is unbound from the UI before the new one is bound;
            // re-registering the same context skips the unbind.
            if (ActiveStage != null && ActiveStage != context) uiManager?.UnbindStageContext(ActiveStage);
            ActiveStage = context;
            var stages = GetActiveStages();
            // The Endless scene takes its index from the run segment, or 1 when there is no run. A
            // stage definition with a matching scene name still overrides it in the loop below.
            // For example, with stages A, B, C and a context in scene B, the index becomes 2.
            if (context.gameObject.scene.name == "Endless")
                CurrentStageIndex = (int)(AdvanceLink.Session.Run?.Segment ?? 1u);
            for (int index = 0; index < stages.Count; index++)
                if (stages[index].SceneName == context.gameObject.scene.name)
                    CurrentStageIndex = index + 1;
            context.BindPersistentServices(playerSessionManager, upgradePointWallet, cartUpgradeManager);
            uiManager?.BindStageContext(context);
        }

        public void UnregisterStageContext(StageContext context)
        {
            // An unregister for a context that is no longer active is ignored, so a stale stage
            // cannot clear the current one.
            if (ActiveStage != context) return;
            uiManager?.UnbindStageContext(context);
            ActiveStage = null;
        }

        public void FinishEndlessFailure()
        {
            // A challenge run ends at the same Result destination as Endless.
            bool challengeRun = AdvanceLink.Session.IsChallengeRun;
            // Only the authority acts, and only for Endless or challenge runs; campaign stages end
            // through EnterMaintenance.
            if (!HasAuthority || (!EndlessFlatMap.Active && !challengeRun)) return;
            awaitingMaintenanceReady = false;
            maintenanceDepartureFrom = -1;
            EndlessMapPreloader.Clear();
            if (challengeRun)
                RunStatsTracker.Instance?.SetChallengeForwardDistance(
                    FindAnyObjectByType<ChallengeScoreHost>()?.BestForwardCm ?? 0);
            RunStatsTracker.Instance?.CompleteRun();
            // The state changes to Result before the scene load is requested.
            RequestState(GameStateType.Result);
            sceneFlowManager.LoadScene(SceneId.Result, showLoading: true);
        }

        public void EnterMaintenance()
        {
            if (!HasAuthority) return;
            // Every living team cart has just crossed its finish line. Revoke
            // the Tribute's movement buff so Maintenance itself is ordinary.
            AdvanceLink.Current.Authority?.ClearTributeMovementBuff();
            var stages = GetActiveStages();
            // Leaving the last campaign stage goes to Result instead of Maintenance; Endless and
            // demo runs always go to Maintenance. With 3 stages and index 3, the run completes.
            if (!EndlessFlatMap.Active && CurrentStageIndex >= stages.Count && !DemoStageSession.IsDemoLaunch)
            {
                RunStatsTracker.Instance?.CompleteRun();
                RequestState(GameStateType.Result);
                sceneFlowManager.LoadScene(SceneId.Result, showLoading: true);
                return;
            }

            // Delivery can be reported more than once during a transition.
            if (awaitingMaintenanceReady) return;

            // Standalone demo play has no real wallet/economy loop. Grant one
            // generous refund only when the demo actually reaches its first
            // Maintenance, so every run can try every bounded cart and upgrade
            // path without minting unlimited bread on every state refresh.
            if (DemoStageSession.IsDemoLaunch
                && !demoMaintenanceBreadGranted
                && upgradePointWallet != null)
            {
                // Tops the balance up to 100. A balance of 30 gains 70; a balance of 120 gains 0
                // because of the Max.
                upgradePointWallet.AwardTreasure(Mathf.Max(0, 100 - upgradePointWallet.Balance));
                demoMaintenanceBreadGranted = true;
            }

            // If the scene flow refuses the load, the waiting flag drops so a later delivery
            // report can try again.
            if (!LoadMaintenance()) awaitingMaintenanceReady = false;
        }

        /// <summary>Returns a failed repeatable-boss attempt to the player's already-bought cart stockpile.</summary>
        public bool ReturnToMaintenanceAfterFailure()
        {
            // A retry needs authority, the Gameplay state, no pending Maintenance, no transition
            // in progress, a campaign run that is not Endless or challenge, and an active stage in
            // the Failed state.
            if (!HasAuthority || CurrentState != GameStateType.Gameplay || awaitingMaintenanceReady
                || sceneFlowManager == null || sceneFlowManager.IsTransitioning || EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun
                || ActiveStage?.Stage == null || ActiveStage.Stage.CurrentState != StageStateType.Failed) return false;
            // An ended run's tribute grants no speed either (see EnterMaintenance).
            AdvanceLink.Current.Authority?.ClearTributeMovementBuff();
            // Set before the load so that a later departure reloads the same index and a failed
            // Maintenance load clears it.
            maintenanceRetriesStage = true;
            // The wallet is restored before the load; ForgetLoadingEntry runs only once the load
            // request is accepted.
            upgradePointWallet?.RestoreAttemptEntry();
            if (LoadMaintenance()) { upgradePointWallet?.ForgetLoadingEntry(); return true; }
            // A refused load rolls both flags back so the failed stage stays in Gameplay.
            maintenanceRetriesStage = false; awaitingMaintenanceReady = false; return false;
        }

        private bool LoadMaintenance()
        {
            // Raised before the event and the load, so delivery reports arriving during the
            // transition are rejected by EnterMaintenance.
            awaitingMaintenanceReady = true;
            OnEnteringMaintenance?.Invoke(ActiveStage);
            MaintenanceCleanup.Prepare(playerSessionManager,
                ActiveStage != null ? ActiveStage.gameObject.scene : default);
            // The result only says whether the scene flow accepted the request; completion and
            // failure arrive through the scene-flow callbacks.
            return sceneFlowManager.LoadScene(SceneId.Maintenance, showLoading: true);
        }

        public bool RestoreFromSave(CampaignSaveData data) => RestoreFromSave(data, out _);

        /// <summary>Applies the host's campaign stage on a client.</summary>
        internal void ApplyCampaignStageFromHost(int stageIndex)
        {
            // The authority keeps its own index, so only clients apply the host's value.
            if (!HasAuthority) CurrentStageIndex = stageIndex;
        }

        public bool RestoreFromSave(CampaignSaveData data, out SceneId destination)
        {
            // destination is always Maintenance, whether or not the restore succeeds.
            destination = SceneId.Maintenance;
            if (!HasAuthority || data == null || CurrentState != GameStateType.Gameplay
                || sceneFlowManager == null || EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun || DemoStageSession.IsDemoLaunch)
                return false;

            maintenanceRetriesStage = false;
            // The cleared stage becomes the current index, so the next normal departure advances
            // to the stage after it.
            CurrentStageIndex = data.clearedStage;
            upgradePointWallet.RestoreBalance(data.acorns);
            // These are committed ownership/rank, not a purchase transaction:
            // no acorn spend, PendingUpgradePurchase, queue, or global delta.
            foreach (int cart in data.purchasedCarts)
                if (!cartRoster.Contains((CartKind)cart))
                    cartRoster.RestorePurchasedCart((CartKind)cart);
            cartRoster.CommitDeparture();
            // A dictionary keyed by id means that when an id appears more than once, its last
            // level wins.
            var upgrades = new Dictionary<CartUpgradeId, int>();
            foreach (CampaignSaveUpgrade upgrade in data.cartUpgrades)
                upgrades[(CartUpgradeId)upgrade.id] = upgrade.level;
            cartUpgradeManager.RestoreCommittedLevels(upgrades);
            // Cleared so that the Maintenance load completion is not treated as a departure.
            maintenanceDepartureFrom = -1;
            return LoadMaintenance();
        }

        public bool TryDepartMaintenance()
        {
            if (!HasAuthority || !awaitingMaintenanceReady || sceneFlowManager == null
                || sceneFlowManager.IsTransitioning || playerSessionManager == null
                || !playerSessionManager.AllPlayersReady())
                return false;

            // Maintenance also contains explicit cart zones. A Play press alone
            // cannot begin the next campaign segment.
            bool zoneReady = false;
            // One active zone whose departure conditions are met is enough.
            foreach (var zone in UnityEngine.Object.FindObjectsByType<MaintenanceContext>(
                FindObjectsSortMode.None))
            {
                if (zone.isActiveAndEnabled && zone.DepartureConditionsMet)
                { zoneReady = true; break; }
            }
            if (!zoneReady) return false;

            IReadOnlyList<StageDefinition> stages = GetActiveStages();
            bool realTrackCompleted = false;
            // A demo departure goes to Result instead of a next stage. The index is recorded first
            // so a failed load can be rolled back.
            if (DemoStageSession.IsDemoLaunch
                && !maintenanceRetriesStage && !realTrackCompleted)
            {
                // Demo mode may be entered directly as well as from the map.
                maintenanceDepartureFrom = CurrentStageIndex;
                awaitingMaintenanceReady = false;
                if (!sceneFlowManager.LoadScene(SceneId.Result, showLoading: true))
                {
                    RestoreMaintenanceDeparture();
                    return false;
                }
                // Run completion and the Result state are applied only after the load request is
                // accepted.
                RunStatsTracker.Instance?.CompleteRun();
                RequestState(GameStateType.Result);
                return true;
            }

            // A normal campaign departure from the last stage is refused. With 3 stages and index
            // 3, nothing loads.
            if (!EndlessFlatMap.Active && !maintenanceRetriesStage && !realTrackCompleted
                && CurrentStageIndex >= stages.Count) return false;

            // The pre-departure index is kept so RestoreMaintenanceDeparture can undo the
            // increment if the load fails.
            maintenanceDepartureFrom = CurrentStageIndex;
            awaitingMaintenanceReady = false;
            // A retry keeps the cleared stage index; the next real track follows.
            if (!maintenanceRetriesStage && !realTrackCompleted)
                CurrentStageIndex++;
            if (EndlessFlatMap.Active)
            {
                try
                {
                    // Endless prepares the map for the new index before loading. An exception ends
                    // the run through ReportEndlessPreparationFailure.
                    AdvanceLink.Current.Authority?.PrepareFlatMap((uint)CurrentStageIndex, playerSessionManager.Players.Count);
                }
                catch (Exception error)
                {
                    ReportEndlessPreparationFailure(error);
                    return false;
                }
            }
            SceneId nextScene = EndlessFlatMap.Active
                ? SceneId.Endless : stages[CurrentStageIndex - 1].SceneId;
            if (!sceneFlowManager.LoadScene(nextScene, showLoading: true))
            {
                RestoreMaintenanceDeparture();
                return false;
            }

            // The same host-authored handoff that opens every real stage,
            // endless and the practice challenge scene also spends the
            // Maintenance money.
            TeamUpgradeService.CommitDeparture();

            // The network-owned run clock must exclude Maintenance and start
            // only after the destination Stage has loaded.
            ConnectionManager connection = ConnectionManager.Active;
            // The run clock starts only after the destination load has been accepted.
            if (connection != null) connection.MarkGameStarted();
            return true;
        }

        void HandleMaintenanceLoadFailed(SceneId scene, string reason)
        {
            // In Endless or challenge runs, any failed load ends the run at Result.
            if (EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun) { FinishEndlessFailure(); return; }
            // A failed Maintenance load with no departure pending, or one made for a retry, only
            // clears the flags. Any other failure is treated as a failed departure and rolled
            // back.
            if (scene == SceneId.Maintenance && (maintenanceRetriesStage || maintenanceDepartureFrom < 0))
            { maintenanceRetriesStage = false; awaitingMaintenanceReady = false; return; }
            RestoreMaintenanceDeparture();
        }

        void HandleMaintenanceLoadCompleted(SceneId scene)
        {
            // Deliberately keyed only on maintenanceDepartureFrom (departure actually
            // fired), never on demo/retry state.
            if (maintenanceDepartureFrom >= 0 && scene != SceneId.Maintenance)
            {
                // A non-Maintenance scene finishing while a departure is pending commits the
                // roster and pending upgrades, then saves the stage as cleared.
                cartRoster?.CommitDeparture();
                cartUpgradeManager?.CommitPending();
                // Maintenance later overwrites this provisional arrival with the
                // exact destination.
                CampaignSaveSession.Write(CampaignSaveSession.Snapshot(this, stageCleared: true));
            }
            // Cleared after every completed load, which marks the departure as settled.
            maintenanceDepartureFrom = -1;

            if (scene != SceneId.Maintenance) maintenanceRetriesStage = false;
            if (scene == SceneId.Maintenance)
                CampaignSaveSession.Write(CampaignSaveSession.Snapshot(this, stageCleared: false));
            if (scene == SceneId.Maintenance && HasAuthority && EndlessFlatMap.Active)
            {
                try
                {
                    // The next segment has not advanced yet; generate it while
                    // the player shops so decoration costs no gameplay dead frame.
                    AdvanceLink.Current.Authority?.PrepareNextFlatMap((uint)(CurrentStageIndex + 1), playerSessionManager.Players.Count);
                }
                catch (Exception error)
                {
                    ReportEndlessPreparationFailure(error);
                }
            }
        }

        void ReportEndlessPreparationFailure(Exception error)
        {
            Debug.LogWarning($"[Endless] Map preparation failed: {error.Message}");
            // Records the generation failure on the journey, then ends the run at Result.
            AdvanceLink.Session.Journey.GenerationFailed();
            FinishEndlessFailure();
        }

        void RestoreMaintenanceDeparture()
        {
            // Endless and challenge runs cannot return to Maintenance, so a rollback ends the run
            // instead.
            if (EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun) { FinishEndlessFailure(); return; }
            if (maintenanceDepartureFrom < 0) return;
            // For example, a departure from 2 raised the index to 3; after a refused or failed
            // load the index returns to 2 and the waiting flag is raised so departure can be tried
            // again.
            CurrentStageIndex = maintenanceDepartureFrom;
            maintenanceDepartureFrom = -1;
            awaitingMaintenanceReady = true;
        }

        IReadOnlyList<StageDefinition> GetActiveStages()
        {
            // The default registry is loaded once and cached in the field.
            if (stageDefinitionRegistry == null)
                stageDefinitionRegistry = StageDefinitionRegistry.LoadDefault();

            if (!DemoStageSession.IsDemoLaunch)
                return stageDefinitionRegistry.ActiveStages;

            // A demo uses a one-entry list built from the registry's Demo stage, so its stage
            // count is 1.
            return new[] { stageDefinitionRegistry.Demo };
        }

        /// <summary>
        /// 1-based. It is written by the run reset, stage registration, departure and its rollback,
        /// save restore and the host sync on clients.
        /// </summary>
        public int CurrentStageIndex { get; private set; } = 1;
        /// <summary>
        /// -1 means no departure is pending; otherwise it holds the index the departure left from.
        /// </summary>
        int maintenanceDepartureFrom = -1;
    }
}
