using UnityEngine;

namespace CallaDex.Cosmetics
{
    // Resources 폴더에서 불러와 기본 카탈로그를 가리키는 연결 에셋.
    public sealed class CosmeticCatalogReference : ScriptableObject
    {
        /// <summary>
        /// Path under a Resources folder, without extension; renaming the asset requires changing
        /// this.
        /// </summary>
        public const string ResourcePath = "CosmeticCatalogReference";

        [SerializeField] private CosmeticCatalog catalog;

        public CosmeticCatalog Catalog => catalog;
    }
}
