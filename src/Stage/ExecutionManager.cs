/*
 * Picks and publishes one seat to execute when the king's mood falls to the warning threshold,
 * then executes that player when the mood is depleted. Only the authority decides: it re-checks
 * the target on every simulated frame and on each mood event, and replicates it through
 * StageReplication, while clients read the replicated seat. The target is kept while that player
 * stays alive, replaced otherwise, and cleared when mood recovers, the stage leaves play, or the
 * king resets. If an execution leaves no player alive, the stage is reported as failed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    public class ExecutionManager : MonoBehaviour
    {
        [SerializeField] private KingManager kingManager;
        [SerializeField] private CallaDex.Core.PlayerSessionManager playerSessionManager;
        [SerializeField] private StageManager stageManager;
        [Tooltip("음수면 무작위. 시연에서는 두 번째 입장자의 좌석 1을 우선 지목한다. 해당 좌석이 없거나 사망했으면 생존자 중 선택한다.")]
        [SerializeField] private int preferredTargetSeat = -1;

        /// <summary>
        /// The warning is active when mood is at or below this value; anything strictly above
        /// clears it.
        /// </summary>
        public const float WarningMood = 20f;
        public event System.Action<int> OnPlayerExecuted;
        public bool TutorialWarningActive { get; private set; }

        /// <summary>
        /// With no king manager, turning the flag on does nothing until one exists; turning it off
        /// still clears the target.
        /// </summary>
        public void SetTutorialWarning(bool active)
        {
            TutorialWarningActive = active;
            if (kingManager != null)
            {
                HandleMoodChanged(kingManager.CurrentMood);
            }
            else if (!active)
            {
                ClearWarning();
            }
        }

        private readonly List<CallaDex.Core.PlayerInfo> aliveBuffer = new List<CallaDex.Core.PlayerInfo>();
        private int executionTargetSeat = -1;

        /// <summary>권한은 현재 목표 좌석을 권위 상태로 확정하고, 클라이언트는 그 권위를 렌더링만 한다.</summary>
        public int ExecutionTargetSeat => HasAuthority ? executionTargetSeat : CallaDex.Network.StageReplication.Current?.ExecutionTargetSeat ?? -1;

        public void BindStage(StageManager manager)
        {
            stageManager = manager;
        }

        public void BindPlayerSession(CallaDex.Core.PlayerSessionManager session)
        {
            // 방 생성/재생성으로 관리자가 새로 만들어지면 이전 방의 목표 좌석을 들고가지 않는다.
            playerSessionManager = session;
            ClearWarning();
        }

        private void OnEnable()
        {
            if (kingManager != null)
            {
                kingManager.OnMoodDepleted += HandleMoodDepleted;
                kingManager.OnMoodChanged += HandleMoodChanged;
                kingManager.OnKingReset += ClearWarning;
            }
        }

        private void OnDisable()
        {
            if (kingManager != null)
            {
                kingManager.OnMoodDepleted -= HandleMoodDepleted;
                kingManager.OnMoodChanged -= HandleMoodChanged;
                kingManager.OnKingReset -= ClearWarning;
            }
            ClearWarning();
        }

        /// <summary>
        /// Re-checking every advancing frame means a target who dies during the warning is replaced
        /// without waiting for a mood change.
        /// </summary>
        private void Update()
        {
            if (!CallaDex.Core.SimulationTime.Advancing) return;
            if (kingManager != null)
            {
                HandleMoodChanged(kingManager.CurrentMood);
            }
        }

        private void HandleMoodChanged(float mood)
        {
            if (!HasAuthority) return;
            // The warning clears outside InProgress, except during Prepare while the tutorial
            // warning is on; with no stage manager, only mood is checked.
            if (mood > WarningMood || (stageManager != null && stageManager.CurrentState != StageStateType.InProgress &&
                                       !(TutorialWarningActive && stageManager.CurrentState == StageStateType.Prepare)))
            {
                ClearWarning();
                return;
            }
            // The current seat is kept while its player is alive, so the target only changes when
            // that player is gone or no session exists.
            if (playerSessionManager == null ||
                playerSessionManager.FindBySeat(executionTargetSeat)?.LifeState != CallaDex.Core.PlayerLifeState.Alive)
            {
                executionTargetSeat = PickExecutionTarget()?.PlayerId ?? -1;
            }
            // Republished on every call, including frame-by-frame, so replicas stay in sync with
            // the authority's seat.
            CallaDex.Network.StageReplication.Current?.PublishExecutionTarget(executionTargetSeat);
        }

        private void ClearWarning()
        {
            // The local seat is reset on every peer, but only the authority publishes -1.
            executionTargetSeat = -1;
            if (HasAuthority) CallaDex.Network.StageReplication.Current?.PublishExecutionTarget(-1);
        }

        /// <summary>
        /// The preferred seat wins when it is alive; otherwise one living player is chosen
        /// uniformly at random, and null is returned when none is alive.
        /// </summary>
        public CallaDex.Core.PlayerInfo PickExecutionTarget()
        {
            if (playerSessionManager == null) return null;
            if (preferredTargetSeat >= 0)
            {
                var preferred = playerSessionManager.FindBySeat(preferredTargetSeat);
                if (preferred != null && preferred.LifeState == CallaDex.Core.PlayerLifeState.Alive) return preferred;
            }
            aliveBuffer.Clear();
            foreach (var player in playerSessionManager.Players)
            {
                if (player.LifeState == CallaDex.Core.PlayerLifeState.Alive) aliveBuffer.Add(player);
            }
            if (aliveBuffer.Count == 0) return null;
            return aliveBuffer[Random.Range(0, aliveBuffer.Count)];
        }

        // 권위 클라이언트에서만 판정한다.
        private void HandleMoodDepleted()
        {
            if (!HasAuthority || kingManager == null) return;
            // Pending deaths are settled before the stage-state check and target lookup, so the
            // alive checks below see their result.
            CallaDex.Combat.CombatDeathFlow.CompleteDue();
            if (stageManager != null && stageManager.CurrentState != StageStateType.InProgress) return;
            var target = playerSessionManager?.FindBySeat(executionTargetSeat);
            if (target == null || target.LifeState != CallaDex.Core.PlayerLifeState.Alive)
                target = PickExecutionTarget();
            // The warning is cleared and the king recovers before the execution runs, so no event
            // raised during the execution sees a stale target or a depleted mood.
            ClearWarning();
            kingManager.RecoverAfterExecution();
            if (target != null) ExecutePlayer(target.PlayerId);
        }

        private static bool HasAuthority => CallaDex.Network.NetworkAuthority.IsAuthority;

        private void ExecutePlayer(int playerId)
        {
            var player = playerSessionManager.FindBySeat(playerId);
            // Checked again because the seat may have died or left since it was chosen.
            if (player == null || player.LifeState != CallaDex.Core.PlayerLifeState.Alive) return;

            playerSessionManager.SetExecuted(playerId);
            kingManager?.ConfirmRoyalExecution();
            CallaDex.Network.RunStatsTracker.Instance?.RecordExecuted(playerId);
            OnPlayerExecuted?.Invoke(playerId);
            CallaDex.Network.StageReplication.Current?.PlayExecution(playerId);

            // After an execution, the stage fails only when no player at all is still alive.
            foreach (var p in playerSessionManager.Players)
            {
                if (p.LifeState == CallaDex.Core.PlayerLifeState.Alive) return;
            }
            stageManager?.NotifyStageFailed();
        }
    }
}
