using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>다리 건설 상태를 보존하고, 강 칸의 통행 차단(<see cref="StageObstructionMap.OpenRiverCell"/>)과
    /// 네트워크로 복제된 다리 상태를 서로 맞춘다. 다리는 <see cref="ResetTiles"/> 나 <see cref="RemoveYRange"/> 로만 사라진다.</summary>
    public class BridgeManager : MonoBehaviour
    {
        /// <summary>강 칸 판정과 통행 차단을 맡는 쪽. 비우면 씬에서 찾는다.</summary>
        [Tooltip("강 칸 판정과 통행 차단을 맡는 쪽. 비우면 씬에서 찾는다.")]
        [SerializeField] private StageObstructionMap obstructionMap;

        /// <summary>켜지면 복제된 다리 중 보호 칸이나 강 칸에 놓인 것만 받아들이고, 그 밖의 로컬 다리는 허문다.</summary>
        private bool activeRiverWindow;

        /// <summary>이 매니저가 바인딩을 완료한 월드. 한 씬의 여러 곳이 같은 권위 상태를 구독하지 않도록 추적한다.</summary>
        private CallaDex.Network.IWorldNetworkState boundWorld;

        /// <summary>
        /// Set of cells that currently carry a bridge; every add or remove is paired with an
        /// obstruction-map update and a built or removed event.
        /// </summary>
        private readonly HashSet<Vector2Int> bridged = new HashSet<Vector2Int>();
        /// <summary>Cells whose replicated bridge is always accepted while the active river window is on.</summary>
        private readonly HashSet<Vector2Int> protectedWindowCells = new HashSet<Vector2Int>();

        /// <summary>다리 하나가 놓인 직후. 인자는 건설한 칸.</summary>
        public event Action<Vector2Int> OnBridgeBuilt;

        /// <summary>다리 하나가 부서진 직후. 인자는 허물어진 칸.</summary>
        public event Action<Vector2Int> OnBridgeRemoved;

        /// <summary>모든 다리가 사라진 직후.</summary>
        public event Action OnTilesReset;

        /// <summary>지금 놓여 있는 다리 수.</summary>
        public int BuiltCount => bridged.Count;
        public IReadOnlyCollection<Vector2Int> BridgedCells => bridged;

        private StageObstructionMap ObstructionMap =>
            obstructionMap != null ? obstructionMap : obstructionMap = FindAnyObjectByType<StageObstructionMap>();

        public bool IsBridged(Vector2Int cell)
        {
            return bridged.Contains(cell);
        }

        /// <summary>y가 [startY, endYExclusive) 범위에 들어오고 protectedCells 에 없는 다리만 허문다.</summary>
        public void RemoveYRange(int startY, int endYExclusive, ISet<Vector2Int> protectedCells)
        {
            // Iterates over a copy because cells are removed from the set inside the loop.
            var removedAny = false;
            foreach (var cell in new List<Vector2Int>(bridged))
            {
                if (cell.y < startY || cell.y >= endYExclusive || protectedCells.Contains(cell))
                {
                    continue;
                }

                bridged.Remove(cell);
                removedAny = true;
                OnBridgeRemoved?.Invoke(cell);
                // Only the authority pushes removals to the replicated state; clients learn of
                // them through OnBridgeCellsChanged.
                if (HasAuthority)
                {
                    (boundWorld ?? CallaDex.Network.WorldReplication.Current)?.RemoveBridgeCell(cell);
                }
            }
            if (removedAny)
            {
                var map = ObstructionMap;
                if (map != null)
                {
                    map.ResetOpenedCells();
                    foreach (var cell in bridged)
                    {
                        map.OpenRiverCell(cell);
                    }
                }
            }
        }

        public void UseActiveRiverWindow(ISet<Vector2Int> protectedCells)
        {
            activeRiverWindow = true;
            protectedWindowCells.Clear();
            // Replaces the protected set rather than merging, then reapplies so local bridges
            // outside the new window are dropped at once.
            protectedWindowCells.UnionWith(protectedCells);
            ApplyReplicatedBridges();
        }

        /// <summary>캠페인 시뮬레이션과 건설을 허용하는 인증 경계.</summary>
        public static bool HasAuthority => CallaDex.Network.NetworkAuthority.IsAuthority;

        private void Update()
        {
            if (!CallaDex.Core.SimulationTime.Advancing)
            {
                return;
            }

            // Binds once; after a world is found this frame returns immediately, so a later world
            // instance is not picked up.
            if (boundWorld != null)
            {
                return;
            }

            var world = CallaDex.Network.WorldReplication.Current;
            if (world == null)
            {
                return;
            }

            boundWorld = world;
            boundWorld.OnBridgeCellsChanged += ApplyReplicatedBridges;
            // The authority seeds the replicated state with bridges built before binding; a client
            // instead pulls the replicated state down.
            if (HasAuthority)
            {
                foreach (var cell in bridged)
                {
                    boundWorld.PublishBridgeCell(cell);
                }
            }
            else
            {
                ApplyReplicatedBridges();
            }
        }

        private void OnDestroy()
        {
            if (boundWorld == null)
            {
                return;
            }
            boundWorld.OnBridgeCellsChanged -= ApplyReplicatedBridges;
            boundWorld = null;
        }

        /// <summary>복제된 다리 상태를 로컬 다리 목록과 통행 차단에 반영한다.</summary>
        private void ApplyReplicatedBridges()
        {
            // The authority owns the local set, so replicated echoes must not overwrite it.
            if (HasAuthority || boundWorld == null)
            {
                return;
            }
            var next = new HashSet<Vector2Int>();
            // Outside the river window every replicated cell is accepted and the map is not
            // consulted for filtering.
            var obstructions = activeRiverWindow ? ObstructionMap : null;
            for (var i = 0; i < boundWorld.BridgeCount; i++)
            {
                var cell = boundWorld.GetBridgeCell(i).Cell;
                if (!activeRiverWindow || protectedWindowCells.Contains(cell) ||
                    (obstructions != null && obstructions.IsRiver(cell)))
                {
                    next.Add(cell);
                }
            }
            // When replication reports no accepted cells, everything is cleared in one reset with
            // OnTilesReset instead of one removal event per cell.
            if (bridged.Count > 0 && next.Count == 0)
            {
                ResetTilesLocal();
                return;
            }
            var changed = false;
            // Stale local bridges are pruned only in the window; otherwise replication only ever
            // adds cells here.
            if (activeRiverWindow)
            {
                foreach (var cell in new List<Vector2Int>(bridged))
                {
                    if (next.Contains(cell))
                    {
                        continue;
                    }
                    bridged.Remove(cell);
                    OnBridgeRemoved?.Invoke(cell);
                    changed = true;
                }
            }
            // Removing cells means re-blocking rivers, and the map can only reset all opened
            // cells, so the remaining bridges are reopened one by one.
            if (changed)
            {
                var map = ObstructionMap;
                if (map != null)
                {
                    map.ResetOpenedCells();
                    foreach (var cell in bridged)
                    {
                        map.OpenRiverCell(cell);
                    }
                }
            }
            foreach (var cell in next)
            {
                // Add returning false skips cells already bridged, so OnBridgeBuilt fires once per
                // newly added cell.
                if (!bridged.Add(cell))
                {
                    continue;
                }
                var map = ObstructionMap;
                if (map != null)
                {
                    map.OpenRiverCell(cell);
                }
                OnBridgeBuilt?.Invoke(cell);
            }
        }

        private void ResetTilesLocal()
        {
            bridged.Clear();
            var map = ObstructionMap;
            if (map != null)
            {
                map.ResetOpenedCells();
            }
            OnTilesReset?.Invoke();
        }

        /// <summary>지금 이 칸에 다리를 놓을 수 있는지, 없으면 그 이유.</summary>
        public BridgePlacementBlockReason Evaluate(Vector2Int cell)
        {
            // Evaluate checks setup first, then duplicates, then river; a bridged river cell
            // reports AlreadyBridged rather than None.
            var obstructions = ObstructionMap;
            if (obstructions == null)
            {
                return BridgePlacementBlockReason.MissingSetup;
            }
            if (bridged.Contains(cell))
            {
                return BridgePlacementBlockReason.AlreadyBridged;
            }
            if (!obstructions.IsRiver(cell))
            {
                return BridgePlacementBlockReason.NotRiverCell;
            }
            return BridgePlacementBlockReason.None;
        }

        /// <summary>건설을 실제로 한다. 막혀 있으면 아무 것도 하지 않고 false.</summary>
        public bool TryBuild(Vector2Int cell)
        {
            if (Evaluate(cell) != BridgePlacementBlockReason.None)
            {
                return false;
            }
            bridged.Add(cell);
            // Evaluate returned None, which proves ObstructionMap is non-null here.
            ObstructionMap.OpenRiverCell(cell);
            OnBridgeBuilt?.Invoke(cell);
            if (HasAuthority)
            {
                (boundWorld ?? CallaDex.Network.WorldReplication.Current)?.PublishBridgeCell(cell);
            }
            return true;
        }

        /// <summary>다리를 모두 허물고 열어 둔 강 칸을 다시 막는다.</summary>
        public void ResetTiles()
        {
            bridged.Clear();
            var map = ObstructionMap;
            if (map != null)
            {
                map.ResetOpenedCells();
            }
            OnTilesReset?.Invoke();
        }
    }
}
