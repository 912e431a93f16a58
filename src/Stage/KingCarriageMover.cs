/*
 * Moves a carriage over a grid road one tile target at a time on the network authority, and
 * mirrors the authority's published pose on every other client. Each simulation frame, Update
 * re-resolves scene references and bindings. On the authority, AdvanceAt takes a speed from
 * ResolveMoveSpeed or an active StopCartMotion, asks the path provider for the next tile, and
 * checks each step against the obstruction map and the goal cell. It then publishes the pose, a
 * pause or a terminal stop through the bound network state. Followers feed received poses through
 * a smoother and snap whenever the reset count changes, and both roles record a trail for the
 * carts behind. KingConfig holds the tuning values that the speed calculation reads, and
 * KingExplosionMoodEvent is an immutable value record.
 */
using System;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Moves the king carriage along the stage path, one tile at a time.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class KingCarriageMover : MonoBehaviour
    {
        /// <summary>
        /// Each loop pass in AdvanceAt counts toward this cap, whether it moves or only snaps onto
        /// a target it already reached, so any distance left after eight passes is dropped for that
        /// frame.
        /// </summary>
        private const int MaxTilesPerAdvance = 8;

        [Header("References")]
        [SerializeField]
        // KingConfig can be assigned manually from the Unity Inspector.
        private KingConfig config;

        /// <summary>
        /// Used only when the assigned behaviour implements IKingPathProvider; otherwise
        /// ResolveReferences replaces it with the first such component found on this object.
        /// </summary>
        [SerializeField]
        private MonoBehaviour pathProviderSource;

        [SerializeField]
        // If this is not assigned, KingManager is found in the Scene at runtime.
        private KingManager kingManager;

        [SerializeField]
        // If this is not assigned, StageObstructionMap is found in the current Scene.
        private StageObstructionMap obstructionMap;

        [SerializeField]
        // StageManager tells the carriage whether a run is in progress.
        private StageManager stageManager;

        [SerializeField]
        // Derived from the obstruction map when possible.
        private StageLayoutData goalLayout;

        /// <summary>
        /// TrailKeepDistance keeps twice this many units of trail, so the default of 20 keeps 40.
        /// </summary>
        [SerializeField]
        [Tooltip("뒤따르는 수레가 쓸 자취를 마차 뒤로 몇 칸만큼 남길지. 열차가 이보다 길면 맨 끝 수레는 자취의 마지막 선분을 곧게 이어 따른다.")]
        [Min(1)]
        private int trailLength = 20;
        /// <summary>
        /// Resolved lazily; while it is null, AdvanceAt reports a speed of zero and does not move
        /// the carriage.
        /// </summary>
        private IKingPathProvider pathProvider;
        /// <summary>
        /// The manager currently subscribed to for OnKingReset, kept apart from kingManager so that
        /// a replaced manager can be unsubscribed before the new one is bound.
        /// </summary>
        private KingManager boundKingManager;
        /// <summary>
        /// While this is null, every publish call is skipped through the null-conditional operator.
        /// </summary>
        private IStageNetworkState boundNetworkState;
        /// <summary>
        /// Captured in Awake after AlignCampaignStart, so ResetToStart returns to the pose that
        /// exists after any campaign shift.
        /// </summary>
        private Vector3 startPosition;
        private Quaternion startRotation;
        /// <summary>
        /// Meaningful only while hasPendingTarget is true; AdvanceAt writes it directly from
        /// TryGetNextTile.
        /// </summary>
        private Vector3 pendingTarget;
        /// <summary>
        /// The last pose received on a follower; AdvanceAt never runs there, so these fields are
        /// the follower's source of truth.
        /// </summary>
        private Vector3 replicatedPosition;
        private Quaternion replicatedRotation;
        private bool hasPendingTarget;
        /// <summary>
        /// Separates "no tile yet at the start", where AdvanceAt just waits, from "no tile after
        /// having moved", which latches a blockage.
        /// </summary>
        private bool hasDeparted;
        /// <summary>
        /// blocked and arrived latch; AdvanceAt returns immediately until ClearMovementState runs
        /// through a reset.
        /// </summary>
        private bool blocked;
        private bool arrived;
        private bool fastArriving;
        /// <summary>
        /// False until a first pose is applied, and cleared again whenever the network state is
        /// rebound, so that the next pose snaps rather than smooths.
        /// </summary>
        private bool hasReplicatedPose;
        /// <summary>
        /// Makes the Clear or Failed stop message go out once per attempt; arrival and blockage
        /// also set it because they already sent a stopped message.
        /// </summary>
        private bool terminalStopPublished;
        private int lastResetCount;
        /// <summary>
        /// Once SetLayout receives a non-null layout, ResolveReferences stops copying the layout
        /// from the obstruction map.
        /// </summary>
        private bool goalLayoutResolved;
        private float currentMoveSpeed;
        /// <summary>
        /// Only ever raised during an attempt, by UpdateChallengeIndex; both reset paths set it
        /// back to zero.
        /// </summary>
        private uint challengeIndex;
        // The authoritative stop response; null after its interval has been crossed.
        private StopCartMotion stopMotion;
        // Guards against applying the same stop event twice.
        private ulong stopEventId;
        /// <summary>
        /// In the code below, only whether this is zero or positive matters: zero applies each
        /// received pose directly, and a positive value routes poses through poseSmoother.
        /// </summary>
        [Header("Network follow")]
        [SerializeField]
        [Tooltip("0 이면 받은 자세로 바로 간다(시험용). 0보다 크면 받은 자세 사이를 일정한 빠르기로 잇는다(ITEM_38).")]
        [Min(0f)]
        private float followSharpness = 18f;
        private readonly ReplicatedPoseSmoother poseSmoother = new ReplicatedPoseSmoother();
        /// <summary>
        /// One-shot guard for PublishStopCartPause; it clears when the carriage moves at a positive
        /// speed, when a new stop begins, or when stop motion is cleared.
        /// </summary>
        private bool stopPausePublished;
        // The cart trains follow a trail recorded at this carriage.
        public CarriageTrail Trail { get; } = new CarriageTrail();
        /// <summary>
        /// A horizontal jump longer than 4 units between recordings, compared as squared lengths
        /// against 16, restarts the trail instead of extending it.
        /// </summary>
        private const float TrailTeleportDistance = 4f;
        private const float CenterTolerance = 0.001f;

        public bool IsFastArriving => fastArriving;
        public bool HasArrived => arrived;
        public bool IsBlocked => blocked;
        public StageLayoutData GoalLayout => goalLayout;

        /// <summary>
        /// Passing null also clears goalLayoutResolved, which lets ResolveReferences pull the
        /// layout from the obstruction map again.
        /// </summary>
        internal void SetLayout(StageLayoutData current)
        {
            goalLayout = current;
            goalLayoutResolved = current != null;
        }

        public KingConfig Config => config;

        public float CurrentMoveSpeed => currentMoveSpeed;

        /// <summary>
        /// Only the InProgress state counts; with no StageManager in the scene this is false, so
        /// the authority never advances.
        /// </summary>
        public bool IsParading =>
            ResolveStageManager() != null && ResolveStageManager().CurrentState == StageStateType.InProgress;

        /// <summary>The cell the king carriage will commit to next, when mid-motion.</summary>
        public Vector2Int? PendingTargetCell =>
            hasPendingTarget ? RoadGrid.WorldToCell(pendingTarget) : null;

        /// <summary>
        /// Values below 1 count as 1, so the minimum kept distance is 2 units; for example, a
        /// trailLength of 20 gives 40.
        /// </summary>
        private float TrailKeepDistance => Mathf.Max(1, trailLength) * 2f;

        /// <summary>True when the carriage stands at `cell` right now, or is committed to move into it.</summary>
        public bool Occupies(Vector2Int cell)
        {
            // Checks are made in order: the cell currently stood on, then a committed target, then
            // heading inference. Heading inference applies only to followers, which never set a
            // pending target because AdvanceAt returns early there.
            var current = RoadGrid.WorldToCell(transform.position);
            if (cell == current)
            {
                return true;
            }

            if (hasPendingTarget)
            {
                return RoadGrid.WorldToCell(pendingTarget) == cell;
            }

            return !NetworkAuthority.IsAuthority && IsHeadingInto(cell, current);
        }

        // A follower can still stand on its cell while it is already moving into the neighbouring
        // one; it counts as entering that cell once it is past the centre of its own cell.
        private bool IsHeadingInto(Vector2Int cell, Vector2Int current)
        {
            var forward = transform.forward;
            // Snaps the facing to its dominant horizontal axis, with ties going to x; for example,
            // a forward of (0.6, 0, 0.8) gives (0, 1).
            var direction = Mathf.Abs(forward.x) >= Mathf.Abs(forward.z)
                ? new Vector2Int(forward.x >= 0f ? 1 : -1, 0)
                : new Vector2Int(0, forward.z >= 0f ? 1 : -1);
            if (current + direction != cell)
            {
                return false;
            }

            // Projects the offset from the current cell's centre onto the snapped direction; for
            // example, being 0.3 past the centre along +x gives 0.3, which exceeds 0.001 and
            // counts as entering.
            var progress = transform.position - RoadGrid.CellToWorld(current, 0f);
            return (progress.x * direction.x) + (progress.z * direction.y) > CenterTolerance;
        }

        private void Awake()
        {
            // Runs before the start pose is captured, so resets return to the aligned placement.
            AlignCampaignStart();
            startPosition = transform.position;
            startRotation = transform.rotation;
            Trail.Reset(transform.position, transform.forward);
            ResolveReferences();
            // Adds the two companion components only when they are absent, so a prefab that
            // already carries them keeps its own configured instances.
            if (GetComponent<KingHeadReaction>() == null)
            {
                gameObject.AddComponent<KingHeadReaction>();
            }

            if (GetComponent<ProcessionPassTracker>() == null)
            {
                gameObject.AddComponent<ProcessionPassTracker>();
            }
        }

        // In a campaign run, shift the composed train so its craft cart stands on the
        // authored start position of the stage.
        private void AlignCampaignStart()
        {
            // Does nothing unless the run mode is Campaign and the scene's role allows
            // synchronisation.
            if (AdvanceLink.Session.Run?.Mode != RunMode.Campaign
                || !CallaDex.Core.RuntimeSceneRoles.CanSynchronize(gameObject.scene.name))
                return;
            var composer = GetComponentInParent<CartTrainComposer>();
            if (composer == null)
                return;
            // Includes inactive carts. Only the first Craft cart is considered, and the method
            // returns after it whether or not a start position was found.
            foreach (var cart in composer.TrainRoot.GetComponentsInChildren<TrainCart>(true))
            {
                if (cart.Role != CartRole.Craft)
                    continue;
                // Uses the first RoadStartupLayout in any root object of this scene that reports a
                // start. The vertical offset is zeroed, so the train shifts only horizontally.
                foreach (var root in gameObject.scene.GetRootGameObjects())
                    foreach (var startup in root.GetComponentsInChildren<RoadStartupLayout>())
                        if (startup.TryGetStartPosition(out var start))
                        {
                            var offset = start - cart.transform.position;
                            offset.y = 0f;
                            composer.TrainRoot.position += offset;
                            return;
                        }
                return;
            }
        }

        private void OnEnable()
        {
            // Re-resolves and rebinds here so an enabled carriage is subscribed before its first
            // Update.
            ResolveReferences();
            BindKingManager();
            BindNetworkState();
        }

        private void OnDisable()
        {
            // Unsubscribing stops resets from reaching a disabled carriage, and nulling the field
            // makes BindKingManager subscribe again on the next enable.
            if (boundKingManager != null)
            {
                boundKingManager.OnKingReset -= ResetToStart;
                boundKingManager = null;
            }
        }

        private void Update()
        {
            // The simulation clock freezes while the host pauses.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            // Repeated every advancing frame so that scene objects created later, or a replaced
            // StageReplication.Current, are picked up without a restart.
            ResolveReferences();
            BindKingManager();
            BindNetworkState();
            if (!NetworkAuthority.IsAuthority)
            {
                // A follower only mirrors the pose the authority publishes.
                FollowReplicatedPose();
            }
            else if (IsParading)
            {
                Advance(SimulationTime.deltaTime);
            }
            else
            {
                // While the authority is not parading, a Clear or Failed stage gets one terminal
                // stop message; any other state leaves the carriage standing without publishing.
                var current = ResolveStageManager();
                if (current != null && current.CurrentState is StageStateType.Clear or StageStateType.Failed)
                {
                    PublishTerminalStop();
                }
            }

            // Runs on both roles after movement, so a follower's trail is built from its mirrored
            // pose.
            RecordTrail();
        }

        public void Advance(float deltaTime)
        {
            // Uses the authority clock when one is present and simulation time otherwise; the stop
            // motion is evaluated against this same clock.
            AdvanceAt(deltaTime, AdvanceLink.Current.Authority?.Now ?? SimulationTime.timeAsDouble);
        }

        public void AdvanceAt(float deltaTime, double now)
        {
            // Ignores non-finite or non-positive inputs, as well as a carriage already latched as
            // arrived or blocked.
            if (!NetworkAuthority.IsAuthority || !float.IsFinite(deltaTime) || deltaTime <= 0f
                || !double.IsFinite(now) || arrived || blocked)
            {
                return;
            }

            var stage = ResolveStageManager();
            if (stage != null && stage.CurrentState is StageStateType.Clear or StageStateType.Failed)
            {
                return;
            }

            if (pathProvider == null)
            {
                currentMoveSpeed = 0f;
                return;
            }

            // ResolveMoveSpeed also sets fastArriving as a side effect, and an active stop motion
            // may then clear it.
            var baseSpeed = ResolveMoveSpeed();
            float speed;
            float distance;
            // The stop motion computes both the rate and the distance from the base speed; the
            // distance covers the interval from now minus deltaTime to now.
            if (stopMotion != null)
            {
                // Read the stop motion's current rate, then integrate the exact elapsed segment
                // so a large step still ends inside the stop interval.
                speed = stopMotion.Speed(now, baseSpeed);
                distance = stopMotion.Distance(now - deltaTime, now, baseSpeed);
                if (stopMotion.Active(now))
                {
                    fastArriving = false;
                }

                // The final frame's distance has already been taken from the motion, so clearing
                // it here affects only the following frames.
                if (now >= stopMotion.EndsAt)
                {
                    // The stop interval is over: movement resumes at the ordinary speed.
                    stopMotion = null;
                }
            }
            else
            {
                speed = baseSpeed;
                distance = Mathf.Max(0f, speed * deltaTime);
            }

            currentMoveSpeed = speed;
            var remainingMovement = distance;
            // A non-positive distance, for example while a stop motion holds the carriage, reports
            // a speed of zero and sends at most one paused message.
            if (remainingMovement <= 0f)
            {
                currentMoveSpeed = 0f;
                PublishStopCartPause();
                return;
            }

            var moved = false;
            var tiles = 0;
            while (remainingMovement > Mathf.Epsilon && tiles < MaxTilesPerAdvance)
            {
                if (!hasPendingTarget)
                {
                    // A failure before the carriage first departs only waits and can retry next
                    // frame; after departure, it latches a blockage.
                    if (!pathProvider.TryGetNextTile(transform.position, transform.forward, out pendingTarget))
                    {
                        fastArriving = false;
                        currentMoveSpeed = 0f;
                        if (!hasDeparted)
                        {
                            break;
                        }

                        StopForBlockage();
                        break;
                    }

                    hasPendingTarget = true;
                    hasDeparted = true;
                }

                var delta = pendingTarget - transform.position;
                var distanceToTarget = delta.magnitude;
                // A target already reached is snapped onto and released, which uses a loop pass
                // but no distance.
                if (distanceToTarget <= Mathf.Epsilon)
                {
                    transform.position = pendingTarget;
                    hasPendingTarget = false;
                }
                else
                {
                    var direction = delta / distanceToTarget;
                    // The step is clipped to the target so a tile is never overshot, and the rest
                    // carries over to the next target; for example, 1.5 units remaining with a
                    // target 1.0 away moves 1.0 and keeps 0.5.
                    var step = Mathf.Min(distanceToTarget, remainingMovement);
                    var candidate = transform.position + (direction * step);
                    // Blocks when either the current cell or the cell the step would end in has a
                    // standing node, leaving the carriage where it stands.
                    if (obstructionMap != null
                        && (obstructionMap.HasStandingNode(RoadGrid.WorldToCell(transform.position))
                            || obstructionMap.HasStandingNode(RoadGrid.WorldToCell(candidate))))
                    {
                        StopForBlockage();
                        return;
                    }

                    transform.position = candidate;
                    SetForward(direction);
                    RecordTrail();
                    remainingMovement -= step;
                    moved = true;
                    // Arrival is checked after every step, so entering the goal cell stops the
                    // carriage at once, even before it reaches the tile centre.
                    if (CheckArrival())
                    {
                        StopForArrival();
                        return;
                    }

                    // Within epsilon of the target, the position is snapped exactly so that small
                    // float errors do not build up from tile to tile.
                    if (step + Mathf.Epsilon >= distanceToTarget)
                    {
                        transform.position = pendingTarget;
                        hasPendingTarget = false;
                        RecordTrail();
                    }
                }

                tiles++;
            }

            // A pose is published only when something moved. If the rate read at now is zero while
            // the integrated distance was positive, a paused message is sent instead.
            if (moved)
            {
                if (currentMoveSpeed <= 0f)
                {
                    PublishStopCartPause();
                    return;
                }

                stopPausePublished = false;
                boundNetworkState?.PublishCarriagePose(transform.position, transform.forward);
            }
        }

        /// <summary>
        /// Starts the authoritative stop motion for an event; repeated event ids are ignored.
        /// </summary>
        public void BeginStopCartEffect(ulong eventId, double startedAt)
        {
            // Ignored on followers, for event id 0, for the id already applied, and for a start
            // time that is non-finite or not positive.
            if (!NetworkAuthority.IsAuthority || eventId == 0UL || eventId == stopEventId
                || !double.IsFinite(startedAt) || startedAt <= 0d)
            {
                return;
            }

            stopEventId = eventId;
            // The motion starts from the speed the carriage had at the moment of the call.
            stopMotion = new StopCartMotion(startedAt, currentMoveSpeed, null);
            stopPausePublished = false;
            fastArriving = false;
            Debug.Log($"stop_cart_motion_started: event={eventId}, initial_speed={currentMoveSpeed}, " +
                      $"at={startedAt}");
        }

        /// <summary>ITEM_53: a cart that has stopped says `Paused`, once, from where it stands.</summary>
        private void PublishStopCartPause()
        {
            // Prevents a stream of identical paused messages while the carriage stays stopped
            // across many frames.
            if (stopPausePublished)
            {
                return;
            }

            stopPausePublished = true;
            boundNetworkState?.PublishCarriageStopped(transform.position, transform.forward);
        }

        private void ClearStopCartMotion()
        {
            // Resets stopEventId to zero, so an event id seen before can be accepted again after
            // arrival, blockage, a terminal stop or a reset.
            currentMoveSpeed = 0f;
            stopMotion = null;
            stopEventId = 0UL;
            stopPausePublished = false;
        }

        private float ResolveMoveSpeed()
        {
            // Falls back to stage 1 when no goal layout is known.
            var stage = goalLayout != null ? goalLayout.StageNumber : 1;
            // Stage number 100 always uses one player; otherwise the session's player count is
            // used, or 2 when there is no session manager.
            var playerCount = stage == 100
                ? 1
                : PlayerSessionManager.Resolve()?.Players.Count ?? 2;
            // The challenge layout always balances as stage 1, and other stages go through
            // DemoStage.BalanceStageNumber.
            var balanceStage = stage == ChallengeChunkContract.LayoutNumber
                ? 1 : DemoStage.BalanceStageNumber(stage);
            var speed = config != null ? config.GetMoveSpeedFor(playerCount, balanceStage) : KingConfig.DefaultMoveSpeed;
            // The endless and challenge layouts replace the configured speed entirely; both prefer
            // the active room's roster count over the session's player count.
            if (stage == EndlessFlatMap.LayoutNumber)
            {
                speed = EndlessDifficulty.Speed(AdvanceLink.Session.Run?.Segment ?? 1U,
                    RoomSession.Current.IsActive ? RoomSession.Current.Roster.Count : playerCount);
            }
            else if (stage == ChallengeChunkContract.LayoutNumber)
            {
                // SpeedMilli returns thousandths, so dividing by 1000 gives units per second.
                speed = ChallengeChunkContract.SpeedMilli(
                    RoomSession.Current.IsActive
                        ? RoomSession.Current.Roster.Count
                        : playerCount,
                    UpdateChallengeIndex()) / 1000f;
            }
            // Applied after every branch above; for example, 0.4 becomes 0.24.
            if (stage == 100)
            {
                speed *= 0.6f;
            }

            // The completed-road boost does not apply to challenge chunks.
            var canReachGoal = stage != ChallengeChunkContract.LayoutNumber
                && goalLayout != null
                && goalLayout.HasGoal
                && pathProvider != null
                && pathProvider.CanReachGoal(
                    transform.position,
                    transform.forward,
                    goalLayout.GoalCell,
                    hasPendingTarget ? pendingTarget : null);
            // The boost applies only when the goal is reachable and the boost is faster; for
            // example, 0.5 against 4.5 gives 4.5, but a computed speed of 5 stays at 5 and
            // fastArriving is false.
            var fastSpeed = config != null ? config.CompletedRoadMoveSpeed : KingConfig.DefaultCompletedRoadMoveSpeed;
            fastArriving = canReachGoal && fastSpeed > speed;
            return fastArriving ? fastSpeed : speed;
        }

        // The challenge chunk index never goes back within an attempt.
        private uint UpdateChallengeIndex()
        {
            // Integer division of the positive road row by the chunk length, kept through Math.Max
            // so that stepping back never lowers the index.
            var cell = RoadGrid.WorldToCell(transform.position);
            if (cell.y > 0)
            {
                challengeIndex = Math.Max(challengeIndex, (uint)(cell.y / ChallengeChunkContract.ChunkLength));
            }

            return challengeIndex;
        }

        public void ResetToStart()
        {
            // ITEM_38: a reset replicates as pose; every follower applies it through
            // ApplyReplicatedReset and never runs this method itself.
            if (!NetworkAuthority.IsAuthority)
            {
                return;
            }

            // Restores the pose captured in Awake and clears every piece of attempt state. It then
            // publishes the reset so that followers snap through their reset count.
            transform.SetPositionAndRotation(startPosition, startRotation);
            challengeIndex = 0U;
            Trail.Reset(transform.position, transform.forward);
            ClearMovementState();
            terminalStopPublished = false;
            pathProvider?.ResetPath();
            boundNetworkState?.PublishCarriageReset(transform.position, transform.forward);
        }

        /// <summary>
        /// Follower-side application of the host's reset.
        /// </summary>
        public void ApplyReplicatedReset(Vector3 position, Vector3 forward)
        {
            if (NetworkAuthority.IsAuthority)
            {
                return;
            }

            // The carriage's own authored start is deliberately left alone; this transform is only
            // this client's rendering placement.
            transform.SetPositionAndRotation(position, RotationFromForward(forward, transform.rotation));
            // Mirrors ResetToStart's clearing on the follower, and also seeds the replicated pose
            // and snaps the smoother so that nothing interpolates from the old placement.
            challengeIndex = 0U;
            Trail.Reset(transform.position, transform.forward);
            replicatedPosition = position;
            replicatedRotation = transform.rotation;
            hasReplicatedPose = true;
            poseSmoother.Snap(transform.position, transform.rotation, SimulationTime.timeAsDouble);
            ClearMovementState();
            terminalStopPublished = false;
            pathProvider?.ResetPath();
        }

        private void FollowReplicatedPose()
        {
            // Without a network state or a first pose, the carriage keeps its current transform.
            var state = boundNetworkState;
            if (state == null || !state.CarriagePoseAvailable)
            {
                return;
            }

            // ITEM_19: reconstruct from the same single floats the server publishes.
            var position = state.CarriagePosition;
            // Only the yaw is replicated, so pitch and roll are always zero on followers.
            var rotation = Quaternion.Euler(0f, state.CarriageYaw, 0f);
            // The first pose, or a new reset count, snaps the carriage instead of smoothing.
            var resetArrived = hasReplicatedPose && state.CarriageResetCount != lastResetCount;
            if (!hasReplicatedPose || resetArrived)
            {
                ApplyReplicatedReset(position, rotation * Vector3.forward);
                // Recorded on the first pose as well, so that only a later change in the count is
                // treated as a reset.
                lastResetCount = state.CarriageResetCount;
                return;
            }

            replicatedPosition = position;
            replicatedRotation = rotation;
            if (followSharpness <= 0f)
            {
                // Instant apply preserved for the smoothing-off comparison described by ITEM_38.
                transform.SetPositionAndRotation(replicatedPosition, replicatedRotation);
                return;
            }

            // Push and Sample use the same clock value, so the smoother sees each received pose at
            // the time it is sampled.
            var now = SimulationTime.timeAsDouble;
            poseSmoother.Push(replicatedPosition, replicatedRotation, now);
            poseSmoother.Sample(now, out var smoothedPosition, out var smoothedRotation);
            transform.SetPositionAndRotation(smoothedPosition, smoothedRotation);
        }

        private bool CheckArrival()
        {
            // True only when the carriage's current cell equals the goal cell of a layout that has
            // a goal.
            return goalLayout != null
                && goalLayout.HasGoal
                && RoadGrid.WorldToCell(transform.position) == goalLayout.GoalCell;
        }

        private void StopForArrival()
        {
            // No guard is needed here, because AdvanceAt returns early once arrived is set. The
            // king manager is told after the stop is published.
            ClearStopCartMotion();
            arrived = true;
            fastArriving = false;
            hasPendingTarget = false;
            terminalStopPublished = true;
            boundNetworkState?.PublishCarriageStopped(transform.position, transform.forward);
            ResolveKingManager()?.NotifyArrivedAtDestination();
        }

        private void StopForBlockage()
        {
            // Whichever latch comes first wins, so later blockage calls are no-ops.
            if (blocked || arrived)
            {
                return;
            }

            ClearStopCartMotion();
            blocked = true;
            fastArriving = false;
            hasPendingTarget = false;
            terminalStopPublished = true;
            boundNetworkState?.PublishCarriageStopped(transform.position, transform.forward);
            ResolveKingManager()?.NotifyOverturnRisk();
        }

        private void PublishTerminalStop()
        {
            // Stop motion is cleared on every call, but the stopped message goes out only once
            // until a reset.
            ClearStopCartMotion();
            if (terminalStopPublished)
            {
                return;
            }

            terminalStopPublished = true;
            hasPendingTarget = false;
            fastArriving = false;
            boundNetworkState?.PublishCarriageStopped(transform.position, transform.forward);
        }

        private void RecordTrail()
        {
            var position = transform.position;
            // Only horizontal displacement counts toward the teleport test.
            var step = position - Trail.Head;
            step.y = 0f;
            // A trail with fewer than two points, or a jump of more than 4 units, restarts from
            // the current position and facing.
            if (Trail.Count < 2 || step.sqrMagnitude > TrailTeleportDistance * TrailTeleportDistance)
            {
                // A nearly empty trail, or a reset that relocated the carriage: history of an older
                // placement would draw a bogus segment across it (ITEM_37).
                Trail.Reset(position, transform.forward);
            }
            else
            {
                Trail.Record(position);
            }

            // Trimmed after every recording, so the trail never holds more than TrailKeepDistance
            // behind the head.
            Trail.TrimOlderThan(TrailKeepDistance);
        }

        private void ClearMovementState()
        {
            // Clears all latches and any stop motion; a reset is the only way out of an arrived or
            // blocked state.
            ClearStopCartMotion();
            hasPendingTarget = false;
            hasDeparted = false;
            blocked = false;
            arrived = false;
            fastArriving = false;
        }

        private void SetForward(Vector3 forward)
        {
            // Flattens the direction onto the ground plane and leaves the rotation unchanged when
            // the result is nearly zero, as with a purely vertical step.
            forward = Vector3.ProjectOnPlane(forward, Vector3.up);
            if (forward.sqrMagnitude > Mathf.Epsilon)
            {
                transform.rotation = Quaternion.LookRotation(forward.normalized, Vector3.up);
            }
        }

        private static Quaternion RotationFromForward(Vector3 forward, Quaternion fallback)
        {
            forward = Vector3.ProjectOnPlane(forward, Vector3.up);
            // Same flattening as SetForward, but it returns the fallback rotation instead of
            // keeping the transform's rotation.
            return forward.sqrMagnitude > Mathf.Epsilon ? Quaternion.LookRotation(forward.normalized, Vector3.up) : fallback;
        }

        private void ResolveReferences()
        {
            if (pathProvider == null)
            {
                // The inspector slot is tried first; if it is not a provider, the first
                // IKingPathProvider component on this object is used and stored back into the
                // slot.
                pathProvider = pathProviderSource as IKingPathProvider;
                if (pathProvider == null)
                {
                    // Fall back to any path provider on this object.
                    foreach (var behaviour in GetComponents<MonoBehaviour>())
                    {
                        if (behaviour is IKingPathProvider candidate)
                        {
                            pathProviderSource = behaviour;
                            pathProvider = candidate;
                            break;
                        }
                    }
                }
            }

            if (obstructionMap == null)
            {
                // Each scene lookup runs only while its field is null, so assigned or
                // already-found references are kept.
                obstructionMap = SceneObjects<StageObstructionMap>.FindAny();
            }

            if (stageManager == null)
            {
                stageManager = SceneObjects<StageManager>.FindAny();
            }

            if (kingManager == null)
            {
                kingManager = SceneObjects<KingManager>.FindAny();
            }

            // The layout is copied at most until one is resolved; later changes to the obstruction
            // map's layout are not picked up.
            if (!goalLayoutResolved
                && obstructionMap != null
                && obstructionMap.Layout != null)
            {
                SetLayout(obstructionMap.Layout);
            }
        }

        private StageManager ResolveStageManager()
        {
            if (stageManager == null)
            {
                stageManager = SceneObjects<StageManager>.FindAny();
            }

            return stageManager;
        }

        private KingManager ResolveKingManager()
        {
            if (kingManager == null)
            {
                kingManager = SceneObjects<KingManager>.FindAny();
            }

            return kingManager;
        }

        private void BindKingManager()
        {
            var current = ResolveKingManager();
            // Moves the reset subscription to a newly found manager, and the unsubscribe before it
            // prevents a double subscription.
            if (boundKingManager == current)
            {
                return;
            }

            if (boundKingManager != null)
            {
                boundKingManager.OnKingReset -= ResetToStart;
            }

            boundKingManager = current;
            if (boundKingManager != null)
            {
                boundKingManager.OnKingReset += ResetToStart;
            }
        }

        private void BindNetworkState()
        {
            var current = StageReplication.Current;
            if (ReferenceEquals(boundNetworkState, current))
            {
                return;
            }

            boundNetworkState = current;
            // Any change of network state forces the next received pose to snap instead of
            // smoothing.
            hasReplicatedPose = false;
            if (boundNetworkState == null)
            {
                return;
            }

            if (NetworkAuthority.IsAuthority)
            {
                // The authority immediately announces its current pose as stopped, so the new
                // state has a pose before any movement happens.
                boundNetworkState.PublishCarriageStopped(transform.position, transform.forward);
            }
            else if (boundNetworkState.CarriagePoseAvailable)
            {
                // ITEM_38: a follower that starts or joins on the parade should not keep
                // the start-time pose it happened to hold.
                FollowReplicatedPose();
            }
        }
    }

    /// <summary>Designer-facing authored values for king mood, movement, and start-road length.</summary>
    [CreateAssetMenu(menuName = "CallaDex/King Config", fileName = "KingConfig")]
    public sealed class KingConfig : ScriptableObject
    {
        /// <summary>
        /// One override entry for the start-road length, matched against the balanced stage number.
        /// </summary>
        [Serializable]
        private struct StageStartRoadLength
        {
            public int stage;
            public int length;
        }

        [Header("왕 기분")]
        [SerializeField]
        [Min(0f)]
        private float maxMood = DefaultMaxMood;
        [SerializeField]
        [Min(0f)]
        private float moodDecayPerSecond = DefaultMoodDecayPerSecond;
        /// <summary>
        /// Multipliers indexed by player count, with the first entry for one player; counts beyond
        /// the array use the last entry.
        /// </summary>
        [Tooltip("1인부터 순서대로 자연 감소에 적용할 배율. 공물과 머리 접촉 손실에는 적용하지 않는다.")]
        [SerializeField]
        private float[] moodDecayByPlayerCount = { 0.4f, 0.6f, 0.8f, 1f };

        [SerializeField]
        [Min(0f)]
        private float moodAfterExecution = DefaultMoodAfterExecution;

        [Header("마차 이동")]
        [SerializeField]
        [Min(0f)]
        private float moveSpeed = DefaultMoveSpeed;

        [SerializeField]
        [Min(0f)]
        private float soloMoveSpeed = DefaultSoloMoveSpeed;

        [SerializeField]
        [Min(0f)]
        private float speedBonusPerExtraPlayer = DefaultSpeedBonusPerExtraPlayer;

        [SerializeField]
        [Min(0f)]
        private float stageSpeedIncrease = DefaultStageSpeedIncrease;

        [SerializeField]
        [Min(0f)]
        private float completedRoadMoveSpeed = DefaultCompletedRoadMoveSpeed;

        [Header("시작 도로")]
        [SerializeField]
        [Min(1)]
        private int startRoadLength = DefaultStartRoadLength;

        /// <summary>
        /// The default overrides give stages 0 and 7 a start road of 11; every other stage falls
        /// back to startRoadLength.
        /// </summary>
        [SerializeField]
        private StageStartRoadLength[] startRoadLengthByStage =
        {
            new StageStartRoadLength { stage = 0, length = 11 },
            new StageStartRoadLength { stage = 7, length = 11 },
        };

        /// <summary>
        /// These defaults both initialise the serialized fields and serve as fallbacks when the
        /// mover has no config.
        /// </summary>
        public const float DefaultMaxMood = 100f;
        public const float DefaultMoodDecayPerSecond = 1f;
        public const float DefaultMoodAfterExecution = 50f;
        public const float DefaultMoveSpeed = 0.4f;
        public const float DefaultSoloMoveSpeed = 0.1f;
        public const float DefaultSpeedBonusPerExtraPlayer = 0.1f;
        public const float DefaultStageSpeedIncrease = 0.005f;
        public const float DefaultCompletedRoadMoveSpeed = 4.5f;
        public const int DefaultStartRoadLength = 8;

        public float MaxMood => maxMood;
        public float MoodDecayPerSecond => moodDecayPerSecond;
        public float MoodAfterExecution => moodAfterExecution;
        public float MoveSpeed => moveSpeed;
        public float SoloMoveSpeed => soloMoveSpeed;
        public float SpeedBonusPerExtraPlayer => speedBonusPerExtraPlayer;
        public float StageSpeedIncrease => stageSpeedIncrease;
        public float CompletedRoadMoveSpeed => completedRoadMoveSpeed;
        public int StartRoadLength => startRoadLength;

        /// <summary>인원수에 맞춘 초당 자연 감소량을 반환한다.</summary>
        public float GetMoodDecayFor(int playerCount)
        {
            // An empty or missing table gives the unscaled decay.
            if (moodDecayByPlayerCount == null || moodDecayByPlayerCount.Length == 0)
            {
                return moodDecayPerSecond;
            }

            // For example, 3 players give index 2 and 0.8; 6 players clamp to index 3 and 1.0; 0
            // players clamp to index 0 and 0.4. Negative multipliers are floored at zero.
            var index = Mathf.Clamp(playerCount, 1, moodDecayByPlayerCount.Length) - 1;
            return moodDecayPerSecond * Mathf.Max(0f, moodDecayByPlayerCount[index]);
        }

        public float GetMoveSpeedFor(int playerCount, int stageNumber)
        {
            var players = Mathf.Max(1, playerCount);
            // The balance mapping is applied here to whatever stage number is passed in.
            var stage = DemoStage.BalanceStageNumber(stageNumber);
            var baseSpeed = players == 1 ? soloMoveSpeed : moveSpeed;
            // Each stage after the first adds the increase; for example, two players at a balance
            // stage of 3 with the defaults give 0.4 + 2 × 0.005 = 0.41.
            var stageSpeed = baseSpeed + Mathf.Max(0, stage - 1) * Mathf.Max(0f, stageSpeedIncrease);
            // Two players get no bonus; from three on, every player past the second counts, e.g.
            // three players with bonus 0.1 give ×1.1.
            var extraPlayers = players <= 2 ? 0 : players - 2;
            // For example, four players with a bonus of 0.1 give a factor of 1.2.
            return stageSpeed * (1f + (extraPlayers * Mathf.Max(0f, speedBonusPerExtraPlayer)));
        }

        public int GetStartRoadLengthFor(int stageNumber)
        {
            var stage = DemoStage.BalanceStageNumber(stageNumber);
            if (startRoadLengthByStage != null)
            {
                // The first entry whose stage matches is used, so duplicate stages after it are
                // ignored.
                foreach (var entry in startRoadLengthByStage)
                {
                    if (entry.stage == stage)
                    {
                        // At least one start-road tile.
                        return Mathf.Max(1, entry.length);
                    }
                }
            }

            // Also guaranteed to be at least one tile when no entry matches.
            return Mathf.Max(1, startRoadLength);
        }
    }

    /// <summary>
    /// Record of one authoritative explosion mood response applied to the king.
    /// </summary>
    public readonly struct KingExplosionMoodEvent
    {
        /// <summary>
        /// All fields are set once in the constructor, and the struct carries values only, with no
        /// behaviour.
        /// </summary>
        public readonly uint RunId;
        public readonly uint AttemptId;
        public readonly ulong ExplosionId;
        public readonly double StartedAt;
        public readonly double AppliedTotal;
        public readonly double At;
        public readonly string Kind;
        public readonly string Reason;

        public KingExplosionMoodEvent(
            uint runId, uint attemptId, ulong explosionId, double startedAt, double appliedTotal, double at,
            string kind, string reason)
        {
            RunId = runId;
            AttemptId = attemptId;
            ExplosionId = explosionId;
            StartedAt = startedAt;
            AppliedTotal = appliedTotal;
            At = at;
            Kind = kind;
            Reason = reason;
        }
    }
}
