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
        public static float smoothDeltaTime => deltaTime;
        public static float fixedTime => (float)fixedTimeValue;
        public static double fixedTimeAsDouble => fixedTimeValue;
        public static float fixedUnscaledTime => (float)fixedTimeValue;
        public static float fixedUnscaledDeltaTime => fixedDelta;
        public static bool inFixedTimeStep => inFixedStep;
        public static int frameCount => frames;
        public static float realtimeSinceStartup => (float)realtime;
        public static double realtimeSinceStartupAsDouble => realtime;
        public static float timeSinceLevelLoad => (float)(scaledTime - levelLoadTime);
        public static double timeSinceLevelLoadAsDouble => scaledTime - levelLoadTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static int captureFramerate { get; set; }
        public static float captureDeltaTime { get; set; }
        internal static double levelLoadTime;

        public static float timeScale
        {
            get => scale;
            set
            {
                if (value < 0f || float.IsNaN(value)) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100.");
                scale = value;
            }
        }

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
