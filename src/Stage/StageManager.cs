/*
 * Runs one stage's life cycle through Prepare, InProgress, Clear and Failed. Only the network
 * authority decides transitions; clients mirror the state replicated through StageReplication and
 * accept it in SetState only through HandleStateReplicated. When every player is ready, the
 * authority resets the world for a new attempt and starts a countdown, and Update polls for its
 * end before BeginRun enters InProgress. King arrival becomes Clear and then maintenance, and
 * overturn risk executes every player and becomes Failed. countdownEndTime and CurrentState are
 * the shared state, and the authority republishes both whenever they change so clients stay in
 * step.
 */
using System;
using CallaDex.Cart;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.QA.Runtime;
using CallaDex.Resource;
using CallaDex.Boss;
using CallaDex.UI;
using UnityEngine;
using Unity.Netcode;

namespace CallaDex.Stage
{
    public class StageManager : MonoBehaviour
    {
        [SerializeField] private KingManager kingManager;
        [SerializeField] private RoadManager roadManager;
        [SerializeField] private BridgeManager bridgeManager;
        [SerializeField] private RevivalCartManager revivalCartManager;
        [SerializeField] private PlayerSessionManager playerSessionManager;
        [Tooltip("전원이 준비되면 스테이지를 자동으로 시작한다.\n"
                 + "끄면 Prepare 에 머문다 — 마차가 서 있고 왕의 기분도 깎이지 않는다. "
                 + "두 가지 모두 InProgress 에만 걸려 있기 때문이다(KingCarriageMover.IsParading, SetDecaying).\n"
                 + "튜토리얼처럼 행차 압박 없이 조작만 익히게 하는 구간에서 끈다. "
                 + "이때 스테이지를 출발시키는 책임은 그 구간을 진행하는 쪽(TutorialDirector)이 가진다.")]
        [SerializeField] private bool autoStartWhenReady = true;
        [Tooltip("스테이지를 다시 시작할 때 시작 도구를 원래 자리에 되돌린다 (S15P21A603-449).\n"
                 + "비우면 도구가 지난 판 상태로 남는다 — 주운 도구는 파괴되므로 되살릴 다른 수단이 없다.")]
        [SerializeField] private StartingToolRespawner startingTools;
        /// <summary>
        /// Zero makes BeginCountdown skip the wait and enter InProgress at once.
        /// </summary>
        [SerializeField, Min(0f)] private float startCountdownSeconds = 10f;

        private UpgradePointWallet upgradePoints;
        private CartUpgradeManager cartUpgrades;
        public StageStateType CurrentState { get; private set; }

        public event Action<StageStateType> OnStageStateChanged;

        /// <summary>
        /// True only while HandleStateReplicated runs, which is the one way a non-authority
        /// SetState call is not dropped.
        /// </summary>
        private bool applyingReplicatedState;

        /// <summary>
        /// The stored and published countdown end uses the replicated server clock when replication
        /// exists, and local simulation time otherwise.
        /// </summary>
        private double CurrentNow => CallaDex.Network.StageReplication.Current?.ServerNow ?? CallaDex.Core.SimulationTime.timeAsDouble;
        private IStageNetworkState boundNetworkState;
        /// <summary>
        /// Zero means no countdown is running; otherwise it is an absolute end time on CurrentNow's
        /// clock, e.g. now 100 with 10 seconds gives 110.
        /// </summary>
        private double countdownEndTime;
        /// <summary>
        /// Set by PrepareQaAttempt; while the token is set and the recorded run and attempt ids
        /// still match the session, ResetForNewAttempt skips so a prepared QA attempt is not reset
        /// twice. PrepareForRetry clears it.
        /// </summary>
        private Guid qaPreparationToken;
        private uint qaPreparedRun;
        private uint qaPreparedAttempt;

        /// <summary>
        /// Clamped to at least 1 on both paths, e.g. a stage index of 0 yields segment 1, and it
        /// falls back to 1 when there is no GameManager.
        /// </summary>
        private static uint CurrentSegment =>
            EndlessFlatMap.Active
                ? Math.Max(1u, AdvanceLink.Session.Run.Segment)
                : GameManager.Instance != null ? (uint)Mathf.Max(1, GameManager.Instance.CurrentStageIndex) : 1u;

