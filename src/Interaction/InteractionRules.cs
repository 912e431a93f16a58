using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 감지기와 권한 쪽이 함께 쓰는 상호작용 거리·방향·가용 판정.
    /// </summary>
    public static class InteractionRules
    {
        /// <summary>
        /// Order: no target, out of range, not facing, unavailable. The range is the smaller of
        /// the given one and the target's own limit; an angle of 0 or 360 and more checks no
        /// facing. Distances are planar.
        /// </summary>
        public static InteractionBlockReason Evaluate(IInteractable candidate, Vector3 position, Vector3 planarForward,
            float range, float angleDeg)
        {
            if (candidate == null || candidate is Object unityCandidate && unityCandidate == null)
                return InteractionBlockReason.NoTarget;
            var target = candidate.Transform;
            if (target == null || !target.gameObject.activeInHierarchy)
                return InteractionBlockReason.NoTarget;
            if (candidate is IInteractionTargetable { IsTargetable: false })
                return InteractionBlockReason.NoTarget;

            if (candidate is IInteractionRangeLimited limited)
                range = Mathf.Min(range, limited.MaxInteractionRange);
            var point = candidate is IInteractionRangePointProvider fixedPoint
                ? fixedPoint.InteractionRangePoint
                : ResolveInteractionPoint(candidate, position);
            if (!(range > 0f) || PlanarDistance(position, point) > range)
                return InteractionBlockReason.OutOfRange;

            if (angleDeg > 0f && angleDeg < 360f)
            {
                var forward = Vector3.ProjectOnPlane(planarForward, Vector3.up);
                var toTarget = Vector3.ProjectOnPlane(point - position, Vector3.up);
                // A target straight above or below, or no facing at all, cannot be judged by angle.
                if (forward.sqrMagnitude > 0.000001f && toTarget.sqrMagnitude > 0.000001f
                    && Vector3.Angle(forward, toTarget) > angleDeg * 0.5f)
                    return InteractionBlockReason.NotFacing;
            }

            if (!candidate.IsInteractable || candidate is Behaviour { isActiveAndEnabled: false })
                return InteractionBlockReason.Unavailable;
            return InteractionBlockReason.None;
        }

        public static bool CanInteract(IInteractable candidate, Vector3 position, Vector3 forward, float range, float angleDeg)
        {
            return Evaluate(candidate, position, forward, range, angleDeg) == InteractionBlockReason.None;
        }

        /// <summary>
        /// The target's nearest point to <paramref name="from"/> when it provides one, else its
        /// position.
        /// </summary>
        public static Vector3 ResolveInteractionPoint(IInteractable target, Vector3 from)
        {
            if (target is IInteractionPointProvider provider) return provider.ClosestInteractionPoint(from);
            return target.Transform != null ? target.Transform.position : from;
        }

        /// <summary>높이 차를 빼고 잰 수평 거리.</summary>
        public static float PlanarDistance(Vector3 a, Vector3 b)
        {
            float x = a.x - b.x;
            float z = a.z - b.z;
            return Mathf.Sqrt(x * x + z * z);
        }
    }
}
