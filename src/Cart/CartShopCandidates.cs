/*
 * Turns a cart-shop registration into shop offers. It reads no game state directly: ownership and
 * upgrade levels come from delegates the caller passes in. Both public methods clear the output
 * list, then walk the products that ValidProducts accepts. Those products are sorted by kind, so
 * offers come out in ascending kind order. Purchases go to optional carts that are unlocked and
 * not owned. Upgrades go to base-formation carts and owned optional carts, priced at the next
 * level's cost. A null delegate or a negative segment count yields an empty list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    public static class CartShopCandidates
    {
        public static void CollectPurchases(CartShopRegistration registration, int completedSegments,
            Func<int, bool> owns, List<CartShopOffer> into)
        {
            // The list is cleared before the guard, so a rejected call leaves it empty rather than
            // holding stale offers.
            into.Clear();
            if (owns == null || completedSegments < 0) return;
            // Base-formation products are never sold. An optional product with price 80 and
            // unlockSegment 2 is offered once completedSegments reaches 2 and owns(kind) is false,
            // with upgrade id 0 and level 0.
            foreach (var product in ValidProducts(registration))
                if (!product.baseFormation && product.price > 0 &&
                    product.unlockSegment >= 0 && completedSegments >= product.unlockSegment &&
                    !owns(product.kind))
                    into.Add(new CartShopOffer(CartShopOfferType.Purchase,
                        product.kind, 0, 0, product.price, product.displayName));
        }

        public static void CollectUpgrades(CartShopRegistration registration,
            int completedSegments,
            Func<int, bool> owns,
            Func<int, int> baseLevel,
            Func<int, bool> optionalUpgraded,
            List<CartShopOffer> into)
        {
            into.Clear();
            if (owns == null || baseLevel == null || optionalUpgraded == null ||
                completedSegments < 0) return;
            var products = ValidProducts(registration);
            // Counts each positive upgrade id across all valid products. A base upgrade whose id
            // appears on two products is ambiguous and is skipped further down.
            var baseUpgradeIds = new Dictionary<int, int>();
            foreach (var product in products)
            {
                foreach (var upgrade in product.upgrades ?? Array.Empty<CartShopUpgrade>())
                {
                    if (upgrade != null && upgrade.id > 0)
                        baseUpgradeIds[upgrade.id] = baseUpgradeIds.TryGetValue(
                            upgrade.id, out var count) ? count + 1 : 1;
                }
            }
            foreach (var product in products)
            {
                // Base-formation products are checked whether owned or not; optional ones only
                // once owned.
                if (!product.baseFormation && !owns(product.kind)) continue;
                // Sorting a copy leaves the registration's array untouched. Null entries sort
                // first as -1 and are then skipped.
                var upgrades = new List<CartShopUpgrade>(
                    product.upgrades ?? Array.Empty<CartShopUpgrade>());
                upgrades.Sort(
                    (a, b) => (a != null ? a.id : -1).CompareTo(b != null ? b.id : -1));
                foreach (var upgrade in upgrades)
                {
                    // An upgrade needs a name and a reached unlock segment. It also needs at least
                    // one cost, and every cost must be positive.
                    if (upgrade == null || string.IsNullOrWhiteSpace(upgrade.displayName) ||
                        upgrade.unlockSegment < 0 || completedSegments < upgrade.unlockSegment ||
                        upgrade.costs == null || upgrade.costs.Length == 0 ||
                        Array.Exists(upgrade.costs, cost => cost <= 0)) continue;
                    if (product.baseFormation)
                    {
                        // A base upgrade must have a positive id that appears exactly once in the
                        // whole registration.
                        if (upgrade.id <= 0 || baseUpgradeIds[upgrade.id] != 1) continue;
                    }
                    else if (upgrade.id != 0 || upgrades.Count != 1 || upgrade.costs.Length != 1)
                    {
                        // An optional cart may carry exactly one upgrade, with id 0 and a single
                        // cost, so it is a one-step upgrade.
                        continue;
                    }
                    // The current level indexes the cost table, giving price costs[level] and
                    // target level level+1. With costs {30, 60, 120}, level 1 yields an offer to
                    // level 2 for 60, and level 3 yields nothing. An upgraded optional cart has
                    // level 1, which is past its single cost, so it drops out.
                    var level = product.baseFormation
                        ? baseLevel(upgrade.id)
                        : (optionalUpgraded(product.kind) ? 1 : 0);
                    if (level < 0 || level >= upgrade.costs.Length) continue;
                    into.Add(new CartShopOffer(
                        product.baseFormation
                            ? CartShopOfferType.BaseUpgrade
                            : CartShopOfferType.OptionalUpgrade,
                        product.kind, upgrade.id, level + 1,
                        upgrade.costs[level], upgrade.displayName));
                }
            }
        }

        private static List<CartShopProduct> ValidProducts(CartShopRegistration registration)
        {
            var valid = new List<CartShopProduct>();
            // Only schema 1 is accepted. A null registration, any other schema, or null carts
            // gives an empty list.
            if (registration?.schema != 1 ||
                registration.carts == null) return valid;
            // Kinds are counted first, so a kind listed twice is rejected in every copy, not just
            // the second.
            var kindCounts = new Dictionary<int, int>();
            foreach (var product in registration.carts)
                if (product != null)
                    kindCounts[product.kind] = kindCounts.TryGetValue(
                        product.kind, out var count) ? count + 1 : 1;
            foreach (var product in registration.carts)
            {
                // A product must have a non-negative, unique kind, a name, and a prefab GUID in
                // 32-digit "N" form other than Guid.Empty. Optional products also need a positive
                // price and a non-negative unlock segment.
                if (product == null || product.kind < 0 ||
                    kindCounts[product.kind] != 1 ||
                    string.IsNullOrWhiteSpace(product.displayName) ||
                    (!product.baseFormation &&
                     (product.price <= 0 || product.unlockSegment < 0)) ||
                    !Guid.TryParseExact(product.prefabGuid, "N", out var guid) ||
                    guid == Guid.Empty) continue;
                valid.Add(product);
            }
            valid.Sort((a, b) => a.kind.CompareTo(b.kind));
            return valid;
        }
    }
}
