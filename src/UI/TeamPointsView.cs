/*
 * Shows a wallet's balance, clamped at zero, and updates from the wallet's balance-change event.
 * Bind swaps the subscription and draws at once, and OnDestroy detaches it.
 */
using CallaDex.Cart;
using TMPro;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 손수레 업그레이드에 소모되는 공동 포인트 표시기.
    /// 누구의 기여가 더 많았는지는 끝내 구분하지 않는다.
    /// </summary>
    public sealed class TeamPointsView : MonoBehaviour
    {
        [SerializeField] private TMP_Text valueLabel;

        private UpgradePointWallet wallet;

        public void Bind(UpgradePointWallet target)
        {
            if (wallet != null) wallet.OnBalanceChanged -= Present;
            wallet = target;
            if (wallet != null) wallet.OnBalanceChanged += Present;
            // With no wallet, 0 is passed, but Present shows "—" because it checks the wallet, not
            // the balance.
            Present(wallet != null ? wallet.Balance : 0);
        }

        private void OnDestroy()
        {
            if (wallet != null) wallet.OnBalanceChanged -= Present;
            wallet = null;
        }

        private void Present(int balance)
        {
            if (valueLabel == null) return;
            valueLabel.raycastTarget = false;
            valueLabel.text = wallet != null ? Mathf.Max(0, balance).ToString() : "—";
        }
    }
}
