using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 호스트 화면에서 원격 플레이어의 몸체(Visual)만 따로 보간해 보여 준다.
    ///
    /// 권위 위치(actor)는 건드리지 않고, 몸체를 감싼 래퍼에 시각적 오프셋만 준다.
    /// 권위 갱신 간격이 화면 프레임보다 길어, 그대로 그리면 끊겨 보이기 때문이다.
    /// </summary>
    internal sealed class HostRemotePlayerPresentation
    {
        // 이보다 멀리 뛰면 보간하지 않고 곧바로 맞춘다(순간이동·귀환 등).
        private const float HardSnapDistanceSqr = 2f * 2f;

        private readonly Transform actor;
        private readonly Transform visual;
        private readonly Transform originalParent;
        private readonly Transform wrapper;
        private readonly ReplicatedPoseSmoother smoother = new ReplicatedPoseSmoother();

        private Vector3 previousAuthorityPosition;
        private bool wasActive;

        public HostRemotePlayerPresentation(Transform actor)
        {
            this.actor = actor;
            // Only a direct child named "Visual" is used; without one every method does nothing.
            visual = actor.Find("Visual");
            if (visual == null) return;

            originalParent = visual.parent;
            // 충돌체나 네트워크 객체가 달린 몸체는 옮기지 않는다.
            if (visual.GetComponentInChildren<Collider>(true) ||
                visual.GetComponentInChildren<Unity.Netcode.NetworkObject>(true))
            {
                visual = null;
                return;
            }
            wrapper = new GameObject("HostRemotePresentation").transform;
            wrapper.SetParent(originalParent, false);
            // worldPositionStays is false, so the visual keeps its local pose under a wrapper that
            // starts at zero offset.
            visual.SetParent(wrapper, false);
            Snap();
        }

        public void Snap()
        {
            if (wrapper == null || actor == null) return;
            wrapper.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            previousAuthorityPosition = actor.position;
            smoother.Snap(actor.position, actor.rotation, Time.unscaledTimeAsDouble);
        }

        /// <param name="active">보간할 플레이어인지. 비활성이거나 막 활성이 되면 보간 없이 맞춘다.</param>
        public void Tick(bool active)
        {
            if (wrapper == null || actor == null) return;

            // A player that is inactive or has just become active snaps rather than blending from
            // an old pose.
            if (!active || !wasActive)
            {
                Snap();
                wasActive = active;
                return;
            }

            // A jump of more than 2 units in a single tick resets the smoother instead of sliding
            // across the distance.
            if ((actor.position - previousAuthorityPosition).sqrMagnitude > HardSnapDistanceSqr)
            {
                Snap();
            }
            previousAuthorityPosition = actor.position;

            // 스케일되지 않은 시간으로 보간한다.
            var now = Time.unscaledTimeAsDouble;
            smoother.Push(actor.position, actor.rotation, now);
            smoother.Sample(now, out var presentedPosition, out var presentedRotation);

            // The wrapper is reset first so rawPosition and rawRotation are the unsmoothed pose
            // for this frame.
            wrapper.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            var rawPosition = wrapper.position;
            var rawRotation = wrapper.rotation;
            // The offset turns the raw pose about the actor by the gap between the smoothed and
            // authoritative rotation, then moves it to the smoothed position.
            var visualOffsetRotation = presentedRotation * Quaternion.Inverse(actor.rotation);
            wrapper.SetPositionAndRotation(
                presentedPosition + visualOffsetRotation * (rawPosition - actor.position),
                visualOffsetRotation * rawRotation);
        }

        public void Dispose()
        {
            if (wrapper == null) return;
            // The visual is reparented before the wrapper is destroyed, so the body is not
            // destroyed with it.
            if (visual != null && originalParent != null) visual.SetParent(originalParent, false);
            Object.Destroy(wrapper.gameObject);
        }
    }
}
