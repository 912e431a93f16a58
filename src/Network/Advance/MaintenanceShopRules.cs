/*
 * Loads the maintenance shop's cart and horse rules once from the JSON text resource
 * "StageData/advance" and caches them for every later query. The public price and unlock lookups
 * scan that cache by cart kind or horse stage. A kind or stage with no rule gets price and segment
 * values of 0 and is never reported as unlocked. When the resource or its `maintenanceShop`
 * section can't be read, an error is logged and an empty rule set is cached in its place.
 */
using System;
using CallaDex.Cart;

namespace CallaDex.Network.Advance
{
    public static class MaintenanceShopRules
    {
        /// <summary>
        /// Stays null until the first read of `Rules`; after that it is never null, because a
        /// failed load stores an empty `Shop`.
        /// </summary>
        private static Shop rules;

        private static Shop Rules
        {
            get
            {
                if (rules != null)
                {
                    return rules;
                }

                // The resource loads only on a cache miss, so later reads in the same session
                // reuse this result.
                var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("StageData/advance");
                rules = asset != null
                    ? UnityEngine.JsonUtility.FromJson<Data>(asset.text)?.maintenanceShop
                    : null;
                // Both arrays must be present, since the lookups below enumerate them without null
                // checks.
                if (rules?.carts != null && rules.horses != null)
                {
                    return rules;
                }

                UnityEngine.Debug.LogError("MaintenanceShopRules: advance.json 의 maintenanceShop 을 읽지 못했다.");
                // Caching the empty set stops the load and the error log from repeating on every
                // call, and the lookups then just find no match.
                var empty = new Shop { carts = Array.Empty<CartRule>(), horses = Array.Empty<HorseRule>() };
                rules = empty;
                return empty;
            }
        }

        /// <summary>
        /// Linear scan that returns the first rule whose `kind` equals the enum's integer value, so
        /// with duplicate kinds the earlier entry wins; returns null when none match.
        /// </summary>
        private static CartRule Cart(CartKind kind)
        {
            foreach (var c in Rules.carts)
            {
                if (c.kind == (int)kind)
                {
                    return c;
                }
            }

            return null;
        }

        private static HorseRule Horse(int stage)
        {
            foreach (var c in Rules.horses)
            {
                if (c.stage == stage)
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// A missing rule gives 0 here, but `IsCartUnlocked` treats the same case as locked, so
        /// callers should not read a 0 unlock segment as "unlocked from the start".
        /// </summary>
        public static int CartPrice(CartKind kind) => Cart(kind)?.price ?? 0;
        public static int CartUnlockSegment(CartKind kind) => Cart(kind)?.unlockSegment ?? 0;
        public static int CartUpgradePrice(CartKind kind) => Cart(kind)?.upgradePrice ?? 0;
        public static int CartUpgradeUnlockSegment(CartKind kind) => Cart(kind)?.upgradeUnlockSegment ?? 0;
        public static int HorsePrice(int stage) => Horse(stage)?.price ?? 0;
        public static int HorseUnlockSegment(int stage) => Horse(stage)?.unlockSegment ?? 0;
        /// <summary>
        /// This is the number of horse entries, not the largest `stage` value in them.
        /// </summary>
        public static int MaxHorseStage => Rules.horses.Length;

        public static bool IsCartUnlocked(CartKind kind, int completedSegments)
        {
            var r = Cart(kind);
            // The bound is inclusive: with `unlockSegment` 3, a `completedSegments` of 3 returns
            // true and 2 returns false.
            return r != null && completedSegments >= r.unlockSegment;
        }

        public static bool IsCartUpgradeUnlocked(CartKind kind, int completedSegments)
        {
            var r = Cart(kind);
            // An `upgradePrice` of 0 or less means the cart has no upgrade, whatever its unlock
            // segment is.
            return r != null && r.upgradePrice > 0 && completedSegments >= r.upgradeUnlockSegment;
        }

        /// <summary>
        /// In a demo build every horse stays locked, whatever the rules or progress say.
        /// </summary>
        public static bool IsHorseUnlocked(int stage, int completedSegments)
            => !Core.DemoBuild.Enabled
               && Horse(stage) is { } r
               && completedSegments >= r.unlockSegment;

        /// <summary>
        /// Field names must match the JSON keys exactly, because JsonUtility maps public fields by
        /// name.
        /// </summary>
        [Serializable]
        private sealed class CartRule
        {
            public int kind;
            public int price;
            public int unlockSegment;
            public int upgradePrice;
            public int upgradeUnlockSegment;
        }

        [Serializable]
        private sealed class HorseRule
        {
            public int stage;
            public int price;
            public int unlockSegment;
        }

        [Serializable]
        private sealed class Shop
        {
            public CartRule[] carts;
            public HorseRule[] horses;
        }

        [Serializable]
        private sealed class Data
        {
            public Shop maintenanceShop;
        }
    }
}
