/*
 * Drives aiming and placing a road tile. Update enters the mode when the installer holds a tile
 * and has a road grid, leaves it when either is lost, and refreshes the aim every active frame.
 * RefreshAim takes the cell from RoadAim, builds a piece from the shape and rotation, lets the
 * installer auto-fit rotation and joint if enabled, then evaluates the block reason and goal turn.
 * OnAimChanged is raised only when one of those results differs. TryPlace re-aims, installs
 * through the installer, and either exits or re-aims depending on whether a tile is still in hand.
 */
using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    public class RoadPlacementMode : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private RoadInstaller installer;

        [Tooltip("겨누는 기준. 보통 플레이어 카메라다. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform aimSource;

        [Header("Placement")]
        [Tooltip("놓으려는 기본 형상. 설치 후에도 유지된다.")]
        [SerializeField] private RoadTileShape shape;

        [Tooltip("겨눈 칸에서 이웃과 이어지는 회전을 자동으로 찾아 준다. 수동 회전 입력이 붙기 전까지의 기본값이다.")]
        [SerializeField] private bool autoFitRotation = true;

        /// <summary>
        /// Accumulates Rotate steps without wrapping and is passed as-is to RoadTilePiece.
        /// Auto-fitted results are not written back here.
        /// </summary>
        private int rotationSteps;

        public bool IsActive { get; private set; }
        public Vector2Int CurrentCell { get; private set; }
        public RoadTilePiece CurrentPiece { get; private set; }
        public RoadJointFix CurrentJoint { get; private set; }
        public RoadJointFix CurrentGoalTurn { get; private set; }
        public RoadPlacementBlockReason CurrentBlockReason { get; private set; }
        /// <summary>
        /// Exit sets the reason to NoTileInHand, so this is false whenever the mode is inactive.
        /// </summary>
        public bool CanPlaceNow => IsActive && CurrentBlockReason == RoadPlacementBlockReason.None;

        public event Action<bool> OnModeChanged;
        public event Action<Vector2Int, RoadTilePiece, RoadPlacementBlockReason> OnAimChanged;

        private Transform Aim => aimSource != null ? aimSource : transform;

        /// <summary>
        /// Exiting here raises OnModeChanged(false) when the component is disabled mid-placement.
        /// </summary>
        private void OnDisable()
        {
            if (IsActive) Exit();
        }

        private void Update()
        {
            if (!SimulationTime.Advancing) return;

            if (!IsActive)
            {
                if (installer != null && installer.HasTileInHand && installer.HasRoadGrid) Enter();
                return;
            }

            if (installer != null && (!installer.HasTileInHand || !installer.HasRoadGrid))
            {
                Exit();
                return;
            }

            RefreshAim();
        }

        public bool Enter()
        {
            if (IsActive) return true;
            if (installer == null || !installer.HasTileInHand || !installer.HasRoadGrid) return false;

            IsActive = true;
            OnModeChanged?.Invoke(true);
            RefreshAim();
            return true;
        }

        public void Exit()
        {
            if (!IsActive) return;
            IsActive = false;
            // No OnAimChanged is raised on exit; listeners learn of it through OnModeChanged.
            CurrentBlockReason = RoadPlacementBlockReason.NoTileInHand;
            CurrentJoint = RoadJointFix.None;
            CurrentGoalTurn = RoadJointFix.None;
            OnModeChanged?.Invoke(false);
        }

        public void SetShape(RoadTileShape next)
        {
            if (shape == next) return;
            shape = next;
            RefreshAim();
        }

        /// <summary>
        /// Turns auto-fit off. Nothing in this component turns it back on, not even SetShape.
        /// </summary>
        public void Rotate(int steps = 1)
        {
            rotationSteps += steps;
            autoFitRotation = false;
            RefreshAim();
        }

        public void RefreshAim()
        {
            Vector2Int cell = RoadAim.Cell(this, Aim);
            RoadTilePiece piece = new RoadTilePiece(shape, rotationSteps);
            RoadJointFix joint = RoadJointFix.None;

            // Fitted piece and joint replace the manual ones only when the fit succeeds. Otherwise
            // the manual piece is evaluated with no joint.
            if (autoFitRotation && installer != null
                && installer.TryFitWithJoint(cell, piece, out RoadTilePiece fitted, out RoadJointFix fittedJoint))
            {
                piece = fitted;
                joint = fittedJoint;
            }

            // With no installer, the reason is None, yet TryPlace still returns false.
            RoadPlacementBlockReason reason = installer != null
                ? installer.Evaluate(cell, piece, joint)
                : RoadPlacementBlockReason.None;

            RoadJointFix goalTurn = installer != null ? installer.GoalTurn(cell, piece, joint) : RoadJointFix.None;

            // A change in joint or goal turn alone raises OnAimChanged, even though the event does
            // not carry them.
            bool changed = cell != CurrentCell || !piece.Equals(CurrentPiece)
                || reason != CurrentBlockReason || !SameJoint(joint, CurrentJoint)
                || !SameJoint(goalTurn, CurrentGoalTurn);
            CurrentCell = cell;
            CurrentPiece = piece;
            CurrentBlockReason = reason;
            CurrentJoint = joint;
            CurrentGoalTurn = goalTurn;

            if (changed) OnAimChanged?.Invoke(CurrentCell, CurrentPiece, CurrentBlockReason);
        }

        /// <summary>
        /// When neither joint is required, their cells and pieces are ignored.
        /// </summary>
        private static bool SameJoint(RoadJointFix a, RoadJointFix b)
        {
            if (a.IsRequired != b.IsRequired) return false;
            return !a.IsRequired || (a.Cell == b.Cell && a.Piece.Equals(b.Piece));
        }

        public bool TryPlace()
        {
            if (!IsActive || installer == null) return false;

            // Re-aims first, so the install uses the current aim rather than the one from the last
            // Update.
            RefreshAim();
            bool placed = installer.TryInstall(CurrentCell, CurrentPiece, CurrentJoint);

            // Leaves the mode once the last tile in hand is placed.
            if (placed && !installer.HasTileInHand)
            {
                Exit();
                return placed;
            }

            // Otherwise re-aims, so the now-occupied or still-blocked cell updates the reason.
            RefreshAim();
            return placed;
        }
    }
}
