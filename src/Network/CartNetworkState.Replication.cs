/*
 * Keeps the server's cart data mirrored to clients and turns client-side changes back into events.
 * On the server, the Publish methods copy cart inventories, upgrade levels, upgrade points, the
 * cart roster, owned carts and horse counts into network lists and variables, mostly writing only
 * entries that differ. Clients pull the mirrored data back through the TryRead methods, which
 * return false when the caller's copy already matches. The change handlers raise the matching
 * replication events. A server RPC attaches a carried upgrade part to one side of a cart once the
 * request passes AcceptQaUpgradeRequest.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
        private readonly Dictionary<(ulong Epoch, uint Request), bool> formationResults =
            new Dictionary<(ulong Epoch, uint Request), bool>();
        private readonly Queue<(ulong Client, uint Request)> formationOrder = new Queue<(ulong, uint)>();
        private readonly Dictionary<(ulong Epoch, uint Request), bool> expansionResults =
            new Dictionary<(ulong Epoch, uint Request), bool>();
        private readonly Queue<(ulong Client, uint Request)> expansionOrder = new Queue<(ulong, uint)>();
        private readonly Dictionary<ulong, ulong> qaUpgradeHighest = new Dictionary<ulong, ulong>();
        private readonly NetworkVariable<CartUpgradeStock> upgradeStock = new NetworkVariable<CartUpgradeStock>();
        private readonly NetworkVariable<CartPurchaseStock> purchaseStock = new NetworkVariable<CartPurchaseStock>();
        private readonly NetworkVariable<byte> horseStage = new NetworkVariable<byte>();
        private readonly NetworkVariable<byte> horsePending = new NetworkVariable<byte>();
        private readonly NetworkVariable<int> upgradePoints = new NetworkVariable<int>();

        [Rpc(SendTo.Server)]
        private void RequestAttachUpgradeQaRpc(ulong qaEpoch, uint qaRevision, ulong qaRequest, int cartIndex, int side,
            int upgradeId, RpcParams rpcParams = default)
        {
            // The sender's client id is checked together with the epoch, revision and request
            // values; a rejected request does nothing at all.
            if (!AcceptQaUpgradeRequest(qaEpoch, qaRevision, qaRequest, rpcParams.Receive.SenderClientId))
            {
                return;
            }
            ApplyRequestAttachUpgrade(cartIndex, side, upgradeId, rpcParams);
        }
        
        /// <summary>
        /// Resolves the sender's player object and the target cart, then checks that the sender is
        /// carrying an upgrade part whose UpgradeId equals the requested one. For example, carrying
        /// id 3 while requesting 4 is silently ignored. The first socket on the requested side then
        /// gets the interaction.
        /// </summary>
        private void ApplyRequestAttachUpgrade(int cartIndex, int side, int upgradeId,
            RpcParams rpcParams = default)
        {
            NetworkObject sender = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            TrainCart cart = GetCart(cartIndex);
            // A client with no spawned player object or an out-of-range cart index ends the
            // request without any feedback.
            if (sender == null || cart == null) return;
            PlayerCartCarry carry = sender.GetComponent<PlayerCartCarry>();
            if (carry == null || !carry.IsUpgradePart || carry.UpgradeSource == null ||
                (int)carry.UpgradeSource.UpgradeId != upgradeId) return;
            foreach (CartUpgradeAttachSocket socket in cart.GetComponentsInChildren<CartUpgradeAttachSocket>())
            {
                if (socket.Side != side)
                    continue;
                // The socket's own Interact result decides success, so the RPC reports whatever
                // the socket did with the sender's object.
                bool attached = socket.Interact(sender.gameObject);
                // The feedback goes only to the requesting client, through a temporary
                // single-client target.
                PurchaseFeedbackRpc(attached, true,
                    RpcTarget.Single(rpcParams.Receive.SenderClientId, RpcTargetUse.Temp));
                // Returning here means only one socket per side is ever tried. If no socket has
                // the requested side, the loop ends without sending feedback.
                return;
            }
        }

        /// <summary>
        /// Server-only snapshot of one cart's inventory and processing state into the replicated
        /// cart list, keyed by cart index.
        /// </summary>
        public void PublishCart(TrainCart cart)
        {
            if (!IsServer || !IsSpawned || resettingCartList || cart == null)
            {
                return;
            }

            int index = IndexOf(cart);
            // CartStateEntry stores the index as a byte, so a cart at index 256 or above is not
            // published at all.
            if (index < 0 || index > byte.MaxValue || cart.Inventory == null)
            {
                return;
            }

            TrainCartInventory inventory = cart.Inventory;
            CartStateEntry state = new CartStateEntry
            {
                CartIndex = (byte)index,
                Stone = inventory.GetStored(ResourceType.Stone),
                Sand = inventory.GetStored(ResourceType.Sand),
                Wood = inventory.GetStored(ResourceType.Wood),
                Upstream = inventory.StoredUpstream,
                Output = inventory.StoredOutput,
                Processing = cart.Processor != null && cart.Processor.IsProcessing,
                ProcessStartedAt = cart.ProcessStartedAt,
                ProcessDuration = cart.EffectiveProcessDuration
            };
            // Linear search for the entry with the same CartIndex; list order is by first publish,
            // not by index.
            for (int i = 0; i < carts.Count; i++)
            {
                if (carts[i].CartIndex != state.CartIndex)
                {
                    continue;
                }

                // The entry is written only when some field changed, so republishing an unchanged
                // cart causes no list write.
                if (!carts[i].Equals(state))
                {
                    carts[i] = state;
                }
                return;
            }

            // Reached only when no entry for this index exists yet.
            carts.Add(state);
        }

        public void PublishUpgradePoints(int points)
        {
            if (!IsServer || !IsSpawned)
            {
                return;
            }

            upgradePoints.Value = points;
        }

        public void PublishUpgrade(int upgradeId, int level)
        {
            if (!IsServer || !IsSpawned)
            {
                return;
            }

            // Unlike PublishCart, this overwrites the matching entry even when the level is
            // unchanged.
            UpgradeEntry state = new UpgradeEntry { UpgradeId = upgradeId, Level = level };
            for (int i = 0; i < upgrades.Count; i++)
            {
                if (upgrades[i].UpgradeId != upgradeId)
                {
                    continue;
                }
                upgrades[i] = state;
                return;
            }

            upgrades.Add(state);
        }

        /// <summary>
        /// Writes the horse counts first, then reconciles the owned-cart list and the roster in
        /// place. It overwrites differing entries in the shared prefix, appends the extra ones and
        /// trims the tail.
        /// </summary>
        public void PublishRoster(IReadOnlyList<CartKind> kinds, IReadOnlyList<OwnedCart> owned, int stage, int pending)
        {
            if (!IsServer || !IsSpawned)
            {
                return;
            }
            // Int-to-byte casts keep only the low eight bits, so stage and pending must stay
            // within 0–255.
            horseStage.Value = (byte)stage;
            horsePending.Value = (byte)pending;
            // A null owned list leaves the replicated owned carts untouched, while a null kinds
            // list clears the roster below.
            if (owned != null)
            {
                int total = Mathf.Min(ownedCarts.Count, owned.Count);
                for (int i = 0; i < total; i++)
                {
                    OwnedCartEntry next = new OwnedCartEntry
                    {
                        Kind = (byte)owned[i].Kind, InstanceId = owned[i].InstanceId, Equipped = owned[i].Equipped,
                        PurchaseOrder = owned[i].PurchaseOrder, Upgraded = owned[i].Upgraded,
                        UpgradePending = owned[i].UpgradePending, Pending = owned[i].Pending,
                    };
                    OwnedCartEntry current = ownedCarts[i];
                    if (!current.Equals(next))
                    {
                        ownedCarts[i] = next;
                    }
                }
                for (int i = ownedCarts.Count; i < owned.Count; i++)
                {
                    ownedCarts.Add(new OwnedCartEntry
                    {
                        Kind = (byte)owned[i].Kind, InstanceId = owned[i].InstanceId, Equipped = owned[i].Equipped,
                        PurchaseOrder = owned[i].PurchaseOrder, Upgraded = owned[i].Upgraded,
                        UpgradePending = owned[i].UpgradePending, Pending = owned[i].Pending,
                    });
                }
                // Removal runs from the end so earlier indexes stay valid. For example, 5
                // replicated entries and 3 owned carts remove index 4, then index 3.
                for (int i = ownedCarts.Count - 1; i >= owned.Count; i--)
                {
                    ownedCarts.RemoveAt(i);
                }
            }
            if (kinds == null)
            {
                roster.Clear();
                return;
            }
            // An identical roster returns early without writing anything.
            if (RosterMatches(kinds))
            {
                return;
            }
            int count = Mathf.Min(roster.Count, kinds.Count);
            for (int i = 0; i < count; i++)
            {
                byte next = (byte)kinds[i];
                if (roster[i] != next)
                {
                    roster[i] = next;
                }
            }
            for (int i = roster.Count; i < kinds.Count; i++)
            {
                roster.Add((byte)kinds[i]);
            }
            for (int i = roster.Count - 1; i >= kinds.Count; i--)
            {
                roster.RemoveAt(i);
            }
        }

        /// <summary>
        /// Compares by length, then element by element on the byte value of each kind.
        /// </summary>
        private bool RosterMatches(IReadOnlyList<CartKind> kinds)
        {
            if (roster.Count != kinds.Count)
            {
                return false;
            }

            for (int i = 0; i < kinds.Count; i++)
            {
                if (roster[i] != (byte)kinds[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the caller's list differed and has been replaced with the
        /// replicated roster. A false result means either the list was unusable or it was already
        /// up to date.
        /// </summary>
        public bool TryReadRoster(List<CartKind> into)
        {
            if (into == null || roster == null)
            {
                return false;
            }

            if (RosterMatches(into))
            {
                return false;
            }

            into.Clear();
            for (int i = 0; i < roster.Count; i++)
            {
                into.Add((CartKind)roster[i]);
            }
            return true;
        }

        /// <summary>
        /// The out values are filled even before spawn. The return value only says whether they
        /// come from a spawned object.
        /// </summary>
        public bool TryReadHorses(out int stage, out int pending)
        {
            stage = horseStage.Value;
            pending = horsePending.Value;
            return IsSpawned;
        }

        /// <summary>
        /// Horse changes raise the roster event, the same as roster and owned-cart list changes, so
        /// one listener covers all three.
        /// </summary>
        private void HandleHorseChanged(byte previous, byte current)
        {
            OnRosterReplicated?.Invoke();
        }

        /// <summary>
        /// Compares every field of each owned cart against the replicated entry. The caller's list
        /// is rebuilt only on the first mismatch or a length difference, and true reports that it
        /// was rebuilt.
        /// </summary>
        public bool TryReadOwned(List<OwnedCart> into)
        {
            if (into == null || ownedCarts == null)
            {
                return false;
            }
            bool same = into.Count == ownedCarts.Count;
            for (int i = 0; same && i < into.Count; i++)
            {
                OwnedCart value = into[i];
                OwnedCartEntry entry = ownedCarts[i];
                same = (byte)value.Kind == entry.Kind && value.InstanceId == entry.InstanceId &&
                    value.Equipped == entry.Equipped && value.PurchaseOrder == entry.PurchaseOrder &&
                    value.Upgraded == entry.Upgraded && value.UpgradePending == entry.UpgradePending &&
                    value.Pending == entry.Pending;
            }
            if (same)
            {
                return false;
            }
            into.Clear();
            foreach (OwnedCartEntry entry in ownedCarts)
            {
                into.Add(new OwnedCart((CartKind)entry.Kind, entry.InstanceId, entry.Equipped, entry.PurchaseOrder,
                    entry.Upgraded, entry.UpgradePending, entry.Pending));
            }
            return true;
        }

        /// <summary>
        /// Server-only reset that empties the replicated cart list and the functional cart list. It
        /// then calls ResetContents on every FunctionalCart found in the scene, active objects only
        /// with FindObjectsByType's default, and drops the cached cart order.
        /// </summary>
        public void ClearCarts()
        {
            if (!IsServer || !IsSpawned)
            {
                return;
            }

            carts.Clear();
            functionalCarts.Clear();
            foreach (FunctionalCart cart in FindObjectsByType<FunctionalCart>(FindObjectsSortMode.None))
            {
                cart.ResetContents();
            }
            // Nulling the cached order forces it to be worked out again after the carts are
            // cleared.
            orderedCarts = null;
        }

        private void HandleCartChanged(NetworkListEvent<CartStateEntry> changeEvent)
        {
            // Only an added or rewritten entry carries a cart's state; a cleared list carries none.
            if (changeEvent.Type != NetworkListEvent<CartStateEntry>.EventType.Add &&
                changeEvent.Type != NetworkListEvent<CartStateEntry>.EventType.Value)
            {
                return;
            }
            OnCartStateReplicated?.Invoke(changeEvent.Value);
        }

        private void HandleUpgradeChanged(NetworkListEvent<UpgradeEntry> changeEvent)
        {
            // Any kind of upgrade list change, including removals and clears, raises the event
            // with no payload; listeners re-read the list.
            OnUpgradesReplicated?.Invoke();
        }

        private void HandleRosterChanged(NetworkListEvent<byte> changeEvent)
        {
            // The cached cart order is invalidated before the event fires, so listeners that read
            // the order see one based on the new roster.
            InvalidateCartOrder();
            OnRosterReplicated?.Invoke();
        }

        private void HandleOwnedChanged(NetworkListEvent<OwnedCartEntry> changeEvent)
        {
            OnRosterReplicated?.Invoke();
        }

        private void HandlePointsChanged(int previous, int current)
        {
            // Only the new point total is forwarded; the previous value is dropped.
            OnUpgradePointsReplicated?.Invoke(current);
        }

    }
}
