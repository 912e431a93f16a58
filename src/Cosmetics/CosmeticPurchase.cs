using System.Collections.Generic;
using CallaDex.Cart;

namespace CallaDex.Cosmetics
{
    // Making a draft real: charge the points, record what was bought, and put
    // the result on the character.
    public static class CosmeticPurchase
    {
        /// <summary>
        /// Returns false without charging or changing anything on missing arguments or too few
        /// points. Once paid, every draft item is granted, then the worn outfit is replaced.
        /// </summary>
        public static bool TryApply(
            PlayerCosmetics wearer,
            CosmeticOutfitDraft draft,
            UpgradePointWallet wallet)
        {
            if (wearer == null || draft == null || wallet == null)
            {
                return false;
            }
            if (!wallet.TrySpend(draft.PurchaseCost(wearer)))
            {
                return false;
            }
            // Snapshot of the draft's items.
            var purchased = new List<CosmeticItemDefinition>(draft.Items);
            foreach (CosmeticItemDefinition item in purchased)
            {
                // Grants cover the whole draft, already-owned items included.
                wallet.GrantCosmetic(item.ItemId);
                wearer.GrantOwnership(item);
            }

            // The draft is the outfit: whatever is worn but not in it comes off.
            foreach (CosmeticSlot slot in System.Enum.GetValues(typeof(CosmeticSlot)))
            {
                if (wearer.GetEquipped(slot) != null && !purchased.Contains(wearer.GetEquipped(slot)))
                {
                    wearer.Unequip(slot);
                }
            }
            foreach (CosmeticItemDefinition item in purchased)
            {
                wearer.TryEquip(item);
            }
            return true;
        }
    }
}
