/*
 * Gives a cart carried by another player a trigger volume that others can use to take it.
 * Initialize binds the carrier and sizes a box from the cart's renderers. CanInteract applies the
 * gating rules, and IsWithinReach measures distance to that box. Interact then routes the take
 * through one of three paths: a dedicated-session shop request, a direct transfer when this
 * instance has authority, or a network request through CartNetworkState.
 */
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// A held child cart is visually attached to the carrier. This small trigger
    /// owns only the visible hit volume; inventory mutation remains one shared
    /// native path used by local, networked and dedicated clients.
    /// </summary>
    public sealed class CarriedCartPickup : MonoBehaviour, IInteractable, IInteractionRangeLimited, IInteractionActorGated, IInteractionPointProvider
    {
        PlayerCartCarry carrier;
        BoxCollider hitBox;

        public Transform Transform => transform;
        public float MaxInteractionRange => 3f;

        /// <summary>
        /// Only the carrier's current pickup target counts, and only while it is carrying a cart
        /// that is still pending purchase.
        /// </summary>
        public bool IsInteractable =>
            carrier != null
            && carrier.IsCarrying
            && carrier.IsPendingPurchase
            && carrier.PickupTarget == this;

        public string InteractionPrompt =>
            carrier != null ? carrier.HeldName + " 가져오기" : "수레 가져오기";

        public void Initialize(PlayerCartCarry owner)
        {
            carrier = owner;
            // Bounds are gathered in this transform's local space, so the local-space box collider
            // fits even when the cart is rotated.
            var bounds = default(Bounds);
            var hasBounds = false;
            foreach (var renderer in GetComponentsInChildren<MeshRenderer>(true))
            {
                var worldBounds = renderer.bounds;
                // Each of the eight corners of a renderer's world box is picked by the bits of
                // corner; for example, corner 5 (binary 101) gives signs (+1, -1, +1) on the
                // extents.
                for (var corner = 0; corner < 8; corner++)
                {
                    var world = worldBounds.center + Vector3.Scale(worldBounds.extents, new Vector3(
                        (corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f,
                        (corner & 4) == 0 ? -1f : 1f));
                    var local = transform.InverseTransformPoint(world);
                    if (!hasBounds) { bounds = new Bounds(local, Vector3.zero); hasBounds = true; }
                    else bounds.Encapsulate(local);
                }
            }
            hitBox = gameObject.AddComponent<BoxCollider>();
            hitBox.isTrigger = true;
            hitBox.center = bounds.center;
            // With no MeshRenderer found, the box falls back to a unit cube at the local origin.
            hitBox.size = hasBounds ? bounds.size : Vector3.one;
        }

        public Vector3 ClosestInteractionPoint(Vector3 position)
        {
            // Before Initialize has added the box, the transform's own position stands in.
            if (hitBox == null) return transform.position;
            var local = transform.InverseTransformPoint(position);
            // The point is clamped in local space, where the box is axis-aligned, and then
            // converted back to world space.
            return transform.TransformPoint(new Bounds(hitBox.center, hitBox.size).ClosestPoint(local));
        }

        /// <summary>
        /// Rejects the carrier itself, actors in another scene, executed actors or carriers, and
        /// actors already carrying a corpse, and requires that the actor can free its hands for a
        /// cart.
        /// </summary>
        public bool CanInteract(GameObject actor) =>
            IsInteractable && actor != null
            && actor.GetComponentInParent<PlayerCartCarry>() != carrier
            && actor.scene == carrier.gameObject.scene
            && actor.GetComponentInParent<PlayerExecutionState>() is not { IsExecuted: true }
            && carrier.GetComponent<PlayerExecutionState>() is not { IsExecuted: true }
            && actor.GetComponentInParent<PlayerCorpseCarrier>() is not { IsCarrying: true }
            && FunctionalCart.CanFreeHandsForCart(actor);

        /// <summary>
        /// Compares the squared distance to the nearest point of the box against 3 squared, which
        /// is 9, so reach is measured from the box surface, not the cart centre.
        /// </summary>
        public bool IsWithinReach(GameObject actor) =>
            actor != null
            && (ClosestInteractionPoint(actor.transform.position) - actor.transform.position).sqrMagnitude
                <= MaxInteractionRange * MaxInteractionRange;

        public bool Interact(GameObject actor)
        {
            if (!CanInteract(actor)) return false;
            var dedicated = PlayerOwnership.TryDedicated(actor.transform);
            // Once TryDedicated yields a value, only the dedicated path is tried: a false value
            // rejects the take, and a true one still needs reach and a sent request.
            if (dedicated.HasValue)
                return dedicated.Value && IsWithinReach(actor) && RequestDedicatedTake();
            if (FunctionalCart.HasAuthority)
                return carrier.TryTransferTo(actor, carrier.Held);
            var requester = carrier.GetComponent<NetworkPlayer>();
            // Without authority, true means only that the request was sent; the transfer itself
            // happens wherever that request is handled.
            if (requester == null || !requester.IsSpawned || CartNetworkState.Instance == null) return false;
            CartNetworkState.Instance.RequestTakeCarriedCartRequest(
                requester.NetworkObjectId, (byte)carrier.Held);
            return true;
        }

        bool RequestDedicatedTake()
        {
            var actor = carrier.GetComponentInParent<DedicatedPlayerIdentity>();
            var client = DedicatedSessionClient.Active;
            // Succeeds only with a carrier seat of zero or more, an active session client, and a
            // nonzero result from Shop.Request.
            return actor != null && actor.Seat >= 0 && client != null
                && client.Shop.Request(6, (int)carrier.Held, actor.Seat, null, 0UL) != 0U;
        }
    }
}
