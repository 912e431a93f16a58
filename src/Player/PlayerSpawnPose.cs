/*
 * Places one player at a start position and yaw, optionally dropping the position onto the nearest
 * ground below it. It uses PlayerMovement.Teleport when that component exists and moves the
 * transform directly otherwise. Afterwards it marks the final point as the fall-recovery safe
 * position.
 */
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 플레이어 한 명의 시작 자세를 놓는다.
    /// 이동 컴포넌트가 있으면 그 텔레포트를 거치고, 낙하 복귀의 안전 위치도 함께 갱신한다.
    /// </summary>
    public static class PlayerSpawnPose
    {
        private const float GroundClearance = 0.03f;

        private const float ProbeHeight = 3f;

        private const float ProbeDistance = 12f;

        public static void Apply(Transform player, Vector3 position, float yaw, bool snapToGround = true)
        {
            if (player == null) return;

            var controller = player.GetComponent<CharacterController>();
            // The ground snap is worked out once, so teleport and fall recovery receive the same
            // point.
            Vector3 target = snapToGround ? SnapToGround(player, position, controller) : position;

            player.rotation = Quaternion.Euler(0f, yaw, 0f);

            var movement = player.GetComponent<PlayerMovement>();
            if (movement != null)
            {
                movement.ResetStamina();
                movement.Teleport(target);
            }
            else
            {
                MoveWithoutMovement(player, controller, target);
            }

            var recovery = player.GetComponent<PlayerFallRecovery>();
            if (recovery != null)
                recovery.MarkSafePosition(target);
        }

        /// <summary>
        /// 시작 자리 아래에서 가장 가까운 바닥(자기 콜라이더와 트리거 제외) 위로 놓는다.
        /// 바닥을 찾지 못하면 위치를 그대로 쓴다. 대기실에서는 위치를 그대로 쓴다.
        /// </summary>
        public static Vector3 SnapToGround(Transform player, Vector3 position, CharacterController controller)
        {
            // While a waiting room context exists in the scene, the position is used exactly as
            // given.
            if (Object.FindAnyObjectByType<CallaDex.WaitingRoom.WaitingRoomContext>() != null)
                return position;

            // The ray covers from 3 above the point down to 9 below it. RaycastAll returns hits in
            // no particular order, hence the nearest-hit loop.
            var hits = Physics.RaycastAll(
                position + Vector3.up * ProbeHeight,
                Vector3.down,
                ProbeDistance,
                ~0,
                QueryTriggerInteraction.Ignore);

            RaycastHit hit = default;
            bool found = false;
            float nearest = float.MaxValue;
            foreach (RaycastHit candidate in hits)
            {
                // The player's own colliders would otherwise count as ground.
                if (candidate.transform.IsChildOf(player)) continue;
                if (candidate.distance >= nearest) continue;
                hit = candidate;
                nearest = candidate.distance;
                found = true;
            }
            if (!found) return position;

            float feetOffset = controller != null
                ? controller.height * 0.5f + controller.skinWidth - controller.center.y
                : 1f;
            position.y = hit.point.y + GroundClearance + feetOffset;
            return position;
        }

        private static void MoveWithoutMovement(Transform player, CharacterController controller, Vector3 target)
        {
            bool collisionEnabled = controller != null && controller.enabled;
            // An enabled CharacterController can override a direct position write. It is switched
            // back on only if it was on before.
            if (collisionEnabled) controller.enabled = false;
            player.position = target;
            if (collisionEnabled) controller.enabled = true;
        }
    }
}
