/*
 * Lets a player take finished road tiles out of a train cart's output store, and runs the timed
 * step that turns a cart's satisfied inputs into output. The pickup point accepts only carts whose
 * recipe outputs a road-tile item and players with free carrying room. A non-authority peer asks
 * the replicated cart state to do the take, while the authority moves tiles directly.
 * CartProcessor builds up time only while inputs are satisfied and output can be emitted, and
 * consumes the inputs once the duration is reached.
 */
using CallaDex.Items;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    // 수레에서 도로 타일을 꺼내는 지점.
    public class CartOutputPickupPoint : MonoBehaviour, IInteractable, IInteractionActorGated
    {
        [Tooltip("비우면 부모에서 찾는다.")]
        [SerializeField] private TrainCart cart;
        /// <summary>
        /// Looks up the cart in the parents on first use and caches it in the serialized field, so
        /// later reads skip the search.
        /// </summary>
        private TrainCart Cart => cart != null ? cart : cart = GetComponentInParent<TrainCart>();

        public Transform Transform => transform;

        /// <summary>
        /// Stays empty whenever IsInteractable is false, so the prompt never reads a missing recipe
        /// or inventory.
        /// </summary>
        public string InteractionPrompt =>
            !IsInteractable ? string.Empty :
                $"{Cart.Recipe.OutputDefinition.DisplayName} {Cart.Inventory.StoredOutput}개 꺼내기";

        public bool IsInteractable =>
            Cart != null && Cart.Inventory != null && Cart.Recipe != null &&
            Cart.Recipe.OutputDefinition != null &&
            Cart.Recipe.OutputDefinition.Category == ItemCategory.RoadTile &&
            Cart.Inventory.StoredOutput > 0;

        public bool CanInteract(GameObject actor)
        {
            // The actor needs a PlayerRoadTileCarry that is not full. The other player components
            // are optional, and a missing one does not block the actor.
            if (!IsInteractable || actor == null) return false;
            var tiles = actor.GetComponentInParent<PlayerRoadTileCarry>();
            if (tiles == null || tiles.IsFull) return false;
            var down = actor.GetComponentInParent<PlayerExecutionState>();
            if (down != null && down.IsExecuted) return false;
            var carrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            if (carrier != null && carrier.IsCarrying) return false;
            var cart = actor.GetComponentInParent<PlayerCartCarry>();
            return cart == null || !cart.IsCarrying;
        }

        public bool Interact(GameObject actor)
        {
            if (!CanInteract(actor)) return false;

            // A non-authority peer only sends a request by cart index, and returns true once it is
            // sent, before any tiles move.
            if (!NetworkAuthority.IsAuthority)
            {
                if (!PlayerOwnership.CanControl(
                    actor.GetComponentInParent<PlayerRoadTileCarry>())) return false;
                var state = CartReplication.Current;
                int index = state != null ? state.IndexOf(Cart) : -1;
                if (index < 0) return false;
                state.RequestTakeOutput(index);
                return true;
            }

            var holder = actor.GetComponentInParent<PlayerRoadTileCarry>();
            // Takes as many tiles as fit, with free room floored at zero. For example, 5 stored,
            // capacity 4 and count 1 gives min(5, 3) = 3.
            int wanted = Mathf.Min(Cart.Inventory.StoredOutput,
                                   Mathf.Max(0, holder.Capacity - holder.Count));
            // Adding the tiles to the holder is passed as the callback that TryTakeOutput runs.
            return Cart.Inventory.TryTakeOutput(wanted, () => holder.AddRoadTile(wanted));
        }
    }

    /// <summary>수레의 공장 진행.</summary>
    public sealed class CartProcessor
    {
        private readonly TrainCartInventory inventory;
        private double elapsed;
        /// <summary>
        /// Guards against re-entry, so an Advance call made from inside tryEmit returns false.
        /// </summary>
        private bool advancing;

        public CartProcessor(TrainCartInventory inventory)
        {
            this.inventory = inventory ?? throw new System.ArgumentNullException(nameof(inventory));
        }

        public bool IsProcessing { get; private set; }
        public bool IsBlocked { get; private set; }

        public float GetProgress(float duration)
        {
            if (!IsProcessing || !float.IsFinite(duration) || duration < 0f) return 0f;
            // A zero duration reports full progress. Otherwise the value is elapsed over duration,
            // clamped, so 1.5 of 3 gives 0.5.
            return duration == 0f ? 1f : (float)System.Math.Clamp(elapsed / duration, 0d, 1d);
        }

        public bool Advance(float deltaTime, float duration, bool canEmit)
        {
            return Advance(deltaTime, duration, canEmit, null);
        }

        public bool Advance(float deltaTime, float duration, bool canEmit,
                            System.Func<bool> tryEmit)
        {
            if (advancing || !float.IsFinite(deltaTime) || deltaTime < 0f ||
                !float.IsFinite(duration) || duration < 0f) return false;
            advancing = true;
            try
            {
                // Unsatisfied inputs discard any partial progress.
                if (!inventory.IsSatisfied) { Reset(); return false; }
                if (!canEmit) { IsProcessing = false; IsBlocked = true; return false; }
                IsProcessing = true; IsBlocked = false;
                // 막힘은 시간 전체를 소모하지 않고, 대기 중 진행도는 유지한다.
                elapsed = System.Math.Min(duration, elapsed + deltaTime);
                if (elapsed < duration) return false;
                // If consumption fails, elapsed stays at the duration, so the next call retries
                // right away. The processor counts as blocked only if the inputs are still
                // satisfied.
                if (!inventory.TryConsumeForOutput(tryEmit))
                { IsProcessing = false; IsBlocked = inventory.IsSatisfied; return false; }
                // Returns true only on a completed cycle, after progress is cleared.
                Reset(); return true;
            }
            finally { advancing = false; }
        }

        public void Reset() { elapsed = 0d; IsProcessing = IsBlocked = false; }
    }
}
