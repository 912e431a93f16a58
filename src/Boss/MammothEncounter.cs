/*
 * Runs one mammoth boss encounter, which sleeps at its area centre, wakes when a player enters or
 * hits it, then chases, attacks and finally dies and drops a reward. On the network authority,
 * each Update advances the MammothCore, MammothAggro, MammothAttacks and MammothKingPressure
 * models, moves the body along chase paths or charge sweeps, and leaves strikes and charge hits
 * for QueueDueStrikes to push into the combat event queue. On replicas, the component reads its
 * BossState row from CombatStateView and smooths its transform and animations toward that row. A
 * static list of enabled encounters feeds several shared outputs: CombatStateHub rows, throttled
 * state publishing, queued strikes and the king mood-loss total. BeginAttempt builds the
 * per-attempt models; it runs lazily on the first authority Update and again on each king reset.
 * RefreshCombatBody keeps the combat-body registration matched to the stage state, liveness and
 * enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Boss
{
    /// <summary>
    /// One component drives one encounter id. The per-attempt models (core, aggro, attacks, mover)
    /// are replaced by BeginAttempt. Scene lookups such as the stage, king, carriage and
    /// obstruction map are cached lazily and looked up again after they are cleared.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class MammothEncounter : MonoBehaviour, ICombatTarget
    {
        /// <summary>
        /// The id keys three things: the area lookup in MammothRules, the replica's row in
        /// CombatStateView, and the reward bookkeeping in MammothRunRewards. Awake disables the
        /// component when no area matches it.
        /// </summary>
        [Tooltip("boss-mammoth.json 의 조우 id.")]
        [SerializeField] private string encounterId = "winter-1-4";

        // 수면·기상·전투 모션을 재생할 모델. 비우면 자식에서 찾는다.
        [Tooltip("수면·기상·전투 모션을 재생할 모델. 비우면 자식에서 찾는다.")]
        [SerializeField] private Animator animator;
        /// <summary>
        /// Holds only the colliders that SetDeathCollision itself switched off, so reviving
        /// re-enables exactly those and leaves colliders that were already disabled untouched.
        /// </summary>
        private readonly List<UnityEngine.Collider> disabledDeathColliders = new List<UnityEngine.Collider>();
        private MammothAnimationPlayer animationPlayer;
        private MammothTurningMotion turningMotion;
        private MammothWakePresentation wakePresentation;
        private BossDefeatFragments defeatFragments;
        /// <summary>
        /// NaN marks "no previous tick", so the first Update after BeginAttempt uses a dt of zero
        /// instead of the whole time since scene start.
        /// </summary>
        private double lastTick = double.NaN;

        /// <summary>
        /// Null until the first BeginAttempt. The authority path in Update calls BeginAttempt
        /// before touching core, aggro, attacks, mover or pressure.
        /// </summary>
        private MammothCore core;
        private MammothAggro aggro;
        private MammothAttacks attacks;
        private MammothKingPressure pressure;
        private KingCarriage carriage;
        /// <summary>
        /// Mood loss accumulated by PressKing and by death, held until TakeKingMoodLoss drains it.
        /// </summary>
        private float pendingMoodLoss;
        /// <summary>
        /// Last sampled stun state; UpdateStun compares against it to detect the moment a stun
        /// begins or ends.
        /// </summary>
        private bool stunned;
        /// <summary>
        /// Instance id the replica last displayed; 0 means no row was shown. A change in this id
        /// forces a snap instead of smoothing.
        /// </summary>
        private ulong shownInstance;
        /// <summary>
        /// Id currently registered with CombatBodies, or 0 when nothing is registered;
        /// SetCombatBodyInstance uses it to unregister before registering a new id.
        /// </summary>
        private ulong registeredBodyInstance;
        private bool deathCollidersDisabled;

        private MammothMover mover;
        private EnemyNavigationWorld navigation;
        private MammothChaseSearch chaseSearch;
        /// <summary>
        /// Set while a node-breaking stab runs so that attack tracking aims at the resource node
        /// instead of the aggro target; Act clears it once no attack is busy.
        /// </summary>
        private Vector2? breakAttackAim;
        private KingManager king;
        private MammothEncounterArea area;
        /// <summary>
        /// Spawn point: x and z come from the area centre, y comes from the scene placement.
        /// BeginAttempt and replicas without a row return here.
        /// </summary>
        private Vector3 home;
        private float homeYaw;
        /// <summary>
        /// Earliest time Chase may run a new route search; 0 makes the first chase after an attempt
        /// start plan immediately.
        /// </summary>
        private double nextReplan;
        /// <summary>
        /// Earliest time Update may retry GrantReward after the boss died without the reward being
        /// recorded.
        /// </summary>
        private double nextRewardRetry;
        private readonly List<Vector2> living = new List<Vector2>();
        private readonly List<MammothAggroCandidate> candidates = new List<MammothAggroCandidate>();
        /// <summary>
        /// Player ground positions by client id, rebuilt each authority tick by CollectPlayers;
        /// Flat and Chase read targets from here, so a player missing this tick has no aim.
        /// </summary>
        private readonly Dictionary<ulong, Vector3> positions = new Dictionary<ulong, Vector3>();
        /// <summary>
        /// Players hit by the charge sweep together with the hit time, appended in Charge and
        /// drained by QueueChargeHits.
        /// </summary>
        private readonly List<(ulong player, double at)> chargeHits = new List<(ulong player, double at)>();
        private readonly List<(ulong player, Vector2 point)> chargePlayers = new List<(ulong, Vector2)>();
        private readonly List<ulong> chargeHitBuffer = new List<ulong>();
        /// <summary>
        /// Grid cells of active king carriages captured when a charge departs; ChargeBlocked treats
        /// them like walls for the rest of that charge.
        /// </summary>
        private readonly HashSet<Vector2Int> chargeBlockers = new HashSet<Vector2Int>();
        /// <summary>
        /// Unopened chests with their cells, shared between charge and chase. CaptureChargeBlockers
        /// and CaptureChaseChests each overwrite the whole list.
        /// </summary>
        private readonly List<(LootChest chest, Vector2Int cell)> chargeChests = new List<(LootChest chest, Vector2Int cell)>();
        /// <summary>
        /// Segments that MarkClear already verified during the current mover step, letting
        /// BodyClear skip the body-clearance search for the same pair. ChargePath and Chase reset
        /// it.
        /// </summary>
        private readonly HashSet<(Vector2 a, Vector2 b)> clearSegments = new HashSet<(Vector2 a, Vector2 b)>();
        /// <summary>
        /// Reusable collider and node buffers, refilled on each use to avoid allocating per frame.
        /// </summary>
        private readonly List<UnityEngine.Collider> vehicleBodies = new List<UnityEngine.Collider>();
        private readonly List<UnityEngine.Collider> mammothBodies = new List<UnityEngine.Collider>();
        private readonly List<CallaDex.Cart.BlastNode> impactBuffer = new List<CallaDex.Cart.BlastNode>();
        private readonly List<CallaDex.Cart.BlastNode> nodeBuffer = new List<CallaDex.Cart.BlastNode>();
        private StageObstructionMap obstruction;
        private CallaDex.Cart.SceneBlastWorld nodes;
        private MammothChargeNodes chargeNodes;

        /// <summary>
        /// Every enabled encounter, in enable order. The static publishers, strike queueing and
        /// mood-loss draining iterate this list, so its order also fixes the order of the published
        /// signature.
        /// </summary>
        private static readonly List<MammothEncounter> active = new List<MammothEncounter>();
        /// <summary>
        /// One shared generator; each BeginAttempt draws 8 bytes from it to seed the attack model,
        /// so separate attempts get separate seeds.
        /// </summary>
        private static readonly System.Random chargeSeeds = new System.Random();
        public static IReadOnlyList<MammothEncounter> Active => active;

        public ulong InstanceId { get; private set; }
        public MammothCore Core => core;
        public MammothAggro Aggro => aggro;
        public MammothAttacks Attacks => attacks;
        public CombatTargetKind Kind => CombatTargetKind.Boss;
        /// <summary>
        /// On the authority, the boss counts as alive before any core exists and while the core is
        /// alive. On a replica, it counts as alive when there is no row or the row's phase is not
        /// Dead.
        /// </summary>
        public bool IsCombatAlive
            => NetworkAuthority.IsAuthority
                ? core == null || core.Alive
                : !CombatStateView.TryGetBoss(encounterId, out BossState state) || state.Phase != BossPhase.Dead;

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads, so the static list, the send
        /// timer and both signatures start empty in each play session even when statics survive
        /// between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            active.Clear();
            nextStateSend = 0d;
            sentSignature.Clear();
            currentSignature.Clear();
        }

        /// <summary>
        /// Resolves the encounter area, snaps the body to its home, and makes sure the charge
        /// telegraph, motion view and stun view components exist and are bound to this encounter
        /// and its Animator.
        /// </summary>
        private void Awake()
        {
            if (animator == null)
            {
                animator = GetComponentInChildren<Animator>();
            }
            animationPlayer = new MammothAnimationPlayer(animator);
            turningMotion = new MammothTurningMotion(transform, animator);
            wakePresentation = new MammothWakePresentation(transform, animator);
            defeatFragments = new BossDefeatFragments(transform, animator);
            area = MammothRules.Current.Encounter(encounterId);
            // Without an area, nothing else can position or simulate the boss, so the component
            // turns itself off. Update also returns early while area is null.
            if (area == null)
            {
                Debug.LogWarning($"MammothEncounter: '{encounterId}' 조우가 boss-mammoth.json 에 없다.", this);
                enabled = false;
                return;
            }
            home = new Vector3(area.centerX, transform.position.y, area.centerZ);
            homeYaw = transform.eulerAngles.y;
            transform.position = home;
            if (GetComponent<MammothChargeTelegraph>() == null)
            {
                gameObject.AddComponent<MammothChargeTelegraph>();
            }
            MammothMotionView view = GetComponent<MammothMotionView>();
            if (view == null) view = gameObject.AddComponent<MammothMotionView>();
            view.Bind(this, animator);
            MammothStunView stunView = GetComponent<MammothStunView>();
            if (stunView == null) stunView = gameObject.AddComponent<MammothStunView>();
            stunView.Bind(this, animator);
        }

        /// <summary>
        /// Joins the static list and points CombatStateHub at the static Rows and the current
        /// gather buff. The unsubscribe-then-subscribe pair keeps the change handler from being
        /// attached twice across repeated enables.
        /// </summary>
        private void OnEnable()
        {
            if (!active.Contains(this)) active.Add(this);
            CombatStateHub.Bosses = Rows;
            CombatStateHub.BossGatherBuff = () => MammothRunRewards.CurrentGatherBuff;
            CombatStateView.Changed -= HandleCombatStateChanged;
            CombatStateView.Changed += HandleCombatStateChanged;
            // The authority registers a combat body right away, while a replica first shows
            // whatever row CombatStateView already holds.
            if (NetworkAuthority.IsAuthority)
            {
                RefreshCombatBody();
            }
            else
            {
                ApplyReplica();
            }
        }

        /// <summary>
        /// Tears down everything OnEnable and Update attached: charge node cache, navigation, state
        /// handler, combat body, stage and king subscriptions, and presentation state.
        /// </summary>
        private void OnDisable()
        {
            chargeNodes?.Dispose();
            chargeNodes = null;
            chaseSearch = null;
            navigation = null;
            CombatStateView.Changed -= HandleCombatStateChanged;
            SetCombatBodyInstance(0);
            if (watchedStage != null)
            {
                watchedStage.OnStageStateChanged -= HandleStageStateChanged;
            }
            watchedStage = null;
            wakePresentation?.Reset();
            defeatFragments?.Reset();
            active.Remove(this);
            // The hub is cleared only when the last encounter leaves and the hub still points at
            // this class's Rows, so a provider that replaced it meanwhile is not wiped.
            if (active.Count == 0
                && CombatStateHub.Bosses == (Func<IEnumerable<BossState>>)Rows)
            {
                CombatStateHub.Bosses = null;
                CombatStateHub.BossGatherBuff = null;
            }
            if (king != null) king.OnKingReset -= BeginAttempt;
            king = null;
        }

        /// <summary>
        /// Calls OnDisable again even though Unity may already have run it. Every step there
        /// tolerates repetition: removing an absent entry, unsubscribing twice, and setting body 0
        /// when it is already 0.
        /// </summary>
        private void OnDestroy()
        {
            OnDisable();
            wakePresentation?.Dispose();
            defeatFragments?.Dispose();
        }

        /// <summary>
        /// Replica only. It calls UpdateReplica without smoothing, so the transform moves only when
        /// a new instance appears; frame-by-frame smoothing happens through ApplyReplica in Update.
        /// </summary>
        private void HandleCombatStateChanged()
        {
            if (NetworkAuthority.IsAuthority)
            {
                return;
            }
            UpdateReplica(false);
        }

        private void HandleStageStateChanged(StageStateType state)
        {
            RefreshCombatBody();
        }

        /// <summary>
        /// Rebinds to the StageManager in this object's scene when none is watched or the watched
        /// one belongs to another scene, then registers or withdraws the combat body.
        /// </summary>
        private void RefreshCombatBody()
        {
            if (watchedStage == null || watchedStage.gameObject.scene != gameObject.scene)
            {
                if (watchedStage != null)
                {
                    watchedStage.OnStageStateChanged -= HandleStageStateChanged;
                }
                watchedStage = SceneObjects<StageManager>.Active.FirstOrDefault(stage => stage.gameObject.scene == gameObject.scene);
                if (watchedStage != null)
                {
                    watchedStage.OnStageStateChanged += HandleStageStateChanged;
                }
            }

            // The body is withdrawn once the stage is Clear, and also while the
            // boss is disabled or dead; 0 means no body is registered.
            bool stageComplete = watchedStage != null
                && watchedStage.CurrentState is StageStateType.Clear;
            SetCombatBodyInstance(isActiveAndEnabled && !stageComplete && IsCombatAlive ? InstanceId : 0);
        }

        /// <summary>
        /// No-op when the id is unchanged. Otherwise the old id is unregistered before the new one
        /// registers. For example, switching 5 to 7 unregisters 5 and registers 7, and switching 7
        /// to 0 only unregisters 7.
        /// </summary>
        private void SetCombatBodyInstance(ulong instanceId)
        {
            if (registeredBodyInstance == instanceId)
            {
                return;
            }
            if (registeredBodyInstance != 0)
            {
                CombatBodies.UnregisterBoss(registeredBodyInstance, gameObject);
            }
            registeredBodyInstance = instanceId;
            if (instanceId != 0)
            {
                CombatBodies.RegisterBoss(instanceId, gameObject);
            }
        }

        /// <summary>
        /// The flag makes repeated calls with the same value do nothing, so calling it every
        /// replica update does not rescan or re-enable colliders.
        /// </summary>
        private void SetDeathCollision(bool dead)
        {
            if (dead == deathCollidersDisabled)
            {
                return;
            }
            deathCollidersDisabled = dead;
            if (dead)
            {
                // Includes colliders on inactive children, but skips triggers and colliders that
                // are already off, so trigger volumes keep working on the corpse.
                foreach (UnityEngine.Collider collider in GetComponentsInChildren<UnityEngine.Collider>(true))
                {
                    if (collider.isTrigger || !collider.enabled)
                    {
                        continue;
                    }
                    disabledDeathColliders.Add(collider);
                    collider.enabled = false;
                }
                return;
            }
            // Entries destroyed since death compare equal to null in Unity and are skipped.
            foreach (UnityEngine.Collider collider in disabledDeathColliders)
            {
                if (collider != null)
                {
                    collider.enabled = true;
                }
            }
            disabledDeathColliders.Clear();
        }

        /// <summary>
        /// Order matters here. The king binding and attempt start come before body registration.
        /// Time is then sampled before the core ticks, and players are collected before the wake
        /// check, aggro and attacks. Movement comes before the turning pose, and publishing runs
        /// last so it sees this tick's final state.
        /// </summary>
        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (area == null) return;
            // Runs on both authority and replicas, and every frame, so cars or carriages spawned
            // later also stop pushing against the boss.
            IgnoreVehicleBodyCollisions();
            if (!NetworkAuthority.IsAuthority) { ApplyReplica(); return; }
            animationPlayer ??= new MammothAnimationPlayer(animator);
            BindKing();
            if (core == null)
            {
                // 씬에 배치된 Mammoth 은 자기 자리에서 잠들어 나타난다.
                BeginAttempt();
            }
            RefreshCombatBody();
            IAdvanceLink link = AdvanceLink.Current;
            // 마지막 tick 이후의 경과이며 고정 틱과 무관하다.
            double now = link.Authority?.Now ?? SimulationTime.timeAsDouble;
            // dt is the elapsed time since the previous Update on this component, clamped at zero.
            // For example, a lastTick of 10.0 and a now of 10.25 give 0.25; a clock that steps
            // backward gives 0.
            float dt = double.IsNaN(lastTick) ? 0f : (float)Math.Max(0d, now - lastTick);
            lastTick = now;
            Vector3 position = transform.position;
            // When the core reports its transition this tick, the attack model is woken at the
            // same time so its timers start from the wake moment.
            if (core.Tick(now))
            {
                attacks.Awaken(now);
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=awake at={now:R}");
            }

            // 관문 안에서만 본다.
            StageManager runStage = SceneObjects<StageManager>.FindAny();
            bool inRun = runStage != null && runStage.CurrentState == StageStateType.InProgress;
            // Retries the reward only while a run is in progress, the boss is dead, the reward is
            // not recorded yet, and the one-second retry gap set by GrantReward has passed.
            if (!core.Alive && inRun && !MammothRunRewards.CurrentGranted(encounterId) && now >= nextRewardRetry)
            {
                // 보상을 아직 받지 못했으면 일정 간격으로 다시 시도한다.
                GrantReward(now);
            }

            CollectPlayers(link);
            // Candidates are sorted by client id, so when several players qualify on the same
            // tick, the lowest id that TryEnter accepts wakes the boss and becomes its first
            // target.
            if (inRun && core.Phase == MammothPhase.Asleep)
            {
                foreach (MammothAggroCandidate candidate in candidates)
                {
                    if (candidate.Alive && core.TryEnter(candidate.Id, candidate.X, candidate.Z, now))
                    {
                        Woke(now);
                        break;
                    }
                }
            }

            if (core.Alive && core.Phase != MammothPhase.Asleep)
            {
                ulong before = aggro.Target;
                Vector2 at = mover.Position;
                // Evaluate runs from the mover's ground position, and the body's x and z map onto
                // the Vector2's x and y.
                if (aggro.Evaluate(now, at.x, at.y, candidates))
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=target from={before} to={aggro.Target} "
                        + $"held_since={aggro.HeldSince:R} at={now:R}");
                }
                // UpdateStun returns true only on the tick a stun begins, so an attack in progress
                // is cancelled once at stun onset, not on every stunned tick.
                if (UpdateStun(now) && attacks.Cancel())
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=attack_cancelled cause=stun at={now:R}");
                }
                // Actions need a run in progress, the core's own readiness, and no stun; otherwise
                // the boss holds still this tick.
                if (inRun && core.CanAct(now) && !stunned)
                {
                    Act(now, dt);
                }
            }
            if (!inRun || !core.Alive)
            {
                // 진행이 끝났거나 죽었으면 예약된 공격을 거둔다.
                if (attacks.Cancel())
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=attack_cancelled at={now:R}");
                }
            }
            // King pressure accumulates only while the boss is awake, alive and in a running
            // stage. In every other case Advance is told the boss is not awake.
            PressKing(now, inRun && core.Alive && core.Phase != MammothPhase.Asleep);
            // The boss counts as walking when it moved more than 0.001 units this tick, which is
            // the square root of the 1e-6 squared threshold.
            bool walking = (transform.position - position).sqrMagnitude > 1e-6f;
            // preBoss covers every phase except Awake, and any time outside a run; it is passed to
            // the turn and idle evaluation together with the stun flag.
            bool preBoss = !inRun || core.Phase != MammothPhase.Awake;
            turningMotion ??= new MammothTurningMotion(transform, animator);
            MammothTurningMotion.Pose turn = turningMotion.Advance(
                dt, walking, attacks, preBoss || stunned, Vector3.Distance(transform.position, position), false);
            // 죽음 모션이 시각 소유권을 가진다. idle 이 Animator 에 남아 Death blend 와 weight 를 다투지 않도록.
            if (!animationPlayer.EvaluateDeath(core.Phase, now, core.DiedAt)
                && !animationPlayer.EvaluateIntroduction(core.Phase, now, core.AwakeAt))
            {
                animationPlayer.Evaluate(attacks, now, walking, preBoss, turn, stunned);
            }
            wakePresentation?.Present(
                InstanceId, core.Phase, now, core.AwakeAt, inRun, core.DiedAt);
            defeatFragments?.Present(InstanceId, core.Phase == MammothPhase.Dead, now, core.DiedAt);
            // Every enabled encounter calls this in its own Update. The static timer and signature
            // keep the extra calls in the same frame from sending again unless something changed.
            PublishState(link, now);
        }

        /// <summary>
        /// Gives the animation player a pass after Unity's animation step for the frame, so the
        /// pose it sets is applied on top of the Animator's output.
        /// </summary>
        private void LateUpdate()
        {
            if (SimulationTime.Advancing)
            {
                animationPlayer?.Reapply();
            }
        }

        /// <summary>
        /// Shared by all encounters: sentSignature is what the last successful publish carried, and
        /// currentSignature is rebuilt on each PublishState call for comparison.
        /// </summary>
        private static readonly List<(ulong, MammothPhase, MammothPattern, MammothAttackPhase, ulong, bool)>
            sentSignature = new List<(ulong, MammothPhase, MammothPattern, MammothAttackPhase, ulong, bool)>();
        private static readonly List<(ulong, MammothPhase, MammothPattern, MammothAttackPhase, ulong, bool)>
            currentSignature = new List<(ulong, MammothPhase, MammothPattern, MammothAttackPhase, ulong, bool)>();
        /// <summary>
        /// Longest wait between publishes while nothing in the signature changes; any signature
        /// change sends sooner.
        /// </summary>
        private const double StateSendSeconds = 0.1;
        /// <summary>
        /// Rate of the exponential approach toward the replicated pose. At 60 fps, blend = 1 -
        /// exp(-12/60) ≈ 0.18 of the remaining gap per frame.
        /// </summary>
        private const float ReplicaSmoothing = 12f;
        private static double nextStateSend;
        private StageManager watchedStage;

        /// <summary>
        /// Sends when the send time has come or the discrete signature differs from the last sent
        /// one. A failed publish leaves sentSignature and the timer unchanged, so the next call
        /// tries again.
        /// </summary>
        private static void PublishState(IAdvanceLink link, double now)
        {
            currentSignature.Clear();
            foreach (MammothEncounter encounter in active)
            {
                if (encounter != null && encounter.HasCore)
                {
                    currentSignature.Add(encounter.Signature);
                }
            }
            // The comparison is element by element in active-list order, so a change in count,
            // order or any field counts as different.
            bool same = currentSignature.Count == sentSignature.Count;
            for (int index = 0; same && index < currentSignature.Count; index++)
            {
                same = currentSignature[index].Equals(sentSignature[index]);
            }
            if (now < nextStateSend && same)
            {
                return;
            }
            if (!CombatStateHub.Publish(link))
            {
                return;
            }
            sentSignature.Clear();
            sentSignature.AddRange(currentSignature);
            nextStateSend = EnemySpawnService.NextCombatSend(nextStateSend, now, StateSendSeconds);
        }

        /// <summary>
        /// Only discrete facts are included. Hp and position changes do not force an early send and
        /// go out at the next timed publish.
        /// </summary>
        private (ulong, MammothPhase, MammothPattern, MammothAttackPhase, ulong, bool) Signature
            => (InstanceId, core.Phase, attacks.Pattern, attacks.Phase, aggro.Target, MammothRunRewards.CurrentGranted(encounterId));

        /// <summary>
        /// Replicas produce no rows. On the authority, rows come from encounters with a core and a
        /// nonzero instance, ordered by instance id.
        /// </summary>
        public static IEnumerable<BossState> Rows()
        {
            if (!NetworkAuthority.IsAuthority)
            {
                yield break;
            }
            foreach (MammothEncounter encounter in active.Where(
                e => e != null && e.HasCore).OrderBy(e => e.InstanceId))
            {
                yield return encounter.Row();
            }
        }

        /// <summary>벽에 막혀 끝난 차지가 부딪힌 시각. 그 밖에는 NaN 이다.</summary>
        public double ChargeImpactAt()
        {
            // On the authority, the impact time is when recovery began: EndAt minus
            // recoverySeconds. For example, EndAt 20.0 with a 1.5 second recovery gives 18.5. This
            // applies only to a blocked charge in recovery.
            if (NetworkAuthority.IsAuthority)
            {
                return attacks != null
                       && attacks.Pattern == MammothPattern.Charge
                       && attacks.Phase == MammothAttackPhase.Recovery
                       && attacks.ChargeEnd == MammothChargeEnd.Blocked
                    ? attacks.EndAt - MammothRules.Current.Attacks.charge.recoverySeconds
                    : double.NaN;
            }
            // Replicas derive the same moment from the row's strike time, end time and blocked
            // flag, and only for a charge in recovery.
            return CombatStateView.TryGetBoss(encounterId, out BossState state)
                && state.Attack == BossAttack.Charge
                && state.AttackPhase == BossAttackPhase.Recovery
                ? MammothImpactPresentation.ReplicaImpactAt(
                    state.StrikeAt, state.AttackEndAt, state.ChargeBlocked)
                : double.NaN;
        }

        /// <summary>
        /// A replica builds its display from the row but keeps its own transform height, because
        /// the row carries only x and z.
        /// </summary>
        public bool TryGetDisplay(out MammothDisplayState state)
        {
            state = default;
            if (NetworkAuthority.IsAuthority)
            {
                if (!HasCore) return false;
                state = AuthorityDisplay();
                return true;
            }
            if (!CombatStateView.TryGetBoss(encounterId, out BossState row)) return false;
            state = new MammothDisplayState(row.Phase, row.Hp, row.MaxHp, row.Attack, row.AttackPhase,
                row.AttackYaw, row.AttackStartedAt, row.StrikeAt, new Vector3(row.X, transform.position.y, row.Z), row.AttackEndAt);
            return true;
        }

        /// <summary>
        /// Converts the authority's models into the replicated enums. Any pattern other than Stab
        /// or Slam is reported as Charge, and any core phase other than the three listed maps to
        /// Dead.
        /// </summary>
        private MammothDisplayState AuthorityDisplay()
        {
            BossPhase phase = core.Phase switch
            {
                MammothPhase.Asleep => BossPhase.Asleep,
                MammothPhase.Waking => BossPhase.Waking,
                MammothPhase.Awake => BossPhase.Awake,
                _ => BossPhase.Dead
            };
            bool attacking = attacks.Phase != MammothAttackPhase.None;
            BossAttack attack = !attacking ? BossAttack.None : attacks.Pattern switch
            {
                MammothPattern.Stab => BossAttack.Stab,
                MammothPattern.Slam => BossAttack.Slam,
                _ => BossAttack.Charge
            };
            BossAttackPhase attackPhase = attacks.Phase switch
            {
                MammothAttackPhase.Telegraph => BossAttackPhase.Telegraph,
                MammothAttackPhase.Charging => BossAttackPhase.Charging,
                MammothAttackPhase.Recovery => BossAttackPhase.Recovery,
                _ => BossAttackPhase.None
            };
            // Attack times are zeroed when no attack is active, and a non-finite EndAt is sent as
            // 0, so rows never carry infinity or NaN.
            return new MammothDisplayState(phase, core.Hp, core.MaxHp, attack, attackPhase, attacks.Yaw,
                attacking ? attacks.StartedAt : 0, attacking ? attacks.StrikeAt : 0,
                transform.position, attacking && double.IsFinite(attacks.EndAt) ? attacks.EndAt : 0);
        }

        /// <summary>
        /// Builds the replicated row from AuthorityDisplay plus fields the display lacks: yaw,
        /// targets, wake and death times, the charge-blocked flag, stun immunity and reward status.
        /// </summary>
        public BossState Row()
        {
            MovementBuffs buffs = AdvanceLink.Current.Authority?.MovementBuffs;
            MammothDisplayState display = AuthorityDisplay();
            return new BossState
            {
                InstanceId = InstanceId,
                Kind = BossKind.Mammoth,
                EncounterId = encounterId,
                Phase = display.Phase,
                Hp = display.Hp,
                MaxHp = display.MaxHp,
                X = display.Position.x,
                Z = display.Position.z,
                Yaw = transform.eulerAngles.y,
                TargetClientId = core.Phase == MammothPhase.Asleep ? 0 : aggro.Target,
                FirstTargetClientId = core.FirstTarget,
                AwakeAt = core.Phase == MammothPhase.Asleep ? 0 : core.AwakeAt,
                DiedAt = core.Alive ? 0 : core.DiedAt,
                Attack = display.Attack,
                AttackPhase = display.AttackPhase,
                AttackYaw = display.AttackYaw,
                AttackStartedAt = display.AttackStartedAt,
                StrikeAt = display.StrikeAt,
                AttackEndAt = display.AttackEndAt,
                ChargeBlocked = attacks.Pattern == MammothPattern.Charge
                                && attacks.Phase == MammothAttackPhase.Recovery
                                && attacks.ChargeEnd == MammothChargeEnd.Blocked,
                StunImmuneUntil = buffs?.StunImmuneUntil(CombatantKind.Boss, InstanceId) ?? 0,
                Rewarded = MammothRunRewards.CurrentGranted(encounterId)
            };
        }

        /// <summary>
        /// The smoothed variant that Update and OnEnable use on replicas.
        /// </summary>
        private void ApplyReplica()
        {
            UpdateReplica(true);
        }

        /// <summary>
        /// Without a row, the replica snaps home (only if something was shown before), drops its
        /// instance and body, and plays the sleeping presentation. With a row, it snaps or blends
        /// to the row and plays phase-driven animations.
        /// </summary>
        private void UpdateReplica(bool smooth, bool commitPosition = false)
        {
            if (!CombatStateView.TryGetBoss(encounterId, out BossState state))
            {
                // 관문 밖의 instance 는 상태도 해제한다. 낡은 값으로 facing 이 살아 남지 않도록.
                if (shownInstance != 0)
                {
                    transform.SetPositionAndRotation(home, Quaternion.Euler(0f, homeYaw, 0f));
                }
                shownInstance = 0;
                InstanceId = 0;
                SetCombatBodyInstance(0);
                animationPlayer?.EvaluateIntroduction(
                    MammothPhase.Asleep, CombatPlayers.ServerNow(), 0);
                wakePresentation?.Present(0, MammothPhase.Asleep, CombatPlayers.ServerNow(), 0, true, double.NaN);
                defeatFragments?.Reset();
                return;
            }
            Vector3 position = new Vector3(state.X, home.y, state.Z);
            Quaternion rotation = Quaternion.Euler(0f, state.Yaw, 0f);
            // A new instance snaps straight to the row so the body never visibly slides from a
            // previous attempt's position.
            if (state.InstanceId != shownInstance || commitPosition)
            {
                transform.SetPositionAndRotation(position, rotation);
            }
            else if (smooth)
            {
                float blend = 1f - Mathf.Exp(-ReplicaSmoothing * SimulationTime.deltaTime);
                transform.SetPositionAndRotation(
                    Vector3.Lerp(transform.position, position, blend),
                    Quaternion.Slerp(transform.rotation, rotation, blend));
            }
            // restart must be computed before shownInstance is overwritten, because it drives the
            // animation reset for the first display of a new instance.
            bool restart = shownInstance != state.InstanceId;
            shownInstance = state.InstanceId;
            InstanceId = state.InstanceId;
            // Death colliders and body registration follow the row: a Dead row disables the
            // colliders and, through IsCombatAlive, withdraws the body.
            SetDeathCollision(state.Phase == BossPhase.Dead);
            RefreshCombatBody();
            // 표시 모션도 권위 phase 로만 정한다.
            MammothPhase phase = state.Phase switch
            {
                BossPhase.Asleep => MammothPhase.Asleep,
                BossPhase.Waking => MammothPhase.Waking,
                BossPhase.Awake => MammothPhase.Awake,
                _ => MammothPhase.Dead
            };
            animationPlayer ??= new MammothAnimationPlayer(animator);
            // 새 instance 는 첫 표시에서 animation state 를 리셋한다.
            if (restart)
            {
                animationPlayer.Reset();
            }
            double now = CombatPlayers.ServerNow();
            // The death animation takes precedence; the introduction is evaluated only when
            // EvaluateDeath does not claim the frame.
            if (!animationPlayer.EvaluateDeath(phase, now, state.DiedAt))
            {
                animationPlayer.EvaluateIntroduction(phase, now, state.AwakeAt);
            }
            wakePresentation?.Present(InstanceId, phase, now, state.AwakeAt, true, state.DiedAt);
            defeatFragments?.Present(
                InstanceId, phase == MammothPhase.Dead, now, state.DiedAt);
        }

        /// <summary>
        /// Executed players stay in the list with Alive false, so aggro sees them, but wake checks,
        /// attack spacing and charge hits skip them. Their positions are still recorded.
        /// </summary>
        private void CollectPlayers(IAdvanceLink link)
        {
            candidates.Clear();
            positions.Clear();
            foreach ((ulong id, GameObject snapshot) in SceneCombatWorld.Players(link).OrderBy(p => p.Item1))
            {
                if (snapshot == null) continue;
                Vector3 position = snapshot.transform.position;
                // 처형당한 사망자는 후보가 아니다.
                bool alive = snapshot.GetComponent<CallaDex.Player.PlayerExecutionState>() is not { IsExecuted: true };
                candidates.Add(new MammothAggroCandidate(id, position.x, position.z, alive));
                positions[id] = position;
            }
        }

        /// <summary>
        /// Each tick the attack model first observes the target. A busy attack then runs its own
        /// movement. An idle boss tries to attack from where it stands, then chases and tries again
        /// from its new spot with the chase result as the deferred flag, and finally tries to break
        /// a node blocking its way.
        /// </summary>
        private void Act(double now, float dt)
        {
            Vector2 boss = mover.Position;
            ulong target = aggro.Target;
            Vector2? aim = Flat(target);
            attacks.Observe(now, boss, target, aim);

            // While an attack is busy, the mover stops and only the charge pattern moves the body,
            // through Charge. Tracking prefers the node-break aim over the attack target.
            if (attacks.Busy)
            {
                mover.Stop();
                attacks.Track(now, boss, breakAttackAim ?? Flat(attacks.AttackTarget));
                if (attacks.Pattern == MammothPattern.Charge) Charge(now, dt);
                Face(attacks.Yaw);
                if (attacks.Tick(now))
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=attack_end at={now:R}");
                }
                return;
            }

            // Reaching this point means no attack is running, so any aim left from a node-breaking
            // stab is dropped.
            breakAttackAim = null;
            living.Clear();
            foreach (MammothAggroCandidate candidate in candidates)
            {
                if (candidate.Alive) living.Add(new Vector2((float)candidate.X, (float)candidate.Z));
            }
            bool started = attacks.TryStart(now, boss, target, aim, living, false);
            if (!started)
            {
                bool deferred = Chase(now, dt);
                started = attacks.TryStart(now, mover.Position, target, aim, living, deferred);
                if (!started) started = TryBreakBlockingNode(now);
            }
            if (started)
            {
                mover.Stop();
                Face(attacks.Yaw);
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=attack_start pattern={attacks.Pattern} "
                    + $"target={attacks.AttackTarget} strike_at={attacks.StrikeAt:R} end_at={attacks.EndAt:R} "
                    + (attacks.Pattern == MammothPattern.Charge ? $"next_charge_at={attacks.ChargeReadyAt:R} " : "")
                    + $"at={now:R}");
            }
            else if (!attacks.Busy)
            {
                // 공격하지 않을 때 몸은 이동 방향을 본다.
                attacks.Face(mover.Yaw);
            }
        }

        /// <summary>
        /// Advances the charge sweep. On departure, it prepares the node cache and captures walls
        /// and chests. While charging, it moves the body, destroys nodes and chests on the swept
        /// segment, records player hits, and at the end may stun the boss.
        /// </summary>
        private void Charge(double now, float dt)
        {
            if (attacks.Depart(now))
            {
                EnsureChargeNodes();
                chargeNodes.EnsureCurrent();
                CaptureChargeBlockers();
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=charge_depart yaw={attacks.Yaw:R} at={now:R}");
            }
            // Stops unless the charge was in its Charging phase at this point, which is what lets
            // the block below detect that the charge ended during this very call.
            if (attacks.Phase != MammothAttackPhase.Charging) return;

            chargePlayers.Clear();
            foreach (MammothAggroCandidate candidate in candidates)
            {
                if (candidate.Alive) chargePlayers.Add((candidate.Id, new Vector2((float)candidate.X, (float)candidate.Z)));
            }
            chargeHitBuffer.Clear();
            Vector2 from = mover.Position;
            // AdvanceCharge receives ChargeBlocked and ChargeImpact as callbacks, so walls,
            // carriages and newly touched resource nodes can end the sweep.
            Vector2 to = attacks.AdvanceCharge(now, from, dt, ChargeBlocked, chargePlayers, chargeHitBuffer, ChargeImpact);
            // Destruction uses the segment actually travelled this tick, so a zero-length step
            // destroys nothing.
            if (to != from)
            {
                MammothRules rules = MammothRules.Current;
                DestroyTouchedNodes(
                    cell => MammothFootprint.SweepTouchesCell(
                        from, to, rules.BodyRadius, rules.Attacks.charge.sweepStep, cell, 2f),
                    MammothPattern.Charge, now, from, to);
                SmashTouchedChests(from, to, now);
            }
            mover.Place(to);
            transform.position = new Vector3(to.x, home.y, to.y);
            foreach (ulong player in chargeHitBuffer)
            {
                chargeHits.Add((player, now));
            }
            // Phase was Charging above; if it is Recovery now, the charge ended during this call,
            // so the end log and stun attempt happen once per charge.
            if (attacks.Phase != MammothAttackPhase.Recovery)
            {
                return;
            }
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=charge_end reason={attacks.ChargeEnd} "
                   + $"stun={attacks.ChargeShouldStun} stun_resource={attacks.ChargeHitResource} stun_wall={attacks.ChargeEnd == MammothChargeEnd.Blocked} "
                   + $"travelled={attacks.ChargeTravelled:R} at={now:R}");
            if (!attacks.ChargeShouldStun) return;
            AdvanceAuthority authority = AdvanceLink.Current.Authority;
            if (authority == null) return;
            // The stun takes a fresh instance id from the authority ledger; a refused stun is
            // silent.
            if (authority.TryChargeStun(new CombatantRef { Kind = CombatantKind.Boss, Id = InstanceId },
                    authority.Ledger.NextInstanceId(), now))
            {
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=charge_stun "
                       + $"until={now + MammothRules.Current.Attacks.charge.bossStunSeconds:R} at={now:R}");
            }
        }

        /// <summary>
        /// Cells outside the obstruction grid count as walls. The lower y bound is the layout's
        /// OriginY, not 0. Inside the grid, mountains, closed river cells and captured carriage
        /// cells block the charge.
        /// </summary>
        private bool ChargeBlocked(Vector2 point)
        {
            obstruction ??= SceneObjects<StageObstructionMap>.FindAny();
            if (obstruction == null || obstruction.Layout == null)
            {
                // 장애물 제공자가 없는 스테이지는 막지 않는다.
                return false;
            }
            Vector2Int cell = RoadGrid.WorldToCell(new Vector3(point.x, 0f, point.y));
            Vector2Int size = obstruction.GridSize;
            if (cell.x < 0 || cell.y < obstruction.Layout.OriginY || cell.x >= size.x || cell.y >= size.y)
            {
                return true;
            }
            return obstruction.IsMountain(cell) || obstruction.IsRiverClosed(cell) || chargeBlockers.Contains(cell);
        }

        /// <summary>
        /// Taken once at charge departure, so carriages that move during the charge keep blocking
        /// their starting cells until the next departure.
        /// </summary>
        private void CaptureChargeBlockers()
        {
            chargeBlockers.Clear();
            chargeChests.Clear();
            foreach (LootChest chest in FindObjectsByType<LootChest>(FindObjectsSortMode.None))
            {
                if (chest != null && chest.isActiveAndEnabled && !chest.IsOpened)
                {
                    chargeChests.Add((chest, RoadGrid.WorldToCell(chest.transform.position)));
                }
            }
            foreach (KingCarriage carriage in SceneObjects<KingCarriage>.Objects)
            {
                if (carriage != null && carriage.isActiveAndEnabled)
                {
                    chargeBlockers.Add(RoadGrid.WorldToCell(carriage.transform.position));
                }
            }
        }

        /// <summary>차지의 발자국은 몸통 원을 가진 실재 발자국이다.</summary>
        private bool ChargeImpact(Vector2 from, Vector2 to)
        {
            // Checks nodes around the destination only, and reports impact when an undepleted
            // node's cell is touched at the destination but not at the start. A charge that begins
            // already overlapping a node is therefore not stopped by that same node.
            float radius = MammothRules.Current.BodyRadius;
            EnsureChargeNodes();
            // 몸통 원이 걸리는 칸을 노드 저장소에서 직접 받는다.
            chargeNodes.Collect(to, to, radius, impactBuffer);
            foreach (CallaDex.Cart.BlastNode node in impactBuffer)
            {
                if (!node.Depleted && NewlyTouches(from, to, radius, node.Cell))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>새로 닿은 칸만 센다. 이미 걸쳐 있던 칸은 다시 세지 않는다.</summary>
        private static bool NewlyTouches(Vector2 from, Vector2 to, float radius, Vector2Int cell)
            => MammothFootprint.CircleTouchesCell(to, radius, cell, 2f)
               && !MammothFootprint.CircleTouchesCell(from, radius, cell, 2f);

        /// <summary>돌진 경로의 금고는 부순다.</summary>
        private void SmashTouchedChests(Vector2 from, Vector2 to, double now, bool continuous = false)
        {
            // With continuous set, a chest breaks when the body's path enters its cell at any
            // point; otherwise the sweep is sampled every sweepStep. Chase uses the continuous
            // test, and Charge uses the sampled one.
            MammothRules rules = MammothRules.Current;
            foreach ((LootChest chest, Vector2Int cell) in chargeChests)
            {
                if (chest == null || chest.IsOpened) continue;
                if ((continuous
                        ? MammothFootprint.BodySweepEntry(from, to, rules.BodyRadius, cell, 2f).HasValue
                        : MammothFootprint.SweepTouchesCell(from, to, rules.BodyRadius, rules.Attacks.charge.sweepStep, cell, 2f))
                    && chest.Smash())
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=chest_smashed "
                           + $"chest={chest.ChestId} at={now:R}");
                }
            }
        }

        /// <summary>
        /// Returns null for id 0 or for a player not collected this tick, which downstream code
        /// reads as "no aim".
        /// </summary>
        private Vector2? Flat(ulong player)
        {
            if (player == 0 || !positions.TryGetValue(player, out Vector3 position)) return null;
            return new Vector2(position.x, position.z);
        }

        /// <summary>
        /// Keeps the mover's yaw and the transform's rotation in step so later steps and the
        /// rendered body agree.
        /// </summary>
        private void Face(float yaw)
        {
            mover.Face(yaw);
            transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        }

        /// <summary>타격은 지난 처리 때가 아니라 풀린 시각에 해상한다 (combat.md "늦은 타격").</summary>
        public static void QueueDueStrikes(
            double now,
            CombatAuthority authority,
            EventQueue<Func<Action>> events)
        {
            // Called from outside with the combat authority and event queue; each encounter first
            // queues its charge hits, then at most one due strike.
            foreach (MammothEncounter encounter in active)
            {
                if (encounter != null) encounter.QueueStrike(now, authority, events);
            }
        }

        /// <summary>
        /// Charge hits are queued before the strike checks, so they still go out on ticks with no
        /// strike due.
        /// </summary>
        private void QueueStrike(
            double now,
            CombatAuthority authority,
            EventQueue<Func<Action>> events)
        {
            QueueChargeHits(now, authority, events);
            if (!HasCore || attacks == null || authority == null || !core.Alive
                || !attacks.StrikeDue(now))
            {
                return;
            }
            // 예고 도중 스턴이면 공격을 중단한다.
            if (StunnedAt(attacks.StrikeAt))
            {
                if (attacks.Cancel())
                {
                    Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=attack_cancelled cause=stun at={now:R}");
                }
                return;
            }
            StageManager stage = SceneObjects<StageManager>.FindAny();
            // The stage check comes after the stun check, so a stun still cancels the attack even
            // when no run is in progress.
            if (stage == null || stage.CurrentState != StageStateType.InProgress) return;

            // Pattern, yaw, damage, strike time and boss position are captured before MarkStruck.
            // The queued event therefore uses the attack as it was at strike time, even if the
            // model changes before the event runs.
            MammothAttackRules rules = MammothRules.Current.Attacks;
            MammothPattern pattern = attacks.Pattern;
            float yaw = attacks.Yaw;
            float damage = attacks.Damage;
            double at = attacks.StrikeAt;
            Vector2 boss = mover.Position;
            ulong id = InstanceId;
            attacks.MarkStruck();
            IAdvanceLink link = AdvanceLink.Current;
            // The event's time is the strike time, capped at now, so a strike that came due
            // between ticks resolves at its own earlier moment.
            events.Push(new EventOrderKey(Math.Min(at, now), EventPhase.Damage, ulong.MaxValue, id), () =>
            {
                // 그사이 죽었거나 새 instance 로 바뀌었으면 타격은 사라진다.
                if (core == null || !core.Alive || InstanceId != id) return null;
                // Hits are chosen when the event runs, from live player positions at that point,
                // tested against the captured boss position and yaw.
                List<ulong> hits = new List<ulong>();
                foreach ((ulong player, GameObject snapshot) in SceneCombatWorld.Players(link).OrderBy(p => p.Item1))
                {
                    if (snapshot == null) continue;
                    // 적중은 살아 있는 사람만 받는다.
                    if (snapshot.GetComponent<CallaDex.Player.PlayerExecutionState>() is { IsExecuted: true }) continue;
                    Vector2 point = new Vector2(snapshot.transform.position.x, snapshot.transform.position.z);
                    bool hit = pattern == MammothPattern.Stab
                        ? MammothAttacks.StabHits(rules, boss, yaw, point)
                        : MammothAttacks.SlamHits(rules, boss, point);
                    if (hit) hits.Add(player);
                }
                Debug.Log(
                    $"[Mammoth] encounter={encounterId} instance={id} kind=strike pattern={pattern} hits={string.Join(",", hits)} "
                    + $"damage={damage:R} at={at:R}");
                // The returned action applies damage first and then node destruction, and skips
                // the nodes if a new instance replaced this one in between.
                return () =>
                {
                    foreach (ulong player in hits)
                    {
                        authority.ResolveBossStrike(id, player, damage, at, false);
                    }
                    // 피해 뒤에 노드 파괴를 판정한다.
                    if (InstanceId == id)
                    {
                        DestroyTouchedNodes(
                            cell => pattern == MammothPattern.Stab
                                 ? MammothFootprint.StabTouchesCell(rules, boss, yaw, cell, 2f)
                                 : MammothFootprint.SlamTouchesCell(rules, boss, cell, 2f),
                            pattern, at);
                    }
                };
            });
        }

        /// <summary>
        /// Builds the scene node world and the charge node cache only once until BeginAttempt or
        /// OnDisable drops them.
        /// </summary>
        private void EnsureChargeNodes()
        {
            nodes ??= new CallaDex.Cart.SceneBlastWorld(AdvanceLink.Current);
            chargeNodes ??= new MammothChargeNodes(nodes);
        }

        /// <summary>
        /// Charge collects only nodes near the body's path between from and to, while stab and slam
        /// scan every node. Candidates are processed in id order, so destruction and the log are
        /// deterministic.
        /// </summary>
        private void DestroyTouchedNodes(
            Func<Vector2Int, bool> touches, MammothPattern pattern, double at,
            Vector2 from = default, Vector2 to = default)
        {
            nodes ??= new CallaDex.Cart.SceneBlastWorld(AdvanceLink.Current);
            nodeBuffer.Clear();
            // 차지는 노드 저장소 전체가 아니라 몸통 원과 만나는 칸만 본다.
            if (pattern == MammothPattern.Charge)
            {
                EnsureChargeNodes();
                chargeNodes.Collect(from, to, MammothRules.Current.BodyRadius, nodeBuffer);
            }
            else
            {
                nodes.CollectNodes(nodeBuffer);
            }
            List<int> destroyed = new List<int>();
            foreach (CallaDex.Cart.BlastNode node in nodeBuffer.OrderBy(n => n.Id))
            {
                // A node counts only when it is not depleted, the footprint touches its cell, and
                // DestroyNode reports success.
                if (!node.Depleted && touches(node.Cell) && nodes.DestroyNode(node.Id))
                {
                    destroyed.Add(node.Id);
                }
            }
            if (destroyed.Count > 0)
            {
                Debug.Log(
                    $"[Mammoth] encounter={encounterId} instance={InstanceId} kind=nodes_destroyed pattern={pattern} "
                    + $"nodes={string.Join(",", destroyed)} at={at:R}");
            }
        }

        /// <summary>
        /// Each recorded charge hit becomes its own damage event at its hit time capped at now,
        /// with the charge flag set. Hits recorded against a boss without a core, or a dead one,
        /// are dropped.
        /// </summary>
        private void QueueChargeHits(
            double now,
            CombatAuthority authority,
            EventQueue<Func<Action>> events)
        {
            if (chargeHits.Count == 0) return;
            if (!HasCore || authority == null || !core.Alive)
            {
                chargeHits.Clear();
                return;
            }

            ulong id = InstanceId;
            float damage = MammothRules.Current.Attacks.charge.damage;
            foreach ((ulong player, double at) in chargeHits)
            {
                Debug.Log($"[Mammoth] encounter={encounterId} instance={id} kind=strike pattern=Charge hits={player} "
                    + $"damage={damage:R} at={at:R}");
                events.Push(new EventOrderKey(Math.Min(at, now), EventPhase.Damage, ulong.MaxValue, id), () =>
                    (Action)(() => authority.ResolveBossStrike(id, player, damage, at, true)));
            }
            chargeHits.Clear();
        }

        /// <summary>
        /// Moves the boss toward its aggro target and returns the deferred flag that Act passes to
        /// TryStart. The result is true when the boss halted at a resource node it can strike, or
        /// when a fresh route was planned but the boss could not move and has no path left.
        /// </summary>
        private bool Chase(double now, float dt)
        {
            if (aggro.Target == 0 || !positions.TryGetValue(aggro.Target, out Vector3 target))
            {
                mover.Stop();
                return false;
            }
            // Navigation and chase search are created on first use. Without an obstruction map,
            // the boss stays put and nothing is deferred.
            if (navigation == null)
            {
                StageObstructionMap map = SceneObjects<StageObstructionMap>.FindAny();
                if (map == null) return false;
                navigation = new EnemyNavigationWorld(map, !DemoBuild.Enabled);
                chaseSearch = new MammothChaseSearch(map, navigation, MammothRules.Current.Attacks.StabReach);
            }
            MammothRules rules = MammothRules.Current;
            Vector2 at = mover.Position;
            bool pathRefreshed = false;
            // Routes are searched at most once per replanSeconds. A failed search stops the mover
            // until the next replan.
            if (now >= nextReplan)
            {
                nextReplan = now + rules.Chase.replanSeconds;
                if (chaseSearch.TryChaseRoute(at, aggro.Target, target, now, rules, out _))
                {
                    pathRefreshed = true;
                    mover.SetPath(chaseSearch.PreparedPath);
                }
                else
                {
                    mover.Stop();
                }
            }
            // Between replans, the current path is still checked for a blocking node so the stop
            // test below stays current.
            if (!pathRefreshed)
            {
                chaseSearch.SelectBlockingNode(at, mover.Path, rules.BodyRadius);
            }

            bool resourceStop = !DemoBuild.Enabled && chaseSearch.CanStrikeBlockingNode(at, rules);
            bool CanMove(Vector2 a, Vector2 b)
                => navigation.CanMove(new Vector3(a.x, 0f, a.y), new Vector3(b.x, 0f, b.y));
            bool BodyClear(Vector2 a, Vector2 b)
                => clearSegments.Contains((a, b)) || chaseSearch.BodyClear(a, b, rules.BodyRadius);
            // Validates each segment the mover wants to take. Outside demo builds, a strikeable
            // blocking node or an obstructed body stops the path and sets resourceStop. An
            // accepted segment also breaks chests along it.
            bool ChargePath(Vector2 a, Vector2 b)
            {
                if (!CanMove(a, b))
                    return false;
                if (!DemoBuild.Enabled
                    && (chaseSearch.CanStrikeBlockingNode(a, rules) || !BodyClear(a, b)))
                {
                    // 막는 노드에 닿았으면 경로를 멈추고 파괴를 맡긴다.
                    resourceStop = true;
                    return false;
                }
                clearSegments.Clear();
                // 달리는 것만으로 금고가 안 부서지면, 숨을 곳이 생긴다.
                if (!DemoBuild.Enabled) SmashTouchedChests(a, b, now, true);
                return true;
            }
            // Records segments that pass both the navigation and body-clearance checks, so a later
            // ChargePath on the same pair skips the body search.
            bool MarkClear(Vector2 a, Vector2 b)
            {
                if (!CanMove(a, b) || (!DemoBuild.Enabled && !BodyClear(a, b)))
                {
                    return false;
                }
                clearSegments.Add((a, b));
                return true;
            }
            // Chests are recaptured from this scene on every chase tick, replacing any list left
            // over from a charge.
            clearSegments.Clear();
            CaptureChaseChests();
            // 감속은 속도에 곱한다.
            float speed = rules.Chase.speed * (1f - SlowRateAt(now));
            // 막는 노드 앞에서 멈췄으면 더 밀지 않는다.
            bool advanced = !resourceStop
                            && mover.Step(dt, speed, new Vector2(target.x, target.z), rules.Attacks.StabStandoff,
                                ChargePath, rules.Chase.turnDegreesPerSecond,
                                DemoBuild.Enabled ? float.PositiveInfinity : 0.1f,
                                rules.Chase.walkTurnMaxDegrees,
                                MarkClear,
                                rules.Chase.pivotDegreesPerSecond,
                                rules.Chase.turnAccelerationDegreesPerSecondSquared);
            // Checks again from the position after the step, so stopping next to a node this tick
            // also defers.
            resourceStop = resourceStop
                           || (!DemoBuild.Enabled && chaseSearch.CanStrikeBlockingNode(mover.Position, rules));
            // The mover's ground position becomes the transform's x and z at home height, with its
            // yaw as rotation.
            transform.SetPositionAndRotation(new Vector3(mover.Position.x, home.y, mover.Position.y),
                Quaternion.Euler(0f, mover.Yaw, 0f));
            return resourceStop
                   || (pathRefreshed && dt > 0 && speed > 0 && !advanced && mover.Path.Count == 0);
        }

        /// <summary>도달 경로의 첫 장벽 resource 를, 경로를 찾은 현재 턴에 Stab으로 노린다.</summary>
        private bool TryBreakBlockingNode(double now)
        {
            // Relies on the chase search built by Chase; with none, or in demo builds, nothing is
            // broken. Retries of the same node are gated by CanRetryBreak.
            if (chaseSearch == null || DemoBuild.Enabled) return false;
            MammothRules rules = MammothRules.Current;
            CallaDex.Resource.ResourceNode node = chaseSearch.BreakNode;
            if (!chaseSearch.CanRetryBreak(node, now)
                || !chaseSearch.CanStrikeBlockingNode(mover.Position, rules))
            {
                return false;
            }
            Vector3 p = node.transform.position;
            Vector2 nodePoint = new Vector2(p.x, p.z);
            if (!attacks.TryStartStab(now, mover.Position, aggro.Target, nodePoint)) return false;
            // 이동 방향이 아니라 이 자원을 향해 본다.
            breakAttackAim = nodePoint;
            // The next allowed attempt on this node is the stab's end plus
            // breakThroughRetrySeconds.
            chaseSearch.RememberBreakAttempt(
                node, attacks.EndAt + rules.Chase.breakThroughRetrySeconds);
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=break_through node={node.NodeId} at={now:R}");
            return true;
        }

        /// <summary>추격 중 부술 수 있도록 이 씬의 닫힌 금고를 모은다.</summary>
        private void CaptureChaseChests()
        {
            // Only unopened, active chests from this encounter's own scene are kept, and the
            // charge's list is overwritten.
            chargeChests.Clear();
            foreach (LootChest chest in SceneObjects<LootChest>.Objects)
            {
                if (chest != null && chest.gameObject.scene == gameObject.scene
                    && chest.isActiveAndEnabled && !chest.IsOpened)
                {
                    chargeChests.Add((chest, RoadGrid.WorldToCell(chest.transform.position)));
                }
            }
        }

        /// <summary>보스 몸과 화물차 몸이 서로 밀어내지 않도록 둘 사이의 충돌을 끈다.</summary>
        private void IgnoreVehicleBodyCollisions()
        {
            // Refills the boss collider list on each call, then marks every enabled pair of boss
            // and vehicle colliders to ignore each other.
            if (DemoBuild.Enabled) return;
            GetComponentsInChildren<UnityEngine.Collider>(true, mammothBodies);
            foreach (CallaDex.Cart.CartTrainFollower car in SceneObjects<CallaDex.Cart.CartTrainFollower>.Objects)
            {
                IgnoreBodiesOf(car);
            }
            foreach (KingCarriage carriage in SceneObjects<KingCarriage>.Objects)
            {
                IgnoreBodiesOf(carriage);
            }
        }

        private void IgnoreBodiesOf(Component vehicle)
        {
            // Vehicles from other scenes are left alone. Disabled colliders are skipped, so
            // dead-boss colliders and vehicle parts enabled later are handled on a later frame.
            if (vehicle == null || vehicle.gameObject.scene != gameObject.scene) return;
            vehicle.GetComponentsInChildren<UnityEngine.Collider>(true, vehicleBodies);
            foreach (UnityEngine.Collider body in vehicleBodies)
            {
                foreach (UnityEngine.Collider mine in mammothBodies)
                {
                    if (mine != null && body != null && mine.enabled && body.enabled
                        && !Physics.GetIgnoreCollision(mine, body))
                    {
                        Physics.IgnoreCollision(mine, body);
                    }
                }
            }
        }

        /// <summary>
        /// Without an advance authority the boss is never considered stunned, and SlowRateAt
        /// likewise returns 0.
        /// </summary>
        private bool StunnedAt(double at) =>
            AdvanceLink.Current.Authority?.MovementBuffs
                .Stunned(CombatantKind.Boss, InstanceId, at) ?? false;

        private float SlowRateAt(double at) =>
            AdvanceLink.Current.Authority?.MovementBuffs
                .SlowRate(CombatantKind.Boss, InstanceId, at) ?? 0f;

        /// <summary>
        /// Returns true only on the transition into stun; ending a stun logs but returns false. The
        /// mover stops as the stun begins.
        /// </summary>
        private bool UpdateStun(double now)
        {
            bool before = stunned;
            stunned = StunnedAt(now);
            if (before == stunned) return false;
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind={(stunned ? "stunned" : "stun_end")} at={now:R}");
            if (stunned) mover.Stop();
            return stunned;
        }

        private void PressKing(double now, bool awake)
        {
            // Distance is infinite when no carriage exists, and the pressure model receives that
            // value.
            if (carriage == null) carriage = SceneObjects<KingCarriage>.FindAny();
            // 거리는 보스·화물차의 지면 좌표만으로 잰다 (mammoth.md).
            double distance = double.PositiveInfinity;
            if (carriage != null)
            {
                Vector3 c = carriage.transform.position;
                distance = new Vector2(c.x - mover.Position.x, c.z - mover.Position.y).magnitude;
            }
            bool wasDraining = pressure.Draining;
            // Advance returns the mood loss for this step, which is added to the pending total; a
            // change in the draining state is logged.
            pendingMoodLoss += pressure.Advance(now, awake, distance);
            if (wasDraining != pressure.Draining)
            {
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=king_pressure "
                    + $"on={pressure.Draining} distance={distance:R} at={now:R}");
            }
        }

        /// <summary>쌓인 왕의 기분 손실을 넘기고 비운다.</summary>
        public static float TakeKingMoodLoss()
        {
            // Drains every encounter's pending loss into one sum and resets each to zero, so each
            // loss is handed over only once.
            float loss = 0f;
            foreach (MammothEncounter encounter in active)
            {
                if (encounter == null) continue;
                loss += encounter.pendingMoodLoss;
                encounter.pendingMoodLoss = 0f;
            }
            return loss;
        }

        /// <summary>
        /// Builds the strike target at the current transform position with the configured body
        /// radius and height; liveness follows the authority's core or the replica's row.
        /// </summary>
        public StrikeCandidate Candidate
        {
            get
            {
                MammothRules r = MammothRules.Current;
                Vector3 p = transform.position;
                bool alive = NetworkAuthority.IsAuthority
                    ? core != null && core.Alive
                    : CombatStateView.TryGetBoss(encounterId, out BossState view) && view.Phase != BossPhase.Dead;
                return new StrikeCandidate(CombatTargetKind.Boss, InstanceId,
                    new StrikePoint(p.x, p.y, p.z), alive, r.BodyRadius, r.BodyHeight);
            }
        }

        /// <summary>
        /// Instance 0 means no active body. Replicas without a row reset it to 0, so this also
        /// reads false there even though their core stays null.
        /// </summary>
        public bool HasCore => core != null && InstanceId != 0;

        /// <summary>
        /// Returns false only when there is no core. Otherwise it returns true, with outcome
        /// carrying whether the hit landed, killed or was refused.
        /// </summary>
        public bool TryApplyHit(ulong attacker, float damage, double at, out HitOutcome outcome)
        {
            outcome = default;
            if (!HasCore) return false;
            outcome = core.ApplyDamage(attacker, damage, at, out bool woke);
            // Refused hits stop here without recording aggro, waking or logging.
            if (outcome.Result is not (HitResult.Hit or HitResult.Killed)) return true;
            // 때린 사람을 기억하는 문턱은 깨우기와 별개다 (mammoth-boss.md).
            aggro.RecordDamage(attacker, outcome.Damage, at);
            if (woke) Woke(at);
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=damaged attacker={attacker} "
                + $"damage={outcome.Damage:R} hp={outcome.HpAfter:R}/{core.MaxHp:R} at={at:R}");
            // On a kill, the boss turns collisions off, withdraws its body, advances pressure with
            // awake false and infinite distance, and clears its combat effects and stun. It then
            // informs the run rewards and tries the reward drop.
            if (outcome.Result == HitResult.Killed)
            {
                SetDeathCollision(true);
                // 죽음 프레임부터 전투 몸 등록을 푼다.
                SetCombatBodyInstance(0);
                // 사망은 압박을 즉시 푼다.
                pendingMoodLoss += pressure.Advance(at, false, double.PositiveInfinity);
                // 죽은 자에게 걸린 효과는 지운다.
                AdvanceLink.Current.Authority?.ClearCombatEffects(CombatantKind.Boss, InstanceId);
                stunned = false;
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=died attacker={attacker} at={at:R}");
                MammothRunRewards.Current.OnKill();
                GrantReward(at);
            }
            return true;
        }

        /// <summary>run 당 1회 보상. 도토리 생성 지점이 있는 씬에서 난다
        /// (chapter-1-acorn-rewards.md).</summary>
        private void GrantReward(double at)
        {
            // The retry time is set before spawning, so a failed drop is retried by Update one
            // second later; a death at 30.0 retries at 31.0. Spawners that can produce acorns are
            // considered, preferring ones in this scene.
            nextRewardRetry = at + 1d;
            IEnumerable<ItemSpawner> spawners = SceneObjects<ItemSpawner>.Active
                .Where(value => value != null && value.Resolve(ItemCategory.Acorn) != null);
            // 같은 씬의 생성 지점을 먼저 고른다.
            ItemSpawner spawner = spawners.FirstOrDefault(value => value.gameObject.scene == gameObject.scene)
                                  ?? spawners.FirstOrDefault();
            obstruction ??= SceneObjects<StageObstructionMap>.FindAny();
            if (MammothRewardDrops.TrySpawn(encounterId, transform.position, spawner, obstruction,
                    transform.eulerAngles.y))
            {
                Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=reward_dropped at={at:R}");
            }
        }

        private void BindKing()
        {
            // Subscribes once; every later king reset rebuilds the attempt through BeginAttempt.
            if (king != null) return;
            king = SceneObjects<KingManager>.FindAny();
            if (king != null) king.OnKingReset += BeginAttempt;
        }

        /// <summary>
        /// Starts a fresh sleeping attempt at home: models are rebuilt, buffers and cached scene
        /// lookups are dropped, timers restart, and a new instance id is taken.
        /// </summary>
        private void BeginAttempt()
        {
            if (area == null) return;
            SetDeathCollision(false);
            animationPlayer?.Reset();
            wakePresentation?.Reset();
            defeatFragments?.Reset();
            // The core is sized by the session's player count, never below 1; a missing session
            // also counts as 1.
            int contributors = Mathf.Max(1, PlayerSessionManager.Resolve()?.Players.Count ?? 1);
            core = new MammothCore(MammothRules.Current, area, contributors);
            aggro = new MammothAggro(MammothRules.Current.Aggro);
            // Eight random bytes become a 64-bit seed for this attempt's attack model.
            byte[] bytes = new byte[8];
            chargeSeeds.NextBytes(bytes);
            attacks = new MammothAttacks(MammothRules.Current.Attacks, BitConverter.ToUInt64(bytes, 0));
            // The pressure model is created once and reset for each attempt, while core, aggro and
            // attacks are replaced.
            if (pressure == null) pressure = new MammothKingPressure(MammothRules.Current.KingPressure);
            pressure.Reset();
            pendingMoodLoss = 0f;
            stunned = false;
            carriage = null;
            chargeHits.Clear();
            // Cleared caches are looked up again on next use, so a reset picks up a reloaded
            // obstruction map or node world.
            obstruction = null;
            chargeNodes?.Dispose();
            chargeNodes = null;
            nodes = null;
            // 항상 준비해 둔다.
            EnsureChargeNodes();
            if (mover == null) mover = new MammothMover(new Vector2(home.x, home.z));
            mover.Reset(new Vector2(home.x, home.z), homeYaw);
            transform.SetPositionAndRotation(home, Quaternion.Euler(0f, homeYaw, 0f));
            turningMotion?.Reset();
            navigation = null;
            chaseSearch = null;
            breakAttackAim = null;
            nextReplan = 0;
            lastTick = double.NaN;
            nextRewardRetry = 0;
            // Falls back to 1 when no ledger id is available, so HasCore and body registration
            // still work without an authority ledger.
            InstanceId = AdvanceLink.Current.Authority?.Ledger.NextInstanceId() ?? 0;
            if (InstanceId == 0)
            {
                InstanceId = 1;
            }
            RefreshCombatBody();
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=asleep players={contributors} "
                + $"max_hp={core.MaxHp:R}");
        }

        /// <summary>깨운 사람을 첫 대상으로 잡는다 (mammoth-boss.md).</summary>
        private void Woke(double now)
        {
            // The core's first target becomes the aggro target at the wake time, before the first
            // Evaluate runs.
            aggro.Acquire(core.FirstTarget, now);
            Debug.Log($"[Mammoth] encounter={encounterId} instance={InstanceId} kind=waking cause={core.WakeCause} "
                + $"first_target={core.FirstTarget} awake_at={core.AwakeAt:R} at={now:R}");
        }
    }
}