        public float StartCountdownSeconds => startCountdownSeconds;
        /// <summary>
        /// The authority derives the value from its own end time, e.g. end 110 and now 103.5 gives
        /// 6.5, clamped at 0. Clients read the replicated value instead.
        /// </summary>
        public float CountdownRemaining =>
            HasAuthority
                ? (countdownEndTime > 0d ? Mathf.Max(0f, (float)(countdownEndTime - CurrentNow)) : 0f)
                : (CallaDex.Network.StageReplication.Current?.CountdownRemaining ?? 0f);

        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private void OnDestroy() => SceneObjects<StageManager>.Unregister(this);

        private void Awake()
        {
            // Makes this instance findable through SceneObjects until OnDestroy unregisters it.
            SceneObjects<StageManager>.Register(this);
            StageSoundRig.Ensure(this, kingManager, roadManager);
        }

        private void OnEnable()
        {
            // The fallback takes the first manager found in this object's own scene, so a manager
            // loaded in another scene is never picked.
            if (revivalCartManager == null)
            {
                foreach (var found in FindObjectsByType<RevivalCartManager>(FindObjectsSortMode.None))
                    if (found.gameObject.scene == gameObject.scene) { revivalCartManager = found; break; }
            }
            // The game-over and execution views are added only in play mode and only with
            // graphics, not in batch mode.
            if (Application.isPlaying && !Application.isBatchMode)
            {
                var gameOverView = GetComponent<GameOverView>();
                if (gameOverView == null) gameOverView = gameObject.AddComponent<GameOverView>();
                gameOverView.BindStage(this);
                var executionView = GetComponent<PlayerExecutionView>();
                if (executionView == null) executionView = gameObject.AddComponent<PlayerExecutionView>();
                executionView.BindStage(this);
            }
            if (playerSessionManager != null)
            {
                // Removing the handler first keeps a repeated enable from subscribing it twice.
                playerSessionManager.OnPlayerReadyChanged -= HandlePlayerReadyChanged;
                playerSessionManager.OnPlayerReadyChanged += HandlePlayerReadyChanged;
            }
            if (kingManager != null)
            {
                kingManager.OnKingArrived += HandleKingArrived;
                kingManager.OnOverturnRisk += HandleOverturnRisk;
            }
            // Replication may not exist yet, so Update keeps retrying this bind.
            TryBindNetworkState();
        }

        private void OnDisable()
        {
            if (playerSessionManager != null) playerSessionManager.OnPlayerReadyChanged -= HandlePlayerReadyChanged;
            if (kingManager != null)
            {
                kingManager.OnKingArrived -= HandleKingArrived;
                kingManager.OnOverturnRisk -= HandleOverturnRisk;
            }
            if (boundNetworkState != null)
            {
                boundNetworkState.OnStageStateReplicated -= HandleStateReplicated;
                boundNetworkState = null;
            }
        }

        private void Update()
        {
            // While simulation time is paused the whole tick is skipped, including the bind retry
            // and the countdown check.
            if (!SimulationTime.Advancing) return;
            TryBindNetworkState();
            if (!HasAuthority) return;
            if (CurrentState != StageStateType.Prepare) return;
            // A running countdown only waits for its end; auto start is tried only when none is
            // running.
            if (countdownEndTime > 0d)
            {
                if (CurrentNow >= countdownEndTime) BeginRun();
                return;
            }
            TryAutoStart();
        }

        private void TryBindNetworkState()
        {
            // Binds once, and OnDisable clears the reference so a later enable binds again.
            if (boundNetworkState != null) return;
            var state = CallaDex.Network.StageReplication.Current;
            if (state == null) return;

            boundNetworkState = state;
            boundNetworkState.OnStageStateReplicated += HandleStateReplicated;
            // A client adopts the state already replicated instead of waiting for the next change,
            // while the authority pushes its own state and countdown end so late listeners start
            // in step.
            if (!HasAuthority) HandleStateReplicated(state.StageState);
            else boundNetworkState.PublishStageState((int)CurrentState);
            if (HasAuthority) boundNetworkState.PublishCountdownEnd(countdownEndTime);
        }

