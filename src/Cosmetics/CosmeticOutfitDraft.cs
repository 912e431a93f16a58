using System.Collections.Generic;

namespace CallaDex.Cosmetics
{
    // The customisation shop's working copy of a guest's clothes.
    //
    // Nothing here touches a character or a wallet: the shop preview shows
    // the draft, the purchase prices its contents, and only a paid purchase
    // takes effect. A draft may therefore hold items its owner does not own
    // yet — the purchase charges them.
    public sealed class CosmeticOutfitDraft
    {
        /// <summary>
        /// At most one item per equipment slot; Back and Face share one key.
        /// </summary>
        private readonly Dictionary<CosmeticSlot, CosmeticItemDefinition> selected =
            new Dictionary<CosmeticSlot, CosmeticItemDefinition>();

        // Back items share the Face slot, so only one of the two is held at once.
        public static CosmeticSlot EquipmentSlot(CosmeticSlot slot)
            => slot == CosmeticSlot.Back ? CosmeticSlot.Face : slot;

        /// <summary>
        /// Back and Face lookups return the same entry.
        /// </summary>
        public CosmeticItemDefinition Get(CosmeticSlot slot)
        {
            return selected.TryGetValue(EquipmentSlot(slot), out CosmeticItemDefinition item) ? item : null;
        }

        public IEnumerable<CosmeticItemDefinition> Items => selected.Values;

        // Opening the shop over someone already wearing something starts from
        // what they are wearing.
        public void Load(PlayerCosmetics wearer)
        {
            selected.Clear();
            if (wearer == null)
            {
                return;
            }
            foreach (KeyValuePair<CosmeticSlot, CosmeticItemDefinition> entry in wearer.EquippedItems)
            {
                Select(entry.Value);
            }
        }

        /// <summary>
        /// Replaces whatever held the same equipment slot; null is ignored.
        /// </summary>
        public void Select(CosmeticItemDefinition item)
        {
            if (item != null)
            {
                selected[EquipmentSlot(item.Slot)] = item;
            }
        }

        public void Clear(CosmeticSlot slot)
        {
            selected.Remove(EquipmentSlot(slot));
        }

        public void ClearAll()
        {
            selected.Clear();
        }

        // Cost to make the draft real: only what is not already owned counts.
        public int PurchaseCost(PlayerCosmetics wearer)
        {
            int cost = 0;
            foreach (CosmeticItemDefinition item in selected.Values)
            {
                if (wearer == null || !wearer.Owns(item))
                {
                    cost += item.Price;
                }
            }
            return cost;
        }
    }
}
