namespace CallaDex.Cosmetics
{
    // One place for the Korean slot names every label and line of feedback shares.
    public static class CosmeticSlotNames
    {
        /// <summary>
        /// Unknown slots fall back to the enum name.
        /// </summary>
        public static string Korean(CosmeticSlot slot)
        {
            switch (slot)
            {
                case CosmeticSlot.Head: return "머리";
                case CosmeticSlot.Face: return "얼굴";
                case CosmeticSlot.Body: return "몸";
                case CosmeticSlot.Back: return "등";
                default: return slot.ToString();
            }
        }
    }
}
