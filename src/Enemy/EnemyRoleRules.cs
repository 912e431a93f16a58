/*
 * Holds the stats for the three enemy roles and picks a role from a roll in 0 to 9999. The stats
 * come from the enemyRoles object of the StageData/advance text resource, read once on first use
 * of Current. Parse accepts that object only when all three role stats are present and valid;
 * otherwise Load logs an error and falls back to the field defaults. Select needs no loaded
 * settings, because its thresholds are fixed.
 */
using System;
using UnityEngine;

namespace CallaDex.Enemy
{
    [Serializable]
    public sealed class EnemyRoleRules
    {
        public const uint ProbabilityScale = 10000;

        public EnemyRoleStats aggressor = new EnemyRoleStats(30f, 6f);
        public EnemyRoleStats thief = new EnemyRoleStats(15f, 6.6f);
        public EnemyRoleStats bomber = new EnemyRoleStats(50f, 1.5f);
        private static EnemyRoleRules current;
        /// <summary>
        /// The first access loads the rules and caches them, including the fallback defaults, so
        /// the resource is read only once.
        /// </summary>
        public static EnemyRoleRules Current => current ?? (current = Load());

        public EnemyRoleStats Stats(EnemyRole role)
        {
            return role switch
            {
                EnemyRole.Aggressor => aggressor,
                EnemyRole.Thief => thief,
                EnemyRole.Bomber => bomber,
                _ => throw new ArgumentOutOfRangeException(nameof(role)),
            };
        }

        /// <summary>
        /// Roll bands out of 10000: with a bomber present, Thief takes 6250 to 9999 only when
        /// tribute exists, else Aggressor; with no tribute, Aggressor below 6500 and Bomber from
        /// 6500; otherwise 50% Aggressor, 30% Thief and 20% Bomber. A roll of 7000 with tribute and
        /// no bomber gives Thief.
        /// </summary>
        public static EnemyRole Select(uint roll, bool hasGroundTribute, bool bomberOccupied)
        {
            if (roll >= ProbabilityScale) throw new ArgumentOutOfRangeException(nameof(roll));
            if (bomberOccupied)
                return hasGroundTribute && roll >= 6250 ? EnemyRole.Thief : EnemyRole.Aggressor;
            if (!hasGroundTribute)
                return roll < 6500 ? EnemyRole.Aggressor : EnemyRole.Bomber;
            if (roll < 5000) return EnemyRole.Aggressor;
            return roll < 8000 ? EnemyRole.Thief : EnemyRole.Bomber;
        }

        public static EnemyRoleRules Parse(string json)
        {
            // Malformed JSON makes JsonUtility throw ArgumentException, which is turned into null,
            // as is a file with no enemyRoles or any role whose stats are missing or invalid.
            try
            {
                var settings = JsonUtility.FromJson<AdvanceFile>(json)?.enemyRoles;
                return settings?.aggressor?.IsValid == true &&
                       settings.thief?.IsValid == true &&
                       settings.bomber?.IsValid == true
                    ? settings
                    : null;
            }
            catch (ArgumentException) { return null; }
        }

        private static EnemyRoleRules Load()
        {
            var json = Resources.Load<TextAsset>("StageData/advance");
            var rules = json == null ? null : Parse(json.text);
            if (rules != null) return rules;
            Debug.LogError("[EnemyRole] Invalid or missing role settings; using the three-role baseline stats.");
            return new EnemyRoleRules();
        }

        [Serializable]
        private sealed class AdvanceFile
        {
            public EnemyRoleRules enemyRoles;
        }
    }
}
