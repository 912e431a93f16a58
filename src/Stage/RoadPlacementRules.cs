using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// Pure grid and geometry helpers with no scene state, shared by the validator and the aiming
    /// code.
    /// </summary>
    public static class RoadPlacementRules
    {
        /// <summary>플레이어로부터 이 거리 안의 격자 칸만 놓을 수 있다.</summary>
        public const float DefaultPlacementRange = 3f;

        /// <summary>조준선이 바닥과 만나는 거리 상한. 더 멀면 바닥을 믿지 않고 몸체 겨냥으로 돌아간다.</summary>
        public const float CrosshairMaxDistance = 50f;

        /// <summary>
        /// 보는 방향으로 뻗은 조준선이 <c>groundHeight</c> 높이의 수평면과 처음 만나는 칸.
        /// 만나지 않거나 <see cref="CrosshairMaxDistance"/> 보다 멀면 <see cref="AimedCell"/> 로 대신한다.
        /// </summary>
        public static Vector2Int CrosshairCell(Vector3 viewPosition, Vector3 viewForward, float groundHeight, Vector3 fallbackPosition)
        {
            // 내려다볼 때만 바닥과 만난다. 올려다보면 만날 바닥이 없으니 몸체 겨냥으로 넘긴다.
            if (viewForward.y < -0.0001f)
            {
                // Ray parameter at the ground plane; e.g. eye at y=1.6 looking with y=-0.4 reaches
                // ground 0 at distance 4.
                var hit = (groundHeight - viewPosition.y) / viewForward.y;
                // A negative hit means the plane lies behind the view, which happens when the eye
                // is below the ground height.
                if (hit >= 0f && hit <= CrosshairMaxDistance)
                {
                    return RoadGrid.WorldToCell(viewPosition + viewForward * hit);
                }
            }

            return AimedCell(fallbackPosition, viewForward);
        }

        /// <summary>
        /// 몸체가 겨냥한 칸 = 플레이어가 있는 칸에서 바라보는 쪽으로 한 칸.
        /// 수평 방향의 큰 축으로 한 칸 가고, 두 축이 같으면 x 축을 고른다. 수평 성분이 없으면 그 칸 그대로.
        /// </summary>
        public static Vector2Int AimedCell(Vector3 aimPosition, Vector3 aimForward)
        {
            var cell = RoadGrid.WorldToCell(aimPosition);
            var planar = Flatten(aimForward);

            if (planar.sqrMagnitude < 1e-6f)
            {
                return cell;
            }

            // The ties go to x, so an exact diagonal like (1,0,1) steps to +x.
            var step = Mathf.Abs(planar.x) >= Mathf.Abs(planar.z)
                ? new Vector2Int(planar.x > 0f ? 1 : -1, 0)
                : new Vector2Int(0, planar.z > 0f ? 1 : -1);

            return cell + step;
        }

        private static Vector3 Flatten(Vector3 value)
        {
            return new Vector3(value.x, 0f, value.z);
        }

        /// <summary>격자 안에 있는지</summary>
        public static bool IsWithinGrid(Vector2Int cell, Vector2Int gridSize)
        {
            return cell.x >= 0 && cell.y >= 0 && cell.x < gridSize.x && cell.y < gridSize.y;
        }

        /// <summary>플레이어와의 거리 안에 있는지</summary>
        public static bool IsWithinReach(Vector3 playerPosition, Vector2Int cell, float range)
        {
            // The cell is measured at the player's own height, so only horizontal distance counts
            // toward reach.
            var worldPosition = RoadGrid.CellToWorld(cell, playerPosition.y);
            // Squared distances avoid a square root; a range of 3 allows any cell centre within 9
            // squared units.
            return (worldPosition - playerPosition).sqrMagnitude <= range * range;
        }

        /// <summary>두 타일이 같은 방향으로 서로 이어지는지</summary>
        public static bool AreMutuallyConnected(RoadTilePiece from, RoadTilePiece to, RoadDirection direction)
        {
            // Both sides must point at each other; a piece facing a neighbour that does not face
            // back does not count.
            return from.ConnectsTo(direction) && to.ConnectsTo(RoadTilePiece.Opposite(direction));
        }
    }
}
