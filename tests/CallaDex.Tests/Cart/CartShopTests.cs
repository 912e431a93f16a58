/*
 * Drives the maintenance shop's cart, horse and cosmetic purchases through real Unity objects and
 * checks the wallet after each step. Two shared helpers, which the upgrade shop tests also use,
 * build a wallet with a restored balance and a cart roster over a catalog parsed from JSON. The
 * roster gets its catalog while its host is inactive, and it is told how many segments are
 * complete before its run is reset. Each test resets the player loop first, so components start
 * only when a test activates them or runs frames. Cart and horse purchases can be refunded until
 * CommitDeparture confirms them.
 */
using CallaDex.Cart;
using CallaDex.Cosmetics;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Cart
{
    [Collection("Engine")]
    public class CartShopTests
    {
        internal static UpgradePointWallet Wallet(int balance)
        {
            var wallet = new GameObject("Wallet").AddComponent<UpgradePointWallet>();
            wallet.RestoreBalance(balance);
            return wallet;
        }

        /// <summary>The cart roster over a catalog of the given carts, after the given segments, its run begun.</summary>
        internal static CartRoster Roster(string carts, int completedSegments)
        {
            var catalog = ScriptableObject.CreateInstance<CartCatalog>();
            // JsonUtility fills the catalog's serialized carts list from the wrapped array, so
            // callers pass only the comma-separated cart entries.
            JsonUtility.FromJsonOverwrite("{\"carts\":[" + carts + "]}", catalog);
            var host = new GameObject("Roster");
            // The host is inactive while the component is added, so the roster's Awake and
            // OnEnable run only after its catalog is set on the next lines.
            host.SetActive(false);
            var roster = host.AddComponent<CartRoster>();
            CoreFixture.Set(roster, "catalog", catalog);
            host.SetActive(true);
            // The segment count is set before ResetRun begins the run. With one completed segment,
            // the horse test can buy only the first horse.
            roster.SetCompletedSegmentsForTest(completedSegments);
            roster.ResetRun();
            return roster;
        }

        /// <summary>
        /// Default shop: two base-formation carts plus a third optional kind without a prefab,
        /// after one completed segment.
        /// </summary>
        static CartRoster Roster() => Roster("{\"kind\":0,\"baseFormation\":true},{\"kind\":1,\"baseFormation\":true},{\"kind\":3}", 1);

        [Fact]
        public void ACartCarriedFromThePurchaseStandToTheTrainsAppendSocketIsPaidOnceAndJoinsTheTrain()
        {
            PlayerLoopHost.Reset();
            // The shop scene: the train (composer over the king's carriage), the roster over a catalog
            // whose rotisserie cart has a prefab, the wallet, the sandbox and the rotisserie's stand.
            var prefab = PlayerLoopHost.CreatePrefab("RotisserieCart");
            prefab.AddComponent<FunctionalCart>();
            prefab.AddComponent<CartTrainFollower>();
            // The third entry refers to the prefab by instance ID, the form JsonUtility uses for
            // object references, so this catalog's rotisserie has something to build.
            var roster = Roster("{\"kind\":0,\"baseFormation\":true},{\"kind\":1,\"baseFormation\":true},{\"kind\":3,\"prefab\":{\"instanceID\":"
                + prefab.GetInstanceID() + "}}", 1);
            var wallet = Wallet(10);
            int price = global::CallaDex.Network.Advance.MaintenanceShopRules.CartPrice(CartKind.Rotisserie);
            var train = new GameObject("KingTrain");
            // The train, the sandbox and the stand are built inactive so their fields are set
            // before they start. ActivateSceneObjects turns them on below.
            train.SetActive(false);
            var composer = train.AddComponent<CartTrainComposer>();
            var king = new GameObject("KingCarriage");
            king.transform.SetParent(train.transform, false);
            king.AddComponent<KingCarriageMover>();
            var sandbox = new GameObject("Sandbox");
            sandbox.SetActive(false);
            CoreFixture.Set(sandbox.AddComponent<FunctionalCartShopSandbox>(), "roster", roster);
            CoreFixture.Set(sandbox.GetComponent<FunctionalCartShopSandbox>(), "wallet", wallet);
            var standHost = new GameObject("RotisserieStand");
            standHost.SetActive(false);
            standHost.transform.position = new Vector3(6f, 0f, 0f);
            var stand = standHost.AddComponent<CartPurchaseStand>();
            CoreFixture.Set(stand, "kind", CartKind.Rotisserie);
            CoreFixture.Set(stand, "fallbackRoster", roster);
            CoreFixture.Set(stand, "fallbackWallet", wallet);
            PlayerLoopHost.ActivateSceneObjects(train);
            PlayerLoopHost.ActivateSceneObjects(sandbox);
            PlayerLoopHost.ActivateSceneObjects(standHost);
            var player = new GameObject("Player");
            // Vector3.back places the player one unit south of the stand, close enough for the
            // stand's Interact.
            player.transform.position = standHost.transform.position + Vector3.back;
            // One frame lets the activated components start. The append socket is then found under
            // the train, although the test never adds one.
            PlayerLoopHost.RunFrames(1);
            var socket = train.GetComponentInChildren<CartTrainAppendSocket>();
            Assert.NotNull(socket);

            // The player picks the cart up at the stand, walks to the socket behind the train and uses it.
            Assert.True(stand.Interact(player));
            var carry = player.GetComponent<PlayerCartCarry>();
            Assert.True(carry.IsCarrying && carry.IsPendingPurchase);
            // Picking the cart up at the stand charges nothing yet: the balance stays at 10 until
            // the cart reaches the socket.
            Assert.Equal(10, wallet.Balance);
            player.transform.position = socket.transform.position;
            Assert.True(socket.Interact(player));
            PlayerLoopHost.RunFrames(1);

            // The charge appears only after the frame that follows the socket interaction, and it
            // equals MaintenanceShopRules.CartPrice for the rotisserie.
            Assert.Equal(10 - price, wallet.Balance);
            Assert.True(roster.Owns(CartKind.Rotisserie));
            Assert.False(carry.IsCarrying);
            // The composer built the cart behind the carriage: it is the train's new tail.
            Assert.True(composer.TryGetTail(out Transform tail));
            Assert.Equal("Cart_Rotisserie", tail.name);
            Assert.Same(train.transform, tail.parent);
            // The train had no optional carts before, so the new tail follows the king carriage
            // itself.
            Assert.Same(king.transform, tail.GetComponent<CartTrainFollower>().Front);
            // Nothing is carried any more, so the socket buys nothing twice.
            Assert.False(socket.Interact(player));
            Assert.Equal(10 - price, wallet.Balance);
        }

        [Fact]
        public void RosterBuysACartAndCancelsThePurchaseUntilDeparture()
        {
            PlayerLoopHost.Reset();
            var wallet = Wallet(10);
            var roster = Roster();
            int price = global::CallaDex.Network.Advance.MaintenanceShopRules.CartPrice(CartKind.Rotisserie);

            // A wallet short of the price buys nothing and keeps its points.
            var poor = Wallet(price - 1);
            Assert.False(roster.TryPurchase(CartKind.Rotisserie, poor));
            Assert.Equal(price - 1, poor.Balance);
            Assert.False(roster.Owns(CartKind.Rotisserie));

            // With 10 points the roster's direct purchase succeeds and charges at once, unlike the
            // stand-and-socket flow.
            Assert.True(roster.TryPurchase(CartKind.Rotisserie, wallet));
            Assert.Contains(CartKind.Rotisserie, roster.Carts);
            Assert.Equal(10 - price, wallet.Balance);

            // Cancelling before departure refunds the full price and takes the cart out of the
            // roster.
            Assert.True(roster.TryCancelPurchase(CartKind.Rotisserie, wallet));
            Assert.DoesNotContain(CartKind.Rotisserie, roster.Carts);
            Assert.False(roster.Owns(CartKind.Rotisserie));
            Assert.Equal(10, wallet.Balance);

            // Once the departure confirms the purchase there is nothing left to cancel.
            Assert.True(roster.TryPurchase(CartKind.Rotisserie, wallet));
            Assert.True(roster.CommitDeparture());
            Assert.False(roster.TryCancelPurchase(CartKind.Rotisserie, wallet));
            Assert.True(roster.Owns(CartKind.Rotisserie));
            Assert.Equal(10 - price, wallet.Balance);
        }

        [Fact]
        public void HorseAddsACartSlotAndIsRefundedUntilDeparture()
        {
            PlayerLoopHost.Reset();
            var wallet = Wallet(10);
            var roster = Roster();
            // The first horse's price must be at most 10 for the first purchase below to succeed.
            int price = global::CallaDex.Network.Advance.MaintenanceShopRules.HorsePrice(1);

            Assert.True(roster.TryBuyHorse(wallet));
            // The first horse raises the optional slot limit from 2 to 3. Cancelling it later
            // drops the limit back to 2.
            Assert.Equal(3, roster.OptionalSlotLimit);
            Assert.Equal(10 - price, wallet.Balance);
            // The second horse unlocks only after the second segment.
            Assert.False(roster.TryBuyHorse(wallet));
            Assert.Equal(10 - price, wallet.Balance);

            Assert.True(roster.TryCancelHorse(wallet));
            Assert.Equal(2, roster.OptionalSlotLimit);
            Assert.Equal(10, wallet.Balance);

            // Bought again and then committed, the horse can no longer be refunded, and the horse
            // stage stays at 1.
            Assert.True(roster.TryBuyHorse(wallet));
            Assert.True(roster.CommitDeparture());
            Assert.False(roster.TryCancelHorse(wallet));
            Assert.Equal(1, roster.HorseStage);
        }

        [Fact]
        public void OutfitDraftChargesOnlyTheItemsNotYetOwned()
        {
            PlayerLoopHost.Reset();
            var hat = ScriptableObject.CreateInstance<CosmeticItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"itemId\":\"hat\",\"slot\":0,\"price\":2}", hat);
            var cape = ScriptableObject.CreateInstance<CosmeticItemDefinition>();
            JsonUtility.FromJsonOverwrite("{\"itemId\":\"cape\",\"slot\":3,\"price\":5}", cape);
            var wearer = new GameObject("Guest").AddComponent<PlayerCosmetics>();
            // The guest already owns the hat, so only the cape's price counts toward the draft.
            wearer.GrantOwnership(hat);
            var draft = new CosmeticOutfitDraft();
            draft.Select(hat);
            draft.Select(cape);

            // The hat costs 2 but is already owned, and the cape costs 5, so the draft costs 5
            // rather than 7.
            Assert.Equal(5, draft.PurchaseCost(wearer));
            var wallet = Wallet(6);
            // A wallet of 6 pays 5 and keeps 1. The cape is then owned and equipped in the Back
            // slot.
            Assert.True(CosmeticPurchase.TryApply(wearer, draft, wallet));
            Assert.Equal(1, wallet.Balance);
            Assert.True(wearer.Owns(cape));
            Assert.Equal(cape, wearer.GetEquipped(CosmeticSlot.Back));
            // Once every item in the draft is owned, the draft costs nothing.
            Assert.Equal(0, draft.PurchaseCost(wearer));
        }
    }
}
