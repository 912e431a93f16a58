/*
 * Shows the room's shared upgrade-point balance in a text label. Refresh finds the wallet (from
 * GameManager, or else any one in the scene) and the current replicated cart state. It
 * resubscribes only when either reference has changed, then writes the text. It runs on enable, on
 * bind, and every 0.25 s from Update, and balance events redraw the label at once.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 방 전체 공동 재화 표시기.
    /// 전투 결과 지급과 손수레 업그레이드 강화를 구분하지 않는다.
    /// </summary>
    public sealed class TeamPointsLabel : MonoBehaviour
    {
        [SerializeField] private TMP_Text label;
        private bool showUnit = true;

        private UpgradePointWallet wallet;
        private ICartNetworkState replicated;
        private float nextRefresh;

        /// <summary>
        /// 전투·진행 HUD에서 현재 소지량을 보여줄 때 같은 표시 규칙을 공유한다.
        /// </summary>
        public void BindLabel(TMP_Text target, bool includeUnit = true)
        {
            label = target;
            showUnit = includeUnit;
            Refresh();
        }

        private void OnEnable()
        {
            nextRefresh = 0f;
            Refresh();
        }

        /// <summary>
        /// Unbind also clears both references, so the Refresh in OnEnable sees a change and
        /// subscribes again.
        /// </summary>
        private void OnDisable() => Unbind();

        private void Update()
        {
            // Unscaled time keeps the poll running while timeScale is zero. Polling catches a
            // wallet or replicated state that appears or is replaced, which no bound event would
            // report.
            if (Time.unscaledTime < nextRefresh) return;
            nextRefresh = Time.unscaledTime + 0.25f;
            Refresh();
        }

        public void Refresh()
        {
            if (!isActiveAndEnabled) return;
            UpgradePointWallet nextWallet = GameManager.Instance?.UpgradePoints;
            if (nextWallet == null) nextWallet = FindAnyObjectByType<UpgradePointWallet>();
            ICartNetworkState nextReplicated = CartReplication.Current;
            if (wallet != nextWallet || !ReferenceEquals(replicated, nextReplicated))
            {
                Unbind();
                wallet = nextWallet;
                replicated = nextReplicated;
                if (wallet != null) wallet.OnBalanceChanged += Changed;
                if (replicated != null) replicated.OnUpgradePointsReplicated += Changed;
            }
            Present();
        }

        private void Changed(int _) => Present();

        private void Present()
        {
            if (label == null) label = GetComponent<TMP_Text>();
            if (label == null) return;
            // The authority, or a client with no replicated state, reads the wallet and falls back
            // to the replicated value. Other clients read the replicated value, and get null when
            // it is missing.
            int? shown = NetworkAuthority.IsAuthority || replicated == null
                ? wallet != null ? wallet.Balance : replicated?.UpgradePoints
                : replicated?.UpgradePoints;
            label.text = showUnit ? HudDisplayRules.Points(shown) : shown.HasValue ? shown.Value.ToString() : "—";
            label.raycastTarget = false;
        }

        private void Unbind()
        {
            if (wallet != null) wallet.OnBalanceChanged -= Changed;
            if (replicated != null) replicated.OnUpgradePointsReplicated -= Changed;
            wallet = null;
            replicated = null;
        }
    }
}
