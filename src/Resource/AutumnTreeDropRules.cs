/*
 * Reads the autumn acorn-drop settings from a JSON TextAsset under Resources, then validates and
 * caches them on first access. It answers whether a stage, scene or resource node qualifies, and
 * how many acorns a drawn ticket yields. Every public member goes through Rules, so a missing or
 * invalid file surfaces as an InvalidOperationException at the first query.
 */
using System;
using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>Loads the autumn tree drop rules from JSON and turns tickets into drop amounts.</summary>
    public static class AutumnTreeDropRules
    {
        /// <summary>
        /// Cached after the first successful load; a failed load throws before assignment, leaving
        /// it null so the next access retries.
        /// </summary>
        private static Settings settings;
        public static int TicketCount => Rules.tickets;
        public static Vector3 DropOffset =>
            new(Rules.dropOffsetX, 0f, Rules.dropOffsetZ);

        private static Settings Rules
        {
            get
            {
                if (settings != null)
                    return settings;
                var text = Resources.Load<TextAsset>(
                    "StageData/autumn-tree-drops");
                if (text == null)
                    throw new InvalidOperationException(
                        "Missing autumn tree drop rules.");
                var parsed = JsonUtility.FromJson<Settings>(text.text);
                if (parsed.autumnStages == null || parsed.tickets <= 0 ||
                    parsed.winningTickets < 0 ||
                    parsed.winningTickets > parsed.tickets ||
                    parsed.amount != 1)
                    throw new InvalidOperationException(
                        "Invalid autumn tree drop rules.");
                return settings = parsed;
            }
        }

        public static bool IsAutumnStage(int stage) =>
            Array.IndexOf(Rules.autumnStages, stage) >= 0;

        public static bool IsAutumnScene(string sceneName) =>
            StageDefinitionRegistry.LoadDefault()
                .TryGetStageBySceneName(sceneName, out var stage) &&
            IsAutumnStage(stage.StageNumber);
        /// <summary>
        /// A node qualifies only if it is a wood node with no acorn reward of its own and no
        /// AcornTreeReward component, in a scene mapped to an autumn stage; this keeps acorn trees
        /// out of the chance drop.
        /// </summary>
        public static bool IsEligible(ResourceNode node) =>
            node != null && node.Definition != null &&
            node.Definition.ResourceType == ResourceType.Wood &&
            node.Definition.AcornReward == 0 &&
            node.GetComponent<AcornTreeReward>() == null &&
            IsAutumnScene(node.gameObject.scene.name);

        /// <summary>
        /// Tickets below winningTickets win the configured amount and the rest yield zero. For
        /// example, with 10 tickets and 3 winning, tickets 0 to 2 give the amount, a 3-in-10 chance
        /// for a uniform draw. Out-of-range tickets throw.
        /// </summary>
        public static int FromTicket(int ticket)
        {
            if (ticket < 0 || ticket >= TicketCount)
                throw new ArgumentOutOfRangeException(nameof(ticket));
            return ticket < Rules.winningTickets ? Rules.amount : 0;
        }

        /// <summary>
        /// Field names match the JSON keys; JsonUtility needs the Serializable attribute and public
        /// fields to fill them.
        /// </summary>
        [Serializable] private sealed class Settings
        {
            public int[] autumnStages;
            public int tickets, winningTickets, amount;
            public float dropOffsetX, dropOffsetZ;
        }
    }
}
