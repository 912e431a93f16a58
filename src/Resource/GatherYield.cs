/*
 * Holds the result of one finished gather: resource type, amount, origin point and the gathering
 * object, all fixed at construction.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 채집이 끝났을 때의 산출.
    /// </summary>
    public readonly struct GatherYield
    {
        public readonly ResourceType ResourceType;
        public readonly int Amount;
        public readonly Vector3 Origin;
        public readonly GameObject Gatherer;

        public GatherYield(ResourceType resourceType, int amount, Vector3 origin, GameObject gatherer)
        {
            ResourceType = resourceType;
            Amount = amount;
            Origin = origin;
            Gatherer = gatherer;
        }
    }
}
