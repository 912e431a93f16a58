// Stand-in for Unity's Time: a simulated clock that advances by a fixed step per frame.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double step = 1.0 / 60.0;
        internal static double scaledTime;
        internal static double unscaled;
        internal static double fixedTimeValue;
        internal static double realtime;
        internal static int frames;
        internal static bool inFixedStep;
        private static float scale = 1f;
        private static float fixedDelta = 0.02f;

        public static float time => (float)timeAsDouble;
        public static double timeAsDouble => inFixedStep ? fixedTimeValue : scaledTime;
        public static float deltaTime => inFixedStep ? fixedDelta : (float)(step * scale);
        public static float unscaledTime => (float)unscaled;
        public static double unscaledTimeAsDouble => unscaled;
        public static float unscaledDeltaTime => (float)step;
        public static int frameCount => frames;
        /// <summary>
        /// Advances by the fixed frame step in BeginFrame rather than by wall-clock time as in
        /// Unity, so it always equals unscaledTime in this stub.
        /// </summary>
        public static float realtimeSinceStartup => (float)realtime;
        public static double realtimeSinceStartupAsDouble => realtime;
        internal static double levelLoadTime;

        public static float fixedDeltaTime
        {
            get => fixedDelta;
            set => fixedDelta = Math.Max(0.0001f, value);
        }

        internal static void BeginFrame()
        {
            frames++;
            scaledTime += step * scale;
            unscaled += step;
            realtime += step;
        }

        internal static void ResetAll(double frameStep)
        {
            step = frameStep;
            scaledTime = unscaled = fixedTimeValue = realtime = levelLoadTime = 0;
            frames = 0;
            inFixedStep = false;
            scale = 1f;
            fixedDelta = 0.02f;
        }
    }
}
