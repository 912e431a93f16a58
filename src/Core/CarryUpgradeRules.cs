using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Core
{
    /// <summary>
    /// The team carry upgrade: from its first stage every hand holds one more material or road
    /// tile (3 becomes 4).
    /// </summary>
    public static class CarryUpgradeRules
    {
        public const int UpgradeBonus = 1;

        public static int HandLimit(int baseLimit)
            => baseLimit + (TeamUpgradeService.ConfirmedStage(TeamUpgradeKind.Carry) != 0 ? UpgradeBonus : 0);
    }
}
