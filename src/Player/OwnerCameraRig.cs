/*
 * Snaps a rig onto a mount's world position and rotation, skipping the call when either is null,
 * and returns Camera.main as the scene camera.
 */
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Player
{
    public static class OwnerCameraRig
    {
        public static void Follow(Transform rig, Transform mount)
        {
            if (rig == null || mount == null) return;
            rig.SetPositionAndRotation(mount.position, mount.rotation);
        }

        public static Camera FindSceneCamera()
        {
            return Camera.main;
        }
    }
}
