/*
 * Keeps the train formation for the current run. That formation is the catalog's base carts, the
 * carts bought at the maintenance shop, the horse stages that add optional slots, and the purchase
 * and upgrade stock drawn for each stop. Only the authority changes state. Each change ends in
 * Publish, which pushes the stocks and roster to the CartNetworkState instance that Update binds
 * once simulation time advances. Clients take the state through ApplyReplicatedRoster or
 * ApplyDedicatedRoster and raise OnRosterChanged when the roster, owned carts or horses differ.
 * Carts, upgrades and horses bought at a stop stay pending, and can be cancelled for a refund,
 * until CommitDeparture confirms them. OwnedCart is an immutable value whose With methods return
 * changed copies, and the serializable classes and CartShopOffer describe shop entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using UnityEngine;

using ProtoOwnedCart = CallaDex.Network.Proto.OwnedCart;

namespace CallaDex.Cart
{
    /// <summary>
    /// 현재 열차 편성의 단일 권위. 기본 명부는 비우고 시작하므로 정리 전에는 이 명부가 비어 있다.
    /// </summary>
    public class CartRoster : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Formation order: the catalog's base kinds, then the equipped owned kinds in purchase
        /// order as RebuildEquipped lays them out. TryAdd appends to the end of this list directly.
        /// </summary>
        readonly List<CartKind> carts = new List<CartKind>();
        /// <summary>
        /// Bought carts, equipped or not. TryAdd refuses a kind already in this list, so it holds
        /// at most one entry per kind.
        /// </summary>
        readonly List<OwnedCart> owned = new List<OwnedCart>();
        /// <summary>
        /// A struct replaced as a whole by each draw, by ResetRun and by replicated state from the
        /// server.
        /// </summary>
        CartUpgradeStock upgradeStock;
        public const int BaseOptionalSlotLimit = 2;
        public const int MaxCartCount = 7;
        public CartUpgradeStock UpgradeStock => upgradeStock;

        /// <summary>권위 전용: 덱 합류는 구판매 배급 중(확장으로 확보된 줄 확인 뒤)에만.</summary>
        public bool ExpansionOffered => upgradeStock.Initialized && upgradeStock.ExpansionReserved && IsFull
            && MaintenanceShopRules.IsHorseUnlocked(HorseStage + 1, CompletedSegments);

        /// <summary>권위 전용. 포트 배급 중이 아니면 합류시키지 않는다(진출 구매는 점이 지킨다).</summary>
        public bool TryBuyExpansion(int expectedStage, UpgradePointWallet wallet)
        {
            // The expected stage rejects stale or repeated requests. With HorseStage 1 the request
            // must name 2, and a second identical request sees HorseStage 2 and fails.
            return expectedStage == HorseStage + 1 && ExpansionOffered && TryBuyHorse(wallet);
        }
        public bool TryCancelExpansion(int expectedStage, UpgradePointWallet wallet)
        {
            // Cancelling names the current top stage. With HorseStage 2 only a request for 2
            // passes, and TryCancelHorse still requires that horse to be pending.
            return expectedStage == HorseStage && TryCancelHorse(wallet);
        }

        /// <summary>구판 확보 여부 점검. 이미 품절이면 없던 기회를 쥐여주지 않는다(서버가 믿는 줄의 사본 유지).</summary>
        void RefreshExpansionReservation()
        {
            // This only ever sets the reservation, and only once the stock is drawn, the optional
            // slots are full and the next horse is unlocked. Clearing it is left to
            // ReserveExpansionSlot(false).
            if (!upgradeStock.Initialized || upgradeStock.ExpansionReserved || !IsFull
                || !MaintenanceShopRules.IsHorseUnlocked(HorseStage + 1, CompletedSegments)) return;
            upgradeStock.ExpansionReserved = true;
        }
        public static CartRoster Resolve(Component owner)
        {
            // When a GameManager exists, its roster is returned as it is, even if null, and the
            // owner is never looked at.
            if (GameManager.Instance != null) return GameManager.Instance.CartRoster;
            // Otherwise the roster on the owner itself is used, then the first roster found in the
            // owner's scene. The result is null for a null owner or when no roster matches.
            return owner != null && owner.TryGetComponent<CartRoster>(out var direct)
                ? direct : Array.Find(FindObjectsByType<CartRoster>(FindObjectsSortMode.None),
                    roster => owner != null && roster.gameObject.scene == owner.gameObject.scene);
        }

        [Tooltip("수레 종류별 프리팹과 기본 편성 여부. 비우면 명부가 빈 채로 시작한다.")]
        [SerializeField] CartCatalog catalog;

        /// <summary>
        /// Fallback instance id counter. Pre-increment makes the first id 1, which keeps 0 free;
        /// TryFormationAction rejects instance id 0.
        /// </summary>
        ulong localInstanceId;
        /// <summary>
        /// Fallback draw seed, used only when no active run ledger supplies a run seed. ResetRun
        /// renews it from the clock.
        /// </summary>
        ulong purchaseSeed = (ulong)DateTime.UtcNow.Ticks;
        CartPurchaseStock purchaseStock;
        public void BeginUpgradeStock(CartUpgradeManager manager)
        {
            // Clamped to at least 1, so segments 0 and 1 both count as visit 1. A new draw happens
            // only when this number differs from the stock's Visit, so repeated calls at one stop
            // keep the first draw.
            uint visit = (uint)Math.Max(1, CompletedSegments);
            if (!HasAuthority || upgradeStock.Visit == visit
                || catalog == null || manager?.Catalog == null) return;

            var offers = new List<CartShopOffer>();
            CartShopCatalog.CollectUpgrades(this, manager, offers);
            var authority = AdvanceLink.Current.Authority;
            // The advance authority's run seed is used while its ledger reports an active run;
            // otherwise the local purchaseSeed is used.
            var seed = authority != null && authority.Ledger.IsRunActive
                ? authority.RunSeed : purchaseSeed;
            upgradeStock = CartUpgradeStock.Draw(seed, visit, offers);
            Publish();
        }
        public void ApplyUpgradeStock(CartUpgradeStock stock)
        {
            // The authority owns its stock and ignores incoming copies. An unchanged stock skips
            // the view refresh.
            if (HasAuthority || upgradeStock.Equals(stock)) return;
            upgradeStock = stock;
            CartUpgradeStockView.RefreshAll();
            CartPurchaseStockView.RefreshAll();
        }

        /// <summary>권위 전용: 구판 확보 줄 갱신(true=확보 유지, false=해제). 값이 바뀔 때만 발행한다.</summary>
        public void ReserveExpansionSlot(bool reserve)
        {
            // Ignored before a draw and when the flag already has the requested value, so Publish
            // runs only on a real change.
            if (!HasAuthority || !upgradeStock.Initialized || upgradeStock.ExpansionReserved == reserve) return;
            upgradeStock.ExpansionReserved = reserve;
            Publish();
        }
        public bool IsUpgradeOffered(int key, CartUpgradeManager manager)
        {
            // Before any draw every upgrade counts as offered, even while trading is closed.
            if (!upgradeStock.Initialized) return true;
            // Falls back to an upgrade manager on the same object when the caller passes none.
            manager = manager != null ? manager : GetComponent<CartUpgradeManager>();
            // The key must be in the drawn stock, with trading open, before candidates are
            // checked.
            if (!CanTrade || !upgradeStock.TryGet(key, out var selected)) return false;
            var offers = new List<CartShopOffer>();
            CartShopCatalog.CollectUpgrades(this, manager, offers);
            // Candidates are collected again now, and the drawn selection must still equal one of
            // them, so a drawn entry that no longer qualifies is refused.
            return offers.Exists(candidate => CartUpgradeSelection.From(candidate).Equals(selected));
        }
        public void SellUpgrade(int key)
        {
            // A key missing from the stock is ignored, and nothing is published.
            if (!HasAuthority || !upgradeStock.TryGet(key, out _)) return;
            upgradeStock.Sell(key);
            Publish();
        }

        /// <summary>말 한 마리의 값. 1이 처음 사는 말이다.</summary>
        public static int MaxHorseStage => MaintenanceShopRules.MaxHorseStage;

        /// <summary>확정된 말 값 + 대기 중인 말 값. 출발 정산 전까지 둘은 같은 현장의 화면에 함께 보인다.</summary>
        public int HorseStage => horseConfirmed + horsePending;
        /// <summary>
        /// The part of HorseStage bought at this stop and not yet confirmed. For example, one
        /// confirmed and one pending horse give HorseStage 2 and HorsePending 1.
        /// </summary>
        public int HorsePending => horsePending;

        /// <summary>처음 시작하면 구매 2칸이 생기고, 말 한 마리가 값 1을 만들어 각각 1칸을 늘린다.</summary>
        public int OptionalSlotLimit => 2 + HorseStage;

        /// <summary>정산에 들어갈 칸(확정 말 + 대기 말)이 빈 곳 없이 다 찼는지.</summary>
        public bool IsFull => EquippedOptionalCount >= OptionalSlotLimit;
        /// <summary>
        /// Segment source, in priority order: the test override; a welcomed dedicated session's run
        /// segment (0 with no run); GameManager.CurrentStageIndex; then 0.
        /// </summary>
        public int CompletedSegments => completedSegmentsOverride != null
            ? completedSegmentsOverride()
            : DedicatedSessionClient.Active != null && DedicatedSessionClient.Active.IsWelcomed
            ? (AdvanceLink.Session.Run == null ? 0 : (int)AdvanceLink.Session.Run.Segment)
            : GameManager.Instance != null ? GameManager.Instance.CurrentStageIndex : 0;

        /// <summary>
        /// Replaces every other source from then on. No shown member clears it.
        /// </summary>
        public void SetCompletedSegmentsForTest(int completed) => completedSegmentsOverride = () => completed;

        /// <summary>
        /// Null unless set by SetCompletedSegmentsForTest.
        /// </summary>
        Func<int> completedSegmentsOverride;
        /// <summary>
        /// Horses confirmed by CommitDeparture. Together with horsePending it makes HorseStage,
        /// which ApplyHorseState keeps within 0..MaxHorseStage.
        /// </summary>
        int horseConfirmed;
        /// <summary>
        /// Horses bought at this stop. Only these can be cancelled.
        /// </summary>
        int horsePending;

        public CartPurchaseStock PurchaseStock => purchaseStock;
        /// <summary>이 방문에 이 수레가 나와 있는지. TryPurchase의 권위 검사와 말이 같다 — UI·선도 제출은 이 답으로 보인다.</summary>
        public bool IsPurchaseOffered(CartKind kind)
        {
            // Once drawn, the stock answers alone. Before a draw, non-demo builds allow every
            // kind, and demo builds check the collected purchase candidates.
            if (purchaseStock.Initialized) return purchaseStock.Offers(kind);
            if (!DemoBuild.Enabled) return true;
            var offers = new List<CartShopOffer>();
            CartShopCatalog.CollectPurchases(this, offers);
            return offers.Exists(offer => offer.Kind == (int)kind);
        }

        public void BeginPurchaseStock()
        {
            uint visit = (uint)Math.Max(1, CompletedSegments);
            // Same per-visit guard as BeginUpgradeStock, but it needs only the catalog, not an
            // upgrade manager.
            if (!HasAuthority || purchaseStock.Visit == visit || catalog == null) return;

            var offers = new List<CartShopOffer>();
            CartShopCatalog.CollectPurchases(this, offers);
            var authority = AdvanceLink.Current.Authority;
            var seed = authority != null && authority.Ledger.IsRunActive
                ? authority.RunSeed : purchaseSeed;
            purchaseStock = CartPurchaseStock.Draw(seed, visit, offers);
            Publish();
        }

        public void ApplyPurchaseStock(CartPurchaseStock stock)
        {
            // Same rule as ApplyUpgradeStock: the authority keeps its own stock, and an equal copy
            // causes no refresh.
            if (HasAuthority || purchaseStock.Equals(stock)) return;
            purchaseStock = stock;
            CartPurchaseStockView.RefreshAll();
        }
        public int EquippedOptionalCount
        {
            get
            {
                // Only equipped owned carts take an optional slot. Base carts and unequipped owned
                // carts do not.
                int count = 0;
                foreach (var c in owned) if (c.Equipped) count++;
                return count;
            }
        }

        /// <summary>상점 편성을 바꿀 수 있는 시간인지: 항상 권위 쪽에서 확인. 클라이언트는 로컬 덮개 존재로 추정.</summary>
        public bool CanTrade
        {
            get
            {
                // On the authority with a GameManager, trading is open only while the game waits
                // for maintenance departure.
                if (HasAuthority && GameManager.Instance != null && !GameManager.Instance.AwaitingMaintenanceDeparture)
                    return false;
                // Any MaintenanceContext in the scene that is departing closes trading. A client
                // with no context at all cannot trade, while the authority can.
                bool anyContext = false;
                foreach (var context in FindObjectsByType<CallaDex.Stage.MaintenanceContext>(FindObjectsSortMode.None))
                {
                    anyContext = true;
                    if (context.IsDeparting) return false;
                }
                return HasAuthority || anyContext;
            }
        }

        /// <summary>
        /// Live read-only views. They reflect later changes without a new read.
        /// </summary>
        public IReadOnlyList<CartKind> Carts => carts;
        public IReadOnlyList<OwnedCart> Owned => owned;
        public event Action OnRosterChanged;

        public bool Owns(CartKind kind)
        {
            foreach (var cart in owned) if (cart.Kind == kind) return true;
            return false;
        }
        public CartCatalog Catalog => catalog;
        /// <summary>
        /// Static, so every roster instance sees the same authority flag.
        /// </summary>
        static bool HasAuthority => NetworkAuthority.IsAuthority;
        /// <summary>
        /// True when GameManager registers a different roster. A shadowed instance never binds to
        /// network state.
        /// </summary>
        bool IsShadowed
        {
            get
            {
                var game = GameManager.Instance;
                var authoritative = game != null ? game.CartRoster : null;
                return authoritative != null && authoritative != this;
            }
        }

        /// <summary>
        /// Set once by Update and cleared only in OnDestroy, so binding happens a single time per
        /// instance.
        /// </summary>
        CartNetworkState boundCarts;

        void Update()
        {
            // Binding waits until simulation time advances.
            if (!SimulationTime.Advancing) return;
            if (boundCarts != null || IsShadowed) return;
            var network = CartNetworkState.Instance;
            if (network == null) return;

            boundCarts = network;
            // Subscribe first so that no replication arriving after this point is missed.
            network.OnRosterReplicated += ApplyReplicatedRoster;
            if (HasAuthority)
            {
                // 붙기 전 만들어진 명부를 이제야 발행한다(서버의 시작·출발 정산). 방문자는 곧 들어 온 사본을 받는다.
                Publish();
            }
            else
            {
                // The client reads the current replicated state at once, because it may have
                // arrived before this binding existed.
                ApplyReplicatedRoster();
            }
        }

        void OnDestroy()
        {
            // Nothing to detach if Update never bound.
            if (boundCarts == null) return;
            boundCarts.OnRosterReplicated -= ApplyReplicatedRoster;
            boundCarts = null;
        }

        void ApplyReplicatedRoster()
        {
            // Clients only, and only once bound. Before that, ResetRun's call does nothing.
            if (HasAuthority || boundCarts == null) return;

            // Stocks are applied first; each of those calls refreshes its own views.
            ApplyUpgradeStock(boundCarts.UpgradeStock);
            ApplyPurchaseStock(boundCarts.PurchaseStock);
            bool ownedChanged = boundCarts.TryReadOwned(owned);
            bool carsChanged = boundCarts.TryReadRoster(carts);
            // ApplyHorseState runs only when TryReadHorses succeeds, and it returns false for
            // invalid or unchanged values.
            bool horseChanged = boundCarts.TryReadHorses(out int newStage, out int newPending)
                && ApplyHorseState(newStage, newPending);
            // The purchase view refreshes on every replication, even when nothing below changed.
            CartPurchaseStockView.RefreshAll();
            if (!ownedChanged && !carsChanged && !horseChanged) return;
            OnRosterChanged?.Invoke();
        }

        public IEnumerator Initialize()
        {
            // Initialization is just a run reset, finished within the first step of the coroutine.
            ResetRun();
            yield break;
        }

        public void ResetRun()
        {
            // On a client, a reset means re-reading the replicated state. Local lists are left as
            // they are.
            if (!HasAuthority)
            {
                ApplyReplicatedRoster();
                return;
            }

            // 정리 중의 다음 번 런도 앞 번의 열차·상점·진행 카운터를 이어받지 않는다.
            var formationKinds = new List<CartKind>(carts);
            bool hadOwnedCarts = owned.Count > 0;
            bool hadBoughtHorse = HorseStage > 0;
            // Both stocks return to their default values and the fallback seed is renewed, so the
            // next BeginPurchaseStock and BeginUpgradeStock draw again.
            purchaseStock = default;
            upgradeStock = default;
            purchaseSeed = (ulong)System.DateTime.UtcNow.Ticks;
            horseConfirmed = 0;
            horsePending = 0;
            owned.Clear();
            if (catalog == null)
            {
                Debug.LogWarning($"{nameof(CartRoster)}: 목록이 연결되지 않아 명부가 빈 채로 시작한다. 열차는 씬에 놓인 기본 편성만 쓴다.", this);
                carts.Clear();
            }
            else
            {
                // With a catalog, the formation becomes the base carts that the catalog collects
                // into the list.
                catalog.CollectBaseFormation(carts);
            }
            // Publishing happens before the event, so listeners read state that has already been
            // sent.
            Publish();
            // 편성 자체가 같으면 바꿀 화면이 없다. 열차는 같은 칸을 복제해 쓰고 수레표도 같은 자리에 머문다.
            if (hadOwnedCarts || hadBoughtHorse || !SameKinds(formationKinds, carts)) OnRosterChanged?.Invoke();
        }

        /// <summary>
        /// The comparison is order-sensitive: [A,B] and [B,A] differ.
        /// </summary>
        static bool SameKinds(List<CartKind> a, List<CartKind> b)
        {
            if (a.Count != b.Count) return false;
            for (int i = 0; i < a.Count; i++) if (a[i] != b[i]) return false;
            return true;
        }

        public bool Contains(CartKind kind) => carts.Contains(kind);

        /// <summary>전용 방문자에게는 서버 명부를 사용자 표에 옮기는 약한 적용이다. 로컬에서는 쓰지 않는다.</summary>
        public void ApplyDedicatedRoster(IList<int> kinds) => ApplyDedicatedRoster(kinds, null);
        public void ApplyDedicatedRoster(IList<int> kinds, IList<ProtoOwnedCart> ownedCarts) =>
            ApplyDedicatedRoster(kinds, ownedCarts, 0, 0);
        public void ApplyDedicatedRoster(IList<int> kinds, IList<ProtoOwnedCart> ownedCarts, uint horseStage, uint horsePending)
        {
            // Clients only. A null kinds list drops the whole update, owned carts and horses
            // included.
            if (HasAuthority || kinds == null) return;
            bool horseChanged = ApplyHorseState((int)horseStage, (int)horsePending);
            // A different count marks owned as changed. Otherwise each field is compared by index
            // until the first difference.
            bool ownedChanged = ownedCarts != null && owned.Count != ownedCarts.Count;
            for (int i = 0; !ownedChanged && ownedCarts != null && i < owned.Count; i++)
            {
                var a = owned[i];
                var b = ownedCarts[i];
                ownedChanged = (int)a.Kind != b.Kind || a.InstanceId != b.InstanceId || a.Equipped != b.Equipped ||
                    a.PurchaseOrder != b.PurchaseOrder || a.Upgraded != b.Upgraded ||
                    a.UpgradePending != b.UpgradePending || a.Pending != b.Pending;
            }
            // A supplied list always replaces owned, even when equal. The single-argument overload
            // passes null and leaves owned untouched.
            if (ownedCarts != null)
            {
                owned.Clear();
                foreach (var cart in ownedCarts)
                {
                    owned.Add(new OwnedCart((CartKind)cart.Kind, cart.InstanceId,
                        cart.Equipped, cart.PurchaseOrder, cart.Upgraded, cart.UpgradePending,
                        cart.Pending));
                }
            }

            // kindsChanged is true when carts match kinds element by element. In that branch the
            // event fires only if owned carts or horses differ.
            bool kindsChanged = carts.Count == kinds.Count;
            for (int i = 0; kindsChanged && i < carts.Count; i++) kindsChanged = (int)carts[i] == kinds[i];
            if (kindsChanged)
            {
                if (ownedChanged || horseChanged)
                {
                    CartPurchaseStockView.RefreshAll();
                    OnRosterChanged?.Invoke();
                }
                return;
            }

            // Different kinds replace the formation and always raise the event.
            carts.Clear();
            foreach (var k in kinds) carts.Add((CartKind)k);
            CartPurchaseStockView.RefreshAll();
            OnRosterChanged?.Invoke();
        }
        bool ApplyHorseState(int stage, int pending)
        {
            // Invalid pairs are rejected: stage 2 with pending 3, or any stage above
            // MaxHorseStage.
            if (pending > stage || stage > MaxHorseStage) return false;
            if (HorseStage == stage && horsePending == pending) return false;
            horsePending = pending;
            // The confirmed count is derived from the pair: stage 3 with pending 1 gives 2
            // confirmed horses.
            horseConfirmed = stage - pending;
            return true;
        }

        public bool TryBuyHorse()
        {
            return TryBuyHorse(GameManager.Instance != null ? GameManager.Instance.UpgradePoints : null);
        }
        public bool TryBuyHorse(UpgradePointWallet wallet)
        {
            // Demo builds never sell horses.
            if (DemoBuild.Enabled) return false;
            // Once an upgrade stock exists, a horse is sold only through the expansion offer.
            // TrySpend comes last, so points are taken only after every other check passes.
            if (!HasAuthority || !CanTrade || (upgradeStock.Initialized && !ExpansionOffered)
                || wallet == null || HorseStage >= MaxHorseStage || wallet.Balance < 0
                || !MaintenanceShopRules.IsHorseUnlocked(HorseStage + 1, CompletedSegments)
                || !wallet.TrySpend(MaintenanceShopRules.HorsePrice(HorseStage + 1))) return false;
            // A new horse is pending, so it can be cancelled until departure.
            horsePending++;
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        public bool TryCancelHorse()
        {
            return TryCancelHorse(GameManager.Instance != null ? GameManager.Instance.UpgradePoints : null);
        }

        /// <summary>
        /// Returns the last horse bought at this stop and refunds its price. A confirmed horse, or
        /// one whose slot holds an equipped cart, stays.
        /// </summary>
        public bool TryCancelHorse(UpgradePointWallet wallet)
        {
            // Refused unless every equipped cart still fits after losing a slot. With HorseStage 1
            // the limit is 3, and 3 equipped carts exceed 3-1, so the cancel fails.
            if (!HasAuthority || !CanTrade || wallet == null || horsePending <= 0
                || EquippedOptionalCount > OptionalSlotLimit - 1) return false;
            // The price is read for the current top stage before the decrement, which is the stage
            // TryBuyHorse priced as HorseStage+1.
            int price = MaintenanceShopRules.HorsePrice(HorseStage);
            horsePending--;
            if (price > 0) wallet.Refund(price);
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        /// <summary>출발 정산. 확정된 말 값과 대기 중이던 말을 모두 확정한다.</summary>
        public bool CommitDeparture()
        {
            if (!HasAuthority) return false;
            // Pending horses count as a change even when no owned cart needs confirming.
            bool changed = horsePending > 0;
            horseConfirmed += horsePending;
            horsePending = 0;
            for (int i = 0; i < owned.Count; i++)
            {
                // Carts with no pending purchase and no pending upgrade are left as they are.
                if (!owned[i].UpgradePending && !owned[i].Pending) continue;
                owned[i] = owned[i].Confirmed();
                changed = true;
            }
            // Nothing pending means no publish and no event.
            if (!changed) return false;
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        /// <summary>이번 런에 상점에서 들인 칸(시작하면서 명부에 놓인 기본 편성은 뺀다).</summary>
        public IEnumerable<CartKind> PurchasedCarts
        {
            get
            {
                // Walks the formation list, so unequipped owned carts are not included. Without a
                // catalog every entry counts as purchased.
                for (int i = 0; i < carts.Count; i++)
                    if (catalog == null || !catalog.IsBaseFormation(carts[i])) yield return carts[i];
            }
        }

        /// <param name="pending">true면 이번 정류장에서 구매 대기 중인 수레(정산까지 적재 확정 전).</param>
        public bool TryAdd(CartKind kind, bool pending = false)
        {
            return TryAdd(kind, pending, false);
        }

        /// <summary>
        /// Restoring skips the full-slots check but still refuses base kinds and kinds already
        /// owned.
        /// </summary>
        internal bool RestorePurchasedCart(CartKind kind) => TryAdd(kind, false, true);

        bool TryAdd(CartKind kind, bool pending, bool restoring)
        {
            if (!HasAuthority) return false;
            // 목록에 없는 종류는 명부에 싣지 않는다.
            if (catalog == null || !catalog.TryGet(kind, out _))
            {
                Debug.LogWarning($"{nameof(CartRoster)}: {kind}가 목록에 없어 명부에 넣지 않는다.", this);
                return false;
            }
            // Pending additions must also be on offer at this stop.
            if (catalog.IsBaseFormation(kind) || (!restoring && IsFull) || Owns(kind) || (pending && !IsPurchaseOffered(kind))) return false;
            var localAuthority = AdvanceLink.Current.Authority;
            // The ledger issues the id when an advance authority exists; otherwise the local
            // counter does.
            ulong instanceId = localAuthority != null
                ? localAuthority.Ledger.NextInstanceId()
                : ++localInstanceId;
            // One above the highest order: owned orders 1 and 3 give 4. Gaps left by removals are
            // not reused.
            uint order = 1;
            foreach (var cart in owned) if (cart.PurchaseOrder >= order) order = cart.PurchaseOrder + 1;
            // A new cart is always equipped and not upgraded.
            owned.Add(new OwnedCart(kind, instanceId, true, order, false, false, pending));
            carts.Add(kind);
            // 포트에서 직접 골랐다면 배급 줄에서 빠진다.
            if (pending && purchaseStock.Initialized) purchaseStock.Sell(kind);
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        public bool TryPurchase(CartKind kind, UpgradePointWallet wallet)
        {
            // The pre-checks repeat most of TryAdd's checks so that no points are spent on a
            // request that would be refused.
            if (!HasAuthority
                || (GameManager.Instance != null && !GameManager.Instance.AwaitingMaintenanceDeparture)
                || wallet == null || wallet.Balance < 0
                || !MaintenanceShopRules.IsCartUnlocked(kind, CompletedSegments) || catalog == null
                || !catalog.TryGet(kind, out _) || catalog.IsBaseFormation(kind) || Owns(kind)
                || IsFull || !CanTrade || !IsPurchaseOffered(kind)) return false;
            int price = MaintenanceShopRules.CartPrice(kind);
            // A kind priced at zero or below is never sold.
            if (price <= 0 || !wallet.TrySpend(price)) return false;
            // If TryAdd still refuses after the spend, the full price is refunded.
            if (TryAdd(kind, true)) return true;
            wallet.Refund(price);
            return false;
        }

        public bool TryBuyCartUpgrade(CartKind kind, UpgradePointWallet wallet)
        {
            // The index is found first because the checks below read the owned entry.
            int index = owned.FindIndex(cart => cart.Kind == kind);
            if (!HasAuthority
                || (GameManager.Instance != null && !GameManager.Instance.AwaitingMaintenanceDeparture)
                || wallet == null || wallet.Balance < 0 || index < 0 ||
                !Contains(kind) || !owned[index].Equipped
                || !MaintenanceShopRules.IsCartUpgradeUnlocked(kind, CompletedSegments) || !CanTrade
                || !IsUpgradeOffered(100 + (int)kind, CartUpgradeManager.Active)
                || owned[index].Upgraded || owned[index].UpgradePending
                || !wallet.TrySpend(MaintenanceShopRules.CartUpgradePrice(kind))) return false;
            // Upgraded stays false until CommitDeparture turns the pending upgrade into a
            // confirmed one.
            owned[index] = owned[index].WithUpgrade(false, true);
            upgradeStock.Sell(100 + (int)kind);
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }
        public bool IsCartUpgraded(CartKind kind) => owned.Exists(cart => cart.Kind == kind && cart.Upgraded);
        public bool HasPendingCartUpgrade(CartKind kind) => owned.Exists(cart => cart.Kind == kind && cart.UpgradePending);

        /// <summary>
        /// Takes back a cart bought at this stop: it leaves the roster, its stand offers it again
        /// and the price (with a pending upgrade's price) is refunded. Confirmed carts stay.
        /// </summary>
        public bool TryCancelPurchase(CartKind kind, UpgradePointWallet wallet)
        {
            // Only a cart bought at this stop can be taken back.
            int index = owned.FindIndex(cart => cart.Kind == kind && cart.Pending);
            if (!HasAuthority || !CanTrade || wallet == null || index < 0) return false;
            bool upgradePending = owned[index].UpgradePending;
            owned.RemoveAt(index);
            // Rebuilding drops the kind from the formation and keeps the other equipped carts in
            // purchase order.
            RebuildEquipped();
            // The first two purchase stock slots are checked. Clearing the bit for this kind's
            // slot puts it on sale again; slot 1 clears mask bit 0b10.
            for (int slot = 0; slot < 2; slot++)
                if (purchaseStock.KindAt(slot) == (int)kind) purchaseStock.SoldMask &= (byte)~(1 << slot);
            if (upgradePending) UnsellUpgrade(100 + (int)kind);
            // Prices are read now: the cart price, plus the upgrade price when an upgrade was
            // pending.
            int refund = MaintenanceShopRules.CartPrice(kind)
                + (upgradePending ? MaintenanceShopRules.CartUpgradePrice(kind) : 0);
            if (refund > 0) wallet.Refund(refund);
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        /// <summary>이번 정류장에서 산 수레 강화를 되돌리고 값을 돌려준다. 확정된 강화는 남는다.</summary>
        public bool TryCancelCartUpgrade(CartKind kind, UpgradePointWallet wallet)
        {
            int index = owned.FindIndex(cart => cart.Kind == kind && cart.UpgradePending);
            if (!HasAuthority || !CanTrade || wallet == null || index < 0) return false;
            // The confirmed Upgraded flag is kept, and only the pending flag is cleared.
            owned[index] = owned[index].WithUpgrade(owned[index].Upgraded, false);
            UnsellUpgrade(100 + (int)kind);
            int refund = MaintenanceShopRules.CartUpgradePrice(kind);
            if (refund > 0) wallet.Refund(refund);
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        void UnsellUpgrade(int key)
        {
            // The three upgrade stock slots are checked, and the matching one is marked unsold
            // again.
            for (int slot = 0; slot < 3; slot++)
                if (upgradeStock.At(slot).Key == key) upgradeStock.SoldMask &= (byte)~(1 << slot);
        }

        /// <summary>보유한 수레를 열차에서 내린다. 수레는 명부에 남아 다시 달 수 있다.</summary>
        public bool TryUnequip(CartKind kind)
        {
            int index = owned.FindIndex(cart => cart.Kind == kind && cart.Equipped);
            // Works on pending and confirmed carts alike, with no refund. The cart stays in owned.
            if (!HasAuthority || !CanTrade || index < 0) return false;
            owned[index] = owned[index].WithEquipped(false);
            RebuildEquipped();
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        /// <summary>내려 둔 수레를 빈 칸이 있을 때 다시 단다.</summary>
        public bool TryEquip(CartKind kind)
        {
            int index = owned.FindIndex(cart => cart.Kind == kind && !cart.Equipped);
            // Re-equipping needs a free optional slot.
            if (!HasAuthority || !CanTrade || index < 0 || IsFull) return false;
            owned[index] = owned[index].WithEquipped(true);
            RebuildEquipped();
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Only the Cancel action is handled, and only for a nonzero instance id that matches the
        /// owned entry for this kind. Every other action returns false.
        /// </summary>
        public bool TryFormationAction(CartKind kind, ulong instanceId, int action, UpgradePointWallet wallet)
        {
            if (!CanTrade || instanceId == 0 ||
                !owned.Exists(cart => cart.Kind == kind && cart.InstanceId == instanceId)) return false;
            return action == (int)Network.FormationChange.Cancel && TryCancelPurchase(kind, wallet);
        }

        void RebuildEquipped()
        {
            carts.Clear();
            // Without a catalog the formation holds only equipped owned carts.
            catalog?.CollectBaseFormation(carts);
            // 구매 순서대로 둔다(팔아도 남은 칸의 순서를 지킨다).
            owned.Sort((a, b) => a.PurchaseOrder.CompareTo(b.PurchaseOrder));
            foreach (var cart in owned) if (cart.Equipped) carts.Add(cart.Kind);
        }

        public bool TryRemove(CartKind kind)
        {
            // Removes the first owned entry of the kind without a refund or a CanTrade check,
            // whether pending or confirmed.
            if (!HasAuthority) return false;
            if (catalog != null && catalog.IsBaseFormation(kind))
            {
                Debug.LogWarning($"{nameof(CartRoster)}: {kind}는 무료 기본 시설이라 뺄 수 없다.", this);
                return false;
            }
            int index = owned.FindIndex(cart => cart.Kind == kind);
            if (index < 0) return false;
            owned.RemoveAt(index);
            RebuildEquipped();
            Publish();
            OnRosterChanged?.Invoke();
            return true;
        }

        void Publish()
        {
            if (!HasAuthority) return;
            // The reservation is refreshed first, so the published upgrade stock carries it.
            RefreshExpansionReservation();
            // Before binding, nothing is sent, but the views below still refresh.
            boundCarts?.PublishUpgradeStock(upgradeStock);
            boundCarts?.PublishPurchaseStock(purchaseStock);
            boundCarts?.PublishRoster(carts, owned, HorseStage, HorsePending);
            CartPurchaseStockView.RefreshAll();
            CartUpgradeStockView.RefreshAll();
        }
    }

    /// <summary>
    /// Immutable. Every change goes through WithEquipped, WithUpgrade or Confirmed, each returning
    /// a new value.
    /// </summary>
    public readonly struct OwnedCart
    {
        public CartKind Kind { get; }
        public ulong InstanceId { get; }
        public bool Equipped { get; }
        public uint PurchaseOrder { get; }
        public bool Upgraded { get; }
        public bool UpgradePending { get; }
        public bool Pending { get; }

        public OwnedCart(CartKind kind, ulong instanceId, bool equipped, uint purchaseOrder, bool upgraded = false, bool upgradePending = false, bool pending = false)
        {
            Kind = kind;
            InstanceId = instanceId;
            Equipped = equipped;
            PurchaseOrder = purchaseOrder;
            Upgraded = upgraded;
            UpgradePending = upgradePending;
            Pending = pending;
        }

        public OwnedCart WithEquipped(bool equipped) => new OwnedCart(Kind, InstanceId, equipped, PurchaseOrder, Upgraded, UpgradePending, Pending);
        /// <summary>
        /// Sets both upgrade flags and keeps the purchase Pending flag unchanged.
        /// </summary>
        public OwnedCart WithUpgrade(bool upgraded, bool pending) => new OwnedCart(Kind, InstanceId, Equipped, PurchaseOrder, upgraded, pending, Pending);
        /// <summary>정류장 구매·강화 확정: 장착 상태는 유지한다.</summary>
        public OwnedCart Confirmed() => new OwnedCart(Kind, InstanceId, Equipped, PurchaseOrder, Upgraded || UpgradePending, false, false);

    }

    [Serializable]
    public sealed class CartShopRegistration
    {
        /// <summary>
        /// Schema number of the registration data, defaulting to 1.
        /// </summary>
        public int schema = 1;
        /// <summary>
        /// Empty arrays as defaults keep a missing list from being null after construction.
        /// </summary>
        public CartShopProduct[] carts = Array.Empty<CartShopProduct>();
    }

    [Serializable]
    public sealed class CartShopProduct
    {
        public int kind;
        public string displayName;
        public string prefabGuid;
        public bool baseFormation;
        public int price;
        /// <summary>합류·이용 가능한 첫 구간(0=시작부터).</summary>
        public int unlockSegment;
        /// <summary>
        /// Upgrade entries for this cart kind, empty by default.
        /// </summary>
        public CartShopUpgrade[] upgrades = Array.Empty<CartShopUpgrade>();
    }

    [Serializable]
    public sealed class CartShopUpgrade
    {
        public int id;
        public string displayName;
        public int unlockSegment;
        /// <summary>
        /// Costs for this upgrade, empty by default.
        /// </summary>
        public int[] costs = Array.Empty<int>();
    }

    /// <summary>이번 정류장의 구매·강화 가판에 올라온 값의 그림(수량은 1: 고가 물품·값이 놓인 구판 칸).</summary>
    public readonly struct CartShopOffer
    {
        /// <summary>
        /// Purchase or upgrade entry. Kind holds a CartKind value for purchases and an upgrade type
        /// value for upgrades.
        /// </summary>
        public CartShopOfferType Type { get; }
        /// <summary>purchase=CartKind, upgrade=CartUpgradeType.</summary>
        public int Kind { get; }
        public int UpgradeId { get; }
        public int TargetLevel { get; }
        public int Price { get; }
        public string DisplayName { get; }

        public CartShopOffer(CartShopOfferType type, int kind, int upgradeId, int targetLevel, int price, string name)
        {
            Type = type;
            Kind = kind;
            UpgradeId = upgradeId;
            TargetLevel = targetLevel;
            Price = price;
            DisplayName = name;
        }
    }
}