        private void HandleStateReplicated(int state)
        {
            // The authority ignores the echo of its own publishes.
            if (HasAuthority) return;
            applyingReplicatedState = true;
            SetState((StageStateType)state);
            applyingReplicatedState = false;
        }

        public void BindPlayerSession(PlayerSessionManager session)
        {
            if (playerSessionManager != null)
                playerSessionManager.OnPlayerReadyChanged -= HandlePlayerReadyChanged;

            playerSessionManager = session;
            if (playerSessionManager != null)
            {
                playerSessionManager.OnPlayerReadyChanged += HandlePlayerReadyChanged;
                // Re-checked at once because every player may already be ready when the session is
                // bound.
                TryAutoStart();
            }
        }

        private void HandlePlayerReadyChanged(PlayerInfo info)
        {
            TryAutoStart();
        }

        /// <summary>
        /// Does nothing during a scene transition, when auto start is off, on clients, or while the
        /// QA gate blocks starting.
        /// </summary>
        private void TryAutoStart()
        {
            if (QaGameplayGate.BlockStart(this)) return;
            if (!HasAuthority) return;
            if (!autoStartWhenReady) return;
            if (GameManager.Instance != null && GameManager.Instance.SceneFlow != null && GameManager.Instance.SceneFlow.IsTransitioning)
                return;
            if (playerSessionManager != null && playerSessionManager.AllPlayersReady())
                BeginCountdown();
        }

        private void BeginCountdown()
        {
            if (QaGameplayGate.BlockStart(this)) return;
            // The countdownEndTime check keeps repeated ready events from restarting a countdown
            // that is already running.
            if (!HasAuthority || CurrentState != StageStateType.Prepare || countdownEndTime > 0d) return;
            // The world is reset when the countdown begins, not when it ends, so players wait out
            // the countdown in the fresh attempt.
            ResetForNewAttempt();
            if (startCountdownSeconds <= 0f)
            {
                BeginRun();
                return;
            }
            countdownEndTime = CurrentNow + startCountdownSeconds;
            CallaDex.Network.StageReplication.Current?.PublishCountdownEnd(countdownEndTime);
        }

        public void BindUpgradePoints(UpgradePointWallet wallet)
        {
            upgradePoints = wallet;
        }

        public void BindRevivalCart(RevivalCartManager manager)
        {
            if (manager != null) revivalCartManager = manager;
        }

        public void BindUpgrades(CartUpgradeManager upgrades)
        {
            cartUpgrades = upgrades;
        }

