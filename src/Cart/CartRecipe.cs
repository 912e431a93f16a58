/*
 * Defines an editor-created asset describing one cart's production cycle: which resources and how
 * many of each it needs, how many items it takes from the previous cart, how much it can store per
 * resource type, an optional output item with its amount, and the time one cycle takes. The
 * inspector writes the serialized fields, and the read-only properties expose them unchanged.
 * TryValidate checks that these values agree with each other and reports the first broken rule as
 * a message.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Cart
{
    [CreateAssetMenu(menuName = "CallaDex/Cart/Recipe", fileName = "CartRecipe")]
    public sealed class CartRecipe : ScriptableObject
    {
        [Serializable]
        public struct ResourceInput
        {
            public ResourceType resourceType;
            [Min(0)]
            public int amount;
        }

        [Tooltip("플레이어가 넣어야 하는 재료와 조합 1회분에 드는 개수.")]
        [SerializeField] private List<ResourceInput> resourceInputs = new();

        [Tooltip("앞 수레에서 넘겨받아야 하는 산출물 개수. 조합 수레처럼 앞이 없으면 0.")]
        [SerializeField, Min(0)] private int upstreamInputAmount;
        [Tooltip("재료 종류마다 쌓아둘 수 있는 최대 개수. 조합 요구량과 별개다.")]
        [SerializeField, Min(1)] private int storageCapacity = 3;
        [Tooltip("제작 수레가 내놓는 아이템. 조합 수레는 비워 둔다.")]
        [SerializeField] private ItemDefinition outputDefinition;
        [SerializeField, Min(1)] private int outputAmount = 1;
        [Tooltip("재료가 다 모인 뒤 산출물 1회분이 나오기까지 걸리는 시간(초). 0 이면 즉시.")]
        [SerializeField, Min(0)] private float processDuration;

        public IReadOnlyList<ResourceInput> ResourceInputs => resourceInputs;
        public int UpstreamInputAmount => upstreamInputAmount;
        public int StorageCapacity => storageCapacity;
        public ItemDefinition OutputDefinition => outputDefinition;
        public int OutputAmount => outputAmount;
        public float ProcessDuration => processDuration;

        /// <summary>
        /// Rules are checked in a fixed order and the first failure returns false with its message;
        /// on success error is null. Storage capacity is checked first because the later upstream,
        /// output and per-resource limits are all measured against it.
        /// </summary>
        public bool TryValidate(out string error)
        {
            if (storageCapacity < 1)
            {
                error = "저장 한도는 1개 이상이어야 합니다.";
                return false;
            }
            if (!float.IsFinite(processDuration) || processDuration < 0f)
            {
                error = "처리 시간은 0초 이상의 유한한 값이어야 합니다.";
                return false;
            }
            if (upstreamInputAmount < 0 || upstreamInputAmount > storageCapacity)
            {
                error = "중간 재료 필요량은 0개 이상이며 저장 한도를 넘을 수 없습니다.";
                return false;
            }
            // Because && binds tighter than ||, the capacity cap on outputAmount only applies when
            // an output item is assigned; with no output item, any amount of 1 or more passes.
            if (outputAmount < 1 || outputDefinition != null && outputAmount > storageCapacity)
            {
                error = "출력량은 1개 이상이며 완성품을 저장하는 경우 저장 한도를 넘을 수 없습니다.";
                return false;
            }
            // Entries of the same type are summed in a long, so duplicates share one capacity.
            // With capacity 3 and two Stone entries of 2, the first total is 2 and passes, but the
            // second total is 4 and fails.
            Dictionary<ResourceType, long> totals = new();
            if (resourceInputs != null)
            {
                foreach (ResourceInput input in resourceInputs)
                {
                    if (input.amount < 0 || !Enum.IsDefined(typeof(ResourceType), input.resourceType))
                    {
                        error = "재료 종류가 올바르지 않거나 필요량이 음수입니다.";
                        return false;
                    }
                    // Zero-amount entries are skipped, so they neither use capacity nor make the
                    // recipe count as non-empty.
                    if (input.amount == 0)
                    {
                        continue;
                    }
                    totals.TryGetValue(input.resourceType, out long previous);
                    long total = previous + input.amount;
                    if (total > storageCapacity)
                    {
                        error = $"{input.resourceType} 한 사이클 필요량이 자원별 저장 한도를 넘습니다.";
                        return false;
                    }
                    totals[input.resourceType] = total;
                }
            }
            // A null input list behaves like an empty one here. The recipe then needs a positive
            // upstream amount to pass.
            if (totals.Count == 0 && upstreamInputAmount == 0)
            {
                error = "한 사이클에는 자원 또는 중간 재료가 필요합니다.";
                return false;
            }
            error = null;
            return true;
        }
    }
}
