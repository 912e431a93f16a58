/*
 * Puts a vertical light column on the stage's goal cell and shows it only while the stage is being
 * prepared or played. The map and stage manager come from serialized fields or from a one-time
 * scene search. OnEnable subscribes to the manager's state changes, and every change calls
 * Refresh, which chooses between Show at the layout's goal cell and Hide. The column is built on
 * the first Show, either from a prefab tinted with the beacon colour or from two cylinders (a wide
 * faint glow and a thin brighter core) that share one runtime material. OnDestroy releases the
 * column and that material.
 */
using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    [DisallowMultipleComponent]
    public class StageGoalBeacon : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("목표 칸을 읽을 지형 맵. 비우면 씬에서 찾는다.")]
        [SerializeField] private StageObstructionMap obstructionMap;
        [Tooltip("켜고 끌 시점을 알려 줄 쪽. 비우면 씬에서 찾는다. 없으면 늘 켜 둔다.")]
        [SerializeField] private StageManager stageManager;

        [Header("Beacon")]
        [Tooltip("빛기둥 프리팹. 비우면 반투명 기둥을 만들어 쓴다.\n프리팹의 원점이 바닥에 오고 +Y 로 뻗는 모양이어야 한다.")]
        [SerializeField] private GameObject beaconPrefab;
        [Tooltip("기둥 높이(유닛). 지형에서 가장 높은 산이 4 라 100 이면 어디서든 보인다.")]
        [SerializeField, Min(1f)] private float height = 100f;
        [Tooltip("빛줄기 굵기(지름, 유닛). 한 칸이 2유닛이다. 가늘수록 멀리서 선처럼 보인다.")]
        [SerializeField, Min(0.02f)] private float diameter = 0.35f;
        [Tooltip("바깥 번짐의 굵기 배수. 코어를 이 배수로 키운 흐릿한 기둥을 겹쳐 은은하게 만든다.")]
        [SerializeField, Min(1f)] private float glowWidth = 4f;
        [Tooltip("바닥에서 얼마나 띄울지(유닛). 지면에 살짝 묻으면 밑동이 잘려 보이지 않는다.")]
        [SerializeField] private float groundOffset = -0.5f;
        [Tooltip("빛 색. 가산 혼합이라 알파가 곧 밝기다 — 높이면 대놓고 빛나고 낮추면 은은하다.")]
        [SerializeField] private Color color = new Color(1f, 0.9f, 0.55f, 1f);
        [Tooltip("코어 밝기. 가늘고 또렷한 심지다.")]
        [SerializeField, Range(0f, 1f)] private float coreStrength = 0.35f;
        [Tooltip("번짐 밝기. 코어보다 훨씬 낮게 둬야 «조금 빛나는» 느낌이 난다.")]
        [SerializeField, Range(0f, 1f)] private float glowStrength = 0.07f;

        /// <summary>
        /// Every beacon object is created, tinted and disposed through this one helper.
        /// </summary>
        private readonly PlacementGhost ghostFactory = new PlacementGhost();
        private GameObject beacon;
        /// <summary>
        /// Tracks the manager that was actually subscribed to, so OnDisable unsubscribes from that
        /// same object.
        /// </summary>
        private StageManager boundStage;
        /// <summary>
        /// Set once a scene search has run, so a failed search is not repeated each frame; the same
        /// holds for stageResolved.
        /// </summary>
        private bool mapResolved;
        private bool stageResolved;
        private Material glowMaterial;

        public bool IsVisible => beacon != null && beacon.activeSelf;
        public Vector2Int GoalCell { get; private set; }

        private StageObstructionMap Map
        {
            get
            {
                if (obstructionMap != null)
                    return obstructionMap;
                if (mapResolved)
                    return null;
                mapResolved = true;
                return obstructionMap = FindAnyObjectByType<StageObstructionMap>();
            }
        }

        private StageManager Stage
        {
            get
            {
                if (stageManager != null)
                    return stageManager;
                if (stageResolved)
                    return null;
                stageResolved = true;
                return stageManager = FindAnyObjectByType<StageManager>();
            }
        }

        private void OnEnable()
        {
            // May be null here; Update keeps trying to bind on later frames.
            boundStage = Stage;
            if (boundStage != null)
                boundStage.OnStageStateChanged += HandleStageStateChanged;
            Refresh();
        }

        private void OnDisable()
        {
            if (boundStage != null)
                boundStage.OnStageStateChanged -= HandleStageStateChanged;
            boundStage = null;
            Hide();
        }

        private void Update()
        {
            // While SimulationTime.Advancing is false, neither the binding retry nor the rebuild
            // below runs.
            if (!SimulationTime.Advancing)
                return;
            // Because Stage searches the scene only once, this binding retry picks up only a
            // manager assigned to the field after OnEnable.
            if (boundStage == null)
            {
                var stage = Stage;
                if (stage != null)
                {
                    boundStage = stage;
                    boundStage.OnStageStateChanged += HandleStageStateChanged;
                }
            }
            // Until a beacon object exists, Refresh runs on every advancing frame. This catches a
            // map or goal that appears later. Once the beacon is built, only state changes refresh
            // it.
            if (beacon == null)
                Refresh();
        }

        private void HandleStageStateChanged(StageStateType state)
        {
            Refresh();
        }

        public void Refresh()
        {
            if (!ShouldShow())
            {
                Hide();
                return;
            }
            var map = Map;
            // A layout without a goal, marked as (-1,-1), hides the beacon instead of placing it
            // at a default cell.
            if (map == null || map.Layout == null || !map.Layout.HasGoal)
            {
                Hide();
                return;
            }
            Show(map.Layout.GoalCell);
        }

        /// <summary>
        /// Does not check ShouldShow, so the next Refresh may hide a beacon placed here by a
        /// caller.
        /// </summary>
        public void Show(Vector2Int cell)
        {
            var root = ResolveBeacon();
            if (root == null)
                return;
            GoalCell = cell;
            // Rotation is reset so the column always stands upright; groundOffset is passed to
            // CellToWorld as the base height.
            root.transform.SetPositionAndRotation(RoadGrid.CellToWorld(cell, groundOffset), Quaternion.identity);
            root.SetActive(true);
        }

        public void Hide()
        {
            if (beacon == null)
                return;
            beacon.SetActive(false);
        }

        private bool ShouldShow()
        {
            // With no stage manager the beacon stays on all the time; with one it shows only in
            // the Prepare and InProgress states.
            var stage = Stage;
            if (stage == null)
                return true;
            var state = stage.CurrentState;
            return state == StageStateType.Prepare || state == StageStateType.InProgress;
        }

        private GameObject ResolveBeacon()
        {
            if (beacon != null)
                return beacon;
            beacon = ghostFactory.Create(beaconPrefab, "StageGoalBeacon", CreateFallbackBeacon, transform);
            // A prefab beacon is tinted as a whole. The fallback layers tint themselves with their
            // own alpha, so they are not tinted again here.
            if (beaconPrefab != null)
                ghostFactory.Tint(beacon, color);
            return beacon;
        }

        private GameObject CreateFallbackBeacon()
        {
            var root = new GameObject("StageGoalBeaconFallback");
            // Glow is added first and is wider. With the defaults its diameter is 0.35 × 4 = 1.4
            // units at alpha 0.07, against the core's 0.35 units at alpha 0.35.
            AddLayer(root.transform, "Glow", diameter * glowWidth, glowStrength);
            AddLayer(root.transform, "Core", diameter, coreStrength);
            return root;
        }

        private void AddLayer(Transform parent, string name, float width, float strength)
        {
            // Centered at half the height with a Y scale of half the height, so a mesh two units
            // tall runs from the root up to height (0 to 100 with the defaults).
            var layer = ghostFactory.AddCylinder(parent, new Vector3(0f, height * 0.5f, 0f),
                new Vector3(width, height * 0.5f, width), GlowMaterial);
            layer.name = name;
            var tint = color;
            // Alpha is replaced by the layer strength; with SrcAlpha/One blending, alpha scales
            // the light that the layer adds.
            tint.a = strength;
            ghostFactory.Tint(layer, tint);
        }

        /// <summary>
        /// Created once and shared by both layers. It is set to transparent with SrcAlpha/One
        /// (additive) blending and no depth writes, so the overlapping glow and core both draw.
        /// </summary>
        private Material GlowMaterial
        {
            get
            {
                if (glowMaterial != null)
                    return glowMaterial;
                glowMaterial = RuntimeMaterialLibrary.Create("RuntimeMaterials/Goal");
                glowMaterial.name = "StageGoalBeacon (생성)";
                // DontSaveInEditor keeps the generated material out of saved scenes, so OnDestroy
                // destroys it explicitly.
                glowMaterial.hideFlags = HideFlags.DontSaveInEditor;
                glowMaterial.SetFloat("_Surface", 1f);
                glowMaterial.SetFloat("_Blend", 1f);
                glowMaterial.SetFloat("_ZWrite", 0f);
                glowMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                glowMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.One);
                glowMaterial.SetOverrideTag("RenderType", "Transparent");
                glowMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                glowMaterial.DisableKeyword("_SURFACE_TYPE_OPAQUE");
                glowMaterial.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                glowMaterial.SetFloat("_Cull", (int)UnityEngine.Rendering.CullMode.Back);
                return glowMaterial;
            }
        }

        private void OnDestroy()
        {
            // The material is not owned by the beacon hierarchy, so it is destroyed separately,
            // with DestroyImmediate outside play mode.
            ghostFactory.Dispose(beacon);
            beacon = null;
            if (glowMaterial == null)
                return;
            if (Application.isPlaying)
                Destroy(glowMaterial);
            else
                DestroyImmediate(glowMaterial);
            glowMaterial = null;
        }
    }
}
