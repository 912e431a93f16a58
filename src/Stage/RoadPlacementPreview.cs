/*
 * Shows up to three tinted ghost objects on the road grid: the main piece, an optional joint-fix
 * piece on a neighbouring cell, and an optional goal-turn piece. They are driven by a
 * RoadPlacementMode's mode-change and aim-change events. Each ghost kind has its own per-shape
 * pool, so a change of shape hides the old instance and reuses or builds another. OnDestroy hands
 * every pooled instance to the PlacementGhost factory. All three ghosts share one colour, picked
 * from the block reason: allowed, recoverable or blocked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    public class RoadPlacementPreview : MonoBehaviour
    {
        [Header("Ghost")]
        [SerializeField]
        [Tooltip("형상별 고스트 프리팹. 없는 형상은 납작한 상자로 그린다.")]
        private ShapeGhost[] ghosts = Array.Empty<ShapeGhost>();

        [Header("References")]
        [SerializeField] private RoadPlacementMode placementMode;

        [Tooltip("고스트를 띄울 높이(유닛). 깔린 타일(RoadTileView)보다 살짝 높여 겹쳐도 보이게 한다.")]
        [SerializeField] private float ghostHeight = 0.08f;

        [Header("Colors")]
        [Tooltip("놓을 수 있을 때.")]
        [SerializeField] private Color allowedColor = new Color(0.2f, 1f, 0.3f, 0.6f);
        [Tooltip("돌리거나 자리를 옮기면 풀리는 막힘일 때.")]
        [SerializeField] private Color recoverableColor = new Color(1f, 0.8f, 0.1f, 0.6f);
        [Tooltip("여기엔 아예 놓을 수 없을 때.")]
        [SerializeField] private Color blockedColor = new Color(1f, 0.15f, 0.15f, 0.6f);

        /// <summary>
        /// Each ghost kind has a separate pool. This lets the main, joint and goal ghosts of the
        /// same shape be visible at once as distinct objects.
        /// </summary>
        private readonly Dictionary<RoadTileShape, GameObject> spawned = new Dictionary<RoadTileShape, GameObject>();
        private readonly Dictionary<RoadTileShape, GameObject> jointSpawned = new Dictionary<RoadTileShape, GameObject>();
        private readonly Dictionary<RoadTileShape, GameObject> goalSpawned = new Dictionary<RoadTileShape, GameObject>();
        private readonly PlacementGhost ghostFactory = new PlacementGhost();

        /// <summary>
        /// Holds the instance currently shown for each kind, or null after hiding. Place and
        /// HideGhost return the value to store back here.
        /// </summary>
        private GameObject activeGhost;
        private GameObject activeJointGhost;
        private GameObject activeGoalGhost;

        /// <summary>
        /// False both when no ghost has been shown yet and when the last one was switched off.
        /// </summary>
        public bool IsVisible => activeGhost != null && activeGhost.activeSelf;
        public bool IsJointVisible => activeJointGhost != null && activeJointGhost.activeSelf;
        public bool IsGoalTurnVisible => activeGoalGhost != null && activeGoalGhost.activeSelf;

        private void OnEnable()
        {
            if (placementMode == null)
            {
                placementMode = GetComponentInParent<RoadPlacementMode>();
            }

            if (placementMode == null)
            {
                return;
            }

            // These subscriptions are removed in OnDisable. Without that pairing, each re-enable
            // would add another handler.
            placementMode.OnModeChanged += HandleModeChanged;
            placementMode.OnAimChanged += HandleAimChanged;

            // If the mode is already active when this component is enabled, the ghost is drawn at
            // once instead of waiting for the next aim event.
            if (placementMode.IsActive)
            {
                ShowCurrent();
            }
        }

        private void OnDisable()
        {
            if (placementMode != null)
            {
                placementMode.OnModeChanged -= HandleModeChanged;
                placementMode.OnAimChanged -= HandleAimChanged;
            }

            // Clears all ghosts so none stays in the scene while this component is disabled.
            Hide();
        }

        /// <summary>주 조각 고스트만 띄운다. 이음 땜·목표 마무리 고스트는 이 경로로는 숨김.</summary>
        public void Show(Vector2Int cell, RoadTilePiece piece, RoadPlacementBlockReason reason)
        {
            // Passing None as the joint fix hides the joint ghost, and the chained overload also
            // hides the goal ghost.
            Show(cell, piece, reason, RoadJointFix.None);
        }

        /// <summary>주 조각 + 이음 땜 고스트를 함께 띄운다. 목표 마무리 고스트는 숨김.</summary>
        public void Show(Vector2Int cell, RoadTilePiece piece, RoadPlacementBlockReason reason, RoadJointFix joint)
        {
            Show(cell, piece, reason, joint, RoadJointFix.None);
        }

        /// <summary>주 조각 + 이음 땜 + 목표 마무리 고스트를 함께 띄운다.</summary>
        public void Show(Vector2Int cell, RoadTilePiece piece, RoadPlacementBlockReason reason, RoadJointFix joint, RoadJointFix goalTurn)
        {
            // One colour is computed once and used for all three ghosts, so the joint and goal
            // ghosts show the main piece's verdict.
            var color = ColorFor(reason);

            activeGhost = Place(spawned, activeGhost, "RoadGhost", cell, piece, color);
            // When a fix is not required, HideGhost returns null. The reference is dropped, and a
            // later Place starts with no current instance.
            activeJointGhost = joint.IsRequired
                ? Place(jointSpawned, activeJointGhost, "RoadJointGhost", joint.Cell, joint.Piece, color)
                : HideGhost(activeJointGhost);
            activeGoalGhost = goalTurn.IsRequired
                ? Place(goalSpawned, activeGoalGhost, "RoadGoalTurnGhost", goalTurn.Cell, goalTurn.Piece, color)
                : HideGhost(activeGoalGhost);
        }

        /// <summary>셋 다 끈다.</summary>
        public void Hide()
        {
            activeGhost = HideGhost(activeGhost);
            activeJointGhost = HideGhost(activeJointGhost);
            activeGoalGhost = HideGhost(activeGoalGhost);
        }

        /// <summary>한 고스트를 칸·모양에 올리고 틴트한다. 형상이 바뀌면 풀에서 다른 모양 인스턴스로 바꾼다.</summary>
        private GameObject Place(
            Dictionary<RoadTileShape, GameObject> pool,
            GameObject current,
            string name,
            Vector2Int cell,
            RoadTilePiece piece,
            Color color)
        {
            // If no ghost can be resolved, the previous one is returned untouched: it is not moved
            // and not retinted.
            var ghost = ResolveGhost(pool, name, piece.Shape);
            if (ghost == null)
            {
                return current;
            }

            // The old instance is hidden only when the shape changed. With the same shape, the
            // pooled instance is simply moved.
            if (current != null && current != ghost)
            {
                current.SetActive(false);
            }

            // 조각의 방향은 항상 Euler(0, yaw, 0) 으로 돌린다.
            ghost.transform.SetPositionAndRotation(
                RoadGrid.CellToWorld(cell, ghostHeight),
                Quaternion.Euler(0f, piece.YawDegrees, 0f));

            ghost.SetActive(true);
            Tint(ghost, color);
            return ghost;
        }

        /// <summary>ghost 가 있으면 끄고, 언제나 널을 돌린다. `x = HideGhost(x)` 로 쓴다.</summary>
        private static GameObject HideGhost(GameObject ghost)
        {
            if (ghost != null)
            {
                ghost.SetActive(false);
            }

            return null;
        }

        private void ShowCurrent()
        {
            // Reads the full current state from the mode, including the joint and goal fixes that
            // aim events do not carry.
            Show(placementMode.CurrentCell, placementMode.CurrentPiece, placementMode.CurrentBlockReason,
                 placementMode.CurrentJoint, placementMode.CurrentGoalTurn);
        }

        /// <summary>판단 결과를 색으로 바꾼다. 풀 수 있는 막힘은 따로 표시한다.</summary>
        public Color ColorFor(RoadPlacementBlockReason reason)
        {
            if (reason == RoadPlacementBlockReason.None)
            {
                return allowedColor;
            }

            // Any reason other than None that IsRecoverable rejects gets blockedColor.
            return RoadPlacementBlockMessages.IsRecoverable(reason) ? recoverableColor : blockedColor;
        }

        private void HandleModeChanged(bool active)
        {
            if (active)
            {
                ShowCurrent();
                return;
            }

            Hide();
        }

        /// <summary>
        /// The event only supplies the cell, the piece and the reason, so the joint and goal fixes
        /// are read from the mode. They fall back to None when the mode is null.
        /// </summary>
        private void HandleAimChanged(Vector2Int cell, RoadTilePiece piece, RoadPlacementBlockReason reason)
        {
            // 이음 땜·목표 마무리가 있으면 함께 보여 준다.
            var joint = placementMode != null ? placementMode.CurrentJoint : RoadJointFix.None;
            var goalTurn = placementMode != null ? placementMode.CurrentGoalTurn : RoadJointFix.None;
            Show(cell, piece, reason, joint, goalTurn);
        }

        private GameObject ResolveGhost(Dictionary<RoadTileShape, GameObject> pool, string name, RoadTileShape shape)
        {
            // A cached object that Unity has destroyed compares equal to null, so this check
            // rebuilds it instead of returning a dead reference.
            if (pool.TryGetValue(shape, out var cached) && cached != null)
            {
                return cached;
            }

            GameObject source = null;
            foreach (var entry in ghosts)
            {
                if (entry != null && entry.Shape == shape && entry.Prefab != null)
                {
                    source = entry.Prefab;
                }
            }

            // The instance is named from the kind and the shape, for example "RoadGhost_Curve".
            // The fallback builder is only passed as a delegate here.
            var ghost = ghostFactory.Create(
                source,
                $"{name}_{shape}",
                () => CreateFallbackGhost(shape),
                null);

            // The result overwrites any stale entry for this shape.
            pool[shape] = ghost;
            return ghost;
        }

        private GameObject CreateFallbackGhost(RoadTileShape shape)
        {
            var root = ghostFactory.CreateSlabRoot($"RoadGhostFallback_{shape}");

            // 형상에 따라 가장자리 표식 두 개로 그린다.
            var size = PlacementGhost.MarkSize;
            var offset = PlacementGhost.EdgeOffset;

            // A curve marks two adjacent edges, +z and +x. Every other shape marks the opposite
            // edges +z and −z. Place then rotates the root by the piece's yaw.
            if (shape == RoadTileShape.Curve)
            {
                ghostFactory.AddSlab(root.transform, new Vector3(0f, 0f, offset), size);
                ghostFactory.AddSlab(root.transform, new Vector3(offset, 0f, 0f), size);
            }
            else
            {
                ghostFactory.AddSlab(root.transform, new Vector3(0f, 0f, offset), size);
                ghostFactory.AddSlab(root.transform, new Vector3(0f, 0f, -offset), size);
            }

            return root;
        }

        private void Tint(GameObject ghost, Color color)
        {
            ghostFactory.Tint(ghost, color);
        }

        private void OnDestroy()
        {
            // Instances from all three pools are gathered so the factory disposes them in one
            // call. After that, the dictionaries and active references are cleared so nothing
            // points at disposed objects.
            var all = new List<GameObject>(spawned.Values);
            all.AddRange(jointSpawned.Values);
            all.AddRange(goalSpawned.Values);

            ghostFactory.Dispose(all);

            spawned.Clear();
            jointSpawned.Clear();
            goalSpawned.Clear();
            activeGhost = null;
            activeJointGhost = null;
            activeGoalGhost = null;
        }

        /// <summary>
        /// Serializable so the inspector can edit the ghosts array as pairs of shape and prefab.
        /// </summary>
        [Serializable]
        private class ShapeGhost
        {
            [Tooltip("이 프리팹이 대신할 형상.")]
            public RoadTileShape Shape;

            [Tooltip("반투명 고스트 프리팹. 비우면 납작한 상자로 대신 그린다.")]
            public GameObject Prefab;
        }
    }
}
