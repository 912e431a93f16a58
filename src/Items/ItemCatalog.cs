/*
 * An ordered asset list of item definitions. An item's array position is its identity in a
 * Holding: CaptureHolding writes IndexOf and ByIndex turns it back into a definition. Every lookup
 * is a linear scan that returns the first match or null. Chest loot converts a roll into a ticket
 * and walks the cart tribute weights.
 */
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>게임에 존재하는 아이템 종류를 한 곳에 모은 목록. 스폰·캐치가 종류에 맞는 정의를 찾을 때 쓴다.</summary>
    [CreateAssetMenu(menuName = "CallaDex/Item Catalog", fileName = "ItemCatalog")]
    public class ItemCatalog : ScriptableObject
    {
        public const int NoIndex = -1;

        [Tooltip("이 프로젝트에 존재하는 모든 아이템 정의.\n"
            + "순서가 네트워크 규약이다 — 새 항목은 뒤에만 붙인다. 중간에 끼우면 이미 떠 있는 세션에서 "
            + "손에 든 아이템이 엉뚱한 것으로 보인다.")]
        [SerializeField]
        private ItemDefinition[] definitions;

        /// <summary>
        /// Returns the serialized array itself, so writes to it change the catalog.
        /// </summary>
        public ItemDefinition[] Definitions => definitions;

        /// <summary>[0,1) 굴림값을 티켓으로 바꿔 상자 보상을 고른다. 유한하지 않은 값이면 null이다.</summary>
        public ItemDefinition RollChestLoot(float unitRoll) =>
            float.IsFinite(unitRoll)
            ? RollChestLootTicket(Mathf.Min(9999, Mathf.FloorToInt(Mathf.Clamp01(unitRoll) * 10000f)))
            : null;

        /// <summary>[0,10000)의 티켓. 공물 표의 가중치를 차례로 빼서 떨어진 줄의 상자 보상 정의를 준다.</summary>
        public ItemDefinition RollChestLootTicket(int ticket)
        {
            // Tickets outside 0..9999 give null. RollChestLoot caps a roll of exactly 1 at 9999.
            if (ticket < 0 || ticket >= 10000 || definitions == null)
                return null;
            // Subtracts each row's weight in turn, and the first row that drives the ticket
            // negative wins. For example, with weights 6000, 3000 and 1000, ticket 7500 becomes
            // 1500 and then -1500, so the second row is chosen.
            foreach (var row in Cart.SlotCartRules.Current.tributes)
            {
                ticket -= row.weight;
                if (ticket >= 0)
                    continue;
                // The chosen row resolves to the first loot definition with a matching sheet id
                // that is allowed as a chest drop.
                foreach (var definition in definitions)
                    if (definition != null && definition.SheetId == row.sheetId
                        && definition.ChestDrop && definition.Category == ItemCategory.Loot)
                        return definition;
                // A chosen row without a matching definition gives null instead of trying later
                // rows.
                return null;
            }
            // Reached when the weights sum to no more than the ticket.
            return null;
        }

        /// <summary>재료로 찾은 자원 정의.</summary>
        public ItemDefinition ByResource(ResourceType resourceType)
        {
            if (definitions == null) return null;
            foreach (var def in definitions)
                if (def != null && def.Category == ItemCategory.Resource && def.ResourceType == resourceType)
                    return def;
            return null;
        }

        public ItemDefinition ByTool(ToolType toolType)
        {
            if (definitions == null) return null;
            foreach (var def in definitions)
                if (def != null && def.Category == ItemCategory.Tool && def.ToolType == toolType)
                    return def;
            return null;
        }

        /// <summary>정의의 배열 위치. <c>-1</c>은 없음이다.</summary>
        public int IndexOf(ItemDefinition definition)
        {
            // Compares by reference, so a duplicated asset with equal fields does not match.
            if (definition == null || definitions == null) return -1;
            for (var i = 0; i < definitions.Length; i++)
                if (definitions[i] == definition) return i;
            return -1;
        }

        /// <summary>배열 위치. 범위 밖은 null — 판정하는 쪽이 거부로 돌린다.</summary>
        public ItemDefinition ByIndex(int index) =>
            definitions != null && index >= 0 && index < definitions.Length ? definitions[index] : null;

        /// <summary>부류의 첫 정의(검증용)</summary>
        public ItemDefinition ByCategory(ItemCategory category)
        {
            if (definitions == null) return null;
            foreach (var def in definitions)
                if (def != null && def.Category == category) return def;
            return null;
        }
    }
}
