using System;

namespace CallaDex.Combat
{
    public readonly struct HitOutcome
    {
        public readonly HitResult Result;
        public readonly float Damage;
        public readonly float HpAfter;

        public HitOutcome(HitResult result, float damage, float hpAfter)
        {
            Result = result;
            Damage = damage;
            HpAfter = hpAfter;
        }
    }

    /// <summary>
    /// Pure combat formulas. No clock, no session, no presentation state — every input is
    /// a value the caller read from the authority, so a remote view holding the same HP settles
    /// to the same verdict the host assigned.
    /// </summary>
    public static class CombatHealthRules
    {
        /// <summary>
        /// Maximum HP for each side, in the same units as weapon damage.
        /// </summary>
        public const float PlayerMaxHp = 50f;
        public const float BanditMaxHp = 30f;

        /// <summary>
        /// How long a player stays protected after a revive.
        /// </summary>
        public const double ReviveProtectionSeconds = 1.5;

        /// <summary>Damage per upgrade stage.</summary>
        static readonly float[] Pickaxe = { 6f, 6.3f, 6.9f };
        static readonly float[] Shovel = { 4f, 4.2f, 4.6f };
        static readonly float[] Axe = { 9f, 9.45f, 10.35f };
        static readonly float[] Sword = { 10f, 12.5f, 15f };
        /// <summary>
        /// Matches the sword's index in FinalWeaponDamage; the presenter uses it for bandit hit
        /// sounds.
        /// </summary>
        public const int SwordWeapon = 4;
        public const uint MaxWeaponStage = 2u;

        public static float FinalWeaponDamage(int weapon, uint stage)
        {
            // Stages above the last are clamped, so stage 7 deals the stage-2 damage, for example
            // a sword at 15.
            int index = (int)Math.Min(stage, MaxWeaponStage);
            return weapon switch
            {
                0               => 1f,
                1               => Pickaxe[index],
                2               => Shovel[index],
                3               => Axe[index],
                SwordWeapon     => Sword[index],
                _               => 0f
            };
        }

        /// <summary>
        /// Applies one already-validated hit against authoritative HP. A target already at zero
        /// is a miss; a hit inside the protection window is guarded and changes nothing.
        /// </summary>
        public static HitOutcome ApplyHit(float hp, float damage, double protectedUntil, double hitAt)
        {
            // Dead or non-finite HP is a miss, reported with HP floored at zero.
            if (hp <= 0f || !float.IsFinite(hp))
                return new HitOutcome(HitResult.Miss, 0f, Math.Max(0f, hp));
            // Protection is checked before damage, so even a zero-damage hit inside the window
            // reads as guarded.
            if (hitAt < protectedUntil)
                return new HitOutcome(HitResult.Guarded, 0f, hp);
            if (damage <= 0f || !float.IsFinite(damage))
                return new HitOutcome(HitResult.Miss, 0f, hp);

            // Overkill clamps HP at zero but reports the full damage, for example 10 damage on 4
            // HP gives Killed, 10 and 0.
            float after = Math.Max(0f, hp - damage);
            return new HitOutcome(after <= 0f ? HitResult.Killed : HitResult.Hit, damage, after);
        }
    }
}
