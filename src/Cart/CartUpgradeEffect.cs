using System.Collections.Generic;

namespace CallaDex.Cart
{
    /// <summary>업그레이드가 만질 수 있는 수치 (docs/gdd/시스템_기획서.md 6.2~6.5절).</summary>
    public enum CartUpgradeEffect
    {
        /// <summary>효과값이 쓰이지 않는다 — 항등값(더하기면 0, 곱하기면 1)으로 본다. 보조 효과가 비어 있을 때도 이 값을 쓴다.</summary>
        None = 0,

        /// <summary>왕의 마차 속도 배율.</summary>
        CarriageSpeed = 1,

        /// <summary>왕의 기분이 줄어드는 배율.</summary>
        MoodDecayRate = 2,

        /// <summary>제작 수레의 강화당 추가 재고.</summary>
        CartCapacity = 3,

        /// <summary>과살진 함정 수레의 강화당 추가 슬롯.</summary>
        CartSlotCount = 4,

        /// <summary>제작 수레의 조리 시간 배율.</summary>
        CartProcessTime = 5,
    }

    /// <summary>
    /// 효과값을 기본값에 어떻게 적용하는지 (docs/gdd/시스템_기획서.md 6절).
    /// </summary>
    public enum CartUpgradeApplyMode
    {
        /// <summary>효과값만큼 기본값에 더한다.</summary>
        Additive,

        /// <summary>기본값에 효과값을 곱한다.</summary>
        Multiplicative,
    }

    /// <summary>
    /// 효과 종류별 적용 규칙. 새 효과 종류는 여기에만 추가하면 된다.
    /// </summary>
    public static class CartUpgradeEffectRules
    {
        /// <summary>
        /// 종류별 방식. 표에 없는 종류는 더하기로 본다.
        /// </summary>
        private static readonly Dictionary<CartUpgradeEffect, CartUpgradeApplyMode> ApplyModes =
            new Dictionary<CartUpgradeEffect, CartUpgradeApplyMode>
            {
                { CartUpgradeEffect.CarriageSpeed, CartUpgradeApplyMode.Multiplicative },
                { CartUpgradeEffect.MoodDecayRate, CartUpgradeApplyMode.Multiplicative },
                { CartUpgradeEffect.CartProcessTime, CartUpgradeApplyMode.Multiplicative },
                { CartUpgradeEffect.CartCapacity, CartUpgradeApplyMode.Additive },
                { CartUpgradeEffect.CartSlotCount, CartUpgradeApplyMode.Additive },
            };

        /// <summary>
        /// Effects missing from the table, None included, are treated as additive, so their
        /// identity is 0.
        /// </summary>
        public static CartUpgradeApplyMode GetApplyMode(CartUpgradeEffect effect) =>
            ApplyModes.TryGetValue(effect, out CartUpgradeApplyMode mode)
                ? mode
                : CartUpgradeApplyMode.Additive;

        /// <summary>레벨 0 에서 적용했을 때 기본값을 그대로 남기는 값.</summary>
        public static float GetIdentityValue(CartUpgradeEffect effect) =>
            GetApplyMode(effect) == CartUpgradeApplyMode.Multiplicative ? 1f : 0f;

        /// <summary>
        /// Level values are final, not chained: base 10 times a 0.25 multiplier gives 2.5, and base
        /// 3 plus 2 gives 5.
        /// </summary>
        public static float Apply(CartUpgradeEffect effect, float baseValue, float upgradeValue) =>
            GetApplyMode(effect) == CartUpgradeApplyMode.Multiplicative
                ? baseValue * upgradeValue
                : baseValue + upgradeValue;
    }
}
