/*
 * Turns the local player's attack presses into timed melee swings and bow draws sent to the
 * authority, then settles them against the combat feed. Melee presses go into the cadence, whose
 * Started and Canceled events feed the outbox and the outcome tracker, and Tick advances and
 * flushes them each simulation frame. Bow presses and releases go straight through BowInputState,
 * and a release is registered with the tracker by its request id. Combat events for the local
 * player are resolved by the tracker and raised as AttackRejected or AttackConfirmed. Leaving the
 * InProgress stage state or a single-mode scene load clears all four pieces of state.
 */
using System;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Combat
{
    [DisallowMultipleComponent]
    public sealed class PlayerAttackInput : MonoBehaviour, IInteractionHandler
    {
        /// <summary>
        /// Decides when a press becomes a started swing; the outbox and tracker learn of swings
        /// only through its events, wired in BindOutbox.
        /// </summary>
        private readonly AttackInputCadence cadence = new AttackInputCadence();
        private readonly AttackRequestOutbox outbox = new AttackRequestOutbox();
        private readonly AttackOutcomeTracker outcomes = new AttackOutcomeTracker();
        private readonly BowInputState bow = new BowInputState();
        private ResourceGatherer gatherer;
        /// <summary>
        /// The gatherer whose OnHeldToolChanged is currently hooked, kept apart from the cached
        /// lookup so BindGatherer can tell when the component has been swapped.
        /// </summary>
        private ResourceGatherer subscribedGatherer;
        private PlayerLook look;
        private StageManager watchedStage;
        /// <summary>
        /// Guards the event wiring so it happens once; repeating it on each Tick would add the
        /// handlers again and queue each swing several times.
        /// </summary>
        private bool outboxBound;
        /// <summary>
        /// In unscaled seconds, so the stage search runs at most once a second while no stage is
        /// found.
        /// </summary>
        private float nextStageLookup;
        public event Action<AttackInputEvent> AttackRejected;
        public event Action<AttackResolution> AttackConfirmed;

        public BowInputState Bow => bow;

        /// <summary>
        /// Returns the existing component or adds one; a null player gives null.
        /// </summary>
        public static PlayerAttackInput Ensure(GameObject player)
        {
            if (player == null) return null;
            var input = player.GetComponent<PlayerAttackInput>();
            return input != null ? input : player.AddComponent<PlayerAttackInput>();
        }

        public WorkPriority Priority => WorkPriority.Attack;
        public AttackInputCadence Cadence => cadence;
        public AttackRequestOutbox Outbox => outbox;
        private ResourceGatherer Gatherer => gatherer != null ? gatherer : gatherer = GetComponent<ResourceGatherer>();
        private ToolType HeldTool => Gatherer != null ? Gatherer.HeldTool : ToolType.None;
        private void OnEnable()
        {
            BindOutbox();
            SceneManager.sceneLoaded += HandleSceneLoaded;
            CombatEventFeed.Received += HandleCombatEvent;
            BindGatherer();
        }

        /// <summary>
        /// Drops any pending swing and bow draw so nothing stays in flight while disabled, and
        /// forgets the stage so Tick searches again after re-enabling.
        /// </summary>
        private void OnDisable()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            CombatEventFeed.Received -= HandleCombatEvent;
            if (subscribedGatherer != null) subscribedGatherer.OnHeldToolChanged -= HandleHeldToolChanged;
            subscribedGatherer = null;
            WatchStage(null);
            cadence.Cancel();
            CancelBow();
        }

        private void Update()
        {
            if (SimulationTime.Advancing) Tick(SimulationTime.timeAsDouble);
        }

        // `now` is simulation seconds.
        public void Tick(double now)
        {
            // Rebinding every tick picks up a gatherer added after OnEnable; both calls return
            // early when nothing changed.
            BindGatherer();
            BindOutbox();
            if (!CanUseAttack())
            {
                cadence.Cancel();
                CancelBow();
                return;
            }
            // Catches a switch away from the bow even if no HeldToolChanged event arrived.
            if (HeldTool != ToolType.Bow) CancelBow();
            // For example, a failed search at unscaled time 10.0 sets the next try to 11.0.
            if (watchedStage == null && UnityEngine.Time.unscaledTime >= nextStageLookup)
            {
                nextStageLookup = UnityEngine.Time.unscaledTime + 1f;
                WatchStage(SceneObjects<StageManager>.FindAny());
            }
            // With a tool that cannot start melee, such as the bow, the cadence is not advanced
            // and the outbox is not flushed that tick.
            if (MeleeEquipmentRules.CanStart((int)HeldTool))
            {
                cadence.Tick(now);
                outbox.Flush(now, AimYaw, AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);
            }
            // Runs for every tool, so tracked outcomes expire even while melee is paused.
            outcomes.Forget(now);
        }

        // Settles the optimistic client prediction with the authored result. Called from the
        // decoded combat feed.
        public void HandleCombatEvent(CombatEvent combatEvent)
        {
            if (combatEvent?.Attacker == null || combatEvent.Attacker.Kind != CombatantKind.Player) return;
            // Only the local player's own attacks, and only on the instance that player controls.
            if (combatEvent.Attacker.Id != AdvanceLink.Current.LocalPlayerId || !PlayerOwnership.CanControl(this)) return;
            // Clears the matching bow draw before resolution, whether or not the tracker knows the
            // request.
            if (combatEvent.Outcome == CombatOutcome.Rejected) bow.RejectDraw(combatEvent.RequestId);
            // Unknown attacks and ones already canceled on this client end here.
            if (!outcomes.TryResolve(combatEvent, SimulationTime.timeAsDouble, out AttackResolution resolution) || resolution.CanceledLocally) return;
            if (resolution.Verdict == AttackVerdict.Rejected)
            {
                // Rejection is raised only for a melee attack that is still the cadence's current
                // one and did not arrive late; bow rejections end at RejectDraw.
                if (resolution.Attack.Tool != ToolType.Bow && resolution.Attack.AttackId == cadence.Current.AttackId && !resolution.Late)
                    AttackRejected?.Invoke(resolution.Attack);
            }
            else
            {
                AttackConfirmed?.Invoke(resolution);
            }
        }
        public bool TryBeginWork(GameObject actor)
        {
            if (!IsActor(actor) || !CanUseAttack()) return false;
            if (HeldTool == ToolType.Bow) { PressBow(); return true; }
            if (!MeleeEquipmentRules.CanStart((int)HeldTool)) return false;
            // A melee swing needs a target under the same ray used for aiming; the air attack
            // skips this check.
            if (!CombatAim.TryFindTarget(gameObject, AimRay(), FriendlyFireSetting.Enabled, out _)) return false;
            Press(AttackInputKind.Combat);
            return true;
        }

        public bool TryBeginAirAttack(GameObject actor)
        {
            if (!IsActor(actor) || !CanUseAttack()) return false;
            if (HeldTool == ToolType.Bow) { PressBow(); return true; }
            if (!MeleeEquipmentRules.CanStart((int)HeldTool)) return false;
            Press(AttackInputKind.Air);
            return true;
        }
        public void EndWork(GameObject actor)
        {
            // Releases the cadence on every call, before the bow check.
            cadence.Release();
            if (!bow.IsDrawing) return;
            // A draw that can no longer be released is canceled rather than sent.
            if (!CanUseAttack() || HeldTool != ToolType.Bow) { CancelBow(); return; }
            BowAim(out float yaw, out float pitch);
            bow.Release(SimulationTime.timeAsDouble, yaw, pitch, AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);
        }
        public void CancelInput()
        {
            cadence.Cancel();
            CancelBow();
        }

        private void PressBow()
        {
            BindOutbox();
            // The bow shares the melee cooldown: no draw starts before the cadence's next start
            // time.
            if (SimulationTime.timeAsDouble < cadence.NextStartTime) return;
            bow.Press(SimulationTime.timeAsDouble, AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);
        }

        private void CancelBow() => bow.Cancel(AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);

        private void Press(AttackInputKind kind)
        {
            BindGatherer();
            BindOutbox();
            cadence.Press(SimulationTime.timeAsDouble, kind, HeldTool);
        }

        /// <summary>
        /// The actor counts if it or a parent carries this exact instance.
        /// </summary>
        private bool IsActor(GameObject actor) => actor != null && actor.GetComponentInParent<PlayerAttackInput>() == this;

        private bool CanUseAttack()
        {
            // InputManager.GameplayBlocked, not Cursor.visible: the cursor is unlocked in every
            // networked scene even when nothing is open.
            return isActiveAndEnabled && PlayerOwnership.CanControl(this) && !InputManager.GameplayBlocked && !PlayerActionGate.IsBlocked(gameObject) && !PlayerCargo.IsCarrying(gameObject);
        }

        /// <summary>
        /// Aims at the nearest hit within 60 units that is not part of this player, or at the point
        /// 60 units along the ray; yaw and pitch are measured from the player's position. Example:
        /// an aim point 10 ahead and 10 up gives yaw 0 and pitch 45.
        /// </summary>
        private void BowAim(out float yaw, out float pitch)
        {
            Ray ray = AimRay();
            Vector3 aim = ray.GetPoint(60f);
            float nearest = 60f;
            foreach (RaycastHit hit in Physics.RaycastAll(ray, 60f, ~0, QueryTriggerInteraction.Ignore))
            {
                // Skips own colliders and any hit no closer than the best so far.
                if (hit.transform.IsChildOf(transform) || hit.transform == transform || hit.distance >= nearest) continue;
                nearest = hit.distance;
                aim = hit.point;
            }
            Vector3 from = transform.position + Vector3.up * 0f;
            Vector3 delta = aim - from;
            yaw = Mathf.Atan2(delta.x, delta.z) * Mathf.Rad2Deg;
            pitch = Mathf.Atan2(delta.y, new Vector2(delta.x, delta.z).magnitude) * Mathf.Rad2Deg;
        }

        public void GetBowAim(out float yaw, out float pitch) => BowAim(out yaw, out pitch);

        // The view direction, for both questions of where a weapon is pointed: which target a swing
        // goes for, and which way a bow is aimed. Shared so the two can never disagree.
        //
        // WHEN THERE IS NO CAMERA the aim is the player's own facing.
        private Ray AimRay()
        {
            if (look == null) look = GetComponentInParent<PlayerLook>();
            Transform view = look != null ? look.ViewTransform : null;
            if (view != null) return new Ray(view.position, view.forward);
            // Stands in for eye height, 0.9 above the transform.
            return new Ray(transform.position + Vector3.up * 0.9f, transform.forward);
        }

        // The yaw a swing is aimed along: the GROUND-PLANE direction the aim ray points. A ray that
        // is near vertical (looking straight up or down) has no ground-plane direction, so the aim
        // falls back to the body's own facing.
        private float AimYaw()
        {
            Vector3 direction = AimRay().direction;
            // Falls back when the horizontal length is under 0.001, i.e. its square is under
            // 0.000001.
            if (direction.x * direction.x + direction.z * direction.z < 0.000001f) direction = transform.forward;
            return Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        }

        private void BindOutbox()
        {
            if (outboxBound) return;
            outboxBound = true;
            // Announced swings go through the outbox. A bow release is left out of it: its outcome
            // is tracked by the release's own request id.
            cadence.Started += outbox.Queue;
            // Swing feedback plays as the swing starts, not when the authority confirms it.
            cadence.Started += e => CombatFeedbackProfile.PlaySwing((int)e.Tool, transform);
            cadence.Canceled += outbox.Cancel;
            cadence.Canceled += outcomes.Canceled;
            outbox.Sent += outcomes.Sent;
            // Registers a bow release with the tracker as a Combat attack with the bow tool, keyed
            // by its request id.
            bow.ReleaseSending += (id, at) => outcomes.Sent(new AttackInputEvent((int)id, AttackInputKind.Combat, ToolType.Bow, at), id);
        }

        private void HandleHeldToolChanged(ToolType tool)
        {
            // An equipment change ends any swing and any draw in progress.
            cadence.CancelForEquipmentChange();
            CancelBow();
        }

        private void BindGatherer()
        {
            ResourceGatherer current = Gatherer;
            if (current == subscribedGatherer) return;
            if (subscribedGatherer != null) subscribedGatherer.OnHeldToolChanged -= HandleHeldToolChanged;
            subscribedGatherer = current;
            if (subscribedGatherer != null) subscribedGatherer.OnHeldToolChanged += HandleHeldToolChanged;
        }

        private void WatchStage(StageManager stage)
        {
            if (watchedStage == stage) return;
            if (watchedStage != null) watchedStage.OnStageStateChanged -= HandleStageStateChanged;
            watchedStage = stage;
            if (watchedStage != null) watchedStage.OnStageStateChanged += HandleStageStateChanged;
        }

        private void HandleStageStateChanged(StageStateType state)
        {
            // Every state other than InProgress clears all attack state.
            if (state == StageStateType.InProgress) return;
            cadence.Reset();
            bow.Reset(AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);
            outbox.Clear();
            outcomes.Clear();
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Additive loads leave the stage and attack state alone.
            if (mode != LoadSceneMode.Single) return;
            WatchStage(null);
            // Zero makes the next Tick search for the new scene's stage at once.
            nextStageLookup = 0f;
            cadence.Reset();
            bow.Reset(AdvanceLink.Session, AdvanceLink.Current.SendToAuthority);
            outbox.Clear();
            outcomes.Clear();
        }

    }
}
