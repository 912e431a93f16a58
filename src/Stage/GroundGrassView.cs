/*
 * Hides grass under road tiles. When enabled, it groups the grass root's children by road grid
 * cell, binds to a RoadManager and subscribes to its place, remove and reset events. It then hides
 * grass in cells that already cannot take a tile. Placing a tile hides that cell's grass, removing
 * one shows it again, and a reset shows every indexed blade. The index is rebuilt only on enable,
 * so grass added later is not tracked until the component is enabled again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    [DisallowMultipleComponent]
    public class GroundGrassView : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("깔린 도로의 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;
        [Tooltip("잔디를 담아 둔 부모. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform grassRoot;

        /// <summary>
        /// Several blades can share one cell, so each cell keeps a list; cells without grass have
        /// no entry.
        /// </summary>
        private readonly Dictionary<Vector2Int, List<GameObject>> byCell
            = new Dictionary<Vector2Int, List<GameObject>>();

        /// <summary>
        /// This is the manager that was actually subscribed to, kept so OnDisable removes the
        /// handlers from that same instance.
        /// </summary>
        private RoadManager bound;

        private Transform GrassRoot
        {
            get { return grassRoot != null ? grassRoot : transform; }
        }

        private void OnEnable()
        {
            // The index is built first so that CatchUp and the event handlers can look cells up.
            BuildIndex();

            bound = roadManager != null ? roadManager : FindAnyObjectByType<RoadManager>();
            if (bound == null)
            {
                Debug.LogWarning("GroundGrassView: RoadManager를 찾지 못해 도로 밑 잔디를 끄지 못한다. 잔디가 도로를 뚫고 보인다.", this);
                return;
            }

            bound.OnRoadTilePlaced += HandlePlaced;
            bound.OnRoadTileRemoved += HandleRemoved;
            bound.OnTilesReset += HandleReset;

            // Runs after subscribing and hides grass in cells the manager already reports as
            // unable to take a tile.
            CatchUp();
        }

        private void OnDisable()
        {
            if (bound != null)
            {
                bound.OnRoadTilePlaced -= HandlePlaced;
                bound.OnRoadTileRemoved -= HandleRemoved;
                bound.OnTilesReset -= HandleReset;
                bound = null;
            }

            byCell.Clear();
        }

        /// <summary>잔디를 칸별로 묶는다.</summary>
        private void BuildIndex()
        {
            byCell.Clear();

            var root = GrassRoot;
            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);

                // Appearance is applied only in play mode; outside it, the children are only
                // indexed.
                if (Application.isPlaying)
                {
                    MeadowGrassAppearance.Apply(child);
                }

                var cell = RoadGrid.WorldToCell(child.position);
                if (!byCell.TryGetValue(cell, out var list))
                {
                    byCell[cell] = list = new List<GameObject>();
                }

                list.Add(child.gameObject);
            }
        }

        /// <summary>켤 때 이미 깔려 있는 칸을 한 번 맞춰 준다.</summary>
        private void CatchUp()
        {
            foreach (var kv in byCell)
            {
                if (!bound.CanInstallTile(kv.Key))
                {
                    SetCellVisible(kv.Key, false);
                }
            }
        }

        private void HandlePlaced(Vector2Int cell, RoadTilePiece piece)
        {
            SetCellVisible(cell, false);
        }

        private void HandleRemoved(Vector2Int cell, RoadTilePiece piece)
        {
            SetCellVisible(cell, true);
        }

        private void HandleReset()
        {
            foreach (var kv in byCell)
            {
                // Shows all indexed grass without re-checking each cell against the manager.
                SetVisible(kv.Value, true);
            }
        }

        private void SetCellVisible(Vector2Int cell, bool visible)
        {
            if (!byCell.TryGetValue(cell, out var list))
            {
                return;
            }

            SetVisible(list, visible);
        }

        private static void SetVisible(List<GameObject> blades, bool visible)
        {
            foreach (var go in blades)
            {
                // Entries destroyed since indexing compare equal to null in Unity and are skipped.
                if (go == null)
                {
                    continue;
                }

                if (go.activeSelf != visible)
                {
                    go.SetActive(visible);
                }
            }
        }
    }
}
