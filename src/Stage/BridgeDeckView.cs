/*
 * Keeps one spawned deck object for each bridged grid cell, following a BridgeManager's bridged
 * set. On enable it subscribes to the manager's build, remove and reset events and spawns decks
 * for cells that are already bridged. From then on the events add, remove or clear entries in the
 * decks dictionary, which is the only record of what was spawned. On disable it unsubscribes from
 * the same instance it subscribed to and destroys every deck, so enabling it again rebuilds from
 * the manager's current state.
 */
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>놓인 다리 칸에 상판 한 장씩을 켜서 강 위에 길이 보이게 한다.</summary>
    public class BridgeDeckView : MonoBehaviour
    {
        [Tooltip("상태를 읽을 쪽. 비우면 씬에서 찾는다.")]
        [SerializeField] private BridgeManager bridgeManager;
        [Tooltip("한 칸짜리 평평한 상판 프리팹. 격자 1칸이 2유닛이므로 2x2 기준으로 만든다.")]
        [SerializeField] private GameObject deckPrefab;
        [Tooltip("상판을 놓을 높이. 강 시각화(0.04)보다 살짝 위에 둔다.")]
        [SerializeField] private float deckHeight = 0.05f;
        [Tooltip("만든 상판을 담을 부모. 비우면 이 오브젝트 밑에 둔다.")]
        [SerializeField] private Transform deckRoot;

        /// <summary>
        /// A value can be an object that was already destroyed, so ClearCell and ClearAll both
        /// check for null before destroying.
        /// </summary>
        private readonly Dictionary<Vector2Int, GameObject> decks = new Dictionary<Vector2Int, GameObject>();
        /// <summary>
        /// Holds the exact instance subscribed in OnEnable, so OnDisable unsubscribes from that one
        /// even though the Bridges getter can reassign bridgeManager.
        /// </summary>
        private BridgeManager boundBridges;
        /// <summary>
        /// Never reset, so the missing-prefab warning is logged at most once for the lifetime of
        /// this component.
        /// </summary>
        private bool warnedMissingPrefab;

        private BridgeManager Bridges
        {
            get
            {
                if (bridgeManager == null)
                {
                    // Caches the first BridgeManager found. The value stays null when the scene
                    // has none, so every caller checks it.
                    bridgeManager = FindAnyObjectByType<BridgeManager>();
                }
                return bridgeManager;
            }
        }

        private Transform DeckRoot
        {
            get { return deckRoot != null ? deckRoot : transform; }
        }

        private void OnEnable()
        {
            boundBridges = Bridges;
            // With no manager there are no subscriptions. OnDisable then skips unsubscribing but
            // still clears any decks.
            if (boundBridges == null)
            {
                Debug.LogWarning($"{nameof(BridgeDeckView)}: BridgeManager를 찾지 못해 상판을 만들 수 없다.", this);
                return;
            }
            boundBridges.OnBridgeBuilt += HandleBridgeBuilt;
            boundBridges.OnBridgeRemoved += HandleBridgeRemoved;
            boundBridges.OnTilesReset += HandleTilesReset;
            // Spawns decks for bridges built before this view was enabled. Spawn ignores cells
            // that already have a deck.
            foreach (Vector2Int cell in boundBridges.BridgedCells)
            {
                Spawn(cell);
            }
        }

        private void OnDisable()
        {
            if (boundBridges != null)
            {
                boundBridges.OnBridgeBuilt -= HandleBridgeBuilt;
                boundBridges.OnBridgeRemoved -= HandleBridgeRemoved;
                boundBridges.OnTilesReset -= HandleTilesReset;
                boundBridges = null;
            }
            ClearAll();
        }

        private void HandleBridgeBuilt(Vector2Int cell)
        {
            Spawn(cell);
        }

        private void HandleBridgeRemoved(Vector2Int cell)
        {
            ClearCell(cell);
        }

        private void HandleTilesReset()
        {
            ClearAll();
        }

        /// <summary>
        /// 구역 [startY, endYExclusive) 안에 있고 보호되지 않은 칸의 상판을 치운다.
        /// </summary>
        public void RemoveYRange(int startY, int endYExclusive, System.Collections.Generic.ISet<Vector2Int> protectedCells)
        {
            // Iterates a copy of the keys because ClearCell removes entries, and removing during
            // enumeration would throw.
            foreach (Vector2Int cell in new List<Vector2Int>(decks.Keys))
            {
                // The range is half-open. For example, startY 3 and endYExclusive 5 clear rows y=3
                // and y=4 but keep y=5. protectedCells must not be null.
                if (cell.y >= startY && cell.y < endYExclusive && !protectedCells.Contains(cell))
                {
                    ClearCell(cell);
                }
            }
        }

        private void ClearCell(Vector2Int cell)
        {
            if (!decks.TryGetValue(cell, out GameObject deck))
            {
                return;
            }
            // Removes the entry before the null check, so entries whose object is already gone are
            // dropped too.
            decks.Remove(cell);
            if (deck == null)
            {
                return;
            }
            // Hides the deck at once, because Destroy only takes effect at the end of the frame.
            deck.SetActive(false);
            // Outside play mode Unity does not allow Destroy, so edit-mode cleanup uses
            // DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(deck);
            }
            else
            {
                DestroyImmediate(deck);
            }
        }

        private void Spawn(Vector2Int cell)
        {
            // Keeps at most one deck per cell, so a repeated build event or the initial sync
            // cannot stack duplicates.
            if (decks.ContainsKey(cell))
            {
                return;
            }
            if (deckPrefab == null)
            {
                WarnMissingPrefabOnce();
                return;
            }
            // Places the deck at the cell's world position, raised to deckHeight.
            Vector3 position = RoadGrid.CellToWorld(cell, deckHeight);
            GameObject created = Instantiate(deckPrefab, position, Quaternion.identity, DeckRoot);
            created.name = $"BridgeDeck_{cell.x}_{cell.y}";
            decks[cell] = created;
        }

        private void ClearAll()
        {
            foreach (KeyValuePair<Vector2Int, GameObject> pair in decks)
            {
                if (pair.Value != null)
                {
                    Destroy(pair.Value);
                }
            }
            decks.Clear();
        }

        private void WarnMissingPrefabOnce()
        {
            if (warnedMissingPrefab)
            {
                return;
            }
            warnedMissingPrefab = true;
            Debug.LogWarning($"{nameof(BridgeDeckView)}: 상판 프리팹이 없어 다리가 보이지 않는다. 통행은 열리므로 기능은 동작한다.", this);
        }
    }
}
