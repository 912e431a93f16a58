using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 업그레이드 하나의 정의: 무엇인지와 단계별 비용·효과. 데이터만 있다.
    ///
    /// 적용 방식(더하기/곱하기)은 이 정의가 아니라 효과 종류에 달려 있다 — 자세한 규칙은
    /// <see cref="CartUpgradeEffectRules"/>. 여기에는 효과 종류만 두고, 방식·항등값·필드명을
    /// 정의마다 적지 않는다. 그러면 정의는 늘어도 규칙은 한 곳에만 있게 된다.
    /// </summary>
    [CreateAssetMenu(menuName = "CallaDex/Cart Upgrade Definition", fileName = "CartUpgradeDefinition")]
    public class CartUpgradeDefinition : ScriptableObject
    {
        [Header("정체성")]
        [Tooltip("저장과 네트워크 동기화가 쓰는 키. 한 카탈로그 안에서 겹치면 안 된다.")]
        [SerializeField] private CartUpgradeId id;
        [Tooltip("상점 UI에 띄울 이름.")]
        [SerializeField] private string displayName = "";

        [Header("효과")]
        [Tooltip("이 업그레이드가 건드리는 수치. 더할지 곱할지는 CartUpgradeEffectRules가 정한다.")]
        [SerializeField] private CartUpgradeEffect effect;
        [Tooltip("한 단계가 수치 둘을 함께 올릴 때 쓰는 두 번째 수치. 없으면 None 으로 둔다.\n" +
                 "제작 수레 강화가 처리 시간과 재고를 함께 올리는 경우가 이것이다 (docs/gdd/시스템_기획서.md 6.2절).")]
        [SerializeField] private CartUpgradeEffect secondaryEffect;

        [Header("대상")]
        [Tooltip("특정 수레의 수치만 올리는지. 마차 속도·왕의 기분처럼 열차 전체에 걸리는\n" +
                 "효과는 끈다. 켜면 targetCart 가 가리키는 수레만 이 업그레이드를 받는다.")]
        [SerializeField] private bool targetsCart;
        [Tooltip("이 업그레이드를 받을 수레. targetsCart 가 꺼져 있으면 무시된다.")]
        [SerializeField] private CartKind targetCart;

        [Tooltip("레벨 1부터 차례대로 넣는다. 배열 길이가 곧 최대 레벨이다.")]
        [SerializeField] private CartUpgradeLevel[] levels = System.Array.Empty<CartUpgradeLevel>();

        public CartUpgradeId Id => id;
        public string DisplayName => displayName;
        public CartUpgradeEffect Effect => effect;
        public CartUpgradeEffect SecondaryEffect => secondaryEffect;
        public bool TargetsCart => targetsCart;
        public CartKind TargetCart => targetCart;
        /// <summary>
        /// The mode depends only on the primary effect; the secondary effect is looked up on its
        /// own in GetEffectValue.
        /// </summary>
        public CartUpgradeApplyMode ApplyMode => CartUpgradeEffectRules.GetApplyMode(effect);

        /// <summary>이 업그레이드가 주거나 보조 효과로 이 수치를 건드리는가.</summary>
        public bool AppliesTo(CartUpgradeEffect target) =>
            target != CartUpgradeEffect.None && (effect == target || secondaryEffect == target);

        public int MaxLevel => levels?.Length ?? 0;

        public bool HasLevel(int level) => level >= 1 && level <= MaxLevel;

        public bool TryGetLevel(int level, out CartUpgradeLevel upgradeLevel)
        {
            // Level is 1-based: level 1 reads levels[0]; 0 or any level past the array yields
            // null.
            upgradeLevel = HasLevel(level) ? levels[level - 1] : null;
            return upgradeLevel != null;
        }

        /// <summary>
        /// 지금 레벨에서 한 단계 더 올리는 값. 올릴 단계가 없으면 false 다.
        /// </summary>
        public bool TryGetUpgradeCost(int currentLevel, out int cost)
        {
            // Cost is for the next level, e.g. current 2 reads levels[2]; at max level there is no
            // cost.
            if (!TryGetLevel(currentLevel + 1, out CartUpgradeLevel next))
            {
                cost = 0;
                return false;
            }

            cost = next.Cost;
            return true;
        }

        /// <summary>
        /// 지금까지 쓴 업그레이드 포인트의 합. 따로 저장하지 않고 레벨에서 바로 계산한다.
        /// </summary>
        public int GetCumulativeCost(int level)
        {
            int total = 0;
            // Levels above max are capped, e.g. level 5 on a 3-level upgrade sums only the three
            // costs.
            int capped = Mathf.Min(level, MaxLevel);
            for (int i = 1; i <= capped; i++)
            {
                if (TryGetLevel(i, out CartUpgradeLevel step))
                    total += step.Cost;
            }

            return total;
        }

        /// <summary>
        /// 이 업그레이드의 주 효과의 현재 레벨 값. 레벨이 0 이면 항등값이다.
        /// </summary>
        public float GetEffectValue(int level) => GetEffectValue(effect, level);

        /// <summary>
        /// 이 업그레이드가 <paramref name="target"/> 에 미치는 값. 주 효과면 주 값,
        /// 보조 효과면 보조 값을, 둘 다 아니면 항등값을 돌려준다.
        /// </summary>
        public float GetEffectValue(CartUpgradeEffect target, int level)
        {
            if (!TryGetLevel(level, out CartUpgradeLevel current))
                return CartUpgradeEffectRules.GetIdentityValue(target);

            // Primary is checked first, so if both effects are the same value the secondary value
            // is never returned.
            if (target == effect)
                return current.Value;
            if (target == secondaryEffect)
                return current.SecondaryValue;
            // None and unrelated targets fall back to the identity, leaving the base value
            // unchanged.
            return CartUpgradeEffectRules.GetIdentityValue(target);
        }

        /// <summary>
        /// 기본값에 이 업그레이드의 주 효과를 레벨만큼 적용한 최종값.
        /// 방식은 <see cref="CartUpgradeEffectRules"/> 가 정한다.
        /// </summary>
        public float ApplyTo(float baseValue, int level) =>
            ApplyTo(effect, baseValue, level);

        /// <summary>
        /// <paramref name="target"/> 에 미치는 효과까지 합쳐 적용한 최종값.
        /// </summary>
        public float ApplyTo(CartUpgradeEffect target, float baseValue, int level) =>
            CartUpgradeEffectRules.Apply(target, baseValue, GetEffectValue(target, level));
    }
}
