using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    // A stand where a cart can be picked up, set down, or swapped with the one being carried.
    [DisallowMultipleComponent]
    public class CartSwapStand : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        [Header("Stock")]
        [Tooltip("수레 종류별 프리팹 목록. 비우면 GameManager 의 명부가 쓰는 목록을 찾는다.")]
        [SerializeField] private CartCatalog catalog;
        [Tooltip("자리에 수레가 올라가 있는지. 끄면 빈 진열대가 된다.")]
        [SerializeField] private bool hasStock = true;
        [Tooltip("지금 올려 둔 수레 종류.")]
        [SerializeField] private CartKind stocked;
        [Tooltip("진열한 수레를 매달 자리. 비우면 이 오브젝트에 바로 매단다.")]
        [SerializeField] private Transform displayAnchor;
        [Tooltip("진열한 수레의 높이(유닛). 0 이면 실물 크기 그대로 놓는다.\n\n줄여서 놓는 이유는 자리다. 천막 안에서 셋을 나란히 세우려면 남북으로\n6유닛 가까이가 필요한데 실물 크기로는 7.8유닛이 든다.")]
        [SerializeField][Min(0f)] private float displayHeight;

        [Header("Interaction")]
        [Tooltip("이 진열대가 인정하는 최대 사거리(m). 탐지기 사거리와 함께 더 짧은 쪽이 쓰인다.")]
        [SerializeField][Min(0f)] private float maxInteractionRange = 3f;

        private GameObject display;

        public bool HasStock { get { return hasStock; } }
        public CartKind Stocked { get { return stocked; } }

        public Transform Transform { get { return transform; } }
        public float MaxInteractionRange { get { return maxInteractionRange; } }

        // An empty stand stays interactable while the local player carries a cart, so it can be filled.
        public bool IsInteractable
        {
            // An empty stand stays interactable only while the local player carries a cart.
            get { return hasStock || IsLocalCarrying; }
        }

        public string InteractionPrompt
        {
            get
            {
                var carrying = IsLocalCarrying;
                if (hasStock && carrying)
                    return NameOf(stocked) + "와 맞바꾸기";
                if (hasStock)
                    return NameOf(stocked) + " 들기";
                if (carrying)
                    return PlayerCartCarry.Local.HeldName + " 내려놓기";
                return "빈 자리";
            }
        }

        private void OnEnable()
        {
            // A stock whose display is already under the anchor keeps it instead of building another.
            if (hasStock && displayAnchor != null && displayAnchor.childCount > 0)
            {
                display = displayAnchor.GetChild(0).gameObject;
                return;
            }
            RebuildDisplay();
        }

        public bool Interact(GameObject actor)
        {
            if (actor == null) return false;

            var carrier = ResolveCarrier(actor);
            if (carrier == null) return false;
            // A cart awaiting purchase or an upgrade part cannot be traded here.
            if (carrier.IsPendingPurchase || carrier.IsUpgradePart) return false;

            var current = Catalog;
            if (current == null)
            {
                Debug.LogWarning("CartSwapStand: 수레 목록을 찾지 못해 아무것도 주고받을 수 없다.", this);
                return false;
            }

            // Stock on the stand and a cart in the hand: swap them.
            if (hasStock && carrier.IsCarrying)
            {
                // Exchange returns the kind the player was holding, which becomes the new stock.
                stocked = carrier.Exchange(stocked, current);
                RebuildDisplay();
                return true;
            }

            // Empty hand takes the stock.
            if (hasStock)
            {
                if (!carrier.TryPickUp(stocked, current)) return false;
                hasStock = false;
                RebuildDisplay();
                return true;
            }

            // Empty stand takes whatever is in the hand.
            if (!carrier.IsCarrying) return false;
            // Read before the put-down, since the held kind is gone afterwards; the returned value
            // is unused.
            var put = carrier.Held;
            // Stock changes only after a successful put-down, so a refusal leaves the stand empty.
            if (!carrier.TryPutDown(out _)) return false;

            stocked = put;
            hasStock = true;
            RebuildDisplay();
            return true;
        }

        // Rebuilds the showing replica. Exposed so setup code can change the stock after editing
        // the fields that define it.
        public void RebuildDisplay()
        {
            var anchor = displayAnchor != null ? displayAnchor : transform;
            // Clears the anchor before any early return, so an empty stand or a missing prefab
            // shows nothing.
            CartDisplayBuilder.Clear(anchor);
            display = null;

            if (!hasStock) return;

            var current = Catalog;
            CartCatalog.Entry entry;
            if (current == null || !current.TryGet(stocked, out entry) || entry.Prefab == null)
            {
                Debug.LogWarning(string.Format("{0}: {1} 의 프리팹이 목록에 없어 진열대가 빈 채로 보인다.", nameof(CartSwapStand), stocked), this);
                return;
            }

            display = CartDisplayBuilder.Build(entry.Prefab, anchor, displayHeight,
                string.Format("Display_{0}", stocked));
        }

        // Editor/setup entry point: which cart rests here.
        public void SetStock(CartCatalog from, CartKind kind)
        {
            // Does not rebuild; callers must call RebuildDisplay after it.
            catalog = from;
            stocked = kind;
            hasStock = true;
        }

        private CartCatalog Catalog
        {
            get
            {
                var roster = GameManager.Instance != null ? GameManager.Instance.CartRoster : null;
                var fromRoster = roster != null ? roster.Catalog : null;
                // The roster's catalog takes precedence over the serialized one whenever a game
                // manager exists.
                return fromRoster != null ? fromRoster : catalog;
            }
        }

        // Reads the local player's carrier.
        private static bool IsLocalCarrying
        {
            get { return PlayerCartCarry.Local != null && PlayerCartCarry.Local.IsCarrying; }
        }

        private string NameOf(CartKind kind)
        {
            var current = Catalog;
            CartCatalog.Entry entry;
            return current != null && current.TryGet(kind, out entry) ? entry.DisplayName : kind.ToString();
        }

        // Falls back to adding PlayerCartCarry when the player lacks it, and logs that the
        // prefab should carry the component itself.
        private static PlayerCartCarry ResolveCarrier(GameObject actor)
        {
            var carrier = actor.GetComponentInParent<PlayerCartCarry>();
            if (carrier != null) return carrier;

            // Adds the component to the actor itself, even when the hit collider is a child of the
            // player.
            carrier = actor.AddComponent<PlayerCartCarry>();
            Debug.Log("CartSwapStand: " + actor.name + " 에 PlayerCartCarry 가 없어 즉석에서 붙였다. Player.prefab 의 깨진 스크립트를 정리한 뒤에는 프리팹에 넣어 두는 편이 낫다.");
            return carrier;
        }
    }
}
