/*
 * Mirrors the server-owned cart and upgrade blocks on the client. Apply takes a versioned
 * CartsState or UpgradesState, and only a newer version replaces the matching lists wholesale and
 * raises events. The read methods answer from those lists, and a TrainCart is mapped to its index
 * in the scene order given by CartManager. The request methods wrap player actions in Envelope
 * messages handed to the send delegate, and the publish methods do nothing.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using FunctionalCartState = CallaDex.Cart.FunctionalCartState;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 서버의 CartsState·UpgradesState 를 비추는 수레 상태 덮개. 블록마다 버전을 따로 세고, 더 새
    /// 버전만 목록을 통째로 갈아 끼운다. 요청은 envelope 로 서버에 보낸다.
    /// </summary>
    public sealed class DedicatedCartState : ICartNetworkState
    {
        private readonly Func<double> serverNow;
        private readonly Action<Envelope> send;
        private readonly List<CartStateEntry> carts = new List<CartStateEntry>();
        private readonly List<FunctionalCartState> functionalCarts = new List<FunctionalCartState>();
        private readonly List<UpgradeEntry> upgrades = new List<UpgradeEntry>();
        /// <summary>
        /// Both counters start at 0, so a first block needs Version 1 or more. If cartsVersion is
        /// 5, a block at 5 is dropped and one at 6 is applied.
        /// </summary>
        private uint cartsVersion, upgradesVersion;

        public DedicatedCartState(Func<double> serverNow, Action<Envelope> send = null)
        {
            // serverNow is required. send may be null, in which case every request is silently
            // dropped by the null-conditional invoke.
            this.serverNow = serverNow ?? throw new ArgumentNullException(nameof(serverNow));
            this.send = send;
        }

        public event Action<CartStateEntry> OnCartStateReplicated;
        public event Action OnUpgradesReplicated;
        public event Action<int> OnUpgradePointsReplicated;

        public double ServerNow => serverNow();
        /// <summary>
        /// Counts accepted blocks of both kinds together. Reset sets it back to 0.
        /// </summary>
        public int Applied { get; private set; }
        public int UpgradePoints { get; private set; }
        public int UpgradeCount => upgrades.Count;

        public UpgradeEntry GetUpgrade(int index)
        {
            // The only bounds check is the list indexer's, so an index outside 0 to UpgradeCount -
            // 1 throws ArgumentOutOfRangeException.
            return upgrades[index];
        }

        public bool Apply(CartsState block)
        {
            // An equal version is rejected too, so a duplicate delivery raises no events.
            if (block == null || block.Version <= cartsVersion) return false;
            cartsVersion = block.Version;

            // The old entries are copied before clearing so the loop below can compare against
            // them. An entry that equals one in the copy raises nothing, and carts that
            // disappeared raise no event.
            var previous = new List<CartStateEntry>(carts);
            carts.Clear();
            foreach (CartState state in block.Carts) carts.Add(ToEntry(state));
            functionalCarts.Clear();
            // Functional carts are replaced along with the carts, but no event announces them.
            foreach (Proto.FunctionalCartState state in block.FunctionalCarts) functionalCarts.Add(ToFunctional(state));
            Applied++;

            // Only carts that are new or changed are announced, as a replicated list change would.
            foreach (CartStateEntry entry in carts)
            {
                if (!previous.Contains(entry)) OnCartStateReplicated?.Invoke(entry);
            }
            return true;
        }

        public bool Apply(UpgradesState block)
        {
            if (block == null || block.Version <= upgradesVersion) return false;
            upgradesVersion = block.Version;

            // Compared before the overwrite so the points event fires only on a real change.
            // OnUpgradesReplicated, by contrast, fires on every accepted block.
            bool pointsChanged = UpgradePoints != block.Points;
            UpgradePoints = block.Points;
            upgrades.Clear();
            foreach (UpgradeState state in block.Upgrades)
            {
                upgrades.Add(new UpgradeEntry { UpgradeId = state.UpgradeId, Level = state.Level });
            }
            Applied++;

            OnUpgradesReplicated?.Invoke();
            if (pointsChanged) OnUpgradePointsReplicated?.Invoke(UpgradePoints);
            return true;
        }

        public void Reset()
        {
            // Zeroing the versions lets the next blocks apply whatever version they carry above 0.
            // Reset itself raises no events.
            cartsVersion = 0;
            upgradesVersion = 0;
            carts.Clear();
            functionalCarts.Clear();
            upgrades.Clear();
            UpgradePoints = 0;
            Applied = 0;
        }

        public int IndexOf(TrainCart cart)
        {
            // Returns -1 for a null cart or one missing from the ordered scene list.
            if (cart == null) return -1;
            // The order is resolved from the scene on every call, the same order the server counts
            // its carts in.
            return CartManager.ResolveOrderedCarts().IndexOf(cart);
        }

        public bool TryGetCartState(TrainCart cart, out CartStateEntry entry)
        {
            // The first stored entry whose CartIndex equals the scene index wins. A cart that is
            // not in the scene order gets no entry.
            int index = IndexOf(cart);
            for (int i = 0; i < carts.Count; i++)
            {
                if (carts[i].CartIndex == index)
                {
                    entry = carts[i];
                    return true;
                }
            }
            entry = default;
            return false;
        }

        public bool TryReadFunctionalCart(CartKind kind, out FunctionalCartState state)
        {
            // The first entry of the kind wins. A miss still carries the requested kind.
            for (int i = 0; i < functionalCarts.Count; i++)
            {
                if (functionalCarts[i].Kind == (byte)kind)
                {
                    state = functionalCarts[i];
                    return true;
                }
            }
            state = new FunctionalCartState { Kind = (byte)kind };
            return false;
        }

        public void RequestFunctionalCart(CartKind kind, bool output, uint generation)
        {
            // The scene generation lets the server drop a request made in a scene it has left.
            send?.Invoke(new Envelope
            {
                FunctionalCartRequest = new FunctionalCartRequest { Generation = generation, Kind = (int)kind, Output = output }
            });
        }

        public void RequestDeposit(int cartIndex, ResourceType type, int amount)
        {
            // Negative indices and non-positive amounts are never sent.
            if (cartIndex < 0 || amount <= 0) return;
            send?.Invoke(new Envelope { DepositCart = new DepositCart { CartIndex = cartIndex, Resource = (int)type, Amount = amount } });
        }

        public void RequestTakeOutput(int cartIndex)
        {
            // Unlike RequestDeposit there is no amount, so only the index is checked.
            if (cartIndex < 0) return;
            send?.Invoke(new Envelope { TakeOutput = new TakeOutput { CartIndex = cartIndex } });
        }

        public void RequestPurchaseUpgrade(int upgradeId)
        {
            // The upgrade id is sent as given, without any local check against the stored
            // upgrades.
            send?.Invoke(new Envelope { PurchaseUpgrade = new PurchaseUpgrade { UpgradeId = upgradeId } });
        }

        // Server-authoritative: the dedicated client never publishes cart state.
        public void PublishCart(TrainCart cart) { }
        public void PublishUpgradePoints(int points) { }
        public void PublishUpgrade(int upgradeId, int level) { }

        private static CartStateEntry ToEntry(CartState state)
        {
            // Only the proto fields are copied; CartIndex is narrowed to a byte.
            return new CartStateEntry
            {
                CartIndex = (byte)state.CartIndex,
                Stone = state.Stone,
                Sand = state.Sand,
                Wood = state.Wood,
                Upstream = state.Upstream,
                Output = state.Output,
                Processing = state.Processing,
                ProcessStartedAt = state.ProcessStartedAt,
                ProcessDuration = state.ProcessDuration,
            };
        }

        /// <summary>
        /// Converts the network message into the cart-side FunctionalCartState. UserClientId
        /// becomes UserId and OutputItemIndex becomes OutputItem.
        /// </summary>
        private static FunctionalCartState ToFunctional(Proto.FunctionalCartState state)
        {
            // Kind, Chicken and InputType are cast from wire values with no range check, so an
            // unknown number arrives as an unnamed enum value.
            return new FunctionalCartState
            {
                Kind = (byte)state.Kind,
                Chicken = (ChickenStage)state.Chicken,
                Input = state.Input,
                Output = state.Output,
                InputType = (ResourceType)state.InputType,
                StartedAt = state.StartedAt,
                Processing = state.Processing,
                Upgraded = state.Upgraded,
                UserId = state.UserClientId,
                OutputItem = state.OutputItemIndex,
                StopUses = state.StopUses,
                StopReadyAt = state.StopReadyAt,
                StopEndsAt = state.StopEndsAt,
                StopEventId = state.StopEventId,
            };
        }
    }
}
