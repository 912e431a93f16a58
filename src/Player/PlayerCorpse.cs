/*
 * Lets a teammate carry a downed player's body, taking its state from PlayerExecutionState events.
 * Once the player is executed, a trigger BoxCollider child is created and resized at intervals to
 * cover the visible body. It is enabled only while IsInteractable holds, so
 * ClosestInteractionPoint and Covers fall back or report false while the body is carried, stored
 * or locked. Interact hands the body to the actor's PlayerCorpseCarrier. AttachTo and Detach
 * record or clear the carrier, and LateUpdate keeps the body at the carrier's CorpsePosition.
 */
using CallaDex.Interaction;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 쓰러진 플레이어를 동료가 업을 수 있게 하는 상호작용. 상태는 실행 상태에서 읽는다.
    /// </summary>
    [RequireComponent(typeof(PlayerExecutionState))]
    [DefaultExecutionOrder(100)]
    public sealed class PlayerCorpse : MonoBehaviour, IInteractable, IInteractionPointProvider, IInteractionRangePointProvider, IInteractionTargetable, IInteractionActorGated, IInteractionCover
    {
        /// <summary>
        /// Minimum time between shape rebuilds. RefreshInteractionShape also clamps it to 0.02
        /// seconds.
        /// </summary>
        [SerializeField, Min(0.02f)] private float interactionShapeRefreshSeconds = 0.1f;
        private BoxCollider interactionShape;
        private Renderer[] bodyRenderers;
        private float nextShapeRefresh;
        private PlayerExecutionState cachedExecutionState;

        /// <summary>쓰러진 몸을 업고 있는 운반자.</summary>
        public PlayerCorpseCarrier Carrier { get; private set; }
        /// <summary><see cref="Carrier"/>와 같은 시각 운반자.</summary>
        public PlayerCorpseCarrier VisualCarrier => Carrier;
        /// <summary>시신이 보관돼 상호작용에서 빠졌는지.</summary>
        public bool IsStored { get; private set; }
        public PlayerExecutionState ExecutionState => cachedExecutionState != null ? cachedExecutionState : cachedExecutionState = GetComponent<PlayerExecutionState>();
        public Transform Transform => transform;
        public string InteractionPrompt => "쓰러진 동료 업기";
        public Vector3 GroundMarkerPosition
        {
            get
            {
                // Uses the box centre while the box is enabled, otherwise the root. The height is
                // then replaced by the downed ground height unless that is NaN. For example, a
                // centre of (1, 0.4, 2) with ground 0 gives (1, 0, 2).
                var position = interactionShape != null && interactionShape.enabled ? interactionShape.bounds.center : transform.position;
                var groundHeight = ExecutionState.DownedGroundHeight;
                if (!float.IsNaN(groundHeight)) position.y = groundHeight;
                return position;
            }
        }

        /// <summary>업기 상호작용과 대상 지정을 막는 잠금.</summary>
        public bool InteractionLocked { get; set; }
        /// <summary>잠기지 않았고, 쓰러졌고, 업혀 있지 않고, 보관되지 않았을 때 업을 수 있다.</summary>
        public bool IsInteractable => !InteractionLocked && ExecutionState.IsExecuted && VisualCarrier == null && !IsStored;
        /// <summary>잠기지 않은 쓰러진 몸은 대상 지정이 가능하다.</summary>
        public bool IsTargetable => !InteractionLocked && ExecutionState.IsExecuted;

        /// <summary>
        /// Checks only the actor: it needs a PlayerCorpseCarrier with unlocked hands. The body's
        /// own state is checked in Interact through IsInteractable.
        /// </summary>
        public bool CanInteract(GameObject actor)
        {
            var carrier = actor != null ? actor.GetComponentInParent<PlayerCorpseCarrier>() : null;
            return carrier != null && !carrier.HandsLocked;
        }

        private void OnEnable()
        {
            ExecutionState.OnExecuted += HandleExecuted;
            ExecutionState.OnRevived += HandleRevived;
            // If the player was executed before this component was enabled, no event will arrive,
            // so the handler runs now to build the interaction shape.
            if (ExecutionState.IsExecuted) HandleExecuted(ExecutionState);
        }

        private void OnDisable()
        {
            ExecutionState.OnExecuted -= HandleExecuted;
            ExecutionState.OnRevived -= HandleRevived;
            // Drops any carrier and hides the box so a disabled body cannot be targeted through a
            // stale trigger.
            Carrier?.ClearForMaintenance();
            if (interactionShape != null) interactionShape.enabled = false;
        }

        private void HandleExecuted(PlayerExecutionState state) { SetStored(false); RefreshInteractionShape(); }
        private void HandleRevived(PlayerExecutionState state) { Carrier?.ClearForMaintenance(); SetStored(false); }

        private void LateUpdate()
        {
            if (!CallaDex.Core.SimulationTime.Advancing) return;
            if (!ExecutionState.IsExecuted) return;
            // While carried, the downed body follows the carrier every frame.
            if (Carrier != null) ExecutionState.MoveDownedTo(Carrier.CorpsePosition);
            if (Time.unscaledTime >= nextShapeRefresh) RefreshInteractionShape();
        }

        private void RefreshInteractionShape()
        {
            // The shape is created only after execution. Before that, the method returns with
            // nothing to refresh.
            if (interactionShape == null && ExecutionState.IsExecuted)
            {
                var shape = new GameObject("CorpseInteractionShape");
                shape.layer = gameObject.layer;
                shape.transform.SetParent(transform, false);
                interactionShape = shape.AddComponent<BoxCollider>();
                interactionShape.isTrigger = true;
            }
            if (interactionShape == null) return;
            // Tracks IsInteractable, so a carried, stored or locked body has no active trigger.
            interactionShape.enabled = isActiveAndEnabled && IsInteractable;
            if (!interactionShape.enabled) return;
            if (bodyRenderers == null) bodyRenderers = GetComponentsInChildren<Renderer>(true);
            // Fallback box of 0.8 by 0.5 by 1.8 around the root, used when no renderer is enabled
            // and active.
            var bounds = new Bounds(transform.position, new Vector3(0.8f, 0.5f, 1.8f));
            var found = false;
            foreach (var renderer in bodyRenderers)
            {
                if (renderer == null || !renderer.enabled || !renderer.gameObject.activeInHierarchy) continue;
                if (!found) { bounds = renderer.bounds; found = true; } else bounds.Encapsulate(renderer.bounds);
            }
            var shapeTransform = interactionShape.transform;
            shapeTransform.SetPositionAndRotation(bounds.center, Quaternion.identity);
            var lossyScale = shapeTransform.lossyScale;
            interactionShape.center = Vector3.zero;
            // Converts the world size to local size by dividing by the lossy scale, with each
            // world axis at least 0.4. For example, a bounds width of 0.3 under a lossy scale of 2
            // becomes 0.4 / 2 = 0.2 local, which is 0.4 in world space.
            interactionShape.size = new Vector3(
                Mathf.Max(0.4f, bounds.size.x) / Mathf.Max(0.001f, Mathf.Abs(lossyScale.x)),
                Mathf.Max(0.4f, bounds.size.y) / Mathf.Max(0.001f, Mathf.Abs(lossyScale.y)),
                Mathf.Max(0.4f, bounds.size.z) / Mathf.Max(0.001f, Mathf.Abs(lossyScale.z)));
            // Unscaled time keeps the refresh schedule running even when the time scale is zero.
            nextShapeRefresh = Time.unscaledTime + Mathf.Max(0.02f, interactionShapeRefreshSeconds);
        }

        public Vector3 ClosestInteractionPoint(Vector3 actorPosition)
        {
            if (interactionShape == null || !interactionShape.enabled) return transform.position;
            return interactionShape.ClosestPoint(actorPosition);
        }

        /// <summary>점이 상호작용 상자의 월드 bounds 안에 수평으로 들어오는지 본다. 높이는 비교하지 않는다.</summary>
        public bool Covers(Vector3 point)
        {
            if (interactionShape == null || !interactionShape.enabled) return false;
            var b = interactionShape.bounds;
            // Compares only x and z, so a point above or below the box still counts as covered.
            return point.x >= b.min.x && point.x <= b.max.x && point.z >= b.min.z && point.z <= b.max.z;
        }

        public Vector3 InteractionRangePoint => transform.position;

        private void OnDestroy()
        {
            Carrier?.ClearForMaintenance();
            if (interactionShape != null) Destroy(interactionShape.gameObject);
        }

        public bool Interact(GameObject actor)
        {
            if (!IsInteractable || actor == null) return false;
            var carrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            if (carrier == null) { Debug.LogWarning($"{nameof(PlayerCorpse)}: {actor.name}에 {nameof(PlayerCorpseCarrier)}가 없어 업을 수 없다.", this); return false; }
            // A player cannot pick up their own body.
            if (carrier.gameObject == gameObject) return false;
            return carrier.TryPickUp(this);
        }

        public void AttachTo(PlayerCorpseCarrier carrier)
        {
            // Re-attaching the same carrier does nothing. Otherwise the previous carrier is
            // cleared before the new one is recorded.
            if (Carrier == carrier) return;
            Carrier?.ClearForMaintenance();
            Carrier = carrier;
            ExecutionState.RefreshDownedBody();
            RefreshInteractionShape();
        }

        public void Detach()
        {
            // 운반자가 있던 자리에 쓰러진 몸을 내려놓는다.
            var landing = Carrier != null ? Carrier.transform.position : transform.position;
            // The landing point was read from the carrier above, before this reset.
            Carrier = null;
            ExecutionState.RefreshDownedBody();
            // The body is put back on the ground only if it is still downed and not stored. A
            // revived or stored body is left where it is.
            if (ExecutionState.IsExecuted && !IsStored) ExecutionState.PlaceDownedOnGround(landing);
            RefreshInteractionShape();
        }

        /// <summary>보관 상태를 바꾸고 쓰러진 몸과 상호작용 상자를 갱신한다.</summary>
        public void SetStored(bool stored)
        {
            IsStored = stored;
            // Storing a body releases its carrier. Then IsInteractable turns false and the box is
            // disabled on refresh.
            if (stored) Carrier?.ClearForMaintenance();
            ExecutionState.RefreshDownedBody();
            RefreshInteractionShape();
        }
    }
}
