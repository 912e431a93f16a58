using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Resource;

namespace CallaDex.Stage
{
    /// <summary>
    /// 시작 무기 보급 판정: 진행 중인 회차에서는 검·활을 해당 팀 업그레이드가 열렸을 때만 준다.
    /// 회차가 진행 중이 아니거나 판정 함수가 없으면 모든 도구를 준다.
    /// </summary>
    public static class StartingWeaponSupply
    {
        /// <summary>
        /// Demo builds decide sword and bow before any run or upgrade state. Other tools fall
        /// through to the normal rules.
        /// </summary>
        public static bool Supplies(
            ToolType tool,
            bool runActive,
            System.Func<TeamUpgradeKind, bool> unlocked)
        {
            // 데모 빌드는 검은 주고 활은 주지 않는다.
            if (DemoBuild.Enabled && (tool == ToolType.Sword || tool == ToolType.Bow))
                return tool == ToolType.Sword;

            // Outside a run, or with no unlock lookup, everything is supplied.
            if (!runActive || unlocked == null) return true;

            switch (tool)
            {
                case ToolType.Sword:
                    return unlocked(TeamUpgradeKind.Sword);
                case ToolType.Bow:
                    return unlocked(TeamUpgradeKind.Bow);
                default:
                    return true;
            }
        }

        /// <summary>
        /// 현재 회차의 진행 여부와 팀 업그레이드 상태로 판정한다. 권위가 없으면 진행 중이 아닌 것으로 본다.
        /// </summary>
        public static bool Supplies(ToolType tool)
        {
            // With no authority, or no ledger, the run counts as inactive, so every tool is
            // supplied.
            return Supplies(
                tool,
                AdvanceLink.Current.Authority?.Ledger.IsRunActive ?? false,
                TeamUpgradeService.Unlocked);
        }

        public static ToolType FromMarkerLabel(string label)
        {
            // IsDefined rejects numeric strings such as "99" that Enum.TryParse accepts as
            // undefined values. Null or unknown labels give None.
            return System.Enum.TryParse(label, true, out ToolType tool) && System.Enum.IsDefined(typeof(ToolType), tool)
                ? tool
                : ToolType.None;
        }
    }
}
