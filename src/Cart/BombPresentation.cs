using CallaDex.Core.Audio;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// Purely visual fuse feedback. It reads one authoritative `BombState`;
    /// local prediction may ask it to show a thrower's immediate response, but
    /// it never invents a packet or changes the state it receives.
    /// </summary>
    public sealed class BombPresentation : MonoBehaviour
    {
        [SerializeField] private LineRenderer rope;
        [SerializeField] private Transform ember;
        [SerializeField] private ParticleSystem sparks;
        [SerializeField] private LoopingSoundEmitter hiss;

        /// <summary>
        /// Returns the share of fuse left, from 1 when just lit to 0 at explosion. An unlit bomb
        /// returns 1, a full rope.
        /// </summary>
        public static float FuseFraction(BombState state, double now)
        {
            if (state == null || state.ExplodeAt <= 0) return 1f;
            // The 0.001 s floor keeps a zero-length fuse from dividing by zero.
            double duration = System.Math.Max(0.001, state.ExplodeAt - state.LitAt);
            return Mathf.Clamp01((float)((state.ExplodeAt - now) / duration));
        }

        /// <summary>The short drawn cord, from base (t=0) to burning tip (t=1).</summary>
        public static Vector3 RopePoint(float t)
            => new Vector3(0.16f * t * t, 0.47f + 0.24f * t, 0.025f * Mathf.Sin(t * Mathf.PI));

        public void Present(BombState state, double now)
        {
            float fraction = FuseFraction(state, now);
            bool lit = state != null && state.ExplodeAt > now && state.LitAt > 0;
            if (rope != null)
                for (int i = 0; i < rope.positionCount; i++)
                    rope.SetPosition(i, RopePoint(fraction * i / (rope.positionCount - 1)));
            if (ember != null)
            {
                ember.gameObject.SetActive(lit);
                ember.localPosition = RopePoint(fraction);
            }
            if (sparks != null)
            {
                sparks.transform.localPosition = RopePoint(fraction);
                if (lit && !sparks.isPlaying) sparks.Play();
                // Stop clears existing particles too, so no sparks linger once the fuse is out.
                if (!lit) sparks.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
            if (hiss != null)
            {
                hiss.SetIntensity(1f - fraction);
                if (lit) hiss.Play();
                else hiss.StopImmediate();
            }
        }

        /// <summary>
        /// Presents with no state on enable: the rope is drawn full and all burn effects are off.
        /// </summary>
        private void OnEnable() => Present(null, 0);
    }
}
