using System;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using CallaDex.QA.Runtime;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>Compact host-authoritative cart picture, kept out of pooled visual objects.</summary>
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        /// <summary>Detach handlers and drop the singleton registration, so a session can stand up
        /// again after the host tears the network down (back to the main menu, or a host migration).</summary>
        public override void OnNetworkDespawn()
        {
            // Test-session upgrade bookkeeping is reset first, so a session that stands up again
            // starts with no remembered highest requests and a sequence counter back at zero.
            qaUpgradeHighest.Clear();
            qaUpgradeSequence = 0;
            carts.OnListChanged -= HandleCartChanged;
            upgrades.OnListChanged -= HandleUpgradeChanged;
            roster.OnListChanged -= HandleRosterChanged;
            ownedCarts.OnListChanged -= HandleOwnedChanged;
            purchaseStock.OnValueChanged -= HandlePurchaseStockChanged;
            upgradeStock.OnValueChanged -= HandleUpgradeStockChanged;
            horseStage.OnValueChanged -= HandleHorseChanged;
            horsePending.OnValueChanged -= HandleHorseChanged;
            ownedCosmetics.OnListChanged -= HandleCosmeticsChanged;
            upgradePoints.OnValueChanged -= HandlePointsChanged;

            // Clear the singleton only if it still points here. A newer instance that has already
            // registered must not be wiped by an older one despawning late.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <inheritdoc />
        public int IndexOf(TrainCart cart)
        {
            // A null cart never has a position, so callers get -1 rather than a lookup.
            if (cart == null)
            {
                return -1;
            }

            EnsureCartOrder();
            return orderedCarts.IndexOf(cart);
        }

        /// <inheritdoc />
        public TrainCart GetCart(int index)
        {
            // An index outside the resolved order returns null instead of throwing. Callers treat
            // null as "no such cart".
            EnsureCartOrder();
            if (index < 0 || index >= orderedCarts.Count)
            {
                return null;
            }

            return orderedCarts[index];
        }

        /// <inheritdoc />
        public void InvalidateCartOrder()
        {
            orderedCarts = null;
        }

        void EnsureCartOrder()
        {
            // An empty cached list is never trusted, so it is re-resolved on every call until
            // carts exist.
            if (orderedCarts != null && orderedCarts.Count > 0)
            {
                // An early cache can include the runtime coupler body, leaving a permanently stale
                // search tail. Re-resolve instead of trusting one non-null registration.
                if (orderedCarts.TrueForAll(cart => cart != null))
                {
                    return;
                }
            }

            // Rediscover against transfers and the rare rebuild that re-instantiates prefabs
            // without dropping the singleton.
            orderedCarts = CartManager.ResolveOrderedCarts();
        }

        /// <summary>
        /// Asks the host to credit a carried resource into one ordered cart. Eligibility and order
        /// resolution happen host-side from the player's real state.
        /// </summary>
        public void RequestDeposit(int cartIndex, ResourceType type, int amount)
        {
            // Indices travel as a byte, so anything outside 0..255 is dropped here rather than
            // wrapping. For example, 256 would become cart 0. Non-positive amounts are never sent.
            if (cartIndex < 0 || cartIndex > byte.MaxValue || amount <= 0)
            {
                return;
            }

            // The resource type is also narrowed to a byte for the wire. The host casts it back
            // before checking it.
            RequestDepositRequest((byte)cartIndex, (byte)type, amount);
        }

        /// <summary>Asks the host to empty one ordered cart's output into the local hand.</summary>
        public void RequestTakeOutput(int cartIndex)
        {
            if (cartIndex < 0 || cartIndex > byte.MaxValue)
            {
                return;
            }

            RequestTakeOutputRequest((byte)cartIndex);
        }

        /// <summary>Asks the host to install the held upgrade part at a free socket.</summary>
        public void RequestPurchaseUpgrade(int upgradeId)
        {
            RequestPurchaseUpgradeRequest(upgradeId);
        }

        /// <summary>Public request entry point that selects the gameplay or diagnostic transport.</summary>
        public void RequestDepositRequest(byte cartIndex, byte resourceType, int amount, RpcParams rpcParams = default)
        {
            // In test sessions only the epoch-stamped RPC is used. The plain RPC below ignores
            // itself there, so each request reaches the host through exactly one path.
            if (RuntimeLaunch.IsQa)
            {
                RequestDepositQaRpc(QaGameplayGate.Epoch(NetworkManager), cartIndex, resourceType, amount, rpcParams);
                return;
            }

            RequestDepositRpc(cartIndex, resourceType, amount, rpcParams);
        }

        /// <summary>Normal gameplay request RPC.</summary>
        [Rpc(SendTo.Server)]
        public void RequestDepositRpc(byte cartIndex, byte resourceType, int amount, RpcParams rpcParams = default)
        {
            // This drops plain requests during test sessions, so nothing bypasses the epoch check.
            if (RuntimeLaunch.IsQa)
            {
                return;
            }

            ApplyRequestDeposit(cartIndex, resourceType, amount, rpcParams);
        }

        /// <summary>Diagnostic request RPC carrying its explicit activation epoch.</summary>
        [Rpc(SendTo.Server)]
        void RequestDepositQaRpc(ulong qaEpoch, byte cartIndex, byte resourceType, int amount, RpcParams rpcParams = default)
        {
            // The last argument tells the gate whether the sender is the host's own local client.
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
            {
                return;
            }

            ApplyRequestDeposit(cartIndex, resourceType, amount, rpcParams);
        }

        void ApplyRequestDeposit(byte cartIndex, byte resourceType, int amount, RpcParams rpcParams = default)
        {
            TrainCart cart = GetCart(cartIndex);
            // The index is re-resolved host-side. A stale or out-of-range index finds no cart and
            // is ignored.
            if (cart == null || amount <= 0)
            {
                return;
            }
            var type = (ResourceType)resourceType;

            var playerObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            ResourceDeliveryPoint point = cart.GetComponentInChildren<ResourceDeliveryPoint>();

            // Feed payloads fail closed while the player is restrained or recovering — the local
            // gate stops the client, this stops crafted ones too.
            if (playerObject == null || PlayerActionGate.IsBlocked(playerObject.gameObject) ||
                point == null || !point.CanInteract(playerObject.gameObject) ||
                !WithinInteractionRange(point, playerObject))
            {
                return;
            }

            // Fall back to a scene search when no GameManager is present, so a session manager can
            // still be found.
            PlayerSessionManager session = GameManager.Instance != null
                ? GameManager.Instance.PlayerSession
                : UnityEngine.Object.FindAnyObjectByType<PlayerSessionManager>();
            PlayerInfo info = session != null ? session.FindByClientId(rpcParams.Receive.SenderClientId) : null;

            // Never trust the client to name what it carries: eligibility, the remainder math and
            // the consumption are all checked against the authoritative hold.
            if (info == null || info.HeldResourceType != type)
            {
                return;
            }

            DeliveryBlockReason decision = DeliveryRules.Evaluate(
                info.HeldResourceType, info.HeldAmount, cart, acceptsAnyType: false, acceptedType: type, requiredAmount: 0,
                out int needed);
            if (decision != DeliveryBlockReason.None)
            {
                return;
            }

            // Never credit more than the cart still needs. For example, a request for 10 with 4
            // needed deposits at most 4.
            int wanted = Math.Min(amount, needed);
            // Consumption from the player's hold happens through the callback. The deposit fails
            // if the hold can't supply the quantity.
            if (!cart.TryDepositResource(type, wanted, quantity => session.TryConsumeResource(info.PlayerId, type, quantity),
                out int accepted))
            {
                return;
            }

            // Notify, publish and stats use the accepted amount, not the requested one, so all
            // three agree with what actually moved.
            point.NotifyDelivered(type, accepted, playerObject.gameObject);
            PublishCart(cart);
            RunStatsTracker.Instance?.RecordCarried(rpcParams.Receive.SenderClientId, accepted);
        }

        /// <summary>Public pickup entry point that selects the gameplay or diagnostic transport.</summary>
        public void RequestTakeOutputRequest(byte cartIndex, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestTakeOutputQaRpc(QaGameplayGate.Epoch(NetworkManager), cartIndex, rpcParams);
                return;
            }

            RequestTakeOutputRpc(cartIndex, rpcParams);
        }

        /// <summary>Normal gameplay request RPC.</summary>
        [Rpc(SendTo.Server)]
        public void RequestTakeOutputRpc(byte cartIndex, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                return;
            }

            ApplyRequestTakeOutput(cartIndex, rpcParams);
        }

        /// <summary>Diagnostic request RPC carrying its explicit activation epoch.</summary>
        [Rpc(SendTo.Server)]
        void RequestTakeOutputQaRpc(ulong qaEpoch, byte cartIndex, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch, rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
            {
                return;
            }

            ApplyRequestTakeOutput(cartIndex, rpcParams);
        }

        void ApplyRequestTakeOutput(byte cartIndex, RpcParams rpcParams = default)
        {
            TrainCart cart = GetCart(cartIndex);
            if (cart == null)
            {
                return;
            }

            var playerObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            CartOutputPickupPoint pickup = cart.GetComponentInChildren<CartOutputPickupPoint>();

            // Pickup uses only the reach check here. Any further eligibility is left to the pickup
            // point's own Interact.
            if (playerObject == null || pickup == null || !WithinInteractionRange(pickup, playerObject))
            {
                return;
            }

            // Publish only when the pickup actually happened, so a refused take sends no cart
            // update.
            if (pickup.Interact(playerObject.gameObject))
            {
                PublishCart(cart);
            }
        }

        // The delivery RPCs trust the sending object, so this is the only proof ever required: the
        // request is honored only within the point's own reach of that player.
        static bool WithinInteractionRange(IInteractable target, NetworkObject player)
        {
            // Reach is fixed at 3 units from the player's position and facing, whatever the client
            // reports.
            return InteractionRules.CanInteract(
                target, player.transform.position, player.transform.forward, 3f, 0f);
        }

        /// <summary>Public install entry point that selects the gameplay or diagnostic transport.</summary>
        public void RequestPurchaseUpgradeRequest(int upgradeId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                // The sequence is pre-incremented, so the first test request carries 1 and each
                // later one is strictly higher. The host can then order or discard repeats from
                // one sender.
                RequestPurchaseUpgradeQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    UpgradeStock.QaRevision,
                    ++qaUpgradeSequence,
                    upgradeId,
                    rpcParams);
                return;
            }

            RequestPurchaseUpgradeRpc(upgradeId, rpcParams);
        }

        /// <summary>Normal gameplay request RPC.</summary>
        [Rpc(SendTo.Server)]
        public void RequestPurchaseUpgradeRpc(int upgradeId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                return;
            }

            ApplyRequestPurchaseUpgrade(upgradeId, rpcParams);
        }

        /// <summary>Diagnostic upgrade request with the revision it read.</summary>
        [Rpc(SendTo.Server)]
        void RequestPurchaseUpgradeQaRpc(ulong qaEpoch, uint qaRevision, ulong qaRequest, int upgradeId, RpcParams rpcParams = default)
        {
            // This checks epoch, the stock revision the client read, and request ordering before
            // anything changes.
            if (!AcceptQaUpgradeRequest(qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId))
            {
                return;
            }

            ApplyRequestPurchaseUpgrade(upgradeId, rpcParams);
        }

        void ApplyRequestPurchaseUpgrade(int upgradeId, RpcParams rpcParams = default)
        {
            NetworkObject playerObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            if (playerObject == null)
            {
                return;
            }

            // Install only from the exact held part. The shop is not a remote-control substitute
            // for the physical work around the cart.
            if (!playerObject.TryGetComponent(out PlayerCartCarry carry) ||
                !carry.IsUpgradePart ||
                carry.UpgradeSource == null ||
                carry.UpgradeSource.UpgradeId != (CartUpgradeId)upgradeId)
            {
                return;
            }

            // Inactive sockets are skipped and the search order is unspecified. The first socket
            // that accepts the player installs the part, and at most one install happens per
            // request.
            foreach (var socket in UnityEngine.Object.FindObjectsByType<CartUpgradeAttachSocket>(
                         FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (socket.CanInstall(playerObject.gameObject))
                {
                    socket.Interact(playerObject.gameObject);
                    return;
                }
            }
        }

        /// <summary>Public entry point that selects the gameplay or diagnostic transport.</summary>
        public void RequestCarryUpgradeRequest(int upgradeId, bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestCarryUpgradeQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    UpgradeStock.QaRevision,
                    ++qaUpgradeSequence,
                    upgradeId,
                    returnOnly,
                    rpcParams);
                return;
            }

            RequestCarryUpgradeRpc(upgradeId, returnOnly, rpcParams);
        }

        /// <summary>Normal gameplay request RPC.</summary>
        [Rpc(SendTo.Server)]
        public void RequestCarryUpgradeRpc(int upgradeId, bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                return;
            }

            ApplyRequestCarryUpgrade(upgradeId, returnOnly, rpcParams);
        }

        /// <summary>Diagnostic upgrade request with the revision it read.</summary>
        [Rpc(SendTo.Server)]
        void RequestCarryUpgradeQaRpc(ulong qaEpoch, uint qaRevision, ulong qaRequest, int upgradeId, bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (!AcceptQaUpgradeRequest(qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId))
            {
                return;
            }

            ApplyRequestCarryUpgrade(upgradeId, returnOnly, rpcParams);
        }

        void ApplyRequestCarryUpgrade(int upgradeId, bool returnOnly = false, RpcParams rpcParams = default)
        {
            NetworkObject playerObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            if (playerObject == null)
            {
                return;
            }

            if (returnOnly)
            {
                // Returning requires the player to be carrying this exact upgrade part. Any
                // mismatch silently does nothing.
                if (playerObject.TryGetComponent(out PlayerCartCarry carry) &&
                    carry.IsCarrying &&
                    carry.IsUpgradePart &&
                    carry.UpgradeSource is not null &&
                    carry.UpgradeSource.UpgradeId == (CartUpgradeId)upgradeId)
                {
                    // The station is captured before putting the part down, so the display
                    // refreshed is the one the part came from, whatever the carry reports
                    // afterwards.
                    CartUpgradeStation source = carry.UpgradeSource;
                    carry.TryPutDown(out _);
                    source.RefreshPartDisplay();
                }
                return;
            }

            // Taking a part stops at the first active station of that id that hands one over. If
            // none can, nothing happens.
            foreach (var station in UnityEngine.Object.FindObjectsByType<CartUpgradeStation>(
                         FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (station.UpgradeId == (CartUpgradeId)upgradeId && station.TryTakePart(playerObject.gameObject))
                {
                    return;
                }
            }
        }

        /// <summary>Public entry point that selects the gameplay or diagnostic transport.</summary>
        public void RequestAttachUpgradeRequest(int cartIndex, int side, int upgradeId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestAttachUpgradeQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    UpgradeStock.QaRevision,
                    ++qaUpgradeSequence,
                    cartIndex,
                    side,
                    upgradeId,
                    rpcParams);
                return;
            }

            RequestAttachUpgradeRpc(cartIndex, side, upgradeId, rpcParams);
        }

        /// <summary>Normal gameplay request RPC.</summary>
        [Rpc(SendTo.Server)]
        public void RequestAttachUpgradeRpc(int cartIndex, int side, int upgradeId, RpcParams rpcParams = default)
        {
            // This drops plain attach requests during test sessions, as with the other request
            // types.
            if (RuntimeLaunch.IsQa)
            {
                return;
            }

            ApplyRequestAttachUpgrade(cartIndex, side, upgradeId, rpcParams);
        }
    }
}
