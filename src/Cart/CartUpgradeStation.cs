/*
 * Runs a scene station that either hands out a cart upgrade part or sells a shared cart-connection
 * slot expansion. Until ConfigureStock is first called, the offer comes from the serialized
 * upgradeId and the upgrade manager's catalog and levels. After that call the station stays in
 * stock mode, driven by a CartUpgradeSelection, and rebuilds its display model whenever the offer
 * changes. Interact routes by session: dedicated clients send a shop request, non-authoritative
 * clients send a network request, and the authority acts directly. A taken part rides on the
 * actor's PlayerCartCarry, and TryInstall on a socket charges the wallet, drops the part and
 * raises OnPurchased.
 */
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Cart {
    /// <summary>
    /// 수레 강화 부품을 내주거나 수레 연결 슬롯 확장을 파는 상점 지점이다.
    /// 부품은 들고 가서 수레에 부착할 때 도토리를 차감한다.
    /// </summary>
    [RequireComponent(typeof(Collider))]
    [DisallowMultipleComponent]
    public class CartUpgradeStation : MonoBehaviour, IInteractable, IInteractionRangeLimited {
        /// <summary>
        /// Sentinel Key that marks a selection as the slot-expansion offer, checked by
        /// IsExpansionOffer; being negative, it fails both Valid (Key &gt; 0) and Optional (Key
        /// &gt;= 100).
        /// </summary>
        private const int ExpansionKey = -18;
        /// <summary>
        /// Seconds used by EffectSummary when no ordered cart of the target kind has a recipe.
        /// </summary>
        private const float DefaultCraftDuration = 3.2f;
        /// <summary>
        /// Storage capacity used by EffectSummary when no ordered cart of the target kind has a
        /// recipe.
        /// </summary>
        private const int DefaultStorageCapacity = 3;

        [Header("Sells")]
        [Tooltip("이 지점에서 파는 강화. 카탈로그에 없는 값을 넣으면 겨눠지지 않는다.")]
        [SerializeField] private CartUpgradeId upgradeId;

        [Tooltip("GameManager 가 없는 Sandbox 단독 실행에서 쓸 매니저.\n실제 게임 흐름에서는 GameManager 의 매니저가 먼저이며, 이 칸은 비워 둔다.")]
        [SerializeField] private CartUpgradeManager fallbackUpgrades;

        [Header("Interaction")]
        [Tooltip("이 지점이 인정하는 최대 사거리(m). 탐지기 사거리와 함께 더 짧은 쪽이 쓰인다.\n구역 안에 여러 지점이 붙어 있어 넓게 잡으면 옆 지점이 겨눠진다.")]
        [SerializeField, Min(0f)] private float maxInteractionRange = 3f;

        /// <summary>
        /// Renderers shown as the on-station part and copied by BuildCarriedPart. FindParts fills
        /// this from name-matched children, and ConfigureStock replaces the contents with the stock
        /// display's renderers.
        /// </summary>
        private readonly List<MeshRenderer> partRenderers = new List<MeshRenderer>();
        /// <summary>
        /// False until the first ConfigureStock and never reset afterwards; while false the station
        /// uses upgradeId and the catalog and always counts as stocked.
        /// </summary>
        private bool stockManaged;
        /// <summary>
        /// Read only through HasStock, and only while stockManaged is set.
        /// </summary>
        private bool stockAvailable;
        /// <summary>
        /// Current stock offer; it stays the default struct in catalog mode, so Key 0 makes
        /// IsExpansionOffer and IsOptionalOffer false there.
        /// </summary>
        private CartUpgradeSelection selection;
        /// <summary>
        /// Child created once by ConfigureStock and then cleared and refilled on each offer change.
        /// </summary>
        private Transform stockDisplay;

        /// <summary>
        /// Arguments are the upgrade id and a level: 1 for optional offers, or the new total level
        /// for catalog upgrades.
        /// </summary>
        public event System.Action<CartUpgradeId, int> OnPurchased;
        /// <summary>
        /// Raised only by TryInstall on the catalog path, with the blocking reason.
        /// </summary>
        public event System.Action<CartUpgradeId, CartUpgradePurchaseBlockReason> OnPurchaseRejected;

        public Transform Transform => transform;

        /// <summary>이 지점의 최대 상호작용 사거리(m). 탐지기 사거리와 함께 상한이 된다.</summary>
        public float MaxInteractionRange => maxInteractionRange;

        public CartUpgradeId UpgradeId => upgradeId;
        public CartUpgradeManager Manager => Upgrades;
        /// <summary>
        /// Stamped by ConfigureStock; in QA launches TryInstall requires it to match both the
        /// carried part and the roster's stock.
        /// </summary>
        public uint QaStockRevision { get; private set; }

        private CartRoster Roster => CartRoster.Resolve(this);
        /// <summary>
        /// Catalog mode always has stock; stock mode follows the last available flag.
        /// </summary>
        public bool HasStock => !stockManaged || stockAvailable;
        public bool IsExpansionOffer => stockManaged && selection.Key == ExpansionKey;
        public bool IsOptionalOffer => stockManaged && selection.Optional;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so catalog mode is always valid. Stock mode needs
        /// stock, a roster, and the roster still offering selection.Key.
        /// </summary>
        private bool ValidStockOffer => !stockManaged
            || HasStock && Roster != null && Roster.IsUpgradeOffered(selection.Key, Upgrades);

        /// <summary>
        /// Resolution order: the GameManager's manager, then fallbackUpgrades, then
        /// CartUpgradeManager.Active. The result can still be null.
        /// </summary>
        private CartUpgradeManager Upgrades {
            get {
                CartUpgradeManager manager = GameManager.Instance != null ? GameManager.Instance.CartUpgrades : null;
                if (manager != null) return manager;
                return fallbackUpgrades != null ? fallbackUpgrades : CartUpgradeManager.Active;
            }
        }

        private UpgradePointWallet Wallet {
            get {
                CartUpgradeManager upgrades = Upgrades;
                return upgrades != null ? upgrades.Wallet : null;
            }
        }

        /// <summary>
        /// Stock mode takes its name from the shop registration; catalog mode uses the definition's
        /// display name, or a generic label if the lookup fails.
        /// </summary>
        public string PartName {
            get {
                if (stockManaged) return StockName;
                return Upgrades != null && Upgrades.Catalog != null && Upgrades.Catalog.TryGet(upgradeId, out CartUpgradeDefinition definition)
                    ? definition.DisplayName : "강화";
            }
        }

        public string TargetName {
            get {
                // Optional offers name the roster catalog entry for selection.Kind. Otherwise one
                // of two fixed labels is chosen only by whether upgradeId is CombineCapacity.
                if (IsOptionalOffer) {
                    return Roster?.Catalog != null && Roster.Catalog.TryGet((CartKind)selection.Kind, out CartCatalog.Entry entry)
                        ? entry.DisplayName : "대상 수레";
                }
                return upgradeId == CartUpgradeId.CombineCapacity ? "돌·모래 수레" : "도로 제작 수레";
            }
        }

        /// <summary>
        /// Stock mode returns the selection price. Catalog mode asks the definition for the cost at
        /// the current total level, and returns 0 when any lookup fails.
        /// </summary>
        public int OfferPrice {
            get {
                if (stockManaged) return selection.Price;
                return Upgrades?.Catalog != null
                    && Upgrades.Catalog.TryGet(upgradeId, out CartUpgradeDefinition definition)
                    && definition.TryGetUpgradeCost(Upgrades.GetTotalLevel(upgradeId), out int cost)
                    ? cost : 0;
            }
        }

        public string LevelSummary {
            get {
                // For an expansion, Level is the stage, so stage 0 reads 1 → 2. Stock upgrades
                // treat Level as the target, so Level 3 reads 2 → 3. Catalog mode returns an empty
                // string.
                if (IsExpansionOffer)
                    return string.Format("추가 수레 {0} → {1}대 연결", selection.Level + 1, selection.Level + 2);
                if (!stockManaged) return "";
                return string.Format("{0} → {1}단계", selection.Level - 1, selection.Level);
            }
        }

        private string StockName {
            get {
                if (IsExpansionOffer) return "수레 연결 슬롯 확장";
                // The product is matched by selection.Kind in the static shop registration.
                CartShopProduct product = System.Array.Find(CartShopCatalog.Registration.carts, c => c.kind == selection.Kind);
                CartShopUpgrade upgrade = product == null ? null
                    : System.Array.Find(product.upgrades, u => u.id == (selection.Optional ? 0 : selection.Key));
                return upgrade?.displayName ?? "수레 강화";
            }
        }

        public string StockPrompt {
            get {
                // With no stock there is no prompt at all.
                if (!HasStock) return null;
                if (IsExpansionOffer)
                    return string.Format("확장 구매 · 도토리 {0}개 (보유 {1}개)", OfferPrice, Wallet?.Balance ?? 0);
                if (IsBeingCarried) return PartName + " · 부품 운반 중";
                return string.Format("{0} 부품 들기 · {1} 부착 시 도토리 {2}개", PartName, TargetName, OfferPrice);
            }
        }

        private string OptionalEffect {
            get {
                // Fixed text per cart kind; every optional effect is described as applying after
                // departure.
                switch ((CartKind)selection.Kind) {
                    case CartKind.Converter: return "자원 적재량·변환 속도 증가 · 출발 후 적용";
                    case CartKind.Destruction: return "폭탄 생산·폭발 범위 강화 · 출발 후 적용";
                    case CartKind.Slot: return "슬롯머신 당첨 확률 강화 · 출발 후 적용";
                    case CartKind.Stop: return "마차 정지 효과 강화 · 출발 후 적용";
                    default: return "수레 기능 강화 · 출발 후 적용";
                }
            }
        }

        public string EffectSummary {
            get {
                if (IsExpansionOffer) return "팀 공용 연결 한도 +1";
                if (IsOptionalOffer) return OptionalEffect;
                // Catalog path: the text describes the current and next level of the definition's
                // effect.
                if (Upgrades == null || Upgrades.Catalog == null || !Upgrades.Catalog.TryGet(upgradeId, out CartUpgradeDefinition definition))
                    return "업그레이드 정보 없음";

                int level = Upgrades.GetTotalLevel(upgradeId);
                // The next level is clamped to MaxLevel. For example, with MaxLevel 3 and level 3,
                // next is 3 and maxed is true, so only the current value is shown.
                int nextLevel = Mathf.Min(definition.MaxLevel, level + 1);
                bool maxed = level >= definition.MaxLevel;
                // Base values come from the first ordered cart of the target kind that has a
                // recipe.
                CartRecipe recipe = FindRecipe(definition.TargetCart);

                if (upgradeId == CartUpgradeId.CraftEfficiency) {
                    float baseDuration = recipe != null ? recipe.ProcessDuration : DefaultCraftDuration;
                    float current = definition.ApplyTo(baseDuration, level);
                    float next = definition.ApplyTo(baseDuration, nextLevel);
                    return maxed
                        ? string.Format("제작 시간 {0:0.0}초 · 최대 강화", current)
                        : string.Format("도로 1개 제작 {0:0.0} → {1:0.0}초", current, next);
                }

                string label = upgradeId == CartUpgradeId.CombineCapacity ? "돌·모래 각각" : "완성 도로";
                int baseCapacity = recipe != null ? recipe.StorageCapacity : DefaultStorageCapacity;
                // Capacities are rounded after ApplyTo; Mathf.RoundToInt sends 3.6 to 4 and an
                // exact .5 to the even integer.
                int currentCapacity = Mathf.RoundToInt(definition.ApplyTo(baseCapacity, level));
                int nextCapacity = Mathf.RoundToInt(definition.ApplyTo(baseCapacity, nextLevel));
                return maxed
                    ? string.Format("{0} {1}개 · 최대 강화", label, currentCapacity)
                    : string.Format("{0} {1} → {2}개", label, currentCapacity, nextCapacity);
            }
        }

        /// <summary>
        /// Scans every active carrier on each call; it runs per frame through RefreshPartDisplay.
        /// </summary>
        public bool IsBeingCarried {
            get {
                foreach (PlayerCartCarry carry in SceneObjects<PlayerCartCarry>.Active) {
                    if (carry.IsUpgradePart && carry.UpgradeSource == this) return true;
                }
                return false;
            }
        }

        public bool IsInteractable {
            get {
                // Expansion and optional offers defer to the roster; the catalog path decides from
                // the purchase block reason.
                if (!HasStock) return false;
                if (IsExpansionOffer) return Roster != null && Roster.CanTrade && Roster.ExpansionOffered;
                if (IsOptionalOffer) return ValidStockOffer;
                CartUpgradeManager upgrades = Upgrades;
                if (upgrades == null || upgradeId == CartUpgradeId.None) return false;
                // The bool result is ignored, and only the reason is used.
                upgrades.CanPurchase(upgradeId, out CartUpgradePurchaseBlockReason reason);
                // Being short of points or at max level still leaves the station interactable, so
                // the prompt can explain why; other reasons hide it.
                return reason == CartUpgradePurchaseBlockReason.None
                    || reason == CartUpgradePurchaseBlockReason.NotEnoughPoints
                    || reason == CartUpgradePurchaseBlockReason.MaxLevelReached;
            }
        }

        public string InteractionPrompt {
            get {
                PlayerCartCarry local = PlayerCartCarry.Local;
                // A local player holding this station's part gets a return prompt before any other
                // prompt.
                if (local is not null && local.IsUpgradePart && local.UpgradeSource == this)
                    return PartName + " 부품 돌려놓기";
                if (stockManaged) return StockPrompt;

                CartUpgradeManager upgrades = Upgrades;
                if (upgrades == null || upgradeId == CartUpgradeId.None) return null;
                CartUpgradeCatalog catalog = upgrades.Catalog;
                if (catalog == null || !catalog.TryGet(upgradeId, out CartUpgradeDefinition definition)) return null;

                string name = string.IsNullOrWhiteSpace(definition.DisplayName) ? upgradeId.ToString() : definition.DisplayName;
                int level = upgrades.GetTotalLevel(upgradeId);
                // When there is no cost at the current level, the prompt reports the maximum stage
                // instead of a price.
                if (!definition.TryGetUpgradeCost(level, out int cost))
                    return string.Format("{0} · 최대 단계 ({1}단계)", name, level);

                // With no wallet the balance counts as 0, which selects the "points needed" prompt
                // whenever cost > 0.
                int balance = Wallet != null ? Wallet.Balance : 0;
                if (balance < cost)
                    return string.Format("{0} 부품 들기 · 부착 시 도토리 {1}개 필요 (보유 {2}개)", name, cost, balance);
                if (IsBeingCarried) return name + " · 운반 중";
                return string.Format("{0} 부품 들기 · {1}에 부착 시 도토리 {2}개", name, TargetName, cost);
            }
        }

        public bool Fits(TrainCart cart) => cart != null && Fits(cart.Kind);

        /// <summary>
        /// Optional offers fit only the selected kind while the offer is still valid; catalog
        /// upgrades fit the definition's target cart.
        /// </summary>
        public bool Fits(CartKind kind) {
            if (IsOptionalOffer) return ValidStockOffer && (int)kind == selection.Kind;
            return Upgrades != null && Upgrades.Catalog != null
                && Upgrades.Catalog.TryGet(upgradeId, out CartUpgradeDefinition definition)
                && definition.TargetsCart && definition.TargetCart == kind;
        }

        private void Update() {
            // Updates visibility only while simulation time is advancing.
            if (SimulationTime.Advancing) RefreshPartDisplay();
        }

        /// <summary>
        /// The early return makes the name search run only while the list is empty. Inactive
        /// children are included, and the name filter picks out authored part meshes.
        /// </summary>
        private void FindParts() {
            if (partRenderers.Count > 0) return;
            foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>(true)) {
                string partName = renderer.name;
                if (partName.Contains("sample") || partName == "Expanded bin frame" || partName.StartsWith("Press "))
                    partRenderers.Add(renderer);
            }
        }

        public void RefreshPartDisplay() {
            FindParts();
            // The part is hidden when sold out or while someone carries it, so it appears to leave
            // with the carrier.
            bool visible = HasStock && !IsBeingCarried;
            foreach (MeshRenderer renderer in partRenderers) {
                if (renderer != null) renderer.enabled = visible;
            }
        }

        public GameObject BuildCarriedPart(Transform anchor) {
            FindParts();
            return BuildPart(anchor, partRenderers, true);
        }

        /// <summary>
        /// Copies each source mesh under the anchor in station-local space, so the carried copy
        /// keeps the same layout relative to the station.
        /// </summary>
        private GameObject BuildPart(Transform anchor, IReadOnlyList<MeshRenderer> sources, bool fit) {
            GameObject root = new GameObject("CarriedUpgrade_" + upgradeId);
            root.transform.SetParent(anchor, false);
            bool hasBounds = false;
            Bounds bounds = default;

            foreach (MeshRenderer source in sources) {
                // Sources without a renderer-side MeshFilter or mesh are skipped and add nothing
                // to the bounds.
                if (source == null || !source.TryGetComponent(out MeshFilter filter) || filter.sharedMesh == null) continue;

                GameObject copy = new GameObject(source.name);
                copy.transform.SetParent(root.transform, false);
                // Position, rotation and scale are converted to the station's frame. Scale is
                // divided per axis, so a source lossy scale of 2 on a station scaled 0.5 gives 4.
                copy.transform.localPosition = transform.InverseTransformPoint(source.transform.position);
                copy.transform.localRotation = Quaternion.Inverse(transform.rotation) * source.transform.rotation;
                Vector3 sourceScale = source.transform.lossyScale;
                Vector3 ownScale = transform.lossyScale;
                copy.transform.localScale = new Vector3(sourceScale.x / ownScale.x, sourceScale.y / ownScale.y, sourceScale.z / ownScale.z);
                copy.AddComponent<MeshFilter>().sharedMesh = filter.sharedMesh;
                copy.AddComponent<MeshRenderer>().sharedMaterials = source.sharedMaterials;

                Bounds meshBounds = filter.sharedMesh.bounds;
                // Bits 0, 1 and 2 of corner pick the sign on x, y and z. For example, corner 5
                // (binary 101) is (+x, -y, +z).
                for (int corner = 0; corner < 8; corner++) {
                    Vector3 point = meshBounds.center + Vector3.Scale(meshBounds.extents, new Vector3(
                        (corner & 1) == 0 ? -1 : 1,
                        (corner & 2) == 0 ? -1 : 1,
                        (corner & 4) == 0 ? -1 : 1));
                    // Each corner goes into root space by scale, then rotation, then offset,
                    // giving an axis-aligned box in root-local axes.
                    point = copy.transform.localPosition + copy.transform.localRotation * Vector3.Scale(copy.transform.localScale, point);
                    // The first point seeds the bounds, so the origin is not pulled into the box.
                    if (!hasBounds) {
                        bounds = new Bounds(point, Vector3.zero);
                        hasBounds = true;
                    } else {
                        bounds.Encapsulate(point);
                    }
                }
            }

            // Fitting recentres the children on the bounds and scales the root uniformly so the
            // largest side becomes 1.05 units. For example, a largest side of 2.1 gives a scale of
            // 0.5.
            if (hasBounds && fit) {
                foreach (Transform child in root.transform) {
                    child.localPosition -= bounds.center;
                }
                root.transform.localScale = Vector3.one * (1.05f / Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z));
            }
            return root;
        }

        /// <summary>
        /// Builds an expansion selection with the sentinel key, the stage as Level and the stage's
        /// price, then applies it like any other stock.
        /// </summary>
        public void ConfigureExpansion(int stage, bool available, uint qaRevision = 0u) {
            ConfigureStock(new CartUpgradeSelection {
                Key = ExpansionKey,
                Level = stage,
                Price = MaintenanceShopRules.HorsePrice(stage)
            }, available, qaRevision);
        }

        /// <summary>
        /// Authority-side check. expectedStage must equal the current Level, so a request made for
        /// an earlier stage is refused; the roster performs the purchase with the wallet.
        /// </summary>
        public bool TryBuyExpansion(GameObject actor, int expectedStage) {
            if (!FunctionalCart.HasAuthority || !isActiveAndEnabled || !IsExpansionOffer || !HasStock
                || actor == null || actor.scene != gameObject.scene || expectedStage != selection.Level
                || !FunctionalCart.CanReach(actor, transform, maxInteractionRange))
                return false;
            return Roster != null && Roster.TryBuyExpansion(expectedStage, Wallet);
        }

        private bool InteractExpansion(GameObject actor) {
            if (actor == null || !FunctionalCart.CanReach(actor, transform, maxInteractionRange)) return false;

            // A non-null result means a dedicated session, where only an owned actor sends the
            // request. A non-zero return counts as sent.
            if (PlayerOwnership.TryDedicated(actor.transform) is bool owned)
                return owned && DedicatedSessionClient.Active.Shop.BuyHorse(selection.Level) != 0u;

            // A non-authoritative client sends the roster's stock visit and current level, and
            // returns true without knowing the outcome.
            if (!FunctionalCart.HasAuthority) {
                if (CartNetworkState.Instance == null) return false;
                CartNetworkState.Instance.RequestExpansionRequest(CartNetworkState.NextExpansionRequest(),
                    Roster.UpgradeStock.Visit, selection.Level, false, default);
                return true;
            }

            // On the authority, the notice is reported for both success and failure.
            bool bought = TryBuyExpansion(actor, selection.Level);
            MaintenancePurchaseNotice.ReportExpansion(bought);
            return bought;
        }

        public void ConfigureStock(CartUpgradeSelection offer, bool available, uint qaRevision = 0u) {
            // The first call always counts as a change, as does a different offer or QA revision.
            bool changed = !stockManaged || !selection.Equals(offer) || QaStockRevision != qaRevision;
            // Any part taken from this station is dropped when the offer changes or sells out, so
            // nobody holds a part for a stale offer.
            if (changed || !available) {
                foreach (PlayerCartCarry carry in SceneObjects<PlayerCartCarry>.Active) {
                    if (carry.IsUpgradePart && carry.UpgradeSource == this) carry.TryPutDown(out _);
                }
            }

            stockManaged = true;
            stockAvailable = available;
            selection = offer;
            QaStockRevision = qaRevision;
            // upgradeId mirrors the key, so it holds the sentinel for expansions and 100 + kind
            // for optional offers.
            upgradeId = (CartUpgradeId)offer.Key;

            if (changed) {
                // FindParts runs before clearing so the authored name-matched parts are
                // deactivated on the first stock configuration.
                FindParts();
                foreach (MeshRenderer renderer in partRenderers) {
                    if (renderer != null) renderer.gameObject.SetActive(false);
                }
                partRenderers.Clear();

                if (stockDisplay == null) {
                    stockDisplay = new GameObject("Upgrade stock model").transform;
                    stockDisplay.SetParent(transform, false);
                }
                // The expansion model sits higher than an upgrade part model.
                stockDisplay.localPosition = new Vector3(0f, IsExpansionOffer ? 1.05f : 0.75f, 0f);
                CartDisplayBuilder.Clear(stockDisplay);

                if (IsExpansionOffer) {
                    BuildExpansionLinks(stockDisplay);
                    partRenderers.AddRange(stockDisplay.GetComponentsInChildren<MeshRenderer>(true));
                } else if (offer.Valid) {
                    CartUpgradePartVisual.Build(offer, stockDisplay);
                    partRenderers.AddRange(stockDisplay.GetComponentsInChildren<MeshRenderer>(true));
                }
            }
            // This runs even when the offer is unchanged, so a bare availability change still
            // updates visibility.
            RefreshPartDisplay();
        }

        /// <summary>
        /// Builds two rings of 12 cylinders each, offset ±0.16 on x, with the second ring tilted
        /// 70° about x.
        /// </summary>
        internal static void BuildExpansionLinks(Transform parent) {
            Color chainColor = new Color(0.36f, 0.42f, 0.47f);
            for (int linkIndex = 0; linkIndex < 2; linkIndex++) {
                Transform link = new GameObject("Connection link").transform;
                link.SetParent(parent, false);
                link.localPosition = new Vector3(linkIndex * 0.32f - 0.16f, 0.25f, 0f);
                link.localRotation = Quaternion.Euler(linkIndex == 0 ? 0f : 70f, 0f, 0f);

                for (int segmentIndex = 0; segmentIndex < 12; segmentIndex++) {
                    // Steps of π/6 (30°) make 12 segments a full circle of radius 0.26, each
                    // rotated along the ring's tangent.
                    float angle = segmentIndex * Mathf.PI / 6f;
                    GameObject segment = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    segment.name = "Chain segment";
                    segment.transform.SetParent(link, false);
                    segment.transform.localPosition = new Vector3(Mathf.Cos(angle) * 0.26f, Mathf.Sin(angle) * 0.26f, 0f);
                    segment.transform.localRotation = Quaternion.Euler(0f, 0f, angle * Mathf.Rad2Deg);
                    segment.transform.localScale = new Vector3(0.08f, 0.075f, 0.08f);

                    // Colliders are disabled first because Destroy is deferred to the end of the
                    // frame. Outside play mode, DestroyImmediate is used instead.
                    Collider segmentCollider = segment.GetComponent<Collider>();
                    segmentCollider.enabled = false;
                    if (Application.isPlaying) Destroy(segmentCollider);
                    else DestroyImmediate(segmentCollider);

                    // A property block tints without creating material instances; both color names
                    // are set to cover shaders that use either property.
                    MaterialPropertyBlock block = new MaterialPropertyBlock();
                    block.SetColor("_BaseColor", chainColor);
                    block.SetColor("_Color", chainColor);
                    segment.GetComponent<Renderer>().SetPropertyBlock(block);
                }
            }
        }

        /// <summary>
        /// Returns the recipe of the first cart of this kind in CartManager's order, or null.
        /// </summary>
        private static CartRecipe FindRecipe(CartKind kind) {
            foreach (TrainCart cart in CartManager.ResolveOrderedCarts()) {
                if (cart != null && cart.Kind == kind && cart.Recipe != null) return cart.Recipe;
            }
            return null;
        }

        public bool Interact(GameObject actor) {
            if (!HasStock) return false;
            if (IsExpansionOffer) return InteractExpansion(actor);

            // Dedicated sessions send a shop request for upgradeId, but only for an owned actor
            // within reach.
            if (PlayerOwnership.TryDedicated(actor != null ? actor.transform : null) is bool owned)
                return owned && FunctionalCart.CanReach(actor, transform, maxInteractionRange)
                    && DedicatedSessionClient.Active.Shop.Request(1, (int)upgradeId, 0, null, 0ul) != 0u;

            if (!FunctionalCart.HasAuthority) {
                if (CartNetworkState.Instance == null) return false;
                // Non-authoritative clients request the carry over the network and report success
                // immediately.
                CartNetworkState.Instance.RequestCarryUpgradeRequest((int)upgradeId, false, default);
                return true;
            }
            return TryTakePart(actor);
        }

        /// <summary>
        /// Acts as a toggle: an actor already holding this station's part puts it back.
        /// </summary>
        public bool TryTakePart(GameObject actor) {
            if (IsExpansionOffer) return false;
            if (!FunctionalCart.HasAuthority || !isActiveAndEnabled || actor == null
                || actor.scene != gameObject.scene || !FunctionalCart.CanReach(actor, transform, maxInteractionRange))
                return false;

            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            if (carry is not null && carry.IsUpgradePart && carry.UpgradeSource == this) {
                bool putDown = carry.TryPutDown(out _);
                RefreshPartDisplay();
                return putDown;
            }

            // Only one carrier can hold this station's part at a time.
            if (!ValidStockOffer || IsBeingCarried) return false;
            PlayerCorpseCarrier corpseCarrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            // An actor carrying a corpse cannot take a part.
            if (corpseCarrier is not null && corpseCarrier.IsCarrying) return false;
            if (Upgrades == null) return false;

            // A shortage of points does not block pickup, because points are checked at install.
            // Catalog upgrades at max level or with any other block reason cannot be taken.
            if (!IsOptionalOffer && !Upgrades.CanPurchase(upgradeId, out CartUpgradePurchaseBlockReason reason)
                && reason != CartUpgradePurchaseBlockReason.NotEnoughPoints)
                return false;
            // The actor's hands must be freed before the carry starts; if that fails, nothing is
            // picked up.
            if (!FunctionalCart.TryFreeHandsForCart(actor)) return false;

            // The carry component is added on demand the first time an actor takes a part.
            if (carry == null) carry = actor.AddComponent<PlayerCartCarry>();
            bool pickedUp = carry.TryPickUpUpgrade(this);
            RefreshPartDisplay();
            return pickedUp;
        }

        /// <summary>
        /// Install order: socket and carrier checks, then the QA revision check, then the offer
        /// check, then the charge. The part is dropped only after a successful charge.
        /// </summary>
        public bool TryInstall(GameObject actor, CartUpgradeAttachSocket socket) {
            if (!FunctionalCart.HasAuthority || !isActiveAndEnabled || socket == null
                || !socket.CanInstall(actor) || socket.gameObject.scene != gameObject.scene)
                return false;

            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            if (carry == null || carry.UpgradeSource != this || !carry.IsUpgradePart) return false;

            // In QA launches, the carried part, the station and the roster stock must share one
            // revision, so parts from earlier stock cannot be installed.
            if (RuntimeLaunch.IsQa && (carry.QaUpgradeRevision != QaStockRevision || Roster == null
                || QaStockRevision != Roster.UpgradeStock.QaRevision))
                return false;

            if (Upgrades == null || !ValidStockOffer) return false;

            if (IsOptionalOffer) {
                // The roster charges optional upgrades; a failure returns false without raising
                // OnPurchaseRejected.
                if (!Roster.TryBuyCartUpgrade((CartKind)selection.Kind, Wallet)) return false;
                carry.TryPutDown(out _);
                RefreshPartDisplay();
                OnPurchased?.Invoke(upgradeId, 1);
                return true;
            }

            if (!Upgrades.CanPurchase(upgradeId, out CartUpgradePurchaseBlockReason reason)) {
                OnPurchaseRejected?.Invoke(upgradeId, reason);
                return false;
            }
            // Any TryPurchase failure after a passing check is reported as NotEnoughPoints.
            if (!Upgrades.TryPurchase(upgradeId)) {
                OnPurchaseRejected?.Invoke(upgradeId, CartUpgradePurchaseBlockReason.NotEnoughPoints);
                return false;
            }

            carry.TryPutDown(out _);
            RefreshPartDisplay();
            OnPurchased?.Invoke(upgradeId, Upgrades.GetTotalLevel(upgradeId));
            return true;
        }
    }

    /// <summary>
    /// Offer record sent over the network and compared by ConfigureStock to detect changes.
    /// </summary>
    public struct CartUpgradeSelection : INetworkSerializable, System.IEquatable<CartUpgradeSelection> {
        /// <summary>
        /// Keys at or above this value mark optional offers.
        /// </summary>
        public const int OptionalKeyOffset = 100;
        public int Key;
        public int Kind;
        public int Level;
        public int Price;

        /// <summary>
        /// An offer needs a positive key, level and price; the expansion sentinel key fails this
        /// check.
        /// </summary>
        public bool Valid => Key > 0 && Level > 0 && Price > 0;
        public bool Optional => Key >= OptionalKeyOffset;

        /// <summary>
        /// Optional offers encode their cart kind into the key. For example, Kind 3 gives Key 103,
        /// and other offers keep their upgrade id.
        /// </summary>
        public static CartUpgradeSelection From(CartShopOffer offer) => new() {
            Key = offer.Type == CartShopOfferType.OptionalUpgrade
                ? OptionalKeyOffset + offer.Kind : offer.UpgradeId,
            Kind = offer.Kind,
            Level = offer.TargetLevel,
            Price = offer.Price
        };

        /// <summary>
        /// A null message yields the default selection, which is not Valid.
        /// </summary>
        public static CartUpgradeSelection From(CallaDex.Network.Proto.CartUpgradeSelection value)
            => value == null ? new CartUpgradeSelection() : new CartUpgradeSelection {
                Key = value.Key, Kind = value.Kind, Level = value.Level, Price = value.Price
            };

        /// <summary>
        /// Reader and writer run the same four-field order, so the order must not change on one
        /// side only.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter {
            serializer.SerializeValue(ref Key);
            serializer.SerializeValue(ref Kind);
            serializer.SerializeValue(ref Level);
            serializer.SerializeValue(ref Price);
        }

        /// <summary>
        /// All four fields take part, so a price change alone counts as a new offer in
        /// ConfigureStock.
        /// </summary>
        public bool Equals(CartUpgradeSelection other)
            => Key == other.Key && Kind == other.Kind && Level == other.Level && Price == other.Price;
        public override bool Equals(object obj) => obj is CartUpgradeSelection other && Equals(other);
        public override int GetHashCode() => System.HashCode.Combine(Key, Kind, Level, Price);
    }
}
