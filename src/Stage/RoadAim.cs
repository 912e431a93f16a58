using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// The cell a player is committing to, read from the reticle - never from the body transform.
    /// Both road controllers (install and recover) must aim the same way or building cells and
    /// breaking cells disagree about where the player is pointing.
    /// </summary>
    public static class RoadAim
    {
        /// <summary>
        /// Uses the view transform of the owner's PlayerLook. fallbackAim is used on its own only
        /// when there is no view transform, so it must not be null.
        /// </summary>
        public static Vector2Int Cell(Component owner, Transform fallbackAim)
        {
            var look = owner != null ? owner.GetComponentInParent<PlayerLook>() : null;
            var aim = look != null ? look.ViewTransform : null;
            if (aim == null)
            {
                return RoadPlacementRules.AimedCell(fallbackAim.position, fallbackAim.forward);
            }
            return RoadPlacementRules.CrosshairCell(aim.position, aim.forward, FootHeight(look.transform), fallbackAim.position);
        }

        private static float FootHeight(Transform body)
        {
            var controller = body.GetComponent<CharacterController>();
            if (controller == null)
            {
                return body.position.y;
            }
            var scale = Mathf.Abs(body.lossyScale.y);
            // The bottom of the capsule in world space. For example, with y=10, center.y=1,
            // height=2 and scale 1, this gives 10+(1-1)*1 = 10.
            return body.position.y + (controller.center.y - controller.height * 0.5f) * scale;
        }
    }
}
