namespace CallaDex.Core
{
    /// <summary>
    /// 땅에 쌓이는 자원·도로 타일 뭉치와 손에 담는 양의 규칙.
    /// </summary>
    public static class StackRules
    {
        /// <summary>One ground pile holds at most this many; 7 dropped becomes 3, 3 and 1.</summary>
        public const int PileLimit = 3;

        public readonly struct DropResolution
        {
            /// <summary>How many of the incoming pieces join the existing pile.</summary>
            public int MergeAmount { get; }

            public DropResolution(int mergeAmount)
            {
                MergeAmount = mergeAmount;
            }
        }

        /// <summary>
        /// Pieces join a pile of the same stack only up to PileLimit; a full pile, another stack
        /// or nothing to add merges 0.
        /// </summary>
        public static DropResolution ResolveDrop(int incoming, int existing, bool sameStack)
        {
            if (!sameStack || incoming <= 0) return new DropResolution(0);
            return new DropResolution(System.Math.Max(0, System.Math.Min(incoming, PileLimit - existing)));
        }

        public static bool IsResource(ResourceType type)
        {
            return type == ResourceType.Stone || type == ResourceType.Sand || type == ResourceType.Wood;
        }

        /// <summary>The number of piles <paramref name="amount"/> splits into at <paramref name="limit"/> each.</summary>
        public static int StackCount(int amount, int limit)
        {
            return (amount + limit - 1) / limit;
        }

        /// <summary>
        /// How much of a ground pile the hands take: nothing while they hold another resource,
        /// else as much as the free capacity allows.
        /// </summary>
        public static int ResolvePickupAmount(ResourceType? heldType, int heldAmount, int capacity,
            ResourceType itemType, int itemAmount)
        {
            if (itemAmount <= 0 || heldAmount > 0 && heldType.HasValue && heldType.Value != itemType) return 0;
            return System.Math.Max(0, System.Math.Min(itemAmount, capacity - heldAmount));
        }
    }
}
