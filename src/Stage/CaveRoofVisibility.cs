/*
 * Hides a cave's roof renderers during a game camera's render whenever the local player stands on
 * an interior cell and that camera is more than a short distance from the player's head. It hooks
 * the render pipeline's begin and end camera events. BeginView saves each renderer's
 * forceRenderingOff flag per camera and forces the flag on, and EndView restores it. The snapshot
 * taken by the first camera to hide the roof is kept apart and restored when the last camera
 * finishes or when the component is disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Stage
{
    /// <summary>플레이어가 동굴 안에 있을 때 위쪽 지붕 렌더러를 카메라 렌더링 동안만 끈다.
    /// 카메라마다 감추기 전 상태를 따로 저장하고, 렌더링이 끝나면 복원한다.</summary>
    [DisallowMultipleComponent]
    public sealed class CaveRoofVisibility : MonoBehaviour
    {
        [SerializeField] private Vector2Int[] interiorCells;
        [SerializeField] private Renderer[] upperSurfaces;

        private Transform viewer;

        /// <summary>
        /// Holds a set copy of interiorCells for lookups, rebuilt on enable and by Configure.
        /// </summary>
        private readonly HashSet<Vector2Int> interior = new();
        private readonly Dictionary<Camera, bool[]> saved = new();
        /// <summary>
        /// Holds the flags as they were before any camera hid the roof; it is non-null only while
        /// at least one camera holds saved state.
        /// </summary>
        private bool[] originalBeforeViews;

        /// <summary>Roof renderers that are hidden while the player is inside the cave.</summary>
        public IReadOnlyList<Renderer> UpperSurfaces => upperSurfaces;

        private void OnEnable()
        {
            RebuildCells();
            RenderPipelineManager.beginCameraRendering += BeginCamera;
            RenderPipelineManager.endCameraRendering += EndCamera;
        }

        private void OnDisable()
        {
            RenderPipelineManager.beginCameraRendering -= BeginCamera;
            RenderPipelineManager.endCameraRendering -= EndCamera;
            if (originalBeforeViews != null)
            {
                Restore(originalBeforeViews);
            }
            saved.Clear();
            originalBeforeViews = null;
        }

        public void Configure(Vector2Int[] cells, Renderer[] surfaces)
        {
            interiorCells = cells;
            upperSurfaces = surfaces;
            RebuildCells();
        }

        private void RebuildCells()
        {
            interior.Clear();
            if (interiorCells == null)
            {
                return;
            }

            foreach (var cell in interiorCells)
            {
                interior.Add(cell);
            }
        }

        public bool Contains(Vector3 position)
        {
            // Positions at height 5 or above are never counted as inside, whatever cell they fall
            // in.
            return position.y < 5 && interior.Contains(RoadGrid.WorldToCell(position));
        }

        /// <summary>Roofs are cut away when the player is inside and the camera is more than 3 units from the player's head.</summary>
        public bool ShouldCutAway(Vector3 cameraPosition, Vector3 playerPosition)
        {
            // The distance is measured from a point 1.5 units above the player position.
            return Contains(playerPosition) &&
                   (cameraPosition - (playerPosition + Vector3.up * 1.5f)).sqrMagnitude > 9;
        }

        private void BeginCamera(ScriptableRenderContext context, Camera camera)
        {
            if (camera.cameraType != CameraType.Game)
            {
                return;
            }
            // The player transform is cached and looked up again only when it is missing or
            // inactive.
            if (viewer == null || !viewer.gameObject.activeInHierarchy)
            {
                viewer = CallaDex.Player.LocalPlayer.Find();
            }
            if (viewer != null)
            {
                BeginView(camera, viewer.position);
            }
        }

        public void BeginView(Camera camera, Vector3 playerPosition)
        {
            // A camera that already holds saved state is skipped, so a second begin without an end
            // does not overwrite the flags it must restore.
            if (camera == null || saved.ContainsKey(camera) || upperSurfaces == null || !ShouldCutAway(camera.transform.position, playerPosition))
            {
                return;
            }

            var state = new bool[upperSurfaces.Length];
            for (var i = 0; i < state.Length; i++)
            {
                if (upperSurfaces[i] == null) continue;
                // Null entries keep false in state, and Restore skips them as well.
                state[i] = upperSurfaces[i].forceRenderingOff;
                upperSurfaces[i].forceRenderingOff = true;
            }

            // A second camera that begins while the first still hides the roof records true for
            // every renderer, so its own Restore leaves the roof hidden. Only the first camera's
            // snapshot brings back the real flags.
            if (saved.Count == 0)
            {
                originalBeforeViews = state;
            }
            saved.Add(camera, state);
        }

        private void EndCamera(ScriptableRenderContext context, Camera camera)
        {
            EndView(camera);
        }

        public void EndView(Camera camera)
        {
            if (camera == null || !saved.Remove(camera, out var state))
            {
                return;
            }

            Restore(state);
            // When the last camera ends, the snapshot from before any view is applied again over
            // whatever the individual restores left behind.
            if (saved.Count == 0)
            {
                Restore(originalBeforeViews);
                originalBeforeViews = null;
            }
        }

        private void Restore(bool[] state)
        {
            for (var i = 0; i < state.Length; i++)
            {
                if (upperSurfaces[i] != null) upperSurfaces[i].forceRenderingOff = state[i];
            }
        }
    }
}
