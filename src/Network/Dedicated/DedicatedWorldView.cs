/*
 * Mirrors the authoritative server's replicated world onto the local Unity scene for a
 * dedicated-session client. Bind hooks stage load and unload events on the game's scene flow, plus
 * the client's three World replication events. Each event re-applies the whole current snapshot
 * from client.World rather than a delta. ApplyEntities creates, updates and destroys local item
 * instances keyed by server entity id. ApplyNodes drives gather counts and chest states on scene
 * objects, found through an index keyed by grid-cell hash or chest id. ApplyPlayers copies tools,
 * carried counts, session info and corpse-carry links onto spawned bodies, and Tick must be called
 * regularly to finish deferred ground snapping.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// Dedicated 클라이언트의 월드 상태 적용부. 권위 서버가 방송하는
    /// 스냅샷(아이템·노드·플레이어)을 화면에 반영한다.
    /// </summary>
    /// <remarks>
    /// 스테이지에 배치된 자원 노드·보상 상자는 각 오브젝트의 타일 격자 ID로
    /// 서버 식별 키와 잇는다. 장면을 훑어 인덱스를 만들고, 늦게 로드된
    /// 청크는 IndexChunk가 합친다.
    /// </remarks>
    public sealed class DedicatedWorldView
    {
        /// <summary>
        /// The single source of World snapshots, spawned Players, the ServerClock and Send used
        /// throughout this class.
        /// </summary>
        private readonly DedicatedSessionClient client;
        /// <summary>
        /// Gate checked by ApplyEntities, ApplyPlayers and the unforced ApplyNodes, so snapshots
        /// arriving outside a stage do nothing.
        /// </summary>
        private readonly Func<bool> stageIsUp;

        /// <summary>
        /// The scene flow whose events are currently hooked. It is kept so Unbind detaches exactly
        /// that instance and Bind can detect a replaced SceneFlowManager.
        /// </summary>
        private SceneFlowManager boundFlow;
        /// <summary>
        /// True while the three World handlers are attached; it prevents attaching them twice,
        /// which would run each Apply twice per snapshot.
        /// </summary>
        private bool subscribed;
        /// <summary>
        /// 노드·상자 인덱스 캐시가 유효한지. 판이 다시 로드되거나 내려가면
        /// 무효화되어 EnsureIndex가 장면을 다시 훑는다.
        /// </summary>
        private bool indexValid;

        /// <summary>서버 Item.Id → 로컬 아이템 인스턴스.</summary>
        private readonly Dictionary<uint, Item> items = new Dictionary<uint, Item>();

        /// <summary>로컬 인스턴스의 현재 양 — 스냅샷 양 변경을 감지한다.</summary>
        private readonly Dictionary<uint, int> itemAmounts = new Dictionary<uint, int>();

        /// <summary>장면 노드 식별 키(격자 ID) → 인스턴스.</summary>
        private readonly Dictionary<int, ResourceNode> nodesById = new Dictionary<int, ResourceNode>();

        /// <summary>장면 상자 식별 키(격자 ID) → 인스턴스.</summary>
        private readonly Dictionary<int, LootChest> chestsById = new Dictionary<int, LootChest>();

        /// <summary>지면 스냅을 보류한 아이템(방출기 대기).</summary>
        private readonly HashSet<uint> awaitingGround = new HashSet<uint>();

        public DedicatedWorldView(DedicatedSessionClient client, Func<bool> stageIsUp = null)
        {
            this.client = client;
            // A null stageIsUp falls back to the static check on the active scene's name.
            this.stageIsUp = stageIsUp ?? StageIsUp;
        }

        /// <summary>로컬에 생성된 아이템 수(테스트 관찰용).</summary>
        public int ItemCount => items.Count;

        /// <summary>장면 오브젝트 식별 키 — 타일 격자 좌표의 혼합 해시(격자 ID).</summary>
        public static int CellId(Vector2Int cell)
        {
            // Multiplies x and y by two large constants and XORs the products; the multiplication
            // binds before the XOR. Unchecked lets overflow wrap instead of throwing. For example,
            // cell (1,0) gives 73856093 ^ 0 = 73856093. Distinct cells can share an id, and the
            // later one indexed takes the dictionary slot.
            int id = unchecked(cell.x * 73856093 ^ cell.y * 19349663);
            // The returned id is never 0: cell (0,0) hashes to 0 and comes out as 1, the same key
            // as any cell whose hash is naturally 1.
            return id == 0 ? 1 : id;
        }

        /// <summary>월드 좌표 → 격자 ID.</summary>
        public static int CellId(Vector3 worldPosition)
        {
            // Positions are converted to a road-grid cell first, so any two positions inside the
            // same cell get the same id.
            return CellId(RoadGrid.WorldToCell(worldPosition));
        }

        /// <summary>
        /// 씬 로드·언로드 구독과 복제 콜백을 건다.
        /// </summary>
        public void Bind()
        {
            // GameManager may not exist yet; then the scene hooks are skipped and a later Bind can
            // attach them.
            SceneFlowManager flow = GameManager.Instance != null
                ? GameManager.Instance.SceneFlow : null;
            // Rebinding happens only when the flow instance changed. Unbind here also drops the
            // replication subscriptions, which the block below re-adds.
            if (flow != null && boundFlow != flow)
            {
                Unbind();
                boundFlow = flow;
                flow.OnSceneLoaded += HandleSceneLoaded;
                flow.OnSceneUnloaded += HandleSceneUnloaded;
            }
            // Replication handlers are attached whether or not a scene flow was found.
            if (!subscribed)
            {
                client.World.OnEntitiesReplicated += ApplyEntities;
                client.World.OnResourceNodesReplicated += ApplyNodes;
                client.World.OnPlayerStatesReplicated += ApplyPlayers;
                subscribed = true;
            }
        }

        /// <summary>로컬 사본을 치우고 구독을 해제한다.</summary>
        public void Reset()
        {
            // Local items are destroyed before unsubscribing. The index is only invalidated, not
            // cleared, so EnsureIndex rescans on its next use.
            DespawnAll();
            Unbind();
            indexValid = false;
        }

        private void Unbind()
        {
            if (boundFlow != null)
            {
                boundFlow.OnSceneLoaded -= HandleSceneLoaded;
                boundFlow.OnSceneUnloaded -= HandleSceneUnloaded;
                boundFlow = null;
            }
            if (subscribed)
            {
                client.World.OnEntitiesReplicated -= ApplyEntities;
                client.World.OnResourceNodesReplicated -= ApplyNodes;
                client.World.OnPlayerStatesReplicated -= ApplyPlayers;
                subscribed = false;
            }
        }

        /// <summary>
        /// 판이 로드되면 인덱스를 무효화하고, 씬 배치 아이템 본체를 숨긴 뒤
        /// 노드·아이템·플레이어 스냅샷을 다시 적용한다.
        /// </summary>
        public void HandleSceneLoaded(SceneId scene)
        {
            // Scenes that DedicatedPlayerSpawner.IsStage rejects are ignored.
            if (!DedicatedPlayerSpawner.IsStage(scene))
            {
                return;
            }
            // Invalidating first makes ApplyNodes, through EnsureIndex, rescan the newly loaded
            // objects. Scene-placed pickups are hidden before ApplyEntities spawns the replicated
            // copies.
            indexValid = false;
            HideScenePlacedItems();
            ApplyNodes();
            ApplyEntities();
            ApplyPlayers();
        }

        /// <summary>판이 내려가면 로컬 아이템 사본을 치우고 인덱스를 무효화한다.</summary>
        private void HandleSceneUnloaded(SceneId scene)
        {
            if (!DedicatedPlayerSpawner.IsStage(scene))
            {
                return;
            }
            // Forgetting the ids here means the next snapshot after a new stage load creates fresh
            // instances instead of updating destroyed ones.
            DespawnAll();
            indexValid = false;
        }

        /// <summary>
        /// 씬에 배치된 아이템 본체를 숨긴다 — 서버 복제 사본만 그려진다.
        /// 복제 사본은 DedicatedEntityIdentity가 붙어 있어 숨기지 않는다.
        /// </summary>
        private void HideScenePlacedItems()
        {
            // Without FindObjectsInactive.Include, only active pickups are found; already-hidden
            // ones stay as they are.
            ItemPickup[] pickups = UnityEngine.Object.FindObjectsByType<ItemPickup>(
                FindObjectsSortMode.None);
            foreach (ItemPickup pickup in pickups)
            {
                if (pickup.GetComponent<DedicatedEntityIdentity>() == null)
                {
                    pickup.gameObject.SetActive(false);
                }
            }
        }

        private void ApplyEntities()
        {
            if (!stageIsUp())
            {
                return;
            }
            // Spawner and catalog are resolved once per snapshot. Either may be null, and
            // definition lookup and ground snapping handle that below.
            ItemSpawner spawner = ResolveSpawner();
            ItemCatalog catalog = ResolveCatalog();
            // Every server id goes into live, including entities skipped for lack of a definition,
            // so their existing local copies are not despawned below.
            HashSet<uint> live = new HashSet<uint>();
            foreach (Entity entity in client.World.Entities)
            {
                live.Add(entity.Id);
                ItemDefinition definition = ResolveDefinition(entity, spawner, catalog);
                if (definition == null)
                {
                    continue;
                }
                // A destroyed Unity object compares equal to null, so it falls through and a new
                // instance replaces it. A live instance is updated in place: identity and flight
                // are reapplied on every snapshot, but Configure runs only when the amount
                // differs. For example, 3 recorded and 5 received reconfigures with 5.
                if (items.TryGetValue(entity.Id, out Item existing) && existing != null)
                {
                    existing.SetIdentity(entity.InstanceId, entity.Origin);
                    existing.GetComponent<DedicatedItemFlight>()?.Apply(entity.Flight);
                    if (itemAmounts.TryGetValue(entity.Id, out int seen)
                        && seen != entity.Amount)
                    {
                        // 서버에서 양이 바뀌면 새 양으로 다시 구성한다.
                        existing.Configure(definition, Mathf.Max(1, entity.Amount));
                        // The raw server amount is stored even though Configure was clamped to at
                        // least 1, so a server amount of 0 is compared as 0 next time.
                        itemAmounts[entity.Id] = entity.Amount;
                    }
                    continue;
                }
                // No local instance is made without a world prefab or an Item component. The id is
                // then in live but not in items, so creation is retried on each snapshot.
                GameObject prefab = definition.WorldPrefab;
                if (prefab == null)
                {
                    continue;
                }
                Vector3 spawnPosition = new Vector3(entity.X, entity.Y, entity.Z);
                // The instance starts at the server's X/Y/Z with no rotation.
                GameObject instance = UnityEngine.Object.Instantiate(
                    prefab, spawnPosition, Quaternion.identity);
                Item item = instance.GetComponent<Item>();
                if (item == null)
                {
                    UnityEngine.Object.Destroy(instance);
                    continue;
                }
                item.Configure(definition, Mathf.Max(1, entity.Amount));
                item.SetIdentity(entity.InstanceId, entity.Origin);
                // Items without flight data rest on the ground; items in flight are positioned by
                // DedicatedItemFlight and are not snapped.
                if (entity.Flight == null)
                {
                    if (spawner != null)
                    {
                        spawner.SnapToGround(instance, spawnPosition);
                    }
                    else
                    {
                        // 방출기가 아직 없으면 Tick에서 다시 스냅한다.
                        awaitingGround.Add(entity.Id);
                    }
                }
                // HideScenePlacedItems uses this marker to tell replicated copies from
                // scene-placed pickups.
                instance.AddComponent<DedicatedEntityIdentity>().Assign(entity.Id);
                if (entity.Flight != null)
                {
                    DedicatedItemFlight viewer =
                        instance.AddComponent<DedicatedItemFlight>();
                    // The viewer gets a clock delegate, which converts the local realtime clock to
                    // server time through ServerClock and then SimulationTime.Server. It also gets
                    // a callback that wraps an impact in an Envelope and sends it.
                    viewer.Configure(
                        entity.Id, client.LocalClientId, () =>
                            SimulationTime.Server(
                                client.Clock.ToServerTime(Time.realtimeSinceStartup)),
                        impact => client.Send(new Envelope { ItemImpact = impact }));
                    viewer.Apply(entity.Flight);
                    // 던진 직후에 받은 비행체면 던진 플레이어의 투척 동작을 재생한다.
                    float elapsed = (float)(SimulationTime.Server(
                        client.Clock.ToServerTime(Time.realtimeSinceStartup))
                        - entity.Flight.ThrownAt);
                    // Elapsed is the seconds since the server's ThrownAt. Below 0.45 the thrower's
                    // animation starts partway in, so 0.2 s late plays from 0.2. A negative
                    // elapsed also passes this check.
                    if (elapsed < 0.45f
                        && client.Players.TryGetSpawned(
                            entity.Flight.Owner, out GameObject thrower))
                    {
                        thrower.GetComponent<PlayerToolWorkAnimation>()
                            ?.PlayThrow(elapsed);
                    }
                }
                // Recording is the last step, so an entity that was skipped or whose instance was
                // destroyed above never enters items.
                items[entity.Id] = item;
                itemAmounts[entity.Id] = entity.Amount;
            }
            // 서버 목록에서 빠진 것(수집·정리) 제거
            var missing = new List<uint>();
            // Ids are collected first because Despawn removes from items, which must not change
            // while its keys are enumerated.
            foreach (uint id in items.Keys)
            {
                if (!live.Contains(id))
                {
                    missing.Add(id);
                }
            }
            foreach (uint id in missing)
            {
                Despawn(id);
            }
        }

        /// <summary>
        /// 항목 → 로컬 정의. 카탈로그 색인이 유효하면 그것이 우선이고,
        /// 없으면 방출기가 분류별로 정의를 찾는다.
        /// </summary>
        private static ItemDefinition ResolveDefinition(
            Entity entity, ItemSpawner spawner, ItemCatalog catalog)
        {
            // A missing catalog or a negative ItemIndex skips the index lookup; an index the
            // catalog doesn't resolve also falls through to the spawner.
            ItemDefinition byIndex = catalog != null && entity.ItemIndex >= 0
                ? catalog.ByIndex(entity.ItemIndex) : null;
            if (byIndex != null)
            {
                return byIndex;
            }
            if (spawner == null)
            {
                return null;
            }
            // A negative Resource value is clamped to resource type 0, while Tool is cast
            // unclamped. Unknown categories return null, so the entity gets no local instance.
            switch ((ItemCategory)entity.Category)
            {
                case ItemCategory.Resource:
                    return spawner.Resolve((ResourceType)Mathf.Max(0, entity.Resource));
                case ItemCategory.Tool:
                    return spawner.Resolve((ToolType)entity.Tool);
                case ItemCategory.RoadTile:
                    return spawner.Resolve(ItemCategory.RoadTile);
                case ItemCategory.Loot:
                    return spawner.Resolve(ItemCategory.Loot);
                case ItemCategory.Acorn:
                    return spawner.Resolve(ItemCategory.Acorn);
                case ItemCategory.MammothMark:
                    return spawner.Resolve(ItemCategory.MammothMark);
                default:
                    return null;
            }
        }

        private void Despawn(uint id)
        {
            // Bookkeeping below is removed even when the object is already destroyed or the id was
            // never spawned.
            if (items.TryGetValue(id, out Item item) && item != null)
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
            items.Remove(id);
            itemAmounts.Remove(id);
            awaitingGround.Remove(id);
        }

        private void DespawnAll()
        {
            // Iterates a copy of the keys because Despawn removes entries from items.
            foreach (uint id in new List<uint>(items.Keys))
            {
                Despawn(id);
            }
        }

        /// <summary>
        /// 청크 로드(엔드리스 지형)로 늦게 나타난 장면 오브젝트를 인덱스에
        /// 합치고 노드·상자 상태를 바로 적용한다.
        /// </summary>
        /// <param name="root">추가된 청크 루트.</param>
        public void IndexChunk(GameObject root)
        {
            // EnsureIndex runs first so that a pending rescan cannot later clear the chunk entries
            // added here.
            EnsureIndex();
            foreach (ResourceNode node in root.GetComponentsInChildren<
                ResourceNode>(true))
            {
                // Inactive children are included. An entry with the same cell key is overwritten,
                // so the chunk's node replaces any node already in that cell.
                nodesById[CellId(node.transform.position)] = node;
            }
            foreach (LootChest chest in root.GetComponentsInChildren<
                LootChest>(true))
            {
                chestsById[chest.ChestId] = chest;
            }
            // The forced pass ignores stageIsUp and uses the Restore path. It covers every indexed
            // node, not only this chunk's.
            ApplyNodes(force: true);
        }

        /// <summary>청크 언로드 — 같은 청크의 오브젝트를 인덱스에서 뺀다.</summary>
        /// <param name="root">제거되는 청크 루트(파괴 직전).</param>
        public void ForgetChunk(GameObject root)
        {
            // The index is built first so the removals below act on a complete map rather than a
            // later rescan.
            EnsureIndex();
            foreach (ResourceNode node in root.GetComponentsInChildren<
                ResourceNode>(true))
            {
                int key = CellId(node.transform.position);
                // The entry is removed only while it still maps to this very object, so an object
                // from another chunk that took over the key keeps its entry.
                if (nodesById.TryGetValue(key, out ResourceNode mapped)
                    && mapped == node)
                {
                    nodesById.Remove(key);
                }
            }
            foreach (LootChest chest in root.GetComponentsInChildren<
                LootChest>(true))
            {
                int cid = chest.ChestId;
                if (chestsById.TryGetValue(cid, out LootChest mapped)
                    && mapped == chest)
                {
                    chestsById.Remove(cid);
                }
            }
        }

        private void ApplyNodes()
        {
            ApplyNodes(force: false);
        }

        private void ApplyNodes(bool force)
        {
            // Only IndexChunk passes force, letting chunk objects be updated even when stageIsUp
            // reports false.
            if (!force && !stageIsUp())
            {
                return;
            }
            EnsureIndex();
            // Builds a NodeId-to-gathered-count lookup; if a NodeId repeats, the last state wins.
            var gathered = new Dictionary<int, int>();
            foreach (Proto.ResourceNodeState state in client.World.ResourceNodes)
            {
                gathered[state.NodeId] = state.Gathered;
            }
            foreach (KeyValuePair<int, ResourceNode> kvp in nodesById)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                // Indexed nodes missing from the server list receive 0, so an absent entry resets
                // the node's count.
                int count = gathered.TryGetValue(kvp.Key, out int value) ? value : 0;
                if (force)
                {
                    kvp.Value.RestoreReplicatedGatherCount(count);
                }
                else
                {
                    kvp.Value.ApplyReplicatedGatherCount(count);
                }
            }
            // An opened chest takes precedence over an opening one, and a chest in neither set is
            // reset. Each pass therefore drives every indexed chest to the server's state.
            var opened = new HashSet<int>(client.World.OpenedChests);
            foreach (KeyValuePair<int, LootChest> kvp in chestsById)
            {
                if (kvp.Value == null)
                {
                    continue;
                }
                if (opened.Contains(kvp.Key))
                {
                    kvp.Value.MarkOpenedByNetwork();
                    continue;
                }
                ChestOpening opening = null;
                // Linear search; the first opening with this chest id is used.
                foreach (ChestOpening candidate in client.World.OpeningChests)
                {
                    if (candidate.ChestId == kvp.Key)
                    {
                        opening = candidate;
                        break;
                    }
                }
                if (opening == null)
                {
                    kvp.Value.ResetChest();
                    continue;
                }
                // Remaining time is EndsAt minus the current server time; EndsAt 105.0 at now
                // 103.5 passes 1.5. It can be negative once the end has passed. The tribute index
                // is -1 when the opening has none.
                double now = SimulationTime.Server(
                    client.Clock.ToServerTime(Time.realtimeSinceStartup));
                kvp.Value.ApplyOpeningByNetwork(
                    opening.Duration, (float)(opening.EndsAt - now),
                    opening.HasTributeItemIndex ? opening.TributeItemIndex : -1);
            }
        }

        /// <summary>캐시가 무효일 때 장면을 다시 훑는다.</summary>
        private void EnsureIndex()
        {
            // The rescan runs only after invalidation by a scene load or unload, or on first use.
            if (indexValid)
            {
                return;
            }
            nodesById.Clear();
            ResourceNode[] nodes = UnityEngine.Object.FindObjectsByType<ResourceNode>(
                FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (ResourceNode node in nodes)
            {
                // 준비창의 오브젝트는 배치본으로 잡지 않는다 — IndexChunk가 합친다.
                if (!EndlessMapPreloader.Contains(node))
                {
                    nodesById[CellId(node.transform.position)] = node;
                }
            }
            chestsById.Clear();
            LootChest[] chests = UnityEngine.Object.FindObjectsByType<LootChest>(
                FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (LootChest chest in chests)
            {
                if (!EndlessMapPreloader.Contains(chest))
                {
                    chestsById[chest.ChestId] = chest;
                }
            }
            // The index is marked valid only after both maps are rebuilt.
            indexValid = true;
        }

        private void ApplyPlayers()
        {
            if (!stageIsUp())
            {
                return;
            }
            ItemCatalog catalog = ResolveCatalog();
            // Sessions may be null; then only the body components below are updated.
            PlayerSessionManager sessions = PlayerSessionManager.Resolve();
            foreach (PlayerState state in client.World.PlayerStates)
            {
                // Players without a spawned body are skipped in this and both later passes.
                if (!client.Players.TryGetSpawned(
                        state.ClientId, out GameObject body)
                    || body == null)
                {
                    continue;
                }
                // 손에 든 도구
                ResourceGatherer gatherer = body.GetComponent<ResourceGatherer>();
                if (gatherer != null)
                {
                    // The server's raw integer is cast to ToolType without range checking.
                    gatherer.HeldTool = (ToolType)state.HeldTool;
                }
                // 지닌 도로 타일 수
                PlayerRoadTileCarry carry =
                    body.GetComponent<PlayerRoadTileCarry>();
                if (carry != null)
                {
                    carry.ApplyReplicatedCount(state.RoadTiles);
                }
                // 지닌 보상 더미도 서버 수를 따른다.
                PlayerLootCarry loot =
                    body.GetComponent<PlayerLootCarry>();
                if (loot != null)
                {
                    // The body's own catalog is preferred, then the one ResolveCatalog found. A
                    // negative LootItem or no catalog passes a null definition along with the
                    // count.
                    ItemCatalog lootCatalog = loot.Catalog != null
                        ? loot.Catalog : catalog;
                    ItemDefinition lootDefinition = lootCatalog != null
                        && state.LootItem >= 0
                        ? lootCatalog.ByIndex(state.LootItem) : null;
                    loot.ApplyReplicatedCount(state.LootCount, lootDefinition);
                }
                // 보유 자원·생존 상태를 세션 정보 미러에 반영한다.
                DedicatedPlayerIdentity identity =
                    body.GetComponent<DedicatedPlayerIdentity>();
                // Mirror updates need a seat index of 0 or more and a matching PlayerInfo.
                if (sessions == null || identity == null
                    || identity.Seat < 0)
                {
                    continue;
                }
                PlayerInfo info = sessions.FindBySeat(identity.Seat);
                if (info == null)
                {
                    continue;
                }
                // A negative HeldResource means nothing is held and maps to null.
                info.HeldResourceType = state.HeldResource >= 0
                    ? (ResourceType?)state.HeldResource : null;
                info.HeldAmount = state.HeldAmount;
                // Any life state other than Executed is shown as Alive.
                info.LifeState = state.LifeState == (int)PlayerLifeState.Executed
                    ? PlayerLifeState.Executed : PlayerLifeState.Alive;
                // Each player's mirror change is announced separately, after all of its fields are
                // set.
                sessions.NotifyMirrorUpdated(info);
            }
            // 서버 스냅샷의 운반인과 어긋난 로컬 운반 연결은 해제한다.
            foreach (PlayerState state in client.World.PlayerStates)
            {
                if (!client.Players.TryGetSpawned(state.ClientId, out GameObject body)
                    || body == null)
                {
                    continue;
                }
                // This pass runs before the attach pass below. A corpse moving to a new carrier is
                // therefore released by the old carrier first.
                PlayerCorpse corpse = body.GetComponent<PlayerCorpse>();
                if (corpse == null || corpse.Carrier == null)
                {
                    continue;
                }
                // The local link is kept only if the server says Executed and names this same
                // carrier by client id. Any mismatch, or a carrier id of 0, clears it.
                if (state.LifeState == (int)PlayerLifeState.Executed
                    && state.CarrierClientId != 0
                    && ((corpse.Carrier
                        .GetComponent<DedicatedPlayerIdentity>()?.ClientId) ==
                        state.CarrierClientId))
                {
                    continue;
                }
                // Cleared as well when the carrier lacks DedicatedPlayerIdentity, because the null
                // id never equals the server's carrier id.
                corpse.Carrier.ClearForMaintenance();
            }
            // 운반 중인 시체를 스냅샷이 가리키는 운반인에 붙인다.
            foreach (PlayerState state in client.World.PlayerStates)
            {
                // Only executed players with a nonzero carrier id are attached.
                if (state.LifeState != (int)PlayerLifeState.Executed
                    || state.CarrierClientId == 0)
                {
                    continue;
                }
                if (!client.Players.TryGetSpawned(state.ClientId, out GameObject body)
                    || body == null)
                {
                    continue;
                }
                if (!client.Players.TryGetSpawned(state.CarrierClientId, out GameObject carrier)
                    || carrier == null)
                {
                    continue;
                }
                // 운반인이 처형 중이면 다시 붙이지 않는다.
                PlayerExecutionState exec = carrier.GetComponent<PlayerExecutionState>();
                // A carrier that is itself executed does not take a corpse.
                if (exec != null && exec.IsExecuted)
                {
                    continue;
                }
                // If the body has no PlayerCorpse, null is passed through unchanged.
                PlayerCorpse body_corpse = body.GetComponent<PlayerCorpse>();
                carrier.GetComponent<PlayerCorpseCarrier>()
                    ?.ApplyReplicatedCorpse(body_corpse);
            }
        }

        private static bool StageIsUp()
        {
            // An active scene name that doesn't parse as a SceneId counts as not a stage.
            return SceneFlowManager.TryParseSceneId(
                    SceneManager.GetActiveScene().name, out SceneId scene)
                && DedicatedPlayerSpawner.IsStage(scene);
        }

        /// <summary>
        /// 지면 스냅 재시도(Tick에서 호출). 생성 시점에 방출기가 없어
        /// 스냅을 보류한 아이템을 지면에 맞춘다.
        /// </summary>
        public void Tick()
        {
            // Returns at once when nothing is pending, so calling this every frame costs nothing
            // then.
            if (awaitingGround.Count == 0)
            {
                return;
            }
            ItemSpawner spawner = ResolveSpawner();
            if (spawner == null)
            {
                // Without a spawner, the pending set is kept for the next Tick.
                return;
            }
            // Each item snaps from its current position. Ids whose items are gone are skipped, and
            // the whole set is cleared after one pass.
            foreach (uint id in awaitingGround)
            {
                if (items.TryGetValue(id, out Item item) && item != null)
                {
                    spawner.SnapToGround(item.gameObject, item.transform.position);
                }
            }
            awaitingGround.Clear();
        }

        private ItemSpawner ResolveSpawner()
        {
            // The spawner on the local player is preferred, then any spawner in the scene.
            GameObject local = client.Players.Local;
            ItemSpawner spawner = local != null
                ? local.GetComponent<ItemSpawner>() : null;
            return spawner != null
                ? spawner
                : UnityEngine.Object.FindAnyObjectByType<ItemSpawner>();
        }

        private ItemCatalog ResolveCatalog()
        {
            GameObject local = client.Players.Local;
            PlayerLootCarry carry = local != null
                ? local.GetComponent<PlayerLootCarry>() : null;
            // Falls back to the catalog on any PlayerLootCarry in the scene, which may belong to
            // another player, and returns null if none exists.
            if (carry != null && carry.Catalog != null)
            {
                return carry.Catalog;
            }
            PlayerLootCarry anyCarry =
                UnityEngine.Object.FindAnyObjectByType<PlayerLootCarry>();
            return anyCarry != null ? anyCarry.Catalog : null;
        }
    }
}
