/*
 * Computes a tribute's mood change. Recovery adds 5 per team level, with the level clamped to 0–2,
 * to a positive base mood. Resolve sums it with current mood, clamps the result to 0–100, and
 * passes the unclamped total to AdvanceRules for the tier.
 */
using System;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Items
{
public static class TributeRules
{
    public static float Recovery(float baseMood, int teamLevel) =>
        baseMood <= 0f ? baseMood : baseMood + 5f * Math.Clamp(teamLevel, 0, 2);

    public static TributeResolved Resolve(float mood, float baseMood,
                                          int teamLevel)
    {
        var recovery = Recovery(baseMood, teamLevel);
        var total = mood + recovery;
        return new TributeResolved
        {
            MoodBefore = mood,
            Recovery = recovery,
            Total = total,
            MoodAfter = Math.Clamp(total, 0f, 100f),
            Tier = AdvanceRules.TributeTier(recovery, total)
        };
    }
}
}
