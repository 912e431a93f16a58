/*
 * Lets the local player mount a carried upgrade part onto a cart through one of two side sockets.
 * EnsureAttached adds the pair once per cart, each with a trigger collider and a hidden outline,
 * and LateUpdate shows the outline only while the carried part fits. Interact re-checks the
 * install conditions and then takes one path. A dedicated session sends a shop request. Local
 * authority installs through the part's station and reports the result. Any other client sends an
 * attach request through CartNetworkState. Each socket owns its outline material and destroys it
 * with itself.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>진열대에 놓인 업그레이드 부품을 실제 수레에 부착한다.</summary>
    public sealed class CartUpgradeAttachSocket : MonoBehaviour, IInteractable, IInteractionRangeLimited, IInteractionActorGated
    {
        private LineRenderer marker;
        private Material material;
        private BoxCollider hitBox;

        /// <summary>
        /// EnsureAttached sets exactly one of Cart and OptionalCart. When neither is set, Kind
        /// falls back to (CartKind)(-1).
        /// </summary>
        public TrainCart Cart { get; private set; }
        public FunctionalCart OptionalCart { get; private set; }

        public CartKind Kind =>
            Cart != null ? Cart.Kind :
            OptionalCart != null ? OptionalCart.Kind : (CartKind)(-1);

        private bool TargetActive =>
            Cart != null ? Cart.isActiveAndEnabled :
            OptionalCart != null && OptionalCart.isActiveAndEnabled;

        /// <summary>
        /// 0 is the socket at negative local x and 1 the one at positive local x. Network requests
        /// send it to name the socket.
        /// </summary>
        public int Side { get; private set; }
        public Transform Transform => transform;
        /// <summary>
        /// CanInstall passes this range to FunctionalCart.CanReach.
        /// </summary>
        public float MaxInteractionRange => 3f;

        /// <summary>
        /// Runs the same fit test as CanInteract, but for the local player's carry. It drives the
        /// outline's visibility.
        /// </summary>
        public bool IsInteractable
        {
            get
            {
                if (!TargetActive) return false;
                PlayerCartCarry carry = PlayerCartCarry.Local;
                return carry is { IsUpgradePart: true } &&
                       carry.UpgradeSource != null && carry.UpgradeSource.Fits(Kind);
            }
        }

        public string InteractionPrompt
        {
            get
            {
                // An optional offer shows its fixed price. Otherwise the price is the next level's
                // cost after the total level, e.g. total level 1 with level costs [2, 3] gives 3.
                // When there is no next level, it shows the max-level text.
                CartUpgradeStation source = PlayerCartCarry.Local?.UpgradeSource;
                if (source == null) return "강화 부품 부착";

                if (source.IsOptionalOffer)
                    return $"{source.PartName} 부착 · 도토리 {source.OfferPrice}개";

                CartUpgradeManager manager = source.Manager;
                if (manager.Catalog.TryGet(source.UpgradeId, out CartUpgradeDefinition definition) &&
                    definition.TryGetUpgradeCost(manager.GetTotalLevel(source.UpgradeId), out int cost))
                    return $"{source.PartName} 부착 · 도토리 {cost}개 (보유 {manager.Wallet?.Balance ?? 0}개)";

                return "최대 강화 · 부품을 진열대에 돌려놓으세요";
            }
        }

        public bool CanInteract(GameObject actor)
        {
            PlayerCartCarry carry = actor != null ? actor.GetComponentInParent<PlayerCartCarry>() : null;
            return carry is { IsUpgradePart: true } &&
                   carry.UpgradeSource != null && carry.UpgradeSource.Fits(Kind);
        }

        public bool CanInstall(GameObject actor)
        {
            // An actor with no corpse carrier passes the last test, since the is-not pattern also
            // matches null.
            return isActiveAndEnabled && TargetActive && actor != null &&
                   actor.scene == gameObject.scene &&
                   CanInteract(actor) && FunctionalCart.CanReach(actor, transform, MaxInteractionRange) &&
                   actor.GetComponentInParent<PlayerCorpseCarrier>() is not { IsCarrying: true };
        }

        public bool Interact(GameObject actor)
        {
            if (!CanInstall(actor)) return false;

            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            // A null result skips this branch. False returns false. True returns whether the shop
            // request came back non-zero.
            if (PlayerOwnership.TryDedicated(actor.transform) is { } dedicated)
                return dedicated &&
                       DedicatedSessionClient.Active.Shop.Request(2, (int)carry.UpgradeSource.UpgradeId, (int)Kind) !=
                           0u;

            // Authority installs at once and shows the purchase notice either way.
            if (FunctionalCart.HasAuthority)
            {
                bool installed = carry.UpgradeSource.TryInstall(actor, this);
                MaintenancePurchaseNotice.ReportFor(actor, installed, true);
                return installed;
            }

            CartNetworkState state = CartNetworkState.Instance;
            if (state == null)
                return false;

            // Optional carts are addressed by kind and side. This returns true once the request is
            // sent, not once it succeeds.
            if (OptionalCart != null)
            {
                state.RequestAttachOptionalUpgradeRequest(
                    (byte)Kind, Side, (int)carry.UpgradeSource.UpgradeId);
                return true;
            }

            int cartIndex = state.IndexOf(Cart);
            // A cart that CartNetworkState does not index cannot be addressed, so nothing is sent.
            if (cartIndex < 0) return false;

            state.RequestAttachUpgradeRequest(
                cartIndex, Side, (int)carry.UpgradeSource.UpgradeId);
            return true;
        }

        public static void EnsureAttached(TrainCart cart) =>
            EnsureAttached(cart, cart, null);

        public static void EnsureAttached(FunctionalCart cart) =>
            EnsureAttached(cart, null, cart);

        private static void EnsureAttached(
            Component cart, TrainCart baseCart, FunctionalCart optionalCart)
        {

            // Also counts inactive children, so calling it again never adds a second pair.
            if (cart.GetComponentInChildren<CartUpgradeAttachSocket>(true) != null) return;

            for (int i = 0; i < 2; i++)
            {
                GameObject point = new GameObject("Upgrade mounting point " + i);
                point.transform.SetParent(cart.transform, false);
                point.transform.localPosition = new Vector3(i == 0 ? -1.08f : 1.08f, 0.9f, 0f);

                CartUpgradeAttachSocket socket = point.AddComponent<CartUpgradeAttachSocket>();
                socket.Cart = baseCart;
                socket.OptionalCart = optionalCart;
                socket.Side = i;
                socket.hitBox = point.AddComponent<BoxCollider>();
                socket.hitBox.isTrigger = true;
                socket.hitBox.size = new Vector3(0.2f, 0.9f, 1.2f);
                socket.marker = point.AddComponent<LineRenderer>();
                socket.marker.useWorldSpace = false;
                socket.marker.loop = true;
                socket.marker.positionCount = 4;
                socket.marker.startWidth = socket.marker.endWidth = 0.045f;
                socket.marker.SetPositions(new[]
                {
                    new Vector3(0f, -0.3f, -0.4f), new Vector3(0f, 0.3f, -0.4f),
                    new Vector3(0f, 0.3f, 0.4f), new Vector3(0f, -0.3f, 0.4f)
                });
                // Each socket makes its own material instance, which OnDestroy releases.
                socket.material = RuntimeMaterialLibrary.Create("RuntimeMaterials/Unlit");
                socket.material.SetColor("_BaseColor", new Color(.3f, 1f, .55f));
                socket.marker.sharedMaterial = socket.material;
                // Stays hidden until LateUpdate finds a fitting part being carried.
                socket.marker.enabled = false;

            }
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            if (marker != null) marker.enabled = IsInteractable;
        }

        private void OnDestroy()
        {
            if (material == null) return;
            // Outside play mode Destroy is not allowed, so DestroyImmediate is used there.
            if (Application.isPlaying) Destroy(material);
            else DestroyImmediate(material);
        }
    }
}
