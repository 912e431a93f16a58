/*
 * Loads the shop registration from a Resources JSON asset on first access and caches it. It then
 * adapts the candidate filters to the live cart roster and upgrade manager. Each collector passes
 * lambdas that cast between int and CartKind or CartUpgradeId. It then removes offers the scene
 * cannot deliver: carts with no prefab in the roster's catalog, and base upgrades whose definition
 * disagrees with the registration.
 */
using CallaDex.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    public static class CartShopCatalog
    {
        public const string ResourcePath = "StageData/cart-shop-registration";
        /// <summary>
        /// The empty fallback from a failed load is cached as well, so the load error is logged
        /// only on the first access.
        /// </summary>
        private static CartShopRegistration registration;
        public static CartShopRegistration Registration
        {
            get { return registration ?? (registration = Load()); }
        }

        public static void CollectPurchases(CartRoster roster,
            List<CartShopOffer> into)
        {
            into.Clear();
            if (roster == null || roster.Catalog == null) return;
            // Purchases treat a kind as taken when roster.Owns reports it.
            CartShopCandidates.CollectPurchases(Registration,
                roster.CompletedSegments, kind => roster.Owns((CartKind)kind), into);
            // Demo builds sell only the stone (Combine) and forge (Craft) carts.
            if (DemoBuild.Enabled)
                into.RemoveAll(offer => offer.Kind != (int)CartKind.Combine &&
                    offer.Kind != (int)CartKind.Craft);
            RemoveMissingPrefabs(roster.Catalog, into);
        }

        public static void CollectUpgrades(CartRoster roster,
            CartUpgradeManager upgrades, List<CartShopOffer> into)
        {
            into.Clear();
            if (roster == null || roster.Catalog == null || upgrades == null) return;
            // Upgrades use roster.Contains for presence. An optional cart counts as upgraded when
            // its upgrade is done or pending, so a pending upgrade is not offered again.
            CartShopCandidates.CollectUpgrades(Registration,
                roster.CompletedSegments, kind => roster.Contains((CartKind)kind),
                id => upgrades.GetTotalLevel((CartUpgradeId)id),
                kind => roster.IsCartUpgraded((CartKind)kind) ||
                    roster.HasPendingCartUpgrade((CartKind)kind), into);
            RemoveMissingPrefabs(roster.Catalog, into);
            // A base upgrade is kept only if all of these hold: the upgrade catalog has its id;
            // the definition targets this offer's cart kind; it defines the target level; and that
            // level's cost equals the registered price. A null catalog drops every base upgrade.
            // Optional upgrades pass through.
            into.RemoveAll(offer =>
            {
                return offer.Type == CartShopOfferType.BaseUpgrade &&
                    (upgrades.Catalog == null ||
                    !upgrades.Catalog.TryGet((CartUpgradeId)offer.UpgradeId,
                        out var definition) || !definition.TargetsCart ||
                    (int)definition.TargetCart != offer.Kind ||
                    !definition.TryGetLevel(offer.TargetLevel, out var level) ||
                    level.Cost != offer.Price);
            });
        }

        private static void RemoveMissingPrefabs(CartCatalog catalog,
            List<CartShopOffer> into)
        {
            into.RemoveAll(offer => !catalog.TryGet((CartKind)offer.Kind,
                out var entry) || entry.Prefab == null);
        }

        private static CartShopRegistration Load()
        {
            // A missing asset, JSON that makes JsonUtility throw ArgumentException, a wrong schema
            // or null carts all reach the error log and return an empty registration.
            var json = Resources.Load<TextAsset>(ResourcePath);
            if (json != null)
            {
                try
                {
                    var loaded = JsonUtility.FromJson<CartShopRegistration>(json.text);
                    if (loaded != null && loaded.schema == 1 &&
                        loaded.carts != null) return loaded;
                }
                catch (ArgumentException) {}
            }
            Debug.LogError("Cart shop registration is missing or invalid. Export it with Tools/Cart/Export Shop Registration.");
            return new CartShopRegistration();
        }
    }
}
