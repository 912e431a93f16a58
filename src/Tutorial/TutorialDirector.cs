/*
 * Runs an ordered list of tutorial steps and turns player actions into progress on them. It
 * subscribes to scene sources (carts, chests, input, item and revival managers, team signals) and
 * to components under the local player, and it also polls movement, sprinting and the held tool
 * each frame. Everything funnels into Record, which credits the current step or pre-credits later
 * ones. A full step goes through Satisfy, then a short hold, then EnterStep, which skips steps
 * that are already complete. After the last step, a delayed finale advances the carriage until it
 * stops. Finish then drops every subscription and raises OnFinished.
 */
using System;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Tutorial
{
    /// <summary>
    /// 튜토리얼의 연출 지휘자다. 이동, 달리기, 줍기, 채집, 내려놓기, 도로·다리 설치, 헌납, 소생 같은 입력을
    /// 단계별로 기록하고, 단계 진행과 피날레(마차 행차)를 소유한다.
    ///
    /// 도구를 들었는지는 이벤트뿐 아니라 ResourceGatherer 의 HeldTool 을 매 프레임 읽어서도 본다.
    /// 로컬 플레이어는 주기적으로 다시 찾으므로 아바타가 바뀌어도 구독이 따라간다.
    /// </summary>
    [DisallowMultipleComponent]
    public class TutorialDirector : MonoBehaviour
    {
        /// <summary>단계가 바뀌면 띄운다.</summary>
        public event Action<TutorialStep> OnStepChanged;
        /// <summary>마지막 단계까지 소화했다. 마차는 아직 멈춰 있다.</summary>
        public event Action OnStepsCompleted;
        /// <summary>피날레까지 끝났다. 이제 건드리지 않는다.</summary>
        public event Action OnFinished;

        [Header("References")]
        [Tooltip("기분을 시작값으로 맞출 대상. 비우면 씬에서 찾는다.")]
        [SerializeField] private KingManager kingManager;
        [Tooltip("Prepare 로 남아 있는지 확인할 대상. 비우면 씬에서 찾는다.")]
        [SerializeField] private StageManager stageManager;
        [Tooltip("피날레에 직접 굴릴 마차. 비우면 씬에서 찾는다.")]
        [SerializeField] private KingCarriageMover carriageMover;
        [Tooltip("공물 줍기·헌납을 알려 줄 곳. 비우면 씬에서 찾는다.")]
        [SerializeField] private ItemManager itemManager;
        [Tooltip("소생 완료를 알려 줄 곳. 비우면 씬에서 찾는다.")]
        [SerializeField] private RevivalCartManager revivalCartManager;
        [Tooltip("쓰러진 채 등장할 봇. 소생 단계를 넣지 않으면 비워 둔다.")]
        [SerializeField] private TutorialBot bot;
        /// <summary>
        /// Used by Start only when no TutorialPromptView, active or not, exists in this scene. If
        /// this is also empty, a bare RectTransform object with the view added is created instead.
        /// </summary>
        [SerializeField] private TutorialPromptView objectivesPrefab;
        /// <summary>
        /// When on, Start appends scenario steps and adds a TutorialScenario. Triggers ordered
        /// after SendEmoji are then judged by that scenario, the finale ends without moving the
        /// carriage, and only the bot's revival counts.
        /// </summary>
        [SerializeField] private bool enableStoryScenarios;

        [Header("Rules")]
        [Tooltip("튜토리얼이 유지할 왕의 기분. 감소가 꺼져 있으므로 헌납으로 오른 뒤에도 그대로 남는다.\n"
               + "최대치(KingConfig.MaxMood)는 건드리지 않는다 — 최대치를 50 으로 내리면 헌납이 클램프에 걸려 오르지 않는다.")]
        [SerializeField, Min(0f)] private float startingMood = 50f;
        [Tooltip("로컬 플레이어를 다시 찾는 간격(초). 아바타 교체를 따라잡는 주기다.")]
        [SerializeField, Min(0.05f)] private float rebindInterval = 0.25f;

        [Header("Steps")]
        [Tooltip("위에서 아래 순서로 진행한다.")]
        [SerializeField] private TutorialStep[] steps = Array.Empty<TutorialStep>();

        [Header("Finale")]
        [Tooltip("마지막 단계가 끝나고 마차가 출발하기까지의 뜸.")]
        [SerializeField, Min(0f)] private float finaleDelaySeconds = 1.5f;
        [Tooltip("피날레 동안 띄울 문구.")]
        [TextArea(1, 3)]
        [SerializeField] private string finaleText = "왕의 행차가 시작됩니다. 지금까지 깐 길을 따라 나아갑니다.";
        [Tooltip("맺음 문구. 마차가 멈추면 이것으로 바뀐다.")]
        [TextArea(1, 3)]
        [SerializeField] private string finishedText = "튜토리얼을 마쳤습니다.";
        [Tooltip("건너뛰었을 때의 맺음 문구. 완주했을 때와 구별해 띄운다.")]
        [TextArea(1, 3)]
        [SerializeField] private string skippedText = "튜토리얼을 건너뛰었습니다.";

        public int CurrentStepIndex => index;
        /// <summary>
        /// Zero when the array is null, so loops over steps simply do nothing.
        /// </summary>
        public int StepCount => steps?.Length ?? 0;

        /// <summary>
        /// Keeps recordedProgress sized to the steps array it was made for. When the array
        /// reference changes, all recorded progress is reset to zero.
        /// </summary>
        private void EnsureRecords()
        {
            if (recordedSteps != steps || recordedProgress == null)
            {
                recordedSteps = steps;
                recordedProgress = new int[StepCount];
            }
        }

        /// <summary>
        /// Scans from the current step forward and credits at most one step per call. If a step
        /// does not want the trigger, or is already full, the scan moves on, so spare input can
        /// pre-credit a later step that EnterStep will skip once it is full. For example, current
        /// Gather Stone step at 2/3 plus a yield of 5 becomes min(3, 7) = 3 and is satisfied. The
        /// extra 4 is not carried into later steps.
        /// </summary>
        private void Record(TutorialTrigger trigger, int amount = 1,
                            ResourceType resource = ResourceType.Stone,
                            ToolType tool = ToolType.None)
        {
            // Input arriving while paused, after the steps end, or with a non-positive amount is
            // dropped rather than queued.
            if (presentationPaused || stepsDone || amount <= 0) return;
            EnsureRecords();
            for (var candidate = index; candidate < StepCount; candidate++)
            {
                var step = steps[candidate];
                var warningResolvesRisk = step != null
                    && step.Trigger == TutorialTrigger.ExecutionWarning
                    && (trigger == TutorialTrigger.OpenChest || trigger == TutorialTrigger.PickUpLoot);
                // A later scenario checkpoint bounds how far ahead input may count. The one
                // exception is an ExecutionWarning step, which chest openings and loot pickups may
                // still reach.
                if (candidate > index && step != null && step.IsScenarioCheckpoint && !warningResolvesRisk) break;
                // Max(1, RequiredCount) treats a count of zero or less as one, matching the same
                // clamp used everywhere progress is compared.
                if (step == null || !step.Wants(trigger) || recordedProgress[candidate] >= Mathf.Max(1, step.RequiredCount)) continue;
                if (trigger == TutorialTrigger.Gather && step.Resource != resource) continue;
                if (trigger == TutorialTrigger.PickUpTool && step.Tool != tool) continue;
                recordedProgress[candidate] = Mathf.Min(Mathf.Max(1, step.RequiredCount), recordedProgress[candidate] + amount);
                // A later step took the credit. The current step's progress stays untouched, and
                // the stored value is picked up when EnterStep reaches that step.
                if (candidate != index) break;
                progress = recordedProgress[candidate];
                if (progress < Mathf.Max(1, step.RequiredCount)) break;
                Satisfy();
                return;
            }
        }

        public bool IsPresentationPaused => presentationPaused;

        /// <summary>
        /// While paused, Record, TickHold and TickPolledTriggers do nothing. On resume during a
        /// hold, the deadline moves by the paused time. For example, holdUntil 10, paused at 9 and
        /// resumed at 14, gives holdUntil 15. Clearing hasLastPosition keeps motion during the
        /// pause from counting as one jump.
        /// </summary>
        public void SetPresentationPaused(bool paused)
        {
            if (presentationPaused == paused) return;
            if (paused) presentationPauseStarted = Time.time;
            else if (satisfied) holdUntil += Time.time - presentationPauseStarted;
            presentationPaused = paused;
            hasLastPosition = false;
        }

        // ----------------------------------------------------- Presentation
        //
        // 아래 값들은 전부 현재 상태에서 도출된다. 값을 따로 들고 있으면 반드시 어긋난다 —
        // 단계 전환, 건너뛰기, 완주가 각각 어디서 일어나든 표시가 같은 진실을 본다.

        /// <summary>지금 화면에 띄워야 할 단계. 더 없으면 null.</summary>
        public TutorialStep CurrentStep =>
            stepsDone || steps == null || index < 0 || index >= steps.Length ? null : steps[index];

        public bool StepsDone => stepsDone;
        public bool IsFinished => finished;

        /// <summary>현재 단계 조건이 이미 충족돼 다음 단계로 넘어가기를 기다리는 중인가.</summary>
        public bool IsCurrentStepSatisfied => CurrentStep != null && satisfied;

        /// <summary>진행도(0 ~ RequiredCount). 헌납처럼 한 번에 하나인 단계는 0 또는 1 이다.</summary>
        public int CurrentProgress =>
            Mathf.Min(progress, CurrentStep != null ? Mathf.Max(1, CurrentStep.RequiredCount) : 0);

        /// <summary>true 면 맺음 문구가 건너뛰기 문구다.</summary>
        public bool WasSkipped => skipped;

        /// <summary>지금 띄워야 할 문구. 숨길 게 없으면 null.</summary>
        public string CurrentText
        {
            get
            {
                // The closing text takes priority over the pause. A finished tutorial still shows
                // its ending while a presentation pause is active.
                if (finished) return skipped ? skippedText : finishedText;
                if (presentationPaused) return null;
                if (stepsDone)
                    return enableStoryScenarios ? finishedText : finaleText;
                var step = CurrentStep;
                if (step == null) return null;

                // Gated steps stay hidden until the player is within GateRadius of the gate cell.
                // No player counts as not near.
                if (step.UseGate && !IsPlayerNear(step)) return null;

                // 문구 안의 입력 바인딩 토큰을 현재 입력으로 치환한다.
                var text = InputBindingText.Format(step.Text, boundInput);
                if (step.RequiredCount <= 1) return text;

                // 홀드 중에도 완료 숫자가 보이도록 덮어써서 표시한다. 홀드는 짧지만, 다 채운 값이 잠시 보이는 편이 낫다.
                var shown = Mathf.Min(progress, step.RequiredCount);
                // For example, a step needing 3 with progress 3 reads "text  (3/3)". Single-count
                // steps show no counter.
                return $"{text}  ({shown}/{step.RequiredCount})";
            }
        }

        /// <summary>
        /// The result is cached once found. While nothing is found, every access rescans the scene.
        /// </summary>
        private KingManager King =>
            kingManager != null ? kingManager : kingManager = FindInScene<KingManager>();

        private StageManager Stage =>
            stageManager != null ? stageManager : stageManager = FindInScene<StageManager>();

        private KingCarriageMover Carriage =>
            carriageMover != null ? carriageMover : carriageMover = FindInScene<KingCarriageMover>();

        /// <summary>
        /// 이 디렉터와 같은 씬에 속한 첫 컴포넌트를 찾는다. 다른 씬에 속한 객체는 배선하지 않는다.
        /// </summary>
        private T FindInScene<T>() where T : Component
        {
            // This overload of FindObjectsByType skips inactive objects and returns no set order,
            // so with several matches in the scene any one of them may be chosen.
            var all = FindObjectsByType<T>(FindObjectsSortMode.None);
            for (var i = 0; i < all.Length; i++)
            {
                if (all[i].gameObject.scene == gameObject.scene) return all[i];
            }

            return null;
        }

        /// <summary>
        /// Order matters here. Steps are extended before EnterStep(0) so the records are sized for
        /// the final list, and scene sources are bound before the first step starts. The started
        /// flag tells OnEnable that the initial binding has happened.
        /// </summary>
        private void Start()
        {
            started = true;

            King?.SetMood(startingMood);

            if (enableStoryScenarios)
            {
                steps = TutorialScenario.ExtendSteps(steps);
                scenario = gameObject.AddComponent<TutorialScenario>();
                scenario.Bind(this, bot, King);
            }

            var stage = Stage;
            // This only warns. The tutorial continues even when the stage has already left
            // Prepare.
            if (stage != null && stage.CurrentState != StageStateType.Prepare)
            {
                Debug.LogWarning(
                    $"{nameof(TutorialDirector)}: 스테이지가 이미 {stage.CurrentState} 라 "
                    + "마차가 출발하고 기분이 깎인다. StageManager 의 \"준비되면 자동 시작\"을 끌 것.",
                    this);
            }

            BindSceneSources();
            EnterStep(0);
            TutorialPromptView view = null;
            var views = FindObjectsByType<TutorialPromptView>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            for (var v = 0; v < views.Length; v++)
            {
                if (views[v].gameObject.scene == gameObject.scene) { view = views[v]; break; }
            }
            if (view == null)
            {
                view = objectivesPrefab != null
                    ? Instantiate(objectivesPrefab, transform)
                    : new GameObject("TutorialObjectives", typeof(RectTransform))
                        .AddComponent<TutorialPromptView>();
            }
            // The view always ends up under the director, including a view that was found
            // elsewhere in the scene.
            view.transform.SetParent(transform, false);
            view.Bind(this);
        }

        private void OnEnable()
        {
            // Start 전에는 일반 초기 바인딩에 맡기고, Start 후 다시 켜질 때만 씬 구독을 복구한다.
            if (started && !finished) BindSceneSources();
        }

        /// <summary>
        /// The player is rebound later by Update, because boundPlayer is now null. Scene sources
        /// are rebound by OnEnable.
        /// </summary>
        private void OnDisable()
        {
            UnbindPlayer();
            UnbindSceneSources();
            hasLastPosition = false;
        }

        private void OnDestroy()
        {
            UnbindPlayer();
            UnbindSceneSources();
        }

        private void Update()
        {
            // After Finish nothing rebinds, so the subscriptions removed there stay removed.
            if (finished) return;
            RebindPlayerIfNeeded();
            if (Time.unscaledTime >= nextSourceRefresh)
            {
                // Unscaled time keeps the refresh running at a time scale of zero. Rebinding every
                // quarter second picks up carts and chests spawned after Start.
                nextSourceRefresh = Time.unscaledTime + 0.25f;
                BindSceneSources();
            }
            if (presentationPaused) return;
            // A modal block also resets the last position, so movement while a modal is open is
            // not counted toward a Move step.
            if (InputManager.ModalInputBlocked) { hasLastPosition = false; return; }
            if (stepsDone)
            {
                TickFinale();
                return;
            }

            TickPolledTriggers();
            TickHold();
        }

        /// <summary>건너뛴다. 단계로 쌓인 진행은 되돌리지 않는다 — 이미 알고 온 사람을 막지 않는다.</summary>
        public void Skip()
        {
            if (finished) return;
            if (stepsDone)
            {
                FinishFinale();
                return;
            }

            stepsDone = true;
            skipped = true;
            holdUntil = 0f;
            OnStepsCompleted?.Invoke();
            Finish();
        }

        /// <summary>피날레를 지금 끝낸다. 마차를 멈추지 않는다.</summary>
        public void FinishFinale()
        {
            if (!stepsDone || finished) return;
            Finish();
        }

        // ----------------------------------------------------------- Steps

        private void EnterStep(int next)
        {
            EnsureRecords();
            while (next < StepCount && (steps[next] == null
                || recordedProgress[next] >= Mathf.Max(1, steps[next].RequiredCount))) next++;
            index = next;
            progress = index < StepCount ? recordedProgress[index] : 0;
            holdUntil = 0f;
            satisfied = false;
            movedDistance = 0f;
            hasLastPosition = false;

            var step = CurrentStep;
            if (step == null)
            {
                CompleteSteps();
                return;
            }

            if (step.SpawnBot && bot != null) bot.Appear();

            OnStepChanged?.Invoke(step);
        }

        /// <summary>
        /// Idempotent through the satisfied flag. The hold deadline uses scaled time, so a time
        /// scale of zero also stalls the move to the next step.
        /// </summary>
        private void Satisfy()
        {
            if (satisfied) return;
            var step = CurrentStep;
            if (step == null) return;

            satisfied = true;
            progress = Mathf.Max(1, step.RequiredCount); // 숫자가 완료로 읽히게 채운다.
            EnsureRecords();
            recordedProgress[index] = progress;
            // 바로 넘기지 않는다. 자신이 해낸 것을 잠시 보게 한 뒤 다음 단계로 간다.
            holdUntil = Time.time + Mathf.Max(0f, step.HoldSeconds);
        }

        private void TickHold()
        {
            if (presentationPaused) return;
            // holdUntil of zero with satisfied set means the step advances on the next tick.
            if (!satisfied || Time.time < holdUntil) return;
            holdUntil = 0f;
            EnterStep(index + 1);
        }

        /// <summary>
        /// The finale does not begin until finaleDelaySeconds have passed, and TickFinale waits on
        /// finaleStartTime.
        /// </summary>
        private void CompleteSteps()
        {
            if (stepsDone) return;
            stepsDone = true;
            holdUntil = 0f;
            finaleStartTime = Time.time + finaleDelaySeconds;
            OnStepsCompleted?.Invoke();
        }

        // ----------------------------------------------------------- Finale

        private void TickFinale()
        {
            // In story mode the tutorial finishes right after the delay. Without a carriage it
            // also finishes immediately.
            if (Time.time < finaleStartTime) return;
            if (enableStoryScenarios) { Finish(); return; }

            var mover = Carriage;
            if (mover == null)
            {
                Finish();
                return;
            }

            // The carriage moves by scaled frame time, one step per Update, only while the finale
            // runs.
            mover.Advance(Time.deltaTime);

            // 움직이지 못했어도 붙잡아 두지 않는다. 도중에 멈춘 마차 옆에 영원히 못 박힌다.
            if (mover.IsBlocked || mover.HasArrived) Finish();
        }

        /// <summary>
        /// Runs once only. Pause is cleared first, so any hold deadline is settled before every
        /// subscription is dropped.
        /// </summary>
        private void Finish()
        {
            if (finished) return;
            finished = true;
            SetPresentationPaused(false);
            UnbindPlayer();
            UnbindSceneSources();
            OnFinished?.Invoke();
        }

        // -------------------------------------------------- Local player

        private void TickPolledTriggers()
        {
            if (presentationPaused) return;
            // 구독으로 받을 수 없는 것들은 매 프레임 읽는다.
            if (boundMovement != null)
            {
                var sprinting = boundMovement.IsSprinting;
                // Only the start of a sprint counts, so holding sprint for many frames records
                // once.
                if (sprinting && !wasSprinting) Record(TutorialTrigger.Sprint);
                wasSprinting = sprinting;
            }
            // Polling the held tool catches changes even when the event was missed.
            if (boundGatherer != null && observedTool != boundGatherer.HeldTool)
                HandleHeldTool(boundGatherer.HeldTool);

            var step = CurrentStep;
            if (step == null) return;

            switch (step.Trigger)
            {
                case TutorialTrigger.Move:
                    TickMove(step);
                    break;
                case TutorialTrigger.Sprint:
                    // A Sprint step is satisfied directly, without going through Record or its
                    // count.
                    if (boundMovement != null && boundMovement.IsSprinting) Satisfy();
                    break;
                case TutorialTrigger.PickUpTool:
                    // 잡은 순간 HeldTool 이 바뀐다. 이벤트를 놓쳐도 이 값으로 잡힌다.
                    if (boundGatherer != null && boundGatherer.HeldTool == step.Tool)
                        Record(TutorialTrigger.PickUpTool, 1, ResourceType.Stone, step.Tool);
                    break;
                case TutorialTrigger.None:
                    // A step with no trigger completes on its first tick but still waits out its
                    // hold.
                    Satisfy();      // 확인용 단계
                    break;
                default:
                    // Triggers ordered after SendEmoji are judged by the scenario component,
                    // which exists only in story mode.
                    if (step.Trigger > TutorialTrigger.SendEmoji
                        && scenario != null && scenario.IsSatisfied(step.Trigger)) Satisfy();
                    break;
            }
        }

        /// <summary>
        /// Adds up horizontal distance between consecutive frames. For example, after 2.7 units
        /// progress reads 2, and a step needing 3 is satisfied once the total reaches 3.0. A
        /// cleared hasLastPosition only re-anchors the position, so pauses or rebinds never add a
        /// jump.
        /// </summary>
        private void TickMove(TutorialStep step)
        {
            if (boundPlayer == null)
            {
                hasLastPosition = false;
                return;
            }

            var now = boundPlayer.position;
            if (hasLastPosition)
            {
                var delta = now - lastPlayerPosition;
                delta.y = 0f; // 높이 차이로 이동량을 부풀리지 않는다
                movedDistance += delta.magnitude;
            }
            lastPlayerPosition = now;
            hasLastPosition = true;

            progress = Mathf.FloorToInt(movedDistance);
            EnsureRecords();
            // The stored value is clamped to the requirement, while progress itself is not.
            recordedProgress[index] = Mathf.Min(progress, step.RequiredCount);
            if (movedDistance >= step.RequiredCount) Satisfy();
        }

        private bool IsPlayerNear(TutorialStep step)
        {
            if (boundPlayer == null) return false;
            // The center is placed at the player's height, and height is then ignored. Only
            // horizontal distance decides proximity.
            var center = RoadGrid.CellToWorld(step.GateCell, boundPlayer.position.y);
            var delta = boundPlayer.position - center;
            delta.y = 0f;
            // Compares squared lengths. For example, radius 2 and an offset of (1.5, 1.5) gives
            // 4.5 > 4, so the player is not near.
            return delta.sqrMagnitude <= step.GateRadius * step.GateRadius;
        }

        // --------------------------------------------------------- Events

        private void Fire(TutorialTrigger trigger)
        {
            Record(trigger);
        }

        private void HandleYield(GatherYield yield)
        {
            if (@yield.Amount <= 0) return;
            Record(TutorialTrigger.Gather, @yield.Amount, @yield.ResourceType);
        }

        /// <summary>
        /// Called both by the event and by polling. Putting a tool down (None) updates the observed
        /// value but records nothing.
        /// </summary>
        private void HandleHeldTool(ToolType tool)
        {
            observedTool = tool;
            if (tool != ToolType.None) Record(TutorialTrigger.PickUpTool, 1, ResourceType.Stone, tool);
        }

        private void HandleDropInput()
        {
            Fire(TutorialTrigger.DropItem);
        }

        /// <summary>
        /// Only an increase counts, and it records once regardless of size. For example, going from
        /// 2 tiles to 4 records a single pickup.
        /// </summary>
        private void HandleTileCountChanged(int count)
        {
            var gained = count > lastTileCount;
            lastTileCount = count;
            if (gained) Fire(TutorialTrigger.PickUpRoadTile);
        }

        private void HandleChestOpened(LootChest chest, Item item, GameObject actor)
        {
            Fire(TutorialTrigger.OpenChest);
        }

        /// <summary>
        /// Stone and sand each count once for the whole tutorial, because these flags are never
        /// reset. Other resource types are ignored. Returning early while paused keeps a flag from
        /// being used up by input that Record would drop.
        /// </summary>
        private void HandleStored(TrainCart cart, ResourceType type, int amount)
        {
            if (presentationPaused || amount <= 0) return;
            if (type == ResourceType.Stone && !storedStone)
            {
                storedStone = true;
                Fire(TutorialTrigger.StoreInCart);
            }

            if (type == ResourceType.Sand && !storedSand)
            {
                storedSand = true;
                Fire(TutorialTrigger.StoreInCart);
            }
        }

        /// <summary>
        /// 자원 종류를 좁히지 않는다. 튜토리얼은 몇 개 만들었는가만 본다.
        /// </summary>
        private void HandleProduced(TrainCart cart, int count)
        {
            Record(TutorialTrigger.CraftProduced, count);
        }

        private void HandleRoad(Vector2Int cell, RoadTilePiece piece)
        {
            Fire(TutorialTrigger.InstallRoad);
        }

        private void HandleBridge(Vector2Int cell)
        {
            Fire(TutorialTrigger.InstallBridge);
        }

        private void HandleLoot(ItemDefinition item)
        {
            // Only items in the Loot category count as loot pickups.
            if (item == null || item.Category != ItemCategory.Loot) return;
            Fire(TutorialTrigger.PickUpLoot);
        }

        private void HandleDonate(ItemDefinition item)
        {
            Fire(TutorialTrigger.Donate);
        }

        private void HandleCorpse(PlayerCorpse corpse)
        {
            Fire(TutorialTrigger.CarryCorpse);
        }

        private void HandleRevived(int playerId)
        {
            // Outside story mode, or without a bot, any revival counts. In story mode only the
            // bot's own revival does.
            if (!enableStoryScenarios || bot == null || playerId == bot.PlayerId) Fire(TutorialTrigger.Revive);
        }

        /// <summary>
        /// Counts only valid signals from the local player's seat. The seat is 0 without a
        /// PlayerExecutionState. In an active room session, the signal must also come from the
        /// local client.
        /// </summary>
        private void HandleSignal(TeamSignalMessage message)
        {
            var local = boundPlayer != null ? boundPlayer : LocalPlayer.Find();
            if (local == null || !TeamSignal.IsValid((int)message.Kind, message.Position)) return;
            var seat = local.GetComponent<PlayerExecutionState>()?.PlayerId ?? 0;
            if (message.Seat != seat) return;
            var current = RoomSession.Current;
            if (current.IsActive && message.ClientId != current.LocalClientId) return;
            Fire(message.Kind == TeamSignalKind.Ping ? TutorialTrigger.SendPing : TutorialTrigger.SendEmoji);
        }

        // ------------------------------------------------- Bind / unbind

        private void BindSceneSources()
        {
            UnbindSceneSources();
            TeamSignal.Received += HandleSignal;
            boundCarts = FindObjectsByType<TrainCart>(FindObjectsSortMode.None);
            for (var i = 0; i < boundCarts.Length; i++)
            {
                var cart = boundCarts[i];
                if (cart.gameObject.scene != gameObject.scene) continue;
                cart.OnResourceStored += HandleStored;
                cart.OnProduced += HandleProduced;
            }
            boundChests = FindObjectsByType<LootChest>(FindObjectsSortMode.None);
            for (var i = 0; i < boundChests.Length; i++)
            {
                if (boundChests[i] != null && boundChests[i].gameObject.scene == gameObject.scene)
                    boundChests[i].OnOpened += HandleChestOpened;
            }
            boundInput = InputManager.Resolve(null);
            if (boundInput != null) boundInput.OnDropInput += HandleDropInput;
            // A serialized reference wins over a scene search. The search repeats on every refresh
            // while neither exists.
            boundItems = itemManager != null ? itemManager : FindInScene<ItemManager>();
            if (boundItems != null)
            {
                boundItems.OnItemPickedUp += HandleLoot;
                boundItems.OnItemDonated += HandleDonate;
            }
            boundRevival = revivalCartManager != null ? revivalCartManager : FindInScene<RevivalCartManager>();
            if (boundRevival != null) boundRevival.OnPlayerRevived += HandleRevived;
        }

        /// <summary>
        /// The arrays are reset to empty and the references cleared, so a second call does nothing.
        /// Destroyed carts and chests are skipped.
        /// </summary>
        private void UnbindSceneSources()
        {
            TeamSignal.Received -= HandleSignal;
            for (var i = 0; i < boundCarts.Length; i++)
            {
                if (boundCarts[i] == null) continue;
                boundCarts[i].OnResourceStored -= HandleStored;
                boundCarts[i].OnProduced -= HandleProduced;
            }
            boundCarts = Array.Empty<TrainCart>();
            for (var i = 0; i < boundChests.Length; i++)
            {
                if (boundChests[i] != null) boundChests[i].OnOpened -= HandleChestOpened;
            }
            boundChests = Array.Empty<LootChest>();
            if (boundInput != null) { boundInput.OnDropInput -= HandleDropInput; boundInput = null; }
            if (boundItems != null)
            {
                boundItems.OnItemPickedUp -= HandleLoot;
                boundItems.OnItemDonated -= HandleDonate;
                boundItems = null;
            }
            if (boundRevival != null) { boundRevival.OnPlayerRevived -= HandleRevived; boundRevival = null; }
        }

        /// <summary>
        /// 로컬 플레이어를 주기적으로 다시 찾고, 바뀌었으면 플레이어 쪽 구독을 옮긴다.
        /// </summary>
        private void RebindPlayerIfNeeded()
        {
            if (boundPlayer != null && Time.time < nextRebind) return;
            nextRebind = Time.time + rebindInterval;
            var local = LocalPlayer.Find();
            if (local == boundPlayer) return;

            UnbindPlayer();
            if (local == null) return;

            boundPlayer = local;
            hasLastPosition = false;

            boundGatherer = local.GetComponentInChildren<ResourceGatherer>(true);
            boundMovement = local.GetComponentInChildren<PlayerMovement>(true);
            boundRoad = local.GetComponentInChildren<RoadInstaller>(true);
            boundBridge = local.GetComponentInChildren<BridgeInstaller>(true);
            boundCarrier = local.GetComponentInChildren<PlayerCorpseCarrier>(true);
            boundTiles = local.GetComponentInChildren<PlayerRoadTileCarry>(true);

            if (boundGatherer != null)
            {
                boundGatherer.OnYieldProduced += HandleYield;
                boundGatherer.OnHeldToolChanged += HandleHeldTool;
                // Resetting to None makes the next poll compare against the tool actually held, so
                // a tool already in hand still counts.
                observedTool = ToolType.None;
            }
            if (boundRoad != null) boundRoad.OnRoadInstalled += HandleRoad;
            if (boundBridge != null) boundBridge.OnBridgeInstalled += HandleBridge;
            if (boundCarrier != null) boundCarrier.OnCorpsePickedUp += HandleCorpse;
            if (boundTiles != null)
            {
                // Starting from the current count means tiles carried before binding do not count
                // as a pickup.
                lastTileCount = boundTiles.Count;
                boundTiles.OnRoadTileCountChanged += HandleTileCountChanged;
            }
        }

        private void UnbindPlayer()
        {
            if (boundGatherer != null)
            {
                boundGatherer.OnYieldProduced -= HandleYield;
                boundGatherer.OnHeldToolChanged -= HandleHeldTool;
            }
            if (boundRoad != null) boundRoad.OnRoadInstalled -= HandleRoad;
            if (boundBridge != null) boundBridge.OnBridgeInstalled -= HandleBridge;
            if (boundCarrier != null) boundCarrier.OnCorpsePickedUp -= HandleCorpse;
            if (boundTiles != null) boundTiles.OnRoadTileCountChanged -= HandleTileCountChanged;

            boundGatherer = null;
            boundMovement = null;
            boundRoad = null;
            boundBridge = null;
            boundCarrier = null;
            boundTiles = null;
            boundPlayer = null;
        }

        // ------------------------------------------------------- Runtime

        private TutorialScenario scenario;
        /// <summary>
        /// Can equal StepCount after the last step, which makes CurrentStep null.
        /// </summary>
        private int index;
        private int progress;
        /// <summary>
        /// Scaled time at which the satisfied step advances. It is zero when no hold is pending.
        /// </summary>
        private float holdUntil;

        private float movedDistance;
        private Vector3 lastPlayerPosition;
        private bool hasLastPosition;

        private bool stepsDone;
        private float finaleStartTime;
        private bool finished;
        private bool skipped;

        /// <summary>
        /// One entry per step of recordedSteps, holding credited progress even for steps not yet
        /// reached.
        /// </summary>
        private int[] recordedProgress;
        private TutorialStep[] recordedSteps;
        private bool wasSprinting;
        private ToolType observedTool;
        private bool storedStone;
        private bool storedSand;
        // Satisfy() 가 이미 돈 여부. 완료 입력이 한 번에 둘 이상 들어와도 Satisfy 가 재진입하지 않게 한다.
        private bool satisfied;
        private bool started;
        /// <summary>
        /// Unscaled time of the next scene-source rebind.
        /// </summary>
        private float nextSourceRefresh;
        private bool presentationPaused;
        private float presentationPauseStarted;

        private TrainCart[] boundCarts = Array.Empty<TrainCart>();
        private Transform boundPlayer;
        private ResourceGatherer boundGatherer;
        private PlayerMovement boundMovement;
        private RoadInstaller boundRoad;
        private BridgeInstaller boundBridge;
        private PlayerCorpseCarrier boundCarrier;
        private PlayerRoadTileCarry boundTiles;
        /// <summary>
        /// Tile count last seen, compared on each change event to detect a gain.
        /// </summary>
        private int lastTileCount;
        private float nextRebind;
        private ItemManager boundItems;
        private RevivalCartManager boundRevival;
        private InputManager boundInput;
        private LootChest[] boundChests = Array.Empty<LootChest>();
    }
}
