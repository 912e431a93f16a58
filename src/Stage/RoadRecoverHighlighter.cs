/*
 * Draws a colored square outline over the road cell the player is aiming at, but only while that
 * cell's tile could be recovered right now. Each LateUpdate, unless simulation time is stopped,
 * Refresh reads the aimed cell and placing mode from the input binder and asks the recoverer for a
 * verdict. It then moves a single, lazily built outline object to that cell or deactivates it. The
 * outline sits at the tile view's surface height plus a small lift, and the tile view is looked up
 * once per scene.
 */
#nullable disable
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    public class RoadRecoverHighlighter : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("겨눈 칸과 설치 모드 여부를 알려 줄 쪽. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private RoadInputBinder inputBinder;
        [Tooltip("걷을 수 있는지 판정할 쪽. 비우면 입력 연결기의 것을 쓴다.")]
        [SerializeField] private RoadRecoverer recoverer;
        [Tooltip("깔린 도로를 그리는 쪽. 테두리를 타일 표면 높이에 맞춘다. 비우면 씬에서 찾는다.")]
        [SerializeField] private RoadTileView tileView;

        [Header("Outline")]
        [Tooltip("테두리 색.")]
        [SerializeField] private Color lineColor = new Color(0.15f, 1f, 0.35f, 1f);
        [Tooltip("테두리 선의 두께(유닛).")]
        [SerializeField, Min(0.01f)] private float lineWidth = 0.12f;
        [Tooltip("타일 표면에서 테두리를 띄울 높이(유닛). 지형과 겹쳐 깜빡이지 않을 만큼만 띄운다.")]
        [SerializeField, Min(0f)] private float lineHeight = 0.06f;

        private readonly PlacementGhost ghostFactory = new PlacementGhost();
        private GameObject outline;
        private bool tileViewResolved;

        /// <summary>
        /// True only after Show has built the outline and while it is active, so it is false before
        /// the first Show.
        /// </summary>
        public bool IsVisible => outline != null && outline.activeSelf;

        /// <summary>
        /// Caches the serialized or sibling binder; when none is found, the lookup repeats on each
        /// access.
        /// </summary>
        private RoadInputBinder Binder => inputBinder != null ? inputBinder : inputBinder = GetComponent<RoadInputBinder>();
        /// <summary>
        /// Falls back to the binder's recoverer and caches it, so both stay null until a binder
        /// exists.
        /// </summary>
        private RoadRecoverer Recoverer => recoverer != null ? recoverer : recoverer = Binder != null ? Binder.Recoverer : null;

        private void Awake()
        {
            SceneManager.sceneLoaded += HandleSceneLoaded;
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Lets SurfaceHeight search the new scene once tileView reads as null.
            tileViewResolved = false;
        }

        private void LateUpdate()
        {
            // 시간이 멈추면 갱신도 멈춘다.
            if (!CallaDex.Core.SimulationTime.Advancing)
            {
                return;
            }
            Refresh();
        }

        private void OnDisable()
        {
            // Keeps the outline from staying visible while this component is off.
            Hide();
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
            ghostFactory.Dispose(outline);
            outline = null;
        }

        public void Refresh()
        {
            var binder = Binder;
            var rec = Recoverer;
            // In placing mode the outline is hidden, even over a recoverable cell.
            if (binder == null || rec == null || binder.IsPlacing)
            {
                Hide();
                return;
            }

            var cell = binder.AimedCell;
            if (!rec.CanRecover(cell))
            {
                Hide();
                return;
            }
            Show(cell);
        }

        public void Show(Vector2Int cell)
        {
            if (outline == null)
            {
                outline = ghostFactory.Create(null, "RoadRecoverOutline", CreateOutline);
                // The tint is applied only when the outline is created, so later changes to
                // lineColor do not reach an existing outline.
                ghostFactory.Tint(outline, lineColor);
            }
            outline.transform.SetPositionAndRotation(
                RoadGrid.CellToWorld(cell, SurfaceHeight + lineHeight), Quaternion.identity);
            outline.SetActive(true);
        }

        public void Hide()
        {
            if (outline != null)
            {
                outline.SetActive(false);
            }
        }

        // 타일 표면 높이. 테두리가 지형에 묻히거나 떠 보이지 않게 그 위에 띄운다.
        private float SurfaceHeight
        {
            get
            {
                // tileViewResolved limits the scene search to one attempt per scene; without it, a
                // scene with no RoadTileView would be searched on every frame.
                if (tileView == null && !tileViewResolved)
                {
                    tileViewResolved = true;
                    tileView = FindAnyObjectByType<RoadTileView>();
                }
                return tileView != null ? tileView.TileHeight : 0f;
            }
        }

        private GameObject CreateOutline()
        {
            var root = new GameObject("RoadRecoverOutline");
            // Bars sit 1 unit from the center on each side and are 2 + lineWidth long, so their
            // ends reach the outer faces of the crossing bars. For example, lineWidth 0.12 gives a
            // span of 2.12, which covers -1.06 to 1.06 and matches the side bar's outer face at
            // 1.06. Bar height is half the width.
            float half = 1f;
            float span = 2f + lineWidth;
            ghostFactory.AddSlab(root.transform, new Vector3(0f, 0f, half), new Vector3(span, lineWidth * 0.5f, lineWidth));
            ghostFactory.AddSlab(root.transform, new Vector3(0f, 0f, -half), new Vector3(span, lineWidth * 0.5f, lineWidth));
            ghostFactory.AddSlab(root.transform, new Vector3(half, 0f, 0f), new Vector3(lineWidth, lineWidth * 0.5f, span));
            ghostFactory.AddSlab(root.transform, new Vector3(-half, 0f, 0f), new Vector3(lineWidth, lineWidth * 0.5f, span));
            return root;
        }
    }
}
