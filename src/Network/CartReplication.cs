/*
 * Picks the cart state the game should use. That is Dedicated while a dedicated session is active,
 * otherwise CartNetworkState.Instance, or null if there is none.
 */
namespace CallaDex.Network
{
    public static class CartReplication
    {
        public static ICartNetworkState Dedicated { get; set; }

        public static ICartNetworkState Current
        {
            get
            {
                if (Dedicated is not null && NetworkAuthority.Dedicated?.IsSessionActive == true)
                    return Dedicated;
                var instance = CartNetworkState.Instance;
                if (instance == null)
                    return null;
                return instance;
            }
        }
    }
}
