/*
 * Traces an ordered list of road cells that starts at the cell under the carriage and follows
 * mutually connected pieces to a far end, the tip. The first step leaves the carriage tile in the
 * direction the carriage faces. Each later step takes the first connected neighbour not yet
 * visited, so the walk never loops. Results are cached and rebuilt at most once per frame, or
 * sooner after RoadManager reports a tile placed, removed or reset, which also raises
 * OnChainChanged. Each query member calls Build first, so callers read the current frame's chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// The road chain is the set of road tiles joined to the wagon, traced from the tile the
    /// chain carriage stands on.
    /// </summary>
    [DisallowMultipleComponent]
    public class RoadChain : MonoBehaviour
    {
        [Tooltip("길을 들고 있는 쪽. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;
        [Tooltip("사슬의 출발 기준. 비우면 씬의 KingCarriageMover 를 찾는다.")]
        [SerializeField] private Transform carriage;

        /// <summary>
        /// Lets a step at right angles to the facing pass even when rounding makes its dot product
        /// slightly negative.
        /// </summary>
        private const float BehindTolerance = 1e-05f;

        /// <summary>
        /// Ordered from the carriage's tile to the tip. chainSet holds the same cells for fast
        /// lookups and to stop the walk from revisiting a cell.
        /// </summary>
        private readonly List<Vector2Int> chain = new List<Vector2Int>();
        private readonly HashSet<Vector2Int> chainSet = new HashSet<Vector2Int>();
        private bool dirty = true;
        /// <summary>
        /// A frame number other than the current one forces a rebuild, which picks up carriage
        /// movement even when no tile changed.
        /// </summary>
        private int builtFrame = -1;
        private RoadManager boundRoads;
        /// <summary>
        /// Limits the missing-root warning to once per component.
        /// </summary>
        private bool warnedNoRoot;
        private bool hasTip;
        private Vector2Int tip;

        public event Action OnChainChanged;

        public bool HasTip
        {
            get
            {
                Build();
                return hasTip;
            }
        }

        public Vector2Int Tip
        {
            get
            {
                Build();
                return tip;
            }
        }

        private RoadManager Roads
        {
            get
            {
                // Falls back to a RoadManager on this object, then to one in the scene, and caches
                // whichever is found in the serialized field.
                if (roadManager != null)
                {
                    return roadManager;
                }
                if (!TryGetComponent(out roadManager))
                {
                    roadManager = FindAnyObjectByType<RoadManager>();
                }
                return roadManager;
            }
        }

        private Transform Carriage
        {
            get
            {
                if (carriage != null)
                {
                    return carriage;
                }
                // A found carriage is cached; while none exists, the search repeats on every call.
                var mover = FindAnyObjectByType<KingCarriageMover>();
                return carriage = mover != null ? mover.transform : null;
            }
        }

        private void OnEnable()
        {
            // The manager is remembered so OnDisable unsubscribes from the same one even if the
            // serialized reference changes meanwhile.
            boundRoads = Roads;
            if (boundRoads == null)
            {
                return;
            }
            boundRoads.OnRoadTilePlaced += HandleTileChanged;
            boundRoads.OnRoadTileRemoved += HandleTileChanged;
            boundRoads.OnTilesReset += HandleTilesReset;
            dirty = true;
        }

        private void OnDisable()
        {
            if (boundRoads == null)
            {
                return;
            }
            boundRoads.OnRoadTilePlaced -= HandleTileChanged;
            boundRoads.OnRoadTileRemoved -= HandleTileChanged;
            boundRoads.OnTilesReset -= HandleTilesReset;
            boundRoads = null;
        }

        private void HandleTileChanged(Vector2Int cell, RoadTilePiece piece) => Invalidate();

        private void HandleTilesReset() => Invalidate();

        private void Invalidate()
        {
            dirty = true;
            // Resetting the frame as well as the flag makes the next query rebuild even within
            // this frame, before OnChainChanged listeners read the chain.
            builtFrame = -1;
            OnChainChanged?.Invoke();
        }

        public bool IsTip(Vector2Int cell)
        {
            return Build() && cell == tip;
        }

        public bool IsUnderCarriage(Vector2Int cell)
        {
            var carriageTransform = Carriage;
            if (carriageTransform == null)
            {
                return false;
            }
            // Without a KingCarriageMover, only the cell under the carriage's position counts;
            // with one, its Occupies test decides.
            if (!carriageTransform.TryGetComponent(out KingCarriageMover mover))
            {
                return RoadGrid.WorldToCell(carriageTransform.position) == cell;
            }
            return mover.Occupies(cell);
        }

        public bool Contains(Vector2Int cell)
        {
            Build();
            return chainSet.Contains(cell);
        }

        /// <summary>
        /// True when the cell is not a tile but the one cell that would continue the road.
        /// </summary>
        public bool IsExtensionOfTip(Vector2Int cell)
        {
            if (!Build())
            {
                return false;
            }
            if (chainSet.Contains(cell))
            {
                return false;
            }
            // Any cell one step from the tip along a direction counts; the tip piece's own
            // openings are not checked here.
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if (tip + RoadTilePiece.Offset(direction) == cell)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The chain from the wagon's own tile to its far end. Empty when nothing touches the wagon.</summary>
        public IReadOnlyList<Vector2Int> Cells
        {
            get
            {
                Build();
                return chain;
            }
        }

        private bool Build()
        {
            // Returns the cached result while nothing has changed in this frame.
            if (!dirty && builtFrame == Time.frameCount)
            {
                return hasTip;
            }
            dirty = false;
            builtFrame = Time.frameCount;
            chain.Clear();
            chainSet.Clear();
            hasTip = false;

            var roads = Roads;
            // No tiles, no carriage, or a carriage off the road all leave the chain empty with no
            // tip.
            if (roads == null || roads.PlacedCount == 0)
            {
                return false;
            }
            var carriageTransform = Carriage;
            if (carriageTransform == null)
            {
                return WarnNoRoot();
            }

            var root = RoadGrid.WorldToCell(carriageTransform.position);
            RoadTilePiece rootPiece;
            if (!roads.TryGetPiece(root, out rootPiece))
            {
                return WarnNoRoot();
            }

            chain.Add(root);
            chainSet.Add(root);

            // The far end of the chain is found by walking outward from the wagon, always taking
            // the way that leads on from where the walk came from.
            var facing = new Vector3(carriageTransform.forward.x, 0f, carriageTransform.forward.z);
            var previous = root;
            // If nothing connects ahead of the carriage, the chain is the carriage's tile alone
            // and that tile is the tip.
            if (!TryStep(roads, root, rootPiece, facing, out var next))
            {
                tip = root;
                hasTip = true;
                return true;
            }

            while (true)
            {
                chain.Add(next);
                chainSet.Add(next);

                RoadTilePiece piece;
                Vector2Int onward;
                // The walk stops at the first cell that has no unvisited connected neighbour.
                if (!roads.TryGetPiece(next, out piece) || !TryNext(roads, next, piece, previous, out onward))
                {
                    break;
                }
                previous = next;
                next = onward;
            }

            tip = chain[chain.Count - 1];
            hasTip = true;
            return true;
        }

        private bool TryStep(RoadManager roads, Vector2Int cell, RoadTilePiece piece, Vector3 facing, out Vector2Int chosen)
        {
            chosen = cell;
            // Example: facing +z with connected neighbours at +y (dot 1) and +x (dot 0) chooses
            // +y, while a lone neighbour at -y (dot -1) is rejected as behind.
            var bestDot = float.NegativeInfinity;
            var found = false;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                if (!Connected(roads, cell, piece, direction, out var neighbour))
                {
                    continue;
                }
                var step = RoadTilePiece.Offset(direction);
                // A flat zero facing gives every direction a dot of 0, so the first connected
                // direction in AllDirections wins, since later equal dots fail the strict
                // comparison.
                var dot = facing.sqrMagnitude > 1e-06f ? facing.x * step.x + facing.z * step.y : 0f;
                if (dot < -BehindTolerance || dot <= bestDot)
                {
                    continue;
                }
                bestDot = dot;
                chosen = neighbour;
                found = true;
            }
            return found;
        }

        /// <summary>The way onward from a tile reached by walking, excluding the way back.</summary>
        private bool TryNext(RoadManager roads, Vector2Int cell, RoadTilePiece piece, Vector2Int previous, out Vector2Int next)
        {
            next = cell;
            foreach (var direction in RoadTilePiece.AllDirections)
            {
                // At a branch the first open direction in AllDirections order is taken; skipping
                // visited cells also keeps the walk from turning back onto the chain.
                if (!Connected(roads, cell, piece, direction, out var neighbour) || neighbour == previous || chainSet.Contains(neighbour))
                {
                    continue;
                }
                next = neighbour;
                return true;
            }
            return false;
        }

        private static bool Connected(RoadManager roads, Vector2Int cell, RoadTilePiece piece, RoadDirection direction, out Vector2Int neighbour)
        {
            neighbour = cell + RoadTilePiece.Offset(direction);
            RoadTilePiece other;
            if (!roads.TryGetPiece(neighbour, out other))
            {
                return false;
            }
            // A link counts only when both pieces open toward each other.
            return RoadPlacementRules.AreMutuallyConnected(piece, other, direction);
        }

        /// <summary>
        /// Always returns false, so callers treat a missing root the same as an empty chain.
        /// </summary>
        private bool WarnNoRoot()
        {
            if (warnedNoRoot)
            {
                return false;
            }
            warnedNoRoot = true;
            Debug.LogWarning("RoadChain: 마차가 길 위에 없어 사슬의 앞 끝을 정할 수 없다. 설치·해체 제한이 걸리지 않는다.", this);
            return false;
        }
    }
}
