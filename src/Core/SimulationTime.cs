using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// The game's simulation clock over Time. While paused, simulation time stands still and its
    /// deltas are zero. Server maps a network clock onto the same clock by taking out the time
    /// spent paused.
    /// </summary>
    public static class SimulationTime
    {
        private static bool paused;
        // Scaled and unscaled time taken out of the clock by pauses, and where the pause began.
        private static double pausedScaled;
        private static double pausedUnscaled;
        private static double pauseStartScaled;
        private static double pauseStartUnscaled;

        public static bool Paused => paused;

        /// <summary>True when simulation runs this frame, that is while not paused.</summary>
        public static bool Advancing => !paused;

        public static double timeAsDouble => (paused ? pauseStartScaled : Time.timeAsDouble) - pausedScaled;
        public static float time => (float)timeAsDouble;
        public static float deltaTime => Advancing ? Time.deltaTime : 0f;

        public static double unscaledTimeAsDouble =>
            (paused ? pauseStartUnscaled : Time.unscaledTimeAsDouble) - pausedUnscaled;
        public static float unscaledTime => (float)unscaledTimeAsDouble;
        public static float unscaledDeltaTime => Advancing ? Time.unscaledDeltaTime : 0f;

        /// <summary>
        /// A server clock reading less the real time this process spent paused, frozen while paused.
        /// </summary>
        public static double Server(double serverTime)
        {
            double held = pausedUnscaled;
            if (paused) held += Time.unscaledTimeAsDouble - pauseStartUnscaled;
            return serverTime - held;
        }

        public static void SetPaused(bool value)
        {
            if (paused == value) return;
            if (value)
            {
                pauseStartScaled = Time.timeAsDouble;
                pauseStartUnscaled = Time.unscaledTimeAsDouble;
            }
            else
            {
                pausedScaled += Time.timeAsDouble - pauseStartScaled;
                pausedUnscaled += Time.unscaledTimeAsDouble - pauseStartUnscaled;
            }
            paused = value;
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            paused = false;
            pausedScaled = pausedUnscaled = pauseStartScaled = pauseStartUnscaled = 0d;
        }
    }
}
