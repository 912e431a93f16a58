/*
 * Holds a pitch-up camera kick that jumps to the largest requested angle and then eases back
 * linearly to zero, exposed as a rotation offset.
 */
using UnityEngine;

namespace CallaDex.Combat
{
    public sealed class CombatCameraKick
    {
        private float angle;
        private float rate;

        public float Angle => angle;

        public void Add(float degrees, float returnSeconds)
        {
            if (!(degrees > 0) || float.IsInfinity(degrees)) return;
            float onset = Mathf.Max(angle, degrees);
            // Kicks never stack: 2 then 3 degrees gives 3, while 4 then 3 gives 4.
            angle = Mathf.Min(angle + degrees, onset);
            // At 3 degrees and 0.5 s, the angle returns at 6 degrees per second.
            rate = angle / Mathf.Max(0.01f, returnSeconds);
        }

        public void Advance(float deltaTime)
        {
            if (angle <= 0 || !(deltaTime > 0)) return;
            angle = Mathf.Max(0, angle - rate * deltaTime);
        }

        public void Clear() { angle = rate = 0; }

        /// <summary>Pitch-up is negative in Unity's X rotation.</summary>
        public Quaternion Offset => !(angle > 0) ? Quaternion.identity : Quaternion.Euler(-angle, 0, 0);
    }
}
