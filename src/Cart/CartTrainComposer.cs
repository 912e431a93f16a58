/*
 * Keeps the spawned cart objects under the train root in step with a CartRoster, taken from
 * GameManager when present or else from a roster in the same scene. Compose binds to the roster's
 * change event and then diffs: it destroys carts no longer listed and builds missing ones from the
 * catalog behind the current tail. If anything changed, it re-links every owned cart in roster
 * order. Each pass also refreshes upgrade flags and logs the formation, and on change it
 * invalidates the networked cart order. The tail is found by scanning CartTrainFollower links
 * under the root, falling back to the king's carriage. Start composes once, and Update keeps
 * retrying until a roster is bound.
 */
using System.Collections.Generic;
using System.Text;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    ///     Keeps the actual functional-cart assemblies matched to the purchase roster. Stage starts with none;
    ///     every purchase appends its real interactable cart body to the chain.
    /// </summary>
    [DisallowMultipleComponent]
    public class CartTrainComposer : MonoBehaviour
    {
        /// <summary>
        /// When left empty, Root falls back to this object's transform.
        /// </summary>
        [Header("References")]
        [Tooltip("편성을 맞출 열차. KingTrain 인스턴스를 연결한다. 비우면 이 오브젝트 자신을 쓴다.")]
        [SerializeField] private Transform trainRoot;

        /// <summary>
        /// Used only when the active roster has no catalog of its own.
        /// </summary>
        [Tooltip("GameManager 가 없는 Sandbox 단독 실행에서 쓸 목록.\nGameManager 가 있으면 그쪽 명부의 목록을 먼저 쓴다.")]
        [SerializeField] private CartCatalog fallbackCatalog;

        [Tooltip("GameManager 가 없는 Sandbox 단독 실행에서 쓸 명부.\n실제 게임 흐름에서는 GameManager 의 명부가 먼저이며, 이 칸은 비워 둔다.")]
        [SerializeField] private CartRoster fallbackRoster;

        /// <summary>
        /// Used when the tail has no follower, such as the bare king carriage, or when its gap is
        /// effectively zero.
        /// </summary>
        [Header("Rules")]
        [Tooltip("열차가 비어 간격을 잴 수 없을 때 쓸 값. KingTrain 프리팹의 수레 간격과 맞춘다.")]
        [SerializeField] [Min(0.1f)] private float fallbackGap = 2.8f;

        /// <summary>
        /// The roster whose change event Compose is subscribed to. Once it is set, Update stops
        /// trying to bind.
        /// </summary>
        CartRoster boundRoster;
        /// <summary>
        /// At most one object per CartKind. Entries can point at objects Unity has already
        /// destroyed.
        /// </summary>
        readonly Dictionary<CartKind, GameObject> spawned = new Dictionary<CartKind, GameObject>();

        Transform Root => trainRoot != null ? trainRoot : transform;
        public Transform TrainRoot => Root;
        public bool IsOptionalFormationFull => Roster != null && Roster.IsFull;

        /// <summary>Tail transform when the train is non-empty.</summary>
        public bool TryGetTail(out Transform tail)
        {
            return TryFindTail(out _, out tail);
        }

        /// <summary>
        /// Gives the pose the next appended cart would take, or false when there is no tail.
        /// </summary>
        public bool TryGetAppendPose(out Vector3 position, out Quaternion rotation)
        {
            position = default;
            rotation = Quaternion.identity;
            if (!TryFindTail(out CartTrainFollower tail, out Transform tailTransform))
                return false;
            AppendPose(tailTransform, AppendGap(tail), out position, out rotation);
            return true;
        }

        /// <summary>
        /// Fails when there is no catalog, no entry for the kind, or an entry with a null prefab.
        /// </summary>
        public bool TryGetCartPrefab(CartKind kind, out GameObject prefab)
        {
            prefab = null;
            CartCatalog prefabs = Catalog;
            if (prefabs == null || !prefabs.TryGet(kind, out CartCatalog.Entry entry))
                return false;
            prefab = entry.Prefab;
            return prefab != null;
        }

        /// <summary>
        /// Places the new cart gap units behind the tail along its local back axis, with the same
        /// rotation. For example, a tail at (0, 0, 10) facing +Z with a gap of 2.8 gives (0, 0,
        /// 7.2).
        /// </summary>
        public static void AppendPose(Transform tail, float gap, out Vector3 position,
            out Quaternion rotation)
        {
            rotation = tail.rotation;
            position = tail.position + tail.rotation * Vector3.back * gap;
        }

        float AppendGap(CartTrainFollower tail)
        {
            return tail != null && tail.GapToFront > Mathf.Epsilon ? tail.GapToFront : fallbackGap;
        }

        CartRoster Roster
        {
            get
            {
                // GameManager's roster wins. Otherwise the first CartRoster found in this scene is
                // cached in fallbackRoster for later reads.
                if (GameManager.Instance != null && GameManager.Instance.CartRoster != null)
                    return GameManager.Instance.CartRoster;
                if (fallbackRoster == null)
                    foreach (CartRoster r in FindObjectsByType<CartRoster>())
                        if (r.gameObject.scene == gameObject.scene) { fallbackRoster = r; break; }
                return fallbackRoster;
            }
        }

        CartCatalog Catalog
        {
            get
            {
                // Prefers the roster's catalog and falls back to the serialized one.
                CartCatalog fromRoster = Roster != null ? Roster.Catalog : null;
                return fromRoster != null ? fromRoster : fallbackCatalog;
            }
        }

        void Start()
        {
            // With no roster yet, Compose returns early and Update keeps retrying the bind.
            Compose();
        }

        void Update()
        {
            if (!SimulationTime.Advancing) return;
            if (boundRoster != null) return;
            if (!Bind()) return;
            Compose();
        }

        /// <summary>
        /// Subscribes Compose to roster changes. Every caller first checks boundRoster, so the
        /// subscription happens once.
        /// </summary>
        bool Bind()
        {
            CartRoster roster = Roster;
            if (roster == null) return false;
            boundRoster = roster;
            boundRoster.OnRosterChanged += Compose;
            return true;
        }

        void OnDestroy()
        {
            // Unsubscribes so the roster no longer calls Compose on a destroyed composer.
            if (boundRoster == null) return;
            boundRoster.OnRosterChanged -= Compose;
            boundRoster = null;
        }

        /// <summary>Runs the diff once. Safe to call from Sandbox UI or tests.</summary>
        public void Compose()
        {
            // Does nothing until a roster can be bound.
            if (boundRoster == null && !Bind()) return;
            bool changed = RemoveDropped();
            // The non-short-circuit |= ensures missing carts are still added after removals.
            changed |= AddMissing();
            if (changed) ArrangePurchased();
            // Upgrade flags are refreshed on every pass because an upgrade can change without any
            // cart being added or removed.
            foreach (KeyValuePair<CartKind, GameObject> spawnedCart in spawned)
                if (spawnedCart.Value != null
                    && spawnedCart.Value.TryGetComponent(out FunctionalCart functional))
                    functional.SetUpgradeCommitted(boundRoster.IsCartUpgraded(spawnedCart.Key));
            if (changed) CartNetworkState.Instance?.InvalidateCartOrder();
            // Logs on every pass, even when nothing changed.
            LogFormation();
        }

        /// <summary>Destroys any spawned cart the player no longer owns.</summary>
        bool RemoveDropped()
        {
            if (spawned.Count == 0) return false;
            // Kinds are collected first because the dictionary cannot be changed while it is being
            // enumerated.
            List<CartKind> gone = new List<CartKind>();
            foreach (KeyValuePair<CartKind, GameObject> entry in spawned)
                if (!boundRoster.Contains(entry.Key)) gone.Add(entry.Key);
            foreach (CartKind kind in gone)
            {
                GameObject cart = spawned[kind];
                spawned.Remove(kind);
                // An already-destroyed entry is simply dropped from the map.
                if (cart == null) continue;
                CartTrainFollower follower = cart.GetComponent<CartTrainFollower>();
                if (follower != null) follower.Detach();
                if (Application.isPlaying) Destroy(cart);
                else DestroyImmediate(cart);
            }
            return gone.Count > 0;
        }

        /// <summary>Spawns and couples any purchased cart that has no object yet, at the tail.</summary>
        bool AddMissing()
        {
            // Without a catalog nothing can be built, so it reports no change.
            CartCatalog catalog = Catalog;
            if (catalog == null) return false;
            bool changed = false;
            foreach (CartKind kind in boundRoster.PurchasedCarts)
            {
                // Kinds that already have an object are skipped, so a kind is never spawned twice.
                if (spawned.ContainsKey(kind)) continue;
                // A kind with no prefab is warned about and skipped while the other kinds
                // continue.
                if (!catalog.TryGet(kind, out CartCatalog.Entry entry) || entry.Prefab == null)
                {
                    Debug.LogWarning(
                        $"{nameof(CartTrainComposer)}: {kind}의 프리팹이 목록에 없어 열차에 붙이지 못한다.", this);
                    continue;
                }
                // With no tail at all the loop stops, keeping whatever it already added.
                if (!TryFindTail(out CartTrainFollower tailFollower, out Transform tail))
                {
                    Debug.LogWarning($"{nameof(CartTrainComposer)}: 열차 끝을 찾지 못해 {kind}를 붙이지 못한다. " +
                                     "열차에 CartTrainFollower 를 가진 수레도, 마차도 없다.", this);
                    return changed;
                }
                float gap = AppendGap(tailFollower);
                // The cart is instantiated under an inactive temporary parent so it stays inactive
                // while its sockets, upgrade flag, pose and follower link are set up. Reparenting
                // to Root with worldPositionStays true keeps that pose, and then the temporary
                // parent is removed.
                GameObject assemblyRoot = new GameObject("Cart assembly");
                assemblyRoot.SetActive(false);
                GameObject cart = Instantiate(entry.Prefab, assemblyRoot.transform);
                cart.name = $"Cart_{kind}";
                if (cart.TryGetComponent(out TrainCart trainCart))
                    CartUpgradeAttachSocket.EnsureAttached(trainCart);
                FunctionalCart functional = cart.GetComponent<FunctionalCart>();
                if (functional != null)
                {
                    CartUpgradeAttachSocket.EnsureAttached(functional);
                    functional.SetUpgradeCommitted(boundRoster.IsCartUpgraded(kind));
                }
                AppendPose(tail, gap, out Vector3 pos, out Quaternion rot);
                cart.transform.SetPositionAndRotation(pos, rot);
                CartTrainFollower follower = cart.GetComponent<CartTrainFollower>();
                if (follower != null) follower.AttachBehind(tail, gap);
                cart.transform.SetParent(Root, true);
                if (Application.isPlaying) Destroy(assemblyRoot);
                else DestroyImmediate(assemblyRoot);
                // Only in play mode: on the server every spawned network player is pushed clear of
                // the new cart. The local player is pushed only when it has no spawned network
                // player, as in offline play.
                Transform local = Application.isPlaying ? LocalPlayer.Find() : null;
                if (Application.isPlaying)
                    foreach (NetworkPlayer remote in
                        FindObjectsByType<NetworkPlayer>(FindObjectsSortMode.None))
                        if (remote.IsSpawned && remote.IsServer)
                            CartSpawnClearance.PushOut(cart, remote.GetComponent<PlayerMovement>());
                NetworkPlayer networkLocal = local != null
                    ? local.GetComponent<NetworkPlayer>() : null;
                if (local != null && (networkLocal == null || !networkLocal.IsSpawned))
                    CartSpawnClearance.PushOut(cart, local.GetComponent<PlayerMovement>());
                spawned[kind] = cart;
                changed = true;
            }
            return changed;
        }

        /// <summary>
        ///     Re-heads every owned cart, backmost slot first, so the order matches the roster and a
        ///     freshly built cart joins onto the current tail instead of leaving a gap.
        /// </summary>
        void ArrangePurchased()
        {
            // Every owned follower is detached before the tail is looked up.
            foreach (GameObject cart in spawned.Values)
                if (cart != null)
                    cart.GetComponent<CartTrainFollower>()?.Detach();
            if (!TryFindTail(out CartTrainFollower tailFollower, out Transform tail))
                return;
            // The gap is taken once from the base tail and reused for every cart. For example,
            // with the carriage at z = 0 facing +Z and a gap of 2.8, two carts land at -2.8 and
            // -5.6.
            float gap = AppendGap(tailFollower);
            foreach (CartKind kind in boundRoster.PurchasedCarts)
                if (spawned.TryGetValue(kind, out GameObject cart) && cart != null)
                {
                    CartTrainFollower follower = cart.GetComponent<CartTrainFollower>();
                    // A cart without a follower keeps its place, and the next cart links to the
                    // previous tail.
                    if (follower == null) continue;
                    follower.AttachBehind(tail, gap);
                    AppendPose(tail, gap, out Vector3 pos, out Quaternion rot);
                    cart.transform.SetPositionAndRotation(pos, rot);
                    // Each placed cart becomes the head for the next cart in roster order.
                    tail = cart.transform;
                }
        }

        /// <summary>
        ///     The rearmost part of the chain: among followers, the one that no other follower is heading
        ///     for; without followers, the king's carriage. Fails when there is neither rather than
        ///     guessing where a cart belongs.
        /// </summary>
        bool TryFindTail(out CartTrainFollower tail, out Transform tailTransform)
        {
            // On the carriage fallback, tail stays null and only tailTransform is set.
            tail = null;
            tailTransform = null;
            CartTrainFollower[] followers = Root.GetComponentsInChildren<CartTrainFollower>();
            foreach (CartTrainFollower candidate in followers)
            {
                // A follower with no Front, or one that is inactive, cannot be the tail.
                if (candidate.Front == null || !candidate.gameObject.activeInHierarchy) continue;
                bool isFront = false;
                foreach (CartTrainFollower other in followers)
                    if (other != candidate && other.Front == candidate.transform
                        && other.gameObject.activeInHierarchy)
                    { isFront = true; break; }
                // Returns the first active, linked follower that no other active follower heads
                // toward. If the chain branches, hierarchy order decides which one wins.
                if (!isFront) { tail = candidate; tailTransform = candidate.transform; return true; }
            }
            KingCarriageMover king = Root.GetComponentInChildren<KingCarriageMover>();
            if (king == null) return false;
            tailTransform = king.transform;
            return true;
        }

        void LogFormation()
        {
            StringBuilder line = new StringBuilder("[수레 편성] ");
            // Lists every roster cart and tags each one by whether this composer holds a spawned
            // object for it.
            foreach (CartKind kind in boundRoster.Carts)
                line.Append(kind).Append(spawned.ContainsKey(kind) ? "(추가) " : "(기본) ");
            Debug.Log(line.ToString(), this);
        }
    }
}
