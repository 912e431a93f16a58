using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Items
{
    /// <summary>아이템 하나의 종류(에셋).
    /// <para>메서드는 두지 않는다 — 이 에셋이 담는 값은 다른 클래스가 읽는다.</para></summary>
    [CreateAssetMenu(menuName = "CallaDex/Item Definition", fileName = "ItemDefinition")]
    public class ItemDefinition : ScriptableObject
    {
        /// <summary>moodBonus의 기본값.</summary>
        public const float DefaultMoodBonus = 20f;

        /// <summary>공물 표와 맞춰 보는 시트의 아이템 id.</summary>
        [Header("공물 마스터 시트")]
        [SerializeField]
        private string sheetId;

        [SerializeField]
        [TextArea]
        private string description;
        [SerializeField]
        [TextArea]
        private string notes;
        [SerializeField]
        private string rarity;
        [SerializeField]
        [Min(0)]
        private int value;
        [SerializeField]
        [Min(0)]
        private int breadPrice;
        [SerializeField]
        [Min(0f)]
        private float searchSeconds;
        [SerializeField]
        private bool mobDrop;
        /// <summary>
        /// A Loot item is never returned by RollChestLootTicket while this flag is off, whatever
        /// its tribute weight.
        /// </summary>
        [SerializeField]
        private bool chestDrop;
        /// <summary>
        /// Range 0 to 1 is only enforced by the inspector; ItemCatalog's chest roll does not read
        /// this field.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float mobProbability;
        [SerializeField]
        [Range(0f, 1f)]
        private float chestProbability;

        public string SheetId => sheetId;
        public string Description => description;
        public string Notes => notes;
        public string Rarity => rarity;
        public int Value => value;
        public int BreadPrice => breadPrice;
        public float SearchSeconds => searchSeconds;
        public bool MobDrop => mobDrop;
        public bool ChestDrop => chestDrop;
        public float MobProbability => mobProbability;
        public float ChestProbability => chestProbability;

        /// <summary>HUD 안내 문구에 쓸 이름. 돌 / 모래 / 나무 / 곡괭이 / 삽 / 도끼 / 도로 타일.</summary>
        [Tooltip("HUD 안내 문구에 쓸 이름. 돌 / 모래 / 나무 / 곡괭이 / 삽 / 도끼 / 도로 타일.")]
        [SerializeField]
        private string displayName = "돌";

        /// <summary>줍기·드롭 분기를 가르는 부류.</summary>
        [Tooltip("줍기·드롭 분기를 가르는 부류.")]
        [SerializeField]
        private ItemCategory category;

        /// <summary>여러 개를 한 덩이로 겹쳐 들 수 있는지. 도구는 끈다.</summary>
        [Tooltip("여러 개를 한 덩이로 겹쳐 들 수 있는지. 도구는 끈다.")]
        [SerializeField]
        private bool stackable;

        /// <summary>한 덩이에 담을 수 있는 최대 개수. 자원은 소지 한도와 맞춘다.</summary>
        [Tooltip("한 덩이에 담을 수 있는 최대 개수. 자원은 소지 한도와 맞춘다.")]
        [SerializeField]
        [Min(1)]
        private int maxStack = 1;

        [Tooltip("인벤토리 UI에 띄울 아이콘.")]
        [SerializeField]
        private Sprite icon;

        [Tooltip("월드에 놓을 때 쓸 프리팹. ItemSpawner가 이걸 만든다.")]
        [SerializeField]
        private GameObject worldPrefab;

        /// <summary>category가 Resource일 때만 유효. 소지·투입 규칙이 이 값을 쓴다.</summary>
        [Tooltip("category가 Resource일 때만 유효. 소지·투입 규칙이 이 값을 쓴다.")]
        [SerializeField]
        private ResourceType resourceType;

        /// <summary>category가 Tool일 때만 유효. 채집 가능 판정이 이 값을 쓴다.</summary>
        [Tooltip("category가 Tool일 때만 유효. 채집 가능 판정이 이 값을 쓴다.")]
        [SerializeField]
        private ToolType toolType;

        /// <summary>손에 표시할 메시 전용 프리팹. 콜라이더와 아이템 스크립트 없이 만든다.</summary>
        [Tooltip("손에 표시할 메시 전용 프리팹. 콜라이더와 아이템 스크립트 없이 만든다.")]
        [SerializeField]
        private GameObject heldVisualPrefab;

        /// <summary>category가 Loot일 때만 유효. 왕에게 바쳤을 때 기분 변화량이다. 음수이면 감소한다. 0이면 기분을 바꾸지 않는다.</summary>
        [Tooltip("category가 Loot일 때만 유효. 왕에게 바쳤을 때 기분 변화량이다. "
            + "음수이면 감소한다. 0이면 기분을 바꾸지 않는다.")]
        [SerializeField]
        private float moodBonus = DefaultMoodBonus;

        public string DisplayName => displayName;

        public ItemCategory Category => category;

        public bool Stackable => stackable;

        public int MaxStack => maxStack;

        public Sprite Icon => icon;

        public GameObject WorldPrefab => worldPrefab;

        public GameObject HeldVisualPrefab => heldVisualPrefab;

        public ResourceType ResourceType => resourceType;

        public ToolType ToolType => toolType;

        public float MoodBonus => moodBonus;
    }
}
