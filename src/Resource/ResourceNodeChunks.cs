/*
 * Shows how far a resource node has been gathered, in one of two ways. With an outcrop patch
 * attached, it hands the gather count to the patch. Otherwise it hides a fixed list of chunk
 * objects in proportion to the count against the definition's gather total. It listens to the
 * node's gather-count event while enabled, and Refresh or SetOutcrop redraw from the node's
 * current count. shownCount holds the last drawn count, so chip effects play only when the count
 * rises during play.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Resource
{
    [DisallowMultipleComponent, RequireComponent(typeof(ResourceNode))]
    public sealed class ResourceNodeChunks : MonoBehaviour
    {
        [SerializeField] private Color dustColor = new Color(0.55f, 0.58f, 0.6f, 1f);

        [SerializeField] private GameObject intact;

        /// <summary>
        /// Index 0 goes first, because Apply keeps active only the indices at or above the number
        /// already removed.
        /// </summary>
        [Tooltip("위쪽부터 떨어져 나갈 순서. 닫힌 단면과 convex 콜라이더를 가진 조각들.")]
        [SerializeField] private GameObject[] chunks;

        /// <summary>
        /// Also returned as SurfaceMaterial. Without it or debrisMesh, no chips are spawned.
        /// </summary>
        [SerializeField] private Material debrisMaterial;
        [SerializeField] private Mesh debrisMesh;

        [Tooltip("이 노드와 맞닿은 연속 암반의 경계를 격자 끝까지 채운다. 서로 다른 광물이 붙는 지대에 사용한다.")]
        [SerializeField] private bool flushOutcropEdges;

        [Tooltip("연결된 작은 암반의 경계를 완만하게 다듬어 하나의 자연스러운 덩어리로 만든다.")]
        [SerializeField] private bool roundedOutcrop;

        private ResourceNode node;
        /// <summary>
        /// Gather count last drawn by Apply. The next count is compared with it to decide whether
        /// chips appear and which chunk has just broken off.
        /// </summary>
        private int shownCount;
        /// <summary>
        /// While this is set, Apply draws through the patch instead of the chunk list. It is not
        /// saved with the component, so it only comes from SetOutcrop.
        /// </summary>
        [System.NonSerialized] public MineralOutcropPatch Outcrop;

        public bool FlushOutcropEdges => flushOutcropEdges;
        public bool RoundedOutcrop => roundedOutcrop;
        public Material SurfaceMaterial => debrisMaterial;

        /// <summary>
        /// Hides every child renderer outside the patch. In play mode it also disables colliders
        /// outside the patch, then has the node rebuild its interaction colliders. Outside play
        /// mode, colliders are left untouched. Refresh then redraws through the patch.
        /// </summary>
        public void SetOutcrop(MineralOutcropPatch patch)
        {
            Outcrop = patch;
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (!renderer.transform.IsChildOf(patch.transform))
                    renderer.forceRenderingOff = true;
            }
            if (Application.isPlaying)
            {
                foreach (var collider in GetComponentsInChildren<Collider>(true))
                {
                    if (!collider.transform.IsChildOf(patch.transform))
                        collider.enabled = false;
                }
                GetComponent<ResourceNode>().RefreshInteractionColliders();
            }
            Refresh();
        }

        /// <summary>
        /// Only renderers are unhidden here, and nothing is redrawn until Refresh runs.
        /// </summary>
        public void ClearOutcrop()
        {
            Outcrop = null;
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
                renderer.forceRenderingOff = false;
        }

        public int VisibleChunkCount { get; private set; }

        /// <summary>
        /// Draws the current count without effects, so enabling a part-gathered node shows its
        /// state without a burst of chips.
        /// </summary>
        private void OnEnable()
        {
            node = GetComponent<ResourceNode>();
            node.OnGatherCountChanged += HandleCountChanged;
            Apply(node.GatheredCount, false);
        }

        private void OnDisable()
        {
            if (node != null) node.OnGatherCountChanged -= HandleCountChanged;
        }

        /// <summary>
        /// Fetches the node itself because it may be called before OnEnable has cached it.
        /// </summary>
        public void Refresh()
        {
            if (node == null) node = GetComponent<ResourceNode>();
            Apply(node.GatheredCount, false);
        }

        private void HandleCountChanged(int count)
        {
            // Chips are requested only in play mode and only when the count went up. A lower count
            // redraws silently.
            Apply(count, Application.isPlaying && count > shownCount);
        }

        private void Apply(int count, bool effects)
        {
            if (Outcrop != null)
            {
                // The patch returns the visible count and the point where chips should appear.
                // Chips there use a fixed size of 2.
                VisibleChunkCount = Outcrop.Apply(count, out var point);
                if (effects && count > shownCount)
                    EmitDebris(point, Vector3.one * 2f);
                shownCount = count;
                return;
            }

            int total = chunks != null ? chunks.Length : 0;
            // A missing definition or a gather total below 1 counts as 1, so the divisions below
            // never divide by zero.
            int gatherCount = node.Definition != null
                ? Mathf.Max(1, node.Definition.GatherCount) : 1;
            // Example: with 6 chunks, a gather total of 3 and count 2, 6*2/3 = 4 chunks are
            // removed, so only indices 4 and 5 stay visible. The long product avoids int overflow,
            // and the clamp caps counts past the total.
            int removedNow = Mathf.Clamp(
                (int)((long)total * count / gatherCount), 0, total);
            int removedBefore = Mathf.Clamp(
                (int)((long)total * shownCount / gatherCount), 0, total);

            // The intact object shows only at count 0. At count 0 every chunk is hidden, so the
            // two never show together.
            if (intact != null) intact.SetActive(count == 0);
            for (int index = 0; index < total; index++)
            {
                if (chunks[index] != null)
                    chunks[index].SetActive(count > 0 && index >= removedNow);
            }
            // This counts slots, including empty ones. At count 0 it still equals the full length
            // while the intact object stands in for the chunks.
            VisibleChunkCount = total - removedNow;

            shownCount = count;

            if (effects && removedNow > removedBefore && total > 0)
            {
                // removedBefore is the first index hidden by this step. Going from count 1 to 2 in
                // the example above, removedBefore is 2, so chips come from chunk 2. Min keeps the
                // index in range.
                var lastRemoved = chunks[Mathf.Min(removedBefore, total - 1)];
                var filter = lastRemoved != null
                    ? lastRemoved.GetComponent<MeshFilter>() : null;
                // A removed chunk without a mesh filter or mesh gives no chips.
                if (filter != null && filter.sharedMesh != null)
                {
                    EmitDebris(filter.transform.TransformPoint(
                            filter.sharedMesh.bounds.center),
                        filter.transform.lossyScale);
                }
            }
        }

        /// <summary>
        /// Builds a one-shot, world-space particle object with emission off, then emits each chip
        /// by hand in a ring around the position, moving outward and upward. Sand nodes get
        /// smaller, slower chips, and more of them: 28 against 18.
        /// </summary>
        private void EmitDebris(Vector3 position, Vector3 size)
        {
            if (debrisMesh == null || debrisMaterial == null) return;
            bool sand = node.Definition != null
                && node.Definition.ResourceType == ResourceType.Sand;

            var effect = new GameObject("Mining chips");
            effect.layer = gameObject.layer;
            effect.transform.position = position;
            var particles = effect.AddComponent<ParticleSystem>();
            // The system is stopped and cleared first so its main settings, such as duration, can
            // be changed. Unity refuses a duration change while the system plays.
            particles.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            var main = particles.main;
            main.playOnAwake = false;
            main.loop = false;
            main.duration = 1.15f;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.65f, 1.05f);
            main.startSpeed = 0f;
            main.startSize = sand
                ? new ParticleSystem.MinMaxCurve(0.055f, 0.13f)
                : new ParticleSystem.MinMaxCurve(0.11f, 0.24f);
            main.startColor = dustColor;
            main.gravityModifier = 1.1f;
            main.startRotation3D = true;
            main.startRotationX = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
            main.startRotationY = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
            main.startRotationZ = new ParticleSystem.MinMaxCurve(0f, Mathf.PI * 2f);
            const int shardCount = 28;
            int shardMax = sand ? shardCount : 18;
            main.maxParticles = shardMax;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.cullingMode = ParticleSystemCullingMode.AlwaysSimulate;
            // The object removes itself once its particles finish. In play mode a timed removal is
            // also scheduled below.
            main.stopAction = ParticleSystemStopAction.Destroy;
            var emission = particles.emission; emission.enabled = false;
            var shape = particles.shape; shape.enabled = false;
            var sizeOverLifetime = particles.sizeOverLifetime;
            sizeOverLifetime.enabled = true;
            // Each chip keeps full size for the first 65% of its life, then shrinks to nothing by
            // the end.
            sizeOverLifetime.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(
                new Keyframe(0f, 1f), new Keyframe(0.65f, 1f), new Keyframe(1f, 0f)));
            var rotation = particles.rotationOverLifetime;
            rotation.enabled = true;
            rotation.separateAxes = true;
            rotation.x = new ParticleSystem.MinMaxCurve(-7f, 7f);
            rotation.z = new ParticleSystem.MinMaxCurve(-9f, 9f);

            var renderer = effect.GetComponent<ParticleSystemRenderer>();
            renderer.renderMode = ParticleSystemRenderMode.Mesh;
            renderer.mesh = debrisMesh;
            renderer.sharedMaterial = debrisMaterial;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            particles.Play();
            // The ring radius is 8% of the wider horizontal size, clamped to 0.08–0.22. The
            // outcrop size of 2 gives 0.16, and a chunk scale of 1 gives the 0.08 floor.
            float radius = Mathf.Clamp(
                Mathf.Max(Mathf.Abs(size.x), Mathf.Abs(size.z)) * 0.08f,
                0.08f, 0.22f);
            // Seeding from the node id and gather count makes the same node and count give the
            // same chip pattern.
            var random = new System.Random(
                node.NodeId * 397 + node.GatheredCount);
            for (int index = 0; index < shardMax; index++)
            {
                // Each chip gets its own equal slice of the circle, shifted by a random fraction
                // of that slice, so the ring is covered evenly.
                float angle = (index + (float)random.NextDouble()) *
                    Mathf.PI * 2f / shardMax;
                var direction = new Vector3(
                    Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                float speed = Mathf.Lerp(0.65f, sand ? 1.65f : 2.1f,
                    (float)random.NextDouble());
                particles.Emit(new ParticleSystem.EmitParams
                {
                    position = position + direction * radius + Vector3.up * 0.08f,
                    velocity = direction * speed + Vector3.up * Mathf.Lerp(
                        2f, 3.4f, (float)random.NextDouble())
                }, 1);
            }
            if (Application.isPlaying)
                GameEffectLifetime.DestroyAfter(effect, 1.2f);
        }
    }
}
