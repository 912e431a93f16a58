/*
 * Maps an upgrade offer to a prefab path under the Resources folder and instantiates that prefab
 * under a given parent. Optional offers choose the prefab by cart kind and other offers by upgrade
 * id; values with no match give no path.
 */
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 부품 카드의 눈에 보이는 부품. 업그레이드 선택에 맞는 프리팹을 리소스에서 불러옵니다.
    /// </summary>
    public static class CartUpgradePartVisual
    {
        public const string ResourceFolder = "CartUpgradeParts/";

        public static string ResourcePath(CartUpgradeSelection offer)
        {
            // An invalid offer yields no path, so Build returns null for it without logging.
            if (!offer.Valid) return null;
            string stem;
            if (offer.Optional)
            {
                stem = (CartKind)offer.Kind switch
                {
                    CartKind.Converter => "ConverterAssembly",
                    CartKind.Destruction => "BombPressAssembly",
                    CartKind.Slot => "LuckyReelAssembly",
                    CartKind.Stop => "BrakeAssembly",
                    _ => null,
                };
            }
            else
            {
                stem = (CartUpgradeId)offer.Key switch
                {
                    CartUpgradeId.CombineCapacity => "RawMaterialRack",
                    CartUpgradeId.CraftCapacity => "RoadStorageRack",
                    CartUpgradeId.CraftEfficiency => "CraftingPress",
                    _ => null,
                };
            }
            return stem == null ? null : ResourceFolder + stem;
        }

        /// <summary>
        /// 이 업그레이드 카드의 부품을 만듭니다. 경로나 부모가 없거나 리소스를 찾지 못하면
        /// null입니다.
        /// </summary>
        public static GameObject Build(CartUpgradeSelection offer, Transform parent)
        {
            string path = ResourcePath(offer);
            if (path == null || parent == null) return null;

            // Resources.Load resolves the path relative to a Resources folder; a missing asset is
            // logged as an error and yields null.
            var original = Resources.Load<GameObject>(path);
            if (original == null)
            {
                Debug.LogError("Missing upgrade part: " + path);
                return null;
            }
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // parent instead of preserving its world placement.
            return Object.Instantiate(original, parent, false);
        }
    }
}
