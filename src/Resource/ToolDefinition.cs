using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 도구 한 종류의 정의 자산.
    ///
    /// 역할 구분(<see cref="ToolType"/>), HUD 이름, 채집 속도 배수를 인스펙터에서 채운다.
    /// </summary>
    [CreateAssetMenu(menuName = "DraviVan/Tool Definition", fileName = "ToolDefinition")]
    public class ToolDefinition : ScriptableObject
    {
        [SerializeField] private ToolType toolType = ToolType.Pickaxe;

        [Tooltip("HUD에 띄울 이름. 곡괭이 / 삽 / 도끼.")]
        [SerializeField] private string displayName = "곡괭이";

        /// <summary>
        /// Min 0.1 keeps the multiplier positive.
        /// </summary>
        [Tooltip("[ASSUMPTION] 채집 속도 배수. 1이면 자원 정의의 채집 시간 그대로. 플레이테스트로 교정한다.")]
        [SerializeField, Min(0.1f)] private float gatherSpeedMultiplier = 1f;

        public ToolType ToolType => toolType;
        public string DisplayName => displayName;

        /// <summary>
        /// 채집 속도 배수.
        /// </summary>
        public float GatherSpeedMultiplier => gatherSpeedMultiplier;
    }
}
