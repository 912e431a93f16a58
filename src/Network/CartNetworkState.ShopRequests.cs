/*
 * Carries a client's cart-shop actions (take a carried cart, append to the train, equip, unequip,
 * buy a horse, buy a cart, buy an upgrade) to the server. Each action has a locally called Request
 * method that, based on RuntimeLaunch.IsQa, sends either a plain server RPC or a QA server RPC
 * whose first argument is the epoch from QaGameplayGate.Epoch. Each RPC does nothing when received
 * in the other mode. Both paths end in a private Apply method that first looks up the sender's
 * player object, then hands the work to PlayerCartCarry, CartTrainAppendSocket or the
 * GameManager's CartRoster. Only the append action reports a result back, and only to the
 * requesting client.
 */
using Unity.Netcode;
using UnityEngine;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.QA.Runtime;
using CallaDex.UI;

namespace CallaDex.Network
{
    public sealed partial class CartNetworkState : NetworkBehaviour, ICartNetworkState
    {
		[Rpc(SendTo.Server)]
		public void RequestTakeCarriedCartRpc(
			ulong carrierObjectId,
			byte expectedKind,
			RpcParams rpcParams = default)
		{
			// In QA mode this plain RPC is dropped on arrival, so the epoch-carrying variant is
			// the only way in.
			if (!RuntimeLaunch.IsQa)
				ApplyRequestTakeCarriedCart(
					carrierObjectId, expectedKind, rpcParams);
		}

		[Rpc(SendTo.Server)]
		private void RequestTakeCarriedCartQaRpc(
			ulong qaEpoch,
			ulong carrierObjectId,
			byte expectedKind,
			RpcParams rpcParams = default)
		{
			// The request goes no further unless QaGameplayGate.Accept approves the epoch; the
			// last argument is true when the sender is the server's own local client.
			if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestTakeCarriedCart(
				carrierObjectId, expectedKind, rpcParams);
		}

		private void ApplyRequestTakeCarriedCart(
			ulong carrierObjectId,
			byte expectedKind,
			RpcParams rpcParams = default)
		{
            // The acting player comes from the RPC's receive parameters, not from an argument, so
            // a client can only act as its own player object.
            NetworkObject sender =
                NetworkManager.SpawnManager.GetPlayerNetworkObject(
                    rpcParams.Receive.SenderClientId);
            // A sender with no player object, or a carrier id that is not currently spawned, ends
            // the request silently with no feedback.
            if (sender == null
                || !NetworkManager.SpawnManager.SpawnedObjects.TryGetValue(
					carrierObjectId, out NetworkObject carrierObject))
				return;
            // A carrier without PlayerCartCarry is ignored; otherwise the byte is cast to CartKind
            // and the transfer is attempted with the sender as the receiver.
            PlayerCartCarry carry = carrierObject.GetComponent<PlayerCartCarry>();
			if (carry != null)
				carry.TryTransferTo(
                    sender.gameObject,
                    (CartKind)expectedKind);
		}

        /// <summary>
        /// This method has no Rpc attribute, so it runs where it is called and only chooses which
        /// server RPC to send.
        /// </summary>
        public void RequestAppendCartRequest(RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
                RequestAppendCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), rpcParams);
            else
                RequestAppendCartRpc(rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestAppendCartRpc(RpcParams rpcParams = default)
        {
            if (!RuntimeLaunch.IsQa)
                ApplyRequestAppendCart(rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestAppendCartQaRpc(
			ulong qaEpoch,
			RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestAppendCart(rpcParams);
		}

        private void ApplyRequestAppendCart(RpcParams rpcParams = default)
		{
            NetworkObject sender =
                NetworkManager.SpawnManager.GetPlayerNetworkObject(
                    rpcParams.Receive.SenderClientId);
			if (sender == null)
				return;
            // Every socket in the scene is searched on each request, in no set order. The first
            // socket whose TryAttach accepts the sender ends the loop, so at most one attaches.
            // For example, with three sockets where the second accepts, the third is never tried.
            foreach (CartTrainAppendSocket socket in Object.FindObjectsByType<CartTrainAppendSocket>(FindObjectsSortMode.None))
			{
                if (socket.TryAttach(sender.gameObject))
                {
                    // Success is sent only to the requester; the second flag is false because an
                    // append is not an upgrade.
                    PurchaseFeedbackRpc(
						true,
						false,
						RpcTarget.Single(rpcParams.Receive.SenderClientId,
							RpcTargetUse.Temp));
					return;
				}
			}
			// Reached when no socket accepted the sender, including when the scene has no sockets.
			PurchaseFeedbackRpc(
				false,
				false,
				RpcTarget.Single(rpcParams.Receive.SenderClientId,
					RpcTargetUse.Temp));
		}

		/// <summary>
		/// Runs on the client named in rpcParams. The body only passes the two flags on to
		/// MaintenancePurchaseNotice.Report.
		/// </summary>
		[Rpc(SendTo.SpecifiedInParams)]
		private void PurchaseFeedbackRpc(
			bool success,
			bool upgrade,
			RpcParams rpcParams = default)
		{
			MaintenancePurchaseNotice.Report(success, upgrade);
		}

		// QA cart requests pass the epoch as the first argument.

		public void RequestUnequipCartRequest(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (RuntimeLaunch.IsQa)
                RequestUnequipCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), kind, rpcParams);
            else
                RequestUnequipCartRpc(kind, rpcParams);
        }

		[Rpc(SendTo.Server)]
		public void RequestUnequipCartRpc(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!RuntimeLaunch.IsQa)
				ApplyRequestUnequipCart(kind, rpcParams);
		}

