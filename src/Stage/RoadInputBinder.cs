/*
 * Routes the work input to road placement while placement mode is active, and otherwise to
 * recovering the road at the aimed cell. Both aim through RoadAim from the same source as
 * placement mode.
 */
using CallaDex.Interaction;
using UnityEngine;

namespace CallaDex.Stage
{
    public class RoadInputBinder : MonoBehaviour, IInteractionHandler
    {
        [Header("References")]
        [SerializeField] private RoadPlacementMode placementMode;
        [SerializeField] private RoadRecoverer recoverer;
        [Tooltip("겨누는 기준. 설치 모드와 같은 것을 꽂는다. 비우면 이 오브젝트를 쓴다.")]
        [SerializeField] private Transform aimSource;

        [Header("Aim")]
        [Tooltip("한 번에 돌릴 회전 단계. 1이면 시계 방향 90도다.")]
        [SerializeField] private int rotationStepsPerInput = 1;

        private Transform Aim => aimSource != null ? aimSource : transform;

        public Vector2Int AimedCell => RoadAim.Cell(this, Aim);

        public bool IsPlacing => placementMode != null && placementMode.IsActive;

        public RoadRecoverer Recoverer => recoverer;

        /// <summary>
        /// Follows the same switch as TryBeginWork, so it reports installing only while placement
        /// mode is active.
        /// </summary>
        public WorkPriority Priority => IsPlacing ? WorkPriority.InstallRoad : WorkPriority.RecoverRoad;

        public bool TryBeginWork(GameObject actor)
        {
            if (IsPlacing)
            {
                // While placing, the work counts as begun even if this placement fails.
                PlaceAimedRoad();
                return true;
            }
            if (recoverer == null || !recoverer.CanRecover(AimedCell))
            {
                return false;
            }
            RecoverAimedRoad();
            return true;
        }

        public void EndWork(GameObject actor) {}

        public bool PlaceAimedRoad() => placementMode != null && placementMode.TryPlace();

        public void RotatePiece()
        {
            if (placementMode == null || !placementMode.IsActive)
            {
                return;
            }
            // Each input turns the piece by the configured number of steps.
            placementMode.Rotate(rotationStepsPerInput);
        }

        public bool RecoverAimedRoad() => recoverer != null && recoverer.TryRecover(AimedCell);
    }
}
