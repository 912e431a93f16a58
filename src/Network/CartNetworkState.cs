/*
 * Carries cart actions between clients and the server: each client-side Request method sends
 * either a plain server RPC or, in QA launches, a gated QA RPC carrying an epoch, and both routes
 * end in a shared Apply method that runs on the server. Apply methods find the sender's player
 * object from the RPC receive params and act on scene objects or the game's cart roster. Expansion
 * and formation outcomes are cached per (client, requestId) and sent back only to the sender,
 * where they raise OnExpansionResult or OnFormationResult. Functional cart state is published by
 * the server into a networked list.
 */
using CallaDex.Player;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.QA.Runtime;
using CallaDex.UI;
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    [RequireComponent(typeof(NetworkObject))]
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        /// <summary>
        /// Static, so every CartNetworkState in the process draws request ids from the same
        /// counter.
        /// </summary>
        static uint nextExpansionRequest;
        /// <summary>
        /// Holds at most one entry per cart kind while it is written only through
        /// PublishFunctionalCart, which replaces an entry of the same Kind instead of adding a
        /// second.
        /// </summary>
        NetworkList<FunctionalCartState> functionalCarts;
        /// <summary>
        /// Increments on each expansion request this instance sends in QA mode and travels with the
        /// request for the server's QA acceptance check.
        /// </summary>
        ulong qaUpgradeSequence;

        NetworkList<CartStateEntry> carts;
        NetworkList<UpgradeEntry> upgrades;
        NetworkList<byte> roster;
        NetworkList<OwnedCartEntry> ownedCarts;
        NetworkList<FixedString64Bytes> ownedCosmetics;
        List<TrainCart> orderedCarts;
        bool resettingCartList;

        /// <summary>
        /// Raised on the requesting client when FormationResultRpc arrives, with the request id and
        /// the server's outcome.
        /// </summary>
        public event Action<uint, bool> OnFormationResult;

        public static uint NextExpansionRequest()
        {
            // Returns 1 on the first call; unchecked lets the counter wrap past uint.MaxValue back
            // to 0 instead of throwing.
            return unchecked(++nextExpansionRequest);
        }

        /// <summary>
        /// Raised on the requesting client when ExpansionResultRpc arrives, for both purchases and
        /// cancels.
        /// </summary>
        public event Action<uint, bool> OnExpansionResult;

        public void RequestExpansionRequest(uint requestId, uint visit, int expectedStage, bool cancel, RpcParams rpcParams = default)
        {
            // In QA launches the epoch, stock revision and a fresh sequence number are read on the
            // sending side, so the server can judge whether the request belongs to the current QA
            // state.
            if (RuntimeLaunch.IsQa)
            {
                ulong epoch = QaGameplayGate.Epoch(NetworkManager);
                uint revision = UpgradeStock.QaRevision;
                ulong request = ++qaUpgradeSequence;
                RequestExpansionQaRpc(
                    epoch, revision, request, requestId, visit, expectedStage, cancel, rpcParams);
                return;
            }
            RequestExpansionRpc(requestId, visit, expectedStage, cancel, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestExpansionRpc(uint requestId, uint visit, int expectedStage, bool cancel, RpcParams rpcParams = default)
        {
            // The plain RPC does nothing in QA launches, so there only the gated QA route can
            // reach ApplyRequestExpansion.
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestExpansion(requestId, visit, expectedStage, cancel, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestExpansionQaRpc(ulong qaEpoch, uint qaRevision, ulong qaRequest,
            uint requestId, uint visit, int expectedStage, bool cancel,
            RpcParams rpcParams = default)
        {
            // The sender id comes from the receive params rather than from an argument, so a
            // client cannot name another client here.
            if (!AcceptQaUpgradeRequest(
                qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId))
                return;
            ApplyRequestExpansion(requestId, visit, expectedStage, cancel, rpcParams);
        }

        void ApplyRequestExpansion(uint requestId, uint visit, int expectedStage,
            bool cancel, RpcParams rpcParams = default)
        {
            // Keying on (sender, requestId) makes a repeated request return its stored outcome
            // instead of buying or cancelling a second time.
            ulong client = rpcParams.Receive.SenderClientId;
            var key = (client, requestId);
            if (!expansionResults.TryGetValue(key, out var success))
            {
                var player = NetworkManager.SpawnManager.GetPlayerNetworkObject(client);
                var game = GameManager.Instance;
                success = false;
                // success stays false unless the id is nonzero, the sender has a player object, a
                // roster exists and the request's visit equals the stock's current Visit; a
                // request from an earlier visit therefore fails.
                if (requestId != 0 && player != null &&
                    game?.CartRoster != null &&
                    game.CartRoster.UpgradeStock.Visit == visit)
                {
                    if (cancel)
                        success = game.CartRoster.TryCancelExpansion(
                            expectedStage, game.UpgradePoints);
                    else
                    {
                        // Every purchase stand in the scene is tried in turn with the sender's
                        // player object.
                        var stands = UnityEngine.Object.FindObjectsByType<CartPurchaseStand>(
                            FindObjectsSortMode.None);
                        for (int i = 0; i < stands.Length; i++)
                            if (stands[i].TryBuyExpansion(player.gameObject, expectedStage))
                            {
                                // The loop stops at the first stand that accepts, so at most one
                                // stand completes the purchase per request.
                                success = true;
                                break;
                            }
                    }
                }
                // The outcome is stored whether it succeeded or failed, so a retry of a failed id
                // also gets false without re-running.
                expansionResults[key] = success;
                expansionOrder.Enqueue(key);
                // The queue keeps insertion order, so once it holds 257 keys the oldest is removed
                // from both the queue and the result map, keeping at most 256 remembered outcomes;
                // an evicted id is evaluated again if it arrives later.
                if (expansionOrder.Count > 256)
                    expansionResults.Remove(expansionOrder.Dequeue());
            }
            // The reply goes out for both new and cached outcomes, addressed only to the sender.
            ExpansionResultRpc(requestId, success, cancel,
                RpcTarget.Single(client, RpcTargetUse.Temp));
        }

        [Rpc(SendTo.SpecifiedInParams)]
        void ExpansionResultRpc(uint requestId, bool success, bool cancel,
            RpcParams rpcParams = default)
        {
            OnExpansionResult?.Invoke(requestId, success);
            // Cancel replies skip the purchase notice; only purchase attempts report through
            // MaintenancePurchaseNotice.
            if (!cancel) MaintenancePurchaseNotice.ReportExpansion(success);
        }

        public void RequestFormationRequest(uint requestId, byte kind,
            ulong instanceId, int action, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestFormationQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    requestId, kind, instanceId, action, rpcParams);
                return;
            }
            RequestFormationRpc(requestId, kind, instanceId, action, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestFormationRpc(uint requestId, byte kind, ulong instanceId,
            int action, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestFormation(requestId, kind, instanceId, action, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestFormationQaRpc(ulong qaEpoch, uint requestId, byte kind,
            ulong instanceId, int action, RpcParams rpcParams = default)
        {
            // The QA gate receives the client's epoch and whether the sender is the server's own
            // local client.
            if (!QaGameplayGate.Accept(
                NetworkManager,
                qaEpoch,
                rpcParams.Receive.SenderClientId ==
                NetworkManager.LocalClientId))
                return;
            ApplyRequestFormation(requestId, kind, instanceId, action, rpcParams);
        }

        void ApplyRequestFormation(uint requestId, byte kind, ulong instanceId,
            int action, RpcParams rpcParams = default)
        {
            ulong client = rpcParams.Receive.SenderClientId;
            var key = (client, requestId);
            if (!formationResults.TryGetValue(key, out bool success))
            {
                var game = GameManager.Instance;
                // The && chain short-circuits, so TryFormationAction runs only after the id,
                // player object, game and roster checks pass; the raw byte is cast to CartKind
                // without range checking.
                success = requestId != 0 &&
                    NetworkManager.SpawnManager.GetPlayerNetworkObject(client) != null &&
                    game != null && game.CartRoster != null &&
                    game.CartRoster.TryFormationAction(
                        (CartKind)kind, instanceId, action, game.UpgradePoints);
                formationResults[key] = success;
                formationOrder.Enqueue(key);
                // Same 256-entry bound as expansion outcomes: the oldest key leaves the map once a
                // 257th is queued.
                if (formationOrder.Count > 256)
                    formationResults.Remove(formationOrder.Dequeue());
            }
            FormationResultRpc(requestId, success,
                RpcTarget.Single(client, RpcTargetUse.Temp));
        }

        [Rpc(SendTo.SpecifiedInParams)]
        void FormationResultRpc(uint requestId, bool success,
            RpcParams rpcParams = default)
        {
            OnFormationResult?.Invoke(requestId, success);
        }

        public bool TryReadFunctionalCart(CartKind kind, out FunctionalCartState state)
        {
            // A linear scan that also handles a null list by returning false without reading it.
            for (int i = 0; functionalCarts != null && i < functionalCarts.Count; i++)
                if (functionalCarts[i].Kind == (byte)kind)
                    {
                        state = functionalCarts[i];
                        return true;
                    }
            // On a miss the out value carries only the requested Kind, with every other field at
            // its default.
            state = new FunctionalCartState { Kind = (byte)kind };
            return false;
        }

        public void PublishFunctionalCart(FunctionalCartState state)
        {
            // Only the server writes the list, and only while the object is spawned; other calls
            // return without effect.
            if (!IsServer || !IsSpawned) return;
            for (int i = 0; i < functionalCarts.Count; i++)
                if (functionalCarts[i].Kind == state.Kind)
                    {
                        functionalCarts[i] = state;
                        return;
                    }
            // A kind not yet present is appended, so each kind gets its own entry.
            functionalCarts.Add(state);
        }

        public void RequestFunctionalCartRequest(byte kind, bool output,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestFunctionalCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), kind, output, rpcParams);
                return;
            }
            RequestFunctionalCartRpc(kind, output, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestFunctionalCartRpc(byte kind, bool output,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestFunctionalCart(kind, output, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestFunctionalCartQaRpc(ulong qaEpoch, byte kind, bool output,
            RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(
                NetworkManager,
                qaEpoch,
                rpcParams.Receive.SenderClientId ==
                NetworkManager.LocalClientId))
                return;
            ApplyRequestFunctionalCart(kind, output, rpcParams);
        }

        void ApplyRequestFunctionalCart(byte kind, bool output,
            RpcParams rpcParams = default)
        {
            var cartKind = (CartKind)kind;
            // The train's own carts (Combine, Craft) are never used through this path, whatever the sender sends.
            if (cartKind == CartKind.Combine ||
                cartKind == CartKind.Craft) return;
            // Requests from a sender without a player object are dropped, and no reply is sent on
            // any failure in this path.
            var player = NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId);
            if (player == null) return;
            var carts = UnityEngine.Object.FindObjectsByType<FunctionalCart>(
                FindObjectsSortMode.None);
            for (int i = 0; i < carts.Length; i++)
            {
                var cart = carts[i];
                // The first cart of the requested kind within 3.5 units of the player is used;
                // carts further away or of other kinds are skipped.
                if ((byte)cart.Kind != kind ||
                    !FunctionalCart.CanReach(player.gameObject, cart.transform, 3.5f)) continue;
                cart.Use(player.gameObject, output);
                return;
            }
        }

        public void RequestBuyFunctionalCartRequest(byte kind,
            bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestBuyFunctionalCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), kind,
                    returnOnly, rpcParams);
                return;
            }
            RequestBuyFunctionalCartRpc(kind, returnOnly, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestBuyFunctionalCartRpc(byte kind,
            bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestBuyFunctionalCart(kind, returnOnly, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestBuyFunctionalCartQaRpc(ulong qaEpoch, byte kind,
            bool returnOnly = false, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(
                NetworkManager,
                qaEpoch,
                rpcParams.Receive.SenderClientId ==
                NetworkManager.LocalClientId))
                return;
            ApplyRequestBuyFunctionalCart(kind, returnOnly, rpcParams);
        }

        void ApplyRequestBuyFunctionalCart(byte kind,
            bool returnOnly = false, RpcParams rpcParams = default)
        {
            var player = NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId);
            if (player == null) return;
            // returnOnly puts back a cart only when the player is carrying a pending purchase of
            // the same kind that has a source stand; in every other case nothing happens.
            if (returnOnly)
            {
                var carry = player.GetComponent<PlayerCartCarry>();
                if (carry != null && carry.IsCarrying && carry.IsPendingPurchase &&
                    (byte)carry.Held == kind && carry.PurchaseSource != null)
                {
                    // The stand is held in a local before TryPutDown, so RefreshDisplay reaches
                    // the stand the cart came from even if putting the cart down changes the carry
                    // state.
                    var source = carry.PurchaseSource;
                    carry.TryPutDown(out _);
                    source.RefreshDisplay();
                }
                return;
            }
            var stands = UnityEngine.Object.FindObjectsByType<CartPurchaseStand>(
                FindObjectsSortMode.None);
            for (int i = 0; i < stands.Length; i++)
            {
                var stand = stands[i];
                // As with carts, only the first stand of the matching kind within 3.5 units hands
                // over its cart.
                if ((byte)stand.Kind != kind ||
                    !FunctionalCart.CanReach(player.gameObject, stand.transform, 3.5f)) continue;
                stand.PickUp(player.gameObject);
                return;
            }
        }

        public void RequestTakeCarriedCartRequest(ulong carrierObjectId,
            byte expectedKind, RpcParams rpcParams = default)
        {
            // Same routing as the other requests: the QA path adds the current epoch, the plain
            // path sends the carrier object id and expected kind directly.
            if (RuntimeLaunch.IsQa)
            {
                RequestTakeCarriedCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    carrierObjectId, expectedKind, rpcParams);
                return;
            }
            RequestTakeCarriedCartRpc(carrierObjectId, expectedKind, rpcParams);
        }
    }
}