        /// <summary>
        /// Applies a transition together with its side effects: settling pending work before Clear,
        /// resolving chests, publishing, king decay, revival reset and rewards.
        /// </summary>
        public void SetState(StageStateType nextState)
        {
            // Clients may change state only while a replicated value is being applied.
            if (!HasAuthority && !applyingReplicatedState) return;
            if (HasAuthority && nextState == StageStateType.InProgress && QaGameplayGate.BlockStart(this)) return;
            if (CurrentState == nextState) return;

            // Before a Clear, damage, defeats and deaths that are due up to now are settled. Any
            // of them may move the stage out of InProgress, so the state is rechecked after each
            // group and the Clear is dropped if it moved.
            if (HasAuthority && CurrentState == StageStateType.InProgress && nextState == StageStateType.Clear)
            {
                double now = AdvanceLink.Current.Authority?.Now ?? SimulationTime.timeAsDouble;
                // 이 경계를 넘어 넘긴 탄·공격은 결정대로 적용하고 소진해, 끝난 스테이지의 어떤 코드도 보지 못하게 한다.
                CombatAuthorityService.Current?.TickDamage(now);
                EnemySpawnService.Instance?.SettleDefeated(now);
                CombatDeathFlow.CompleteDue();
                if (CurrentState != StageStateType.InProgress) return;

                kingManager?.CompleteEnemyMood();
                if (CurrentState != StageStateType.InProgress) return;

                revivalCartManager?.CompleteDue();
                PardonService.CompleteDue();
                if (CurrentState != StageStateType.InProgress) return;
            }

            if (HasAuthority && (nextState == StageStateType.Clear || nextState == StageStateType.Failed))
            {
                // Chests resolve in a fixed order, earliest CompletesAt first with ties broken by
                // ChestId, so the outcome does not depend on the order the scene search returns
                // them.
                var chests = FindObjectsByType<LootChest>();
                Array.Sort(chests, (a, b) => a.CompletesAt == b.CompletesAt ? a.ChestId.CompareTo(b.ChestId) : a.CompletesAt.CompareTo(b.CompletesAt));
                foreach (var chest in chests) chest.ResolveStageEnd(SimulationTime.timeAsDouble);
            }

            // The state is set before the event, so listeners already read the new CurrentState.
            CurrentState = nextState;
            // Invoke with no delay defers the endless or challenge failure handling until after
            // this transition and its listeners finish.
            if (HasAuthority && nextState == StageStateType.Failed && (EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun)) Invoke(nameof(FinishEndlessFailure), 0f);
            OnStageStateChanged?.Invoke(nextState);

            // Leaving Prepare cancels any countdown on the authority and its replicas.
            if (nextState != StageStateType.Prepare)
            {
                countdownEndTime = 0d;
                if (HasAuthority) boundNetworkState?.PublishCountdownEnd(0d);
            }

            if (HasAuthority && boundNetworkState != null)
            {
                boundNetworkState.PublishStageState((int)nextState);
            }

            kingManager?.SetDecaying(nextState == StageStateType.InProgress);
            // Revival carts are reset on clients too when a stage ends either way.
            if (nextState == StageStateType.Failed || nextState == StageStateType.Clear)
                revivalCartManager?.ResetAll();

            // Rewards and upgrade commits happen only on the authority, which replicates their
            // results.
            if (!HasAuthority) return;

            if (nextState == StageStateType.Clear)
                upgradePoints?.AwardStageClear();
            if (nextState == StageStateType.InProgress)
                cartUpgrades?.CommitPending();
        }

        /// <summary>
        /// Starts at once from Prepare with a fresh attempt and no countdown.
        /// </summary>
        public void StartStage()
        {
            if (QaGameplayGate.BlockStart(this)) return;

            if (!HasAuthority)
                return;

            if (CurrentState != StageStateType.Prepare)
                return;

            ResetForNewAttempt();
            BeginRun();
        }

        /// <summary>
        /// Reached from an expired countdown or from StartStage; it clears the countdown first so
        /// Update stops polling, then enters InProgress.
        /// </summary>
        private void BeginRun()
        {
            if (QaGameplayGate.BlockStart(this)) return;
            if (!HasAuthority || CurrentState != StageStateType.Prepare) return;
            countdownEndTime = 0d;
            CallaDex.Network.StageReplication.Current?.PublishCountdownEnd(0d);
            SetState(StageStateType.InProgress);
        }

        /// <summary>
        /// Resets everything an attempt touched: session and players, held items, positions, road
        /// and bridge tiles, carts, the king, world objects and starting tools, then opens point
        /// and reward tracking for the new attempt.
        /// </summary>
        private void ResetForNewAttempt()
        {
            // In QA, an attempt already prepared for this run and attempt is left as it is.
            if (RuntimeLaunch.IsQa && qaPreparationToken != Guid.Empty && qaPreparedRun == AdvanceLink.Session.RunId &&
                qaPreparedAttempt == AdvanceLink.Session.AttemptId)
                return;
            // This runs first, and the run id read further down comes from the ledger after it, so
            // the wallets open against the attempt just begun.
            AdvanceLink.Current.Authority?.BeginAttempt(CurrentSegment);
            MammothRewardDrops.Clear();
            playerSessionManager?.ResetForNewAttempt();
            ClearPlayerHoldings();
            ResetPlayerPositions();
            roadManager?.ResetTiles();
            bridgeManager?.ResetTiles();
            revivalCartManager?.ResetForNewAttempt();
            kingManager?.ResetForNewAttempt();
            var world = WorldNetworkState.Instance;
            world?.ClearForNewAttempt();
            CallaDex.Network.CartNetworkState.Instance?.ClearCarts();
            ResetCartInventories();
            if (startingTools != null) startingTools.RespawnAll();

            // Without a networked world state, scene objects are reset directly instead.
            if (world == null) ResetSceneWorldObjects();

            // Zero when there is no advance authority.
            uint pointRunId = AdvanceLink.Current.Authority?.Ledger.ToRunState().Context?.RunId ?? 0;
            bool blocked = QaGameplayGate.Blocked();
            var pointWallet = upgradePoints != null ? upgradePoints : FindAnyObjectByType<UpgradePointWallet>();
            pointWallet?.BeginAttempt(pointRunId, CurrentSegment, blocked);
            MammothRunRewards.Current.BeginAttempt(pointRunId, CurrentSegment, blocked);
            // The startup road layout is laid last, after the tiles have been cleared.
            var startupLayout = FindAnyObjectByType<RoadStartupLayout>();
            if (startupLayout != null) startupLayout.Lay();
        }

