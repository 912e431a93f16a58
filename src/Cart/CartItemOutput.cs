using CallaDex.Items;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Cart
{
    [RequireComponent(typeof(TrainCart))]
    // Adapts a road production cart to the inventory it already owns.
    public class CartItemOutput : MonoBehaviour, ICartOutput
    {
        TrainCart cart;
        /// <summary>
        /// Cached lazily, so access before Awake and after a destroyed component both resolve
        /// again.
        /// </summary>
        TrainCart Cart => cart != null ? cart : cart = GetComponent<TrainCart>();

        // Emits only road tiles, and only when the output has room for a full recipe batch.
        public bool CanEmit => Cart != null && Cart.Inventory != null
            && Cart.Recipe != null
            && Cart.Recipe.OutputDefinition != null
            && Cart.Recipe.OutputDefinition.Category == ItemCategory.RoadTile
            && Cart.Recipe.OutputAmount > 0
            && Cart.Inventory.OutputRoom >= Cart.Recipe.OutputAmount;

        public bool TryEmit(TrainCart source)
        {
            // Only the network authority adds output, and only for the cart this component sits
            // on.
            return NetworkAuthority.IsAuthority && source != null && source == Cart
                && CanEmit && source.Inventory.TryAddOutput(source.Recipe.OutputAmount);
        }
    }
}
