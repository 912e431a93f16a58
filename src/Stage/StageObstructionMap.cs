/*
 * Answers pathfinding questions about which grid cells are blocked, using a stage layout asset.
 * Mountain cells always block. River cells block until they are opened at runtime. A cell also
 * blocks while an enabled resource node that is not depleted stands on it. Every query first calls
 * EnsureInitialized, which builds the cell sets and the per-cell indexes of blockers and nodes
 * once. ConfigureRuntime clears that state and rebuilds it for new data. Opening or re-closing
 * river cells increments NavigationVersion and switches the matching StageRiverBlocker colliders
 * on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Resource;

namespace CallaDex.Stage
{
    /// <summary>
    /// 스테이지 레이아웃의 장애물 데이터(StageLayoutData)를 경로탐색 IRoadCellObstruction으로 공급한다.
    /// </summary>
    public class StageObstructionMap : MonoBehaviour, IRoadCellObstruction
    {
        [Header("Data")]
        [Tooltip("이 스테이지의 지형 데이터. Assets/Resources/StageData/stageN-layout.json 에서 생성한 에셋.")]
        [SerializeField] private StageLayoutData layout;

        [Header("Blocking")]
        [Tooltip("강 칸의 통행 차단 콜라이더를 켤지. 다리로 칸을 열 수 있게 되기 전까지는 꺼 둔다 — 켜면 경로가 끊겨 도착할 수 없다(S15P21A603-203).")]
        [SerializeField] private bool riverBlocksMovement;

        [Tooltip("강 차단 콜라이더를 모아 둔 오브젝트. 비우면 자식에서 찾는다.")]
        [SerializeField] private Transform riverBlockerRoot;

        [Tooltip("자원 노드를 모아 둔 오브젝트. 비우면 자식에서 찾는다.")]
        [SerializeField] private Transform nodeRoot;

        /// <summary>
        /// Filled from the layout's river and mountain cell lists on each rebuild.
        /// </summary>
        private readonly HashSet<Vector2Int> river = new HashSet<Vector2Int>();
        private readonly HashSet<Vector2Int> mountain = new HashSet<Vector2Int>();
        /// <summary>
        /// Holds only cells that are also in the river set, because OpenRiverCell rejects any other
        /// cell. Its contents survive a reconfigure only when preserveOpened is set.
        /// </summary>
        private readonly HashSet<Vector2Int> openedRiver = new HashSet<Vector2Int>();
        /// <summary>
        /// Keyed by each blocker's own Cell. If two blockers report the same cell, the one added
        /// last replaces the earlier one.
        /// </summary>
        private readonly Dictionary<Vector2Int, StageRiverBlocker> blockers = new Dictionary<Vector2Int, StageRiverBlocker>();
        /// <summary>
        /// Keyed by the cell under each node's world position when the node is collected. Several
        /// nodes can share one cell.
        /// </summary>
        private readonly Dictionary<Vector2Int, List<ResourceNode>> nodes = new Dictionary<Vector2Int, List<ResourceNode>>();
        /// <summary>
        /// Set before the null-layout check, so a missing layout warns once and leaves every set
        /// empty until the next ResetRuntime.
        /// </summary>
        private bool initialized;

        public StageLayoutData Layout => layout;

        /// <summary>다리가 칸을 여는 등 로컬 차단 상태가 바뀌었음을 알리는 이벤트.</summary>
        public event Action<Vector2Int> OnRiverCellOpened;

        /// <summary>
        /// Scans the resources transform's children, inactive ones included, for blockers and
        /// nodes.
        /// </summary>
        public void ConfigureRuntime(StageLayoutData data, Transform resources, bool preserveOpened = false)
        {
            ResetRuntime(data, resources, preserveOpened);
            EnsureInitialized();
        }

        /// <summary>
        /// Uses lists the caller already holds instead of searching the scene.
        /// </summary>
        public void ConfigureRuntime(
            StageLayoutData data,
            Transform resources,
            IReadOnlyList<StageRiverBlocker> cachedBlockers,
            IReadOnlyList<ResourceNode> cachedNodes,
            bool preserveOpened)
        {
            ResetRuntime(data, resources, preserveOpened);
            EnsureInitialized(cachedBlockers, cachedNodes);
        }

        public uint NavigationVersion { get; private set; }

        /// <summary>
        /// Points both search roots at the same resources transform and forces river blocking on.
        /// Clearing initialized makes the following EnsureInitialized rebuild from the new data.
        /// With preserveOpened, data must not be null because its RiverCells are read here.
        /// </summary>
        private void ResetRuntime(StageLayoutData data, Transform resources, bool preserveOpened)
        {
            NavigationVersion++;
            layout = data;
            nodeRoot = resources;
            riverBlockerRoot = resources;
            riverBlocksMovement = true;
            river.Clear();
            mountain.Clear();
            if (preserveOpened)
            {
                // 새 레이아웃에도 남아 있는 강 칸만 열린 상태를 유지한다.
                var active = new HashSet<Vector2Int>(data.RiverCells);
                // For example, if the opened cells are (2,3) and (4,1) and the new layout's rivers
                // include only (2,3), then (4,1) is dropped.
                openedRiver.RemoveWhere(cell => !active.Contains(cell));
            }
            else
            {
                openedRiver.Clear();
            }

            blockers.Clear();
            nodes.Clear();
            initialized = false;
        }

        /// <summary>
        /// Reports zero by zero when no layout is assigned.
        /// </summary>
        public Vector2Int GridSize => layout != null ? layout.GridSize : Vector2Int.zero;

        private void OnDestroy()
        {
            SceneObjects<StageObstructionMap>.Unregister(this);
        }

        private void Awake()
        {
            SceneObjects<StageObstructionMap>.Register(this);
            // An inspector-assigned layout is indexed here. A later ConfigureRuntime discards this
            // state and rebuilds.
            EnsureInitialized();
        }

        private void EnsureInitialized(
            IReadOnlyList<StageRiverBlocker> cachedBlockers = null,
            IReadOnlyList<ResourceNode> cachedNodes = null)
        {
            if (initialized)
            {
                return;
            }

            initialized = true;

            if (layout == null)
            {
                Debug.LogWarning("StageObstructionMap: 레이아웃 데이터가 없어 아무 칸도 막지 않는다.", this);
                return;
            }

            foreach (Vector2Int cell in layout.RiverCells)
            {
                river.Add(cell);
            }

            foreach (Vector2Int cell in layout.MountainCells)
            {
                mountain.Add(cell);
            }

            if (cachedBlockers == null)
            {
                CollectBlockers();
            }
            else
            {
                AddBlockers(cachedBlockers);
            }

            if (cachedNodes == null)
            {
                CollectNodes();
            }
            else
            {
                AddNodes(cachedNodes);
            }

            // Runs after both indexes are filled, so each collider matches the open set and
            // riverBlocksMovement.
            ApplyBlockerState();
        }

        public bool IsObstructed(Vector2Int cell)
        {
            // Checked cheapest first and short-circuits, so the node scan runs only for cells that
            // are neither mountain nor closed river.
            return IsMountain(cell) || IsRiverClosed(cell) || HasStandingNode(cell);
        }

        /// <summary>
        /// 그 칸에 켜져 있고 고갈되지 않은 자원 노드가 서 있는지.
        /// </summary>
        public bool HasStandingNode(Vector2Int cell)
        {
            EnsureInitialized();
            if (!nodes.TryGetValue(cell, out List<ResourceNode> standing))
            {
                return false;
            }

            foreach (ResourceNode node in standing)
            {
                // Destroyed, disabled or depleted nodes stop blocking immediately, without
                // rebuilding the index.
                if (node != null && node.isActiveAndEnabled && !node.IsDepleted)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsMountain(Vector2Int cell)
        {
            EnsureInitialized();
            return mountain.Contains(cell);
        }

        public bool IsRiver(Vector2Int cell)
        {
            EnsureInitialized();
            return river.Contains(cell);
        }

        public bool IsRiverClosed(Vector2Int cell)
        {
            EnsureInitialized();
            return river.Contains(cell) && !openedRiver.Contains(cell);
        }

        /// <summary>
        /// 강 칸을 연다(다리 복구 등). 로컬 차단 상태만 바꾸고 이벤트를 낸다.
        /// </summary>
        public bool OpenRiverCell(Vector2Int cell)
        {
            EnsureInitialized();
            // Returns false, without a version bump or event, for non-river cells and for cells
            // already open, since HashSet.Add reports duplicates as false.
            if (!river.Contains(cell) || !openedRiver.Add(cell))
            {
                return false;
            }

            NavigationVersion++;
            if (blockers.TryGetValue(cell, out StageRiverBlocker blocker) && blocker != null)
            {
                // Turns off only this cell's collider, whatever riverBlocksMovement is set to.
                blocker.SetBlocking(false);
            }

            OnRiverCellOpened?.Invoke(cell);
            return true;
        }

        /// <summary>
        /// Re-closes every river cell and turns the colliders back on when riverBlocksMovement is
        /// set. It raises no OnRiverCellOpened event.
        /// </summary>
        public void ResetOpenedCells()
        {
            EnsureInitialized();
            openedRiver.Clear();
            NavigationVersion++;
            ApplyBlockerState();
        }

        private void CollectBlockers()
        {
            StageRiverBlocker[] found = riverBlockerRoot != null
                ? riverBlockerRoot.GetComponentsInChildren<StageRiverBlocker>(true)
                : FindObjectsByType<StageRiverBlocker>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            AddBlockers(found);
        }

        private void AddBlockers(IReadOnlyList<StageRiverBlocker> found)
        {
            foreach (StageRiverBlocker blocker in found)
            {
                if (blocker != null)
                {
                    blockers[blocker.Cell] = blocker;
                }
            }
        }

        private void CollectNodes()
        {
            ResourceNode[] found = nodeRoot != null
                ? nodeRoot.GetComponentsInChildren<ResourceNode>(true)
                : FindObjectsByType<ResourceNode>(FindObjectsInactive.Include, FindObjectsSortMode.None);
            AddNodes(found);
        }

        private void AddNodes(IReadOnlyList<ResourceNode> found)
        {
            foreach (ResourceNode node in found)
            {
                if (node == null)
                {
                    continue;
                }

                Vector2Int cell = RoadGrid.WorldToCell(node.transform.position);
                if (!nodes.TryGetValue(cell, out List<ResourceNode> list))
                {
                    nodes[cell] = list = new List<ResourceNode>();
                }

                list.Add(node);
            }
        }

        private void ApplyBlockerState()
        {
            foreach (KeyValuePair<Vector2Int, StageRiverBlocker> entry in blockers)
            {
                // A collider blocks only when river blocking is on and its cell has not been
                // opened.
                entry.Value.SetBlocking(riverBlocksMovement && !openedRiver.Contains(entry.Key));
            }
        }
    }
}
