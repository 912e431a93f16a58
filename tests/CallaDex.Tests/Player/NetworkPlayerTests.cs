/*
 * Tests the server side of an outfit purchase: a request made far from the costume shop is
 * refused, and the same request made near it is charged and equipped. The RPC handler is
 * non-public, so RequestOutfit calls it by reflection with the outfit packed in a
 * FixedString128Bytes, as if it had arrived from the owner. The wallet reaches the purchase
 * through a CartUpgradeManager on the host object.
 */
using System.Reflection;
using CallaDex.Cart;
using CallaDex.Cosmetics;
using CallaDex.Interaction;
using CallaDex.Player;
using Unity.Collections;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Player
{
    [Collection("Engine")]
    public class NetworkPlayerTests
    {
        /// <summary>The owner's outfit request as the server receives it.</summary>
        static void RequestOutfit(NetworkPlayer player, string outfit) =>
            typeof(NetworkPlayer).GetMethod("RequestCosmeticOutfitRpc", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(player, new object[] { new FixedString128Bytes(outfit) });

        [Fact]
        public void OutfitRequestFarFromTheCostumeShopIsRefusedAndNearItIsSold()
        {
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            var host = new GameObject("Host");
            // The host object stays inactive until the upgrade manager has its wallet field set.
            host.SetActive(false);
            var transport = host.AddComponent<UnityTransport>();
            var netcode = host.AddComponent<NetworkManager>();
            netcode.NetworkConfig.NetworkTransport = transport;
            var wallet = host.AddComponent<UpgradePointWallet>();
            CoreFixture.Set(host.AddComponent<CartUpgradeManager>(), "wallet", wallet);
            PlayerLoopHost.ActivateSceneObjects(host);
            // The balance is set to 5 before hosting; every later balance check is measured from
            // this value.
            wallet.RestoreBalance(5);
            Assert.True(netcode.StartHost());

            var body = new GameObject("Player");
            body.AddComponent<NetworkObject>();
            var player = body.AddComponent<NetworkPlayer>();
            // The player object is spawned on the running host so the RPC handler runs on a
            // spawned object.
            body.GetComponent<NetworkObject>().Spawn();
            var shop = new GameObject("CostumeShop").AddComponent<CostumeShopKeeper>();
            // The shop stands 10 m from the player, who starts at the origin.
            shop.transform.position = new Vector3(10f, 0f, 0f);
            PlayerLoopHost.RunFrames(1);
            // PlayerCosmetics is not added here; it is read only after the frame above has run.
            var cosmetics = body.GetComponent<PlayerCosmetics>();

            // At 10 m the request is refused: the balance stays 5 and the head slot stays empty.
            RequestOutfit(player, "head_straw_hat||");
            Assert.Equal(5, wallet.Balance);
            Assert.Null(cosmetics.GetEquipped(CosmeticSlot.Head));

            // At x = 8 the player is 2 m from the shop. The same request is now sold for 2 points
            // (5 to 3) and puts the hat in the head slot.
            body.transform.position = new Vector3(8f, 0f, 0f);
            RequestOutfit(player, "head_straw_hat||");
            Assert.Equal(3, wallet.Balance);
            Assert.Equal("head_straw_hat", cosmetics.GetEquipped(CosmeticSlot.Head).ItemId);
            netcode.Shutdown();
        }
    }
}
