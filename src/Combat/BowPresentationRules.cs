/*
 * Pure functions and constants that shape bow presentation. They cover eased draw pull, return
 * fades, field-of-view zoom, hold tremor, reticle size and colour, and where a nocked arrow points
 * in bow space.
 */
using UnityEngine;

namespace CallaDex.Combat
{
    public static class BowPresentationRules
    {
        public static readonly Vector3 DrawOffset = new(-0.09f, 0.04f, 0.02f);
        public const float ReturnSeconds = 0.4f;
        public const float FovReturnSeconds = 0.2f;
        public const float FullFovMultiplier = 0.8461538553f;
        public const float TremorLimit = 0.0005f;
        public const float TremorRampSeconds = 0.5f;
        public const float RollReliefDegrees = 10;
        public const float StuckArrowSeconds = 30;
        public const float BodyArrowSeconds = 15;
        public const int MaxStuckArrows = 60;
        public const float StringGripOffset = 0.11f;

        public static float Ease(float charge)
        {
            var t = Mathf.Clamp01(charge);
            // This is a smoothstep. Charge 0.25 gives 0.0625 × 2.5 = 0.15625, and 0.5 gives 0.5;
            // charge outside 0–1 is clamped first.
            return t * t * (3 - 2 * t);
        }
        public static Vector3 Offset(float charge) => DrawOffset * Ease(charge);
        public static float RollRelief(float charge) => RollReliefDegrees * Ease(charge);
        public static float FovMultiplier(float charge) => Mathf.Lerp(1, FullFovMultiplier, Ease(charge));
        public static float ReturnRemaining(float seconds, float duration = ReturnSeconds)
        {
            var t = Mathf.Clamp01(seconds / duration);
            // Quadratic ease-out from 1 to 0 over duration; halfway through, 0.25 remains, and
            // past duration it stays 0.
            return (1 - t) * (1 - t);
        }
        public static float TremorAmplitude(float fullHoldSeconds)
        {
            return TremorLimit * Mathf.Clamp01(fullHoldSeconds / TremorRampSeconds);
        }
        public static Vector3 Tremor(float fullHoldSeconds)
        {
            var time = Mathf.Max(0, fullHoldSeconds);
            // Amplitude grows linearly from 0 to TremorLimit over TremorRampSeconds, then holds;
            // negative time gives zero.
            var amplitude = TremorAmplitude(time);
            // x sways at 1.6 cycles per second with 0.7 of the amplitude and a phase of 1 radian,
            // y at 2.1 cycles per second with full amplitude; z stays zero.
            return new Vector3(Mathf.Sin(time * Mathf.PI * 2 * 1.6f + 1) * amplitude * 0.7f,
                Mathf.Sin(time * Mathf.PI * 2 * 2.1f) * amplitude, 0);
        }
        /// <summary>
        /// The radius shrinks from 42 to 12 as eased charge goes from 0 to 1.
        /// </summary>
        public static float ReticleRadius(float charge) => Mathf.Lerp(42, 12, Ease(charge));
        /// <summary>
        /// The colour changes only at full charge.
        /// </summary>
        public static Color ReticleColor(float charge) => charge >= 1 ? new Color32(255, 213, 74, 255) : Color.white;
        /// <summary>
        /// The target point shares the nock's y, so the axis lies in the bow's horizontal plane.
        /// </summary>
        public static Vector3 ArrowAxis(Vector3 nock) => (new Vector3(-0.03f, nock.y, 0) - nock).normalized;
        public static Vector3 ArrowTip(Vector3 nock, float length) => nock + ArrowAxis(nock) * length;
        public static float ProjectionDepth(float zoomedFov, float multiplier)
        {
            // This is the ratio of the tangents of half the widened FOV (zoomedFov / multiplier)
            // and half the zoomed FOV. zoomedFov 60 with multiplier 0.5 gives tan 60° / tan 30° =
            // 3.
            return Mathf.Tan(zoomedFov / multiplier * .5f * Mathf.Deg2Rad) / Mathf.Tan(zoomedFov * .5f * Mathf.Deg2Rad);
        }
    }
}
