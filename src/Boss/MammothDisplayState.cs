/*
 * Immutable snapshot of the boss phase, health, current attack with its yaw and timing, and
 * position, as written on the server for display. AttackEndAt is 0 when the constructor is called
 * without it.
 */
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Boss
{
    /// <summary>Server-authored Mammoth display state.</summary>
    public readonly struct MammothDisplayState
    {
        public MammothDisplayState(BossPhase phase, float hp, float maxHp,
            BossAttack attack, BossAttackPhase attackPhase, float attackYaw,
            double attackStartedAt, double strikeAt, Vector3 position, double attackEndAt = 0)
        {
            Phase = phase; Hp = hp; MaxHp = maxHp; Attack = attack;
            AttackPhase = attackPhase; AttackYaw = attackYaw;
            AttackStartedAt = attackStartedAt; StrikeAt = strikeAt;
            Position = position; AttackEndAt = attackEndAt;
        }

        public readonly BossPhase Phase;
        public readonly float Hp;
        public readonly float MaxHp;
        public readonly BossAttack Attack;
        public readonly BossAttackPhase AttackPhase;
        public readonly float AttackYaw;
        public readonly double AttackStartedAt;
        public readonly double StrikeAt;
        public readonly double AttackEndAt;
        public readonly Vector3 Position;
    }
}
