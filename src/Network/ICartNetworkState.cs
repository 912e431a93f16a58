/*
 * Network view of carts and upgrades: carts are addressed by an index from IndexOf, cart and
 * upgrade state is published and read back with replication events, and deposits, output taking
 * and upgrade purchases are void Request calls taking a cart index or upgrade id.
 */
using System;
using CallaDex.Cart;
using CallaDex.Core;

namespace CallaDex.Network
{
    public interface ICartNetworkState
    {
        event Action<CartStateEntry> OnCartStateReplicated;

        double ServerNow { get; }

        int IndexOf(TrainCart cart);

        bool TryGetCartState(TrainCart cart, out CartStateEntry entry);

        void PublishCart(TrainCart cart);

        void RequestDeposit(int cartIndex, ResourceType type, int amount);

        void RequestTakeOutput(int cartIndex);

        int UpgradePoints { get; }

        int UpgradeCount { get; }

        UpgradeEntry GetUpgrade(int index);

        event Action OnUpgradesReplicated;

        event Action<int> OnUpgradePointsReplicated;

        void PublishUpgradePoints(int points);

        void PublishUpgrade(int upgradeId, int level);

        void RequestPurchaseUpgrade(int upgradeId);
    }
}
