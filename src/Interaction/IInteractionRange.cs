using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 후보 전체를 훑지 않고 필요한 가장 가까운 점만 묻는 계약이다.
    /// </summary>
    public interface IInteractionPointProvider
    {
        /// <summary>
        /// Should return the point on this target nearest to the actor, used for range checks.
        /// </summary>
        Vector3 ClosestInteractionPoint(Vector3 actorPosition);
    }

    /// <summary>
    /// 고정된 대상의 거리 판단점을 보여 주는 계약이다.
    /// </summary>
    public interface IInteractionRangePointProvider
    {
        /// <summary>
        /// A fixed point, used when the range is measured from one spot and not from the nearest
        /// point.
        /// </summary>
        Vector3 InteractionRangePoint { get; }
    }

    /// <summary>
    /// 대상마다 달라지는 최대 사정거리를 후보 선별에 넘긴다.
    /// </summary>
    public interface IInteractionRangeLimited
    {
        /// <summary>
        /// Overrides the default range for this target during candidate selection.
        /// </summary>
        float MaxInteractionRange { get; }
    }
}
