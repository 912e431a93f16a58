/*
 * Lets a player pick up a ground item through IInteractable. Interact first routes by authority:
 * dedicated-scene entities send a pickup request through WorldReplication, and spawned network
 * objects on non-authority peers send one through WorldNetworkState. Everything else is handled
 * locally by category. Resource, tool, loot and road-tile handlers free the hand through
 * PlayerDropController, recheck CanReceive, move the amount into the matching carry component and
 * remove it from the Item with TryTake. Acorns go straight into the upgrade-point wallet. Once the
 * stack is used up, Consume despawns, destroys or deactivates the object. Each pickup also bumps a
 * shared static version whenever its stone or sand stack changes availability, type, amount or
 * position.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.Resource;
using System;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>
    /// 주울 수 있는 아이템에 붙이는 컴포넌트.
    /// 플레이어가 상호작용하면 아이템 종류에 맞게 손에 들게 한다.
    /// 다 주워지면 아이템을 파괴하거나 끈다.
    /// </summary>
    [RequireComponent(typeof(Item))]
    public class ItemPickup : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// When left empty, ResolveSpawner finds one in the scene the first time a held tool must
        /// be dropped, then caches it.
        /// </summary>
        [Tooltip("도구 교체로 내려놓을 때 쓸 스포너. 비우면 씬에서 찾는다.")]
        [SerializeField] private ItemSpawner itemSpawner;

        /// <summary>손을 비운 뒤 실제로 받을지 읽기 전용으로 진단한다.</summary>
        public static bool CanReceive(
            GameObject actor,
            ItemDefinition item,
            int amount,
            bool replaceHeldTool = false)
        {
            // Purely read-only. A hand lock or anything held that would have to be put down makes
            // this false, so true means the actor can take the item as its hand is right now.
            if (actor == null || item == null || amount <= 0 ||
                PlayerActionGate.IsBlocked(actor) || IsHandLocked(actor) ||
                NeedsHandReplacement(actor, item.Category)) return false;
            switch (item.Category)
            {
                case ItemCategory.Resource:
                    {
                        var carry = actor.GetComponentInParent<PlayerCarry>();
                        return carry != null && carry.CanCarry(item.ResourceType, amount);
                    }
                case ItemCategory.Tool:
                    {
                        var gatherer = actor.GetComponentInParent<ResourceGatherer>();
                        // Tools come one at a time. replaceHeldTool lets an actor already holding
                        // a tool still qualify, which the tool pickup path relies on.
                        return amount == 1 && item.ToolType != ToolType.None &&
                               gatherer != null &&
                               (replaceHeldTool || gatherer.HeldTool == ToolType.None);
                    }
                case ItemCategory.Loot:
                    {
                        var loot = actor.GetComponentInParent<PlayerLootCarry>();
                        return amount == 1 && loot != null && loot.CanStore(item);
                    }
                case ItemCategory.RoadTile:
                    // The amount must fit in the free road-tile capacity.
                    return CanReceiveRoadAmount(actor.GetComponentInParent<PlayerRoadTileCarry>(), amount);
                default: return false;
            }
        }
        /// <summary>손을 비우기 요청이 생기는 조건. 바닥 아이템에 닿았다는 이유만으로 손을 비우지 않도록 받을 아이템을 받고 판단한다.</summary>
        public static bool NeedsHandReplacement(GameObject actor, ItemCategory incoming)
        {
            if (actor == null) return false;
            // Holding a bomb needs the hand emptied whatever the incoming category.
            if (Cart.BombCarryService.IsHolding(actor)) return true;
            // Each block flags something held in a category other than the incoming one; for
            // example, incoming Tool while carrying three stones returns true at this carry check.
            if (incoming != ItemCategory.Resource)
            {
                var carry = actor.GetComponentInParent<PlayerCarry>();
                if (carry != null && !carry.IsEmpty) return true;
            }
            if (incoming != ItemCategory.Tool)
            {
                var gatherer = actor.GetComponentInParent<ResourceGatherer>();
                if (gatherer != null && gatherer.HeldTool != ToolType.None) return true;
            }
            if (incoming != ItemCategory.Loot)
            {
                var loot = actor.GetComponentInParent<PlayerLootCarry>();
                if (loot != null && !loot.IsEmpty) return true;
            }
            if (incoming != ItemCategory.RoadTile)
            {
                var roads = actor.GetComponentInParent<PlayerRoadTileCarry>();
                // This is the last check, so its result is returned directly.
                return roads != null && roads.HasRoadTile;
            }
            return false;
        }
        /// <summary>
        /// For example, with Capacity 5 and Count 3, amounts 1 and 2 pass and 3 fails.
        /// </summary>
        public static bool CanReceiveRoadAmount(PlayerRoadTileCarry roads, int amount)
            => roads != null && amount > 0 && amount <= roads.Capacity - roads.Count;

        /// <summary>주워지면 호출된다 (인자: 아이템, 줍는 쪽).</summary>
        public event Action<ItemPickup, GameObject> OnPickedUp;
        /// <summary>도토리를 지갑에 넣은 뒤 호출된다 (인자: 지갑, 수량).</summary>
        public event Action<UpgradePointWallet, int> OnAcornsCollected;
        /// <summary>
        /// Raised when a local pickup attempt is refused after its checks or hand-freeing fail.
        /// </summary>
        public event Action<ItemPickup, GameObject> OnPickupRejected;

        private Item cachedItem;
        private ItemManager itemManager;
        /// <summary>
        /// Set by Consume and cleared only by ResetPickup. While true, the pickup is neither
        /// interactable nor catchable.
        /// </summary>
        private bool pickedUp;
        /// <summary>
        /// True only while a local Interact handler runs, so IsInteractable and CanCatch report
        /// false to any call made during the pickup.
        /// </summary>
        private bool pickupInProgress;
        /// <summary>주울 수 있는 돌/모래 자원의 상태가 바뀔 때마다 올라가는 버전.</summary>
        internal static uint NavigationVersion { get; private set; }
        /// <summary>
        /// Snapshot of the last published state, compared in RefreshNavigationState to decide
        /// whether to bump the version.
        /// </summary>
        private bool navigationAvailable;
        private ResourceType navigationResource;
        private int navigationAmount;
        private Vector2 navigationPosition;

        private Item Item => cachedItem != null ? cachedItem : (cachedItem = GetComponent<Item>());
        internal Item SourceItem => Item;
        /// <summary>
        /// Registration lasts from Awake to OnDestroy, so a deactivated pickup stays registered
        /// until destroyed.
        /// </summary>
        private void Awake() => SceneObjects<ItemPickup>.Register(this);
        private void OnDestroy() => SceneObjects<ItemPickup>.Unregister(this);
        private void OnEnable()
        {
            if (Item != null) Item.OnAmountChanged += RefreshNavigationState;
            // Refreshes immediately so enabling an available stack bumps the version without
            // waiting for an amount change.
            RefreshNavigationState(Item);
        }
        private void OnDisable()
        {
            if (Item != null) Item.OnAmountChanged -= RefreshNavigationState;
            // An available stack going away counts as a change.
            if (navigationAvailable) NavigationVersion++;
            navigationAvailable = false;
        }
        private void Update()
        {
            // Movement raises no event, so position is rechecked every frame while simulation time
            // is advancing.
            if (SimulationTime.Advancing) RefreshNavigationState(Item);
        }
        private void RefreshNavigationState(Item item)
        {
            bool available = isActiveAndEnabled && item != null && item.Category == ItemCategory.Resource &&
                (item.ResourceType == ResourceType.Stone || item.ResourceType == ResourceType.Sand) && IsInteractable;
            var position = new Vector2(transform.position.x, transform.position.z);
            // Bumps when availability flips or, while available, the type, amount or XZ position
            // differs; for example, a stack dropping from 4 to 3 bumps once.
            if (available != navigationAvailable || available &&
                (item.ResourceType != navigationResource || item.Amount != navigationAmount || position != navigationPosition))
                NavigationVersion++;
            navigationAvailable = available;
            // Snapshot fields are left stale when unavailable; they are only compared while
            // available.
            if (!available) return;
            navigationResource = item.ResourceType;
            navigationAmount = item.Amount;
            navigationPosition = position;
        }

        public Transform Transform => transform;

        public string InteractionPrompt
        {
            get
            {
                var item = Item;
                var definition = item != null ? item.Definition : null;
                // Without a definition there is no prompt.
                if (definition == null) return string.Empty;
                switch (definition.Category)
                {
                    case ItemCategory.Resource: return $"{definition.DisplayName} {item.Amount}개 줍기";
                    case ItemCategory.Loot: return $"{definition.DisplayName} 줍기";
                    case ItemCategory.Acorn: return $"도토리 획득 (+{item.Amount})";
                    default: return $"{definition.DisplayName} 집기";
                }
            }
        }

        // 날아가는 중이거나 떨어지는 중인 아이템은 줍지 않는다.
        public bool IsInteractable => !pickedUp && !pickupInProgress && Item != null &&
                                      !Item.ChestRewardPending && Item.Amount > 0 && !Item.IsInFlight &&
                                      GetComponent<AcornDropVisual>() is not { IsFalling: true };

        // 날아가는 중인 아이템은 비행 0.2초가 지났고 손이 닿는 거리면 받아낼 수 있다.
        public bool CanCatch(GameObject actor) =>
            actor != null && !pickedUp && !pickupInProgress && Item != null &&
            !Item.ChestRewardPending && Item.Amount > 0 && Item.IsInFlight &&
            Item.FlightAge >= 0.2f && ItemCatchRules.WithinReach(actor.transform.position, transform.position);

        public bool Interact(GameObject actor)
        {
            // Accepts either a normal ground item or an in-flight item the actor can catch.
            if (actor == null || (!IsInteractable && !CanCatch(actor))) return false;
            if (PlayerActionGate.IsBlocked(actor)) return false;
            if (Item == null || Item.Definition == null) return false;

            // Dedicated scene entities take precedence. The return value of true means the request
            // was sent, not that the pickup succeeded.
            var scenePickup = GetComponent<DedicatedEntityIdentity>();
            if (scenePickup != null)
            {
                var worldState = WorldReplication.Current;
                if (worldState == null) return false;
                worldState.RequestPickupItem(scenePickup.Id); return true;
            }
            // Non-authority peers never change a spawned item locally; they ask the authority by
            // NetworkObjectId.
            if (!HasAuthority && TryGetSpawnedNetworkObject(out var networked))
            {
                var state = WorldNetworkState.Instance;
                if (state == null) return false;
                state.RequestPickupItemRequest(networked.NetworkObjectId); return true;
            }

            // Cleared in finally so a throwing handler cannot leave the item permanently
            // uninteractable.
            pickupInProgress = true;
            try
            {
                switch (Item.Category)
                {
                    case ItemCategory.Resource: return InteractAsResource(actor, Item);
                    case ItemCategory.Tool: return InteractAsTool(actor, Item);
                    case ItemCategory.RoadTile: return InteractAsRoadTile(actor);
                    case ItemCategory.Loot: return InteractAsLoot(actor, Item);
                    case ItemCategory.Acorn: return InteractAsAcorn(actor, Item);
                    default: return false;
                }
            }
            finally { pickupInProgress = false; }
        }

        /// <summary>
        /// Only clears pickedUp, for reuse of a pickup that was deactivated rather than destroyed.
        /// </summary>
        public void ResetPickup() => pickedUp = false;

        private bool InteractAsAcorn(GameObject actor, Item item)
        {
            // Acorns are handled only with authority. The whole stack goes to the GameManager's
            // wallet, or to any wallet in the scene when there is no GameManager.
            if (!HasAuthority) return false;
            var wallet = GameManager.Instance != null ? GameManager.Instance.UpgradePoints
                : UnityEngine.Object.FindAnyObjectByType<UpgradePointWallet>();
            if (wallet == null) return false;
            int taken = item.TryTake(item.Amount, out bool _);
            if (taken <= 0) return false;
            wallet.AwardTreasure(taken);
            OnAcornsCollected?.Invoke(wallet, taken);
            Consume(actor);
            return true;
        }

        /// <summary>사냥꾼 로터리/환불 투척용: 손으로 줍지 않고 자원 1개를 떼어낸다. 1개를 통째로 내면 true.</summary>
        public bool TryTakeOneResource(GameObject actor, out ResourceType resource)
            => TryTakeResource(actor, 1, out resource) == 1;

        /// <summary>성벽 건축용: 주운 것과 같은 묶음 차감/리스폰/회계를 지키며 요청 수량만큼 떼어낸다.</summary>
        public int TryTakeResource(GameObject actor, int requested, out ResourceType resource)
        {
            resource = ResourceType.Stone;
            // Only stone and sand stacks can be taken this way. Stone is also the out value on
            // failure.
            if (!HasAuthority || !isActiveAndEnabled || !IsInteractable || Item == null ||
                Item.Category != ItemCategory.Resource || Item.Amount <= 0 || requested <= 0 ||
                Item.ResourceType is not (ResourceType.Stone or ResourceType.Sand)) return 0;
            // Partial takes leave the object in place; for example, from a stack of 5, a request
            // of 3 returns 3, leaves 2 and raises OnPickedUp without consuming.
            resource = Item.ResourceType;
            int taken = Item.TryTake(requested, out bool consumed);
            if (taken <= 0) return 0;
            if (consumed) Consume(actor); else OnPickedUp?.Invoke(this, actor);
            return taken;
        }

        private bool InteractAsResource(GameObject actor, Item item)
        {
            var carry = actor.GetComponentInParent<PlayerCarry>();
            if (carry == null)
            {
                Debug.LogWarning($"ItemPickup: {actor.name}에 PlayerCarry가 없어 줍을 수 없다.", this);
                return false;
            }
            // Freeing the hand may drop tools, loot, road tiles or a bomb before the resource
            // check runs.
            if (!TryFreeHandForResource(actor))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            // 다른 종류의 자원을 들고 있으면 먼저 내려놓는다. 내려놓지 못하면 거부한다.
            if (!carry.IsEmpty && carry.HeldResourceType != item.ResourceType &&
                StackRules.IsResource(item.ResourceType) && item.Amount > 0 && !TryDropHeldResources(actor))
            {
                OnPickupRejected?.Invoke(this, actor); return false;
            }
            // remaining is how much of this stack the carry will accept given what it already
            // holds and its capacity.
            int remaining = StackRules.ResolvePickupAmount(
                carry.HeldResourceType, carry.HeldAmount, carry.Capacity,
                item.ResourceType, item.Amount);
            // The carry is filled before the Item is reduced. CanReceive is rechecked here because
            // freeing the hand changed what the actor holds.
            if (!CanReceive(actor, item.Definition, remaining) ||
                !carry.TryCarry(item.ResourceType, remaining)) { OnPickupRejected?.Invoke(this, actor); return false; }

            // 실제로 떼어낸 양이 다르면 든 양을 그에 맞춘다.
            int taken = item.TryTake(remaining, out bool consumed);
            // Undoes the full provisional amount, then re-adds what was really taken; for example,
            // remaining 4 and taken 3 consumes 4 and carries 3.
            if (taken != remaining)
            {
                carry.TryConsume(item.ResourceType, remaining);
                if (taken > 0) carry.TryCarry(item.ResourceType, taken);
            }
            // Nothing was taken and the carry has already been reverted, so the pickup fails
            // without a rejection event.
            if (taken <= 0) return false;
            if (consumed) Consume(actor); else OnPickedUp?.Invoke(this, actor);
            return true;
        }

        private bool InteractAsTool(GameObject actor, Item item)
        {
            var gatherer = actor.GetComponentInParent<ResourceGatherer>();
            if (gatherer == null)
            {
                Debug.LogWarning($"ItemPickup: {actor.name}에 ResourceGatherer가 없어 도구를 집을 수 없다.", this);
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            if (!TryFreeHandOfResources(actor))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            // Captured before any change so the old tool can be spawned back into the world.
            var previousTool = gatherer.HeldTool;
            // 교체할 수 있는지 먼저 확인하고, 들고 있던 도구는 이 자리에 아이템으로 떨어뜨린다.
            if (!CanReceive(actor, item.Definition, 1, replaceHeldTool: true))
            {
                OnPickupRejected?.Invoke(this, actor); return false;
            }
            // The old tool is spawned at this pickup's position before the new one is equipped. A
            // spawn failure rejects the pickup while the actor keeps the old tool.
            if (previousTool != ToolType.None)
            {
                var spawner = ResolveSpawner();
                if (spawner == null || !spawner.TrySpawn(previousTool, transform.position, out _))
                {
                    OnPickupRejected?.Invoke(this, actor); return false;
                }
            }
            // Tool pickups always consume the whole item.
            gatherer.HeldTool = item.ToolType;
            Consume(actor);
            return true;
        }

        // 도로 타일을 들 수 있는 만큼 받는다. 받지 못하면 거부한다.
        private bool InteractAsRoadTile(GameObject actor)
        {
            // Any IRoadTileHolder can take a single tile; PlayerRoadTileCarry, when present,
            // allows taking several at once.
            var roads = actor.GetComponentInParent<IRoadTileHolder>();
            if (roads == null)
            {
                Debug.LogWarning($"ItemPickup: {actor.name}에 IRoadTileHolder가 없어 도로 타일을 집을 수 없다.", this);
                return false;
            }
            var carry = actor.GetComponentInParent<PlayerRoadTileCarry>();
            // With a carry, takes as many as fit; for example, 5 on the ground with capacity 4 and
            // count 1 gives 3. Without a carry, exactly one tile goes through TryReceiveRoadTile.
            int amount = carry != null ? Mathf.Min(Item.Amount, Mathf.Max(0, carry.Capacity - carry.Count)) : 1;
            if (amount <= 0 || (carry != null ? !CanReceiveRoadAmount(carry, amount) || !carry.AddRoadTile(amount)
                : !roads.TryReceiveRoadTile()))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            // Whether the stack is used up decides between removing the object and just reporting
            // the partial pickup.
            Item.TryTake(amount, out bool consumed);
            if (consumed) Consume(actor); else OnPickedUp?.Invoke(this, actor);
            return true;
        }

        private bool InteractAsLoot(GameObject actor, Item item)
        {
            var loot = actor.GetComponentInParent<PlayerLootCarry>();
            if (loot == null)
            {
                Debug.LogWarning($"ItemPickup: {actor.name}에 PlayerLootCarry가 없어 파밍 아이템을 들 수 없다.", this);
                return false;
            }
            // A full loot carry first drops its loot. A hand-locked actor skips the drop and is
            // refused later by CanReceive.
            if (loot.IsFull && !IsHandLocked(actor) && !TryDropHeldLoot(actor))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            // Checked before freeing the hand so other held things are not dropped for loot that
            // could not be stored anyway.
            if (!loot.CanStore(item.Definition))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            if (!TryFreeHandForLoot(actor))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            if (!CanReceive(actor, item.Definition, 1) || !loot.TryStore(item.Definition))
            {
                OnPickupRejected?.Invoke(this, actor);
                return false;
            }
            // ItemManager is told about the stored definition only when one exists in the scene.
            ResolveItemManager()?.PickUpItem(item.Definition);
            Consume(actor);
            return true;
        }

        private static bool HasAuthority => NetworkAuthority.IsAuthority;

        private bool TryGetSpawnedNetworkObject(out NetworkObject networked)
        {
            networked = GetComponent<NetworkObject>();
            return networked != null && networked.IsSpawned;
        }

        /// <summary>
        /// pickedUp is set before OnPickedUp fires, so handlers already see the item as not
        /// interactable.
        /// </summary>
        private void Consume(GameObject actor)
        {
            pickedUp = true;
            OnPickedUp?.Invoke(this, actor);
            // 네트워크로 스폰된 아이템은 권한이 있을 때만 디스폰한다.
            if (TryGetSpawnedNetworkObject(out var networked))
            {
                if (HasAuthority)
                    networked.Despawn();
                return;
            }
            // destroyOnPickup decides whether the object is destroyed or kept inactive for reuse.
            if (destroyOnPickup) Destroy(gameObject);
            else gameObject.SetActive(false);
        }

        /// <summary>플레이어가 손에 든 다른 것을 월드로 내려놓아 손을 비운다.</summary>
        private bool TryFreeHandForResource(GameObject actor)
        {
            // A hand lock refuses outright. When nothing needs putting down, no drop controller is
            // required.
            if (IsHandLocked(actor)) return false;
            if (!NeedsHandReplacement(actor, ItemCategory.Resource)) return true;
            var controller = ResolveDropController(actor);
            return controller != null && controller.TryMakeRoomForResource();
        }

        /// <summary>도구 착용 전에 손에 든 자원을 내려놓는다.</summary>
        private bool TryFreeHandOfResources(GameObject actor)
        {
            if (IsHandLocked(actor)) return false;
            if (!NeedsHandReplacement(actor, ItemCategory.Tool)) return true;
            var controller = ResolveDropController(actor);
            return controller != null && controller.TryMakeRoomForTool();
        }

        private bool TryFreeHandForLoot(GameObject actor)
        {
            if (IsHandLocked(actor)) return false;
            if (!NeedsHandReplacement(actor, ItemCategory.Loot)) return true;
            var controller = ResolveDropController(actor);
            return controller != null && controller.TryMakeRoomForLoot();
        }

        private bool TryDropHeldResources(GameObject actor)
        {
            var controller = ResolveDropController(actor);
            return controller != null && controller.TryDropAllResources();
        }

        private bool TryDropHeldLoot(GameObject actor)
        {
            var controller = ResolveDropController(actor);
            return controller != null && controller.TryDropLoot();
        }

        /// <summary>
        /// The hand counts as locked while carrying a corpse or a cart upgrade part.
        /// </summary>
        private static bool IsHandLocked(GameObject actor)
        {
            return IsCarryingCorpse(actor) || actor.GetComponentInParent<PlayerCartCarry>() is { IsUpgradePart: true };
        }

        private static bool IsCarryingCorpse(GameObject actor)
        {
            var carrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            return carrier != null && carrier.IsCarrying;
        }

        private PlayerDropController ResolveDropController(GameObject actor)
        {
            // Logs a warning on every call where the controller is missing.
            var controller = actor.GetComponentInParent<PlayerDropController>();
            if (controller == null)
                Debug.LogWarning("ItemPickup: 손에 든 것이 있으나 PlayerDropController가 없어 내려놓을 수 없다.", this);
            return controller;
        }

        private ItemManager ResolveItemManager()
        {
            if (itemManager != null) return itemManager;
            // Searches the scene again on each call until an ItemManager is found.
            return itemManager = UnityEngine.Object.FindAnyObjectByType<ItemManager>();
        }

        /// <summary>교체 시 이전 도구를 떨어뜨릴 스포너를 찾는다. 씬에서 한 번만 찾고 캐시한다.</summary>
        private ItemSpawner ResolveSpawner()
        {
            if (itemSpawner != null) return itemSpawner;
            itemSpawner = UnityEngine.Object.FindAnyObjectByType<ItemSpawner>();
            return itemSpawner;
        }

        /// <summary>
        /// Declared at the end but read by Consume; defaults to destroying the object.
        /// </summary>
        [Tooltip("주운 뒤 오브젝트를 파괴할지. 끄면 비활성화만 해 풀링으로 재사용할 수 있다.")]
        [SerializeField] private bool destroyOnPickup = true;
    }
}
