/*
 * Routes instant harvesting through the current advance authority. Roll turns the tool's upgrade
 * stage into a skippable hit count and asks the authority to roll it. Announce publishes the skip,
 * the node's depletion and the yield.
 */
using CallaDex.Network.Advance;

namespace CallaDex.Resource
{
    /// <summary>
    /// 강화로 한 방에 남은 타격을 건너뛰는 즉시 채집. 뽑기와 알림은 진행 권한자를 통해 한다.
    /// </summary>
    public static class InstantHarvest
    {
        public static int Roll(ulong player, ResourceNode node, ToolType tool, int gatheredAfterHit)
        {
            var authority = AdvanceLink.Current.Authority;
            // With no authority, node or definition, no hits are skipped.
            if (authority is null || node == null || node.Definition == null) return 0;

            int skipped = GatherUpgradeRules.InstantSkippable(GatherUpgradeRules.StageOf(tool),
                node.Definition.GatherCount, gatheredAfterHit);
            return authority.RollInstantHarvest(player, node.NodeId, skipped);
        }

        public static void Announce(ulong player, ResourceNode node,
            int skipped, int yield)
        {
            AdvanceLink.Current.Authority?.PublishInstantHarvest(player, node.NodeId,
                skipped, node.IsDepleted, yield);
        }
    }
}
