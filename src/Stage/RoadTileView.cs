/*
 * Keeps one child GameObject under this transform for each road cell a RoadManager reports, named
 * after the cell so it can be found again. On enable it binds to the assigned manager or the first
 * one found, subscribes to its place, remove and reset events, clears all children and replays the
 * tiles already placed. A placement replaces the cell's previous tile, picks a prefab, puts it at
 * RoadGrid.CellToWorld with the tile height and the piece's yaw, and makes sure it carries a
 * RoadItemSurface.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// RoadManager가 들고 있는 도로 그리드를 눈에 보이게 그려 준다.
    /// RoadManager의 이벤트를 구독해 칸마다 타일을 만들고 치운다.
    /// </summary>
    public class RoadTileView : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("깔린 도로의 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;

        [Header("Tiles")]
        [Tooltip("직선 도로 프리팹. 회전 0 에서 로컬 Z 축(남북)으로 이어지는 모양이어야 한다.")]
        [SerializeField] private GameObject straightPrefab;

        [Tooltip("커브 도로 프리팹. 회전 0 에서 북(+Z)과 동(+X)으로 이어지는 모양. " +
                 "비우면 직선으로 대신 그린다.")]
        [SerializeField] private GameObject curvePrefab;

        [Tooltip("타일을 바닥에서 살짝 띄울 높이(유닛). z-파이팅을 막는다.")]
        [SerializeField] private float tileHeight = 0.02f;

        /// <summary>
        /// The manager actually subscribed to; OnDisable unsubscribes from this one rather than the
        /// serialized field, so changing the field while enabled cannot leave handlers attached.
        /// </summary>
        private RoadManager bound;

        public float TileHeight => tileHeight;

        private void OnEnable()
        {
            bound = roadManager != null ? roadManager : FindAnyObjectByType<RoadManager>();
            if (bound == null)
            {
                Debug.LogWarning("RoadTileView: RoadManager를 찾지 못해 도로를 그릴 수 없다.", this);
                return;
            }

            bound.OnRoadTilePlaced += HandlePlaced;
            bound.OnRoadTileRemoved += HandleRemoved;
            bound.OnTilesReset += HandleReset;

            // Reset removes every child of this transform, not only road tiles, so leftovers from
            // an earlier enable are gone before the replay below.
            HandleReset();

            // 이미 놓인 칸도 그린다.
            foreach (var entry in bound.GetPlacedTiles())
            {
                HandlePlaced(entry.Key, entry.Value);
            }
        }

        private void OnDisable()
        {
            if (bound == null)
            {
                return;
            }
            bound.OnRoadTilePlaced -= HandlePlaced;
            bound.OnRoadTileRemoved -= HandleRemoved;
            bound.OnTilesReset -= HandleReset;
            bound = null;
        }

        /// <summary>
        /// Cell (3,-2) becomes "Road_3_-2"; ClearCell looks tiles up by this exact name among
        /// direct children.
        /// </summary>
        private static string TileName(Vector2Int cell)
        {
            return $"Road_{cell.x}_{cell.y}";
        }

        private void HandlePlaced(Vector2Int cell, RoadTilePiece piece)
        {
            ClearCell(cell); // 덮어놓기: 같은 칸의 이전 타일을 먼저 치운다.

            // A curve with no curve prefab is drawn with the straight prefab but keeps the curve's
            // rotation.
            var prefab = (piece.Shape == RoadTileShape.Curve && curvePrefab != null)
                ? curvePrefab
                : straightPrefab;

            if (prefab == null)
            {
                Debug.LogWarning($"RoadTileView: {piece.Shape} 프리팹이 없어 {cell} 도로를 그리지 못했다.", this);
                return;
            }

            var position = RoadGrid.CellToWorld(cell, tileHeight);
            var rotation = Quaternion.Euler(0f, piece.YawDegrees, 0f);

            var tile = Instantiate(prefab, position, rotation, transform);
            tile.name = TileName(cell);
            // Adds the component only when the prefab lacks one, so a prefab that already carries
            // it does not get a second.
            if (!tile.TryGetComponent(out RoadItemSurface surface))
            {
                tile.AddComponent<RoadItemSurface>();
            }
        }

        private void HandleRemoved(Vector2Int cell, RoadTilePiece piece)
        {
            ClearCell(cell);
        }

        private void HandleReset()
        {
            // Walks backwards because RemoveVisual unparents each child, which shifts the indices
            // of the remaining ones.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                var child = transform.GetChild(i);
                RemoveVisual(child);
            }
        }

        private void ClearCell(Vector2Int cell)
        {
            var child = transform.Find(TileName(cell));
            if (child != null)
            {
                RemoveVisual(child);
            }
        }

        private static void RemoveVisual(Transform tile)
        {
            // Deactivating and unparenting first hides the tile and drops it from Find and
            // childCount at once, since Destroy only takes effect at the end of the frame; edit
            // mode needs DestroyImmediate.
            tile.gameObject.SetActive(false);
            tile.SetParent(null);
            if (Application.isPlaying)
            {
                Destroy(tile.gameObject);
            }
            else
            {
                DestroyImmediate(tile.gameObject);
            }
        }
    }
}
