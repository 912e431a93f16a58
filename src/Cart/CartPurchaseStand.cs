/*
 * Runs a maintenance-shop stand that offers either one functional cart kind or a connection-slot
 * expansion, as set by ConfigureStock. Interact picks its route by network role: a
 * dedicated-session shop request, a request through CartNetworkState on a non-authority peer, or
 * direct handling on the authority. A cart is bought in two steps. PickUp gives the player a
 * pending-purchase carry that points back at this stand, and Purchase, called later with that
 * carry, charges the wallet through the roster and puts the cart down. While simulation time
 * advances, the stand's display visibility and label are refreshed every frame.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;
using TMPro;

namespace CallaDex.Cart
{
    /// <summary>
    /// 판매 전용 빈 수레. 도토리만 낸다.
    /// </summary>
    public class CartPurchaseStand : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        [SerializeField] private CartKind kind;
        [SerializeField, Min(1)] private int cost = 3;
        [SerializeField] private CartRoster fallbackRoster;
        [SerializeField] private UpgradePointWallet fallbackWallet;
        [SerializeField] private TMP_Text label;
        private Transform displayRoot;
        private bool stockManaged;
        private bool stockAvailable;
        public bool IsExpansionOffer { get; private set; }

        /// <summary>
        /// A selectedKind of -1 means no cart. The display is rebuilt only the first time stock is
        /// managed or when the kind or the expansion flag changes, because the stock view calls
        /// this every advancing frame.
        /// </summary>
        public void ConfigureStock(int selectedKind, bool available, bool expansionOffer = false)
        {
            bool displayChanged = !stockManaged || (int)kind != selectedKind ||
                IsExpansionOffer != expansionOffer;
            stockManaged = true; stockAvailable = available;
            IsExpansionOffer = expansionOffer;
            kind = (CartKind)selectedKind;
            if (displayRoot == null) displayRoot = transform.Find("Display");
            if (displayChanged && displayRoot != null)
            {
                // Children are hidden before the builder clears them, so stale models never show.
                foreach (Transform child in displayRoot) child.gameObject.SetActive(false);
                CartDisplayBuilder.Clear(displayRoot);
                if (IsExpansionOffer)
                    CartUpgradeStation.BuildExpansionLinks(displayRoot);
                else if (selectedKind >= 0 && ShopCatalog != null &&
                         ShopCatalog.TryGet(kind, out var stock))
                    CartDisplayBuilder.Build(stock.Prefab, displayRoot, 1.5f, "StockDisplay");
            }
            RefreshDisplay();
        }

        /// <summary>
        /// A stand that was never configured counts as available, and an expansion offer always
        /// does.
        /// </summary>
        private bool Available => IsExpansionOffer || !stockManaged || stockAvailable;

        public CartKind Kind => kind;
        public Transform Transform => transform;
        public float MaxInteractionRange => 3f;
        public bool IsInteractable => Available;

        /// <summary>
        /// Roster and wallet come from the GameManager when one exists, and from the serialized
        /// fallbacks otherwise.
        /// </summary>
        private CartRoster Roster =>
            GameManager.Instance != null ? GameManager.Instance.CartRoster : fallbackRoster;
        private UpgradePointWallet Wallet =>
            GameManager.Instance != null ? GameManager.Instance.UpgradePoints : fallbackWallet;
        private string Name =>
            ShopCatalog != null && ShopCatalog.TryGet(kind, out var entry)
                ? entry.DisplayName : kind.ToString();
        /// <summary>
        /// A positive rule price wins, so a rule price of 0 falls back to the cost field, which
        /// defaults to 3.
        /// </summary>
        private int Price => MaintenanceShopRules.CartPrice(kind) is var price && price > 0
            ? price : cost;
        /// <summary>
        /// Null when there is no roster or the kind is already unlocked for the completed segments.
        /// </summary>
        private string UnlockPrompt => Roster != null &&
            !MaintenanceShopRules.IsCartUnlocked(kind, Roster.CompletedSegments)
            ? $"{MaintenanceShopRules.CartUnlockSegment(kind)}구간 완료 후 해금" : null;
        public CartCatalog ShopCatalog => Roster != null ? Roster.Catalog : null;
        public bool IsInstalled => Roster != null && Roster.Owns(kind);

        public bool IsBeingCarried
        {
            get
            {
                // True if any active pending-purchase carry holds this kind and either came from
                // this stand or is in the same scene.
                foreach (var carry in SceneObjects<PlayerCartCarry>.Active)
                    if (carry.IsPendingPurchase && carry.IsCarrying && carry.Held == kind &&
                        (carry.PurchaseSource == this ||
                         carry.gameObject.scene == gameObject.scene)) return true;
                return false;
            }
        }

        /// <summary>
        /// Checks run in this order: sold out, trading closed, already owned, slots full, too few
        /// funds, then locked. The value is null when nothing blocks.
        /// </summary>
        public string PurchaseFailure =>
            !Available ? "이번 정비 판매가 끝난 수레입니다" :
            (Roster != null && !Roster.CanTrade) ? "출발 중에는 구매할 수 없습니다" :
            IsInstalled ? "이미 보유한 수레입니다" :
            (Roster != null && Roster.IsFull) ? "연결 슬롯이 가득 찼습니다 · 구매 불가" :
            Wallet != null && Wallet.Balance < Price ?
                $"도토리가 부족합니다 · 필요 {Price}개 (보유 {Wallet.Balance}개)" : UnlockPrompt;

        /// <summary>
        /// Unlike PurchaseFailure, this checks funds before ownership and full slots.
        /// </summary>
        public string ConnectionPrompt
        {
            get
            {
                if (!Available) return "이번 정비 판매가 끝난 수레입니다";
                if (Roster != null && !Roster.CanTrade) return "출발 중에는 구매할 수 없습니다";
                if (Wallet != null && Wallet.Balance < Price)
                    return $"도토리가 부족합니다 · 필요 {Price}개 (보유 {Wallet.Balance}개)";
                if (IsInstalled) return $"이미 보유한 {Name} · 상점에 내려놓으세요";
                if (Roster != null && Roster.IsFull) return "연결 슬롯이 가득 찼습니다 · 구매 불가";
                // The slot total is 3 plus the optional slot limit, with a limit of 2 assumed
                // without a roster, giving 5.
                return UnlockPrompt ??
                    $"{Name} 뒤에 추가 ({Roster?.Carts.Count ?? 0}/{3 + (Roster?.OptionalSlotLimit ?? 2)}) · 도토리 {Price}개 (보유 {Wallet?.Balance ?? 0}개)";
            }
        }

        /// <summary>
        /// The expansion buys the next horse stage, so stage 2 is offered when HorseStage is 1.
        /// </summary>
        private int ExpansionStage => Roster.HorseStage + 1;
        private int ExpansionPrice => MaintenanceShopRules.HorsePrice(ExpansionStage);
        private string ExpansionPrompt => $"연결 슬롯 확장 · 도토리 {ExpansionPrice}개 (보유 {Wallet?.Balance ?? 0}개)";

        public string InteractionPrompt
        {
            get
            {
                if (IsExpansionOffer) return ExpansionPrompt;
                if (!Available) return "판매할 수레가 없습니다";
                var actor = PlayerCartCarry.Local;
                // A local player who is already holding this stand's kind as a pending purchase is
                // prompted to put it back.
                if (actor != null && actor.IsPendingPurchase && actor.Held == kind)
                    return $"{Name} 다시 내려놓기";
                if (IsInstalled) return $"{Name} · 구매 완료";
                if (IsBeingCarried) return $"{Name} · 다른 플레이어가 운반 중";
                var locked = UnlockPrompt;
                return locked != null
                    ? locked
                    : $"{Name} 들기 · 열차 뒤에서 구매 · 도토리 {Price}개";
            }
        }

        private void Update()
        {
            // Refreshes only while simulation time advances.
            if (!SimulationTime.Advancing) return;
            RefreshDisplay();
            // Copying the camera's rotation keeps the label facing the view.
            if (label != null && Camera.main != null)
                label.transform.rotation = Camera.main.transform.rotation;
        }

        public void RefreshDisplay()
        {
            if (displayRoot == null) displayRoot = transform.Find("Display");
            if (displayRoot != null)
            {
                // Cart models hide once the cart is sold out, owned or carried away. Expansion
                // models stay visible.
                bool visible = IsExpansionOffer ||
                    (Available && !IsInstalled && !IsBeingCarried);
                if (displayRoot.gameObject.activeSelf != visible)
                    displayRoot.gameObject.SetActive(visible);
            }
            RefreshLabel();
        }

        private void RefreshLabel()
        {
            if (label == null) return;
            string key = InputBindingText.Get("Player/Interact", null);
            // Shows an empty label for a sold-out cart stand. Otherwise it shows the name plus the
            // first blocking state: owned, carried, slots full or locked.
            label.text = IsExpansionOffer
                ? $"연결 슬롯 {Roster.OptionalSlotLimit} → {Roster.OptionalSlotLimit + 1}개\n{key} {ExpansionPrompt}"
                : !Available ? ""
                : Name + (IsInstalled ? "\n보유 완료"
                    : IsBeingCarried ? $"\n운반 중 · {key}로 반납"
                    : Roster != null && Roster.IsFull ? "\n연결 슬롯 가득 참 · 구매 불가"
                    : UnlockPrompt != null ? "\n" + UnlockPrompt
                    : $"\n{key} 들기 · 연결 시 도토리 {Price}개");
        }

        public bool Interact(GameObject actor)
        {
            if (!Available) return false;
            if (IsExpansionOffer)
            {
                // Reach is checked on every route before an expansion request is made.
                if (!FunctionalCart.CanReach(actor, transform, MaxInteractionRange)) return false;
                var expansionDedicated =
                    PlayerOwnership.TryDedicated(actor != null ? actor.transform : null);
                // A non-null result means a dedicated session is in use, and its value says
                // whether this actor may act there. A nonzero shop result counts as success.
                if (expansionDedicated != null)
                    return expansionDedicated.GetValueOrDefault() &&
                           Network.Dedicated.DedicatedSessionClient.Active.Shop.BuyHorse(ExpansionStage) != 0;
                // A non-authority peer sends a fresh request id with the current stock visit and
                // expected stage, and returns true once it is sent.
                if (!FunctionalCart.HasAuthority)
                {
                    if (CartNetworkState.Instance == null) return false;
                    CartNetworkState.Instance.RequestExpansionRequest(
                        CartNetworkState.NextExpansionRequest(), Roster.UpgradeStock.Visit, ExpansionStage,
                        false);
                    return true;
                }
                // The authority buys at once and reports the outcome to the purchase notice.
                bool expanded = TryBuyExpansion(actor, ExpansionStage);
                MaintenancePurchaseNotice.ReportExpansion(expanded);
                return expanded;
            }
            var dedicated =
                PlayerOwnership.TryDedicated(actor != null ? actor.transform : null);
            if (dedicated != null)
                return dedicated.GetValueOrDefault() &&
                       FunctionalCart.CanReach(actor, transform, MaxInteractionRange) &&
                       Network.Dedicated.DedicatedSessionClient.Active.Shop
                           .Request(3, (int)kind, 0, null) != 0;
            // On the authority, a cart interaction only picks the cart up, and payment happens
            // later in Purchase.
            if (FunctionalCart.HasAuthority) return PickUp(actor);
            if (CartNetworkState.Instance == null) return false;
            CartNetworkState.Instance.RequestBuyFunctionalCartRequest((byte)kind, false);
            return true;
        }

        // 구매는 곧바로 열차에 붙지 않고 직접 운반하다가 뒤 슬롯에 내려놓을 때만 성립한다.
        public bool PickUp(GameObject actor)
        {
            // Reach is checked here with a range of 3.5 rather than MaxInteractionRange.
            if (!FunctionalCart.HasAuthority ||
                !FunctionalCart.CanReach(actor, transform, 3.5f))
                return false;
            var carry = actor.GetComponentInParent<PlayerCartCarry>();
            if (Roster == null || !Roster.CanTrade ||
                !MaintenanceShopRules.IsCartUnlocked(kind, Roster.CompletedSegments))
                return false;
            // Interacting again while holding this stand's kind puts the cart back down instead of
            // buying it.
            if (carry != null && carry.IsPendingPurchase && carry.Held == kind)
            {
                bool putDown = carry.TryPutDown(out _);
                RefreshDisplay();
                return putDown;
            }
            if (IsExpansionOffer || !Available ||
                !Roster.IsPurchaseOffered(kind) ||
                IsInstalled || IsBeingCarried || ShopCatalog == null ||
                !ShopCatalog.TryGet(kind, out var entry) || entry.Prefab == null) return false;
            var corpse = actor.GetComponentInParent<PlayerCorpseCarrier>();
            if (corpse != null && corpse.IsCarrying) return false;
            // Hands must be freed first, and a PlayerCartCarry is added to the actor if it has
            // none.
            if (!FunctionalCart.TryFreeHandsForCart(actor)) return false;
            carry = carry != null ? carry : actor.AddComponent<PlayerCartCarry>();
            bool picked = carry.TryPickUpForPurchase(kind, ShopCatalog, this);
            RefreshDisplay();
            return picked;
        }

        public bool TryBuyExpansion(GameObject actor, int expectedStage)
        {
            // Every condition must hold before the roster is asked to buy at the expected stage
            // with this stand's wallet.
            return FunctionalCart.HasAuthority && isActiveAndEnabled && IsExpansionOffer &&
                   Roster != null && actor != null && actor.scene == gameObject.scene &&
                   FunctionalCart.CanReach(actor, transform, MaxInteractionRange) &&
                   Roster.TryBuyExpansion(expectedStage, Wallet);
        }

        public bool Purchase(GameObject actor)
        {
            if (!FunctionalCart.HasAuthority || actor == null) return false;
            var carry = actor.GetComponentInParent<PlayerCartCarry>();
            // 출처 없는 구매를 허용하지 않는다 — 근거리 검증 소급 경로를 닫는다.
            if (carry == null || !carry.IsPendingPurchase || !carry.IsCarrying ||
                carry.Held != kind || carry.PurchaseSource != this) return false;
            var roster = Roster;
            var wallet = Wallet;
            // Base-formation entries and entries without a prefab are never sold here.
            if (!Available || roster == null || wallet == null || roster.IsFull ||
                roster.Owns(kind) || roster.Catalog == null ||
                !roster.Catalog.TryGet(kind, out var entry) ||
                entry.IsBaseFormation || entry.Prefab == null) return false;
            // The wallet is charged through the roster before the carried cart is released, and
            // the put-down result is ignored.
            if (!roster.TryPurchase(kind, wallet)) return false;
            carry.TryPutDown(out _);
            return true;
        }
    }
}
