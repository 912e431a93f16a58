// Stand-in for Unity's animation module: Animator as a parameter store with a current state and clock,
// AnimationCurve with real keyframe (Hermite) interpolation, Gradient, clips and controllers as data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, Fixed = 1, UnscaledTime = 2 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg = 1, RightUpperLeg = 2, LeftLowerLeg = 3, RightLowerLeg = 4, LeftFoot = 5, RightFoot = 6, Spine = 7, Chest = 8,
        Neck = 9, Head = 10, LeftShoulder = 11, RightShoulder = 12, LeftUpperArm = 13, RightUpperArm = 14, LeftLowerArm = 15, RightLowerArm = 16,
        LeftHand = 17, RightHand = 18, LeftToes = 19, RightToes = 20, LeftEye = 21, RightEye = 22, Jaw = 23,
        LeftThumbProximal = 24, LeftThumbIntermediate = 25, LeftThumbDistal = 26, LeftIndexProximal = 27, LeftIndexIntermediate = 28, LeftIndexDistal = 29,
        LeftMiddleProximal = 30, LeftMiddleIntermediate = 31, LeftMiddleDistal = 32, LeftRingProximal = 33, LeftRingIntermediate = 34, LeftRingDistal = 35,
        LeftLittleProximal = 36, LeftLittleIntermediate = 37, LeftLittleDistal = 38, RightThumbProximal = 39, RightThumbIntermediate = 40, RightThumbDistal = 41,
        RightIndexProximal = 42, RightIndexIntermediate = 43, RightIndexDistal = 44, RightMiddleProximal = 45, RightMiddleIntermediate = 46, RightMiddleDistal = 47,
        RightRingProximal = 48, RightRingIntermediate = 49, RightRingDistal = 50, RightLittleProximal = 51, RightLittleIntermediate = 52, RightLittleDistal = 53,
        UpperChest = 54, LastBone = 55
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public float inWeight;
        public float outWeight;
        public WeightedMode weightedMode;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
            inWeight = 1f / 3f; outWeight = 1f / 3f; weightedMode = WeightedMode.None;
        }
        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
            : this(time, value, inTangent, outTangent)
        {
            this.inWeight = inWeight; this.outWeight = outWeight;
        }
    }

    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] private List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) m_Curve.AddRange(keys);
            Sort();
        }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        public Keyframe[] keys { get => m_Curve.ToArray(); set { m_Curve = new List<Keyframe>(value ?? Array.Empty<Keyframe>()); Sort(); } }
        public int length => m_Curve.Count;
        public Keyframe this[int index] => m_Curve[index];

        private void Sort() => m_Curve.Sort((a, b) => a.time.CompareTo(b.time));

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Curve.Count; i++) if (m_Curve[i].time == key.time) return -1;
            m_Curve.Add(key);
            Sort();
            return m_Curve.IndexOf(key);
        }
        public int MoveKey(int index, Keyframe key)
        {
            m_Curve.RemoveAt(index);
            m_Curve.Add(key);
            Sort();
            return m_Curve.IndexOf(key);
        }
        public void RemoveKey(int index) => m_Curve.RemoveAt(index);
        public void ClearKeys() => m_Curve.Clear();
        public void SmoothTangents(int index, float weight) { }

        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (n == 1) return m_Curve[0].value;
            float start = m_Curve[0].time, end = m_Curve[n - 1].time;
            float span = end - start;
            if (time < start)
            {
                if (span > 0f && preWrapMode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
                else if (span > 0f && preWrapMode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
                else return m_Curve[0].value;
            }
            else if (time > end)
            {
                if (span > 0f && postWrapMode == WrapMode.Loop) time = start + Mathf.Repeat(time - start, span);
                else if (span > 0f && postWrapMode == WrapMode.PingPong) time = start + Mathf.PingPong(time - start, span);
                else return m_Curve[n - 1].value;
            }
            for (int i = 0; i < n - 1; i++)
            {
                Keyframe a = m_Curve[i], b = m_Curve[i + 1];
                if (time < a.time || time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
                float t = (time - a.time) / dt;
                // Cubic Hermite between the two keys with their tangents.
                float t2 = t * t, t3 = t2 * t;
                float h00 = 2f * t3 - 3f * t2 + 1f, h10 = t3 - 2f * t2 + t, h01 = -2f * t3 + 3f * t2, h11 = t3 - t2;
                return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
            }
            return m_Curve[n - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Curve.Count != other.m_Curve.Count) return false;
            for (int i = 0; i < m_Curve.Count; i++) if (!m_Curve[i].Equals(other.m_Curve[i])) return false;
            return true;
        }
        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Curve.Count;
        public void CopyFrom(AnimationCurve other) { m_Curve = new List<Keyframe>(other.m_Curve); preWrapMode = other.preWrapMode; postWrapMode = other.postWrapMode; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1, PerceptualBlend = 2 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => SetKeys(value, m_AlphaKeys); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => SetKeys(m_ColorKeys, value); }
        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = colorKeys != null ? (GradientColorKey[])colorKeys.Clone() : Array.Empty<GradientColorKey>();
            m_AlphaKeys = alphaKeys != null ? (GradientAlphaKey[])alphaKeys.Clone() : Array.Empty<GradientAlphaKey>();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                c = m_ColorKeys[m_ColorKeys.Length - 1].color;
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else
                {
                    for (int i = 0; i < m_ColorKeys.Length - 1; i++)
                    {
                        GradientColorKey a = m_ColorKeys[i], b = m_ColorKeys[i + 1];
                        if (time >= a.time && time <= b.time)
                        {
                            c = mode == GradientMode.Fixed ? b.color : Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                            break;
                        }
                    }
                }
            }
            float alpha = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                alpha = m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else
                {
                    for (int i = 0; i < m_AlphaKeys.Length - 1; i++)
                    {
                        GradientAlphaKey a = m_AlphaKeys[i], b = m_AlphaKeys[i + 1];
                        if (time >= a.time && time <= b.time)
                        {
                            alpha = mode == GradientMode.Fixed ? b.alpha : Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 1f);
                            break;
                        }
                    }
                }
            }
            c.a = alpha;
            return c;
        }

        public bool Equals(Gradient other) => other != null && mode == other.mode && Same(m_ColorKeys, other.m_ColorKeys) && Same(m_AlphaKeys, other.m_AlphaKeys);
        private static bool Same<T>(T[] a, T[] b)
        {
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (!a[i].Equals(b[i])) return false;
            return true;
        }
        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => m_ColorKeys.Length ^ (m_AlphaKeys.Length << 4);
    }

    public class Motion : Object
    {
        public virtual float averageDuration => 0f;
        public bool isLooping { get; set; }
        public bool legacy { get; set; }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = string.Empty;
        public string stringParameter { get; set; } = string.Empty;
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }
    }

    public class AnimationClip : Motion
    {
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public Bounds localBounds { get; set; }
        public bool humanMotion { get; set; }
        public bool empty => false;
        public bool hasRootMotion => false;
        public Vector3 averageSpeed => Vector3.zero;
        public float averageAngularSpeed => 0f;
        public override float averageDuration => length;
        public AnimationEvent[] events { get => m_Events.ToArray(); set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }

        public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }
        public void SampleAnimation(GameObject go, float time) { }
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
        public void ClearCurves() { }
        public void EnsureQuaternionContinuity() { }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = string.Empty;
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Float;
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> clips = new List<AnimationClip>();
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal readonly List<string> stateNames = new List<string>();
        internal int layers = 1;

        public AnimationClip[] animationClips => clips.ToArray();

        internal bool HasStateHash(int hash)
        {
            foreach (string s in stateNames)
                if (Animator.StringToHash(s) == hash || Animator.StringToHash("Base Layer." + s) == hash) return true;
            foreach (AnimationClip c in clips)
                if (c != null && (Animator.StringToHash(c.name) == hash || Animator.StringToHash("Base Layer." + c.name) == hash)) return true;
            return false;
        }

        internal AnimationClip ClipForState(int hash)
        {
            foreach (AnimationClip c in clips)
                if (c != null && (Animator.StringToHash(c.name) == hash || Animator.StringToHash("Base Layer." + c.name) == hash)) return c;
            return null;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();
        private RuntimeAnimatorController m_Controller;

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                clips.Clear(); parameterList.Clear(); stateNames.Clear();
                if (value != null)
                {
                    clips.AddRange(value.clips);
                    parameterList.AddRange(value.parameterList);
                    stateNames.AddRange(value.stateNames);
                    layers = value.layers;
                }
            }
        }
        public int overridesCount => clips.Count;

        public AnimationClip this[AnimationClip original]
        {
            get => original != null && overrides.TryGetValue(original, out AnimationClip c) ? c : null;
            set { if (original != null) overrides[original] = value; }
        }
        public AnimationClip this[string name]
        {
            get { foreach (var kv in overrides) if (kv.Key.name == name) return kv.Value; return null; }
            set { foreach (AnimationClip c in clips) if (c != null && c.name == name) overrides[c] = value; }
        }
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            list.Clear();
            foreach (AnimationClip c in clips) list.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, this[c]));
        }
        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> list)
        {
            foreach (var kv in list) if (kv.Key != null) overrides[kv.Key] = kv.Value;
        }
    }

    public class Avatar : Object
    {
        public bool isValid { get; set; } = true;
        public bool isHuman { get; set; }
    }

    public class AvatarMask : Object
    {
        public int transformCount { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Path, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed, m_SpeedMultiplier;
        internal bool m_Loop;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_Name || h == m_Path;
        }
        public int fullPathHash => m_FullPath;
        public int nameHash => m_Path;
        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public int tagHash => m_Tag;
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public bool loop => m_Loop;
    }

    public struct AnimatorTransitionInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_NormalizedTime, m_Duration;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Name || Animator.StringToHash(name) == m_FullPath;
        public bool IsUserName(string name) => Animator.StringToHash(name) == m_Name;
        public int fullPathHash => m_FullPath;
        public int nameHash => m_Name;
        public int userNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float duration => m_Duration;
        public bool anyState => false;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    public class Animator : Behaviour
    {
        private sealed class LayerState
        {
            public int stateHash;
            public int fullPathHash;
            public float time;
            public float weight = 1f;
        }

        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private Avatar m_Avatar;
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<int, LayerState> layerStates = new Dictionary<int, LayerState>();

        internal static readonly List<Animator> Live = new List<Animator>();
        internal int boundOutputs;

        internal override void OnEngineAttached()
        {
            base.OnEngineAttached();
            if (!Live.Contains(this)) Live.Add(this);
            PlayerLoopHost.AfterLateUpdate -= TickAll;
            PlayerLoopHost.AfterLateUpdate += TickAll;
        }
        internal override void OnEngineCloned(Component original)
        {
            base.OnEngineCloned(original);
            if (!Live.Contains(this)) Live.Add(this);
            PlayerLoopHost.AfterLateUpdate -= TickAll;
            PlayerLoopHost.AfterLateUpdate += TickAll;
        }
        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            Live.Remove(this);
        }

        // Each frame the animators that run on their own (not through a playable graph) advance their state clock.
        private static void TickAll()
        {
            foreach (Animator a in Live.ToArray())
            {
                if (a == null || !a.isActiveAndEnabled || a.m_Controller == null || a.boundOutputs > 0) continue;
                a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; Rebind(); } }
        public Avatar avatar { get => m_Avatar; set => m_Avatar = value; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool writeDefaultValuesOnDisable { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool stabilizeFeet { get; set; }
        public float playbackTime { get; set; }
        public bool isInitialized => m_Controller != null && gameObject != null && gameObject.activeInHierarchy;
        public bool isHuman => m_Avatar != null && m_Avatar.isHuman;
        public bool hasRootMotion => false;
        public bool hasBoundPlayables => boundOutputs > 0;
        public bool isOptimizable => false;
        public float humanScale => 1f;
        public bool layersAffectMassCenter { get; set; }
        public Vector3 deltaPosition => Vector3.zero;
        public Quaternion deltaRotation => Quaternion.identity;
        public Vector3 velocity => Vector3.zero;
        public Vector3 angularVelocity => Vector3.zero;
        public Vector3 rootPosition { get => transform.position; set => transform.position = value; }
        public Quaternion rootRotation { get => transform.rotation; set => transform.rotation = value; }
        public Vector3 bodyPosition { get; set; }
        public Quaternion bodyRotation { get; set; } = Quaternion.identity;
        public float gravityWeight => 0f;
        public int layerCount => m_Controller != null ? Math.Max(1, m_Controller.layers) : 0;
        public int parameterCount => m_Controller != null ? m_Controller.parameterList.Count : 0;
        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameterList.ToArray() : Array.Empty<AnimatorControllerParameter>();
        public AnimatorControllerParameter GetParameter(int index) => parameters[index];

        public static int StringToHash(string name)
        {
            // CRC-32 of the UTF-8 name, as an int.
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        private LayerState Layer(int layer)
        {
            if (layer < 0) layer = 0;
            if (!layerStates.TryGetValue(layer, out LayerState s))
            {
                s = new LayerState { weight = layer == 0 ? 1f : 0f };
                layerStates[layer] = s;
            }
            return s;
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => floats[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : DefaultOf(id)?.defaultFloat ?? 0f;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) ? v : triggers.Contains(id) || (DefaultOf(id)?.defaultBool ?? false);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out int v) ? v : DefaultOf(id)?.defaultInt ?? 0;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public bool IsParameterControlledByCurve(string name) => false;
        public bool IsParameterControlledByCurve(int id) => false;

        private AnimatorControllerParameter DefaultOf(int id)
        {
            if (m_Controller == null) return null;
            foreach (AnimatorControllerParameter p in m_Controller.parameterList) if (p.nameHash == id) return p;
            return null;
        }

        public bool HasState(int layerIndex, int stateID) => m_Controller != null && m_Controller.HasStateHash(stateID);

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            LayerState s = Layer(layer);
            bool same = s.stateHash == stateNameHash;
            s.stateHash = stateNameHash;
            s.fullPathHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) s.time = normalizedTime * StateLength(stateNameHash);
            else if (!same) s.time = 0f;
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => PlayInFixedTime(StringToHash(stateName), layer, fixedTime);
        public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, layer);
            if (!float.IsNegativeInfinity(fixedTime)) Layer(layer).time = fixedTime;
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Play(StringToHash(stateName), layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
            => Play(stateHashName, layer, normalizedTimeOffset);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => PlayInFixedTime(StringToHash(stateName), layer, fixedTimeOffset);
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
            => PlayInFixedTime(stateHashName, layer, fixedTimeOffset);

        private float StateLength(int hash)
        {
            AnimationClip c = m_Controller != null ? m_Controller.ClipForState(hash) : null;
            return c != null && c.length > 0f ? c.length : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            float len = StateLength(s.stateHash);
            AnimationClip c = m_Controller != null ? m_Controller.ClipForState(s.stateHash) : null;
            return new AnimatorStateInfo
            {
                m_FullPath = s.fullPathHash, m_Name = s.stateHash, m_Path = s.stateHash, m_Length = len,
                m_NormalizedTime = len > 0f ? s.time / len : 0f, m_Speed = speed, m_SpeedMultiplier = 1f, m_Loop = c != null && c.isLooping
            };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip c = m_Controller != null ? m_Controller.ClipForState(Layer(layerIndex).stateHash) : null;
            return c != null ? new[] { new AnimatorClipInfo { m_Clip = c, m_Weight = 1f } } : Array.Empty<AnimatorClipInfo>();
        }
        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) { clips.Clear(); clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex)); }
        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => Array.Empty<AnimatorClipInfo>();
        public void GetNextAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) => clips.Clear();
        public int GetNextAnimatorClipInfoCount(int layerIndex) => 0;

        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;
        public float GetLayerWeight(int layerIndex) => Layer(layerIndex).weight;
        public void SetLayerWeight(int layerIndex, float weight) => Layer(layerIndex).weight = weight;

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            if (!isHuman || transform == null) return null;
            return FindDeep(transform, humanBoneId.ToString());
        }
        private static Transform FindDeep(Transform t, string name)
        {
            if (t.name == name || t.name.EndsWith(":" + name, StringComparison.Ordinal)) return t;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform r = FindDeep(t.GetChild(i), name);
                if (r != null) return r;
            }
            return null;
        }

        public void Rebind()
        {
            floats.Clear(); ints.Clear(); bools.Clear(); triggers.Clear(); layerStates.Clear();
        }
        public void ResetControllerState() => Rebind();
        public void WriteDefaultValues() { }
        public void Update(float deltaTime)
        {
            foreach (LayerState s in layerStates.Values) s.time += deltaTime * speed;
        }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        public void MatchTarget(Vector3 matchPosition, Quaternion matchRotation, AvatarTarget targetBodyPart, MatchTargetWeightMask weightMask, float startNormalizedTime, float targetNormalizedTime = 1f) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) { }
        public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation) { }
    }

    public enum AvatarTarget { Root = 0, Body = 1, LeftFoot = 2, RightFoot = 3, LeftHand = 4, RightHand = 5 }
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public struct MatchTargetWeightMask
    {
        public MatchTargetWeightMask(Vector3 positionXYZWeight, float rotationWeight) { this.positionXYZWeight = positionXYZWeight; this.rotationWeight = rotationWeight; }
        public Vector3 positionXYZWeight { get; set; }
        public float rotationWeight { get; set; }
    }

    public class AnimationState : TrackedReference
    {
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
    }

    public class TrackedReference { }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        private AnimationState playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public bool isPlaying => playing != null;
        public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;
        public int GetClipCount() => states.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            states[newName] = new AnimationState { clip = clip, name = newName };
        }
        public void RemoveClip(string clipName) => states.Remove(clipName);
        public bool Play() => clip != null ? Play(clip.name) : false;
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (!states.TryGetValue(animation, out AnimationState s))
            {
                if (clip == null || clip.name != animation) return false;
                s = new AnimationState { clip = clip, name = animation };
                states[animation] = s;
            }
            s.time = 0f;
            s.enabled = true;
            playing = s;
            return true;
        }
        public AnimationState CrossFadeQueued(string animation) { Play(animation); return playing; }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public void Stop() { playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) playing = null; }
        public void Rewind() { if (playing != null) playing.time = 0f; }
        public void Sample() { }
        public bool IsPlaying(string name) => playing != null && playing.name == name;
        public System.Collections.IEnumerator GetEnumerator() => states.Values.GetEnumerator();
    }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
}
