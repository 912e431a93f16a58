/*
 * Keeps the team's cart upgrade levels in two ledgers, committed and pending, whose sum is the
 * total level used by effect calculations, purchase checks and network publishing. On the
 * authority, TryPurchase spends points and adds a pending level, and CommitPending moves pending
 * levels into committed. ResetRun and RestoreCommittedLevels rewrite both ledgers. Every
 * per-upgrade change is raised through OnUpgradeLevelChanged and published to the bound network
 * state. On other peers the ledgers are rebuilt from replicated entries, and purchases are only
 * sent as requests. RefreshBinding runs on each advancing Update and at the start of the public
 * mutators, and attaches to the current replication object unless another manager is registered
 * globally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 카트 업그레이드의 권위 쪽 장부. 아무도 호스트가 결정한 수치를 직접 고칠 수 없고,
    /// 오직 이 객체를 통해서만 효과를 계산합니다.
    /// </summary>
    public class CartUpgradeManager : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Levels made permanent by CommitPending, RestoreCommittedLevels or replication; zero
        /// levels are not stored, because a missing key already reads as 0 through GetLevel.
        /// </summary>
        private readonly Dictionary<CartUpgradeId, int> committedLevels = new Dictionary<CartUpgradeId, int>();
        /// <summary>
        /// Levels bought since the last commit; on a client this is emptied by
        /// ApplyReplicatedUpgrades, which puts every replicated total into committedLevels.
        /// </summary>
        private readonly Dictionary<CartUpgradeId, int> pendingLevels = new Dictionary<CartUpgradeId, int>();
        private bool purchaseInProgress;

        [Tooltip("살 수 있는 업그레이드 목록.")]
        [SerializeField] private CartUpgradeCatalog catalog;
        [Tooltip("값을 치를 팀 공통 지갑.")]
        [SerializeField] private UpgradePointWallet wallet;

        /// <summary>
        /// Fallback for Active when the registry holds no manager; only the same instance clears it
        /// in OnDisable, so disabling an older manager does not wipe a newer one.
        /// </summary>
        private static CartUpgradeManager lastEnabled;

        /// <summary>
        /// 전역 등록부(<see cref="GameManager.CartUpgrades"/>)를 통해 현재 활성 매니저를 찾습니다.
        /// 등록부에 매니저가 없으면 마지막으로 켜진 매니저를 돌려줍니다.
        /// </summary>
        public static CartUpgradeManager Active
        {
            get
            {
                GameManager instance = GameManager.Instance;
                CartUpgradeManager registered = instance != null ? instance.CartUpgrades : null;
                return registered != null ? registered : lastEnabled;
            }
        }

        public event Action<CartUpgradeId, int> OnUpgradeLevelChanged;
        public event Action OnUpgradesCommitted;

        public CartUpgradeCatalog Catalog => catalog;
        /// <summary>
        /// Prefers the wallet registered on GameManager; the serialized wallet is used only when
        /// there is no instance or no registered wallet.
        /// </summary>
        public UpgradePointWallet Wallet =>
            GameManager.Instance != null && GameManager.Instance.UpgradePoints != null
                ? GameManager.Instance.UpgradePoints
                : wallet;

        // 등록부에 다른 매니저가 올라 있으면 이 매니저는 네트워크 상태에 묶이지 않습니다.
        private bool IsShadowed
        {
            get
            {
                CartUpgradeManager owner = GameManager.Instance != null
                    ? GameManager.Instance.CartUpgrades
                    : null;
                return owner != null && owner != this;
            }
        }

        private void OnEnable() => lastEnabled = this;

        private void OnDisable()
        {
            if (lastEnabled == this) lastEnabled = null;
            Unbind();
        }

        private void Update()
        {
            // Rechecks the binding every advancing frame, so a new replication object or a change
            // of authority is picked up without an explicit call.
            if (SimulationTime.Advancing) RefreshBinding();
        }

        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private ICartNetworkState boundCarts;
        private bool boundAsAuthority;

        private void RefreshBinding()
        {
            // A shadowed manager binds to nothing, so it neither publishes its levels nor applies
            // replicated ones.
            ICartNetworkState candidate = IsShadowed ? null : CartReplication.Current;
            bool authority = HasAuthority;

            // When both the target and the role are unchanged, nothing happens; otherwise every
            // frame would publish again or read again.
            if (ReferenceEquals(boundCarts, candidate) && boundAsAuthority == authority) return;

            Unbind();
            // The role is recorded even when no candidate exists, so that a later call with a new
            // candidate still binds.
            boundAsAuthority = authority;
            if (candidate == null) return;

            boundCarts = candidate;
            boundCarts.OnUpgradesReplicated += ApplyReplicatedUpgrades;

            if (authority)
            {
                // 권위는 결정의 출처입니다. 자기 장부를 먼저 내보냅니다.
                PublishAllUpgrades();
            }
            else
            {
                // 클라이언트는 첫 이벤트를 기다리지 않고 현재 복제된 값을 바로 읽습니다.
                ApplyReplicatedUpgrades();
            }
        }

        private void Unbind()
        {
            if (boundCarts == null) return;
            boundCarts.OnUpgradesReplicated -= ApplyReplicatedUpgrades;
            boundCarts = null;
        }

        private void ApplyReplicatedUpgrades()
        {
            if (HasAuthority || boundCarts == null) return;

            // Snapshot of the totals before the rebuild, used to detect changes. Example:
            // committed 2 and pending 1 for one id is recorded as 3.
            var affected = new Dictionary<CartUpgradeId, int>(committedLevels);
            foreach (KeyValuePair<CartUpgradeId, int> pending in pendingLevels)
                affected[pending.Key] = GetTotalLevel(pending.Key);

            committedLevels.Clear();
            pendingLevels.Clear();

            for (int i = 0; i < boundCarts.UpgradeCount; i++)
            {
                UpgradeEntry entry = boundCarts.GetUpgrade(i);
                var id = (CartUpgradeId)entry.UpgradeId;
                if (entry.Level > 0) committedLevels[id] = entry.Level;
                // Ids seen only in replication get an old total of 0, so a newly replicated level
                // fires a change. Ids missing from replication keep their old total and are
                // compared against 0 afterwards.
                if (!affected.ContainsKey(id)) affected[id] = 0;
            }

            // 합계가 실제로 바뀐 업그레이드만 알립니다.
            foreach (KeyValuePair<CartUpgradeId, int> pair in affected)
            {
                // Example: old total 3 with replicated level 3 fires nothing; replicated level 4
                // fires (id, 4); an id that vanished fires (id, 0).
                if (pair.Value != GetTotalLevel(pair.Key))
                    OnUpgradeLevelChanged?.Invoke(pair.Key, GetTotalLevel(pair.Key));
            }
        }

        private void PublishAllUpgrades()
        {
            // Publishes every catalog entry, including those at level 0, so peers also receive
            // zeros for upgrades that were never bought.
            if (boundCarts == null || catalog == null) return;
            foreach (CartUpgradeDefinition definition in catalog.Upgrades)
            {
                if (definition != null)
                    boundCarts.PublishUpgrade((int)definition.Id, GetTotalLevel(definition.Id));
            }
        }

        public int GetCommittedLevel(CartUpgradeId id) => GetLevel(committedLevels, id);
        public int GetPendingLevel(CartUpgradeId id) => GetLevel(pendingLevels, id);
        /// <summary>
        /// The total includes unconfirmed purchases, so effects and the max-level check react as
        /// soon as an upgrade is bought.
        /// </summary>
        public int GetTotalLevel(CartUpgradeId id) => GetCommittedLevel(id) + GetPendingLevel(id);

        public bool HasPendingUpgrades => pendingLevels.Count > 0;

        /// <summary>
        /// Finishes in a single step; the coroutine shape only satisfies the initializer interface.
        /// </summary>
        public IEnumerator Initialize()
        {
            ResetRun();
            yield break;
        }

        /// <summary>
        /// 권위에서는 확정·대기 레벨을 모두 비우고 0을 알립니다.
        /// 권위가 아니면 복제된 값을 다시 읽습니다.
        /// </summary>
        public void ResetRun()
        {
            // Rebinding first makes sure the zeros published below reach the current replication
            // object.
            RefreshBinding();
            if (!HasAuthority)
            {
                ApplyReplicatedUpgrades();
                return;
            }
            if (committedLevels.Count == 0 && pendingLevels.Count == 0) return;

            // Takes the union of committed and pending ids without duplicates, so each id gets
            // exactly one zero notification and one zero publish.
            var changed = new List<CartUpgradeId>(committedLevels.Keys);
            foreach (CartUpgradeId id in pendingLevels.Keys)
            {
                if (!changed.Contains(id)) changed.Add(id);
            }

            committedLevels.Clear();
            pendingLevels.Clear();

            foreach (CartUpgradeId id in changed)
            {
                OnUpgradeLevelChanged?.Invoke(id, 0);
                boundCarts?.PublishUpgrade((int)id, 0);
            }
        }

        /// <summary>
        /// 권위에서 확정 레벨을 주어진 값으로 바꾸고 대기 중인 레벨은 버립니다.
        /// </summary>
        public void RestoreCommittedLevels(IReadOnlyDictionary<CartUpgradeId, int> levels)
        {
            // Clients ignore restores, because their levels come only from replication.
            if (!HasAuthority) return;
            RefreshBinding();

            // Previously levelled ids are kept in the set, so any id missing from the new map is
            // announced and published as 0.
            var changed = new HashSet<CartUpgradeId>(committedLevels.Keys);
            changed.UnionWith(pendingLevels.Keys);
            committedLevels.Clear();
            pendingLevels.Clear();

            foreach (KeyValuePair<CartUpgradeId, int> level in levels)
            {
                // Entries for None and non-positive levels are dropped, so no zero entry ever
                // enters the ledger.
                if (level.Key == CartUpgradeId.None || level.Value <= 0) continue;
                committedLevels[level.Key] = level.Value;
                changed.Add(level.Key);
            }

            foreach (CartUpgradeId id in changed)
            {
                OnUpgradeLevelChanged?.Invoke(id, GetCommittedLevel(id));
                boundCarts?.PublishUpgrade((int)id, GetCommittedLevel(id));
            }
        }

        public bool CanPurchase(CartUpgradeId id, out CartUpgradePurchaseBlockReason reason)
        {
            // Runs the same checks as the authority path of TryPurchase and reports the reason
            // without spending anything.
            reason = ResolvePurchase(id, out _, out _);
            return reason == CartUpgradePurchaseBlockReason.None;
        }

        public bool TryPurchase(CartUpgradeId id)
        {
            RefreshBinding();
            // On a client, true only means the request was sent, not that the upgrade was bought.
            if (!HasAuthority)
            {
                ICartNetworkState carts = CartReplication.Current;
                if (carts == null) return false;
                carts.RequestPurchaseUpgrade((int)id);
                return true;
            }

            CartUpgradeDefinition definition;
            int cost;
            if (ResolvePurchase(id, out definition, out cost) != CartUpgradePurchaseBlockReason.None)
                return false;

            bool wasPurchasing = purchaseInProgress;
            purchaseInProgress = true;
            try
            {
                // Spending is the last gate after ResolvePurchase. A failed spend returns false
                // and leaves every level untouched.
                if (!Wallet.TrySpend(cost)) return false;

                // The new level goes to pending, so it counts in the total right away but becomes
                // committed only on CommitPending.
                pendingLevels[id] = GetPendingLevel(id) + 1;
                CartRoster.Resolve(this)?.SellUpgrade((int)id);
                OnUpgradeLevelChanged?.Invoke(id, GetTotalLevel(id));
                boundCarts?.PublishUpgrade((int)id, GetTotalLevel(id));
                return true;
            }
            finally
            {
                purchaseInProgress = wasPurchasing;
            }
        }

        public float GetEffectiveValue(CartUpgradeEffect effect, float baseValue)
            => Accumulate(effect, baseValue, forCart: false, CartKind.Combine);

        /// <summary>
        /// 특정 종류의 카트를 대상으로 하는 업그레이드만 적용해 계산합니다.
        /// </summary>
        public float GetEffectiveValue(CartUpgradeEffect effect, float baseValue, CartKind cart)
            => Accumulate(effect, baseValue, forCart: true, cart);

        private float Accumulate(CartUpgradeEffect effect, float baseValue, bool forCart, CartKind cart)
        {
            // With no catalog or no effect, the base value passes through unchanged.
            if (catalog == null || effect == CartUpgradeEffect.None) return baseValue;

            float value = baseValue;
            // Definitions are applied in catalog order, and each one receives the value produced
            // by the one before it.
            for (int i = 0; i < catalog.Count; i++)
            {
                CartUpgradeDefinition definition = catalog.Upgrades[i];
                // The overload without a cart uses only upgrades that target no cart, so its
                // CartKind.Combine argument is never compared. The other overload uses only
                // upgrades that target exactly the given cart.
                if (definition == null || !definition.AppliesTo(effect) || definition.TargetsCart != forCart)
                    continue;
                if (forCart && definition.TargetCart != cart) continue;

                int level = GetTotalLevel(definition.Id);
                // Upgrades that have not been bought are skipped, so they cannot change the value.
                if (level <= 0) continue;
                value = definition.ApplyTo(effect, value, level);
            }
            return value;
        }

        // 환불은 없습니다. 호출부를 위해 아무것도 하지 않는 값을 돌려줍니다.

        public int GetRefundValue(CartUpgradeId id) => 0;
        public int GetTotalRefundValue() => 0;
        public bool TryRefundOne(CartUpgradeId id) => false;
        public int RefundEverything() => 0;

        /// <summary>대기 중인 레벨을 확정 목록으로 옮기고 옮긴 수를 돌려줍니다.</summary>
        public int CommitPending()
        {
            if (!HasAuthority) return 0;
            if (pendingLevels.Count == 0) return 0;

            int count = 0;
            foreach (KeyValuePair<CartUpgradeId, int> pair in pendingLevels)
            {
                // Example: committed 1 and pending 2 become committed 3, and the count grows by 2.
                committedLevels[pair.Key] = GetCommittedLevel(pair.Key) + pair.Value;
                count += pair.Value;
            }
            pendingLevels.Clear();

            // No per-upgrade event is raised and nothing is published here, because every total is
            // the same before and after the commit.
            OnUpgradesCommitted?.Invoke();
            return count;
        }

        private CartUpgradePurchaseBlockReason ResolvePurchase(
            CartUpgradeId id,
            out CartUpgradeDefinition definition,
            out int cost)
        {
            definition = null;
            cost = 0;

            // Checks run in a fixed order and return the first blocking reason, so a missing
            // catalog hides every later problem.
            if (catalog == null) return CartUpgradePurchaseBlockReason.NoCatalog;
            if (Wallet == null) return CartUpgradePurchaseBlockReason.NoWallet;
            if (!catalog.TryGet(id, out definition)) return CartUpgradePurchaseBlockReason.UnknownUpgrade;

            CartRoster roster = CartRoster.Resolve(this);
            // A missing roster does not block the purchase; only an existing roster that does not
            // offer the id does.
            if ((object)roster != null && !roster.IsUpgradeOffered((int)id, this))
                return CartUpgradePurchaseBlockReason.NotOffered;

            int currentLevel = GetTotalLevel(id);
            if (currentLevel >= definition.MaxLevel) return CartUpgradePurchaseBlockReason.MaxLevelReached;
            // The cost is looked up at the current total level, which is the price of the next
            // level.
            if (!definition.TryGetUpgradeCost(currentLevel, out cost))
                return CartUpgradePurchaseBlockReason.NoLevelData;
            return Wallet.CanAfford(cost)
                ? CartUpgradePurchaseBlockReason.None
                : CartUpgradePurchaseBlockReason.NotEnoughPoints;
        }

        private static int GetLevel(Dictionary<CartUpgradeId, int> levels, CartUpgradeId id)
            => levels.TryGetValue(id, out int level) ? level : 0;
    }
}
