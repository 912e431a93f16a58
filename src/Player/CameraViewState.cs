/*
 * Defines per-perspective look settings and the runtime state that turns mouse deltas into yaw and
 * pitch. CameraViewProfile.Validated replaces non-finite fields with defaults and clamps each one
 * to a range. CameraViewState holds the current perspective and the user preferences, and
 * ApplyLook combines them with a freshly validated profile on every call.
 */
using System;

namespace CallaDex.Player
{
    [Serializable]
    public struct CameraViewProfile
    {
        public float sensitivityX;
        public float sensitivityY;
        public bool invertY;
        public float minPitch;
        public float maxPitch;
        public float fov;
        public float pivotHeight;
        public float distance;

        public float Fov => fov;
        public float PivotHeight => pivotHeight;
        public float Distance => distance;

        public static CameraViewProfile Default(bool thirdPerson) => new CameraViewProfile
        { sensitivityX = .12f, sensitivityY = .12f, minPitch = -80f, maxPitch = 80f,
          fov = thirdPerson ? 75f : 65f, pivotHeight = .076f, distance = thirdPerson ? 3.5f : 0f };

        public CameraViewProfile Validated(bool thirdPerson)
        {
            var result = this;
            result.sensitivityX = Clamp(Finite(sensitivityX, .12f), 0f, 10f);
            result.sensitivityY = Clamp(Finite(sensitivityY, .12f), 0f, 10f);
            result.minPitch = Clamp(Finite(minPitch, -80f), -89f, 89f);
            result.maxPitch = Clamp(Finite(maxPitch, 80f), -89f, 89f);
            // Swapping keeps a reversed range usable; for example, min 60 and max -30 become -30
            // to 60.
            if (result.minPitch > result.maxPitch) (result.minPitch, result.maxPitch) = (result.maxPitch, result.minPitch);
            result.fov = Clamp(Finite(fov, thirdPerson ? 75f : 65f), 1f, 179f);
            result.pivotHeight = Clamp(Finite(pivotHeight, .076f), -5f, 5f);
            // First-person distance is forced to 0 whatever was serialized.
            result.distance = thirdPerson ? Clamp(Finite(distance, 3.5f), .1f, 20f) : 0f;
            return result;
        }

        /// <summary>
        /// Finite and Clamp are also used by CameraConfig and CameraViewState for their own fields.
        /// </summary>
        internal static float Finite(float value, float fallback) => float.IsNaN(value) || float.IsInfinity(value) ? fallback : value;
        internal static float Clamp(float value, float min, float max) => Math.Min(max, Math.Max(min, value));
    }

    public sealed class CameraViewState
    {
        public bool ThirdPerson { get; private set; }
        public bool InvertY { get; private set; }
        public float SensitivityMultiplier { get; private set; } = 1f;

        public void SetThirdPerson(bool value) => ThirdPerson = value;
        public void Toggle() => ThirdPerson = !ThirdPerson;

        public void SetPreferences(float sensitivityMultiplier, bool invertY)
        {
            SensitivityMultiplier = CameraViewProfile.Clamp(
                CameraViewProfile.Finite(sensitivityMultiplier, 1f), 0f, 10f);
            InvertY = invertY;
        }

        public void ApplyLook(CameraViewProfile profile, float deltaX, float deltaY, ref float yaw, ref float pitch)
        {
            profile = profile.Validated(ThirdPerson);
            yaw = CameraViewProfile.Finite(yaw, 0);
            pitch = CameraViewProfile.Finite(pitch, 0);
            // Non-finite deltas leave the angles sanitised but otherwise unchanged.
            if (float.IsNaN(deltaX) || float.IsInfinity(deltaX) || float.IsNaN(deltaY) || float.IsInfinity(deltaY)) return;
            var nextYaw = yaw + (double)deltaX * profile.sensitivityX * SensitivityMultiplier;
            // The sum is computed in double and wrapped into the range 0 to 360. For example, 350
            // + 20 gives 10, and -10 gives 350.
            yaw = (float)((nextYaw % 360d + 360d) % 360d);
            // A positive delta lowers pitch unless exactly one of the profile flag and the
            // preference inverts it; when both are set, they cancel out.
            var next = pitch + (double)deltaY * profile.sensitivityY * SensitivityMultiplier
                * ((profile.invertY ^ InvertY) ? 1d : -1d);
            // Pitch does not wrap; it is clamped to the validated limits.
            pitch = (float)Math.Min(profile.maxPitch, Math.Max(profile.minPitch, next));
        }
    }
}
