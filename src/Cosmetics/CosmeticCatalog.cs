using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // 상점에 올릴 외관 품목 목록. 품목은 ID로 찾는다.
    [CreateAssetMenu(menuName = "CallaDex/Cosmetic Catalog", fileName = "CosmeticCatalog")]
    public class CosmeticCatalog : ScriptableObject
    {
        [Tooltip("상점에 뜨는 순서대로. 부위가 섞여 있어도 된다.")]
        [SerializeField] private List<CosmeticItemDefinition> items = new List<CosmeticItemDefinition>();

        /// <summary>
        /// Built on the first Find; not serialized, so it is rebuilt after load.
        /// </summary>
        private Dictionary<string, CosmeticItemDefinition> byId;

        // Resources의 연결 에셋이 가리키는 기본 카탈로그. 없으면 null이다.
        public static CosmeticCatalog Default =>
            Resources.Load<CosmeticCatalogReference>(CosmeticCatalogReference.ResourcePath)?.Catalog;

        public IReadOnlyList<CosmeticItemDefinition> Items => items;

        // 처음 찾을 때 ID 색인을 만들어 두고 이후에는 색인으로 찾는다.
        public CosmeticItemDefinition Find(string itemId)
        {
            if (string.IsNullOrEmpty(itemId))
            {
                return null;
            }
            if (byId == null)
            {
                byId = new Dictionary<string, CosmeticItemDefinition>(items.Count);
                foreach (var item in items)
                {
                    if (item != null && !string.IsNullOrEmpty(item.ItemId))
                    {
                        // A later item with the same ID replaces an earlier one; entries with a
                        // null item or empty ID are left out.
                        byId[item.ItemId] = item;
                    }
                }
            }
            return byId.TryGetValue(itemId, out var found) ? found : null;
        }

        // 목록이 바뀐 뒤 호출해 ID 색인을 다시 만들게 한다.
        public void InvalidateLookup()
        {
            byId = null;
        }

        /// <summary>
        /// Editor edits to the list drop the stale index.
        /// </summary>
        private void OnValidate()
        {
            InvalidateLookup();
        }
    }
}
