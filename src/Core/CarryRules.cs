namespace CallaDex.Core
{
    /// <summary>
    /// What a player's hands may hold: one resource type at a time, up to the capacity the carry
    /// upgrade allows.
    /// </summary>
    public static class CarryRules
    {
        public static int Capacity(PlayerInfo info) => CarryUpgradeRules.HandLimit(info.InventoryCapacity);

        /// <summary>
        /// Clamped at zero: holding more than the current capacity reads as no room rather than
        /// negative room.
        /// </summary>
        public static int RemainingCapacity(PlayerInfo info) => System.Math.Max(0, Capacity(info) - info.HeldAmount);

        public static bool CanCarry(PlayerInfo info, ResourceType type, int amount)
        {
            if (info == null || amount <= 0) return false;
            // Hands hold one type at a time. A different type is refused until the held amount is
            // back to zero, however much room is left.
            if (info.HeldAmount > 0 && info.HeldResourceType != type) return false;
            return amount <= RemainingCapacity(info);
        }

        public static bool TryCarry(PlayerInfo info, ResourceType type, int amount)
        {
            if (!CanCarry(info, type, amount)) return false;
            info.HeldResourceType = type;
            info.HeldAmount += amount;
            return true;
        }

        public static bool CanConsume(PlayerInfo info, ResourceType type, int amount)
            => info != null && amount > 0 && info.HeldResourceType == type && info.HeldAmount >= amount;

        public static bool TryConsume(PlayerInfo info, ResourceType type, int amount)
        {
            if (!CanConsume(info, type, amount)) return false;
            info.HeldAmount -= amount;
            // Emptied hands lose their type, so the next carry may take any type.
            if (info.HeldAmount == 0) info.HeldResourceType = null;
            return true;
        }
    }
}
