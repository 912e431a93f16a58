/*
 * Server-side handling of client requests to buy, attach and cancel cart upgrades, cancel cart
 * purchases and cancel the horse, together with the replicated stock, cosmetic-ownership and
 * cart-state data that clients read. Each request has a public entry that sends either a plain
 * server RPC or a QA variant carrying a gameplay epoch, and both RPCs feed one shared Apply
 * method. The plain RPC drops the call when RuntimeLaunch.IsQa is set, so in QA only the gated
 * path reaches the Apply step. Networked lists are built in Awake and hooked up in OnNetworkSpawn,
 * whose change handlers raise the replication events that other components listen to.
 */
using System;
using System.Linq;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Cosmetics;
using CallaDex.Player;
using CallaDex.QA.Runtime;

namespace CallaDex.Network
{
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        /// <summary>
        /// Assigned in OnNetworkSpawn.
        /// </summary>
        public static CartNetworkState Instance { get; private set; }

        [Rpc(SendTo.Server)]
        public void RequestBuyCartUpgradeRpc(byte kind, RpcParams rpcParams = default)
        {
            // Under QA the plain RPC is ignored.
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestBuyCartUpgrade(kind, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestBuyCartUpgradeQaRpc(
            ulong qaEpoch, uint qaRevision, ulong qaRequest, byte kind,
            RpcParams rpcParams = default)
        {
            // Rejects the call unless the epoch, the stock revision and the per-sender request
            // number all pass.
            if (!AcceptQaUpgradeRequest(qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId)) return;
            ApplyRequestBuyCartUpgrade(kind, rpcParams);
        }

        void ApplyRequestBuyCartUpgrade(byte kind, RpcParams rpcParams = default)
        {
            // Only clients that have a spawned player object may act.
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId) == null) return;
            var gm = CallaDex.Core.GameManager.Instance;
            if (gm?.CartRoster == null) return;
            // The purchase is attempted only while the roster's UpgradeStock reports not
            // Initialized; otherwise the call does nothing.
            if (!gm.CartRoster.UpgradeStock.Initialized)
                gm.CartRoster.TryBuyCartUpgrade((CallaDex.Cart.CartKind)kind, gm.UpgradePoints);
        }