        /// <summary>
        /// Returns false unless in QA, on the authority, with a non-empty token, in Prepare and
        /// with the gate blocked. A repeat call with the same token succeeds only while the run and
        /// attempt ids are unchanged, and a different token fails. The first call resets the
        /// attempt and succeeds only if both recorded ids are non-zero.
        /// </summary>
        public bool PrepareQaAttempt(Guid token)
        {
            if (!RuntimeLaunch.IsQa || !HasAuthority || token == Guid.Empty || CurrentState != StageStateType.Prepare || !QaGameplayGate.Blocked()) return false;
            if (qaPreparationToken != Guid.Empty)
                return qaPreparationToken == token && qaPreparedRun == AdvanceLink.Session.RunId &&
                       qaPreparedAttempt == AdvanceLink.Session.AttemptId;
            ResetForNewAttempt();
            qaPreparedRun = AdvanceLink.Session.RunId;
            qaPreparedAttempt = AdvanceLink.Session.AttemptId;
            qaPreparationToken = token;
            return qaPreparedRun != 0 && qaPreparedAttempt != 0;
        }

        private static void ResetSceneWorldObjects()
        {
            CallaDex.Network.WorldNetworkState.ResetSceneWorldObjects();
        }

        private static void ClearPlayerHoldings()
        {
            // Inactive objects are included, so disabled players lose their tools, loot and road
            // tiles as well.
            foreach (var gatherer in FindObjectsByType<ResourceGatherer>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (gatherer != null) gatherer.HeldTool = ToolType.None;

            foreach (var carry in FindObjectsByType<PlayerLootCarry>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                carry?.Clear();

            foreach (var tileCarry in FindObjectsByType<PlayerRoadTileCarry>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                tileCarry?.DropAll();
        }

        /// <summary>
        /// Moves only players whose NetworkObject is missing or not spawned; spawned ones are
        /// skipped. Spawn points are gathered lazily once, and if there are none the whole pass
        /// stops.
        /// </summary>
        private static void ResetPlayerPositions()
        {
            System.Collections.Generic.List<Transform> spawnPoints = null;
            foreach (var carry in FindObjectsByType<PlayerCarry>(FindObjectsSortMode.None))
            {
                if (carry == null) continue;

                var netObj = carry.GetComponent<NetworkObject>();
                if (netObj != null && netObj.IsSpawned) continue;

                if (spawnPoints == null) spawnPoints = CollectPlayerSpawnPoints();
                if (spawnPoints.Count == 0) return;
                // A seat with no matching marker is logged and left in place, while the other
                // players are still moved.
                if (carry.PlayerId < 0 || carry.PlayerId >= spawnPoints.Count)
                {
                    Debug.LogWarning(string.Format("{0}: 좌석 {1} 의 플레이어 스폰 표식이 없어 ", nameof(StageManager), carry.PlayerId) +
                                     string.Format("{0} 를 되돌리지 못한다. Player 표식은 {1} 개다.", carry.name, spawnPoints.Count), carry);
                    continue;
                }

                int slot = SoloPlayerSpawn.ResolveIndex(spawnPoints, carry.PlayerId);
                Transform spawn = spawnPoints[slot];
                PlayerSpawnPose.Apply(carry.transform, spawn.position, spawn.eulerAngles.y, true);
            }
        }

        /// <summary>
        /// Ordinal sorting by Label gives player markers a stable order no matter how the scene
        /// search returns them.
        /// </summary>
        private static System.Collections.Generic.List<Transform> CollectPlayerSpawnPoints()
        {
            var markers = new System.Collections.Generic.List<StageSpawnMarker>();
            foreach (var marker in FindObjectsByType<StageSpawnMarker>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (marker != null && marker.Kind == StageSpawnMarker.MarkerKind.Player) markers.Add(marker);

            markers.Sort((left, right) => string.CompareOrdinal(left.Label, right.Label));
            var result = new System.Collections.Generic.List<Transform>(markers.Count);
            foreach (var marker in markers) result.Add(marker.transform);
            return result;
        }

        private static void ResetCartInventories()
        {
            // Train carts are reset even when inactive, whereas functional carts are found only
            // when active.
            foreach (var cart in FindObjectsByType<TrainCart>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                cart?.ResetForNewAttempt();

            foreach (var cart in FindObjectsByType<FunctionalCart>(FindObjectsSortMode.None))
                cart?.ResetContents();
        }

        /// <summary>
        /// Allowed only for a failed normal stage. A client forwards the request without
        /// maintenance, while the authority returns to Prepare and starts again at once.
        /// </summary>
        public bool RetryCurrentStage()
        {
            if (EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun || CurrentState != StageStateType.Failed) return false;
            if (!HasAuthority) return CallaDex.Network.StageReplication.Current?.RequestRetryStage(false) ?? false;
            PrepareForRetry();
            StartStage();
            CallaDex.Network.RunStatsTracker.Instance?.RecordRetry();
            return true;
        }

        /// <summary>
        /// Dropping the QA token makes the next ResetForNewAttempt do a full reset.
        /// </summary>
        private void PrepareForRetry()
        {
            qaPreparationToken = Guid.Empty;
            countdownEndTime = 0d;
            CallaDex.Network.StageReplication.Current?.PublishCountdownEnd(0d);
            SetState(StageStateType.Prepare);
        }

        /// <summary>
        /// Goes back to maintenance instead of replaying directly. A client forwards the request,
        /// and the retry is recorded only when GameManager accepts the return.
        /// </summary>
        public bool RetryViaMaintenance()
        {
            if (RuntimeLaunch.IsQa && !QaGameplayGate.Accept(NetworkManager.Singleton, QaGameplayGate.Epoch(NetworkManager.Singleton), false)) return false;
            if (EndlessFlatMap.Active || AdvanceLink.Session.IsChallengeRun || CurrentState != StageStateType.Failed) return false;
            if (!HasAuthority) return CallaDex.Network.StageReplication.Current?.RequestRetryStage(true) ?? false;
            if (GameManager.Instance == null || !GameManager.Instance.ReturnToMaintenanceAfterFailure()) return false;
            CallaDex.Network.RunStatsTracker.Instance?.RecordRetry();
            return true;
        }


        private void FinishEndlessFailure()
        {
            GameManager.Instance?.FinishEndlessFailure();
        }

        public void NotifyStageFailed() => SetState(StageStateType.Failed);

        private void HandleKingArrived()
        {
            if (!HasAuthority) return;
            if (CurrentState != StageStateType.InProgress) return;
            SetState(StageStateType.Clear);
            // Maintenance is entered only if the Clear took effect, since settling inside SetState
            // can abort it.
            if (CurrentState != StageStateType.Clear) return;
            GameManager.Instance?.EnterMaintenance();
        }

        private void HandleOverturnRisk()
        {
            if (!HasAuthority) return;
            if (CurrentState != StageStateType.InProgress) return;

            // Every player is marked executed before the stage fails.
            if (playerSessionManager != null)
                foreach (var p in playerSessionManager.Players)
                    playerSessionManager.SetExecuted(p.PlayerId);

            SetState(StageStateType.Failed);
        }

    }
}
