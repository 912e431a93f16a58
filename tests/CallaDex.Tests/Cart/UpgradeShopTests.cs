/*
 * Checks the upgrade side of the maintenance shop: the stock of offered upgrades, buying a part at
 * a station and attaching it at a cart, and the cart-upgrade and expansion offers for a full
 * train. The shared Shop helper resets the player loop and builds a wallet, an upgrade manager
 * over the catalog loaded from Resources, and a roster whose four cart kinds each have a prefab.
 * The roster has to receive the manager through BeginUpgradeStock before the stock and its offers
 * exist. Every purchase is charged to the wallet the helper hands back.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Network.Advance;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Cart
{
    [Collection("Engine")]
    public class UpgradeShopTests
    {
        /// <summary>
        /// The maintenance shop's services as the PersistentRuntime holds them: the team wallet, the
        /// upgrade manager with the shipped upgrade catalog, and the roster with a catalog whose carts
        /// have prefabs (the shop hides offers it could not build).
        /// </summary>
        static CartRoster Shop(int balance, int completedSegments, out UpgradePointWallet wallet, out CartUpgradeManager upgrades)
        {
            PlayerLoopHost.Reset();
            wallet = CartShopTests.Wallet(balance);

            var upgradeHost = new GameObject("CartUpgradeManager");
            // The manager is inactive while its catalog and wallet are set, so it starts with
            // both.
            upgradeHost.SetActive(false);
            upgrades = upgradeHost.AddComponent<CartUpgradeManager>();
            var upgradeCatalog = Resources.Load<CartUpgradeCatalog>("CartUpgradeCatalog");
            // The test fails here if the catalog asset cannot be loaded from Resources.
            Assert.NotNull(upgradeCatalog);
            CoreFixture.Set(upgrades, "catalog", upgradeCatalog);
            CoreFixture.Set(upgrades, "wallet", wallet);
            upgradeHost.SetActive(true);

            var entries = new List<string>();
            // Kinds 0 and 1 are base formation and kinds 2 and 3 are optional. Each kind gets its
            // own prefab so that no offer is hidden for lack of one.
            for (int kind = 0; kind <= 3; kind++)
                entries.Add("{\"kind\":" + kind + ",\"baseFormation\":" + (kind < 2 ? "true" : "false")
                    + ",\"prefab\":{\"instanceID\":" + PlayerLoopHost.CreatePrefab("Cart" + kind).GetInstanceID() + "}}");
            return CartShopTests.Roster(string.Join(",", entries), completedSegments);
        }

        [Fact]
        public void TheStockOffersTheCatalogsBaseUpgradesAndABoughtOneIsPaidAndSoldOut()
        {
            var roster = Shop(10, 1, out var wallet, out var upgrades);
            roster.BeginUpgradeStock(upgrades);

            CartUpgradeStock stock = roster.UpgradeStock;
            // This is the first visit of the run, and the three slots hold keys 6, 7 and 8 priced
            // 2, 2 and 3.
            Assert.Equal(1u, stock.Visit);
            Assert.Equal(new[] { 6, 7, 8 }, new[] { stock.First.Key, stock.Second.Key, stock.Third.Key });
            Assert.Equal(new[] { 2, 2, 3 }, new[] { stock.First.Price, stock.Second.Price, stock.Third.Price });

            // What attaching the carried part does: the wallet pays the catalog's level cost.
            Assert.True(upgrades.TryPurchase(CartUpgradeId.CombineCapacity));
            // 10 minus the level cost of 2 leaves 8. The level is recorded as pending, not
            // committed.
            Assert.Equal(8, wallet.Balance);
            Assert.Equal(1, upgrades.GetPendingLevel(CartUpgradeId.CombineCapacity));
            // The slot is sold for this visit: the next level waits for the next stop.
            Assert.False(upgrades.CanPurchase(CartUpgradeId.CombineCapacity, out var reason));
            Assert.Equal(CartUpgradePurchaseBlockReason.NotOffered, reason);
            Assert.False(upgrades.TryPurchase(CartUpgradeId.CombineCapacity));
            Assert.Equal(8, wallet.Balance);
        }

        [Fact]
        public void CraftEfficiencyBoughtAtTheStationShortensTheCraftCartsProcessTime()
        {
            Shop(10, 1, out var wallet, out var upgrades);
            // The craft cart with a 4 s recipe and the upgrade sockets the shop scene attaches.
            var recipe = ScriptableObject.CreateInstance<CartRecipe>();
            JsonUtility.FromJsonOverwrite("{\"resourceInputs\":[{\"resourceType\":0,\"amount\":1},{\"resourceType\":2,\"amount\":1}],\"storageCapacity\":3,\"outputAmount\":1,\"processDuration\":4}", recipe);
            var body = new GameObject("CraftCart");
            body.SetActive(false);
            body.transform.position = new Vector3(0f, 0f, 6f);
            var cart = body.AddComponent<TrainCart>();
            CoreFixture.Set(cart, "recipe", recipe);
            CoreFixture.Set(cart, "role", CartRole.Craft);
            // Three stations in a row, dealt the roster's stock by the view: the second sells CraftEfficiency.
            var shop = new GameObject("UpgradeStock");
            shop.SetActive(false);
            shop.AddComponent<CartUpgradeStockView>();
            var roots = new List<GameObject> { body, shop };
            var stations = new CartUpgradeStation[3];
            for (int slot = 0; slot < 3; slot++)
            {
                var host = new GameObject("Station" + slot);
                host.SetActive(false);
                // The stations stand at x 0, 2 and 4, so the player at x 2, one unit north, is at
                // the middle station.
                host.transform.position = new Vector3(2f * slot, 0f, 0f);
                host.AddComponent<BoxCollider>();
                stations[slot] = host.AddComponent<CartUpgradeStation>();
                roots.Add(host);
            }
            var player = new GameObject("Player");
            player.transform.position = new Vector3(2f, 0f, 1f);
            PlayerLoopHost.ActivateSceneObjects(roots.ToArray());
            // One frame lets the view deal the stock to the stations before the socket is
            // attached.
            PlayerLoopHost.RunFrames(1);
            // Before any upgrade, the cart's effective process time is the recipe's 4 s.
            CartUpgradeAttachSocket.EnsureAttached(cart);
            Assert.Equal(4f, cart.EffectiveProcessDuration);

            Assert.Equal(CartUpgradeId.CraftEfficiency, stations[1].UpgradeId);
            // The station hands the part to the player. Attaching it at the cart's socket is what
            // buys the level.
            Assert.True(stations[1].Interact(player));
            var socket = cart.GetComponentInChildren<CartUpgradeAttachSocket>();
            player.transform.position = socket.transform.position;
            Assert.True(socket.Interact(player));

            Assert.Equal(1, upgrades.GetTotalLevel(CartUpgradeId.CraftEfficiency));
            // The purchase charges 2, which leaves 8, and the cart's effective process time drops
            // below 4 s.
            Assert.Equal(8, wallet.Balance);
            Assert.True(cart.EffectiveProcessDuration < 4f);
        }

        [Fact]
        public void AFullTrainIsOfferedACartUpgradeAndOneExpansionForItsStage()
        {
            // The wallet starts with 20 points, and two segments are complete.
            var roster = Shop(20, 2, out var wallet, out var upgrades);
            // The base upgrades are all at their last level, so the stock deals the optional carts' upgrades.
            upgrades.RestoreCommittedLevels(new Dictionary<CartUpgradeId, int>
            {
                { CartUpgradeId.CombineCapacity, 2 }, { CartUpgradeId.CraftEfficiency, 2 }, { CartUpgradeId.CraftCapacity, 1 }
            });
            // Buying both optional kinds fills the train, and no expansion is offered until the
            // stock begins.
            Assert.True(roster.TryPurchase(CartKind.Revive, wallet));
            Assert.True(roster.TryPurchase(CartKind.Rotisserie, wallet));
            Assert.True(roster.IsFull);
            int balance = wallet.Balance;
            Assert.False(roster.ExpansionOffered);

            roster.BeginUpgradeStock(upgrades);
            // A cart upgrade offer's key is 100 plus the cart kind's numeric value.
            Assert.True(roster.UpgradeStock.TryGet(100 + (int)CartKind.Rotisserie, out _));
            Assert.True(roster.ExpansionOffered);

            // A cart upgrade can be bought once per visit. The expected balance is tracked by
            // subtracting each price from the rules.
            Assert.True(roster.TryBuyCartUpgrade(CartKind.Rotisserie, wallet));
            balance -= MaintenanceShopRules.CartUpgradePrice(CartKind.Rotisserie);
            Assert.Equal(balance, wallet.Balance);
            Assert.True(roster.HasPendingCartUpgrade(CartKind.Rotisserie));
            Assert.False(roster.TryBuyCartUpgrade(CartKind.Rotisserie, wallet));

            // The stage 1 expansion costs the first horse's price and raises the slot limit to 3.
            Assert.True(roster.TryBuyExpansion(1, wallet));
            balance -= MaintenanceShopRules.HorsePrice(1);
            Assert.Equal(balance, wallet.Balance);
            Assert.Equal(3, roster.OptionalSlotLimit);
            // A stale second request for the same stage buys nothing.
            Assert.False(roster.TryBuyExpansion(1, wallet));
            Assert.Equal(balance, wallet.Balance);
        }
    }
}
