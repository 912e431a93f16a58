/*
 * Resets a stage's starting items, and only on the network authority. Start removes scene tools
 * that the supply rule withholds, then places the layout's starting resources once. RespawnAll
 * clears every world item, re-creates each supplied tool at its matching Tool marker and places
 * the resources again. Resources are read from a JSON TextAsset and spawned through the scene's
 * ItemSpawner. Start, RespawnAll and ConfigureRuntimeResources share the startingResourcesPlaced
 * flag so that each reset places one set.
 */
using System;
using System.Collections.Generic;
using Unity.Netcode;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 스테이지 시작마다 도구를 되돌린다.
    ///
    /// 도구는 field resource 라 헌납하면 사라진다. 다음 시작점에서 처음 도구가 다시 놓여야 하므로
    /// 씬의 기존 항목을 지우고 도구 표식 자리에 다시 놓는다. 보급 대상이 아닌 도구는 놓지 않고 씬에서 치운다.
    /// 레이아웃의 시작 자원도 함께 놓는다.
    /// </summary>
    public class StartingToolRespawner : MonoBehaviour
    {
        /// <summary>
        /// One inspector entry per tool. RespawnAll uses its label both to pick the marker and to
        /// ask the supply rule whether to re-create the tool.
        /// </summary>
        [Serializable]
        public struct ToolEntry
        {
            /// <summary>
            /// This label is matched against Tool marker labels ignoring case. A label that is not
            /// a ToolType name parses to ToolType.None, and the supply rule always passes None.
            /// </summary>
            [Tooltip("StageSpawnMarker 의 Tool 표식 라벨. normalizer 가 쓰는 값과 같아야 한다 (pickaxe / shovel / axe / sword / bow).")]
            public string markerLabel;

            [Tooltip("놓을 도구 프리팹. NGO 세션에서 스폰하려면 NetworkManager 의 프리팹 목록에 등록돼 있어야 한다.")]
            public GameObject prefab;

            [Tooltip("만든 오브젝트 이름. 씬의 기존 도구를 찾아 지울 때도 이 이름을 쓴다.")]
            public string objectName;
        }

        // 시작 자원 한 스택의 최대 개수.
        private const int StackSize = 3;

        /// <summary>
        /// The JSON needs a spawn object holding a startingResources array whose items carry x, y,
        /// type and count. JsonUtility leaves any absent key at its default.
        /// </summary>
        [Tooltip("시작 자원 자리를 읽을 스테이지 레이아웃(StageData/stageN-layout.json). spawn.startingResources 를 쓴다. 비우면 자원은 놓지 않는다.")]
        [SerializeField] private TextAsset resourceLayout;

        [Tooltip("스테이지 시작마다 되돌릴 도구들. 비워 두면 아무것도 하지 않는다.")]
        [SerializeField] private List<ToolEntry> tools = new List<ToolEntry>();

        /// <summary>
        /// Tools are re-parented with their world position kept, so they stay on their marker.
        /// </summary>
        [Tooltip("만든 도구를 담을 부모. 비우면 씬 루트에 둔다.")]
        [SerializeField] private Transform toolRoot;

        // 시작 자원을 이미 놓았는지. Start 와 ConfigureRuntimeResources 가 이 값을 본다.
        private bool startingResourcesPlaced;

        // 실행 중에 레이아웃을 정해 준다. 이미 시작한 뒤라면 요청에 따라 시작 자원을 바로 놓는다.
        public void ConfigureRuntimeResources(TextAsset source, bool spawnIfStarted = false)
        {
            resourceLayout = source;
            // This spawns only after a first placement has already happened. Before that, Start
            // still runs and reads the new layout itself, so spawning here too would place the
            // resources twice.
            if (spawnIfStarted && startingResourcesPlaced && NetworkAuthority.IsAuthority)
                SpawnStartingResources();
        }

        private void Start()
        {
            // The flag stops Start from placing a second set when RespawnAll already ran before
            // it.
            if (!NetworkAuthority.IsAuthority || startingResourcesPlaced) return;
            // Scene-placed tools that pass the supply rule are left where they are. Only
            // RespawnAll re-creates tools from prefabs.
            RemoveWithheldTools();
            SpawnStartingResources();
            startingResourcesPlaced = true;
        }

        /// <summary>
        /// These classes mirror the layout JSON for JsonUtility, which needs [Serializable] classes
        /// with public fields named like the JSON keys.
        /// </summary>
        [Serializable] private sealed class ResourceLayout { public SpawnData spawn; }

        [Serializable] private sealed class SpawnData { public StartingResource[] startingResources; }

        [Serializable]
        private sealed class StartingResource
        {
            public int x;
            public int y;
            /// <summary>
            /// Parsed into ResourceType ignoring case. Unknown names are logged and skipped.
            /// </summary>
            public string type;
            public int count;
        }

        private void SpawnStartingResources()
        {
            if (resourceLayout == null) return;
            ResourceLayout layout = JsonUtility.FromJson<ResourceLayout>(resourceLayout.text);
            // The null-conditionals cover a layout with no spawn object or no array, and both
            // cases place nothing.
            StartingResource[] resources = layout?.spawn?.startingResources;
            if (resources == null || resources.Length == 0) return;

            ItemSpawner spawner = FindAnyObjectByType<ItemSpawner>();
            if (spawner == null)
            {
                Debug.LogWarning($"{nameof(StartingToolRespawner)}: ItemSpawner 가 없어 시작 자원을 놓지 못한다.", this);
                return;
            }

            foreach (StartingResource resource in resources)
            {
                // Null array slots and counts of zero or less place nothing.
                if (resource == null || resource.count <= 0) continue;
                if (!Enum.TryParse(resource.type, true, out CallaDex.Core.ResourceType kind))
                {
                    Debug.LogWarning($"{nameof(StartingToolRespawner)}: 모르는 시작 자원 '{resource.type}' 을 건너뛴다.", this);
                    continue;
                }
                ItemDefinition definition = spawner.Resolve(kind);
                if (definition == null)
                {
                    Debug.LogWarning($"{nameof(StartingToolRespawner)}: {kind} 정의가 없어 시작 자원을 놓지 못한다.", this);
                    continue;
                }

                // Every stack of one entry goes to the same world point of cell (x, y) at height
                // 0. For example, count 7 splits into stacks of 3, 3 and 1. A failed TrySpawn
                // drops only that one stack.
                Vector3 world = RoadGrid.CellToWorld(new Vector2Int(resource.x, resource.y), 0f);
                // 큰 자원은 한 스택이 아니라 여러 기본량 스택으로 놓는다.
                for (int left = resource.count; left > 0; left -= StackSize)
                    if (spawner.TrySpawn(definition, world, Mathf.Min(left, StackSize), out Item spawned))
                        // 출처를 시작 보급으로 표시한다.
                        spawned.SetIdentity(spawned.InstanceId, ItemOrigin.StartSupply);
            }
        }

        /// <summary>
        /// 스테이지를 처음 시작한 때와 같은 상태로 되돌린다: 월드의 품목을 모두 지우고,
        /// 보급 대상인 도구를 다시 놓고, 시작 자원을 놓는다.
        /// </summary>
        public void RespawnAll()
        {
            if (!NetworkAuthority.IsAuthority) return;

            // Clearing every pickup first, tools included, keeps a re-created tool from doubling
            // one still lying in the world.
            RemoveAllWorldItems();

            foreach (ToolEntry entry in tools)
            {
                // Sword and Bow depend on the demo rule and the run's team upgrades. Every other
                // tool, and every unknown label, always passes.
                if (!StartingWeaponSupply.Supplies(StartingWeaponSupply.FromMarkerLabel(entry.markerLabel))) continue;
                Respawn(entry);
            }

            SpawnStartingResources();

            // Marks placement as done so a later Start does not add a second set.
            startingResourcesPlaced = true;
        }

        /// <summary>
        /// 월드 위 모든 품목 조각을 지운다.
        /// </summary>
        private static void RemoveAllWorldItems()
        {
            ItemPickup[] pickups = FindObjectsByType<ItemPickup>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (ItemPickup pickup in pickups)
            {
                if (pickup == null) continue;
                RemovePickup(pickup);
            }
        }

        /// <summary>
        /// 보급 대상이 아닌 도구를 씬에서 치운다.
        /// </summary>
        private static void RemoveWithheldTools()
        {
            ItemPickup[] pickups = FindObjectsByType<ItemPickup>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (ItemPickup pickup in pickups)
            {
                if (pickup == null) continue;
                // Only Tool-category items are judged here; resources and other pickups stay.
                if (!pickup.TryGetComponent(out Item item) || item.Category != ItemCategory.Tool) continue;
                if (StartingWeaponSupply.Supplies(item.ToolType)) continue;
                RemovePickup(pickup);
            }
        }

        private void Respawn(ToolEntry entry)
        {
            if (entry.prefab == null || string.IsNullOrWhiteSpace(entry.objectName))
            {
                Debug.LogWarning($"{nameof(StartingToolRespawner)}: 도구 항목이 비어 있어 건너뛴다 (라벨 '{entry.markerLabel}').", this);
                return;
            }

            StageSpawnMarker marker = FindToolMarker(entry.markerLabel);
            if (marker == null)
            {
                Debug.LogWarning($"{nameof(StartingToolRespawner)}: '{entry.markerLabel}' 도구 표식을 찾지 못해 {entry.objectName} 을 되돌리지 못한다.", this);
                return;
            }

            // The position comes from the marker, but the rotation is the prefab's own.
            GameObject tool = Instantiate(entry.prefab, marker.transform.position, entry.prefab.transform.rotation);
            tool.name = entry.objectName;
            if (toolRoot != null) tool.transform.SetParent(toolRoot, true);

            // Outside a listening NGO session the tool stays a plain local object.
            if (tool.TryGetComponent(out NetworkObject networkObject) &&
                NetworkManager.Singleton != null && NetworkManager.Singleton.IsListening)
                networkObject.Spawn();
        }

        /// <summary>
        /// Spawned network objects go through Despawn so the removal reaches clients. Anything else
        /// is destroyed locally.
        /// </summary>
        private static void RemovePickup(ItemPickup pickup)
        {
            if (pickup.TryGetComponent(out NetworkObject networkObject) && networkObject.IsSpawned)
                networkObject.Despawn();
            else
                Destroy(pickup.gameObject);
        }

        /// <summary>
        /// Returns the first Tool marker whose label matches ignoring case. Because of
        /// FindObjectsSortMode.None, which of several duplicate labels is picked follows no set
        /// order.
        /// </summary>
        private static StageSpawnMarker FindToolMarker(string label)
        {
            StageSpawnMarker[] markers = FindObjectsByType<StageSpawnMarker>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            foreach (StageSpawnMarker marker in markers)
            {
                if (marker == null) continue;
                if (marker.Kind != StageSpawnMarker.MarkerKind.Tool) continue;
                if (string.Equals(marker.Label, label, StringComparison.OrdinalIgnoreCase))
                    return marker;
            }
            return null;
        }
    }
}
