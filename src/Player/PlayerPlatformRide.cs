using CallaDex.Cart;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Player
{
    // 가동 발판(수레·왕의 마차) 위에 선 캐릭터를 발판의 실제 변위만큼 옮긴다.
    // 발판을 떠나는 순간에는 발판의 수평 속도를 공중 속도로 넘겨 준다.
    // 접촉 면 주인의 실제 변위에서만 만든다. 움직일 발판이 없으면 전달도 없다.
    public sealed class PlayerPlatformRide
    {
        private Transform contact;
        private Vector3 localAnchor;
        private Vector3 previousAnchor;
        private Vector3 supportVelocity;

        public Transform Support { get; private set; }

        public Vector3 AirVelocity { get; private set; }

        public void Clear()
        {
            Support = contact = null;
            AirVelocity = supportVelocity = Vector3.zero;
        }

        public void BeginMove(CharacterController controller, float dt, bool jumping)
        {
            // contact is cleared every move. Only ReportContact during this move can set it again,
            // and EndMove promotes it to Support.
            contact = null;
            if (Support == null || !Support.gameObject.activeInHierarchy)
            {
                Support = null;
                return;
            }

            // 지난 프레임에 밟은 점이 발판과 함께 옮겨 간 변위.
            // 한 프레임에 2m를 넘게 움직였으면 순간이동으로 보고 놓아 버린다.
            Vector3 movement = Support.TransformPoint(localAnchor) - previousAnchor;
            // 4 is 2 m squared.
            if (movement.sqrMagnitude > 4f)
            {
                Clear();
                return;
            }
            if (movement.sqrMagnitude > 1e-8f)
                Physics.SyncTransforms();
            // The speed is capped at 12 m/s. For example, 0.1 m in 0.02 s gives 5 m/s.
            supportVelocity = dt > 0.0001f
                ? Vector3.ClampMagnitude(movement / dt, 12f)
                : Vector3.zero;

            // 점프하는 프레임에는 발판 변위를 옮기지 않고 속도만 넘긴다.
            if (!jumping && movement.sqrMagnitude > 1e-8f)
                controller.Move(movement);

            if (jumping)
            {
                AirVelocity = Vector3.ProjectOnPlane(supportVelocity, Vector3.up);
                Support = contact = null;
            }
        }

        // 발밑에 닿은 면이 수레나 마차라면 이번 프레임의 접촉 대상으로 기억한다.
        public void ReportContact(ControllerColliderHit hit, CharacterController controller)
        {
            float feetY = controller.transform.TransformPoint(controller.center).y
                          - controller.height * controller.transform.lossyScale.y * 0.5f;

            // Only floor-like hits at the feet count. Steep faces below 0.65 normal y, and points
            // more than skinWidth + 0.1 above the feet, are ignored.
            if (hit.normal.y < 0.65f || hit.point.y > feetY + controller.skinWidth + 0.1f)
                return;

            // A cart is checked before a carriage, so a cart wins when both are parents.
            CartTrainFollower cart = hit.collider.GetComponentInParent<CartTrainFollower>();
            if (cart != null)
            {
                contact = cart.transform;
                return;
            }

            KingCarriage carriage = hit.collider.GetComponentInParent<KingCarriage>();
            if (carriage != null)
                contact = carriage.transform;
        }

        public void EndMove(CharacterController controller, bool ascending)
        {
            if (ascending)
            {
                Support = null;
                return;
            }

            // Walking off an edge keeps the platform's horizontal speed as air velocity.
            if (!controller.isGrounded)
            {
                if (Support != null)
                    AirVelocity = Vector3.ProjectOnPlane(supportVelocity, Vector3.up);
                Support = null;
                return;
            }

            AirVelocity = Vector3.zero;

            Support = contact;
            if (Support == null) return;

            // The anchor is taken after this frame's move, so the next frame measures only the
            // platform's own motion.
            previousAnchor = controller.transform.position;
            localAnchor = Support.InverseTransformPoint(previousAnchor);
        }
    }
}
