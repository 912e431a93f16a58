using System;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Player
{
    // 스테이지에서 캐릭터가 바닥 밖으로 빠지면 끝까지 내려간다.
    // 격자 밖으로 벗어난 것도 마찬가지로 되돌린다.
    //
    // 떨어지기 전의 자리를 기억해 뒀다가 그리로 되돌린다. 강·절벽이 이 스테이지의 "밑"인데,
    // 그 아래로 빠지면 회수할 방법이 없다. 그래서 빠지게 두지 않는다.
    //
    // 되돌린 지점이 다시 위험해도 곧바로 처리하지 않는다. 쿨다운 동안은 판정을 멈춰
    // 순간이동이 연달아 터지지 않게 한다.
    [RequireComponent(typeof(CharacterController))]
    [RequireComponent(typeof(PlayerMovement))]
    public class PlayerFallRecovery : MonoBehaviour
    {
        [Header("Detection")]
        [Tooltip("발바닥이 이 높이보다 내려가면 빠진 것으로 본다.\n강바닥이 -1.15, 수면이 -0.5 이므로 그 사이에 둔다. 다리 상판 위(0)나 잔디(0)에서는 걸리지 않아야 한다.")]
        [SerializeField] private float fallFootHeight = -0.35f;
        [Tooltip("격자 밖으로 이만큼 벗어나면 맵을 나간 것으로 본다(칸).\n경계 칸에 서는 것은 정상이므로 여유를 둔다.")]
        [SerializeField, Min(0)] private int outOfBoundsMargin = 2;

        [Header("Recovery")]
        [Tooltip("안전한 자리를 기억할 최소 간격(초). 매 프레임 기억할 필요는 없다.")]
        [SerializeField, Min(0f)] private float safeSampleInterval = 0.25f;
        [Tooltip("되돌린 뒤 다시 판정할 때까지 기다리는 시간(초). 되돌린 자리가 또 위험할 때 순간이동이 연달아 터지는 것을 막는다.")]
        [SerializeField, Min(0f)] private float recoveryCooldown = 0.5f;

        private CharacterController controller;
        private PlayerMovement movement;
        private PlayerExecutionState execution;
        private StageObstructionMap obstruction;

        private Vector3 safePosition;
        private bool hasSafePosition;
        private float nextSampleTime;
        private float readyTime;

        public event Action<Vector3> OnRecovered;

        private void Awake()
        {
            controller = GetComponent<CharacterController>();
            movement = GetComponent<PlayerMovement>();
            execution = GetComponent<PlayerExecutionState>();
        }

        private void OnEnable()
        {
            // 소환 직후의 첫 Update에서 되돌아가지 않도록 현재 자리를 바로 기억해 둔다.
            safePosition = transform.position;
            hasSafePosition = true;
            // Zero lets the first grounded frame sample at once and puts no cooldown on the first
            // check.
            nextSampleTime = 0f;
            readyTime = 0f;
        }

        // 다리 위처럼 잠깐 내려가 있었던 자리를 안전한 곳으로 착각하지 않도록,
        // 호출하는 쪽이 직접 기준을 세울 수 있게 둔다.
        public void MarkSafePosition(Vector3 position)
        {
            safePosition = position;
            hasSafePosition = true;
            // Clearing the sample time lets the next grounded, safe frame overwrite this marked
            // spot right away.
            nextSampleTime = 0f;
        }

        private StageObstructionMap Obstruction
        {
            get
            {
                // The cached map is searched again on every access while none is found.
                return obstruction != null ? obstruction : obstruction = SceneObjects<StageObstructionMap>.FindAny();
            }
        }

        private void Update()
        {
            if (!SimulationTime.Advancing)
            {
                return;
            }
            // 네트워크가 위치를 정한다. 그 값을 로컬에서 되돌리면 다른 화면에서는 도로 상태로 돌아온다.
            ValidatedPlayerTransform network = GetComponent<ValidatedPlayerTransform>();
            if (network != null && network.IsSpawned)
            {
                return;
            }
            INetworkAuthority authority = NetworkAuthority.Dedicated;
            if (authority != null && authority.IsSessionActive)
            {
                return;
            }
            // 처형 영상은 연출이 위치를 정한다. 더 떨어지는 장면이어도 여기서 되돌리지 않는다.
            if (execution != null && execution.IsExecuted)
            {
                return;
            }

            // Both the danger check and sampling pause during the cooldown, so the spot that was
            // just recovered to is not replaced at once.
            if (SimulationTime.time < readyTime)
            {
                return;
            }

            if (IsInDanger())
            {
                Recover();
                return;
            }

            RememberSafePosition();
        }

        private float FootHeight
        {
            // Bottom of the capsule in world height. Example: y 0, center.y 1, height 2 gives a
            // foot height of 0, above the default limit of -0.35.
            get { return transform.position.y + controller.center.y - controller.height * 0.5f; }
        }

        private bool IsInDanger()
        {
            return FootHeight < fallFootHeight || IsOutOfBounds();
        }

        // 격자 밖인지는 StageObstructionMap의 칸 범위로 본다. GridSize가 0이면 맵이 등록되지 않은 상태이므로
        // 그 경우에는 벗어났다고 판단하지 않는다(아무 데서나 순간이동하지 않도록).
        private bool IsOutOfBounds()
        {
            StageObstructionMap map = Obstruction;
            if (map == null)
            {
                return false;
            }
            Vector2Int size = map.GridSize;
            if (size.x <= 0 || size.y <= 0)
            {
                return false;
            }

            Vector2Int cell = RoadGrid.WorldToCell(transform.position);
            // The margin widens the grid on every side. Example: width 10 with margin 2 accepts
            // cells -2 through 11.
            return cell.x < -outOfBoundsMargin
                || cell.y < -outOfBoundsMargin
                || cell.x >= size.x + outOfBoundsMargin
                || cell.y >= size.y + outOfBoundsMargin;
        }

        // 강바닥에 서 있을 때를 안전한 곳으로 기억하면 곧바로 물로 돌아간다.
        // 그래서 강이 아닌 지면에 서 있을 때만 기억한다.
        private void RememberSafePosition()
        {
            if (SimulationTime.time < nextSampleTime || !controller.isGrounded)
            {
                return;
            }
            // The interval advances even when the river check below skips the spot. On a river
            // cell, the next try waits a full interval.
            nextSampleTime = SimulationTime.time + safeSampleInterval;

            StageObstructionMap map = Obstruction;
            if (map != null && map.IsRiver(RoadGrid.WorldToCell(transform.position)))
            {
                return;
            }

            safePosition = transform.position;
            hasSafePosition = true;
        }

        private void Recover()
        {
            // The cooldown starts before the teleport. If the target is still dangerous, nothing
            // is checked again until the cooldown ends.
            readyTime = SimulationTime.time + recoveryCooldown;

            // With no stored spot, the character is lifted 2 units in place.
            Vector3 target = hasSafePosition ? safePosition : transform.position + Vector3.up * 2f;
            movement.Teleport(target);
            OnRecovered?.Invoke(target);
        }
    }
}