        /// <summary>
        /// Picks the QA or plain server RPC from the launch mode; callers use this rather than the
        /// RPCs directly.
        /// </summary>
        public void RequestAttachOptionalUpgradeRequest(byte kind, int side, int key, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                // Pre-increment gives each request from this client a higher number than the last,
                // so the server can drop repeats. The current stock revision is sent so a request
                // built from stale stock data is refused.
                RequestAttachOptionalUpgradeQaRpc(
                    QaGameplayGate.Epoch(NetworkManager),
                    UpgradeStock.QaRevision,
                    ++qaUpgradeSequence,
                    kind,
                    side,
                    key,
                    rpcParams);
                return;
            }
            RequestAttachOptionalUpgradeRpc(kind, side, key, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestAttachOptionalUpgradeRpc(byte kind, int side, int key, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestAttachOptionalUpgrade(kind, side, key, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestAttachOptionalUpgradeQaRpc(
            ulong qaEpoch, uint qaRevision, ulong qaRequest, byte kind, int side, int key,
            RpcParams rpcParams = default)
        {
            if (!AcceptQaUpgradeRequest(qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId)) return;
            ApplyRequestAttachOptionalUpgrade(kind, side, key, rpcParams);
        }

        void ApplyRequestAttachOptionalUpgrade(byte kind, int side, int key, RpcParams rpcParams = default)
        {
            var player = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            if (player == null) return;
            var carry = player.GetComponent<CallaDex.Player.PlayerCartCarry>();
            if (carry == null || !carry.IsUpgradePart || carry.UpgradeSource == null ||
                (int)carry.UpgradeSource.UpgradeId != key) return;
            // Scans every attach socket for the first one with an optional cart of the requested
            // kind and side that accepts this player. Sockets that refuse installation are skipped
            // and the search goes on. If none qualify, no feedback is sent.
            foreach (var socket in UnityEngine.Object.FindObjectsByType<CartUpgradeAttachSocket>(UnityEngine.FindObjectsSortMode.None))
            {
                if (socket.OptionalCart == null || (byte)socket.Kind != kind || socket.Side != side) continue;
                if (!socket.CanInstall(player.gameObject)) continue;
                bool ok = socket.Interact(player.gameObject);
                // Feedback goes only to the requesting client and carries whether Interact
                // succeeded.
                PurchaseFeedbackRpc(ok, true, RpcTarget.Single(rpcParams.Receive.SenderClientId, RpcTargetUse.Temp));
                return;
            }
        }

        public void RequestCancelCartRequest(byte kind, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                // Cancel requests in QA carry only the epoch, with no revision or sequence number.
                RequestCancelCartQaRpc(QaGameplayGate.Epoch(NetworkManager), kind, rpcParams);
                return;
            }
            RequestCancelCartRpc(kind, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestCancelCartRpc(byte kind, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestCancelCart(kind, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestCancelCartQaRpc(ulong qaEpoch, byte kind, RpcParams rpcParams = default)
        {
            // The last argument tells the gate whether the sender is this machine's own client.
            if (!QaGameplayGate.Accept(
                    NetworkManager,
                    qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestCancelCart(kind, rpcParams);
        }

        void ApplyRequestCancelCart(byte kind, RpcParams rpcParams = default)
        {
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId) == null) return;
            var gm = CallaDex.Core.GameManager.Instance;
            // Null-conditional calls make this a no-op when there is no GameManager or roster.
            gm?.CartRoster?.TryCancelPurchase((CallaDex.Cart.CartKind)kind, gm.UpgradePoints);
        }

        public void RequestCancelCartUpgradeRequest(byte kind, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestCancelCartUpgradeQaRpc(QaGameplayGate.Epoch(NetworkManager), kind, rpcParams);
                return;
            }
            RequestCancelCartUpgradeRpc(kind, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestCancelCartUpgradeRpc(byte kind, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestCancelCartUpgrade(kind, rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestCancelCartUpgradeQaRpc(ulong qaEpoch, byte kind, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(
                    NetworkManager,
                    qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestCancelCartUpgrade(kind, rpcParams);
        }

        void ApplyRequestCancelCartUpgrade(byte kind, RpcParams rpcParams = default)
        {
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId) == null) return;
            var gm = CallaDex.Core.GameManager.Instance;
            gm?.CartRoster?.TryCancelCartUpgrade((CallaDex.Cart.CartKind)kind, gm.UpgradePoints);
        }

        public void RequestCancelHorseRequest(RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestCancelHorseQaRpc(QaGameplayGate.Epoch(NetworkManager), rpcParams);
                return;
            }
            RequestCancelHorseRpc(rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestCancelHorseRpc(RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestCancelHorse(rpcParams);
        }

        [Rpc(SendTo.Server)]
        void RequestCancelHorseQaRpc(ulong qaEpoch, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(
                    NetworkManager,
                    qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId)) return;
            ApplyRequestCancelHorse(rpcParams);
        }

        void ApplyRequestCancelHorse(RpcParams rpcParams = default)
        {
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId) == null) return;
            var gm = CallaDex.Core.GameManager.Instance;
            if (gm?.CartRoster == null) return;
            // As with buying, the horse is cancelled only while UpgradeStock is not Initialized.
            if (!gm.CartRoster.UpgradeStock.Initialized)
                gm.CartRoster.TryCancelHorse(gm.UpgradePoints);
        }

        bool AcceptQaUpgradeRequest(ulong epoch, uint revision, ulong request, ulong sender)
        {
            // The QA epoch, the stock revision the client read and a request number above the
            // highest one accepted from that sender must all hold.
            if (!QaGameplayGate.Accept(NetworkManager, epoch, sender == NetworkManager.LocalClientId)) return false;
            // A request made against a stock revision the server has since replaced is dropped.
            if (revision != UpgradeStock.QaRevision) return false;
            // Example: if the highest accepted number from a sender is 3, a request numbered 3 or
            // below is rejected, while 4 is accepted and becomes the new highest. A sender with no
            // entry yet is always accepted.
            if (qaUpgradeHighest.TryGetValue(sender, out ulong highest) && request <= highest) return false;
            qaUpgradeHighest[sender] = request;
            return true;
        }

        public CartUpgradeStock UpgradeStock
        {
            get { return upgradeStock.Value; }
        }

        public void PublishUpgradeStock(CartUpgradeStock stock)
        {
            // Only the server writes; on a client this call does nothing and the value arrives
            // through replication.
            if (IsServer) upgradeStock.Value = stock;
        }
    
        /// <summary>
        /// Both stock values raise the same roster event, so listeners refresh the whole roster
        /// view either way.
        /// </summary>
        void HandleUpgradeStockChanged(CartUpgradeStock previous, CartUpgradeStock current)
        {
            OnRosterReplicated?.Invoke();
        }

        public CartPurchaseStock PurchaseStock
        {
            get { return purchaseStock.Value; }
        }

        public void PublishPurchaseStock(CartPurchaseStock stock)
        {
            if (IsServer) purchaseStock.Value = stock;
        }

        void HandlePurchaseStockChanged(CartPurchaseStock previous, CartPurchaseStock current)
        {
            OnRosterReplicated?.Invoke();
        }

        // ── Server cosmetic-ownership API ────────────────────────
        public bool OwnsCosmetic(string id)
        {
            // Null or empty ids are never owned; the lookup compares against the id as a 64-byte
            // fixed string.
            return !string.IsNullOrEmpty(id) && ownedCosmetics != null &&
                   ownedCosmetics.Contains(new FixedString64Bytes(id));
        }

        public void GrantCosmetic(string id)
        {
            // Server-only, and an id already owned is not added again, so the list holds no
            // duplicates.
            if (!IsServer || OwnsCosmetic(id)) return;
            ownedCosmetics.Add(new FixedString64Bytes(id));
        }

        public void ResetCosmetics()
        {
            if (IsServer) ownedCosmetics.Clear();
        }

        /// <summary>
        /// The change details are ignored; every customizer is refreshed on any add, removal or
        /// clear.
        /// </summary>
        void HandleCosmeticsChanged(NetworkListEvent<FixedString64Bytes> change)
        {
            // Ownership just arrived/changed — re-apply effective parts to
            // every live customizer so equipped cosmetics materialize.
            foreach (var c in UnityEngine.Object.FindObjectsByType<PlayerCosmetics>(
                         UnityEngine.FindObjectsSortMode.None))
                c.NotifyTeamOwnershipChanged();
        }

        public event System.Action<CartStateEntry> OnCartStateReplicated;
        public event Action OnUpgradesReplicated;
        public event Action<int> OnUpgradePointsReplicated;
        public event Action OnRosterReplicated;

        public int UpgradePoints { get { return upgradePoints.Value; } }

        /// <summary>
        /// Falls back to the local simulation clock when no NetworkManager is present.
        /// </summary>
        public double ServerNow
        {
            get { return NetworkManager != null ? SimulationTime.Server(NetworkManager.ServerTime.Time) : SimulationTime.timeAsDouble; }
        }

        /// <summary>
        /// Converts the cart to its index and scans the replicated list for an entry with that
        /// CartIndex. It returns false with a default entry when the list is missing or nothing
        /// matches.
        /// </summary>
        public bool TryGetCartState(TrainCart cart, out CartStateEntry entry)
        {
            int idx = IndexOf(cart);
            if (carts != null)
                for (int i = 0; i < carts.Count; i++)
                    if (carts[i].CartIndex == idx) { entry = carts[i]; return true; }
            entry = default;
            return false;
        }

        public int UpgradeCount { get { return upgrades == null ? 0 : upgrades.Count; } }

        /// <summary>
        /// The index must lie within 0 to UpgradeCount − 1; only the list's own bounds check
        /// applies.
        /// </summary>
        public UpgradeEntry GetUpgrade(int index)
        {
            return upgrades[index];
        }

        /// <summary>
        /// The lists are created here so they exist before OnNetworkSpawn subscribes to their
        /// change events.
        /// </summary>
        private void Awake()
        {
            carts = new NetworkList<CartStateEntry>();
            upgrades = new NetworkList<UpgradeEntry>();
            roster = new NetworkList<byte>();
            ownedCarts = new NetworkList<OwnedCartEntry>();
            ownedCosmetics = new NetworkList<FixedString64Bytes>();
            functionalCarts = new NetworkList<CallaDex.Cart.FunctionalCartState>();
        }

        public override void OnNetworkSpawn()
        {
            // Set on every spawn, so the most recently spawned instance wins.
            Instance = this;
            carts.OnListChanged += HandleCartChanged;
            upgrades.OnListChanged += HandleUpgradeChanged;
            roster.OnListChanged += HandleRosterChanged;
            ownedCarts.OnListChanged += HandleOwnedChanged;
            purchaseStock.OnValueChanged += HandlePurchaseStockChanged;
            upgradeStock.OnValueChanged += HandleUpgradeStockChanged;
            // Stage and pending changes share one handler.
            horseStage.OnValueChanged += HandleHorseChanged;
            horsePending.OnValueChanged += HandleHorseChanged;
            ownedCosmetics.OnListChanged += HandleCosmeticsChanged;
            upgradePoints.OnValueChanged += HandlePointsChanged;

            // Raises the events once with the values held at spawn, so listeners do not have to
            // wait for a later change to see them. OnCartStateReplicated is not raised here.
            OnUpgradesReplicated?.Invoke();
            OnUpgradePointsReplicated?.Invoke(upgradePoints.Value);
            OnRosterReplicated?.Invoke();
        }
    }
}
