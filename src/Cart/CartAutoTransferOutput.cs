using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// Connects a finished floor artifact to the next cart in the native train.
    /// It deliberately owns no recipe and does not touch carrier ownership; the
    /// only change is that the downstream cart owns this artifact's next input.
    /// </summary>
    [RequireComponent(typeof(TrainCart))]
    public class CartAutoTransferOutput : MonoBehaviour, ICartOutput
    {
        [Tooltip("산출물을 받을 뒤 수레.")]
        [SerializeField] private TrainCart downstreamCart;

        private TrainCart cart;

        private TrainCart Cart => cart != null ? cart : cart = GetComponent<TrainCart>();

        public void SetDownstream(TrainCart cart) => downstreamCart = cart;

        public bool CanEmit
        {
            get
            {
                var source = Cart;
                // A recipe with its own output definition is routed elsewhere, so this output
                // stands aside.
                if (source == null || source.Recipe == null
                    // Explicit n:n routing is the other valid production target.
                    || source.Recipe.OutputDefinition != null
                    || downstreamCart == null || downstreamCart == source
                    || downstreamCart.Recipe == null || downstreamCart.Inventory == null)
                    return false;

                var output = source.Recipe.OutputAmount;
                var downstream = downstreamCart.Inventory;
                var consumption = downstreamCart.Recipe.UpstreamInputAmount;
                // Emission waits until the downstream's stored input drops below one full
                // consumption and the output fits its spare input room.
                if (output <= 0 || consumption <= 0
                    || downstream.StoredUpstream >= consumption
                    || output > downstream.UpstreamCapacity - downstream.StoredUpstream)
                    return false;

                // Transfer the whole run-up burst only if its complete finished
                // outputs fit downstream. Otherwise the source keeps the burst.
                var futureInputs = ((long)downstream.StoredUpstream + output + consumption - 1)
                    / consumption;
                return downstreamCart.Recipe.OutputAmount > 0
                    && futureInputs * downstreamCart.Recipe.OutputAmount
                        <= downstream.OutputRoom;
            }
        }

        public bool TryEmit(TrainCart source)
        {
            // Only the authority moves goods, and only for the cart this component sits on.
            if (!Network.NetworkAuthority.IsAuthority || source == null || source != Cart)
                return false;
            // CanEmit is checked again so a call that skips it still cannot overfill downstream.
            return CanEmit && downstreamCart.ReceiveUpstream(source.Recipe.OutputAmount);
        }
    }
}
