/*
 * Decides whether held resources can be delivered and how many. It checks either against a
 * specific receiver or, when there is no receiver, against a fixed accepted type and required
 * amount.
 */
using CallaDex.Cart;
using CallaDex.Core;

namespace CallaDex.Resource
{
    /// <summary>Presentation-free rules shared by resource delivery.</summary>
    public static class DeliveryRules
    {
        /// <summary>
        /// Returns the first blocking reason with amount 0, or None with the amount to move. With a
        /// receiver, the amount is what it reports acceptable, capped by what is held: holding 5
        /// with 3 acceptable gives 3, and 0 acceptable gives Full. Without a receiver, at least 1
        /// is requested, so holding 5 with requiredAmount 0 gives 1.
        /// </summary>
        public static DeliveryBlockReason Evaluate(ResourceType? heldType,
            int heldAmount, IResourceReceiver receiver, bool acceptsAnyType,
            ResourceType acceptedType, int requiredAmount, out int amount)
        {
            amount = 0;
            if (!heldType.HasValue || heldAmount <= 0)
                return DeliveryBlockReason.EmptyHands;
            var type = heldType.Value;
            if (receiver != null)
            {
                if (!Accepts(receiver, type))
                    return DeliveryBlockReason.WrongType;
                amount = System.Math.Min(heldAmount,
                    System.Math.Max(0,
                        receiver.GetAcceptableAmount(type, heldAmount)));
                return amount > 0
                    ? DeliveryBlockReason.None
                    : DeliveryBlockReason.Full;
            }
            if (!acceptsAnyType && type != acceptedType)
                return DeliveryBlockReason.WrongType;
            amount = System.Math.Min(heldAmount,
                System.Math.Max(1, requiredAmount));
            return DeliveryBlockReason.None;
        }

        public static bool Accepts(IResourceReceiver receiver, ResourceType type)
        {
            // Train carts accept a type only while their inventory still requires some of it;
            // other receivers are probed with a single unit.
            return receiver is TrainCart cart
                ? cart.Inventory != null && cart.Inventory.GetRequired(type) > 0
                : receiver != null &&
                    receiver.GetAcceptableAmount(type, 1) > 0;
        }
    }
}
