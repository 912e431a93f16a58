/*
 * Asset holding one cosmetic's shop data (id, name, slot, price, icon, description) and what
 * wearing it does: an optional prefab with local position, rotation and scale, and an optional
 * clothing colour. Read-only properties expose every field. When the inspector validates the
 * asset, a blank id is filled from the asset name and a blank display name from the id.
 */
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // One piece a guest can put on: where it goes and what it looks like.
    [CreateAssetMenu(menuName = "CallaDex/Cosmetic Item", fileName = "CosmeticItem")]
    public class CosmeticItemDefinition : ScriptableObject
    {
        [Tooltip("저장·복제에 쓰는 변하지 않는 식별자. 표시 이름을 바꿔도 이건 그대로 둘 것.")]
        [SerializeField] private string itemId = "head_straw_hat";
        [Tooltip("상점 목록과 착용 라벨에 띄울 이름.")]
        [SerializeField] private string displayName = "밀짚 모자";
        [Tooltip("어느 부위에 착용하는지. 같은 부위의 이전 아이템은 저절로 벗겨진다.")]
        [SerializeField] private CosmeticSlot slot;
        [Tooltip("강화 포인트 가격. 0 이면 공짜다.")]
        [SerializeField, Min(0)] private int price = 2;
        [Tooltip("상점 목록에 띄울 아이콘. 비우면 부위 기본 아이콘을 쓴다.")]
        [SerializeField] private Sprite icon;
        [Tooltip("상점 목록에 띄울 한 줄 설명.")]
        [SerializeField] private string description = string.Empty;

        [SerializeField] private GameObject attachmentPrefab;
        [SerializeField] private Vector3 attachmentPosition;
        [SerializeField] private Vector3 attachmentEuler;
        /// <summary>
        /// Defaults to one so a new item attaches at the prefab's own size.
        /// </summary>
        [SerializeField] private Vector3 attachmentScale = Vector3.one;

        [SerializeField] private bool changesClothingColor;
        [SerializeField] private Color clothingColor = Color.white;
        public string ItemId => itemId;
        public string DisplayName => displayName;
        public CosmeticSlot Slot => slot;
        public int Price => price;
        public Sprite Icon => icon;
        public string Description => description;
        public GameObject AttachmentPrefab => attachmentPrefab;
        public Vector3 AttachmentPosition => attachmentPosition;
        public Vector3 AttachmentEuler => attachmentEuler;
        public Vector3 AttachmentScale => attachmentScale;
        public bool ChangesClothingColor => changesClothingColor;
        public Color ClothingColor => clothingColor;
        /// <summary>
        /// False when the item has neither a prefab nor a colour change, so wearing it would show
        /// nothing.
        /// </summary>
        public bool HasVisual => attachmentPrefab != null || changesClothingColor;

        private void OnValidate()
        {
            if (string.IsNullOrWhiteSpace(itemId))
            {
                // The id is filled first so the display-name fallback below can use it.
                itemId = name;
            }
            if (string.IsNullOrWhiteSpace(displayName))
            {
                displayName = itemId;
            }
        }
    }
}
