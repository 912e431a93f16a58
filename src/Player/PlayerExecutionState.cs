using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Combat;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Player
{
    /// <summary>
    /// Keeps local and replicated players in sync with session-owned execution state.
    /// </summary>
    [DefaultExecutionOrder(250)]
    public class PlayerExecutionState : MonoBehaviour, ICombatTarget
    {
        [Tooltip("세션에서 이 플레이어를 찾는 데 쓰는 id. PlayerCarry와 같은 값이어야 한다.")]
        [SerializeField] private int playerId;

        /// <summary>Stable session identity, also exposed by the death corpse so everyone targets one id.</summary>
        public int PlayerId => playerId;

        /// <summary>Assigns this playable character to its session seat before replication recovery runs.</summary>
        public void AssignPlayerId(int seat)
        {
            playerId = seat;
            TryBindSession();
            SyncLifeState();
        }

        /// <summary>Raised whenever this player is executed, so other systems can react without polling.</summary>
        public event System.Action<PlayerExecutionState> OnExecuted;

        /// <summary>Raised whenever this player is revived.</summary>
        public event System.Action<PlayerExecutionState> OnRevived;

        /// <summary>Whether this player is currently executed.</summary>
        public bool IsExecuted { get; private set; }

        /// <summary>The point the most recent execution landed on, in world coordinates.</summary>
        public Vector3 DownedPosition { get; private set; }

        /// <summary>
        /// The ground height resolved for the current downed pose. NaN while no ground has been found.
        /// </summary>
        public float DownedGroundHeight { get; private set; } = float.NaN;

        private const float GroundProbeDistance = 10f;
        private const float DownedGroundProbeDistance = 50f;
        private const float MinimumDownedGroundNormalY = 0.25f;
        private const float DownedGroundRetryInterval = 0.15f;

        [Tooltip("처형되면 끌 컴포넌트들. 이동·상호작용·드롭을 넣는다.")]
        [SerializeField] private MonoBehaviour[] disabledWhileExecuted;

        [Header("쓰러짐")]
        [Tooltip("쓰러질 때 눕힐 각도. 캡슐이므로 X축 90도면 옆으로 눕는다.")]
        [SerializeField] private Vector3 downedRotation = new Vector3(90f, 0f, 0f);
        [SerializeField] private float downedHeightAboveGround = 0.364f;
        [SerializeField, Tooltip("누운 몸 충돌의 반지름(m). 엎드린 몸 두께의 절반쯤이라 바닥에 닿고 동료가 그 위에 설 수 있다(ART_18).")]
        [Min(0.05f)] private float downedBodyRadius = 0.3f;
        [SerializeField] private LayerMask groundMask = ~0;
        [Header("시점")]
        [Tooltip("처형 시 쓰러진 지점으로 옮길 카메라. 비우면 시점은 건드리지 않는다.")]
        [SerializeField] private Transform viewpoint;
        [Tooltip("쓰러진 지점 기준 시점 오프셋.")]
        [SerializeField] private Vector3 viewpointOffset = new Vector3(0f, 6f, -6f);

        private PlayerSessionManager boundSession;
        private bool lifeStateSyncPending;
        private CharacterController characterController;
        private Quaternion aliveRotation;

        private PlayerDownedAnimation downedAnimation;
        private Animator pausedAnimator;
        private float animationSpeedBeforeExecution;
        private bool pendingInventoryDrop;
        private bool pendingDownedGroundSnap;
        private bool releaseGroundSnap;
        private Vector3 replicatedReleasePosition;
        private bool hasReplicatedReleasePosition;
        private float nextDownedGroundProbeTime;
        private float challengeViewAt;
        // The character controller's standing shape, kept so the downed pose can reshape the
        // collider and put it back afterwards.
        private float standingHeight;
        private float standingRadius;
        private Vector3 standingCenter;
        private bool standingShapeKnown;
        private CorpseSpawnPosition corpseSpawn;
        private StageObstructionMap corpseSpawnMap;

        private CorpseSpawnPosition CorpseSpawn()
        {
            // The cache is reused only while its map lives in this player's scene; Revive clears
            // both fields so a new stage gets a fresh lookup.
            if (corpseSpawnMap != null && corpseSpawnMap.gameObject.scene == gameObject.scene)
            {
                return corpseSpawn;
            }
            // Only a map with a Layout is taken; with none in the scene this returns null and
            // callers skip the floor correction.
            foreach (StageObstructionMap candidate in FindObjectsByType<StageObstructionMap>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene == gameObject.scene && candidate.Layout != null)
                {
                    corpseSpawnMap = candidate;
                    corpseSpawn = new CorpseSpawnPosition(candidate);
                    return corpseSpawn;
                }
            }
            return null;
        }

        /// <summary>
        /// The capsule that stands in for the body on the ground once it has been struck down.
        /// Null until the first execution.
        /// </summary>
        public Collider DownedBody => downedBody;
        private CapsuleCollider downedBody;

        public bool TryGetDownedBodyBounds(out Bounds torso, out Bounds head)
        {
            torso = default;
            head = default;
            return IsExecuted && downedAnimation != null && downedAnimation.TryGetBodyBounds(out torso, out head);
        }

        CombatTargetKind ICombatTarget.Kind => CombatTargetKind.Player;
        bool ICombatTarget.IsCombatAlive => !IsExecuted;

        private void Awake()
        {
            SceneObjects<PlayerExecutionState>.Register(this);
            characterController = GetComponent<CharacterController>();
            aliveRotation = transform.rotation;
            CaptureStandingShape();
        }

        private void CaptureStandingShape()
        {
            if (characterController == null)
            {
                characterController = GetComponent<CharacterController>();
            }

            // The shape is read only once, so the recorded shape always belongs to the standing
            // character, never to the pose about to be entered.
            if (standingShapeKnown || characterController == null)
            {
                return;
            }

            standingHeight = characterController.height;
            standingRadius = characterController.radius;
            standingCenter = characterController.center;
            standingShapeKnown = true;
        }

        /// <summary>
        /// Shrinks the character controller for the downed pose and shapes the separate collider
        /// that stands in for the body lying on the ground.
        /// </summary>
        private void UseDownedShape()
        {
            CaptureStandingShape();

            if (characterController != null && standingShapeKnown)
            {
                // A small sphere at the origin, no thicker than the standing capsule.
                float clearanceRadius = Mathf.Min(downedBodyRadius, standingRadius) * 0.7f;
                characterController.radius = clearanceRadius;
                characterController.height = clearanceRadius * 2f;
                characterController.center = Vector3.zero;
            }

            // One collider for the whole body on the ground, added once and then only reshaped.
            // When the body stands back up it is switched off instead of removed.
            if (downedBody == null)
            {
                var child = new GameObject("DownedBody") { layer = gameObject.layer };
                child.transform.SetParent(transform, false);
                downedBody = child.AddComponent<CapsuleCollider>();
                downedBody.direction = 1;
            }

            // The standing capsule's feet and crown in the body's own frame.
            float standingBottom = standingShapeKnown
                ? standingCenter.y - standingHeight * 0.5f
                : -1f;
            // The fallback height reuses TransportedViewGrace as a number only; with no known
            // standing shape the capsule spans from -1 to 0.3 in local space, 1.3 m tall.
            float standingTop = standingShapeKnown
                ? standingCenter.y + standingHeight * 0.5f
                : TransportedViewGrace;

            downedBody.center = new Vector3(0f, (standingBottom + standingTop) * 0.5f, 0f);
            // Height is never shorter than the diameter, since a capsule whose height is below 2 *
            // radius is treated as a sphere anyway.
            downedBody.height = Mathf.Max(standingTop - standingBottom, downedBodyRadius * 2f);
            downedBody.radius = downedBodyRadius;

            if (characterController != null)
            {
                // The controller and the downed capsule share this object, so without this they
                // would push against each other as soon as the capsule is enabled.
                Physics.IgnoreCollision(characterController, downedBody, true);
            }

            RefreshDownedBody();
        }

        /// <summary>
        /// Puts the standing capsule back and hides the shape that was only there for the body on the
        /// ground, so a character that stands up again walks about on exactly what it started with.
        /// </summary>
        private void UseStandingShape()
        {
            if (characterController != null && standingShapeKnown)
            {
                characterController.radius = standingRadius;
                characterController.height = standingHeight;
                characterController.center = standingCenter;
            }

            RefreshDownedBody();
        }

        /// <summary>
        /// Enables the downed body collider only while this player is executed and the corpse is
        /// neither carried nor stored.
        /// </summary>
        public void RefreshDownedBody()
        {
            if (downedBody == null)
            {
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null)
            {
                if (corpse.Carrier != null || corpse.IsStored)
                {
                    // Once lifted or stored the body must not later snap to a stale release pose.
                    hasReplicatedReleasePosition = false;
                }
            }

            // The collider stands in for a body lying on the ground, so it is off while alive,
            // while carried and while stored.
            downedBody.enabled = IsExecuted && (corpse == null || (corpse.Carrier == null && !corpse.IsStored));
        }

        private void OnDestroy()
        {
            SceneObjects<PlayerExecutionState>.Unregister(this);
        }

        private void OnEnable()
        {
            TryBindSession();
        }

        private void TryBindSession()
        {
            // Binding happens once per enable; OnDisable drops the subscriptions and clears
            // boundSession so a later enable binds again.
            if (boundSession != null && !lifeStateSyncPending) return;

            if (boundSession == null)
            {
                boundSession = PlayerSessionManager.Resolve();
                if (boundSession == null) return;

                boundSession.OnPlayerExecuted += HandleSessionExecuted;
                boundSession.OnPlayerRespawned += HandleSessionRespawned;
                boundSession.OnPlayerReset += HandleSessionReset;
            }
            // In a networked session a player that is neither a spawned network object nor a
            // seated dedicated identity is not synced yet; the next LateUpdate call retries once
            // the binding is complete.
            if (NetworkAuthority.IsSessionActive
                && GetComponent<NetworkPlayer>() is not { IsSpawned: true }
                && GetComponent<DedicatedPlayerIdentity>() is not { Seat: >= 0 })
            {
                lifeStateSyncPending = true;
                return;
            }

            lifeStateSyncPending = false;
            SyncLifeState();
        }

        private void SyncLifeState()
        {
            PlayerInfo info = boundSession != null ? boundSession.FindBySeat(playerId) : null;
            if (info == null) return;

            if (info.LifeState == PlayerLifeState.Executed)
            {
                Execute();
            }
            else
            {
                Revive();
            }
        }

        private void OnDisable()
        {
            if (boundSession != null)
            {
                boundSession.OnPlayerExecuted -= HandleSessionExecuted;
                boundSession.OnPlayerRespawned -= HandleSessionRespawned;
                boundSession.OnPlayerReset -= HandleSessionReset;
                boundSession = null;
            }
        }

        private void HandleSessionExecuted(PlayerInfo info)
        {
            if (info == null || info.PlayerId != playerId) return;
            Execute();
        }

        private void HandleSessionRespawned(PlayerInfo info)
        {
            if (info == null || info.PlayerId != playerId) return;
            Revive();
        }

        private void HandleSessionReset(PlayerInfo info)
        {
            if (info == null || info.PlayerId != playerId) return;
            Revive();
        }

        /// <summary>
        /// Brings the character down; no-op if already executed.
        /// </summary>
        public void Execute()
        {
            if (IsExecuted) return;
            // Both flags describe a previous downed pose, so they start clear for a fresh
            // execution.
            releaseGroundSnap = false;
            hasReplicatedReleasePosition = false;

            // The yaw is derived from the character's right vector.
            Vector3 heading = transform.right;
            // Atan2(-right.z, right.x) turns the right vector back into a yaw: right = (1,0,0)
            // gives 0 degrees, right = (0,0,-1) gives 90. The yaw is taken from the right vector
            // rather than forward, which keeps the result level whatever pitch the body carries.
            aliveRotation = Quaternion.Euler(0f, Mathf.Atan2(-heading.z, heading.x) * Mathf.Rad2Deg, 0f);

            if (downedAnimation == null)
            {
                if (!TryGetComponent(out downedAnimation)) downedAnimation = gameObject.AddComponent<PlayerDownedAnimation>();
            }

            // The standing pose is captured before IsExecuted flips and before any reshaping or
            // rotation, so the animation records the upright skeleton; BeginCollapse later runs
            // only when this capture succeeded.
            bool poseReady = downedAnimation.CaptureStandingPose();
            IsExecuted = true;
            SprintChargeService.NotifyLifeChanged(this);
            GetComponent<PlayerMovement>()?.DiscardSprintChargeLife();
            DownedPosition = transform.position;
            UseDownedShape();
            PauseControls();
            if (NetworkAuthority.IsAuthority)
            {
                PlayerDropController drop = GetComponent<PlayerDropController>();
                // When the drop cannot finish now, LateUpdate keeps retrying it until
                // TryDropAllHeld succeeds.
                pendingInventoryDrop = drop != null && !drop.TryDropAllHeld();
                // Outside a network session the carried corpse is released directly.
                if (!NetworkAuthority.IsSessionActive)
                {
                    GetComponent<PlayerCorpseCarrier>()?.Release();
                }
            }

            // The authority moves the body to a reachable floor position when a stage map is present.
            if (NetworkAuthority.IsAuthority)
            {
                CorpseSpawnPosition corpseSpawn = CorpseSpawn();
                if (corpseSpawn != null && corpseSpawn.TryResolve(DownedPosition, out Vector3 spawn))
                {
                    // Only a horizontal change is logged; the vertical position is resolved
                    // separately by the ground snap.
                    if (spawn.x != DownedPosition.x || spawn.z != DownedPosition.z)
                    {
                        Debug.Log($"[CorpseSpawn] seat={playerId} death={DownedPosition} floor={spawn}");
                    }

                    MoveDownedTo(spawn);
                }
                else if (corpseSpawn != null)
                {
                    Debug.LogWarning($"[CorpseSpawn] seat={playerId} no_reachable_floor death={DownedPosition}");
                }
            }

            PauseAnimation();

            // The tilt is applied on top of the level yaw rather than the current rotation, so any
            // leftover pitch or roll from before the execution does not add to the lying angle.
            transform.rotation = aliveRotation * Quaternion.Euler(downedRotation);
            // The ground probe runs after the tilt and the optional move to a spawn floor, so it
            // measures from where the body now rests. NaN means nothing was hit; LateUpdate then
            // retries every DownedGroundRetryInterval seconds.
            float groundHeight = SnapDownedToGround();
            DownedGroundHeight = groundHeight;
            pendingDownedGroundSnap = float.IsNaN(groundHeight);
            nextDownedGroundProbeTime = SimulationTime.unscaledTime + DownedGroundRetryInterval;
            if (poseReady)
            {
                downedAnimation.BeginCollapse(groundHeight);
            }

            // Only a controllable player in a challenge run gets the delayed spectating start, two
            // unscaled seconds after going down; zero means no delay is pending.
            challengeViewAt = AdvanceLink.Session.IsChallengeRun && PlayerOwnership.CanControl(this)
                ? SimulationTime.unscaledTime + 2f
                : 0f;
            MoveViewpointToDownedPosition();
            OnExecuted?.Invoke(this);
            GetComponent<NetworkPlayer>()?.HideIfReleasedChallengeCorpse();
        }

        /// <summary>
        /// Brings the character back to standing; no-op if it was never executed.
        /// </summary>
        public void Revive()
        {
            // Revive runs on every respawn and reset signal, so it must do nothing for a player
            // that is already standing.
            if (!IsExecuted) return;

            IsExecuted = false;
            hasReplicatedReleasePosition = false;
            corpseSpawn = null;
            corpseSpawnMap = null;
            GetComponent<NetworkPlayer>()?.RestoreReleasedCorpse();
            challengeViewAt = 0f;

            // The standing shape goes back before the rotation and ground snap, so
            // StandingRootAboveFeet reads the restored controller height and centre.
            UseStandingShape();
            pendingInventoryDrop = false;
            pendingDownedGroundSnap = false;
            transportedViewUntil = 0f;
            followedTeammate = null;
            spectating = false;
            ViewedTeammate = null;

            // The character comes back up with fresh stamina.
            GetComponent<PlayerMovement>()?.ResetStamina();
            SprintChargeService.NotifyLifeChanged(this);

            downedAnimation?.RestoreStandingPose();
            transform.rotation = aliveRotation;
            RestoreAnimation();
            RestoreControlState();

            SnapStandingToGround();
            // The movement component is told the new position after the snap, so it does not carry
            // on from where the body lay.
            GetComponent<PlayerMovement>()?.Teleport(transform.position);
            CursorPolicy.Refresh();
            OnRevived?.Invoke(this);
        }

        /// <summary>
        /// Puts the character back on its feet at a given world position.
        /// </summary>
        /// <param name="position">Explicit landing position in world coordinates.</param>
        public void ReviveAt(Vector3 position)
        {
            // A CharacterController overrides direct transform writes while enabled, so it is
            // switched off around the move and back on afterwards only if it was on.
            bool colliderEnabled = characterController != null && characterController.enabled;
            if (colliderEnabled)
            {
                characterController.enabled = false;
            }

            transform.position = position;

            if (colliderEnabled)
            {
                characterController.enabled = true;
            }

            Revive();
        }

        private void PauseAnimation()
        {
            GetComponent<PlayerEmote>()?.ApplyReplicatedEmote(false);
            GetComponent<PlayerLocomotionAnimator>()?.ResetToIdle();
            pausedAnimator = GetComponentInChildren<Animator>();
            if (pausedAnimator == null) return;

            animationSpeedBeforeExecution = pausedAnimator.speed;
            pausedAnimator.speed = 0f;
        }

        private void RestoreAnimation()
        {
            if (pausedAnimator != null)
            {
                pausedAnimator.speed = animationSpeedBeforeExecution;
            }

            pausedAnimator = null;
            // Never resume from a leftover downed or walking pose.
            GetComponent<PlayerLocomotionAnimator>()?.ResetToIdle();
        }

        /// <summary>
        /// Sets the downed body and the viewpoint to a world position, e.g. where a corpse was
        /// released from a carry mount.
        /// </summary>
        /// <param name="position">World point.</param>
        public void MoveDownedTo(Vector3 position)
        {
            if (!IsExecuted) return;

            // The animation settles first so the move does not drag a half-played collapse pose to
            // the new spot.
            downedAnimation?.SettleForTransport();

            // The character controller ignores ordinary transform writes while it is enabled.
            bool colliderEnabled = characterController != null && characterController.enabled;
            if (colliderEnabled)
            {
                characterController.enabled = false;
            }

            transform.position = position;
            DownedPosition = position;

            if (colliderEnabled)
            {
                characterController.enabled = true;
            }

            MoveViewpointToDownedPosition();
        }

        /// <summary>
        /// Applies a dropped corpse position received from the session owner.
        /// </summary>
        public void ApplyReplicatedReleasePosition(Vector3 position)
        {
            if (!IsExecuted)
            {
                hasReplicatedReleasePosition = false;
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && (corpse.IsStored || corpse.Carrier != null))
            {
                hasReplicatedReleasePosition = false;
                return;
            }

            // The same release position may be received repeatedly; place the body only once for it.
            if (hasReplicatedReleasePosition && replicatedReleasePosition == position)
            {
                return;
            }

            replicatedReleasePosition = position;
            hasReplicatedReleasePosition = true;
            PlaceDownedOnGround(position);
        }

        /// <summary>
        /// Adopts a downed pose that arrived by replication, deriving the ground height from the
        /// replicated position instead of probing the local ground.
        /// </summary>
        public void ObserveReplicatedDownedPose()
        {
            // An unchanged transform means nothing new was replicated, so the stored ground height
            // stays.
            if (!IsExecuted || DownedPosition == transform.position)
            {
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && (corpse.IsStored || corpse.Carrier != null))
            {
                return;
            }

            DownedPosition = transform.position;
            // This is the reverse of the snap, which sets y to ground + downedHeightAboveGround: a
            // replicated y of 1.364 gives ground 1.0.
            DownedGroundHeight = DownedPosition.y - downedHeightAboveGround;
            pendingDownedGroundSnap = false;
            if (downedAnimation != null)
            {
                downedAnimation.SetGroundHeight(DownedGroundHeight);
            }
        }

        /// <summary>
        /// Whether the downed body can be released at this position.
        /// </summary>
        /// <remarks>
        /// The stage map is checked first. The world ray then looks for walkable ground that is not
        /// another player; without any stage map the position is accepted.
        /// </remarks>
        public bool CanReleaseDownedAt(Vector3 position)
        {
            // A NaN or infinite coordinate makes sqrMagnitude non-finite, so one check rejects all
            // of them.
            if (!IsExecuted || !float.IsFinite(position.sqrMagnitude))
            {
                return false;
            }

            // Cells outside the grid, on mountains or on closed rivers are rejected.
            bool foundMap = false;
            foreach (StageObstructionMap map in FindObjectsByType<StageObstructionMap>())
            {
                if (map.gameObject.scene != gameObject.scene || map.Layout == null)
                {
                    continue;
                }

                foundMap = true;
                Vector2Int cell = RoadGrid.WorldToCell(position);
                // Grid rows start at Layout.OriginY, so y is tested against [OriginY, OriginY +
                // GridSize.y) while x starts at zero.
                if (cell.x >= 0
                    && cell.x < map.GridSize.x
                    && cell.y >= map.Layout.OriginY
                    && cell.y < map.Layout.OriginY + map.GridSize.y
                    && !map.IsMountain(cell)
                    && !map.IsRiverClosed(cell))
                {
                    // Only the first usable map is checked; a passing cell goes on to the ray
                    // test, a failing one rejects at once.
                    break;
                }

                return false;
            }

            // Queries see colliders at their last synced pose; syncing first makes bodies moved
            // this frame count.
            Physics.SyncTransforms();
            RaycastHit[] hits = Physics.RaycastAll(
                position,
                Vector3.down,
                DownedGroundProbeDistance,
                groundMask,
                QueryTriggerInteraction.Ignore);
            foreach (RaycastHit hit in hits)
            {
                if (hit.collider != null
                    && hit.collider.GetComponentInParent<PlayerExecutionState>() == null
                    && hit.normal.y >= MinimumDownedGroundNormalY)
                {
                    return true;
                }
            }

            // No walkable hit is accepted only when no map exists; with a map the position is
            // refused.
            return !foundMap;
        }

        /// <summary>
        /// Puts the body on the ground at a given world position, preserving the tilt set by
        /// <see cref="MoveDownedTo"/>.
        /// </summary>
        /// <param name="position">Target world position.</param>
        public void PlaceDownedOnGround(Vector3 position)
        {
            if (!IsExecuted)
            {
                return;
            }

            if (!float.IsFinite(position.sqrMagnitude))
            {
                return;
            }

            // Remembers that this pose came from a release, so later retries also use the release
            // probe rather than the lifted one.
            releaseGroundSnap = true;
            MoveDownedTo(position);
            float groundHeight = SnapDownedToGround(true);
            DownedGroundHeight = groundHeight;
            pendingDownedGroundSnap = float.IsNaN(groundHeight);
            nextDownedGroundProbeTime = SimulationTime.unscaledTime + DownedGroundRetryInterval;
            // A missed probe leaves the animation's ground height untouched until a retry
            // succeeds.
            if (!pendingDownedGroundSnap)
            {
                downedAnimation?.SetGroundHeight(groundHeight);
            }
            MoveViewpointToDownedPosition();
        }

        private Vector3 ResolveDownedGroundPosition(Vector3 position)
        {
            StageObstructionMap map = null;
            foreach (StageObstructionMap candidate in FindObjectsByType<StageObstructionMap>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene == gameObject.scene)
                {
                    map = candidate;
                    break;
                }
            }

            Vector3? carriage = null;
            foreach (KingCarriage candidate in FindObjectsByType<KingCarriage>(FindObjectsSortMode.None))
            {
                if (candidate.gameObject.scene == gameObject.scene)
                {
                    carriage = candidate.transform.position;
                    break;
                }
            }

            Vector3 safePosition = PlayerDropController.ResolveDisconnectDropPosition(
                position,
                map,
                carriage);
            // The height is clamped at zero, and a non-finite input falls back to zero.
            safePosition.y = float.IsFinite(position.y) ? Mathf.Max(0f, position.y) : 0f;
            return safePosition;
        }

        private float SnapDownedToGround(bool releasing = false)
        {
            bool colliderEnabled = characterController != null && characterController.enabled;
            if (colliderEnabled)
            {
                characterController.enabled = false;
            }

            Physics.SyncTransforms();

            float groundHeight = float.NaN;
            float nearestHit = float.PositiveInfinity;
            Collider support = null;
            // The normal probe starts StandingProbeLift (2 m) above the body so ground just above
            // the origin still counts; a release probe starts at the body itself.
            float probeOffset = releasing ? 0f : StandingProbeLift;
            RaycastHit[] hits = Physics.RaycastAll(
                transform.position + Vector3.up * probeOffset,
                Vector3.down,
                probeOffset + DownedGroundProbeDistance,
                groundMask,
                QueryTriggerInteraction.Ignore);
            foreach (RaycastHit hit in hits)
            {
                // Only the closest hit that is not this body, not too steep (normal y at least
                // 0.25, about 75 degrees) and not another player counts as support.
                if (hit.collider == null || hit.collider.transform.IsChildOf(transform)
                    || hit.normal.y < MinimumDownedGroundNormalY
                    || hit.distance >= nearestHit)
                {
                    continue;
                }
                PlayerExecutionState owningBody =
                    hit.collider.GetComponentInParent<PlayerExecutionState>();
                if (owningBody != null && owningBody != this)
                {
                    continue;
                }

                nearestHit = hit.distance;
                groundHeight = hit.point.y;
                support = hit.collider;
            }

            if (!float.IsNaN(groundHeight))
            {
                if (releasing)
                {
                    Vector3 body = transform.up;
                    body.y = 0f;
                    body = body.sqrMagnitude > 0.001f ? body.normalized : Vector3.forward;
                    Vector3 bodyRight = Vector3.Cross(Vector3.up, body);
                    float bodyCenterOffset = standingShapeKnown ? standingHeight * 0.5f : 0.7f;
                    Vector3 bodyCenter = downedBody != null
                        ? transform.TransformVector(downedBody.center)
                        : Vector3.zero;
                    float supportHeight = groundHeight;
                    Vector3[] bodyPoints =
                    {
                        bodyCenter + body * bodyCenterOffset,
                        bodyCenter - body * bodyCenterOffset,
                        bodyCenter + bodyRight * downedBodyRadius,
                        bodyCenter - bodyRight * downedBodyRadius,
                    };
                    foreach (Vector3 bodyPoint in bodyPoints)
                    {
                        hits = Physics.RaycastAll(
                            transform.position + bodyPoint,
                            Vector3.down,
                            DownedGroundProbeDistance,
                            groundMask,
                            QueryTriggerInteraction.Ignore);
                        foreach (RaycastHit hit in hits)
                        {
                            if (hit.collider == null || hit.collider.transform.IsChildOf(transform)
                                || hit.collider.GetComponentInParent<PlayerExecutionState>() != null
                                || hit.normal.y < MinimumDownedGroundNormalY)
                            {
                                continue;
                            }

                            // Hits more than 0.5 m above the centre support are ignored unless
                            // they are the same collider, so a wall or ledge beside the body does
                            // not lift it.
                            if (hit.collider == support || hit.point.y <= supportHeight + 0.5f)
                            {
                                groundHeight = Mathf.Max(groundHeight, hit.point.y);
                            }
                        }
                    }
                }

                Vector3 pos = transform.position;
                // The root sits downedHeightAboveGround (0.364 by default) above the resolved
                // ground.
                pos.y = groundHeight + downedHeightAboveGround;
                transform.position = pos;
                DownedPosition = pos;
            }

            if (colliderEnabled)
            {
                characterController.enabled = true;
            }

            return groundHeight;
        }

        private void RetryDownedGroundSnap()
        {
            if (!IsExecuted || !pendingDownedGroundSnap
                || SimulationTime.unscaledTime < nextDownedGroundProbeTime)
            {
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && (corpse.IsStored || corpse.Carrier != null))
            {
                // This body is no longer lying on any surface.
                return;
            }

            nextDownedGroundProbeTime = SimulationTime.unscaledTime + DownedGroundRetryInterval;
            float groundHeight = SnapDownedToGround(releaseGroundSnap);
            if (float.IsNaN(groundHeight))
            {
                return;
            }

            DownedGroundHeight = groundHeight;
            pendingDownedGroundSnap = false;
            downedAnimation?.SetGroundHeight(groundHeight);
            MoveViewpointToDownedPosition();
        }

        /// <summary>
        /// How far above the character's feet its origin sits while it is standing, measured from
        /// the character controller.
        /// </summary>
        private float StandingRootAboveFeet =>
            characterController != null
                ? characterController.height * 0.5f - characterController.center.y
                : 1.0f;

        /// <summary>
        /// Puts the character's root back on the ground under it as the body comes back up.
        /// </summary>
        private void SnapStandingToGround()
        {
            bool colliderEnabled = characterController != null && characterController.enabled;
            if (colliderEnabled)
            {
                characterController.enabled = false;
            }

            RaycastHit[] hits = Physics.RaycastAll(
                transform.position + Vector3.up * StandingProbeLift,
                Vector3.down,
                StandingProbeLift + GroundProbeDistance,
                groundMask,
                QueryTriggerInteraction.Ignore);

            bool found = false;
            float nearest = 0f;
            float groundHeight = 0f;
            for (int i = 0; i < hits.Length; i++)
            {
                Collider hit = hits[i].collider;
                // Any surface except this character counts here, with no slope test, so a revived
                // player stands on whatever is directly below. With no hit the height is left
                // unchanged.
                if (hit == null || hit.transform.IsChildOf(transform))
                {
                    continue;
                }

                if (!found || hits[i].distance < nearest)
                {
                    nearest = hits[i].distance;
                    groundHeight = hits[i].point.y;
                    found = true;
                }
            }

            Vector3 pos = transform.position;
            if (found)
            {
                pos.y = groundHeight + StandingRootAboveFeet;
            }
            transform.position = pos;

            if (colliderEnabled)
            {
                characterController.enabled = true;
            }
        }

        /// <summary>
        /// Seats the viewpoint on the downed view, or above and behind the downed body when there is
        /// no look component.
        /// </summary>
        private void MoveViewpointToDownedPosition()
        {
            if (!IsExecuted || !PlayerOwnership.CanControl(this))
            {
                return;
            }

            // Outside a session only the local player moves the camera, so other downed bodies in
            // the same scene cannot take it over.
            if (!NetworkAuthority.IsSessionActive && LocalPlayer.Find() != transform)
            {
                return;
            }

            ReadViewSwitchInput();
            PlayerLook look = GetComponent<PlayerLook>();
            if (look != null)
            {
                GetDownedViewPose(out var position, out var rotation, out var outside);
                look.ApplyDownedView(position, rotation, outside);

                Camera camera = OwnerCameraRig.FindSceneCamera();
                if (camera != null)
                {
                    // The scene camera is placed directly as well, so the view is right this frame
                    // even if the look component updates later.
                    camera.transform.SetPositionAndRotation(position, rotation);
                }
                return;
            }

            if (viewpoint == null)
            {
                return;
            }

            viewpoint.position = DownedPosition + viewpointOffset;
            viewpoint.LookAt(DownedPosition);
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }

            TryBindSession();

            if (!IsExecuted && NetworkAuthority.IsAuthority)
            {
                CorpseSpawnPosition corpseSpawn = CorpseSpawn();
                if (corpseSpawn != null)
                {
                    corpseSpawn.Observe(transform.position);
                }
            }

            if (pendingInventoryDrop && IsExecuted && NetworkAuthority.IsAuthority)
            {
                // A missing drop controller counts as done and ends the retry.
                pendingInventoryDrop = !(GetComponent<PlayerDropController>()?.TryDropAllHeld() ?? true);
            }

            if (IsExecuted)
            {
                if (challengeViewAt > 0f && SimulationTime.unscaledTime >= challengeViewAt)
                {
                    challengeViewAt = 0f;
                    TryStartChallengeSpectating(AdvanceLink.Session.IsChallengeRun);
                }

                RetryDownedGroundSnap();
                MoveViewpointToDownedPosition();
            }
        }

        private PlayerExecutionState followedTeammate;
        private float nextTeammateLookup;
        private bool spectating;

        /// <summary>Teammate currently being followed while downed and spectating, if any.</summary>
        public PlayerExecutionState ViewedTeammate { get; private set; }

        /// <summary>
        /// Whether spectating can switch to another living body. A body riding a mount keeps its
        /// own view.
        /// </summary>
        public bool CanSwitchView
        {
            get
            {
                PlayerCorpse ownCorpse = GetComponent<PlayerCorpse>();
                if (!IsExecuted || (ownCorpse != null && ownCorpse.VisualCarrier != null))
                {
                    return false;
                }

                int livingTeammateCount = LivingTeammates().Count;
                // A stored corpse already follows a teammate, so switching needs a second living
                // one; otherwise a single living teammate is enough.
                return ownCorpse == null || !ownCorpse.IsStored
                    ? livingTeammateCount > 0
                    : livingTeammateCount > 1;
            }
        }

        private const float StandingProbeLift = 2f;

        private const float TransportedViewGrace = 0.3f;
        private float transportedViewUntil;

        /// <summary>
        /// Whether the downed view is outside the body because the corpse is stored or carried.
        /// </summary>
        private bool IsTransportedView
        {
            get
            {
                PlayerCorpse corpse = GetComponent<PlayerCorpse>();
                bool current = corpse != null && (corpse.IsStored || corpse.VisualCarrier != null);
                if (current)
                {
                    // Each frame in transport pushes the deadline out; the view stays outside for
                    // 0.3 s after transport ends.
                    transportedViewUntil = SimulationTime.unscaledTime + TransportedViewGrace;
                }

                // Keep the outside presentation briefly after transport ends rather than
                // flashing the ground view.
                return current || SimulationTime.unscaledTime < transportedViewUntil;
            }
        }

        /// <summary>
        /// Picks the teammate to watch, reusing the previous choice while it remains alive and
        /// taking the nearest otherwise.
        /// </summary>
        private PlayerExecutionState FollowedTeammate(PlayerCorpse corpse)
        {
            if (followedTeammate != null
                && (followedTeammate.IsExecuted || !followedTeammate.gameObject.activeInHierarchy))
            {
                followedTeammate = null;
            }

            // A new teammate is picked only while spectating or stored; with none alive the search
            // waits 0.25 s before trying again.
            bool chosen = spectating || (corpse != null && corpse.IsStored);
            if (followedTeammate != null || !chosen || SimulationTime.unscaledTime < nextTeammateLookup)
            {
                return followedTeammate;
            }

            float best = float.PositiveInfinity;
            foreach (PlayerExecutionState candidate in LivingTeammates())
            {
                // Squared distance keeps the same order as distance without a square root.
                float distance = (candidate.transform.position - transform.position).sqrMagnitude;
                if (distance < best)
                {
                    best = distance;
                    followedTeammate = candidate;
                }
            }

            if (followedTeammate == null)
            {
                nextTeammateLookup = SimulationTime.unscaledTime + 0.25f;
            }

            return followedTeammate;
        }

        /// <summary>Living teammates, ordered by seat so Left/Right steps through a stable order.</summary>
        private List<PlayerExecutionState> LivingTeammates()
        {
            var living = new List<PlayerExecutionState>();
            foreach (PlayerCorpse mate in FindObjectsByType<PlayerCorpse>(FindObjectsSortMode.None))
            {
                PlayerExecutionState state = mate.ExecutionState;
                if (state == null || state == this || state.IsExecuted || !state.gameObject.activeInHierarchy)
                {
                    continue;
                }

                living.Add(state);
            }

            // The scene search returns objects in no fixed order, so sorting by seat gives a
            // stable cycle.
            living.Sort(BySeat);
            return living;
        }

        private static int BySeat(PlayerExecutionState a, PlayerExecutionState b) => a.PlayerId.CompareTo(b.PlayerId);

        /// <summary>Called when the challenge view delay after execution runs out.</summary>
        public void TryStartChallengeSpectating(bool challengeRun)
        {
            // Same gate as the manual switch: a mounted corpse keeps its own view.
            if (!challengeRun || !IsExecuted)
            {
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && corpse.VisualCarrier != null)
            {
                return;
            }

            List<PlayerExecutionState> living = LivingTeammates();
            if (living.Count == 0)
            {
                return;
            }

            // Spectating starts on the lowest seat, not the nearest teammate.
            followedTeammate = living[0];
            spectating = true;
        }

        /// <summary>
        /// Moves the followed body one seat Left (-1) or Right (+1), wrapping at the ends. Inert
        /// while the corpse rides a mount; landing back on this body returns to its own view.
        /// </summary>
        public void ViewSideTeammate(int direction)
        {
            if (!IsExecuted || direction == 0)
            {
                return;
            }

            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            if (corpse != null && corpse.VisualCarrier != null)
            {
                return; // this corpse rides a mount
            }

            bool transported = corpse != null && corpse.IsStored;

            // Sorted together with the body's own seat so "the other side" is well defined even while
            // following a teammate.
            var seats = LivingTeammates();
            // A stored body cannot return to its own view, so its seat is not part of the cycle.
            if (!transported)
            {
                seats.Add(this);
                seats.Sort(BySeat);
            }

            if (seats.Count == 0)
            {
                return;
            }

            PlayerExecutionState anchor =
                (transported || spectating) && followedTeammate != null ? followedTeammate : this;
            int seat = anchor.PlayerId;
            // Left takes the nearest lower seat and Right the nearest higher one. With no such
            // seat the choice wraps: seats 1,3,5 from 5 going right gives 1.
            int at = direction > 0
                ? seats.FindIndex(p => p.PlayerId > seat)
                : seats.FindLastIndex(p => p.PlayerId < seat);
            PlayerExecutionState next = at >= 0 ? seats[at] : seats[direction > 0 ? 0 : seats.Count - 1];

            // Stepping onto this body's own seat ends spectating and returns to the body's view.
            followedTeammate = next == this ? null : next;

            spectating = followedTeammate != null && !transported;
        }

        private void ReadViewSwitchInput()
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard == null || InputManager.GameplayBlocked
                || InputManager.TextInputFocused || TeamSignal.WheelOpen)
            {
                return; // typing and open menus must not switch the view
            }

            if (keyboard.leftArrowKey.wasPressedThisFrame)
            {
                ViewSideTeammate(-1);
            }
            else if (keyboard.rightArrowKey.wasPressedThisFrame)
            {
                ViewSideTeammate(1);
            }
        }

        /// <summary>
        /// Camera pose for the downed view, shared between <see cref="MoveViewpointToDownedPosition"/>
        /// and other callers. When spectating a teammate the view looks at the teammate from behind.
        /// </summary>
        public void GetDownedViewPose(out Vector3 position, out Quaternion rotation)
        {
            GetDownedViewPose(out position, out rotation, out _);
        }

        private void GetDownedViewPose(out Vector3 position, out Quaternion rotation, out bool outside)
        {
            PlayerCorpse corpse = GetComponent<PlayerCorpse>();
            PlayerCorpseCarrier mount = corpse != null ? corpse.VisualCarrier : null;
            PlayerLook look = GetComponent<PlayerLook>();

            if (mount != null)
            {
                // A mounted corpse drops any teammate choice.
                followedTeammate = null;
                spectating = false;
            }

            bool transported = IsTransportedView;
            // A mounted corpse never follows a teammate; otherwise a teammate is followed only
            // when stored, carried or spectating.
            PlayerExecutionState followId =
                mount == null && (transported || spectating) ? FollowedTeammate(corpse) : null;
            ViewedTeammate = followId;
            outside = transported || followId != null;

            if (followId != null)
            {
                ViewFromBehind(
                    followId.transform.position + Vector3.up
                        * (look != null ? look.Settings.View(true).PivotHeight : 0f),
                    followId.transform.eulerAngles.y,
                    followId.transform,
                    look,
                    out position,
                    out rotation);
                return;
            }

            if (transported)
            {
                // While carried the view follows the carrier's heading.
                Vector3 focus = transform.position;
                if (downedAnimation != null
                    && downedAnimation.TryGetViewPose(out Vector3 cameraPosition, out _))
                {
                    focus = cameraPosition;
                }

                focus += Vector3.up * 0.35f;
                float heading = mount != null
                    ? mount.transform.eulerAngles.y
                    : Mathf.Atan2(-transform.right.z, transform.right.x) * Mathf.Rad2Deg;
                ViewFromBehind(
                    focus,
                    heading,
                    mount != null ? mount.transform : null,
                    look,
                    out position,
                    out rotation);
                return;
            }

            // On the ground with no followed teammate, any stale choice is dropped so spectating
            // does not resume unasked.
            followedTeammate = null;
            spectating = false;
            if (downedAnimation != null && downedAnimation.TryGetViewPose(out position, out rotation))
            {
                return;
            }

            position = transform.position + Vector3.up * 0.12f;
            // This pose is used only when the animation gives no view: just above the body, tilted
            // to look out from where it lies.
            rotation = aliveRotation * Quaternion.Euler(-18f, 0f, 72f);
        }

        private static void ViewFromBehind(
            Vector3 focus,
            float heading,
            Transform ignored,
            PlayerLook look,
            out Vector3 position,
            out Quaternion rotation)
        {
            rotation = Quaternion.Euler(20f, heading, 0f);

            // Resolved through PlayerLook when available; otherwise a fixed 3.5m behind the focus.
            position = look != null
                ? look.GetDownedThirdPersonPosition(focus, rotation, ignored)
                : focus - rotation * Vector3.forward * 3.5f;
        }

        private readonly Dictionary<Behaviour, bool> controlsBeforeExecution = new Dictionary<Behaviour, bool>();

        private void PauseControls()
        {
            controlsBeforeExecution.Clear();
            PauseControl(GetComponent<PlayerMovement>());
            PauseControl(GetComponent<PlayerLook>());
            PauseControl(GetComponent<FirstPersonHands>());
            PauseControl(GetComponent<PlayerDropController>());
            PauseControl(GetComponent<ResourceGatherer>());
            PauseControl(GetComponent<PlayerWorkInput>());
            PauseControl(GetComponent<PlayerCorpseCarrier>());
            PauseControl(GetComponent<PlayerEmote>());
            foreach (PlayerInteractor interactor in GetComponentsInChildren<PlayerInteractor>(true))
            {
                PauseControl(interactor);
            }

            foreach (InteractionDetector detector in GetComponentsInChildren<InteractionDetector>(true))
            {
                PauseControl(detector);
            }

            GetComponent<LocalPlayerAuthority>()?.RefreshControlState();

            if (disabledWhileExecuted == null) return;
            foreach (MonoBehaviour mono in disabledWhileExecuted)
            {
                PauseControl(mono);
            }
        }

        private void PauseControl(Behaviour target)
        {
            // The first recorded state wins, so a component listed twice, here and in
            // disabledWhileExecuted, keeps its real prior state instead of the false just set.
            if (target == null || controlsBeforeExecution.ContainsKey(target)) return;
            controlsBeforeExecution[target] = target.enabled;
            target.enabled = false;
        }

        private void RestoreControlState()
        {
            LocalPlayerAuthority authority = GetComponent<LocalPlayerAuthority>();
            authority?.RefreshControlState();
            bool canControl = PlayerOwnership.CanControl(this)
                && (authority == null || authority.OwnerControlsEnabled);

            foreach (KeyValuePair<Behaviour, bool> entry in controlsBeforeExecution)
            {
                if (entry.Key == null) continue;
                // With a LocalPlayerAuthority every paused control goes back on whenever the
                // player may control; without one each returns to its state before the execution.
                // Nothing is enabled when control is not allowed.
                entry.Key.enabled = canControl && (authority != null || entry.Value);
            }

            // Clearing lets the next execution record fresh states.
            controlsBeforeExecution.Clear();
        }
    }
}
