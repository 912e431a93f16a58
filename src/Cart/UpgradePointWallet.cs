using System;
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Cart
{
    // 도토리가 어떤 경로로 움직였는지.
    public enum WalletChangeKind
    {
        Reset = 0,
        Income = 1,
        Purchase = 2,
        Refund = 3,
        Revoke = 4
    }

    // 런 단위로 유지되는 공유 지갑 하나를 팀 전체가 쓴다. 스테이지가 바뀌어도 수레가
    // 재생성되므로 잔액은 반드시 여기에 둬야 한다. 플레이어나 수레에 두면 리롤이나 누락
    // 복원 때 사라진다.
    public class UpgradePointWallet : MonoBehaviour, IInitializable
    {
        [Tooltip("[ASSUMPTION] 런을 시작할 때의 잔액. 첫 스테이지 전에는 살 것이 없다고 보고 0으로 둔다.")]
        [SerializeField, Min(0)] private int startingBalance;

        [Tooltip("스테이지를 클리어할 때마다 팀이 받는 도토리.")]
        [SerializeField, Min(0)] private int pointsPerStageClear = 3;

        public int Balance { get; private set; }

        /// <summary>
        /// 지금 지출이 진행 중이면 true. 사기 확정과 거부가 구독자에서 다시 지출하러
        /// 들어가면 금액이 이중으로 빠지므로, 호출자와 구독자 모두 이 플래그로 재진입을 막는다.
        /// </summary>
        public bool IsSpending { get; private set; }

        public int PointsPerStageClear => pointsPerStageClear;

        public event Action<int> OnBalanceChanged;

        /// <summary>
        /// 한 금액이 움직인 원인과 전후 잔액.
        /// </summary>
        public event Action<WalletChangeKind, int, int> OnEconomyChanged;

        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private readonly HashSet<string> ownedCosmetics = new HashSet<string>();

        public bool OwnsCosmetic(string id)
        {
            // The replicated ownership set takes precedence. The local set is used only when no
            // network state exists.
            return CartNetworkState.Instance != null
                ? CartNetworkState.Instance.OwnsCosmetic(id)
                : ownedCosmetics.Contains(id);
        }

        public void GrantCosmetic(string id)
        {
            if (!HasAuthority || string.IsNullOrEmpty(id))
            {
                return;
            }

            if (CartNetworkState.Instance != null)
            {
                CartNetworkState.Instance.GrantCosmetic(id);
                return;
            }

            ownedCosmetics.Add(id);
        }

        private void Update()
        {
            // The binding is refreshed only while the simulation advances. Every mutating method
            // also refreshes the binding itself before changing the balance.
            if (!SimulationTime.Advancing)
            {
                return;
            }
            RefreshBinding();
        }

        // GameManager 가 가리키는 지갑이 따로 있으면 이 지갑은 그림자이므로 복제 상태에 묶지 않는다.
        private bool IsShadowed
        {
            get
            {
                UpgradePointWallet authority = GameManager.Instance != null
                    ? GameManager.Instance.UpgradePoints
                    : null;
                return authority != null && authority != this;
            }
        }

        private ICartNetworkState boundCarts;
        private bool boundAsAuthority;

        // 이 시도에 들어설 때의 런·구간과 그때의 잔액.
        private Nullable<(uint Run, uint Segment, int Balance)> attemptEntry;

        // 같은 런·구간을 다시 시작하면 들어설 때의 잔액으로 되돌리고, 아니면 지금 잔액을
        // 진입값으로 적어 둔다. deferEntryCommit 이면 적지 않는다.
        public void BeginAttempt(uint run, uint segment, bool deferEntryCommit = false)
        {
            if (!HasAuthority)
            {
                return;
            }

            RefreshBinding();
            Nullable<(uint Run, uint Segment, int Balance)> marker = attemptEntry;
            // Restarting the same run and segment rolls the balance back to its entry value.
            // Points earned or spent in the failed attempt are discarded.
            if (marker.HasValue
                && marker.Value.Run == run && marker.Value.Segment == segment)
            {
                SetBalance(marker.Value.Balance, WalletChangeKind.Reset);
                return;
            }

            if (!deferEntryCommit)
            {
                // With deferEntryCommit set, no marker is written. A later BeginAttempt for this
                // segment then records the balance it finds at that time.
                attemptEntry = (run, segment, Balance);
            }
        }

        public void ForgetLoadingEntry()
        {
            if (HasAuthority)
            {
                attemptEntry = null;
            }
        }

        public void RestoreAttemptEntry()
        {
            if (!HasAuthority || !attemptEntry.HasValue)
            {
                return;
            }

            int balance = attemptEntry.Value.Balance;
            RefreshBinding();
            SetBalance(balance, WalletChangeKind.Reset);
        }

        private void RefreshBinding()
        {
            // A shadow wallet binds to nothing, so only the wallet GameManager points to publishes
            // or receives the balance.
            ICartNetworkState current = IsShadowed ? null : CartReplication.Current;
            bool authority = HasAuthority;
            if (ReferenceEquals(boundCarts, current) && boundAsAuthority == authority)
            {
                return;
            }

            bool hadBinding = boundCarts != null;
            Unbind();
            boundAsAuthority = authority;

            if (current == null)
            {
                // 복제 상태가 없다. 묶여 있다가 풀렸거나 권위가 아니면, 권위는 시작값으로
                // 나머지는 0으로 되돌린다.
                if (hadBinding || !authority)
                {
                    ApplyBalance(authority ? startingBalance : 0);
                }
                return;
            }

            boundCarts = current;
            boundCarts.OnUpgradePointsReplicated += ApplyReplicatedBalance;

            if (authority)
            {
                // The authority pushes its own balance to the replicated state, while a client
                // adopts the replicated one.
                boundCarts.PublishUpgradePoints(Balance);
            }
            else
            {
                ApplyReplicatedBalance(current.UpgradePoints);
            }
        }

        // 비활성 중에는 Update 가 돌지 않으므로, 꺼지는 순간 묶음도 함께 푼다.
        private void OnDisable()
        {
            Unbind();
        }

        private void Unbind()
        {
            if (boundCarts == null)
            {
                return;
            }

            boundCarts.OnUpgradePointsReplicated -= ApplyReplicatedBalance;
            boundCarts = null;
        }

        // 표시 층은 권위의 숫자를 받아들이기만 한다.
        private void ApplyReplicatedBalance(int balance)
        {
            // The authority ignores replication callbacks, so its own publish echoing back cannot
            // overwrite it.
            if (HasAuthority)
            {
                return;
            }

            ApplyBalance(balance);
        }

        public IEnumerator Initialize()
        {
            ResetRun();
            yield break;
        }

        // 권위는 런 시작값으로 되돌리고 나머지는 그대로 받아들인다.
        public void ResetRun()
        {
            RefreshBinding();
            if (!HasAuthority)
            {
                ApplyReplicatedBalance(boundCarts?.UpgradePoints ?? 0);
                return;
            }

            // Both the local and the replicated cosmetic sets are cleared, so ownership cannot
            // survive into a new run by either path.
            ownedCosmetics.Clear();
            CartNetworkState.Instance?.ResetCosmetics();
            SetBalance(startingBalance, WalletChangeKind.Reset);
            attemptEntry = null;
        }

        public void RestoreBalance(int balance)
        {
            if (!HasAuthority)
            {
                return;
            }

            RefreshBinding();
            // An explicit restore drops the attempt marker, so a later BeginAttempt does not roll
            // back to an older entry.
            attemptEntry = null;
            SetBalance(balance, WalletChangeKind.Reset);
        }

        public bool CanAfford(int cost)
        {
            // A negative cost is never affordable, so TrySpend cannot be used to add points.
            return cost >= 0 && Balance >= cost;
        }

        /// <summary>
        /// 잔액이 모자라면 아무것도 빼지 않고 false 를 돌려준다.
        /// </summary>
        public bool TrySpend(int cost)
        {
            if (!HasAuthority)
            {
                return false;
            }

            RefreshBinding();
            if (!CanAfford(cost))
            {
                return false;
            }

            // 구독자가 지출 중임을 알 수 있도록 플래그를 세우고, 끝나면 바깥 값으로 되돌린다.
            bool outer = IsSpending;
            IsSpending = true;
            try
            {
                // Subtraction is done in long so that an extreme balance minus a cost cannot wrap.
                // SetBalance then clamps the result to the int range.
                SetBalance((long)Balance - cost, WalletChangeKind.Purchase);
                return true;
            }
            finally
            {
                // The outer flag is restored rather than cleared, so a nested spend does not end
                // the outer spend's guard early.
                IsSpending = outer;
            }
        }

        /// <summary>
        /// 받은 그대로 돌려 넣는다. 잔액이 음수였어도 시작값 쪽으로 부풀리지 않는다.
        /// </summary>
        public void Refund(int amount)
        {
            if (!HasAuthority || amount <= 0)
            {
                return;
            }

            RefreshBinding();
            SetBalance((long)Balance + amount, WalletChangeKind.Refund);
        }

        public void AwardTreasure(int amount)
        {
            if (!HasAuthority || amount <= 0)
            {
                return;
            }
            RefreshBinding();
            SetBalance((long)Balance + amount, WalletChangeKind.Income);
        }

        /// <summary>
        /// 보물 수레를 기각해 돌려줄 때 회수한다. 금액이 보유분을 넘으면 가지고 있는
        /// 만큼만 내고, 이미 음수인 잔액은 건드리지 않는다.
        /// </summary>
        public void RevokeTreasure(int amount)
        {
            if (!HasAuthority || amount <= 0)
            {
                return;
            }

            RefreshBinding();
            // Revoke never pushes the balance below zero and never lowers a balance that is
            // already negative. With a balance of 5 and an amount of 8, the result is max(0, -3) =
            // 0. With -2 and 3, the result is max(-2, -5) = -2.
            SetBalance(Math.Max(Math.Min((long)Balance, 0L), (long)Balance - amount), WalletChangeKind.Revoke);
        }

        /// <summary>
        /// 빚을 물린다. 잔액이 모자라도 그대로 빼므로 음수가 될 수 있다.
        /// </summary>
        public void ChargeDebt(int cost)
        {
            if (!HasAuthority || cost <= 0)
            {
                return;
            }

            RefreshBinding();
            SetBalance((long)Balance - cost, WalletChangeKind.Purchase);
        }

        /// <summary>
        /// 스테이지 클리어 보상.
        /// </summary>
        public void AwardStageClear()
        {
            if (!HasAuthority || pointsPerStageClear <= 0)
            {
                return;
            }
            RefreshBinding();
            SetBalance((long)Balance + pointsPerStageClear, WalletChangeKind.Income);
        }

        // int 범위로 자른 값을 반영하고 복제 상태에 알린다. 값이 바뀌었거나 초기화면 변화를 알린다.
        private void SetBalance(long nextBalance, WalletChangeKind kind)
        {
            int previous = Balance;
            ApplyBalance((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, nextBalance)));
            boundCarts?.PublishUpgradePoints(Balance);
            // Reset always raises OnEconomyChanged, even when the value is unchanged, so listeners
            // can resync.
            if (previous != Balance || kind == WalletChangeKind.Reset)
            {
                OnEconomyChanged?.Invoke(kind, previous, Balance);
            }
        }

        private void ApplyBalance(int nextBalance)
        {
            int clamped = nextBalance;
            // An unchanged value raises no OnBalanceChanged.
            if (clamped == Balance)
            {
                return;
            }
            Balance = clamped;
            OnBalanceChanged?.Invoke(Balance);
        }
    }
}
