/*
 * Shows a tinted ghost on the cell the installer is aiming at, but only while the installer
 * reports no block for that cell. LateUpdate polls the installer on each advancing frame and calls
 * Show or Hide. The ghost object is built lazily on the first Show, reused after that, and
 * disposed when the component is destroyed. BridgePlacementBlockMessages turns a block reason into
 * the line of text shown to the player.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>다리를 놓을 자리에 반투명 고스트를 띄운다 — 지금 놓을 수 있으면 보이고, 아니면 숨긴다.</summary>
    [DisallowMultipleComponent]
    public class BridgePlacementPreview : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("겨눈 칸과 막힌 사유를 알려 줄 쪽. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private BridgeInstaller installer;

        [Header("Ghost")]
        [Tooltip("고스트를 띄울 높이(유닛). 도전·무한 지형은 수면(EndlessTerrainView.WaterSurfaceHeight=0.045)이 땅 위에 있어 그보다 높아야 보인다. 캠페인 강(수면 -0.5)에서는 땅 높이에 뜬다.")]
        [SerializeField] private float ghostHeight = 0.08f;
        [Tooltip("반투명 고스트 프리팹. 비우면 납작한 상자로 대신 그린다.")]
        [SerializeField] private GameObject ghostPrefab;
        [Tooltip("고스트 색. 지금 놓을 수 있을 때만 뜨므로 색은 이 하나다.")]
        [SerializeField] private Color allowedColor = new Color(0.2f, 1f, 0.3f, 0.6f);

        private GameObject ghost;
        private readonly PlacementGhost ghostFactory = new PlacementGhost();

        /// <summary>고스트가 지금 떠 있는지.</summary>
        public bool IsVisible => ghost != null && ghost.activeSelf;

        /// <summary>마지막으로 고스트를 띄운 칸.</summary>
        public Vector2Int CurrentCell { get; private set; }

        /// <summary>
        /// Lazy cached lookup: a null serialized reference is filled from the same GameObject on
        /// first use, and the getter keeps returning null if no installer is found there.
        /// </summary>
        private BridgeInstaller Installer => installer != null ? installer : installer = GetComponent<BridgeInstaller>();

        private void OnDisable()
        {
            Hide();
        }

        private void LateUpdate()
        {
            // While simulation time is paused, the ghost keeps whatever visibility and position it
            // had on the last advancing frame instead of being re-evaluated.
            if (!SimulationTime.Advancing)
            {
                return;
            }
            var host = Installer;
            if (host == null)
            {
                Hide();
                return;
            }
            var cell = host.CurrentCell;
            // Visibility follows the installer's own Evaluate verdict for the aimed cell, so any
            // reason other than None hides the ghost.
            if (host.Evaluate(cell) != BridgePlacementBlockReason.None)
            {
                Hide();
                return;
            }
            Show(cell);
        }

        /// <summary>고스트를 cell 에 맞춤 — 다리는 회전하지 않는다.</summary>
        public void Show(Vector2Int cell)
        {
            // If the factory yields no object, Show returns early and CurrentCell keeps its
            // previous value.
            var view = ResolveGhost();
            if (view == null)
            {
                return;
            }
            CurrentCell = cell;
            view.transform.SetPositionAndRotation(RoadGrid.CellToWorld(cell, ghostHeight), Quaternion.identity);
            view.SetActive(true);
            // The tint is reapplied on every Show, including each frame the ghost simply stays up.
            ghostFactory.Tint(view, allowedColor);
        }

        public void Hide()
        {
            if (ghost == null)
            {
                return;
            }
            ghost.SetActive(false);
        }

        private GameObject ResolveGhost()
        {
            // The factory receives the prefab plus a fallback builder, and whichever object it
            // returns is cached in ghost and reused by later calls.
            return ghost != null
                ? ghost
                : ghost = ghostFactory.Create(ghostPrefab, "BridgeGhost", CreateFallbackGhost);
        }

        private GameObject CreateFallbackGhost()
        {
            return ghostFactory.CreateSlabRoot("BridgeGhostFallback");
        }

        private void OnDestroy()
        {
            ghostFactory.Dispose(ghost);
            ghost = null;
        }
    }

    /// <summary>다리를 놓지 못할 때 화면에 보여 줄 한마디.</summary>
    public static class BridgePlacementBlockMessages
    {
        public static string Describe(BridgePlacementBlockReason reason)
        {
            switch (reason)
            {
                // None maps to an empty string so callers can display the result unconditionally,
                // and any reason not listed gets the same generic text as MissingSetup.
                case BridgePlacementBlockReason.None: return string.Empty;
                case BridgePlacementBlockReason.NotRiverCell: return "여기엔 다리를 놓을 수 없습니다";
                case BridgePlacementBlockReason.AlreadyBridged: return "이미 다리가 있습니다";
                case BridgePlacementBlockReason.NotEnoughWood: return "나무 2개가 필요합니다";
                case BridgePlacementBlockReason.MissingSetup: return "다리를 놓을 수 없습니다";
                default: return "다리를 놓을 수 없습니다";
            }
        }
    }
}
