/*
 * Maps a uniform ticket from 0 to 9,999 to a result of 0, 1, 2 or 5; Draw takes the ticket from
 * the run's chest-bonus random stream. IsEligible decides whether a chest may get that bonus,
 * judging by its source, reward type and stage.
 */
using System;
using CallaDex.BattleRules.Runtime;
using CallaDex.Network.Advance;
using CallaDex.Stage;

namespace CallaDex.Items
{
    public static class ChestBonusRules
    {
        public const uint TicketCount = 10_000;

        public static int FromTicket(uint ticket)
        {
            if (ticket >= TicketCount)
            {
                throw new ArgumentOutOfRangeException(nameof(ticket));
            }

            if (ticket >= 9_390) // 9,390 / 10,000 = 93.90%: first non-Empty range.
            {
                // Tickets 9,390 to 9,889 give 1 (500 tickets, 5%), 9,890 to 9,989 give 2 (1%), and
                // 9,990 and up give 5 (0.1%).
                if (ticket >= 9_890)
                {
                    if (ticket >= 9_990)
                    {
                        return 5;
                    }

                    return 2;
                }

                return 1;
            }

            return 0;
        }

        public static int Draw(RunRandom random)
        {
            return FromTicket(random.Stream(RunStream.ChestBonus).Below(TicketCount));
        }

        public static bool IsEligible(
            ChestBonusSource source,
            string sceneName,
            bool fixedReward)
        {
            if (fixedReward)
            {
                return false;
            }

            if (source == ChestBonusSource.ProceduralRandom)
            {
                return true;
            }

            if (source != ChestBonusSource.SceneDefault)
            {
                return false;
            }

            // Scene-default chests qualify only when the scene name maps to a registered stage
            // that isn't the demo scene.
            return StageDefinitionRegistry.LoadDefault()
                       .TryGetStageBySceneName(sceneName, out var stage)
                   && stage.SceneId != CallaDex.Core.SceneId.Demo;
        }
    }
}
