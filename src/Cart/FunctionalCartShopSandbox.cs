/*
 * Prepares a standalone shop scene when no global game manager exists. Awake, which runs first,
 * seeds run data on the authority: an empty roster is reset and given one completed segment, and a
 * zero wallet is reset. Start adds append sockets to train composers and attaches upgrade sockets
 * to carts, only within this object's scene.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using UnityEngine;

namespace CallaDex.Cart
{
    // 단독 상점 씬의 구성기. 전역 관리자가 없을 때 활성 씬만 준비한다.
    public class FunctionalCartShopSandbox : MonoBehaviour
    {
        [SerializeField] private CartRoster roster;
        [SerializeField] private UpgradePointWallet wallet;

        private void Start()
        {
            foreach (var train in FindObjectsByType<CartTrainComposer>(FindObjectsSortMode.None))
            {
                if (train.gameObject.scene != gameObject.scene) continue;
                var socket = new GameObject("CartAppendSocket");
                socket.transform.SetParent(train.transform, false);
                socket.AddComponent<CartTrainAppendSocket>().Initialize(train);
            }
            // Inactive carts are included so that they have sockets when enabled later.
            foreach (var train in FindObjectsByType<TrainCart>(FindObjectsInactive.Include))
                if (train.gameObject.scene == gameObject.scene) CartUpgradeAttachSocket.EnsureAttached(train);
            foreach (var function in FindObjectsByType<FunctionalCart>(FindObjectsInactive.Include))
                if (function.gameObject.scene == gameObject.scene) CartUpgradeAttachSocket.EnsureAttached(function);
        }

        private void Awake()
        {
            if (GameManager.Instance != null || !FunctionalCart.HasAuthority) return;
            if (roster != null && roster.Carts.Count == 0) roster.ResetRun();
            // 완료 구간이 없으면 한 구간을 완료한 것으로 둔다.
            if (roster != null && roster.CompletedSegments == 0) roster.SetCompletedSegmentsForTest(1);
            if (wallet != null && wallet.Balance == 0) wallet.ResetRun();
        }
    }
}
