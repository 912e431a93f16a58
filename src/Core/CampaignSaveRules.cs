using System;
using System.Collections.Generic;

namespace CallaDex.Core
{
    /// <summary>The host dialog's save slots: how many, what a name may be, how a save is described.</summary>
    public static class CampaignSaveRules
    {
        public const int MaxSaves = 5;
        public const int MaxNameLength = 20;
        public const string DefaultNamePrefix = "행차 ";

        public static bool IsFull(int count) => count >= MaxSaves;

        /// <summary>1 to 20 characters once the surrounding spaces are removed.</summary>
        public static bool IsValidName(string name)
        {
            string trimmed = name?.Trim();
            return !string.IsNullOrEmpty(trimmed) && trimmed.Length <= MaxNameLength;
        }

        /// <summary>"행차 N" with the lowest N from 1 that no existing save uses.</summary>
        public static string NextDefaultName(IEnumerable<string> existing)
        {
            var used = new HashSet<string>(StringComparer.Ordinal);
            foreach (string name in existing)
                if (name != null) used.Add(name.Trim());
            for (int number = 1; ; number++)
            {
                string candidate = DefaultNamePrefix + number;
                if (!used.Contains(candidate)) return candidate;
            }
        }

        /// <summary>The cleared stage count and the local time of the last save.</summary>
        public static string Subtitle(CampaignSaveData save)
        {
            DateTime updated = DateTimeOffset.FromUnixTimeSeconds(save.updatedUnixSeconds).LocalDateTime;
            return $"전장 {save.clearedStage}곳 클리어 · {updated:yyyy.MM.dd HH:mm}";
        }
    }
}
