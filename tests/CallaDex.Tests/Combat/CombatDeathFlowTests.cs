using System.Reflection;
using CallaDex.Combat;
using CallaDex.Player;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Combat
{
    [Collection("Engine")]
    public class CombatDeathFlowTests
    {
        static int SeatOf(ulong playerId) => (int)typeof(CombatDeathFlow)
            .GetMethod("SeatOf", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { playerId });

        [Fact]
        public void ADeathForAPlayerIdThatMapsToNoClientTakesNoSeat()
        {
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            var host = new GameObject("Host");
            host.SetActive(false);
            var netcode = host.AddComponent<NetworkManager>();
            netcode.NetworkConfig.NetworkTransport = host.AddComponent<UnityTransport>();
            PlayerLoopHost.ActivateSceneObjects(host);
            Assert.True(netcode.StartHost());
            try
            {
                var body = new GameObject("Player");
                body.AddComponent<NetworkObject>();
                var player = body.AddComponent<NetworkPlayer>();
                body.GetComponent<NetworkObject>().SpawnWithOwnership(4);
                player.ServerInitialize(2, 4, "p", Vector3.zero, 0f);
                PlayerLoopHost.RunFrames(1);

                // Advance id 5 is client 4; id 0 names no client at all.
                Assert.Equal(2, SeatOf(5));
                Assert.Equal(-1, SeatOf(0));
            }
            finally
            {
                netcode.Shutdown();
            }
        }
    }
}
