/*
 * Holds the gathering rules for a kind of resource node: its resource type, tool, time per gather,
 * number of gathers until depletion, payout and acorn reward. GetYieldForCompletedGather maps a
 * completed gather number to its payout. RollAcorns turns a percentile supplied by the caller into
 * an acorn amount. HasCanonicalTool checks the configured tool against ToolResourceMap.
 */
using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// Designer-tunable template describing a resource node's gathering rules.
    ///
    /// One definition can be shared by many nodes; per-node progress lives on ResourceNode.
    /// </summary>
    public class ResourceNodeDefinition : ScriptableObject
    {
        [Header("자원")]
        [SerializeField] private ResourceType resourceType;

        [Tooltip("켜면 중간 채집은 외형만 깎고, 마지막 채집에서만 자원을 지급한다.")]
        [SerializeField] private bool yieldOnlyWhenDepleted;

        [Tooltip("이 자원을 캐는 데 필요한 도구. 곡괭이=돌, 삽=모래, 도끼=나무.")]
        [SerializeField] private ToolType requiredTool = ToolType.Pickaxe;

        [Header("채집")]
        [Tooltip("1회 채집에 걸리는 시간(초). 실제 진행 속도 보정은 S15P21A603-93이 적용한다.")]
        [SerializeField, Min(0.1f)] private float gatherDuration = 1.5f;

        [Tooltip("고갈될 때까지 캘 수 있는 횟수.")]
        [SerializeField, Min(1)] private int gatherCount = 3;

        [Tooltip("자원 지급 시 나오는 수량. 고갈 시 지급이면 덩어리 전체의 산출량이다.")]
        [SerializeField, Min(1)] private int yieldPerGather = 1;

        [Header("완전 채집 시 팀 공용 도토리")]
        [SerializeField, Min(0)] private int acornReward;

        [SerializeField, Min(0)] private int rareAcornReward;
        [SerializeField, Range(0, 100)] private int rareAcornPercent;

        public int AcornReward => acornReward;
        public int RareAcornReward => rareAcornReward;
        public int RareAcornPercent => rareAcornPercent;

        /// <summary>
        /// Takes a roll from 0 to 99 and throws outside that range. A normal reward of 0 gives no
        /// acorns whatever the rare settings are. With a rare percent of 10, rolls 0–9 give the
        /// rare amount and 10–99 the normal one.
        /// </summary>
        public int RollAcorns(int percentile)
        {
            if (percentile < 0 || percentile >= 100)
                throw new ArgumentOutOfRangeException(nameof(percentile));
            if (acornReward <= 0) return 0;
            return percentile < rareAcornPercent
                ? rareAcornReward : acornReward;
        }

        public ResourceType ResourceType => resourceType;
        public ToolType RequiredTool => requiredTool;
        public float GatherDuration => gatherDuration;
        public int GatherCount => gatherCount;
        public int YieldPerGather => yieldPerGather;

        /// <summary>
        /// Counts outside 1..gatherCount pay nothing. In depletion-only mode just the last gather
        /// pays: of 3 gathers, gathers 1 and 2 give 0 and gather 3 gives yieldPerGather.
        /// </summary>
        public int GetYieldForCompletedGather(int completedCount)
        {
            if (completedCount <= 0 || completedCount > gatherCount) return 0;
            if (yieldOnlyWhenDepleted && completedCount != gatherCount) return 0;
            return yieldPerGather;
        }

        public bool HasCanonicalTool =>
            requiredTool == ToolResourceMap.GetRequiredTool(resourceType);
    }
}
