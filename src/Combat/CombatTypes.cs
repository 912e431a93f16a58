/*
 * Shared combat enums, weapon numbers and the world interfaces combat code goes through. Through
 * them it reads weapons, positions, candidates and obstacles, applies hits to bandits and bosses,
 * and queues due behaviours and damage. They also cover stuns, slows, bandit reactions and player
 * dodges.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Combat
{
    /// <summary>
    /// Numbering starts at 1, so a default ArrowEnd value of 0 has no name.
    /// </summary>
    public enum ArrowEnd : int { Hit = 1, Blocked = 2, Ground = 3, Expired = 4 }
    public enum AttackInputKind : int { Combat = 0, Air = 1 }
    public enum AttackVerdict : int { Approved = 0, Rejected = 1 }
    public enum BowSound : int { Draw = 0, FullDraw = 1, Release = 2, Embed = 3 }
    public enum CombatDeathCause : int { Combat = 0, Bomb = 1 }
    public enum CombatFeedbackSound : int { None = 0, Hit = 1, Guard = 2, Kill = 3 }
    public enum CombatTargetKind : int { Enemy = 0, Player = 1, Boss = 2 }
    /// <summary>
    /// Hit is 0, so a default HitResult reads as Hit.
    /// </summary>
    public enum HitResult : int { Hit = 0, Guarded = 1, Killed = 2, Miss = 3 }

    /// <summary>
    /// Weapon numbers as CombatEvent.Weapon carries them; they follow ToolType, so 0 is bare hands.
    /// </summary>
    public static class WeaponKind
    {
        public const int Pickaxe = 1;
        public const int Shovel = 2;
        public const int Axe = 3;
        public const int Sword = 4;
        public const int Bow = 5;
    }

    public interface IArrowCombatWorld
    {
        bool IsArrowTerrainBlocked(int x, int y);
        void CollectArrowObstacles(ArrowObstacleField into);
    }

    public interface IBanditCombatWorld
    {
        /// <summary>
        /// Position, yaw, target and hp all come back through out parameters alongside the bool
        /// result.
        /// </summary>
        bool TryGetBanditCombatState(ulong banditId, out StrikePoint position, out double yaw, out ulong targetClientId, out float hp);
        bool TryApplyBanditHit(ulong banditId, float damage, double hitAt, out HitOutcome outcome);
        void ReleaseBanditTargets(ulong playerId);
    }

    public interface IBanditRetaliationWorld
    {
        void ReactToBanditHit(ulong banditId, ulong attacker, double hitAt);
    }

    public interface IBanditSlowWorld
    {
        void SlowBandit(ulong banditId, ulong effectId, float rate, double until, ulong replaces);
    }

    public interface IBossCombatWorld
    {
        bool TryApplyBossHit(ulong bossId, ulong attacker, float damage, double hitAt, out HitOutcome outcome);
    }

    public interface ICombatBehaviorWorld
    {
        /// <summary>
        /// Behaviours due by now are added to the supplied queue as actions rather than run here.
        /// </summary>
        void QueueDueBehaviors(double now, EventQueue<Action> events);
    }

    public interface ICombatDamageWorld
    {
        /// <summary>
        /// Damage is queued as Func&lt;Action&gt;, so each queued item yields a further action when
        /// invoked; the authority is passed in.
        /// </summary>
        void QueueDueDamage(double now, CombatAuthority authority, EventQueue<Func<Action>> events);
    }

    public interface ICombatStuns
    {
        bool Stunned(CombatantKind kind, ulong id, double at);
        bool TryStun(CombatantRef subject, ulong cause, double at);
        /// <summary>
        /// Unlike the bool-returning stuns, a slow returns a TimedEffect and reports an id through
        /// replaced.
        /// </summary>
        TimedEffect TrySlow(CombatantRef subject, ulong cause, double at, out ulong replaced);
        bool TryChargeStun(CombatantRef subject, ulong cause, double at);
        void ClearCombatEffects(CombatantKind kind, ulong id);
    }

    public interface ICombatTarget
    {
        CombatTargetKind Kind { get; }
        bool IsCombatAlive { get; }
    }

    public interface ICombatWorld
    {
        bool TryGetAttackWeapon(ulong playerId, out int weapon);
        bool TryGetPosition(ulong playerId, out StrikePoint position);
        /// <summary>
        /// Appends into a caller-supplied list instead of returning a new one.
        /// </summary>
        void CollectCandidates(List<StrikeCandidate> into);
        bool IsStrikeBlocked(int x, int y);
    }

    public interface IPlayerDodgeWorld
    {
        bool IsDodging(ulong playerId, double hitAt);
    }
}
