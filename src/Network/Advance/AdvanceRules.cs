/*
 * Holds the fixed combat and upgrade rule values that both ends share under RulesVersion. For
 * bosses, it reads MammothRules.Current instead of the constants. StunLength checks a reported
 * stun duration against the allowed lengths, and TributeTier maps tribute numbers to a buff tier.
 */
using CallaDex.Boss;
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    public static class AdvanceRules
    {
        public const uint RulesVersion = 26u;
        // 规则值固定在同一代码点；两端比对 RulesVersion，客户端不得依赖配置拿到另一套。
        /// <remarks>普通眩晕时长（秒）；Boss 以 MammothRules.Current.Resistance.stunSeconds 为准。</remarks>
        public const double StunSeconds = 1.0;
        public const double SlowSeconds = 2.0;
        public const float SlowRate = 0.3f;
        public const uint StunStage = 3;
        public const uint StunChancePercent = 25;

        public static uint MaxStage(TeamUpgradeKind kind) => kind switch
        {
            TeamUpgradeKind.Unspecified => 0,
            TeamUpgradeKind.Carry => 1,
            TeamUpgradeKind.Throw => 2,
            _ => 3
        };

        public static double StunSecondsFor(CombatantKind kind) => kind == CombatantKind.Boss
            ? MammothRules.Current.Resistance.stunSeconds : StunSeconds;
        public static double SlowSecondsFor(CombatantKind kind) => kind == CombatantKind.Boss
            ? MammothRules.Current.Resistance.slowSeconds : SlowSeconds;
        public static float SlowRateFor(CombatantKind kind) => kind == CombatantKind.Boss
            ? MammothRules.Current.Resistance.slowRate : SlowRate;
        /// <summary>
        /// Charge 命中各标志可以有独立 Stun 窗口；0 表示该标志不发送 Stun。它与
        /// 普通眩晕时长共存（见 StunLength）。
        /// </summary>
        public static double ChargeStunSecondsFor(CombatantKind kind) => kind switch
        {
            CombatantKind.Player => MammothRules.Current.Attacks.charge.playerStunSeconds,
            CombatantKind.Boss => MammothRules.Current.Attacks.charge.bossStunSeconds,
            _ => 0
        };

        /// <summary>
        /// A duration matches if it is within 0.001 s of the normal stun time, or of the charge
        /// stun time when that is positive. For any kind other than Player or Boss, only 0.999 to
        /// 1.001 passes.
        /// </summary>
        public static bool StunLength(CombatantKind kind, double seconds)
        {
            var charge = ChargeStunSecondsFor(kind);
            return System.Math.Abs(seconds - StunSecondsFor(kind)) <= 0.001
                || charge > 0 && System.Math.Abs(seconds - charge) <= 0.001;
        }
        public static double StunImmunitySecondsFor(CombatantKind kind) => kind == CombatantKind.Boss
            ? MammothRules.Current.Resistance.stunImmunitySeconds : 0;
        /// <summary>
        /// With StunChancePercent at 25, samples 0 to 24 land. So a sample drawn evenly from 0 to
        /// 99 lands one time in four.
        /// </summary>
        public static bool StunLands(uint sample) => sample < StunChancePercent;

        /// <summary>
        /// Recovery above 0 together with a total above 100 gives Ten. Recovery 5 with a total of
        /// exactly 100 still gives None.
        /// </summary>
        public static TributeBuffTier TributeTier(float recovery, float total)
            => recovery <= 0 || total <= 100 ? TributeBuffTier.None : TributeBuffTier.Ten;
    }
}
