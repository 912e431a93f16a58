/*
 * Pure helpers for the boss bar: the phases in which it shows, a fill fraction clamped to 0..1,
 * and "hp / max" text with both values rounded up.
 */
using System.Globalization;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.UI {
    /// <summary>
    /// 서버 위상과 정확한 분자/분모의 표시만 담당한다. 전투 상태는 변경하지 않는다.
    /// </summary>
    public static class BossHealthDisplayRules {
        public static bool ShouldShow(BossPhase phase) {
            return phase == BossPhase.Waking || phase == BossPhase.Awake;
        }

        public static float Fraction(float hp, float max) {
            return max > 0f ? Mathf.Clamp01(hp / max) : 0f;
        }

        /// <summary>
        /// Rounding up keeps a living boss from showing 0. For example, 0.3 hp shows as "1".
        /// </summary>
        public static string Text(float hp, float max) {
            return Mathf.CeilToInt(hp).ToString(CultureInfo.InvariantCulture) + " / " +
                   Mathf.CeilToInt(max).ToString(CultureInfo.InvariantCulture);
        }
    }
}
