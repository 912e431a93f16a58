/*
 * Maps each bandit role to a display name and a tint, and turns a bandit's replicated state into a
 * short activity caption. The spawn ground warning reuses the same name and color.
 */
using UnityEngine;
using CallaDex.Network.Proto;

namespace CallaDex.UI
{
    public static class EnemyRoleDisplay
    {
        public static string Name(BanditRole role)
            => role switch { BanditRole.Aggressor => "선공형", BanditRole.Thief => "공물 도둑", BanditRole.Bomber => "자폭병", _ => "도적" };

        public static Color Color(BanditRole role)
            => role switch
            {
                BanditRole.Aggressor => new Color32(0xBC, 0x4A, 0x3B, 0xFF),
                BanditRole.Thief => new Color32(0xBE, 0x91, 0x30, 0xFF),
                BanditRole.Bomber => new Color32(0xA1, 0x65, 0xB8, 0xFF),
                _ => new Color32(0xA4, 0x41, 0x3A, 0xFF)
            };

        public static string Activity(BanditState row, bool moving = false)
        {
            // Null rows and Legacy bandits get an empty caption instead of an activity.
            if (row == null || row.Role == BanditRole.Legacy) return "";
            if (row.Role == BanditRole.Bomber) return "왕 추적 중";
            if (row.Role == BanditRole.Thief)
            {
                // A Thief carrying a stolen item, meaning a positive instance id and amount, gets
                // the fleeing caption whatever its behavior is. Otherwise Chase, then Steal, then
                // the moving flag pick the caption.
                if (row.Stolen is { InstanceId: > 0, Amount: > 0 }) return "운반·도주 중";
                return row.Behavior == BanditBehavior.Chase ? "반격 중" : row.Behavior == BanditBehavior.Steal ? "훔치는 중" : moving ? "물건 접근 중" : "물건 탐색·대기 중";
            }
            return row.Behavior == BanditBehavior.Chase ? "추격·공격 중" : "대상 탐색 중";
        }
    }
}
