/*
 * Moves a CharacterController-driven player once per LateUpdate, and only while simulation time
 * advances. Each frame it combines walk and sprint input, gravity and jumping, a timed dodge leap
 * (the "fox move"), platform riding and nudges from other players into one Move call. Input
 * arrives through InputManager events that are bound in OnEnable and cleared on disable, gameplay
 * block or stun. SprintStamina supplies the sprint blend, and its charge lifetime is kept aligned
 * with the networked run and attempt through SprintChargesHub. TryBeginFoxMove starts the fox
 * move, Tick advances and ends it, and Tick records a server-time invulnerability window that
 * WasFoxInvulnerable can query later.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// CharacterController 기반 캐릭터 이동.
    /// - 걷기(moveSpeed) / 달리기(sprintMultiplier 배율)
    /// - 점프 : 중력 적용, 상태 FSM 없이 단순 처리
    ///
    /// 실행 순서: 기본 순서(0)의 다른 스크립트보다 나중에 이동하도록 명시한다.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    [DefaultExecutionOrder(20)]
    public class PlayerMovement : MonoBehaviour
    {
        /// <summary>
        /// FoxMoveCooldown is also the whole fox move duration: foxMoveElapsed counts from 0 up to
        /// it, and IsFoxMoving holds while it is below. FoxRecoveryCatchUp is the rate at which
        /// elapsed time runs once the player has taken control back.
        /// </summary>
        public const float FoxMoveJumpHeight = 1.05f, FoxMoveSpeed = 8.5f, FoxMoveStaminaCost = 25f, FoxMoveCooldown = 0.9f, FoxRecoveryCatchUp = 3f;
        /// <summary>
        /// foxMoveElapsed starts equal to FoxMoveCooldown, so no move is active before the first
        /// TryBeginFoxMove. foxAirSeconds holds the ballistic airtime computed at launch.
        /// </summary>
        private float foxAirSeconds, foxCooldownRemaining, foxMoveElapsed = FoxMoveCooldown;
        private Vector3 foxDirection;
        private bool foxLaunchPending, foxLanded, foxReleased;
        /// <summary>
        /// Both values are server time. From set to +infinity means the window has not opened yet.
        /// With Until at 0, WasFoxInvulnerable is false for any time.
        /// </summary>
        private double foxInvulnerableFrom = double.PositiveInfinity, foxInvulnerableUntil;
        public bool IsFoxMoving => foxMoveElapsed < FoxMoveCooldown;
        public bool IsFoxControlling => IsFoxMoving && !foxReleased;
        public float FoxMoveElapsed => foxMoveElapsed;
        /// <summary>
        /// True only in the airborne part of a move: after the launch frame has been applied,
        /// before landing, and while the controller is enabled and off the ground.
        /// </summary>
        public bool IsFoxInvulnerable => isActiveAndEnabled && IsFoxMoving
            && !foxLaunchPending && !foxLanded && characterController != null
            && characterController.enabled && !IsGrounded;
        /// <summary>
        /// The check uses the half-open interval [from, until), so the instant the window closes no
        /// longer counts.
        /// </summary>
        public bool WasFoxInvulnerable(double at) => isActiveAndEnabled
            && at >= foxInvulnerableFrom && at < foxInvulnerableUntil;
        /// <summary>요청·네트워크 예행과 같은 단일 권위 경로의 바인딩 게이트.</summary>
        public bool TryBeginFoxMove()
        {
            var move = GetComponent<PlayerFoxMove>();
            // Each precondition must hold before anything is changed. The 1e-5 tolerance absorbs
            // float residue left by the cooldown countdown. Gravity must be negative, or the
            // launch speed square root below would be invalid.
            if (IsFoxMoving || foxCooldownRemaining > 1e-05f || !isActiveAndEnabled
                || !IsGrounded || gravity >= 0f || characterController == null
                || !characterController.enabled || move == null || !move.CanPerform) return false;
            // The move follows the current input direction when there is one. Otherwise it falls
            // back to the look's planar forward, and then to the transform's forward.
            foxDirection = moveInput.sqrMagnitude > 0.001f ? ResolveMoveDirection()
                : Look != null ? Look.PlanarForward : transform.forward;
            foxDirection = Vector3.ProjectOnPlane(foxDirection, Vector3.up).normalized;
            // After projection and normalisation the vector has length 1 or 0, so the 0.5 check
            // only rejects a direction that collapsed to zero. Stamina is spent last, so a refused
            // attempt costs nothing.
            if (foxDirection.sqrMagnitude < 0.5f || !stamina.TrySpend(FoxMoveStaminaCost)) return false;
            // Airtime of a jump peaking at FoxMoveJumpHeight is 2·v0/−g with v0 = sqrt(−2gh). With
            // gravity −30: v0 ≈ 7.94 and airtime ≈ 0.53 s, which caps horizontal travel at about
            // 8.5 × 0.53 ≈ 4.5 units.
            foxAirSeconds = 2f * Mathf.Sqrt(-2f * gravity * FoxMoveJumpHeight) / -gravity;
            foxCooldownRemaining = FoxMoveCooldown; foxLanded = foxReleased = false; foxMoveElapsed = 0f;
            foxLaunchPending = true;
            // Resetting the window lets RecordFoxInvulnerability open a fresh one on the first
            // airborne frame of this move.
            foxInvulnerableFrom = double.PositiveInfinity;
            foxInvulnerableUntil = 0;
            // Dropping a queued normal jump keeps it from adding to the fox launch. PlayerFoxMove
            // is synced to time zero.
            jumpRequested = false; move.ApplyMovementTime(0f);
            return true;
        }
        internal void CancelFoxMove()
        {
            // The window is closed at the current server time. Min keeps an already earlier end
            // time.
            foxInvulnerableUntil = System.Math.Min(foxInvulnerableUntil, CombatPlayers.ServerNow());
            if (IsFoxControlling) stamina.DelayRecovery();
            // Setting elapsed to the full duration ends IsFoxMoving at once. foxLanded true keeps
            // IsFoxInvulnerable false.
            foxMoveElapsed = FoxMoveCooldown; foxLaunchPending = false; foxLanded = true;
        }
        private void RecordFoxInvulnerability()
        {
            // Called after each Move while a fox move runs. On the first airborne frame it
            // predicts the end from the remaining duration: elapsed 0.1 gives until = now + 0.8.
            // When no longer airborne, it pulls the end back to now.
            var now = CombatPlayers.ServerNow();
            if (IsFoxInvulnerable) {
                if (double.IsPositiveInfinity(foxInvulnerableFrom)) {
                    foxInvulnerableFrom = now;
                    foxInvulnerableUntil = now + FoxMoveCooldown - foxMoveElapsed;
                }
            } else foxInvulnerableUntil = System.Math.Min(foxInvulnerableUntil, now);
        }
        private void ReleaseFoxMoveIfMoving(float inputMagnitude)
        {
            // Control returns only after landing and once stick input exceeds 0.1. From then on
            // Tick runs elapsed time at the catch-up rate.
            if (!IsFoxControlling || !foxLanded || inputMagnitude <= 0.1f) return;
            foxReleased = true; stamina.DelayRecovery();
        }
        /// <summary>
        /// Clamping to the airtime makes the per-frame distance difference in Tick zero once the
        /// ballistic arc would be over.
        /// </summary>
        private float FoxDistance(float seconds) => FoxMoveSpeed * Mathf.Clamp(seconds, 0f, foxAirSeconds);

        private Network.Advance.IAdvanceLink sprintChargeLink;
        private uint sprintChargeRun;
        private uint sprintChargeAttempt;
        private SprintChargeLife sprintChargeLife;

        /// <summary>
        /// SprintChargeLife is created lazily on first use and wraps the same SprintStamina
        /// instance.
        /// </summary>
        private SprintChargeLife ChargeLife => sprintChargeLife
            ?? (sprintChargeLife = new SprintChargeLife(stamina));
        /// <summary>사망 처리 시 현재 권위 잔량으로 달리기 충전 수명을 정리한다.</summary>
        public void DiscardSprintChargeLife()
        {
            // The sprint is stopped and the current link bound first. The life passed to Died
            // comes from the replicated NetworkPlayer value when available, otherwise from the
            // hub's server charge, and stays null when the run is inactive or neither exists.
            CancelSprint(); var link = BindSprintChargeAttempt();
            uint? life = null;
            if (link.Session.IsRunActive)
            {
                var network = GetComponent<NetworkPlayer>();
                if (network != null && network.TrySprintChargeLife(
                    out var replicated, out _))
                    life = replicated;
                else
                {
                    var serverCharge = Network.Advance.SprintChargesHub
                        .Charge(PlayerStun.PlayerId(gameObject));
                    if (serverCharge != null) life = serverCharge.Life;
                }
            }
            ChargeLife.Died(life);
        }
        private Network.Advance.IAdvanceLink BindSprintChargeAttempt()
        {
            var link = Network.Advance.AdvanceLink.Current;
            // The hub is rebound to the current link on every call, not only when the identity
            // changes.
            Network.Advance.SprintChargesHub.Bind(link);
            var run = link.Session.RunId; var attempt = link.Session.AttemptId;
            // A new link object, run id or attempt id counts as a new attempt. The same identity
            // keeps the current values.
            if (!ReferenceEquals(sprintChargeLink, link) || sprintChargeRun != run
                || sprintChargeAttempt != attempt)
            {
                sprintChargeLink = link; sprintChargeRun = run;
                sprintChargeAttempt = attempt;
                // 같은 세션의 일시정지·재연결은 리필하지 않고 현재 권위 잔량으로 재수렴한다.
                if (link.Session.IsRunActive) ChargeLife.BeginAttempt();
            }
            return link;
        }
        private void SyncSprintCharge()
        {
            // Runs every frame through AdvanceSprint. Confirmed and predicted charges are
            // reconciled only while a run is active.
            var link = BindSprintChargeAttempt();
            if (!link.Session.IsRunActive) return;
            var life = ChargeLife;
            var charge = Network.Advance.SprintChargesHub.Charge(link.LocalPlayerId);
            var predicted = Network.Advance.SprintChargesHub.PredictedCharge(link.LocalPlayerId);
            var state = GetComponent<PlayerExecutionState>();
            life.Reconcile(charge, predicted, state != null && state.IsExecuted);
        }
        private void HandleSprintChargeChanged(bool available)
        {
            // Availability changes are reported only by the controlling instance, and not while
            // the charge life is waiting.
            if (PlayerOwnership.CanControl(this) && !ChargeLife.Waiting)
                Network.Advance.SprintChargesHub.Report(available);
        }

        public Transform RidingPlatform => platformRide.Support;
        public Vector2 MoveInput => moveInput;
        /// <summary>정지한 다른 플레이어를 미는 데 쓰는 평면 의도. 지면에서 움직일 때만 0이 아니다.</summary>
        public Vector2 PushIntent
        {
            get
            {
                // Intent is zero when disabled, blocked, airborne, stunned or nearly idle. The
                // 0.01 limit on squared input is a stick length of 0.1.
                if (!isActiveAndEnabled || InputManager.GameplayBlocked || !IsGrounded
                    || moveInput.sqrMagnitude < 0.01f || PlayerStun.IsStunned(gameObject))
                    return Vector2.zero;
                var direction = ResolveMoveDirection();
                // The direction is a unit vector scaled by stick magnitude, so a half tilt yields
                // a length-0.5 planar vector.
                return new Vector2(direction.x, direction.z) * Mathf.Clamp01(moveInput.magnitude);
            }
        }
        private bool IsDrawingBow
        {
            get
            {
                // Only the controlling instance counts as drawing a bow. The attack input
                // component is looked up once and then cached.
                if (!PlayerOwnership.CanControl(this)) return false;
                if (attackInput == null) attackInput = GetComponent<PlayerAttackInput>();
                return attackInput != null && attackInput.isActiveAndEnabled && attackInput.Bow.IsDrawing;
            }
        }
        /// <summary>
        /// While drawing, walking at moveSpeed 5 drops to 1.5.
        /// </summary>
        private float BowMovementMultiplier => IsDrawingBow ? 0.3f : 1f;
        /// <summary>
        /// Drawing a bow hides sprinting even if the stamina model still reports it.
        /// </summary>
        public bool IsSprinting => !IsDrawingBow && stamina.IsSprinting;
        public float Stamina => stamina.Current;
        public float StaminaRatio => stamina.Ratio;
        public bool IsExhausted => stamina.IsExhausted;
        public bool ShowStamina => IsSprinting || !stamina.IsFull;
        public bool HasSprintCharge => SprintUpgradeRules.HasCharge(stamina.UpgradeStage);
        public bool SprintChargeAvailable => stamina.ChargeAvailable;
        public bool SprintChargeRecovering => stamina.ChargeRecovering;
        /// <summary>
        /// Rebuilt on every access from the session's movement effects at the current server time.
        /// </summary>
        public Network.Advance.MovementBuffView MovementBuffs => Network.Advance.MovementBuffView.Read(
            Network.Advance.AdvanceLink.Current.Session.MovementEffects,
            PlayerStun.PlayerId(gameObject), CombatPlayers.ServerNow());
        public float WalkSpeed => moveSpeed * MovementBuffs.Multiplier * BowMovementMultiplier;
        private static uint SprintStage =>
            Network.Advance.TeamUpgradesHub.Confirmed(Network.Proto.TeamUpgradeKind.Sprint);
        /// <summary>
        /// With moveSpeed 5 and sprintMultiplier 2, the base is 10 times the confirmed team sprint
        /// upgrade multiplier. Buffs and bow are left out here.
        /// </summary>
        private float BaseSprintSpeed => moveSpeed * sprintMultiplier * SprintUpgradeRules.SpeedMultiplier(SprintStage);
        public float SprintSpeed => BaseSprintSpeed * MovementBuffs.Multiplier;
        /// <summary>
        /// This is a binary choice between the two speeds. Tick instead blends walk and sprint by
        /// the stamina blend value.
        /// </summary>
        public float CurrentSpeed => IsSprinting ? SprintSpeed : WalkSpeed;
        public bool IsGrounded => characterController != null && characterController.isGrounded;
        public float VerticalVelocity => verticalVelocity;

        private void OnDestroy()
        { stamina.ChargeChanged -= HandleSprintChargeChanged; SceneObjects<PlayerMovement>.Unregister(this); }

        [Header("Move")]
        [Tooltip("기본 이동 속도(유닛/초). 격자 한 칸이 2유닛이므로 5면 초당 2.5칸이다.")]
        [SerializeField] private float moveSpeed = 5f;
        [SerializeField] private float rotationSpeed = 720f;

        [Header("Sprint")]
        [Tooltip("걷기 속도에 곱하는 달리기 배율. 운반 중에도 같은 배율을 쓴다.")]
        [SerializeField, Min(1f)] private float sprintMultiplier = 2f;

        [Header("Jump")]
        [Tooltip("점프로 올라갈 최고 높이(미터).")]
        [SerializeField] private float jumpHeight = 1.1f;
        [Tooltip("실제 중력(-9.81)을 쓰면 체공이 길어 붕 뜬다. 낙하를 빠르게 하려고 일부러 크게 잡은 값이다.")]
        [SerializeField] private float gravity = -30f;

        [Header("References")]
        [Tooltip("비워두면 GameManager.Instance.Input을 사용한다. Sandbox 씬에서는 씬의 InputManager를 직접 연결한다.")]
        [SerializeField] private InputManager inputManager;

        [Tooltip("시점 기준 이동에 쓴다. 비우면 같은 오브젝트에서 찾고, 없으면 월드 축으로 움직인다.")]
        [SerializeField] private PlayerLook look;

        private CharacterController characterController;
        private InputManager boundInputManager;
        private Vector2 moveInput;
        private bool jumpRequested;
        private float verticalVelocity;

        /// <summary>달리기 버튼이 눌린 상태. SprintStamina가 실제 전환·감소·회복을 맡는다.</summary>
        private bool sprintHeld;
        /// <summary>채집 중에는 달리기를 요청하지 않는다.</summary>
        private ResourceGatherer gatherer;
        private PlayerAttackInput attackInput;
        private readonly SprintStamina stamina = new SprintStamina();
        private readonly PlayerPlatformRide platformRide = new PlayerPlatformRide();

        private void Awake()
        {
            // 전역 InputManager에 타입으로 기대지 않는다. 같은 형식의 입력원이 늘어도
            // 각 소비자가 자기 참조를 명시한다. 참조는 씬 싱글톤이 되돌아오기 전까지도
            // 이미 구독할 수 있으므로 여기서 검증하지 않고 OnEnable에서 해석한다.
            SceneObjects<PlayerMovement>.Register(this);
            // Balanced by the unsubscribe in OnDestroy rather than OnDisable, so charge changes
            // are still handled while disabled.
            stamina.ChargeChanged += HandleSprintChargeChanged;
            characterController = GetComponent<CharacterController>();
            gatherer = GetComponent<ResourceGatherer>();
            // 플레이어끼리 밀어내는 보조 컴포넌트가 없으면 여기서 붙인다.
            if (GetComponent<PlayerNudge>() == null)
                gameObject.AddComponent<PlayerNudge>();
        }

        private void OnEnable()
        {
            // Non-controlling instances bind no input and keep their input fields at their current
            // values.
            if (!PlayerOwnership.CanControl(this)) return;
            boundInputManager = InputManager.Resolve(inputManager);
            if (boundInputManager == null)
            {
                Debug.LogWarning("PlayerMovement: InputManager를 찾지 못해 이동 입력을 받지 못한다.", this);
                return;
            }

            boundInputManager.OnMoveInput += HandleMoveInput;
            boundInputManager.OnSprintInput += HandleSprintInput;
            boundInputManager.OnJumpInput += HandleJumpInput;
            // Seeds moveInput and sprintHeld from the current action state, so input already held
            // at enable is not lost until the next event arrives.
            moveInput = InputManager.GameplayBlocked ? Vector2.zero
                : (boundInputManager.FindPresentationAction("Player/Move")
                    ?.ReadValue<Vector2>() ?? Vector2.zero);
            sprintHeld = !InputManager.GameplayBlocked && boundInputManager.IsSprinting;
        }

        private void OnDisable()
        {
            // Unsubscribes and clears per-frame intent, platform contact, sprint and the fox move,
            // so a re-enable starts from rest.
            if (boundInputManager != null)
            {
                boundInputManager.OnMoveInput -= HandleMoveInput;
                boundInputManager.OnSprintInput -= HandleSprintInput;
                boundInputManager.OnJumpInput -= HandleJumpInput;
                boundInputManager = null;
            }
            moveInput = Vector2.zero;
            jumpRequested = false;
            platformRide.Clear();
            CancelSprint();
            GetComponent<PlayerFoxMove>()?.Stop();
        }

        /// <summary>CharacterController를 잠시 끄고 위치를 옮긴다(귀환 텔레포트 등).</summary>
        public void Teleport(Vector3 position)
        {
            // Any dodge and fox move are stopped first, so the teleport does not carry a leap to
            // the new spot.
            GetComponent<NetworkPlayer>()?.InterruptFoxDodge();
            GetComponent<PlayerFoxMove>()?.Stop();
            verticalVelocity = 0f;
            platformRide.Clear();
            if (characterController == null)
            {
                transform.position = position;
                return;
            }

            bool wasEnabled = characterController.enabled;
            // The controller is turned off while the transform is written, so it does not reapply
            // its own position. Its earlier enabled state is then restored.
            characterController.enabled = false;
            transform.position = position;
            characterController.enabled = wasEnabled;
        }

        /// <summary>달리기 입력과 스태미나 소모를 멈춘다.</summary>
        public void CancelSprint()
        {
            sprintHeld = false;
            stamina.Stop();
        }

        public void ResetStamina()
        {
            CancelSprint();
            // Binding first makes the reset apply to the current run and attempt.
            BindSprintChargeAttempt();
            ChargeLife.ResetStamina();
        }

        private void HandleMoveInput(Vector2 input)
        {
            // Events are ignored for non-controlling instances or while gameplay is blocked. A
            // block also drops a queued jump and the sprint.
            moveInput = PlayerOwnership.CanControl(this) && !InputManager.GameplayBlocked ? input : Vector2.zero;
            if (InputManager.GameplayBlocked)
            {
                jumpRequested = false;
                CancelSprint();
            }
        }

        private void HandleSprintInput(bool pressed)
        {
            // Pressing only sets the flag, and AdvanceSprint decides whether sprinting starts.
            // Releasing stops stamina drain at once.
            sprintHeld = pressed && PlayerOwnership.CanControl(this);
            if (!pressed) stamina.Stop();
        }

        /// <summary>
        /// Cleared when consumed in UpdateVerticalVelocity, or by Tick during a fox move, block or
        /// stun.
        /// </summary>
        private void HandleJumpInput() => jumpRequested = PlayerOwnership.CanControl(this);

        private float AdvanceSprint(float deltaTime)
        {
            // 혼자인지는 세션 인원수로 정한다. 세션이 없으면 로컬 세션 관리자의 인원을 쓰고,
            // 그것도 없으면 0으로 둔다.
            var session = Network.RoomSession.Current;
            // The roster count comes from the active session, then from the local session manager,
            // and is 0 with neither. Solo means exactly one player.
            int prepared = session.IsActive ? session.Roster.Count : PlayerSessionManager.Resolve()?.Players.Count ?? 0;
            stamina.IsSolo = prepared == 1;
            stamina.UpgradeStage = SprintStage;
            SyncSprintCharge();
            if (gatherer == null) gatherer = GetComponent<ResourceGatherer>();
            bool gathering = gatherer != null && gatherer.isActiveAndEnabled && gatherer.IsWorking;
            // Sprint is wanted only while held, moving, not gathering and not drawing a bow.
            bool wantS = sprintHeld && moveInput.sqrMagnitude > 0.0001f && !gathering
                && !IsDrawingBow;
            // Returns a 0..1 blend that Tick uses between walk and sprint speed. Both flags are
            // false while the fox move has control.
            return stamina.Advance(deltaTime,
                wantS && !IsFoxControlling,
                !IsFoxControlling);
        }

        // 시뮬레이션 시간이 흐를 때만 이동한다. 모달이 입력을 막으면(InputManager.GameplayBlocked)
        // 입력이 비어 제자리에 서고, 공중 낙하는 중력·CharacterController 안에서 이어진다.
        private void LateUpdate()
        {
            // With execution order 20, this runs after default-order scripts each frame.
            if (SimulationTime.Advancing) Tick(SimulationTime.deltaTime);
        }
        private void OnControllerColliderHit(ControllerColliderHit hit) =>
            platformRide.ReportContact(hit, characterController);

        private void Tick(float deltaTime)
        {
            if (!PlayerOwnership.CanControl(this)) return;
            if (characterController == null || !characterController.enabled || deltaTime <= 0f) return;
            // The cooldown counts down even while input is blocked or the player is stunned.
            foxCooldownRemaining = Mathf.Max(0f, foxCooldownRemaining - deltaTime);
            if (InputManager.GameplayBlocked) {
                moveInput = Vector2.zero; jumpRequested = false; CancelSprint();
            }
            bool stunned = PlayerStun.IsStunned(gameObject);
            if (stunned) { jumpRequested = false; CancelSprint(); }
            var fox = GetComponent<PlayerFoxMove>();
            // A running fox move is cancelled once its PlayerFoxMove component is missing or can
            // no longer perform.
            if (IsFoxMoving && (fox == null || !fox.CanPerform)) { CancelFoxMove(); fox?.Stop(); }
            float inputMagnitude = stunned ? 0f : Mathf.Clamp01(moveInput.magnitude);
            ReleaseFoxMoveIfMoving(inputMagnitude);
            // These flags are snapshots taken before this frame's Move, because later steps change
            // foxLaunchPending, foxLanded and foxMoveElapsed.
            bool wasFoxMoving = IsFoxMoving;
            bool fox回避 = IsFoxControlling;
            bool foxLaunch = wasFoxMoving && foxLaunchPending;
            bool grounded = characterController.isGrounded;
            bool jumping = foxLaunch || (!fox回避 && jumpRequested && grounded);
            float sprint = AdvanceSprint(deltaTime);
            // BeginMove runs before the controller Move and EndMove after it. AirVelocity is read
            // between them.
            platformRide.BeginMove(characterController, deltaTime, jumping);
            Vector3 moveDirection = inputMagnitude > 0.001f ? ResolveMoveDirection() : Vector3.zero;
            float sprintSpeed = BaseSprintSpeed;
            // The speed is blended by the sprint value. Example: walk 5, base sprint 10, blend 0.5
            // gives 7.5, before buffs, bow and stick magnitude.
            float width = Mathf.Lerp(moveSpeed, sprintSpeed, sprint);
            float speed = width * MovementBuffs.Multiplier * BowMovementMultiplier * inputMagnitude;
            if (fox回避) {
                moveDirection = foxDirection;
                // The speed is the distance covered this step divided by the step. At elapsed 0
                // with dt 0.02 this is 8.5. It falls to 0 after the airtime or on landing.
                speed = foxLanded ? 0f
                    : (FoxDistance(foxMoveElapsed + deltaTime) - FoxDistance(foxMoveElapsed)) / deltaTime;
                jumpRequested = false;
                // The launch speed matches the airtime formula in TryBeginFoxMove: about 7.94 with
                // gravity −30.
                if (foxLaunch) verticalVelocity = Mathf.Sqrt(-2f * gravity * FoxMoveJumpHeight);
                foxLaunchPending = false;
            }
            // On the launch frame the grounded flag is false, so the ground stick is skipped and
            // the full parabolic step is taken.
            float vertical = UpdateVerticalVelocity(deltaTime,
                grounded && !foxLaunch);
            Vector3 planar = moveDirection * speed + platformRide.AirVelocity;
            // Nudges apply only when standing still on the ground, outside any fox move.
            if ((!wasFoxMoving && inputMagnitude < 0.01f) && grounded && !jumping && !InputManager.GameplayBlocked)
            {
                // 지면에 가만히 서 있을 때만 다른 플레이어가 미는 방향으로 조금 밀려난다.
                planar += PlayerNudge.FromPlayers(PlayerNudge.Feet(transform, characterController),
                    characterController.radius * Mathf.Max(transform.lossyScale.x, transform.lossyScale.z),
                    gameObject) * PlayerNudge.Speed;
            }
            var motion = planar * deltaTime;
            motion.y += vertical;
            var flags = characterController.Move(motion);
            // Hitting a ceiling cancels upward speed, so the player starts falling at once.
            if ((flags & CollisionFlags.Above) != 0 && verticalVelocity > 0f) verticalVelocity = 0f;
            platformRide.EndMove(characterController, verticalVelocity > 0f);
            if (wasFoxMoving) {
                // Landing needs a below contact while not rising, so the launch frame's ground
                // contact does not count.
                if ((flags & CollisionFlags.Below) != 0 && verticalVelocity <= 0f) foxLanded = true;
                // Elapsed time runs at real rate while the move has control, and three times
                // faster after release. Example: 0.6 s remaining takes 0.2 s after release.
                foxMoveElapsed = Mathf.Min(FoxMoveCooldown,
                    foxMoveElapsed + deltaTime * (fox回避 ? 1f : FoxRecoveryCatchUp));
                if (!IsFoxMoving && fox回避) stamina.DelayRecovery();
                fox.ApplyMovementTime(foxMoveElapsed);
                if (fox回避 && (flags & CollisionFlags.Sides) != 0) fox.Stop();
                // Recorded after Move, so IsGrounded reflects this frame's position.
                RecordFoxInvulnerability();
            }
            RotateTowards(moveDirection, deltaTime);
        }

        /// <summary>카메라가 붙은 클라이언트는 시점에 맞춰 앞뒤좌우 기준을 정하고,
        /// 서버 전용 권위 인스턴스(PlayerLook 없음)는 월드 축을 그대로 쓴다.</summary>
        private Vector3 ResolveMoveDirection()
        {
            PlayerLook cameraLook = Look;
            // Without a look component the input maps straight onto the world X and Z axes.
            Vector3 direction = cameraLook != null
                ? cameraLook.PlanarForward * moveInput.y + cameraLook.PlanarRight * moveInput.x
                : new Vector3(moveInput.x, 0f, moveInput.y);
            // Only a direction is returned. Tick applies stick magnitude separately, so a diagonal
            // full tilt is not faster.
            return direction.sqrMagnitude > 0.000001f ? direction.normalized : Vector3.zero;
        }

        /// <summary>
        /// Caches the first PlayerLook found on this object.
        /// </summary>
        private PlayerLook Look => look != null ? look : look = GetComponent<PlayerLook>();

        /// <summary>지면에 붙어 있는 동안의 유지 속도(음수). 낙하 중에는 끼어들지 않게 지면일 때만 쓴다.</summary>
        private const float GroundedStickVelocity = -1f;

        /// <returns>이번 프레임의 수직 이동량.</returns>
        private float UpdateVerticalVelocity(float deltaTime, bool grounded)
        {
            // 지면에 붙어 있는 동안에만 유지 속도를 건다. 낙하 중에는 속도를 건드리지 않는다.
            if (grounded && verticalVelocity < 0f) verticalVelocity = GroundedStickVelocity;
            bool jumped = false;
            if (jumpRequested)
            {
                if (grounded && gravity < 0f)
                {
                    verticalVelocity = Mathf.Sqrt(-2f * gravity * jumpHeight);
                    jumped = true;
                }
                jumpRequested = false;
            }

            // Position uses exact kinematics, v0·dt + ½g·dt². Example: jumpHeight 1.1 and gravity
            // −30 give v0 ≈ 8.12, and with dt 0.02 the rise is 0.162 − 0.006 ≈ 0.156.
            float startVelocity = verticalVelocity;
            verticalVelocity += gravity * deltaTime;

            // When grounded, the step is the post-gravity velocity times dt: (−1 − 0.6) × 0.02 =
            // −0.032, which keeps the controller pressed onto the ground.
            if (grounded && !jumped)
                return verticalVelocity * deltaTime;

            // 위치 적분도 두 승산 형태를 명시한다. 가속 항을 단일 스칼라로 곱해 더하던 FMA 의존을 없앤다.
            return startVelocity * deltaTime + 0.5f * gravity * deltaTime * deltaTime;
        }

        private void RotateTowards(Vector3 moveDirection, float deltaTime)
        {
            // 시점이 있는 클라이언트의 1인칭은 몸을 시선 방향으로 고정한다.
            // 그 밖에는 이동 방향으로 돌린다.
            if (Look != null && Look.IsFirstPerson)
            {
                transform.rotation = Quaternion.LookRotation(Look.PlanarForward, Vector3.up);
                return;
            }
            // With no direction the current facing is kept.
            if (moveDirection == Vector3.zero) return;
            var targetRotation = Quaternion.LookRotation(moveDirection, Vector3.up);
            // Turning is limited to rotationSpeed·dt degrees per frame: 720 × 0.02 = 14.4°.
            transform.rotation = Quaternion.RotateTowards(
                transform.rotation,
                targetRotation,
                rotationSpeed * deltaTime);
        }
    }
}
