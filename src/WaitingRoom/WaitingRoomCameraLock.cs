/*
 * Pins this transform to the pose captured when the component was enabled or by CapturePose,
 * overwriting any movement made earlier in the frame.
 */
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    [DisallowMultipleComponent]
    // 다른 스크립트의 LateUpdate 뒤에 카메라 자세를 고정한다.
    [DefaultExecutionOrder(1000)]
    public sealed class WaitingRoomCameraLock : MonoBehaviour
    {
        private Vector3 position;
        private Quaternion rotation;

        private void OnEnable()
        {
            CapturePose();
        }

        public void CapturePose()
        {
            position = transform.position;
            rotation = transform.rotation;
        }

        private void LateUpdate()
        {
            // After moving the camera on purpose, call CapturePose; otherwise the move is undone
            // here.
            transform.SetPositionAndRotation(position, rotation);
        }
    }
}
