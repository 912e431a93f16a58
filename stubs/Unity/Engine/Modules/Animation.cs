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

        private void Sort() => m_Curve.Sort((a, b) => a.time.CompareTo(b.time));

        /// <summary>
        /// Keys' inWeight, outWeight and weightedMode are ignored, so every segment is an
        /// unweighted Hermite, unlike Unity, which shapes weighted tangents by their weights.
        /// </summary>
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

        public GradientMode mode { get; set; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = colorKeys != null ? (GradientColorKey[])colorKeys.Clone() : Array.Empty<GradientColorKey>();
            m_AlphaKeys = alphaKeys != null ? (GradientAlphaKey[])alphaKeys.Clone() : Array.Empty<GradientAlphaKey>();
            Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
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
    }

    public sealed class AnimationEvent
    {
    }

    public class AnimationClip : Motion
    {
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; } = 1f;
        public override float averageDuration => length;

        /// <summary>
        /// The body is empty, so sampling poses nothing in this stub, whereas Unity writes the
        /// clip's values at that time onto the GameObject.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = string.Empty;
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Float;
        public float defaultFloat { get; set; }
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

    public class Avatar : Object
    {
        public bool isValid { get; set; } = true;
        public bool isHuman { get; set; }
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
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
    }

    public struct AnimatorTransitionInfo
    {
        internal int m_FullPath, m_Name;
        internal float m_NormalizedTime, m_Duration;
        public float normalizedTime => m_NormalizedTime;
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
        public bool isInitialized => m_Controller != null && gameObject != null && gameObject.activeInHierarchy;
        public bool isHuman => m_Avatar != null && m_Avatar.isHuman;
        public int layerCount => m_Controller != null ? Math.Max(1, m_Controller.layers) : 0;
        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.parameterList.ToArray() : Array.Empty<AnimatorControllerParameter>();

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

        public void SetFloat(int id, float value) => floats[id] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, unlike Unity, which
        /// moves the parameter toward the target over the damp time.
        /// </summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : DefaultOf(id)?.defaultFloat ?? 0f;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) ? v : triggers.Contains(id) || (DefaultOf(id)?.defaultBool ?? false);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        /// <summary>
        /// A set trigger stays set until ResetTrigger or Rebind, because nothing in this stub
        /// consumes it; in Unity, a transition that uses the trigger clears it.
        /// </summary>
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(int id) => triggers.Remove(id);

        private AnimatorControllerParameter DefaultOf(int id)
        {
            if (m_Controller == null) return null;
            foreach (AnimatorControllerParameter p in m_Controller.parameterList) if (p.nameHash == id) return p;
            return null;
        }

        /// <summary>
        /// layerIndex is ignored, and a hash matches any state name or clip name, bare or prefixed
        /// with Base Layer., unlike Unity, which checks only the given layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => m_Controller != null && m_Controller.HasStateHash(stateID);

        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// An unknown hash is not rejected: it becomes the current state with a length of 1,
        /// whereas Unity warns that the state could not be found.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            LayerState s = Layer(layer);
            bool same = s.stateHash == stateNameHash;
            s.stateHash = stateNameHash;
            // The full path hash is the given hash itself, so after a short-name Play the
            // fullPathHash lacks the layer name, unlike Unity, which stores the hash of the
            // layer-qualified path.
            s.fullPathHash = stateNameHash;
            if (!float.IsNegativeInfinity(normalizedTime)) s.time = normalizedTime * StateLength(stateNameHash);
            else if (!same) s.time = 0f;
        }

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
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => default;
        /// <summary>
        /// Always false, like the default transition info and the empty next-clip list, because
        /// this stub never blends between states, unlike Unity.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip c = m_Controller != null ? m_Controller.ClipForState(Layer(layerIndex).stateHash) : null;
            return c != null ? new[] { new AnimatorClipInfo { m_Clip = c, m_Weight = 1f } } : Array.Empty<AnimatorClipInfo>();
        }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => Array.Empty<AnimatorClipInfo>();

        /// <summary>
        /// The bone is found by searching the hierarchy for a transform named like the enum value,
        /// optionally after a colon prefix, not through the avatar's human mapping as in Unity.
        /// </summary>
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
        /// <summary>
        /// Only the layer clocks move, scaled by speed. No pose is evaluated and no transition
        /// fires, unlike Unity's Update, which runs the state machine and writes the animated
        /// values.
        /// </summary>
        public void Update(float deltaTime)
        {
            foreach (LayerState s in layerStates.Values) s.time += deltaTime * speed;
        }
    }
}
