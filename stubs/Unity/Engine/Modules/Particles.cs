// Stand-in for Unity's ParticleSystem: module settings are kept; particles are counted by their lifetimes on the game
// clock (nothing is simulated or drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemCullingMode { Automatic = 0, PauseAndCatchup = 1, Pause = 2, AlwaysSimulate = 3 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemRenderSpace { View = 0, World = 1, Local = 2, Facing = 3, Velocity = 4 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12, Donut = 17, Rectangle = 18 }
    public enum ParticleSystemEmitterVelocityMode { Transform = 0, Rigidbody = 1, Custom = 2 }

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
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }

            public float constant { get => constantMax; set { constantMin = constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }

            public float Evaluate(float time) => Evaluate(time, 1f);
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
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }

            public Color color { get => colorMax; set { colorMin = colorMax = value; mode = ParticleSystemGradientMode.Color; } }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.Color: return colorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                    default: return Color.Lerp(gradientMin != null ? gradientMin.Evaluate(time) : Color.white, gradientMax != null ? gradientMax.Evaluate(time) : Color.white, lerpFactor);
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public Burst(float time, short count) : this() { this.time = time; this.count = count; cycleCount = 1; probability = 1f; }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; probability = 1f; }
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get => (short)count.constantMin; set => count = new MinMaxCurve(value, maxCount); }
            public short maxCount { get => (short)count.constantMax; set => count = new MinMaxCurve(minCount, value); }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public float probability { get; set; }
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
            public Vector3 startSize3D { get => m_StartSize3D ?? Vector3.one; set => m_StartSize3D = value; }
            public Vector3 angularVelocity3D { get => m_AngularVelocity3D ?? Vector3.zero; set => m_AngularVelocity3D = value; }
            public float startSize { get => m_StartSize ?? 1f; set => m_StartSize = value; }
            public float startLifetime { get => m_StartLifetime ?? -1f; set => m_StartLifetime = value; }
            public float rotation { get => m_Rotation ?? 0f; set => m_Rotation = value; }
            public float angularVelocity { get => m_AngularVelocity ?? 0f; set => m_AngularVelocity = value; }
            public Color32 startColor { get => m_StartColor ?? new Color32(255, 255, 255, 255); set => m_StartColor = value; }
            public uint randomSeed { get => m_RandomSeed ?? 0; set => m_RandomSeed = value; }
            public bool applyShapeToPosition { get; set; }
            internal bool HasLifetime => m_StartLifetime.HasValue;

            public void ResetPosition() => m_Position = null;
            public void ResetVelocity() => m_Velocity = null;
            public void ResetStartSize() => m_StartSize = null;
            public void ResetStartLifetime() => m_StartLifetime = null;
            public void ResetStartColor() => m_StartColor = null;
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
            if (deaths.Count > max) deaths.RemoveRange(0, deaths.Count - max);
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public RotationOverLifetimeModule rotationOverLifetime => new RotationOverLifetimeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public NoiseModule noise => new NoiseModule(this);
        public TrailModule trails => new TrailModule(this);
        public CollisionModule collision => new CollisionModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        public bool isPlaying { get { AutoPlay(); Prune(); return playing && !paused && (main.loop || emitting && Now - startedAt < main.duration || deaths.Count > 0); } }
        public bool isEmitting { get { AutoPlay(); return playing && emitting && !paused && (main.loop || Now - startedAt < main.duration); } }
        public bool isStopped => !isPlaying && !paused;
        public bool isPaused => paused;
        public int particleCount { get { AutoPlay(); Prune(); return deaths.Count; } }
        public float time
        {
            get { AutoPlay(); if (!playing) return 0f; double t = Now - startedAt; return (float)(main.loop && main.duration > 0f ? t % main.duration : Math.Min(t, main.duration)); }
            set => startedAt = Now - value;
        }
        public float totalTime => playing ? (float)(Now - startedAt) : 0f;
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;
        public bool proceduralSimulationSupported => true;
        public bool has3DParticleRotations => main.startRotation3D;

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
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            autoStarted = true;
            emitting = false;
            paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { deaths.Clear(); playing = false; }
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false, stopBehavior);
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            paused = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
        }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            deaths.Clear();
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => isPlaying || particleCount > 0;
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { }

        public void Emit(int count)
        {
            AutoPlay();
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
        public void TriggerSubEmitter(int subEmitterIndex) { }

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
            public bool prewarm { get => s.Get("prewarm", false); set => s.Set("prewarm", value); }
            public MinMaxCurve startDelay { get => s.Get("startDelay", new MinMaxCurve(0f)); set => s.Set("startDelay", value); }
            public float startDelayMultiplier { get => startDelay.constantMax; set => startDelay = value; }
            public MinMaxCurve startLifetime { get => s.Get("startLifetime", new MinMaxCurve(5f)); set => s.Set("startLifetime", value); }
            public float startLifetimeMultiplier { get => startLifetime.constantMax; set => startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.Get("startSpeed", new MinMaxCurve(5f)); set => s.Set("startSpeed", value); }
            public float startSpeedMultiplier { get => startSpeed.constantMax; set => startSpeed = value; }
            public bool startSize3D { get => s.Get("startSize3D", false); set => s.Set("startSize3D", value); }
            public MinMaxCurve startSize { get => s.Get("startSize", new MinMaxCurve(1f)); set => s.Set("startSize", value); }
            public float startSizeMultiplier { get => startSize.constantMax; set => startSize = value; }
            public MinMaxCurve startSizeX { get => s.Get("startSizeX", new MinMaxCurve(1f)); set => s.Set("startSizeX", value); }
            public MinMaxCurve startSizeY { get => s.Get("startSizeY", new MinMaxCurve(1f)); set => s.Set("startSizeY", value); }
            public MinMaxCurve startSizeZ { get => s.Get("startSizeZ", new MinMaxCurve(1f)); set => s.Set("startSizeZ", value); }
            public bool startRotation3D { get => s.Get("startRotation3D", false); set => s.Set("startRotation3D", value); }
            public MinMaxCurve startRotation { get => s.Get("startRotation", new MinMaxCurve(0f)); set => s.Set("startRotation", value); }
            public float startRotationMultiplier { get => startRotation.constantMax; set => startRotation = value; }
            public MinMaxCurve startRotationX { get => s.Get("startRotationX", new MinMaxCurve(0f)); set => s.Set("startRotationX", value); }
            public MinMaxCurve startRotationY { get => s.Get("startRotationY", new MinMaxCurve(0f)); set => s.Set("startRotationY", value); }
            public MinMaxCurve startRotationZ { get => s.Get("startRotationZ", new MinMaxCurve(0f)); set => s.Set("startRotationZ", value); }
            public float flipRotation { get => s.Get("flipRotation", 0f); set => s.Set("flipRotation", value); }
            public MinMaxGradient startColor { get => s.Get("startColor", new MinMaxGradient(Color.white)); set => s.Set("startColor", value); }
            public MinMaxCurve gravityModifier { get => s.Get("gravityModifier", new MinMaxCurve(0f)); set => s.Set("gravityModifier", value); }
            public float gravityModifierMultiplier { get => gravityModifier.constantMax; set => gravityModifier = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.Get("simulationSpace", ParticleSystemSimulationSpace.Local); set => s.Set("simulationSpace", value); }
            public Transform customSimulationSpace { get => s.Get<Transform>("customSimulationSpace", null); set => s.Set("customSimulationSpace", value); }
            public float simulationSpeed { get => s.Get("simulationSpeed", 1f); set => s.Set("simulationSpeed", value); }
            public bool useUnscaledTime { get => s.Get("useUnscaledTime", false); set => s.Set("useUnscaledTime", value); }
            public ParticleSystemScalingMode scalingMode { get => s.Get("scalingMode", ParticleSystemScalingMode.Local); set => s.Set("scalingMode", value); }
            public bool playOnAwake { get => s.Get("playOnAwake", true); set => s.Set("playOnAwake", value); }
            public int maxParticles { get => s.Get("maxParticles", 1000); set => s.Set("maxParticles", Math.Max(0, value)); }
            public ParticleSystemEmitterVelocityMode emitterVelocityMode { get => s.Get("emitterVelocityMode", ParticleSystemEmitterVelocityMode.Transform); set => s.Set("emitterVelocityMode", value); }
            public ParticleSystemStopAction stopAction { get => s.Get("stopAction", ParticleSystemStopAction.None); set => s.Set("stopAction", value); }
            public ParticleSystemCullingMode cullingMode { get => s.Get("cullingMode", ParticleSystemCullingMode.Automatic); set => s.Set("cullingMode", value); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem s;
            internal EmissionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("emission.enabled", true); set => s.Set("emission.enabled", value); }
            public MinMaxCurve rateOverTime { get => s.Get("emission.rateOverTime", new MinMaxCurve(10f)); set => s.Set("emission.rateOverTime", value); }
            public float rateOverTimeMultiplier { get => rateOverTime.constantMax; set => rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => s.Get("emission.rateOverDistance", new MinMaxCurve(0f)); set => s.Set("emission.rateOverDistance", value); }
            public float rateOverDistanceMultiplier { get => rateOverDistance.constantMax; set => rateOverDistance = value; }
            public int burstCount { get => Bursts.Length; set { Burst[] b = Bursts; Array.Resize(ref b, value); Bursts = b; } }
            private Burst[] Bursts { get => s.Get("emission.bursts", Array.Empty<Burst>()); set => s.Set("emission.bursts", value); }
            public void SetBursts(Burst[] bursts) => Bursts = bursts != null ? (Burst[])bursts.Clone() : Array.Empty<Burst>();
            public void SetBursts(Burst[] bursts, int size) { Burst[] b = new Burst[size]; Array.Copy(bursts, b, Math.Min(size, bursts.Length)); Bursts = b; }
            public int GetBursts(Burst[] bursts) { Burst[] b = Bursts; int n = Math.Min(b.Length, bursts.Length); Array.Copy(b, bursts, n); return n; }
            public void SetBurst(int index, Burst burst) { Burst[] b = Bursts; b[index] = burst; Bursts = b; }
            public Burst GetBurst(int index) => Bursts[index];
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem s;
            internal ShapeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("shape.enabled", true); set => s.Set("shape.enabled", value); }
            public ParticleSystemShapeType shapeType { get => s.Get("shape.type", ParticleSystemShapeType.Cone); set => s.Set("shape.type", value); }
            public float radius { get => s.Get("shape.radius", 1f); set => s.Set("shape.radius", value); }
            public float radiusThickness { get => s.Get("shape.radiusThickness", 1f); set => s.Set("shape.radiusThickness", value); }
            public float angle { get => s.Get("shape.angle", 25f); set => s.Set("shape.angle", value); }
            public float arc { get => s.Get("shape.arc", 360f); set => s.Set("shape.arc", value); }
            public float length { get => s.Get("shape.length", 5f); set => s.Set("shape.length", value); }
            public Vector3 position { get => s.Get("shape.position", Vector3.zero); set => s.Set("shape.position", value); }
            public Vector3 rotation { get => s.Get("shape.rotation", Vector3.zero); set => s.Set("shape.rotation", value); }
            public Vector3 scale { get => s.Get("shape.scale", Vector3.one); set => s.Set("shape.scale", value); }
            public Mesh mesh { get => s.Get<Mesh>("shape.mesh", null); set => s.Set("shape.mesh", value); }
            public float randomDirectionAmount { get => s.Get("shape.randomDirectionAmount", 0f); set => s.Set("shape.randomDirectionAmount", value); }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal SizeOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("sizeOverLifetime.enabled", false); set => s.Set("sizeOverLifetime.enabled", value); }
            public MinMaxCurve size { get => s.Get("sizeOverLifetime.size", new MinMaxCurve(1f)); set => s.Set("sizeOverLifetime.size", value); }
            public float sizeMultiplier { get => size.curveMultiplier; set { MinMaxCurve c = size; c.curveMultiplier = value; size = c; } }
            public bool separateAxes { get => s.Get("sizeOverLifetime.separateAxes", false); set => s.Set("sizeOverLifetime.separateAxes", value); }
            public MinMaxCurve x { get => s.Get("sizeOverLifetime.x", new MinMaxCurve(1f)); set => s.Set("sizeOverLifetime.x", value); }
            public MinMaxCurve y { get => s.Get("sizeOverLifetime.y", new MinMaxCurve(1f)); set => s.Set("sizeOverLifetime.y", value); }
            public MinMaxCurve z { get => s.Get("sizeOverLifetime.z", new MinMaxCurve(1f)); set => s.Set("sizeOverLifetime.z", value); }
        }

        public struct RotationOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal RotationOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("rotationOverLifetime.enabled", false); set => s.Set("rotationOverLifetime.enabled", value); }
            public bool separateAxes { get => s.Get("rotationOverLifetime.separateAxes", false); set => s.Set("rotationOverLifetime.separateAxes", value); }
            public MinMaxCurve x { get => s.Get("rotationOverLifetime.x", new MinMaxCurve(0f)); set => s.Set("rotationOverLifetime.x", value); }
            public MinMaxCurve y { get => s.Get("rotationOverLifetime.y", new MinMaxCurve(0f)); set => s.Set("rotationOverLifetime.y", value); }
            public MinMaxCurve z { get => s.Get("rotationOverLifetime.z", new MinMaxCurve(0.7853982f)); set => s.Set("rotationOverLifetime.z", value); }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal ColorOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("colorOverLifetime.enabled", false); set => s.Set("colorOverLifetime.enabled", value); }
            public MinMaxGradient color { get => s.Get("colorOverLifetime.color", new MinMaxGradient(Color.white)); set => s.Set("colorOverLifetime.color", value); }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem s;
            internal VelocityOverLifetimeModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("velocityOverLifetime.enabled", false); set => s.Set("velocityOverLifetime.enabled", value); }
            public MinMaxCurve x { get => s.Get("velocityOverLifetime.x", new MinMaxCurve(0f)); set => s.Set("velocityOverLifetime.x", value); }
            public MinMaxCurve y { get => s.Get("velocityOverLifetime.y", new MinMaxCurve(0f)); set => s.Set("velocityOverLifetime.y", value); }
            public MinMaxCurve z { get => s.Get("velocityOverLifetime.z", new MinMaxCurve(0f)); set => s.Set("velocityOverLifetime.z", value); }
            public ParticleSystemSimulationSpace space { get => s.Get("velocityOverLifetime.space", ParticleSystemSimulationSpace.Local); set => s.Set("velocityOverLifetime.space", value); }
        }

        public struct NoiseModule
        {
            private readonly ParticleSystem s;
            internal NoiseModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("noise.enabled", false); set => s.Set("noise.enabled", value); }
            public MinMaxCurve strength { get => s.Get("noise.strength", new MinMaxCurve(1f)); set => s.Set("noise.strength", value); }
            public float frequency { get => s.Get("noise.frequency", 0.5f); set => s.Set("noise.frequency", value); }
            public MinMaxCurve scrollSpeed { get => s.Get("noise.scrollSpeed", new MinMaxCurve(0f)); set => s.Set("noise.scrollSpeed", value); }
        }

        public struct TrailModule
        {
            private readonly ParticleSystem s;
            internal TrailModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("trails.enabled", false); set => s.Set("trails.enabled", value); }
            public MinMaxCurve lifetime { get => s.Get("trails.lifetime", new MinMaxCurve(1f)); set => s.Set("trails.lifetime", value); }
            public MinMaxCurve widthOverTrail { get => s.Get("trails.widthOverTrail", new MinMaxCurve(1f)); set => s.Set("trails.widthOverTrail", value); }
            public MinMaxGradient colorOverTrail { get => s.Get("trails.colorOverTrail", new MinMaxGradient(Color.white)); set => s.Set("trails.colorOverTrail", value); }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem s;
            internal CollisionModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("collision.enabled", false); set => s.Set("collision.enabled", value); }
            public LayerMask collidesWith { get => s.Get("collision.collidesWith", (LayerMask)(-1)); set => s.Set("collision.collidesWith", value); }
            public MinMaxCurve dampen { get => s.Get("collision.dampen", new MinMaxCurve(0f)); set => s.Set("collision.dampen", value); }
            public MinMaxCurve bounce { get => s.Get("collision.bounce", new MinMaxCurve(1f)); set => s.Set("collision.bounce", value); }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem s;
            internal TextureSheetAnimationModule(ParticleSystem s) { this.s = s; }
            public bool enabled { get => s.Get("textureSheetAnimation.enabled", false); set => s.Set("textureSheetAnimation.enabled", value); }
            public int numTilesX { get => s.Get("textureSheetAnimation.numTilesX", 1); set => s.Set("textureSheetAnimation.numTilesX", value); }
            public int numTilesY { get => s.Get("textureSheetAnimation.numTilesY", 1); set => s.Set("textureSheetAnimation.numTilesY", value); }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public ParticleSystemRenderSpace alignment { get; set; }
        public Mesh mesh { get; set; }
        public int meshCount => mesh != null ? 1 : 0;
        public Material trailMaterial { get; set; }
        public float sortingFudge { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float cameraVelocityScale { get; set; }
        public Vector3 pivot { get; set; }
        public bool enableGPUInstancing { get; set; } = true;
        public void SetMeshes(Mesh[] meshes) => mesh = meshes != null && meshes.Length > 0 ? meshes[0] : null;
    }
}
