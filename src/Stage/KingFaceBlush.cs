/*
 * Turns king head-contact feedback into a translucent blush drawn over the king's face, and also
 * supplies the pieces that produce that feedback. `KingHeadPressureConfig` decides whether a
 * player's feet are on the head, and `KingHeadPressure` converts time spent there, beyond a grace
 * period, into mood loss. `KingHeadFeedbackReader` turns cumulative `KingHeadFeedbackState`
 * samples into per-change deltas. `KingFaceBlush` subscribes to `KingHeadReaction` feedback and
 * passes it to `KingHeadFeedbackCues`. In LateUpdate it eases a blush value toward the resulting
 * target and writes it into an overlay renderer that shares the king's mesh and bones.
 */
using System;
using CallaDex.Core;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Stage
{
    // 왕 얼굴에 얹는 붉힘. 몸체 머티리얼은 건드리지 않는다 — 기존 메시 위에 쌓는 얇은 오버레이다.
    // 검출은 `KingManager.HeadReaction`이 내며, 이 컴포넌트는 자기 그릇을 그리기만 한다.
    [DisallowMultipleComponent]
    public sealed class KingFaceBlush : MonoBehaviour
    {
        // 붉힘은 셰이더로 얹고, 셰이더는 Resources에서 불러온다.
        public const string ShaderResource = "RoyalProcession/KingFaceBlush";

        /// <summary>
        /// Property ids are resolved once and shared by every instance.
        /// </summary>
        static readonly int BlushId = Shader.PropertyToID("_Blush");
        static readonly int ColorId = Shader.PropertyToID("_BlushColor");
        static readonly int CenterId = Shader.PropertyToID("_BlushCenter");
        static readonly int RadiusId = Shader.PropertyToID("_BlushRadius");

        [Tooltip("붉힘 색. 알파가 최대 진하기다.")]
        [SerializeField] private Color blushColor = new Color(0.95f, 0.12f, 0.08f, 0.7f);
        [Tooltip("붉힘 중심에서 칠할 반경(m).")]
        [SerializeField, Min(0.05f)] private float radius = 0.45f;
        [Tooltip("Head 뼈 기준 붉힘 중심 오프셋(m). 뼈를 따라 돌므로 마차가 방향을 틀어도 얼굴에 붙는다.")]
        [SerializeField] private Vector3 centerOffset = new Vector3(0f, 0.30f, 0f);
        [Tooltip("손실이 시작되고 최대로 붉어지기까지의 시간(초).")]
        [SerializeField, Min(0.01f)] private float riseSeconds = 0.25f;
        [Tooltip("손실이 멈춘 뒤 원래 색으로 돌아오는 시간(초).")]
        [SerializeField, Min(0.01f)] private float fallSeconds = 1.5f;
        [Tooltip("유예 안에 내려와 손실이 없던 접촉의 붉힘 정도.")]
        [SerializeField, Range(0f, 1f)] private float contactBlush = 0.45f;

        private readonly KingHeadFeedbackCues cues = new KingHeadFeedbackCues();

        private SkinnedMeshRenderer source;
        private SkinnedMeshRenderer overlay;
        private Transform head;
        private Material material;
        private KingHeadReaction reaction;
        private float blush;
        private float contactPulse;
        private float nextLookup;
        /// <summary>
        /// Set when the shader cannot be used, after which the overlay is never rebuilt.
        /// </summary>
        private bool missingShader;

        /// <summary>
        /// Adds the component only when the carriage lacks one, so repeated calls are harmless.
        /// </summary>
        public static void Attach(Component carriage)
        {
            if (carriage != null && carriage.GetComponent<KingFaceBlush>() == null)
                carriage.gameObject.AddComponent<KingFaceBlush>();
        }

        public float Blush => blush;

        /// <summary>
        /// Detaches from the reaction and drops all blush, so re-enabling starts from a plain face
        /// with empty cues.
        /// </summary>
        private void OnDisable()
        {
            Subscribe(null);
            blush = contactPulse = 0f;
            if (overlay != null) overlay.enabled = false;
        }

        /// <summary>
        /// Both the overlay object and the material instance are created in BuildOverlay, so this
        /// component destroys them itself.
        /// </summary>
        private void OnDestroy()
        {
            if (overlay != null) Destroy(overlay.gameObject);
            if (material != null) Destroy(material);
        }

        private void LateUpdate()
        {
            // While simulation time is paused, the blush freezes instead of fading.
            if (!SimulationTime.Advancing) return;
            if (overlay == null || reaction == null)
            {
                // Missing pieces are looked up again at most every 0.5 unscaled seconds rather
                // than every frame.
                if (SimulationTime.unscaledTime >= nextLookup)
                {
                    nextLookup = SimulationTime.unscaledTime + 0.5f;
                    Resolve();
                }
            }

            var dt = SimulationTime.unscaledDeltaTime;
            // Rates are per full unit of blush. With the defaults, a 0.45 contact pulse decays in
            // 0.45 × 1.5 = 0.675 s.
            contactPulse = Mathf.MoveTowards(contactPulse, 0f, dt / fallSeconds);
            // The target is full blush while a loss episode is active, otherwise the fading
            // contact pulse.
            var target = Mathf.Max(cues.IsEpisodeActive(SimulationTime.unscaledTimeAsDouble) ? 1f : 0f, contactPulse);
            // With the defaults, blush rises from 0 to 1 in 0.25 s and falls from 1 to 0 in 1.5 s.
            blush = Mathf.MoveTowards(blush, target, dt / (target > blush ? riseSeconds : fallSeconds));
            Apply();
        }

        /// <summary>
        /// A `KingHeadReaction` on this object takes precedence over the one owned by a
        /// `KingManager` found in the scene.
        /// </summary>
        private void Resolve()
        {
            if (reaction == null)
            {
                var found = GetComponent<KingHeadReaction>();
                if (found == null) found = FindAnyObjectByType<KingManager>()?.HeadReaction;
                if (found != null) Subscribe(found);
            }
            if (overlay == null && !missingShader) BuildOverlay();
        }

        /// <summary>
        /// Removing the old handler first prevents double subscriptions. Clearing the cues stops an
        /// episode from the previous source from carrying over.
        /// </summary>
        private void Subscribe(KingHeadReaction value)
        {
            if (reaction != null) reaction.OnHeadFeedbackChanged -= HandleFeedback;
            reaction = value;
            cues.Clear();
            if (reaction != null) reaction.OnHeadFeedbackChanged += HandleFeedback;
        }

        /// <summary>
        /// A baseline clears the blush instantly rather than fading it. New contacts raise the
        /// pulse to at least contactBlush without lowering a stronger one.
        /// </summary>
        private void HandleFeedback(KingHeadLossFeedback feedback)
        {
            var cue = cues.Apply(in feedback, SimulationTime.unscaledTimeAsDouble);
            if (cue.Cleared)
            {
                blush = contactPulse = 0f;
                return;
            }
            if (cue.Complain) contactPulse = Mathf.Max(contactPulse, contactBlush);
        }

        private void BuildOverlay()
        {
            // Returning early without setting missingShader lets a later lookup retry once the rig
            // appears.
            var motion = GetComponentInChildren<SeatedKingMotion>(true);
            if (motion == null) return;
            source = FindKingRenderer(motion.transform, out head);
            if (source == null || head == null || source.sharedMesh == null) return;

            var shader = Resources.Load<Shader>(ShaderResource);
            if (shader == null || !shader.isSupported)
            {
                missingShader = true;
                Debug.LogWarning("[KingFaceBlush] RoyalProcession/KingFaceBlush 셰이더를 쓸 수 없어 얼굴 붉힘을 끈다.", this);
                return;
            }

            // The material is a per-component instance, so each carriage's blush values stay
            // separate.
            material = new Material(shader) { name = "KingFaceBlush (Instance)" };
            // The overlay is placed beside the source renderer with the same layer and local
            // transform, so it lines up with the skinned face.
            var go = new GameObject("KingFaceBlushOverlay") { layer = source.gameObject.layer };
            go.transform.SetParent(source.transform.parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;

            // Sharing the mesh, bones and root bone makes the overlay deform exactly like the
            // king's body.
            overlay = go.AddComponent<SkinnedMeshRenderer>();
            overlay.sharedMesh = source.sharedMesh;
            overlay.bones = source.bones;
            overlay.rootBone = source.rootBone;
            overlay.localBounds = source.localBounds;
            overlay.quality = source.quality;
            overlay.updateWhenOffscreen = source.updateWhenOffscreen;
            // Shadows, probes and motion vectors are off, so the overlay contributes only colour.
            overlay.shadowCastingMode = ShadowCastingMode.Off;
            overlay.receiveShadows = false;
            overlay.lightProbeUsage = LightProbeUsage.Off;
            overlay.reflectionProbeUsage = ReflectionProbeUsage.Off;
            overlay.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;

            // Every submesh gets the blush material, so the whole mesh is covered, and there is
            // always at least one slot.
            var materials = new Material[Mathf.Max(1, source.sharedMesh.subMeshCount)];
            for (var i = 0; i < materials.Length; i++) materials[i] = material;
            overlay.sharedMaterials = materials;
            // Apply enables the overlay only when there is blush to show.
            overlay.enabled = false;
        }

        /// <summary>
        /// Uses the first transform named "Head". It prefers a renderer skinned to that bone,
        /// otherwise the first skinned renderer found, and skips the overlay itself by name.
        /// </summary>
        private static SkinnedMeshRenderer FindKingRenderer(Transform rig, out Transform headBone)
        {
            headBone = null;
            foreach (var t in rig.GetComponentsInChildren<Transform>(true))
            {
                if (t.name == "Head")
                {
                    headBone = t;
                    break;
                }
            }

            SkinnedMeshRenderer fallback = null;
            foreach (var renderer in rig.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                if (renderer.name == "KingFaceBlushOverlay") continue;
                if (ReferenceEquals(fallback, null)) fallback = renderer;
                foreach (var bone in renderer.bones)
                {
                    if (bone == headBone) return renderer;
                }
            }
            return fallback;
        }

        private void Apply()
        {
            if (overlay == null) return;
            // Blush below 0.001, or a hidden or disabled source, turns the overlay off.
            var visible = blush > 0.001f && source != null && source.enabled && source.gameObject.activeInHierarchy;
            overlay.enabled = visible;
            if (!visible) return;

            var mesh = source.sharedMesh;
            // Copying blend-shape weights each visible frame keeps the overlay's facial expression
            // matched to the source.
            for (var i = 0; i < mesh.blendShapeCount; i++)
                overlay.SetBlendShapeWeight(i, source.GetBlendShapeWeight(i));

            material.SetColor(ColorId, blushColor);
            material.SetFloat(BlushId, blush);
            // The centre is recomputed in world space from the head bone every frame, so it
            // follows the head as it moves.
            material.SetVector(CenterId, head.TransformPoint(centerOffset));
            material.SetFloat(RadiusId, radius);
        }
    }

    // 피드백 한 건을 받아 다음 표현의 답(`Apply`)을 내고, 소비자는 그 답을 자기 표현에만 반영한다.
    public sealed class KingHeadFeedbackCues
    {
        /// <summary>
        /// Losses closer together than this many seconds count as one episode.
        /// </summary>
        public const float DefaultEpisodeGap = 0.75f;

        private readonly float episodeGap;
        /// <summary>
        /// Negative infinity means no loss has happened yet, so no episode is active at startup.
        /// </summary>
        private double lastLossAt = double.NegativeInfinity;

        public KingHeadFeedbackCues(float episodeGap = DefaultEpisodeGap)
        {
            // A negative gap is clamped to zero, and with zero no episode ever counts as active.
            this.episodeGap = Math.Max(0f, episodeGap);
        }

        public float EpisodeGap => episodeGap;

        public float EpisodeLoss { get; private set; }

        public double LastLossAt => lastLossAt;

        /// <summary>
        /// Example: loss at 10.0 with the default gap is active at 10.5 (0.5 &lt; 0.75) and
        /// inactive at 10.8.
        /// </summary>
        public bool IsEpisodeActive(double now) => now - lastLossAt < episodeGap;
        public double SecondsSinceLoss(double now) => now - lastLossAt;

        public void Clear()
        {
            lastLossAt = double.NegativeInfinity;
            EpisodeLoss = 0f;
        }

        /// <summary>
        /// A baseline resets everything. Otherwise, a loss arriving after the gap starts a new
        /// episode total, and later losses add to it. Example: 0.2 at t=1 and 0.3 at t=1.5 give 0.5
        /// in one episode; a loss at t=2.4 starts a new one.
        /// </summary>
        public KingHeadCue Apply(in KingHeadLossFeedback feedback, double now)
        {
            if (feedback.IsBaseline)
            {
                Clear();
                return new KingHeadCue(cleared: true, complain: false, lossStarted: false,
                    hasLoss: false, episodeLoss: 0f);
            }

            // `ContactCount` here is the delta from the reader, so any new contact counts as a
            // complaint.
            var complain = feedback.ContactCount != 0;
            var lossStarted = false;
            var hasLoss = feedback.MoodLoss > 0f;
            if (hasLoss)
            {
                lossStarted = !IsEpisodeActive(now);
                if (lossStarted) EpisodeLoss = 0f;
                EpisodeLoss += feedback.MoodLoss;
                lastLossAt = now;
            }
            return new KingHeadCue(cleared: false, complain, lossStarted, hasLoss, EpisodeLoss);
        }

        public static string ComplaintLine(uint contactCount, string[] lines)
        {
            if (lines == null || lines.Length == 0) return string.Empty;
            // Cycles through the lines starting at the first contact. Counts 0 and 1 both pick
            // index 0, and count 5 with 3 lines picks (5−1) % 3 = 1.
            var index = (int)((contactCount == 0 ? 0U : contactCount - 1U) % (uint)lines.Length);
            return lines[index];
        }

        public static string FormatLoss(float loss)
        {
            // Rounds to one decimal, away from zero, with a floor of 0.1. Whole numbers drop the
            // decimal: 2.0 gives "-2", and 0.04 gives "-0.1".
            var rounded = Math.Max(0.1, Math.Round((double)loss, 1, MidpointRounding.AwayFromZero));
            return "-" + rounded.ToString(rounded % 1d == 0d ? "0" : "0.0", System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Immutable answer to one feedback item. Consumers read only the flags they need.
    /// </summary>
    public readonly struct KingHeadCue
    {
        public KingHeadCue(bool cleared, bool complain, bool lossStarted, bool hasLoss, float episodeLoss)
        {
            Cleared = cleared;
            Complain = complain;
            LossStarted = lossStarted;
            HasLoss = hasLoss;
            EpisodeLoss = episodeLoss;
        }

        public bool Cleared { get; }
        public bool Complain { get; }
        public bool LossStarted { get; }
        public bool HasLoss { get; }
        public float EpisodeLoss { get; }
    }

    // 입력을 바꾸지 않고 읽어 피드백 한 번의 몫을 계산한다. 첫 값이나 새 시도는 기준선이 되고,
    // 그 뒤로는 늘어난 손실과 접촉 수만 몫으로 낸다.
    public sealed class KingHeadFeedbackReader
    {
        public bool HasBaseline { get; private set; }
        public KingHeadFeedbackState Current { get; private set; }

        public void Reset()
        {
            HasBaseline = false;
            Current = default;
        }

        /// <summary>
        /// Samples are cumulative totals, and the deltas are derived from the last accepted one.
        /// </summary>
        public bool TryRead(KingHeadFeedbackState sample, out KingHeadLossFeedback feedback)
        {
            feedback = default;
            if (!sample.IsValid) return false;

            // The first sample, or a newer attempt, becomes the baseline with zero deltas.
            // AttemptChanged is true only when an earlier baseline existed.
            if (!HasBaseline || sample.Attempt > Current.Attempt)
            {
                var attemptChanged = HasBaseline && sample.Attempt != Current.Attempt;
                Current = sample;
                HasBaseline = true;
                feedback = new KingHeadLossFeedback(sample, 0f, 0u, true, attemptChanged);
                return true;
            }

            // Older attempts, shrinking counters and repeats are dropped, so the unsigned
            // subtraction below cannot wrap. Example: current (2, 3, 4.5) and sample (2, 5, 6.0)
            // yield loss 1.5 and 2 contacts.
            if (sample.Attempt < Current.Attempt || sample.ContactCount < Current.ContactCount ||
                sample.MoodLoss < Current.MoodLoss || sample.Equals(Current)) return false;

            feedback = new KingHeadLossFeedback(sample, sample.MoodLoss - Current.MoodLoss,
                sample.ContactCount - Current.ContactCount, false, false);
            Current = sample;
            return true;
        }
    }

    [Serializable]
    public struct KingHeadFeedbackState : INetworkSerializable, IEquatable<KingHeadFeedbackState>
    {
        public uint Attempt;
        public uint ContactCount;
        public float MoodLoss;

        public KingHeadFeedbackState(uint attempt, uint contactCount, float moodLoss)
        {
            Attempt = attempt;
            ContactCount = contactCount;
            MoodLoss = moodLoss;
        }

        /// <summary>
        /// The attempt must be non-zero and the loss finite and non-negative. Anything else is
        /// never read.
        /// </summary>
        public bool IsValid =>
            Attempt > 0u && MoodLoss >= 0f && !float.IsNaN(MoodLoss) && !float.IsInfinity(MoodLoss);

        /// <summary>
        /// Both network endpoints serialize in this fixed order: attempt, contacts, loss.
        /// </summary>
        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref Attempt);
            serializer.SerializeValue(ref ContactCount);
            serializer.SerializeValue(ref MoodLoss);
        }

        public bool Equals(KingHeadFeedbackState other) =>
            Attempt == other.Attempt && ContactCount == other.ContactCount && MoodLoss == other.MoodLoss;

        public override bool Equals(object obj) => obj is KingHeadFeedbackState other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Attempt, ContactCount, MoodLoss);
    }

    public readonly struct KingHeadLossFeedback
    {
        public KingHeadLossFeedback(
            KingHeadFeedbackState state,
            float moodLoss,
            uint contactCount,
            bool isBaseline,
            bool attemptChanged)
        {
            State = state;
            MoodLoss = moodLoss;
            ContactCount = contactCount;
            IsBaseline = isBaseline;
            AttemptChanged = attemptChanged;
        }

        /// <summary>
        /// These values are deltas since the previous accepted sample, while State holds the
        /// cumulative sample itself.
        /// </summary>
        public uint ContactCount { get; }

        public KingHeadFeedbackState State { get; }
        public float MoodLoss { get; }
        public bool IsBaseline { get; }
        public bool AttemptChanged { get; }
    }

    // 왕 머리에 닿은 내 발을 가른다.
    [System.Serializable]
    public sealed class KingHeadPressureConfig
    {
        public float headHalfWidth;
        public float headHalfLength;
        public float headSurfaceHeight;
        public float footTolerance;
        public float playerHalfHeight;
        public float graceSeconds;
        public float moodPerSecond;

        private static KingHeadPressureConfig cached;
        // 한 번 읽고 공유한다.
        public static KingHeadPressureConfig Current =>
            cached ?? (cached = JsonUtility.FromJson<KingHeadPressureConfig>(
                Resources.Load<TextAsset>("StageData/carriage-riding").text));
        /// <summary>
        /// The player root is in head-local space. Example: half-height 0.9 and surface 1.2 put the
        /// feet at 1.2 for a root y of 2.1, which is inside the band. Feet may sit 0.04 below the
        /// surface or up to footTolerance above it.
        /// </summary>
        public bool Contains(Vector3 localPlayerRoot, bool grounded)
        {
            var footHeight = localPlayerRoot.y - playerHalfHeight;
            return grounded
                && Mathf.Abs(localPlayerRoot.x) <= headHalfWidth
                && Mathf.Abs(localPlayerRoot.z) <= headHalfLength
                && footHeight >= headSurfaceHeight - 0.04f
                && footHeight <= headSurfaceHeight + footTolerance;
        }
    }

    public sealed class KingHeadPressure
    {
        /// <summary>
        /// Seconds of continuous standing. Stepping off resets it, so the grace period starts over.
        /// </summary>
        private float held;

        /// <summary>
        /// Becomes true only once the standing time exceeds the grace period.
        /// </summary>
        public bool Active => held > KingHeadPressureConfig.Current.graceSeconds;

        public void Reset()
        {
            held = 0f;
        }

        // 유지와 누적. 유예를 넘긴 시간만큼 손실이 나온다.
        public float Tick(bool standing, float dt)
        {
            // A zero or negative step gives no loss but keeps the accumulated time.
            if (!standing) { Reset(); return 0f; }
            if (dt <= 0f) return 0f;

            var config = KingHeadPressureConfig.Current;
            // Only the part of this step beyond the grace period counts. Example: with grace 0.5
            // and 4 per second, held 0.4 plus dt 0.2 gives (0.1 − 0) × 4 = 0.4.
            var before = Mathf.Max(0f, held - config.graceSeconds);
            held += dt;
            var after = Mathf.Max(0f, held - config.graceSeconds);
            return (after - before) * config.moodPerSecond;
        }
    }
}
