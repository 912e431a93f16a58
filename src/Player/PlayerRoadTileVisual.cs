/*
 * Shows the road tiles held in the hand: the held visual is switched on when the count is above
 * zero, and clone tiles are stacked above it for each tile beyond the first. It subscribes to the
 * count event of the carry component it binds in OnEnable. Refresh can swap in the shared tile
 * mesh and records the mesh's base transform. LateUpdate switches between the first-person and
 * normal layouts, computed from that base. OnDisable hides everything, destroys the clones and
 * puts the base transform back.
 */
using CallaDex.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 손에 든 도로 타일을 표시한다.
    /// 들고 있는 수(<see cref="PlayerRoadTileCarry.Count"/>)만큼 같은 메시를 쌓아 보여 준다.
    /// </summary>
    [DefaultExecutionOrder(120)]
    public class PlayerRoadTileVisual : MonoBehaviour
    {
        [Tooltip("비우면 부모에서 찾는다.")]
        [SerializeField] private PlayerRoadTileCarry carry;

        [Tooltip("손에 도로 타일을 들었을 때 켤 표시물. 보통 HoldSocket 아래 자식이다.")]
        [SerializeField] private GameObject heldVisual;

        [Tooltip("씬별 손 표시물에도 공통 판석 메시를 적용한다.")]
        [SerializeField] private Mesh tileMesh;
        [SerializeField] private Material tileMaterial;

        /// <summary>
        /// Holds the exact instance that was subscribed, so OnDisable unsubscribes from that same
        /// one even if the carry field changes.
        /// </summary>
        private PlayerRoadTileCarry bound;
        private FirstPersonHands firstPersonHands;
        private MeshFilter layoutMesh;
        /// <summary>
        /// Captured by Refresh. ApplyLayout always works from these values rather than the current
        /// transform, so switching layouts repeatedly does not compound the scaling.
        /// </summary>
        private Vector3 basePosition;
        private Vector3 baseScale;
        private bool firstPersonLayout;
        [SerializeField, Range(0.3f, 1f)] private float firstPersonStackScale = 0.65f;
        private readonly List<GameObject> extraTiles = new List<GameObject>();

        public event Action<bool> OnVisualChanged;

        private void OnEnable()
        {
            firstPersonHands = GetComponentInParent<FirstPersonHands>();
            bound = carry != null ? carry : GetComponentInParent<PlayerRoadTileCarry>();
            if (bound == null)
            {
                Debug.LogWarning("PlayerRoadTileVisual: PlayerRoadTileCarry를 찾지 못해 표시할 수 없다.", this);
                return;
            }

            bound.OnRoadTileCountChanged += HandleCountChanged;
            // The event only fires on changes, so the current count is pulled in once when
            // binding.
            Refresh();
        }

        private void OnDisable()
        {
            if (bound != null)
            {
                bound.OnRoadTileCountChanged -= HandleCountChanged;
                bound = null;
            }

            // Apply(0) hides the held visual, deactivates the clones and reports false through
            // OnVisualChanged.
            Apply(0);

            foreach (GameObject extra in extraTiles)
            {
                if (extra == null) continue;

                // Destroy is deferred and is used only in play mode. Edit mode needs
                // DestroyImmediate.
                if (Application.isPlaying)
                    Destroy(extra);
                else
                    DestroyImmediate(extra);
            }

            extraTiles.Clear();
            RestoreLayout();
        }

        private void HandleCountChanged(int count)
        {
            Apply(count);
        }

        // 상태: 갱신
        // 배치를 원래대로 되돌린 뒤 메시·배치·표시를 다시 맞춘다.
        public void Refresh()
        {
            // Restoring first means the base values captured below are the untouched ones, not the
            // scaled first-person ones.
            RestoreLayout();
            // Runs before the base scale is recorded, because swapping the mesh changes
            // localScale.
            ApplyTileArt();
            layoutMesh = heldVisual != null
                ? heldVisual.GetComponentInChildren<MeshFilter>(true)
                : null;
            if (layoutMesh != null)
            {
                basePosition = layoutMesh.transform.localPosition;
                baseScale = layoutMesh.transform.localScale;
                ApplyLayout(firstPersonHands != null && firstPersonHands.IsVisible);
            }

            // Refresh is public and can run while the component is disabled, when nothing is
            // bound, so the carry is looked up again.
            PlayerRoadTileCarry source = bound != null
                ? bound
                : carry != null ? carry : GetComponentInParent<PlayerRoadTileCarry>();
            Apply(source != null ? source.Count : 0);
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            bool firstPerson = firstPersonHands != null && firstPersonHands.IsVisible;
            // The layout is reapplied only when the first-person visibility flips.
            if (firstPerson != firstPersonLayout) ApplyLayout(firstPerson);
        }

        private void ApplyLayout(bool firstPerson)
        {
            if (layoutMesh == null || layoutMesh.sharedMesh == null) return;
            float scale = firstPerson ? firstPersonStackScale : 1f;
            Transform transform = layoutMesh.transform;
            transform.localScale = baseScale * scale;
            // Lifts the mesh so its bottom sits 0.10 (first person) or 0.02 above the base point.
            // For example, bounds.min.y of -0.05 at scale 1 gives a lift of 0.15 in first person,
            // and then the whole position is multiplied by 0.65.
            float lift = (firstPerson ? 0.10f : 0.02f) - layoutMesh.sharedMesh.bounds.min.y * baseScale.y;
            transform.localPosition = (basePosition + transform.localRotation * (Vector3.up * lift)) * scale;
            firstPersonLayout = firstPerson;
        }

        private void RestoreLayout()
        {
            if (layoutMesh != null)
            {
                layoutMesh.transform.localPosition = basePosition;
                layoutMesh.transform.localScale = baseScale;
            }
            layoutMesh = null;
            firstPersonLayout = false;
        }

        private void ApplyTileArt()
        {
            // 손 표시물을 공통 판석 메시·재질로 바꾸되 원래 크기는 유지한다.
            if (heldVisual == null || tileMesh == null || tileMaterial == null) return;
            MeshFilter filter = heldVisual.GetComponentInChildren<MeshFilter>(true);
            // Returns once the mesh is already swapped, so repeated Refresh calls do not rescale
            // it again.
            if (filter == null || filter.sharedMesh == tileMesh) return;
            MeshRenderer renderer = filter.GetComponent<MeshRenderer>();
            if (renderer == null) return;
            Vector3 sourceSize = filter.sharedMesh != null ? filter.sharedMesh.bounds.size : Vector3.one;
            Vector3 targetSize = tileMesh.bounds.size;
            filter.transform.localScale = Vector3.Scale(filter.transform.localScale,
                new Vector3(sourceSize.x / targetSize.x, sourceSize.y / targetSize.y, sourceSize.z / targetSize.z));
            filter.sharedMesh = tileMesh;
            renderer.sharedMaterial = tileMaterial;
        }

        private void Apply(int count)
        {
            bool attached = count > 0;

            // 두 장 이상이면 같은 메시를 엇갈린 오프셋으로 쌓아 들고 있는 수를 눈으로 읽게 한다.
            if (count > 1 && heldVisual != null)
            {
                MeshFilter sourceFilter = heldVisual.GetComponentInChildren<MeshFilter>(true);
                MeshRenderer sourceRenderer = sourceFilter != null
                    ? sourceFilter.GetComponent<MeshRenderer>()
                    : null;
                if (sourceFilter != null && sourceFilter.sharedMesh != null && sourceRenderer != null)
                {
                    // Clones are made only when needed and are kept until OnDisable. A count of 3
                    // creates HeldRoadTile_2 and HeldRoadTile_3.
                    while (extraTiles.Count < count - 1)
                    {
                        GameObject copy = new GameObject(
                            "HeldRoadTile_" + (extraTiles.Count + 2),
                            typeof(MeshFilter), typeof(MeshRenderer));
                        // DontSave keeps the runtime clones out of saved scenes.
                        copy.hideFlags = HideFlags.DontSave;
                        copy.layer = sourceFilter.gameObject.layer;
                        // Parented to the source mesh, so the clones follow its layout scale and
                        // lift and their offsets are in mesh units.
                        copy.transform.SetParent(sourceFilter.transform, false);
                        extraTiles.Add(copy);
                    }

                    Bounds bounds = sourceFilter.sharedMesh.bounds;
                    for (int i = 0; i < extraTiles.Count; i++)
                    {
                        GameObject copy = extraTiles[i];
                        int stack = i + 1;
                        copy.GetComponent<MeshFilter>().sharedMesh = sourceFilter.sharedMesh;
                        MeshRenderer copyRenderer = copy.GetComponent<MeshRenderer>();
                        copyRenderer.sharedMaterials = sourceRenderer.sharedMaterials;
                        copyRenderer.shadowCastingMode = sourceRenderer.shadowCastingMode;
                        copyRenderer.receiveShadows = sourceRenderer.receiveShadows;
                        // Stack 1 sits at +6.5% of the width, 1.12 heights up and turned 6°. Stack
                        // 2 sits at -6.5%, 2.24 heights up and turned -4°.
                        copy.transform.localPosition = new Vector3(
                            (stack % 2 == 1 ? 1f : -1f) * bounds.size.x * 0.065f,
                            stack * bounds.size.y * 1.12f,
                            0f);
                        copy.transform.localRotation = Quaternion.Euler(0f, stack % 2 == 1 ? 6f : -4f, 0f);
                    }
                }
            }
            for (int i = 0; i < extraTiles.Count; i++)
            {
                // Surplus clones are hidden, not destroyed. With a count of 2, only the first
                // clone stays active.
                if (extraTiles[i] != null) extraTiles[i].SetActive(i < count - 1);
            }

            if (heldVisual != null && heldVisual.activeSelf != attached)
                heldVisual.SetActive(attached);

            // Raised on every Apply, even when the attached state is unchanged.
            OnVisualChanged?.Invoke(attached);
        }
    }
}
