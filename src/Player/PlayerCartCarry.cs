using CallaDex.Cart;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 플레이어 하나에 수레 하나만 얹히는 운반 슬롯.
    /// 누르고 있으면 1인칭 시점 앞으로 부유하고, 놓는 순간 슬롯이 비어 충돌도 다시 생긴다.
    /// </summary>
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(120)]
    public class PlayerCartCarry : MonoBehaviour
    {
        private const string HoldSocketName = "HoldSocket";
        [Header("Display")]
        [Tooltip("든 수레를 매달 자리. 비우면 자식에서 HoldSocket 을 찾고, 그것도 없으면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform holdSocket;
        [Tooltip("매달 자리에서 더 옮길 거리. 1인칭 시야를 가리지 않게 눈보다 아래·앞으로 둔다.")]
        [SerializeField] private Vector3 holdOffset = new Vector3(0.22f, -0.85f, 0.5f);
        [Tooltip("손에 든 수레의 높이(유닛). 실물 크기로 들면 화면을 통째로 가린다.")]
        [SerializeField, Min(0.1f)] private float displayHeight = 0.4f;

        [Header("추가 수레 운반")]
        [SerializeField, Range(0.5f, 1f)] private float purchaseDisplayScale = 0.85f;
        [SerializeField] private Vector3 purchaseFloatOffset = new Vector3(0.85f, -1f, 2.8f);
        private static PlayerCartCarry local;

        private Transform anchor;
        private GameObject display;
        private CartCatalog catalog;

        /// <summary>장비 부품을 쥐고 있는 동안 true다.</summary>
        public bool IsUpgradePart { get; private set; }
        /// <summary>쥐고 있는 부품의 출처.</summary>
        public CartUpgradeStation UpgradeSource { get; private set; }
        /// <summary>부품을 집어 들 때의 출처 재고 리비전.</summary>
        public uint QaUpgradeRevision { get; private set; }

        /// <summary>
        /// Holds an upgrade part only when the hand is empty; the stock revision is captured at
        /// pickup so later checks can compare against the source's current stock.
        /// </summary>
        public bool TryPickUpUpgrade(CartUpgradeStation source)
        {
            if (IsCarrying || source == null) return false;
            IsUpgradePart = true;
            UpgradeSource = source;
            IsCarrying = true;
            QaUpgradeRevision = source.QaStockRevision;
            RebuildDisplay();
            OnChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// A negative id clears a held part; a matching id already held is ignored, so repeated
        /// replication of the same state does nothing.
        /// </summary>
        public void ApplyUpgradeReplica(int id)
        {
            if (id < 0)
            {
                if (IsUpgradePart) TryPutDown(out _);
                return;
            }
            if (IsUpgradePart && UpgradeSource != null && (int)UpgradeSource.UpgradeId == id) return;
            // 사본은 같은 씬에 이미 있는 출처를 UpgradeId로 찾아 "무엇을 쥐었나"를 맞춘다.
            foreach (var station in FindObjectsByType<CartUpgradeStation>(FindObjectsSortMode.None))
                if ((int)station.UpgradeId == id && station.gameObject.scene == gameObject.scene)
                {
                    // Whatever is held is released first, because TryPickUpUpgrade refuses while
                    // carrying.
                    if (IsCarrying) TryPutDown(out _);
                    TryPickUpUpgrade(station);
                    return;
                }
        }

        /// <summary>캐시된 로컬 운반 슬롯이 없거나 더 이상 로컬이 아니면 다시 찾는다.</summary>
        public static PlayerCartCarry Local
        {
            get
            {
                // The cache is rechecked on every read because ownership can change after spawn; a
                // stale or destroyed entry is dropped before searching.
                if (local == null || !local.IsLocal)
                {
                    local = null;
                    foreach (var carry in SceneObjects<PlayerCartCarry>.Active)
                        if (carry.IsLocal)
                        {
                            local = carry;
                            break;
                        }
                }
                return local;
            }
        }
        public event System.Action OnChanged;

        /// <summary>추가 수레 구매가 보류 중인지.</summary>
        public bool IsPendingPurchase { get; private set; }
        /// <summary>보류 중인 수레의 매대.</summary>
        public CartPurchaseStand PurchaseSource { get; private set; }
        public CarriedCartPickup PickupTarget { get; private set; }
        public CartKind Held { get; private set; }
        public bool IsCarrying { get; private set; }
        /// <summary>이 플레이어가 로컬 소유자인지.</summary>
        private bool IsLocal
        {
            get
            {
                // A dedicated ownership answer, when present, overrides the network check.
                var dedicated = PlayerOwnership.TryDedicated(this);
                if (dedicated.HasValue) return dedicated.Value;
                var player = GetComponent<NetworkPlayer>();
                // Without a spawned NetworkPlayer the object counts as local, so offline play
                // still gets a carry slot.
                return player == null || !player.IsSpawned || player.IsOwner;
            }
        }

        /// <summary>
        /// Upgrade parts take their name from the source; everything else goes through the catalog
        /// lookup.
        /// </summary>
        public string HeldName => IsUpgradePart && UpgradeSource != null ? UpgradeSource.PartName : DisplayNameOf(Held);

        private void Awake()
        {
            SceneObjects<PlayerCartCarry>.Register(this);
            if (IsLocal) local = this;
        }

        private void OnEnable() { if (IsLocal) local = this; }

        private void OnDisable() { if (local == this) local = null; }

        private void OnDestroy()
        {
            SceneObjects<PlayerCartCarry>.Unregister(this);
            ClearDisplay();
        }

        /// <summary>빈 손일 때만 든다.</summary>
        public bool TryPickUp(CartKind kind, CartCatalog from)
        {
            if (IsCarrying) return false;
            // A null catalog keeps the previous one, so a later pickup without a catalog still
            // shows its prefab.
            catalog = from != null ? from : catalog;
            Held = kind;
            IsCarrying = true;
            RebuildDisplay();
            OnChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// 추가 수레를 구매 보류 상태로 든다. 보류 수레는 매대를 기억하고 시선 앞에 부유한다.
        /// </summary>
        public bool TryPickUpForPurchase(CartKind kind, CartCatalog from, CartPurchaseStand source)
        {
            // Pending flags are set before TryPickUp because RebuildDisplay reads them to choose
            // the floating layout.
            if (IsCarrying || source == null) return false;
            IsPendingPurchase = true;
            PurchaseSource = source;
            return TryPickUp(kind, from);
        }

        /// <summary>사본에 보류 수레를 적용한다. kind가 음수이면 보류 중일 때 손을 비운다. 같은 요청이 다시 오면 아무것도 하지 않는다. 카탈로그가 없으면 적용하지 않으며, 그 밖에는 이미 든 수레를 내려놓고 새로 든다.</summary>
        public void ApplyPendingReplica(int kind, CartCatalog from)
        {
            if (kind < 0)
            {
                if (IsPendingPurchase) TryPutDown(out _);
                return;
            }
            // Same kind already pending means the replica already matches; rebuilding would
            // destroy and recreate the display.
            if (IsPendingPurchase && IsCarrying && (int)Held == kind) return;
            if (from == null) return; // 카탈로그가 없으면 적용하지 않고, 이미 든 수레도 그대로 둔다.
            // IsPendingPurchase must be set after TryPutDown, which clears it.
            if (IsCarrying) TryPutDown(out _);
            IsPendingPurchase = true;
            TryPickUp((CartKind)kind, from);
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            // 출처가 사라졌거나 다른 씬에 있거나 플레이어가 처형됐으면 권위 쪽에서 손을 비운다.
            if (IsUpgradePart && FunctionalCart.HasAuthority && (UpgradeSource == null || !UpgradeSource.isActiveAndEnabled || UpgradeSource.gameObject.scene != gameObject.scene || GetComponent<PlayerExecutionState>() is { IsExecuted: true })) TryPutDown(out _);
            if (IsPendingPurchase && FunctionalCart.HasAuthority && (PurchaseSource == null || PurchaseSource.gameObject.scene != gameObject.scene || GetComponent<PlayerExecutionState>() is { IsExecuted: true })) TryPutDown(out _);
        }

        /// <summary>부유 수레를 렌더링 직전에 보는 방향 앞으로 다시 놓는다.</summary>
        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            // Runs at order 120 in LateUpdate so the view has already moved this frame before the
            // cart is placed.
            if ((IsPendingPurchase || IsUpgradePart) && IsCarrying) PlaceFloatingCart();
        }

        private void PlaceFloatingCart()
        {
            var look = GetComponent<PlayerLook>();
            // Non-local players have no view to follow and fall back to the body forward plus 0.65
            // units of height.
            var view = IsLocal && look != null ? look.ViewTransform : null;
            var origin = view != null && look.IsFirstPerson ? view.position : transform.position + Vector3.up * 0.65f;
            // Pitch is removed so the cart stays level; looking straight up or down leaves almost
            // no horizontal part, hence the fallback below.
            var forward = Vector3.ProjectOnPlane(view != null ? view.forward : transform.forward, Vector3.up);
            if (forward.sqrMagnitude < 0.001f) forward = transform.forward;
            var rotation = Quaternion.LookRotation(forward.normalized, Vector3.up);
            // Offsets are in view-yaw space: with purchaseFloatOffset the cart sits 0.85 right, 1
            // down and 2.8 ahead of the origin.
            Anchor.SetPositionAndRotation(origin + rotation * (IsUpgradePart ? new Vector3(0.65f, -0.65f, 1.65f) : purchaseFloatOffset), rotation);
        }

        /// <summary>한 수레를 다른 플레이어로 넘긴다. 먼저 받는 쪽의 손을 확보한 뒤 보낸 쪽을 비워 두 번 지급되는 일을 없앤다.</summary>
        public bool TryTransferTo(GameObject actor, CartKind expectedKind)
        {
            if (!FunctionalCart.HasAuthority || !IsPendingPurchase || !IsCarrying || Held != expectedKind || PurchaseSource == null || PickupTarget == null) return false;
            // 부유 위치를 갱신한 뒤 실제 사거리를 확인한다.
            PlaceFloatingCart();
            // The reach check uses the position just set, not last frame's.
            if (!PickupTarget.CanInteract(actor) || !PickupTarget.IsWithinReach(actor)) return false;
            if (!FunctionalCart.TryFreeHandsForCart(actor)) return false;
            var receiver = actor.GetComponentInParent<PlayerCartCarry>();
            if (receiver == null) receiver = actor.AddComponent<PlayerCartCarry>();
            // The receiver must succeed before the sender lets go; if it fails, the sender keeps
            // the cart.
            if (!receiver.TryPickUpForPurchase(Held, catalog, PurchaseSource)) return false;
            TryPutDown(out _);
            return true;
        }

        /// <summary>손을 비운다.</summary>
        public bool TryPutDown(out CartKind kind)
        {
            // kind is assigned even when nothing is carried, so callers must check the return
            // value.
            kind = Held;
            if (!IsCarrying) return false;
            // Held is left as is; only IsCarrying says whether it means anything.
            IsCarrying = false;
            IsPendingPurchase = false;
            PurchaseSource = null;
            IsUpgradePart = false;
            UpgradeSource = null;
            ClearDisplay();
            OnChanged?.Invoke();
            return true;
        }

        /// <summary>손에 든 수레를 놓고 다른 수레를 집는다(대체·교환). 반품되는 종류를 돌려준다.</summary>
        public CartKind Exchange(CartKind incoming, CartCatalog from)
        {
            var previous = Held;
            catalog = from != null ? from : catalog;
            Held = incoming;
            IsCarrying = true;
            RebuildDisplay();
            OnChanged?.Invoke();
            return previous;
        }

        /// <summary>카탈로그의 표시 이름을 돌려준다. 카탈로그에 없으면 <see cref="CartKind"/>의 이름을 쓴다.</summary>
        public string DisplayNameOf(CartKind kind) =>
            catalog != null && catalog.TryGet(kind, out var entry) ? entry.DisplayName : kind.ToString();

        private Transform Anchor
        {
            get
            {
                if (anchor != null) return anchor;
                var socket = holdSocket != null ? holdSocket : FindHoldSocket();
                // Created once and reused; later layouts only reparent it.
                var probe = new GameObject("CarriedCart");
                probe.transform.SetParent(socket != null ? socket : transform, false);
                probe.transform.localPosition = holdOffset;
                return anchor = probe.transform;
            }
        }

        private Transform FindHoldSocket()
        {
            foreach (var candidate in GetComponentsInChildren<Transform>(true))
                if (candidate.name == HoldSocketName) return candidate;
            return null;
        }

        private void RebuildDisplay()
        {
            ClearDisplay();
            // 장비 부품은 카탈로그 항목이 아니라 출처가 직접 만든 표시를 부유 위치에 둔다.
            if (IsUpgradePart && UpgradeSource != null)
            {
                // Floating displays hang from the player root so socket animation does not move
                // them; PlaceFloatingCart then overwrites the position.
                Anchor.SetParent(transform, false);
                Anchor.localScale = Vector3.one;
                PlaceFloatingCart();
                display = UpgradeSource.BuildCarriedPart(Anchor);
                return;
            }
            if (!IsCarrying || catalog == null) return;
            if (!catalog.TryGet(Held, out var entry) || entry.Prefab == null)
            { Debug.LogWarning($"{nameof(PlayerCartCarry)}: {Held} 의 프리팹이 목록에 없어 손에 아무것도 보이지 않는다.", this); return; }
            // 추가 수레는 소켓이 아니라 플레이어 루트 아래의 부유 위치에 둔다.
            if (IsPendingPurchase)
            {
                Anchor.SetParent(transform, false);
                Anchor.localScale = Vector3.one;
                PlaceFloatingCart();
                display = CartDisplayBuilder.Build(entry.Prefab, Anchor, 0f, $"Carried_{Held}");
                // Scaling is applied after Build, on top of whatever scale the builder set.
                display.transform.localScale *= purchaseDisplayScale;
                // 표시 본을 다른 플레이어가 받아 갈 수 있는 상호작용 대상으로 만든다.
                PickupTarget = display.AddComponent<CarriedCartPickup>();
                PickupTarget.Initialize(this);
                return;
            }
            var socket = holdSocket != null ? holdSocket : FindHoldSocket();
            Anchor.SetParent(socket != null ? socket : transform, false);
            Anchor.localPosition = holdOffset;
            Anchor.localRotation = Quaternion.identity;
            display = CartDisplayBuilder.Build(entry.Prefab, Anchor, displayHeight, $"Carried_{Held}");
        }

        private void ClearDisplay()
        {
            // Cleared even without a display, so a stale pickup target never outlives the cart.
            PickupTarget = null;
            if (display == null) return;
            // Destroy는 프레임 끝에 처리되므로 그 전까지 보이지 않도록 먼저 비활성화한다.
            display.SetActive(false);
            // DestroyImmediate is used outside play mode, where Destroy is not allowed.
            if (Application.isPlaying) Destroy(display);
            else DestroyImmediate(display);
            display = null;
        }
    }
}
