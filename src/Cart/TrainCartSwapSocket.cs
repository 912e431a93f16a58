/*
 * Lets the player swap the cart this socket sits on for the cart they are carrying. The socket's
 * parent is treated as the cart. IsInteractable and InteractionPrompt read the local player's
 * PlayerCartCarry for display. Interact re-checks the same conditions on the acting player's own
 * component, then finds the held kind's prefab in the resolved catalog. It lifts the socket out of
 * the old cart, lets TrainCartReplacer rebuild it, and re-attaches the socket at the same local
 * pose on the new cart. It then trades kinds with the carrier.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    // 허브에 실제로 놓여 있는 수레에 붙는 기구다. 슬롯을 직접 고르지 않고 지금 들고 있는 수레를
    // 그대로 올려놓으며, 두고 가면 그 수레가 이 자리에 꽂힌다. 이 자리는 누구의 돈도 거치지 않는다.
    [DisallowMultipleComponent]
    public class TrainCartSwapSocket : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        [Header("Cart")]
        [Tooltip("수레 종류별 프리팹 목록. 비우면 GameManager 의 명부가 쓰는 목록을 찾는다.")]
        [SerializeField] private CartCatalog catalog;

        [Tooltip("지금 이 자리에 붙어 있는 수레 종류.")]
        [SerializeField] private CartKind kind;

        [Header("Interaction")]
        [Tooltip("이 자리가 인정하는 최대 사거리(m). 탐지기 사거리와 함께 더 짧은 쪽이 쓰인다.")]
        [SerializeField, Min(0f)] private float maxInteractionRange = 3f;

        public CartKind Kind => kind;

        public Transform Transform => transform;

        public float MaxInteractionRange => maxInteractionRange;

        public bool IsInteractable
        {
            get
            {
                // The cart is only the direct parent, so the socket must sit directly under the
                // cart root.
                Transform cart = CartRoot;
                if (cart == null || !cart.gameObject.activeInHierarchy)
                {
                    return false;
                }

                // The prompt and the enabled state follow the local player, while Interact checks
                // whichever actor is passed in.
                PlayerCartCarry carry = PlayerCartCarry.Local;
                // 방금 받은 보상을 판단하기 전에는 잠긴 프리팹을 들고 허브로 돌아오기도 한다.
                return carry != null && carry.IsCarrying
                    && !carry.IsPendingPurchase && !carry.IsUpgradePart;
            }
        }

        public string InteractionPrompt
        {
            get
            {
                PlayerCartCarry carry = PlayerCartCarry.Local;
                if (carry == null || !carry.IsCarrying)
                {
                    // 눈에 보이는 것은 오직 지금 자리에 있는 수레뿐이다.
                    return NameOf(kind);
                }

                // If the carried kind matches, the prompt reports that and Interact refuses at the
                // kind check below.
                return carry.Held == kind
                    ? $"이미 {NameOf(kind)}다"
                    : $"{NameOf(kind)}를 {carry.HeldName}로 교체";
            }
        }

        public bool Interact(GameObject actor)
        {
            if (actor == null)
            {
                return false;
            }

            PlayerCartCarry carry = actor.GetComponentInParent<PlayerCartCarry>();
            if (carry == null || !carry.IsCarrying
                || carry.IsPendingPurchase || carry.IsUpgradePart)
            {
                return false;
            }

            // Swapping a cart for the same kind would only rebuild an identical cart, so it is
            // refused.
            if (carry.Held == kind)
            {
                return false;
            }

            Transform oldCart = CartRoot;
            if (oldCart == null)
            {
                return false;
            }

            CartCatalog resolved = Catalog;
            // A missing catalog, entry or prefab aborts here, before the hierarchy is touched.
            if (resolved == null || !resolved.TryGet(carry.Held, out CartCatalog.Entry newEntry)
                || newEntry.Prefab == null)
            {
                Debug.LogWarning(
                    $"{nameof(TrainCartSwapSocket)}: {carry.Held} 의 프리팹이 목록에 없어 교체할 수 없다.",
                    this);
                return false;
            }

            // 수레를 뗄 때 이 소켓도 그 안에서 함께 파괴된다. 먼저 바깥으로 빼 둔다.
            Vector3 localPosition = transform.localPosition;
            // The local pose is saved so it can be reapplied to whichever cart the socket ends up
            // on.
            Quaternion localRotation = transform.localRotation;
            // World position stays, so the socket does not jump while it is detached.
            transform.SetParent(oldCart.parent, worldPositionStays: true);

            if (!TrainCartReplacer.TryReplace(oldCart.gameObject, newEntry.Prefab,
                    $"Cart_{carry.Held}", out GameObject card))
            {
                // If the replacement fails, the socket goes back under its original parent with
                // its original offset.
                transform.SetParent(oldCart, worldPositionStays: false);
                transform.SetLocalPositionAndRotation(localPosition, localRotation);
                return false;
            }

            // The socket takes the same offset on the new cart that it had on the old one.
            transform.SetParent(card.transform, worldPositionStays: false);
            transform.SetLocalPositionAndRotation(localPosition, localRotation);
            // The stored kind becomes whatever Exchange returns, given the outgoing kind and the
            // catalog.
            kind = carry.Exchange(kind, resolved);
            // The null-conditional lets swaps still work when no network state instance exists.
            CartNetworkState.Instance?.InvalidateCartOrder();
            return true;
        }

        /// <summary>
        /// 빌더가 스폰 직후 목록과 현재 수레 종류를 채워 넣는 길.
        /// </summary>
        public void Bind(CartCatalog from, CartKind current)
        {
            catalog = from;
            kind = current;
        }

        private Transform CartRoot => transform.parent;

        private CartCatalog Catalog
        {
            get
            {
                CartRoster roster = GameManager.Instance != null ? GameManager.Instance.CartRoster : null;
                CartCatalog fromRoster = roster != null ? roster.Catalog : null;
                // The roster's catalog wins. The serialized field is used only when there is no
                // GameManager, no roster or no roster catalog.
                return fromRoster != null ? fromRoster : catalog;
            }
        }

        private string NameOf(CartKind value)
        {
            CartCatalog resolved = Catalog;
            // Without a catalog entry, the enum's name is shown, so prompts never come out empty.
            return resolved != null && resolved.TryGet(value, out CartCatalog.Entry entry)
                ? entry.DisplayName
                : value.ToString();
        }
    }
}
