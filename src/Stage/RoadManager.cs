/*
 * Keeps the road tiles placed on the grid, keyed by cell, together with three side sets: cells
 * that are locked, cells expected to be locked, and cells the procession has passed. Every local
 * change raises events. On the authority side, installs, replacements, removals and procession
 * marks are also published to the bound world network state. On other peers, ApplyReplicatedRoads
 * rebuilds the local tiles from the replicated list each time that list changes. Binding happens
 * once in Update, after simulation time advances and a replicated world exists. While a challenge
 * window is active, replicated cells below a minimum y are skipped unless they are protected.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Stage
{
    public class RoadManager : MonoBehaviour
    {
        [Tooltip("마차에서 이어진 길의 마지막 칸을 알려 주는 쪽. 비우면 같은 오브젝트의 것을 쓰고, 없으면 붙인다.")]
        [SerializeField] private RoadChain roadChain;

        /// <summary>
        /// Source of truth for tiles: a cell reads as Complete exactly when it has a key here, and
        /// PlacedCount is this dictionary's size.
        /// </summary>
        private readonly Dictionary<Vector2Int, RoadTilePiece> pieces = new Dictionary<Vector2Int, RoadTilePiece>();
        /// <summary>
        /// Holds only cells that LockTile accepted while they had a piece. Lock state is never
        /// published, so each peer keeps its own.
        /// </summary>
        private readonly HashSet<Vector2Int> locked = new HashSet<Vector2Int>();
        /// <summary>
        /// Replaced wholesale by ExpectLockedCells and not cleared by ResetTiles. It only affects
        /// IsLocked on non-authority peers, and only for cells that currently hold a piece.
        /// </summary>
        private readonly HashSet<Vector2Int> expectedLocked = new HashSet<Vector2Int>();
        private readonly HashSet<Vector2Int> processionPassed = new HashSet<Vector2Int>();

        /// <summary>
        /// These three fields are read only by ApplyReplicatedRoads, to filter replicated cells.
        /// </summary>
        private bool activeChallengeWindow;
        private int minChallengeOriginY;
        private Func<ISet<Vector2Int>> protectedChallengeCells;
        /// <summary>
        /// Set once in Update and cleared in OnDestroy. While it is null, nothing is published and
        /// replication is not applied.
        /// </summary>
        private IWorldNetworkState boundWorld;

        private void Awake()
        {
            SceneObjects<RoadManager>.Register(this);
            // Explicit reference first, then a RoadChain on this object, else a new one is added.
            // As a result, Chain normally resolves to this object's chain.
            if (roadChain == null && !TryGetComponent(out roadChain)) roadChain = gameObject.AddComponent<RoadChain>();
        }

        /// <summary>
        /// Applies the filter at once. On the authority side, or before binding,
        /// ApplyReplicatedRoads returns immediately, so the call only stores the settings.
        /// </summary>
        public void UseActiveChallengeWindow(int minOriginY, Func<ISet<Vector2Int>> protectedCells)
        {
            activeChallengeWindow = true;
            minChallengeOriginY = minOriginY;
            protectedChallengeCells = protectedCells;
            ApplyReplicatedRoads();
        }

        /// <summary>
        /// Does not reapply. Cells filtered out earlier come back only on the next
        /// OnRoadCellsChanged.
        /// </summary>
        public void ClearActiveChallengeWindow()
        {
            activeChallengeWindow = false;
            protectedChallengeCells = null;
        }

        public event Action<Vector2Int, RoadTileState> OnRoadTileStateChanged;
        public event Action<Vector2Int, RoadTilePiece> OnRoadTilePlaced;
        public event Action<Vector2Int, RoadTilePiece> OnRoadTileRemoved;
        public event Action<Vector2Int> OnProcessionPassed;
        public event Action OnTilesReset;

        public int PlacedCount => pieces.Count;

        /// <summary>
        /// Yields live dictionary entries, so installing or removing tiles while iterating makes
        /// the enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<Vector2Int, RoadTilePiece>> GetPlacedTiles()
        {
            foreach (KeyValuePair<Vector2Int, RoadTilePiece> entry in pieces)
            {
                yield return entry;
            }
        }

        public RoadTileState GetTileState(Vector2Int cell)
        {
            return pieces.ContainsKey(cell) ? RoadTileState.Complete : RoadTileState.Empty;
        }

        public bool TryGetPiece(Vector2Int cell, out RoadTilePiece piece)
        {
            return pieces.TryGetValue(cell, out piece);
        }

        public bool CanInstallTile(Vector2Int cell)
        {
            return !pieces.ContainsKey(cell);
        }

        public bool HasProcessionPassed(Vector2Int cell)
        {
            return processionPassed.Contains(cell);
        }

        /// <summary>
        /// Example: a client has expectedLocked {(2,4)}. Cell (2,4) reads as locked only once a
        /// piece sits there, while the authority checks only the locked set.
        /// </summary>
        public bool IsLocked(Vector2Int cell)
        {
            return locked.Contains(cell)
                || (!HasAuthority && expectedLocked.Contains(cell) && pieces.ContainsKey(cell));
        }

        public void ExpectLockedCells(IEnumerable<Vector2Int> cells)
        {
            expectedLocked.Clear();
            if (cells != null) expectedLocked.UnionWith(cells);
        }

        /// <summary>
        /// Returns false when the cell has no piece or is already locked. Nothing is published.
        /// </summary>
        public bool LockTile(Vector2Int cell)
        {
            return pieces.ContainsKey(cell) && locked.Add(cell);
        }

        public bool MarkProcessionPassed(Vector2Int cell)
        {
            // A duplicate mark returns false without an event. The event fires on every peer, but
            // only the authority publishes.
            if (!pieces.ContainsKey(cell) || !processionPassed.Add(cell)) return false;
            OnProcessionPassed?.Invoke(cell);
            if (HasAuthority) boundWorld?.PublishProcessionPassed(cell);
            return true;
        }

        public bool CanRemoveTile(Vector2Int cell)
        {
            // Every condition must pass. Because of IsLocked, a client also refuses cells it only
            // expects to be locked.
            return pieces.ContainsKey(cell)
                && !HasProcessionPassed(cell)
                && !IsUnderCarriage(cell)
                && !IsLocked(cell)
                && IsRemovableEnd(cell);
        }

        public bool IsUnderCarriage(Vector2Int cell)
        {
            RoadChain chain = Chain;
            return chain != null && chain.IsUnderCarriage(cell);
        }

        /// <summary>
        /// Cells outside the chain, or any cell when the chain has no tip, pass. Example: for a
        /// chain whose tip is (0,3), (0,2) fails and (0,3) passes.
        /// </summary>
        private bool IsRemovableEnd(Vector2Int cell)
        {
            RoadChain chain = Chain;
            if (chain == null || !chain.HasTip) return true;
            if (!chain.Contains(cell)) return true;
            return chain.IsTip(cell);
        }

        private RoadChain Chain
        {
            get
            {
                // The first lookup's result, including null, is cached, so a RoadChain that
                // appears later is not picked up.
                if (chainResolved) return chainCache;
                chainResolved = true;
                chainCache = roadChain != null ? roadChain : FindAnyObjectByType<RoadChain>();
                return chainCache;
            }
        }
        private RoadChain chainCache;
        private bool chainResolved;

        public bool TryRemoveTile(Vector2Int cell, out RoadTilePiece removed)
        {
            removed = default;
            // processionPassed is left untouched here; CanRemoveTile already refuses passed cells.
            if (!CanRemoveTile(cell)) return false;
            if (!pieces.TryGetValue(cell, out removed)) return false;

            pieces.Remove(cell);
            OnRoadTileRemoved?.Invoke(cell, removed);
            OnRoadTileStateChanged?.Invoke(cell, RoadTileState.Empty);
            if (HasAuthority) boundWorld?.RemoveRoadCell(cell);
            return true;
        }

        // 설명: 구역 재건축이 오래된 구역의 도로를 새로 추가하지 않고 제거합니다.
        public void RemoveYRange(int startY, int endYExclusive, ISet<Vector2Int> protectedCells)
        {
            // Iterates over a copy of the keys, because entries are removed inside the loop.
            foreach (Vector2Int cell in new List<Vector2Int>(pieces.Keys))
            {
                // Range is [startY, endYExclusive). For example, 10 and 20 clear y 10 through 19.
                // protectedCells is dereferenced without a null check, so callers pass a set, even
                // an empty one.
                if (cell.y < startY || cell.y >= endYExclusive || protectedCells.Contains(cell)) continue;
                RoadTilePiece removed = pieces[cell];
                pieces.Remove(cell);
                OnRoadTileRemoved?.Invoke(cell, removed);
                OnRoadTileStateChanged?.Invoke(cell, RoadTileState.Empty);
                if (HasAuthority) boundWorld?.RemoveRoadCell(cell);
            }

            // The side sets are pruned with the same filter, including cells that no longer have a
            // piece.
            locked.RemoveWhere(cell => cell.y >= startY && cell.y < endYExclusive && !protectedCells.Contains(cell));
            expectedLocked.RemoveWhere(cell => cell.y >= startY && cell.y < endYExclusive && !protectedCells.Contains(cell));
            processionPassed.RemoveWhere(cell => cell.y >= startY && cell.y < endYExclusive && !protectedCells.Contains(cell));
        }

        public bool TryInstallTile(Vector2Int cell, RoadTilePiece piece)
        {
            // Only an empty cell accepts a tile. Use TryReplaceTile to change an existing one.
            if (!CanInstallTile(cell)) return false;

            pieces[cell] = piece;
            OnRoadTilePlaced?.Invoke(cell, piece);
            OnRoadTileStateChanged?.Invoke(cell, RoadTileState.Complete);
            // The passed flag is sent with the tile, so the replicated entry carries it.
            if (HasAuthority) boundWorld?.PublishRoadCell(cell, piece, processionPassed.Contains(cell));
            return true;
        }

        public bool TryInstallTile(Vector2Int cell)
        {
            return TryInstallTile(cell, new RoadTilePiece(RoadTileShape.Straight, 0));
        }

        /// <summary>
        /// Locked cells and cells under the carriage may still be replaced; only a passed
        /// procession blocks it.
        /// </summary>
        public bool CanReplaceTile(Vector2Int cell)
        {
            return pieces.ContainsKey(cell) && !HasProcessionPassed(cell);
        }

        public bool TryReplaceTile(Vector2Int cell, RoadTilePiece piece)
        {
            if (!CanReplaceTile(cell)) return false;
            pieces[cell] = piece;
            OnRoadTilePlaced?.Invoke(cell, piece);
            OnRoadTileStateChanged?.Invoke(cell, RoadTileState.Complete);
            if (HasAuthority) boundWorld?.PublishRoadCell(cell, piece, processionPassed.Contains(cell));
            return true;
        }

        /// <summary>
        /// Local only: nothing is published and no per-cell events fire, so listeners rely on
        /// OnTilesReset. expectedLocked survives the reset.
        /// </summary>
        public void ResetTiles()
        {
            pieces.Clear();
            processionPassed.Clear();
            locked.Clear();
            OnTilesReset?.Invoke();
        }

        public static bool HasAuthority => NetworkAuthority.IsAuthority;

        private void Update()
        {
            // Once boundWorld is set, the later checks return early every frame, so binding runs
            // at most once per component.
            if (!SimulationTime.Advancing) return;
            if (boundWorld != null) return;
            IWorldNetworkState world = WorldReplication.Current;
            if (world == null) return;

            boundWorld = world;
            // Subscribing before the initial push or pull means no later change is missed.
            boundWorld.OnRoadCellsChanged += ApplyReplicatedRoads;
            if (HasAuthority)
            {
                // The authority pushes its local tiles. Other peers pull the replicated state
                // instead.
                PublishAll();
            }
            else
            {
                ApplyReplicatedRoads();
            }
        }

        private void OnDestroy()
        {
            SceneObjects<RoadManager>.Unregister(this);
            // Unregistering always runs; the unsubscribe runs only if binding happened.
            if (boundWorld == null) return;
            boundWorld.OnRoadCellsChanged -= ApplyReplicatedRoads;
            boundWorld = null;
        }

        private void PublishAll()
        {
            foreach (KeyValuePair<Vector2Int, RoadTilePiece> kv in pieces)
            {
                boundWorld.PublishRoadCell(kv.Key, kv.Value, processionPassed.Contains(kv.Key));
            }
        }

        /// <summary>
        /// Runs on non-authority peers only, in three passes: build the desired map, drop local
        /// tiles missing from it, then add or update tiles and sync procession flags.
        /// </summary>
        private void ApplyReplicatedRoads()
        {
            if (HasAuthority || boundWorld == null) return;
            Dictionary<Vector2Int, RoadCellEntry> desired = new Dictionary<Vector2Int, RoadCellEntry>();
            // The protected set is fetched once per apply. A null delegate or a null result
            // protects nothing.
            ISet<Vector2Int> protectedCells = activeChallengeWindow ? protectedChallengeCells?.Invoke() : null;
            for (int i = 0; i < boundWorld.RoadCount; i++)
            {
                RoadCellEntry entry = boundWorld.GetRoadCell(i);
                // Example: with minChallengeOriginY 5, an entry at y 3 is skipped unless
                // protected, while y 5 is kept.
                if (activeChallengeWindow && entry.Cell.y < minChallengeOriginY
                    && (protectedCells == null || !protectedCells.Contains(entry.Cell))) continue;
                desired[entry.Cell] = entry;
            }

            // Removals are collected first so that pieces is not modified while being enumerated.
            List<Vector2Int> removed = new List<Vector2Int>();
            foreach (Vector2Int cell in pieces.Keys)
            {
                if (!desired.ContainsKey(cell)) removed.Add(cell);
            }
            foreach (Vector2Int cell in removed)
            {
                if (!pieces.TryGetValue(cell, out RoadTilePiece piece)) continue;
                pieces.Remove(cell);
                // Lock and passed flags go with the tile, but expectedLocked is kept.
                locked.Remove(cell);
                processionPassed.Remove(cell);
                OnRoadTileRemoved?.Invoke(cell, piece);
                OnRoadTileStateChanged?.Invoke(cell, RoadTileState.Empty);
            }

            foreach (KeyValuePair<Vector2Int, RoadCellEntry> kv in desired)
            {
                RoadCellEntry entry = kv.Value;
                RoadTilePiece piece = new RoadTilePiece((RoadTileShape)entry.Shape, entry.Rotation);
                // Only a new cell, shape or rotation counts as a change, so an unchanged tile
                // raises no placed event.
                bool changedPiece = !pieces.TryGetValue(kv.Key, out RoadTilePiece previous)
                    || previous.Shape != piece.Shape
                    || previous.RotationSteps != piece.RotationSteps;
                if (changedPiece)
                {
                    pieces[kv.Key] = piece;
                    OnRoadTilePlaced?.Invoke(kv.Key, piece);
                    OnRoadTileStateChanged?.Invoke(kv.Key, RoadTileState.Complete);
                }

                // 설명: 전이구간 재생성이 태운 판정은 도로 칸이 같아도 돌아가야 한다.
                if (entry.ProcessionPassed && processionPassed.Add(kv.Key))
                {
                    // Raised only when the flag is newly set, so repeated applies do not re-raise
                    // it.
                    OnProcessionPassed?.Invoke(kv.Key);
                }
                else if (!entry.ProcessionPassed)
                {
                    // Clearing a flag raises no event.
                    processionPassed.Remove(kv.Key);
                }
            }
        }
    }
}
