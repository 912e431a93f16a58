/*
 * Spawns world items from catalog definitions and keeps them seated on the ground. A spawn
 * instantiates the prefab, sets the stack amount, attaches an ItemRoadGrounding configured with
 * the spawner's mask and clearance, snaps to ground unless thrown, assigns an identity, then
 * publishes the object on the network when running as server and raises OnItemSpawned. Gather
 * yields are split into piles of at most three placed on a ring around their origin, and any
 * unspawned remainder is queued for RetryPendingYields. Chest and boss rewards are prepared under
 * an inactive staging object and published only if every item in the batch was prepared.
 * ItemRoadGrounding re-snaps in LateUpdate but replays its cached result while nothing that fed
 * the last snap has changed.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Items
{
    /// <summary>
    /// Caches one ground snap per item and reuses it while the item's transform, amount, scene,
    /// surface revision and supporting collider match the snapshot; execution order 220 runs this
    /// LateUpdate after scripts with a lower order in the same frame.
    /// </summary>
    [DefaultExecutionOrder(220)]
    [DisallowMultipleComponent]
    public sealed class ItemRoadGrounding : MonoBehaviour
    {
        private Item item;
        /// <summary>
        /// True only when the last SnapWithSupport reported success; cleared by Configure,
        /// OnEnable, OnDisable and while the item is in flight or settling, so the next active
        /// frame snaps again.
        /// </summary>
        private bool valid;
        /// <summary>
        /// Snapshot of Stage.RoadItemSurface.Revision; any change there forces a fresh snap.
        /// </summary>
        private uint revision;
        private int amount;
        private Scene scene;
        /// <summary>
        /// Position before the last snap; outputPosition is where the snap left the transform, and
        /// being at either counts as unmoved.
        /// </summary>
        private Vector3 inputPosition;
        private Vector3 outputPosition;
        private Vector3 scale;
        private Quaternion rotation;
        private Collider support;
        /// <summary>
        /// The support fields fingerprint the collider the item rests on, so a moved, resized,
        /// disabled or gathered support triggers a re-snap.
        /// </summary>
        private Resource.ResourceNode supportNode;
        private bool hadSupport;
        private int supportGathered;
        private Bounds supportBounds;
        private Matrix4x4 supportMatrix;
        /// <summary>
        /// -1 has every bit set, so until Configure runs every layer counts as ground.
        /// </summary>
        private int groundMask = -1;
        private float clearance = 0.02f;
        private bool snapping = true;

        /// <summary>
        /// Reuses an existing component or adds one, and always rebinds the item reference.
        /// </summary>
        internal static ItemRoadGrounding Ensure(Item item)
        {
            if (!item.TryGetComponent(out ItemRoadGrounding grounding))
                grounding = item.gameObject.AddComponent<ItemRoadGrounding>();
            grounding.item = item;
            return grounding;
        }
        internal void Configure(int mask, float gap, bool active = true)
        {
            groundMask = mask;
            clearance = gap;
            snapping = active;
            // Dropping the cache makes the new mask, gap and active flag take effect on the next
            // LateUpdate.
            valid = false;
        }

        private void OnEnable()
        { item = GetComponent<Item>(); valid = false; }
        private void OnDisable() => valid = false;

        private void LateUpdate()
        {
            // Paused simulation or disabled snapping returns without touching the cache.
            if (!Core.SimulationTime.Advancing || !snapping) return;
            if (item == null || item.Amount <= 0) return;
            // Physics owns the position while the item flies or settles; invalidating here means
            // the landing spot gets snapped fresh.
            if (item.IsInFlight || item.IsSettling) { valid = false; return; }

            var inputCurrent = transform.position;
            // The transform may sit at the previous output (the normal case after a replay) or be
            // reset to the old input; both mean nothing external moved it.
            bool fromOutput = Close(inputCurrent, outputPosition);
            if (valid && (fromOutput || Close(inputCurrent, inputPosition)) &&
                revision == Stage.RoadItemSurface.Revision && amount == item.Amount &&
                SupportUnchanged() &&
                scene == gameObject.scene && rotation == transform.rotation &&
                scale == transform.lossyScale)
            {
                // Reapplying the cached result skips the ground query entirely.
                transform.position = outputPosition;
                return;
            }

            support = null;
            // SnapWithSupport moves the object itself; its returned flag decides whether the
            // result may be cached.
            bool survived = ItemGroundSupport.SnapWithSupport(
                gameObject, inputCurrent, groundMask, clearance, out _,
                out support);
            // Without a support collider, SupportUnchanged always passes, so only the transform
            // and revision checks guard the cache.
            hadSupport = support != null;
            supportNode = hadSupport
                ? support.GetComponentInParent<Resource.ResourceNode>() : null;
            supportGathered = supportNode != null ? supportNode.GatheredCount : 0;
            supportBounds = hadSupport ? support.bounds : default;
            supportMatrix = hadSupport ? support.transform.localToWorldMatrix : default;
            inputPosition = inputCurrent;
            // Read after the snap, so this is the snapped position rather than the input.
            outputPosition = transform.position;
            rotation = transform.rotation;
            scale = transform.lossyScale;
            amount = item.Amount;
            scene = gameObject.scene;
            revision = Stage.RoadItemSurface.Revision;
            // A false result leaves valid off, so the snap is retried every frame until it
            // succeeds.
            valid = survived;
        }

        /// <summary>
        /// Compares the current support against the snapshot; a support that no longer exists or
        /// was deactivated fails.
        /// </summary>
        private bool SupportUnchanged()
        {
            if (!hadSupport)
                return true;
            return support != null && support.enabled &&
                   support.gameObject.activeInHierarchy &&
                   support.bounds == supportBounds &&
                   support.transform.localToWorldMatrix == supportMatrix &&
                   (supportNode == null ||
                    supportNode.GatheredCount == supportGathered);
        }

        /// <summary>
        /// Squared distance under 1e-10 means the points are within 1e-5 m of each other.
        /// </summary>
        private static bool Close(Vector3 a, Vector3 b) =>
            (a - b).sqrMagnitude < 1e-10f;
    }

    /// <summary>
    /// 아이템을 지면 위에 생성. 프리팹 바닥 높이를 모르니 생성 직후 아래로 레이캐스트해
    /// 콜라이더 바닥을 지면에 붙인다.
    /// </summary>
    public class ItemSpawner : MonoBehaviour , CallaDex.Resource.IGatherYieldReceiver
    {
        [Tooltip("놓을 위치에서 얼마나 띄워 생성할지. 지면 스냅이 켜져 있으면 스냅 전 임시 위치에만 쓰인다.")]
        [SerializeField] private Vector3 spawnOffset = new Vector3(0f, 0.5f, 0f);

        [Tooltip("겹쳐 쌓이지 않게 흩뿌릴 반경(m). 0이면 정확히 같은 자리에 생성한다.")]
        [SerializeField, Min(0f)] private float scatterRadius = 0.3f;

        [Header("지면 스냅")]
        [Tooltip("생성 직후 아래로 레이캐스트해 콜라이더 바닥을 지면에 붙인다.")]
        [SerializeField] private bool snapToGround = true;

        [Tooltip("지면으로 인정할 레이어. 플레이어·아이템 레이어는 빼는 것이 좋다.")]
        [SerializeField] private LayerMask groundMask = ~0;

        [Tooltip("스냅 후 지면에서 살짝 띄울 간격(m). 콜라이더가 지면에 파묻히는 것을 막는다.")]
        [SerializeField, Min(0f)] private float groundClearance = 0.02f;

        /// <summary>
        /// Yields that could not be fully spawned; each entry carries only the amount still
        /// missing.
        /// </summary>
        private readonly System.Collections.Generic.Queue<CallaDex.Resource.GatherYield> pendingYields =
            new System.Collections.Generic.Queue<CallaDex.Resource.GatherYield>();

        // Origin for the next TrySpawnAt call only; it is taken and cleared when that call starts.
        private CallaDex.Network.Proto.ItemOrigin? spawnOrigin;

        /// <summary>
        /// The interface method forwards to the public one so both entry points run the same
        /// checks.
        /// </summary>
        void CallaDex.Resource.IGatherYieldReceiver.ReceiveYield(in CallaDex.Resource.GatherYield yield)
        {
            ReceiveYield(in yield);
        }
        public void ReceiveYield(in CallaDex.Resource.GatherYield yield)
        {
            // Zero or negative amounts and non-resource types are dropped without queuing, and
            // only the authority creates items.
            if (yield.Amount <= 0 || !CallaDex.Core.StackRules.IsResource(yield.ResourceType))
                return;
            if (!CallaDex.Network.NetworkAuthority.IsAuthority)
                return;
            SpawnYieldOrKeep(in yield);
        }
        /// <summary>
        /// Splits a yield into piles of at most three; for Amount 7 it spawns 3, 3, then 1. If the
        /// second spawn fails, a yield of 4 with the same origin and gatherer is queued and the
        /// first pile stays in the world.
        /// </summary>
        void SpawnYieldOrKeep(in CallaDex.Resource.GatherYield yield)
        {
            var definition = Resolve(yield.ResourceType);
            const int limit = 3;
            int remaining = yield.Amount;
            int part = 0;
            int total = CallaDex.Core.StackRules.StackCount(remaining, limit);
            while (remaining > 0)
            {
                int amount = Mathf.Min(remaining, limit);
                // Set before every call because TrySpawnAt consumes and clears it at its start.
                spawnOrigin = CallaDex.Network.Proto.ItemOrigin.Gathered;
                if (!TrySpawn(definition, yield.Origin + Scatter(part++, total), amount, out var item))
                {
                    pendingYields.Enqueue(new CallaDex.Resource.GatherYield(
                        yield.ResourceType, remaining, yield.Origin, yield.Gatherer));
                    return;
                }
                item.SetIdentity(item.InstanceId, CallaDex.Network.Proto.ItemOrigin.Gathered);
                remaining -= amount;
            }
        }
        /// <summary>
        /// Entries that fail again are enqueued at the tail and wait for the next call; the scatter
        /// index restarts at zero for each retried yield.
        /// </summary>
        public void RetryPendingYields()
        {
            if (!CallaDex.Network.NetworkAuthority.IsAuthority)
                return;
            int count = pendingYields.Count;
            // 다시 쌓인 항목은 이번에 처리하지 않아 무한루프를 막는다
            while (count-- > 0)
            {
                var queued = pendingYields.Dequeue();
                SpawnYieldOrKeep(in queued);
            }
        }

        [Tooltip("종류에서 아이템 정의를 찾을 목록. 비우면 아무것도 만들지 못한다.")]
        [SerializeField] private ItemCatalog catalog;
        /// <summary>
        /// The catalog wrappers return null, or -1 for ItemIndex, when no catalog is assigned.
        /// </summary>
        public ItemCatalog Catalog => catalog;
        void OnDestroy() => Core.SceneObjects<ItemSpawner>.Unregister(this);
        void Awake() => Core.SceneObjects<ItemSpawner>.Register(this);

        public ItemDefinition RollChestLoot(float unitRoll)
        {
            if (catalog == null)
                return null;
            return catalog.RollChestLoot(unitRoll);
        }
        public ItemDefinition RollChestLootTicket(int ticket)
        {
            if (catalog == null)
                return null;
            return catalog.RollChestLootTicket(ticket);
        }
        public ItemDefinition ItemAt(int index)
        {
            if (catalog == null)
                return null;
            return catalog.ByIndex(index);
        }
        public int ItemIndex(ItemDefinition definition)
        {
            if (catalog == null)
                return -1;
            return catalog.IndexOf(definition);
        }
        public event System.Action<Item> OnItemSpawned;

        public int PendingYieldBatches => pendingYields.Count;

        /// <summary>
        /// Prepares the tribute at height above position and, when bonus is positive, an acorn pile
        /// of bonus units 0.65 m to the right; returns false with both outs null if not authority
        /// or if any step throws.
        /// </summary>
        public bool TrySpawnChestRewards(
            ItemDefinition tribute,
            ItemDefinition acorn,
            int bonus,
            Vector3 position,
            float height,
            out Item loot,
            out Item drop)
        {
            // 한 배치는 모든 아이템을 준비하거나 하나도 게시하지 않는다.
            loot = null;
            drop = null;
            if (!CallaDex.Network.NetworkAuthority.IsAuthority)
                return false;
            // Tracks every prepared item so the rollback can remove each one, including any
            // already published before a later failure.
            var spawned = new System.Collections.Generic.List<Item>();
            // Items parented under an inactive object stay inactive until PublishChestItem
            // unparents them.
            var staging = new GameObject("Chest reward staging");
            staging.SetActive(false);
            try
            {
                loot = PrepareChestItem(
                    tribute, 1, position + Vector3.up * height, staging.transform);
                // Throwing routes a missing prefab into the same rollback as any other failure.
                if (loot == null)
                    throw new System.InvalidOperationException(
                        "Missing tribute prefab/item");
                spawned.Add(loot);
                if (bonus > 0)
                {
                    drop = PrepareChestItem(
                        acorn, bonus, position + Vector3.right * 0.65f,
                        staging.transform);
                    if (drop == null)
                        throw new System.InvalidOperationException(
                            "Missing acorn prefab/item");
                    spawned.Add(drop);
                }
                foreach (var item in spawned)
                    PublishChestItem(item);
                return true;
            }
            catch (System.Exception exception)
            {
                // Rollback empties each stack, hides it, then despawns it if it is live on the
                // network or destroys it otherwise, choosing Destroy or DestroyImmediate by play
                // mode.
                foreach (var item in spawned)
                {
                    if (item == null)
                        continue;
                    item.TryTake(item.Amount, out _);
                    item.gameObject.SetActive(false);
                    var networkObject = item.GetComponent<Unity.Netcode.NetworkObject>();
                    if (networkObject != null && networkObject.IsSpawned)
                        networkObject.Despawn(true);
                    else if (Application.isPlaying)
                        Destroy(item.gameObject);
                    else
                        DestroyImmediate(item.gameObject);
                }
                loot = null;
                drop = null;
                Debug.LogWarning("Chest reward batch deferred: " +
                                 exception.Message);
                return false;
            }
            finally
            {
                // The staging object is removed on every path; published items were unparented
                // first and remain.
                if (Application.isPlaying)
                    Destroy(staging);
                else
                    DestroyImmediate(staging);
            }
        }

        /// <summary>
        /// Returns null when the definition, its prefab or the prefab's Item is missing; callers
        /// turn that into an exception.
        /// </summary>
        protected virtual Item PrepareChestItem(
            ItemDefinition definition,
            int amount,
            Vector3 position,
            Transform staging)
        {
            if (definition == null || definition.WorldPrefab == null)
                return null;
            var instance = Instantiate(
                definition.WorldPrefab, position + spawnOffset,
                Quaternion.identity, staging);
            var item = instance.GetComponent<Item>();
            if (item == null)
                return null;
            item.Configure(definition, amount);
            // Marked as a pending chest reward; PrepareChestItem does not raise OnItemSpawned,
            // which NotifyChestReward does separately.
            item.ChestRewardPending = true;
            // The instance id comes from the authority ledger, or 0 when there is none; the
            // unchecked cast keeps the conversion from throwing on overflow.
            item.SetIdentity(
                unchecked((ulong)
                    (Network.Advance.AdvanceLink.Current.Authority?
                        .Ledger.NextInstanceId() ?? 0)),
                Network.Proto.ItemOrigin.Chest);
            // The snap target is the position without spawnOffset, so the offset only affects the
            // temporary placement.
            ItemRoadGrounding.Ensure(item)
                .Configure(groundMask, groundClearance, snapToGround);
            if (snapToGround)
                SnapToGround(instance, position);
            return item;
        }
        /// <summary>
        /// Prepares one acorn per position with origin Dropped; drops is never null and is empty
        /// whenever false is returned.
        /// </summary>
        public bool TrySpawnBossRewards(
            ItemDefinition acorn,
            Vector3[] positions,
            out System.Collections.Generic.List<Item> drops)
        {
            drops = new System.Collections.Generic.List<Item>();
            if (!CallaDex.Network.NetworkAuthority.IsAuthority ||
                positions == null || positions.Length < 1)
                return false;
            var staging = new GameObject("Boss reward staging");
            staging.SetActive(false);
            try
            {
                for (int i = 0; i < positions.Length; i++)
                {
                    var item = PrepareChestItem(
                        acorn, 1, positions[i], staging.transform);
                    if (item == null)
                        throw new System.InvalidOperationException(
                            "Missing boss reward prefab/item");
                    item.SetIdentity(item.InstanceId,
                        CallaDex.Network.Proto.ItemOrigin.Dropped);
                    drops.Add(item);
                }
                foreach (var item in drops)
                    PublishChestItem(item);
                return true;
            }
            catch (System.Exception exception)
            {
                foreach (var item in drops)
                    if (item != null)
                    {
                        // This rollback does not empty the stacks; it only marks them pending
                        // before despawning or destroying them.
                        item.ChestRewardPending = true;
                        var networkObject =
                            item.GetComponent<Unity.Netcode.NetworkObject>();
                        if (networkObject != null && networkObject.IsSpawned)
                            networkObject.Despawn(true);
                        else if (Application.isPlaying)
                            Destroy(item.gameObject);
                        else
                            DestroyImmediate(item.gameObject);
                    }
                drops.Clear();
                Debug.LogWarning("Boss reward batch deferred: " +
                                 exception.Message);
                return false;
            }
            finally
            {
                if (Application.isPlaying)
                    Destroy(staging);
                else
                    DestroyImmediate(staging);
            }
        }
        /// <summary>
        /// Unparenting with worldPositionStays keeps the staged position; Spawn(false) publishes
        /// only on the server and does not tie the object's lifetime to the scene.
        /// </summary>
        protected virtual void PublishChestItem(Item item)
        {
            item.transform.SetParent(null, true);
            var networkObject = item.GetComponent<Unity.Netcode.NetworkObject>();
            if (networkObject != null && Unity.Netcode.NetworkManager.Singleton != null &&
                Unity.Netcode.NetworkManager.Singleton.IsServer)
                networkObject.Spawn(false);
        }
        /// <summary>
        /// Each handler is called on its own so one that throws is logged and the rest still run.
        /// </summary>
        public void NotifyChestReward(Item item)
        {
            if (item == null || OnItemSpawned == null)
                return;
            foreach (System.Action<Item> handler in OnItemSpawned.GetInvocationList())
                try
                {
                    handler(item);
                }
                catch (System.Exception exception)
                {
                    Debug.LogException(exception);
                }
        }

        /// <summary>
        /// The Resolve overloads return null when no catalog is assigned.
        /// </summary>
        public ItemDefinition Resolve(Core.ResourceType resource)
        {
            return catalog != null ? catalog.ByResource(resource) : null;
        }
        public ItemDefinition Resolve(Resource.ToolType tool)
        {
            return catalog != null ? catalog.ByTool(tool) : null;
        }
        /// <summary>구조물 재료 등 카테고리로 정의를 찾는다.</summary>
        public ItemDefinition Resolve(ItemCategory category)
        {
            return catalog != null ? catalog.ByCategory(category) : null;
        }

        /// <summary>
        /// 저장본 정지 아이템 복원. 미리보기·판정·물리 생성을 먼저 검증하고, 마지막에만 confirm을 실행한다.
        /// </summary>
        public bool TryRestore(CallaDex.Network.Proto.Holding holding, Vector3 position,
            System.Action confirm, out Item spawned)
        {
            // Id 0, a null confirm or a non-positive amount are rejected before any lookup.
            spawned = null;
            if (holding == null || confirm == null || holding.InstanceId == 0 || holding.Amount <= 0)
                return false;
            // Category codes checked here: 0 needs Amount up to 3 and Resource 0 to 2, 2 needs
            // Amount up to 3, 3 needs exactly one unit and an index, 4 needs an index; any other
            // code is rejected.
            bool shape = holding.Category switch
            {
                0 => holding.Amount <= 3 && holding.Resource >= 0 && holding.Resource <= 2,
                2 => holding.Amount <= 3,
                3 => holding.Amount == 1 && holding.ItemIndex >= 0,
                4 => holding.ItemIndex >= 0,
                _ => false,
            };
            if (!shape)
                return false;
            // The saved index is tried first; if it finds nothing, category 0 falls back to its
            // resource type and category 2 to the road tile definition.
            var definition = catalog != null ? catalog.ByIndex(holding.ItemIndex) : null;
            if (definition == null)
                definition = holding.Category == 0
                    ? Resolve((Core.ResourceType)holding.Resource)
                    : holding.Category == 2
                        ? Resolve(ItemCategory.RoadTile) : null;
            // The found definition must carry the saved category, and for category 0 also the
            // saved resource, so a catalog reorder cannot restore the wrong item.
            if (definition == null || (int)definition.Category != holding.Category ||
                ((int)definition.Category == 0 &&
                 (int)definition.ResourceType != holding.Resource))
                return false;
            return TrySpawnAt(definition, position, holding.Amount, out spawned,
                restored: holding, confirm: confirm);
        }

        /// <summary>
        /// Thrown items spawn exactly at origin with no offset and no ground snap, then are
        /// launched.
        /// </summary>
        public bool TryThrow(ItemDefinition definition, Vector3 origin, Vector3 velocity,
            int amount, out Item spawned)
        {
            return TrySpawnAt(definition, origin, amount, out spawned, velocity);
        }

        public bool TrySpawn(ItemDefinition definition, Vector3 position, out Item spawned)
        {
            return TrySpawnAt(definition, position, 1, out spawned);
        }

        /// <summary>
        /// Acorns stack to 5, resources and road tiles to StackRules.PileLimit, every other
        /// category to 1, and a null definition to 0.
        /// </summary>
        public static int MaxSpawnAmount(ItemDefinition definition)
        {
            if (definition == null)
                return 0;
            if (definition.Category == ItemCategory.Acorn)
                return 5;
            return definition.Category == ItemCategory.Resource
                   || definition.Category == ItemCategory.RoadTile
                ? Core.StackRules.PileLimit : 1;
        }

        public bool TrySpawn(ItemDefinition definition, Vector3 position, int amount,
            out Item spawned)
        {
            return TrySpawnAt(definition, position, amount, out spawned);
        }

        /// <summary>도구 종류로 해당 정의를 찾아 놓는다(인벤토리에서 월드로 내려놓기).</summary>
        public bool TrySpawn(Resource.ToolType tool, Vector3 position, out Item spawned)
        {
            spawned = null;
            var definition = catalog != null ? catalog.ByTool(tool) : null;
            if (definition == null)
            {
                Debug.LogWarning($"{nameof(ItemSpawner)}: {tool} 정의가 없어 내려놓을 수 없다.", this);
                return false;
            }
            return TrySpawnAt(definition, position, 1, out spawned);
        }

        /// <summary>카테고리 단독 정의(구조물 재료 등)를 찾아 놓는다.</summary>
        public bool TrySpawn(ItemCategory category, Vector3 position, out Item spawned)
        {
            spawned = null;
            var definition = catalog != null ? catalog.ByCategory(category) : null;
            if (definition == null)
            {
                Debug.LogWarning($"{nameof(ItemSpawner)}: {category} 정의가 없어 내려놓을 수 없다.", this);
                return false;
            }
            return TrySpawnAt(definition, position, 1, out spawned);
        }

        /// <param name="restored">
        /// 있으면 저장된 정지 아이템 복원: 저장 시 기록된 identity를 네트워크 공개 전에 부여하고,
        /// 생성이 통과한 뒤에만 confirm을 실행한다
        /// </param>
        private bool TrySpawnAt(ItemDefinition definition, Vector3 position, int amount,
            out Item spawned, Vector3? throwVelocity = null,
            CallaDex.Network.Proto.Holding restored = null, System.Action confirm = null)
        {
            spawned = null;
            // The pending origin is consumed even when this call fails early, so it never leaks
            // into a later spawn.
            var origin = spawnOrigin;
            spawnOrigin = null;

            // Amounts above MaxSpawnAmount are refused except when restoring a saved Acorn stack.
            if (definition == null || amount <= 0 ||
                (amount > MaxSpawnAmount(definition) && (restored == null || definition.Category != ItemCategory.Acorn)))
                return false;

            var prefab = definition.WorldPrefab;
            if (prefab == null)
            {
                Debug.LogWarning(
                    $"{nameof(ItemSpawner)}: {definition.name} 프리팹이 없어 내려놓을 수 없다.", this);
                return false;
            }
            // With no session active any caller may spawn; inside a session only the authority
            // can.
            if (Network.NetworkAuthority.IsSessionActive && !Network.NetworkAuthority.IsAuthority)
                return false; // 네트워크 세션 소유 없는 창조는 금지

            var instance = Instantiate(prefab,
                position + (throwVelocity.HasValue ? Vector3.zero : spawnOffset), Quaternion.identity);
            spawned = instance.GetComponent<Item>();

            if (spawned == null)
            {
                Debug.LogWarning(
                    $"{nameof(ItemSpawner)}: {definition.name} 프리팹에 {nameof(Item)}이 없다.", this);
                Destroy(instance);
                return false;
            }

            spawned.Configure(definition, amount);
            // 스택 수량을 시각화 조각 개수로 보여준다(나무 프리팹 등).
            spawned.GetComponent<ItemStackVisual>()?.Apply(amount);
            ItemRoadGrounding.Ensure(spawned).Configure(groundMask, groundClearance, snapToGround);
            // 비행 중에는 지면에 붙이지 말고, 착지 후 충돌체로 자연스럽게 안착시킨다.
            if (snapToGround && throwVelocity == null)
                SnapToGround(instance, position);
            // A restored holding keeps its saved id and origin; otherwise id 0 and the pending
            // origin, or Dropped when none was set.
            spawned.SetIdentity(restored?.InstanceId ?? 0,
                restored?.Origin ?? origin ?? CallaDex.Network.Proto.ItemOrigin.Dropped);
            // confirm runs only after instantiation, configuration, snapping and identity all
            // succeeded, and before launch, network spawn and the spawned event.
            confirm?.Invoke();
            if (throwVelocity.HasValue)
                spawned.Launch(throwVelocity.Value);

            // 서버가 시뮬레이션하는 world 아이템은 네트워크에 공개해야 클라이언트에 보인다.
            var networkObject = instance.GetComponent<Unity.Netcode.NetworkObject>();
            // The IsSpawned check keeps an already published object from being spawned twice.
            if (networkObject != null && Unity.Netcode.NetworkManager.Singleton != null &&
                Unity.Netcode.NetworkManager.Singleton.IsServer && !networkObject.IsSpawned)
                networkObject.Spawn(false);

            OnItemSpawned?.Invoke(spawned);
            return true;
        }

        /// <summary>
        /// 인스턴스를 아래로 레이캐스트해 콜라이더 바닥을 지면에 붙인다.
        /// </summary>
        public void SnapToGround(GameObject instance, Vector3 requestedPosition)
        {
            if (instance == null) return;
            ItemGroundSupport.Snap(instance, requestedPosition, groundMask, groundClearance, out _);
            if (instance.TryGetComponent<Item>(out var item))
                ItemRoadGrounding.Ensure(item)
                    .Configure(groundMask, groundClearance);
        }

        /// <summary>
        /// Spreads count piles evenly on a ring whose radius grows with count; with scatterRadius
        /// 0.3 and count 3, distance is 0.3 * 1.5 = 0.45 m at roughly 0, 120 and 240 degrees, each
        /// jittered by up to 0.2 rad.
        /// </summary>
        private Vector3 Scatter(int index, int count)
        {
            if (scatterRadius <= 0f)
                return Vector3.zero;
            if (count <= 1)
                return Scatter();
            float distance = scatterRadius * (1f + (count - 1) * 0.25f);
            float angle = index / (float)count * Mathf.PI * 2f +
                          Random.Range(-0.2f, 0.2f);
            return new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * distance;
        }

        /// <summary>
        /// Picks a uniform random point in a disk of scatterRadius, mapped onto the horizontal XZ
        /// plane.
        /// </summary>
        private Vector3 Scatter()
        {
            if (scatterRadius <= 0f)
                return Vector3.zero;
            var offset = Random.insideUnitCircle * scatterRadius;
            return new Vector3(offset.x, 0f, offset.y);
        }
    }
}
