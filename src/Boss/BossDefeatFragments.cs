/*
 * Swaps a defeated boss's skinned meshes for baked, piece-tagged copies drawn with a defeat
 * shader, driven only by the time since the stamped death. Present is called repeatedly: from 1.2
 * seconds after death, Prepare bakes each visible skin and Partition splits its vertices into
 * pieces, inline or on the thread pool. FinishPreparation writes the results back once every task
 * has completed. From HoldSeconds the fragments are shown, the skins are hidden and the shader
 * gets the elapsed scatter time; at EndSeconds the fragments are released while the skins stay
 * hidden. Reset and Dispose release everything and restore each skin's prior rendering flag.
 */
namespace CallaDex.Boss
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using UnityEngine;
    using UnityEngine.Rendering;

    /// <summary>
    /// Replaces the fallen animated boss with temporary shader-driven fragments. Small
    /// surfaces join a nearby larger piece so neighboring parts stay coherent for the
    /// collapse, which is then faded away without restoring or simulating the original actor.
    /// </summary>
    public sealed class BossDefeatFragments : IDisposable
    {
        public const float HoldSeconds = 1.8f;
        public const float ScatterSeconds = 5.2f;
        /// <summary>
        /// Full lifetime is 1.8 + 5.2 = 7.0 seconds after death; at or past it Present keeps the
        /// actor hidden and drops the fragments.
        /// </summary>
        public const float EndSeconds = HoldSeconds + ScatterSeconds;

        private readonly Transform owner;
        private readonly SkinnedMeshRenderer[] skins;
        /// <summary>
        /// Each skin's forceRenderingOff value from before the first hide, indexed like skins, so
        /// Reset can put back skins that were already off.
        /// </summary>
        private readonly bool[] previousHidden;
        private readonly List<Mesh> meshes = new List<Mesh>();
        private readonly List<Material> materials = new List<Material>();
        private readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();
        /// <summary>
        /// Baked meshes whose piece data is still being computed; each task's Geometry arrays are
        /// copied into its mesh by FinishPreparation once every task has completed.
        /// </summary>
        private readonly List<(Mesh mesh, Task<Geometry> task)> pending = new List<(Mesh, Task<Geometry>)>();
        private GameObject root;
        private Renderer[] fragments;
        /// <summary>
        /// Id of the actor the current state belongs to; a different id discards anything built for
        /// the previous one.
        /// </summary>
        private ulong instance;
        /// <summary>
        /// Death stamp the current fragments belong to; NaN means none, and since NaN equals no
        /// stamp, the first death seen always takes the reset branch in Present.
        /// </summary>
        private double deathTime = double.NaN;
        private bool hidden;

        public BossDefeatFragments(Transform actor, Animator animator)
        {
            owner = actor;
            // Inactive children are included, so skins switched off at construction are tracked
            // too, though Prepare skips them when building. A null animator leaves nothing to
            // fragment.
            skins = animator != null ? animator.GetComponentsInChildren<SkinnedMeshRenderer>(true) : Array.Empty<SkinnedMeshRenderer>();
            previousHidden = new bool[skins.Length];
        }

        public bool IsScattering => root != null && root.activeSelf;
        public bool IsHidden => hidden;
        public int PieceCount { get; private set; }

        /// <summary>
        /// Works from absolute times on one clock, using only now minus diedAt, and is meant to be
        /// called repeatedly because preparation may finish over several calls.
        /// </summary>
        public void Present(ulong id, bool dead, double now, double diedAt)
        {
            if (!double.IsFinite(now))
            {
                return;
            }
            // A living actor clears any leftover defeat state, which also restores the skins.
            if (!dead)
            {
                if (hidden || root != null)
                {
                    Reset();
                }
                instance = id;
                return;
            }
            // Never hide a death until its stamped moment proves the animation gets
            // its normal outcome; missing timing cannot select the fragment path.
            if (!double.IsFinite(diedAt))
            {
                return;
            }
            // A new actor id or a new death stamp starts over, so a second death of the same id
            // rebuilds its fragments.
            if (id != instance || (dead && diedAt != deathTime) || !dead)
            {
                if (hidden || root != null)
                {
                    Reset();
                }
                instance = id;
                deathTime = dead ? diedAt : double.NaN;
            }
            // Negative gaps clamp to zero. Example: died at 10.0 and now 13.0 gives 3.0 seconds,
            // inside the scatter phase, which later sends 1.2 to the shader.
            float animationTime = (float)Math.Max(0d, now - diedAt);
            // Fragments are built shortly before they are shown.
            if (animationTime < 1.2f)
            {
                // Before 1.2 seconds nothing changes, leaving 0.6 seconds to bake and partition
                // before HoldSeconds.
                return;
            }
            // Since Prepare only runs below EndSeconds, every later call just keeps the skins
            // hidden and the fragments freed until Reset.
            if (animationTime >= EndSeconds)
            {
                HideOriginal();
                ReleaseFragments();
                return;
            }
            // A failed Prepare leaves root null, so the next call tries again.
            if (root == null && !Prepare())
            {
                return;
            }
            // Fragments stay inactive until every partition task has completed and the hold is
            // over; the skins keep rendering meanwhile.
            if (!FinishPreparation() || animationTime < HoldSeconds)
            {
                return;
            }
            root.SetActive(true);
            HideOriginal();
            // One property block carries the scatter clock, from 0 at HoldSeconds to 5.2 at
            // EndSeconds, to every fragment renderer.
            properties.SetFloat("_Elapsed", animationTime - HoldSeconds);
            foreach (Renderer fragment in fragments)
            {
                if (fragment != null)
                {
                    fragment.SetPropertyBlock(properties);
                }
            }
        }

        /// <summary>
        /// The prior flag is captured only on the first hide, so repeated calls do not record the
        /// already forced-off state as the original.
        /// </summary>
        private void HideOriginal()
        {
            for (int i = 0; i < skins.Length; i++)
            {
                if (skins[i] == null)
                {
                    continue;
                }
                if (!hidden)
                {
                    previousHidden[i] = skins[i].forceRenderingOff;
                }
                skins[i].forceRenderingOff = true;
            }
            hidden = true;
        }

        /// <summary>
        /// Returns false, creating nothing, when the shader resource is missing or unsupported or
        /// the owner is gone. Otherwise builds an inactive root posed at the owner and parented
        /// with its world pose kept, plus one child renderer per drawn skin; piece data is started
        /// here but applied by FinishPreparation.
        /// </summary>
        private bool Prepare()
        {
            Shader shader = Resources.Load<Shader>("Boss/DefeatFragments");
            if (shader == null || !shader.isSupported || owner == null)
            {
                return false;
            }
            root = new GameObject("Boss defeat fragments");
            root.SetActive(false);
            root.transform.SetPositionAndRotation(owner.position, owner.rotation);
            root.transform.SetParent(owner, true);
            var created = new List<Renderer>();
            var pairedMaterials = new Dictionary<Material, Material>();
            foreach (var skin in skins)
            {
                // Disabled, inactive, already forced-off or meshless skins get no fragment, so
                // only what is currently drawn is replaced.
                if (skin == null || !skin.enabled || !skin.gameObject.activeInHierarchy || skin.forceRenderingOff || skin.sharedMesh == null)
                {
                    continue;
                }
                // 32-bit indices let a baked mesh exceed 65535 vertices.
                Mesh baked = new Mesh { name = skin.name + " death pieces", indexFormat = IndexFormat.UInt32 };
                skin.BakeMesh(baked);
                // Places the baked vertices by the skin's world position and rotation at unit
                // scale, then maps them into root space; children of root use identity local
                // transforms, so Partition writes final positions.
                var toRoot = root.transform.worldToLocalMatrix * Matrix4x4.TRS(skin.transform.position, skin.transform.rotation, Vector3.one);
                meshes.Add(baked);
                var geometry = new Geometry(baked);
                // Meshes over 20000 vertices are partitioned on the thread pool; smaller ones run
                // inline and yield an already completed task.
                var piecing = geometry.Vertices.Length > 20000
                    ? Task.Run(() => Partition(geometry, toRoot))
                    : Task.FromResult(Partition(geometry, toRoot));
                pending.Add((baked, piecing));
                // Copying the layer keeps the fragments under the same camera and light culling
                // masks as the skin.
                var fragment = new GameObject(skin.name + " fragments") { layer = skin.gameObject.layer };
                fragment.transform.SetParent(root.transform, false);
                fragment.AddComponent<MeshFilter>().sharedMesh = baked;
                var renderer = fragment.AddComponent<MeshRenderer>();
                var shared = skin.sharedMaterials;
                var substituted = new Material[shared.Length];
                for (int i = 0; i < shared.Length; i++)
                {
                    if (shared[i] == null)
                    {
                        continue;
                    }
                    // Each source material gets one replacement, shared by every skin that uses it
                    // and tracked in materials for destruction; null slots stay null.
                    if (!pairedMaterials.TryGetValue(shared[i], out Material replacement))
                    {
                        replacement = new Material(shader) { name = shared[i].name + " defeat" };
                        replacement.CopyPropertiesFromMaterial(shared[i]);
                        replacement.shader = shader;
                        // _MuteCoat is 1 only for materials whose source shader has exactly this
                        // name.
                        replacement.SetFloat("_MuteCoat", shared[i].shader.name == "CallaDex/Characters/Mammoth Coat" ? 1f : 0f);
                        pairedMaterials[shared[i]] = replacement;
                        materials.Add(replacement);
                    }
                    substituted[i] = replacement;
                }
                renderer.sharedMaterials = substituted;
                renderer.shadowCastingMode = ShadowCastingMode.On;
                renderer.receiveShadows = true;
                created.Add(renderer);
            }
            fragments = created.ToArray();
            return true;
        }

        /// <summary>
        /// Returns false while any partition task is unfinished, so Present keeps the skins
        /// visible. Then writes the pieced geometry into each mesh, sets the shared height range on
        /// every replacement material and releases the meshes' CPU data. Returns true at once when
        /// nothing is pending, including when Prepare found no skin.
        /// </summary>
        private bool FinishPreparation()
        {
            if (pending.Count == 0)
            {
                return true;
            }
            foreach (var item in pending)
            {
                if (!item.task.IsCompleted)
                {
                    return false;
                }
            }
            int pieces = 0;
            Bounds all = default;
            bool first = false;
            foreach (var item in pending)
            {
                // The task has completed, so GetResult does not block; an exception thrown inside
                // Partition would surface here.
                Geometry geometry = item.task.GetAwaiter().GetResult();
                Mesh mesh = item.mesh;
                mesh.vertices = geometry.Vertices;
                mesh.normals = geometry.Normals;
                mesh.tangents = geometry.Tangents;
                // UV channel 2 carries each vertex's piece center in xyz and a per-piece value
                // between 0 and 1 in w.
                mesh.SetUVs(2, geometry.Pivots);
                for (int i = 0; i < geometry.Indices.Length; i++)
                {
                    // Bounds are not computed per submesh; they are computed once after all
                    // triangles are set.
                    mesh.SetTriangles(geometry.Indices[i], 0, geometry.Counts[i], i, false);
                }
                mesh.RecalculateBounds();
                // all becomes the union of every mesh's bounds, all in root space.
                if (!first)
                {
                    all = mesh.bounds;
                    first = true;
                }
                else
                {
                    all.Encapsulate(mesh.bounds);
                }
                pieces += geometry.PieceCount;
            }
            pending.Clear();
            PieceCount = pieces;
            foreach (var material in materials)
            {
                material.SetFloat("_MinY", all.min.y);
                // _MinY and _Height give the vertical extent of the whole boss in root space; the
                // 0.1 floor keeps a flat result from giving zero height.
                material.SetFloat("_Height", Mathf.Max(0.1f, all.size.y));
            }
            foreach (var mesh in meshes)
            {
                Bounds bounds = mesh.bounds;
                // Each axis grows by 7 units only after the tight bounds fed _MinY and _Height, so
                // those values are unaffected.
                bounds.Expand(7f);
                mesh.bounds = bounds;
                // Passing true releases the CPU-side copy, so the mesh data can no longer be read
                // back.
                mesh.UploadMeshData(true);
            }
            return true;
        }

        /// <summary>
        /// Moves vertices, normals and tangents into root space, then groups vertices into surfaces
        /// with union-find over the triangles. Surfaces of at least 96 vertices are anchors; a
        /// smaller surface joins the cheapest anchor below a cost of 0.36 or stays alone. Every
        /// used vertex then gets its owner's center and hash in Pivots. Mutates and returns the
        /// same Geometry and touches only arrays and value types.
        /// </summary>
        private static Geometry Partition(Geometry data, Matrix4x4 transform)
        {
            Vector3[] vertices = data.Vertices;
            Vector3[] normals = data.Normals;
            Vector4[] tangents = data.Tangents;
            int[] parent = new int[vertices.Length];
            var used = new bool[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                parent[i] = i;
                vertices[i] = transform.MultiplyPoint3x4(vertices[i]);
                // Normal and tangent arrays may be shorter or empty when the mesh lacks them.
                if (i < normals.Length)
                {
                    normals[i] = transform.MultiplyVector(normals[i]).normalized;
                }
                if (i < tangents.Length)
                {
                    Vector3 tangent = transform.MultiplyVector(tangents[i]).normalized;
                    // w keeps the tangent's handedness sign.
                    tangents[i] = new Vector4(tangent.x, tangent.y, tangent.z, tangents[i].w);
                }
            }
            for (int part = 0; part < data.Indices.Length; part++)
            {
                int[] indices = data.Indices[part];
                for (int triangle = 0; triangle < indices.Length; triangle += 3)
                {
                    int a = indices[triangle];
                    int b = indices[triangle + 1];
                    int c = indices[triangle + 2];
                    used[a] = used[b] = used[c] = true;
                    // Each triangle joins its three vertices, so a surface is a set of vertices
                    // linked through shared indices; vertices that only share a position stay
                    // separate.
                    int root = Find(parent, a);
                    parent[Find(parent, b)] = root;
                    parent[Find(parent, c)] = root;
                }
                // Counts hold each submesh's full index count for SetTriangles.
                data.Counts[part] = indices.Length;
            }
            var surfaces = new Dictionary<int, Surface>();
            for (int i = 0; i < vertices.Length; i++)
            {
                // Vertices used by no triangle get no surface and keep a zero pivot.
                if (!used[i])
                {
                    continue;
                }
                int root = Find(parent, i);
                if (!surfaces.TryGetValue(root, out Surface surface))
                {
                    // Bounds start as a zero-size box at the first vertex; Sum starts at zero and
                    // gathers every vertex, this one included.
                    surfaces[root] = surface = new Surface(vertices[i]);
                }
                surface.Sum += vertices[i];
                surface.Count++;
                surface.Bounds.Encapsulate(vertices[i]);
            }
            var anchors = new List<int>();
            foreach (var pair in surfaces)
            {
                if (pair.Value.Count >= 96)
                {
                    anchors.Add(pair.Key);
                }
            }
            var representative = new Dictionary<int, int>();
            foreach (var pair in surfaces)
            {
                int owner = pair.Key;
                // Cost is the squared gap from the small surface's center to the anchor's box plus
                // 0.035 times the squared center distance. Example: a gap of 0.4 with centers 2
                // apart gives 0.16 + 0.14 = 0.30, below 0.36, so it joins; a gap of 0.5 gives 0.39
                // and it stays alone.
                if (pair.Value.Count < 96)
                {
                    Vector3 center = pair.Value.Center;
                    float best = 0.36f;
                    foreach (int candidate in anchors)
                    {
                        Surface value = surfaces[candidate];
                        Vector3 nearest = value.Bounds.ClosestPoint(center) - center;
                        float distance = nearest.sqrMagnitude + (value.Center - center).sqrMagnitude * 0.035f;
                        if (distance < best)
                        {
                            best = distance;
                            owner = candidate;
                        }
                    }
                }
                representative[pair.Key] = owner;
            }
            var pieces = new HashSet<int>();
            for (int i = 0; i < vertices.Length; i++)
            {
                if (!used[i])
                {
                    continue;
                }
                // Owners never chain: a small surface points straight at an anchor or at itself,
                // and anchors own themselves.
                int owner = representative[Find(parent, i)];
                Vector3 center = surfaces[owner].Center;
                // Hashing the owner's root index gives each piece a repeatable value between 0 and
                // 1.
                data.Pivots[i] = new Vector4(center.x, center.y, center.z, Hash(owner));
                pieces.Add(owner);
            }
            data.PieceCount = pieces.Count;
            return data;
        }

        /// <summary>
        /// Returns the set's root, pointing each visited entry at its grandparent on the way so
        /// later lookups are shorter.
        /// </summary>
        private static int Find(int[] parent, int id)
        {
            while (parent[id] != id)
            {
                parent[id] = parent[parent[id]];
                id = parent[id];
            }
            return id;
        }

        /// <summary>
        /// Mixes the integer with fixed constants, shifts and a multiply under unchecked overflow,
        /// then maps the low 16 bits into 0..1; equal inputs give equal outputs.
        /// </summary>
        private static float Hash(int id)
        {
            unchecked
            {
                int value = (id + unchecked((int)0x9E3779B9)) ^ ((int)((uint)(id + unchecked((int)0x9E3779B9)) >> 16));
                value *= unchecked((int)0x85EBCA77);
                value = (int)((uint)value ^ ((uint)value >> 13));
                return (value & 0xffff) / 65535f;
            }
        }

        /// <summary>
        /// Frees the fragments and, if the skins were hidden, puts back each forceRenderingOff
        /// value captured by HideOriginal. The tracked actor id is kept.
        /// </summary>
        public void Reset()
        {
            ReleaseFragments();
            if (hidden)
            {
                for (int i = 0; i < skins.Length; i++)
                {
                    if (skins[i] != null)
                    {
                        skins[i].forceRenderingOff = previousHidden[i];
                    }
                }
            }
            hidden = false;
            deathTime = double.NaN;
            PieceCount = 0;
        }

        /// <summary>
        /// Running partition tasks are not awaited; clearing pending drops their results.
        /// </summary>
        private void ReleaseFragments()
        {
            if (root != null)
            {
                // Deactivating first stops the fragments from drawing even though Destroy is
                // deferred in play mode.
                root.SetActive(false);
                Delete(root);
                root = null;
            }
            foreach (var mesh in meshes)
            {
                Delete(mesh);
            }
            foreach (var material in materials)
            {
                Delete(material);
            }
            meshes.Clear();
            materials.Clear();
            pending.Clear();
            fragments = null;
        }

        private static void Delete(UnityEngine.Object value)
        {
            if (value == null)
            {
                return;
            }
            // Destroy is deferred and meant for play mode, so edit mode uses DestroyImmediate.
            if (Application.isPlaying)
            {
                UnityEngine.Object.Destroy(value);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(value);
            }
        }

        public void Dispose()
        {
            Reset();
        }

        /// <summary>
        /// Arrays taken from a baked mesh that Partition fills and FinishPreparation writes back;
        /// Indices and Counts hold one entry per submesh.
        /// </summary>
        private sealed class Geometry
        {
            public readonly Vector3[] Vertices;
            public readonly Vector3[] Normals;
            public readonly Vector4[] Tangents;
            public readonly Vector4[] Pivots;
            public readonly int[][] Indices;
            public readonly int[] Counts;
            public int PieceCount;
            public Geometry(Mesh mesh)
            {
                Vertices = mesh.vertices;
                Normals = mesh.normals;
                Tangents = mesh.tangents;
                Pivots = new Vector4[Vertices.Length];
                Indices = new int[mesh.subMeshCount][];
                Counts = new int[Indices.Length];
                for (int i = 0; i < Indices.Length; i++)
                {
                    Indices[i] = mesh.GetTriangles(i);
                }
            }
        }

        /// <summary>
        /// Running vertex sum, count and box of one surface; Center is the mean vertex, with the
        /// count floored at 1.
        /// </summary>
        private sealed class Surface
        {
            public Vector3 Sum;
            public int Count;
            public Bounds Bounds;
            public Vector3 Center => Sum / Mathf.Max(1, Count);
            public Surface(Vector3 point)
            {
                Bounds = new Bounds(point, Vector3.zero);
            }
        }
    }
}
