/*
 * Tests the client-side mirror of cart state on a dedicated server. A carts block replaces the
 * mirror only when its version is newer, and only carts whose content changed are announced.
 * Functional cart readings carry the chicken stage and the user id. Requests go out as envelopes
 * through the send callback. Upgrade points are announced only when they change, while each
 * upgrades block raises an upgrades event.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using Xunit;
using FunctionalCartState = CallaDex.Cart.FunctionalCartState;

namespace CallaDex.Tests.Dedicated
{
    public class DedicatedCartStateTests
    {
        /// <summary>
        /// Builds a carts block at the given version: cart 0 holds the given stone, cart 1 holds 4
        /// wood, and the rotisserie holds the given chicken stage, in use by client 7.
        /// </summary>
        static CartsState Block(uint version, int stone, int chicken) => new CartsState
        {
            Version = version,
            Carts = { new CartState { CartIndex = 0, Stone = stone }, new CartState { CartIndex = 1, Wood = 4 } },
            FunctionalCarts = { new CallaDex.Network.Proto.FunctionalCartState { Kind = (int)CartKind.Rotisserie, Chicken = chicken, UserClientId = 7 } }
        };

        [Fact]
        public void OnlyANewerCartsBlockReplacesTheMirrorAndOnlyChangedCartsAreAnnounced()
        {
            var sent = new List<Envelope>();
            // The first argument supplies the clock and the second receives each outgoing
            // envelope.
            var carts = new DedicatedCartState(() => 12.5, sent.Add);
            var announced = new List<int>();
            carts.OnCartStateReplicated += entry => announced.Add(entry.CartIndex);

            Assert.True(carts.Apply(Block(2, 3, (int)ChickenStage.Raw)));
            // The first block is newer than the empty mirror, so both carts are announced.
            Assert.Equal(new[] { 0, 1 }, announced);
            Assert.True(carts.TryReadFunctionalCart(CartKind.Rotisserie, out FunctionalCartState rotisserie));
            Assert.Equal(ChickenStage.Raw, rotisserie.Chicken);
            Assert.Equal(7UL, rotisserie.UserId);

            // Equal and older versions are dropped; a newer one announces only the cart that changed.
            Assert.False(carts.Apply(Block(2, 9, (int)ChickenStage.Burnt)));
            Assert.False(carts.Apply(Block(1, 9, (int)ChickenStage.Burnt)));
            // Version 3 changes only cart 0's stone from 3 to 5; cart 1 keeps 4 wood, so only
            // index 0 is added.
            Assert.True(carts.Apply(Block(3, 5, (int)ChickenStage.Golden)));
            Assert.Equal(new[] { 0, 1, 0 }, announced);
            Assert.True(carts.TryReadFunctionalCart(CartKind.Rotisserie, out rotisserie));
            Assert.Equal(ChickenStage.Golden, rotisserie.Chicken);
            // A cart kind absent from the block returns false, yet the out value still carries the
            // asked kind.
            Assert.False(carts.TryReadFunctionalCart(CartKind.Converter, out FunctionalCartState missing));
            Assert.Equal((byte)CartKind.Converter, missing.Kind);

            carts.RequestFunctionalCart(CartKind.Rotisserie, true, 4);
            // Only the functional cart request is sent; this deposit call adds no envelope.
            carts.RequestDeposit(-1, CallaDex.Core.ResourceType.Wood, 2);
            Assert.Single(sent);
            // The envelope carries generation 4, the rotisserie kind and Output true, as passed to
            // the request.
            Assert.Equal(new FunctionalCartRequest { Generation = 4, Kind = (int)CartKind.Rotisserie, Output = true }, sent[0].FunctionalCartRequest);

            // After Reset, version 1 is accepted again, since the stored version no longer blocks
            // it.
            carts.Reset();
            Assert.True(carts.Apply(Block(1, 1, 0)));
        }

        [Fact]
        public void UpgradePointsAreAnnouncedOnlyWhenTheyChange()
        {
            // Built without a send callback.
            var carts = new DedicatedCartState(() => 0d);
            var points = new List<int>();
            int upgradeEvents = 0;
            carts.OnUpgradePointsReplicated += points.Add;
            carts.OnUpgradesReplicated += () => upgradeEvents++;

            carts.Apply(new UpgradesState { Version = 1, Points = 30, Upgrades = { new UpgradeState { UpgradeId = 4, Level = 2 } } });
            // Points stay at 30, so only the first block announces them, while each block raises
            // an upgrades event.
            carts.Apply(new UpgradesState { Version = 2, Points = 30 });

            Assert.Equal(new[] { 30 }, points);
            Assert.Equal(2, upgradeEvents);
            // The second block has no upgrades, so it replaces the first block's single upgrade,
            // leaving none.
            Assert.Equal(0, carts.UpgradeCount);
            Assert.Equal(30, carts.UpgradePoints);
        }
    }
}
