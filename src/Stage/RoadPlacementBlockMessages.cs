/*
 * Maps placement and removal block reasons to player-facing messages. None maps to an empty
 * string, and any value not listed falls back to a generic message. IsRecoverable returns true for
 * four placement reasons and false for every other placement reason.
 */
namespace CallaDex.Stage
{
    public static class RoadPlacementBlockMessages
    {
        public static string Describe(RoadPlacementBlockReason reason)
        {
            switch (reason)
            {
                // An empty string for None lets callers show nothing.
                case RoadPlacementBlockReason.None: return string.Empty;
                case RoadPlacementBlockReason.NoTileInHand: return "도로 타일이 없습니다";
                case RoadPlacementBlockReason.OutsideGrid: return "여기엔 길을 낼 수 없습니다";
                case RoadPlacementBlockReason.OutOfReach: return "너무 멉니다";
                case RoadPlacementBlockReason.OccupiedCell: return "이미 길이 있습니다";
                case RoadPlacementBlockReason.Obstructed: return "막혀 있습니다";
                case RoadPlacementBlockReason.Disconnected: return "도로 끝에 이어서 놓아주세요";
                case RoadPlacementBlockReason.ServerRejected: return "길을 놓지 못했습니다. 다시 시도해 주세요";
                case RoadPlacementBlockReason.GoalConnected: return "목적지까지 길이 이어졌습니다";
                // Covers enum values without a case of their own.
                default: return "길을 놓을 수 없습니다";
            }
        }

        public static string Describe(RoadRemovalBlockReason reason)
        {
            switch (reason)
            {
                // As with placement, None maps to an empty string.
                case RoadRemovalBlockReason.None: return string.Empty;
                case RoadRemovalBlockReason.NoTile: return "걷어낼 길이 없습니다";
                case RoadRemovalBlockReason.ProcessionPassed: return "행렬이 지나간 길은 걷을 수 없습니다";
                case RoadRemovalBlockReason.Locked: return "처음부터 깔린 길은 걷을 수 없습니다";
                case RoadRemovalBlockReason.NotLastTile: return "길의 맨 끝부터 걷어야 합니다";
                case RoadRemovalBlockReason.OutOfReach: return "너무 멉니다";
                case RoadRemovalBlockReason.HandFull: return "더 들 수 없습니다";
                case RoadRemovalBlockReason.ServerRejected: return "길을 걷지 못했습니다. 다시 시도해 주세요";
                default: return "길을 걷을 수 없습니다";
            }
        }

        /// <summary>
        /// True only for Disconnected, OutOfReach, OccupiedCell and OutsideGrid. None and every
        /// other placement reason return false.
        /// </summary>
        public static bool IsRecoverable(RoadPlacementBlockReason reason)
        {
            switch (reason)
            {
                case RoadPlacementBlockReason.Disconnected:
                case RoadPlacementBlockReason.OutOfReach:
                case RoadPlacementBlockReason.OccupiedCell:
                case RoadPlacementBlockReason.OutsideGrid:
                    return true;
                default:
                    return false;
            }
        }
    }
}
