// Stand-in for Unity's ParticleSystem: module settings are kept; particles are counted by their lifetimes on the game
// clock (nothing is simulated or drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemCullingMode { Automatic = 0, PauseAndCatchup = 1, Pause = 2, AlwaysSimulate = 3 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12, Donut = 17, Rectangle = 18 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;
            public AnimationCurve curveMin;
            public AnimationCurve curveMax;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }

            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant: return constantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (curveMax != null ? curveMax.Evaluate(time) : 0f) * curveMultiplier;
                    default: return Mathf.Lerp(curveMin != null ? curveMin.Evaluate(time) : 0f, curveMax != null ? curveMax.Evaluate(time) : 0f, lerpFactor) * curveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color colorMin;
            public Color colorMax;
            public Gradient gradientMin;
            public Gradient gradientMax;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct EmitParams
        {
            private Vector3? m_Position, m_Velocity, m_Rotation3D, m_StartSize3D, m_AngularVelocity3D;
            private float? m_StartSize, m_StartLifetime, m_Rotation, m_AngularVelocity;
            private Color32? m_StartColor;
            private uint? m_RandomSeed;

            public Vector3 position { get => m_Position ?? Vector3.zero; set => m_Position = value; }
            public Vector3 velocity { get => m_Velocity ?? Vector3.zero; set => m_Velocity = value; }
            public Vector3 rotation3D { get => m_Rotation3D ?? Vector3.zero; set => m_Rotation3D = value; }
            public float startSize { get => m_StartSize ?? 1f; set => m_StartSize = value; }
            public float startLifetime { get => m_StartLifetime ?? -1f; set => m_StartLifetime = value; }
            public Color32 startColor { get => m_StartColor ?? new Color32(255, 255, 255, 255); set => m_StartColor = value; }
            internal bool HasLifetime => m_StartLifetime.HasValue;
        }

        // Module settings live in one bag per system; the module structs are views on it, as in Unity.
        internal readonly Dictionary<string, object> settings = new Dictionary<string, object>();
        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            foreach (var kv in ((ParticleSystem)original).settings) settings[kv.Key] = kv.Value is Array a ? a.Clone() : kv.Value;
        }

        internal T Get<T>(string key, T fallback) => settings.TryGetValue(key, out object v) && v is T t ? t : fallback;
        internal void Set<T>(string key, T value) => settings[key] = value;

        private readonly List<double> deaths = new List<double>();
        private bool playing;
        private bool paused;
        private bool emitting;
        private double startedAt;
        private bool autoStarted;

        private static double Now => Time.timeAsDouble;

        /// <summary>
        /// Play on awake happens lazily here: the first isPlaying read or Emit call starts the
        /// system and sets the start time to that moment, whereas Unity starts it when the object
        /// awakes, so duration counts from the first query rather than from creation. An object
        /// that is inactive at that first call never auto-plays, even after it is activated.
        /// </summary>
        private void AutoPlay()
        {
            if (autoStarted) return;
            autoStarted = true;
            if (main.playOnAwake && gameObject != null && gameObject.activeInHierarchy) { playing = true; emitting = true; startedAt = Now; }
        }

        private void Prune()
        {
            double now = Now;
            deaths.RemoveAll(d => d <= now);
            int max = main.maxParticles;
            // Past maxParticles, the particles that die soonest are dropped, because the list is
            // sorted by death time; with a maximum of 2 and deaths at 1, 3 and 4, only 3 and 4
            // remain. Unity instead emits no new particles once the maximum is reached.
            if (deaths.Count > max) deaths.RemoveRange(0, deaths.Count - max);
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public bool isPlaying { get { AutoPlay(); Prune(); return playing && !paused && (main.loop || emitting && Now - startedAt < main.duration || deaths.Count > 0); } }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            autoStarted = true;
            if (!playing || !emitting) startedAt = Now;
            playing = true;
            emitting = true;
            paused = false;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            autoStarted = true;
            emitting = false;
            paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { deaths.Clear(); playing = false; }
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false, stopBehavior);
        }

        public void Emit(int count)
        {
            AutoPlay();
            // One lifetime is drawn for the whole batch, so with TwoConstants 2 and 4 every
            // particle from one call gets the same value between them. Unity picks a value for
            // each particle and evaluates curves at the system's current time, where this always
            // uses time 0.
            float life = main.startLifetime.Evaluate(0f, UnityEngine.Random.value);
            for (int i = 0; i < count; i++) deaths.Add(Now + life);
            deaths.Sort();
            Prune();
        }
        public void Emit(EmitParams emitParams, int count)
        {
            AutoPlay();
            float life = emitParams.HasLifetime ? emitParams.startLifetime : main.startLifetime.Evaluate(0f, UnityEngine.Random.value);
            for (int i = 0; i < count; i++) deaths.Add(Now + life);
            deaths.Sort();
            Prune();
        }

        private IEnumerable<ParticleSystem> Children()
        {
            if (gameObject == null) yield break;
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) yield return p;
        }

        public struct MainModule
        {
            private readonly ParticleSystem s;
            internal MainModule(ParticleSystem s) { this.s = s; }
            public float duration { get => s.Get("duration", 5f); set => s.Set("duration", value); }
            public bool loop { get => s.Get("loop", true); set => s.Set("loop", value); }
            public MinMaxCurve startLifetime { get => s.Get("startLifetime", new MinMaxCurve(5f)); set => s.Set("startLifetime", value); }
            public MinMaxCurve startSpeed { get => s.Get("startSpeed", new MinMaxCurve(5f)); set => s.Set("startSpeed", value); }
            public MinMaxCurve startSize { get => s.Get("startSize", new MinMaxCurve(1f)); set => s.Set("startSize", value); }
            public bool startRotation3D { get => s.Get("startRotation3D", false); set => s.Set("startRotation3D", value); }
            public MinMaxCurve startRotationX { get => s.Get("startRotationX", new MinMaxCurve(0f)); set => s.Set("startRotationX", value); }
            public MinMaxCurve startRotationY { get => s.Get("startRotationY", new MinMaxCurve(0f)); set => s.Set("startRotationY", value); }
            public MinMaxCurve startRotationZ { get => s.Get("startRotationZ", new MinMaxCurve(0f)); set => s.Set("startRotationZ", value); }
            public MinMaxGradient startColor { get => s.Get("startColor", new MinMaxGradient(Color.white)); set => s.Set("startColor", value); }
            public MinMaxCurve gravityModifier { get => s.Get("gravityModifier", new MinMaxCurve(0f)); set => s.Set("gravityModifier", value); }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Get("simulationSpace", ParticleSystemSimulationSpace.Local); set => s.Set("simulationSpace", value); }
            public bool playOnAwake { get => s.Get("playOnAwake", true); set => s.Set("playOnAwake", value); }
            public int maxParticles { get => s.Get("maxParticles", 1000); set => s.Set("maxParticles", Math.Max(0, value)); }
            /// <summary>
            /// Stored only: nothing here disables, destroys or calls back when the particles run
            /// out, which Unity does for the actions other than None once a stopped system has no
            /// particles left.
            /// </summary>
            public ParticleSystemStopAction stopAction { get => s.Get("stopAction", ParticleSystemStopAction.None); set => s.Set("stopAction", value); }
            public ParticleSystemCullingMode cullingMode { get => s.Get("cullingMode", ParticleSystemCullingMode.Automatic); set => s.Set("cullingMode", value); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("emission.enabled", true); set => s.Set("emission.enabled", value); }
            /// <summary>
            /// The rate is stored but never spawns anything, because particles exist here only
            /// through Emit, whereas Unity emits at this rate while the system plays. A non-looping
            /// system therefore stops reporting isPlaying once its duration is over, unless Emit
            /// added particles that are still alive.
            /// </summary>
            public MinMaxCurve rateOverTime { get => s.Get("emission.rateOverTime", new MinMaxCurve(10f)); set => s.Set("emission.rateOverTime", value); }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("shape.enabled", true); set => s.Set("shape.enabled", value); }
            public ParticleSystemShapeType shapeType { get => s.Get("shape.type", ParticleSystemShapeType.Cone); set => s.Set("shape.type", value); }
            public float radius { get => s.Get("shape.radius", 1f); set => s.Set("shape.radius", value); }
            public float angle { get => s.Get("shape.angle", 25f); set => s.Set("shape.angle", value); }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal SizeOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("sizeOverLifetime.enabled", false); set => s.Set("sizeOverLifetime.enabled", value); }
            public MinMaxCurve size { get => s.Get("sizeOverLifetime.size", new MinMaxCurve(1f)); set => s.Set("sizeOverLifetime.size", value); }
        }

        public struct RotationOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal RotationOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("rotationOverLifetime.enabled", false); set => s.Set("rotationOverLifetime.enabled", value); }
            public bool separateAxes { get => s.Get("rotationOverLifetime.separateAxes", false); set => s.Set("rotationOverLifetime.separateAxes", value); }
            public MinMaxCurve x { get => s.Get("rotationOverLifetime.x", new MinMaxCurve(0f)); set => s.Set("rotationOverLifetime.x", value); }
            public MinMaxCurve z { get => s.Get("rotationOverLifetime.z", new MinMaxCurve(0.7853982f)); set => s.Set("rotationOverLifetime.z", value); }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("colorOverLifetime.enabled", false); set => s.Set("colorOverLifetime.enabled", value); }
            public MinMaxGradient color { get => s.Get("colorOverLifetime.color", new MinMaxGradient(Color.white)); set => s.Set("colorOverLifetime.color", value); }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
    }
}
