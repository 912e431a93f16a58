using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 게임이 제공하는 업그레이드 카탈로그. 종류별로 에셋을 따로 두지 않고
    /// <see cref="CartUpgradeDefinition"/> 목록 하나로 둔다.
    ///
    /// 새 업그레이드는 정의 에셋을 만들어 여기에 끼워 넣으면 끝이다.
    ///
    /// 에디터에서 Assets 우클릭 &gt; Create &gt; CallaDex &gt; Cart Upgrade Catalog
    /// </summary>
    [CreateAssetMenu(menuName = "CallaDex/Cart Upgrade Catalog", fileName = "CartUpgradeCatalog")]
    public class CartUpgradeCatalog : ScriptableObject
    {
        [Tooltip("상점에 노출할 순서 그대로 넣는다.")]
        [SerializeField] private CartUpgradeDefinition[] upgrades = System.Array.Empty<CartUpgradeDefinition>();

        public IReadOnlyList<CartUpgradeDefinition> Upgrades => upgrades;
        public int Count => upgrades?.Length ?? 0;

        /// <summary>
        /// Linear scan in shop order; with duplicate ids the first entry wins, and null entries are
        /// skipped.
        /// </summary>
        public bool TryGet(CartUpgradeId id, out CartUpgradeDefinition definition)
        {
            for (int i = 0; i < Count; i++)
            {
                CartUpgradeDefinition candidate = upgrades[i];
                if (candidate != null && candidate.Id == id)
                {
                    definition = candidate;
                    return true;
                }
            }

            definition = null;
            return false;
        }
    }
}