		[Rpc(SendTo.Server)]
		private void RequestUnequipCartQaRpc(
			ulong qaEpoch,
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestUnequipCart(kind, rpcParams);
		}

        private void ApplyRequestUnequipCart(byte kind, RpcParams rpcParams = default)
        {
            // Only the presence of a player object is checked here. The roster comes from
            // GameManager.Instance, so any connected player's request changes the same roster.
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId) == null)
                return;
            // If the GameManager instance or its roster is missing, the null-conditional chain
            // makes this a no-op.
            GameManager.Instance?.CartRoster?.TryUnequip((CartKind)kind);
        }

		public void RequestEquipCartRequest(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (RuntimeLaunch.IsQa)
                RequestEquipCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), kind, rpcParams);
            else
                RequestEquipCartRpc(kind, rpcParams);
        }

		[Rpc(SendTo.Server)]
		public void RequestEquipCartRpc(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!RuntimeLaunch.IsQa)
				ApplyRequestEquipCart(kind, rpcParams);
		}

		[Rpc(SendTo.Server)]
		private void RequestEquipCartQaRpc(
			ulong qaEpoch,
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestEquipCart(kind, rpcParams);
		}

        private void ApplyRequestEquipCart(byte kind, RpcParams rpcParams = default)
        {
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId) == null)
                return;
            // Same shape as unequip: the byte becomes a CartKind, and a missing manager or roster
            // means nothing happens.
            GameManager.Instance?.CartRoster?.TryEquip((CartKind)kind);
        }
        
        public void RequestBuyHorseRequest(
			RpcParams rpcParams = default)
		{
            if (RuntimeLaunch.IsQa)
                RequestBuyHorseQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), rpcParams);
            else
                RequestBuyHorseRpc(rpcParams);
        }

		[Rpc(SendTo.Server)]
		public void RequestBuyHorseRpc(RpcParams rpcParams = default)
		{
            if (!RuntimeLaunch.IsQa)
				ApplyRequestBuyHorse(rpcParams);
		}

		[Rpc(SendTo.Server)]
		private void RequestBuyHorseQaRpc(
			ulong qaEpoch,
			RpcParams rpcParams = default)
		{
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestBuyHorse(rpcParams);
		}

        private void ApplyRequestBuyHorse(RpcParams rpcParams = default)
        {
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId) == null)
                return;
			// The points offered come from the manager's UpgradePoints, not from anything the
			// client sent.
			GameManager manager = GameManager.Instance;
			if (manager?.CartRoster != null)
			{
				if (!manager.CartRoster.UpgradeStock.Initialized)
					manager.CartRoster.TryBuyHorse(manager.UpgradePoints);
            }
        }

		public void RequestBuyCartRequest(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (RuntimeLaunch.IsQa)
                RequestBuyCartQaRpc(
                    QaGameplayGate.Epoch(NetworkManager), kind, rpcParams);
            else
                RequestBuyCartRpc(kind, rpcParams);
        }

		[Rpc(SendTo.Server)]
		public void RequestBuyCartRpc(
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!RuntimeLaunch.IsQa)
				ApplyRequestBuyCart(kind, rpcParams);
		}

		[Rpc(SendTo.Server)]
		private void RequestBuyCartQaRpc(
			ulong qaEpoch,
			byte kind,
			RpcParams rpcParams = default)
		{
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
				return;
			ApplyRequestBuyCart(kind, rpcParams);
		}

		private void ApplyRequestBuyCart(byte kind, RpcParams rpcParams = default)
		{
            if (NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId) == null)
                return;
			// As with the horse purchase, the manager's points pay for the cart, and the kind is
			// cast from the byte the client sent.
			GameManager manager = GameManager.Instance;
			if (manager?.CartRoster != null)
			{
				if (!manager.CartRoster.PurchaseStock.Initialized)
					manager.CartRoster.TryPurchase(
						(CartKind)kind,
						manager.UpgradePoints);
            }
        }

        public void RequestBuyCartUpgradeRequest(
			byte kind,
			RpcParams rpcParams = default)
		{
			// In QA mode the request also carries UpgradeStock.QaRevision and a sequence number.
			// The sequence is pre-incremented from qaUpgradeSequence, so each call sends a value
			// one higher than the call before.
			if (RuntimeLaunch.IsQa)
				RequestBuyCartUpgradeQaRpc(
					QaGameplayGate.Epoch(NetworkManager),
					UpgradeStock.QaRevision,
					++qaUpgradeSequence,
					kind,
					rpcParams);
			else
				RequestBuyCartUpgradeRpc(kind, rpcParams);
		}
    }
}
