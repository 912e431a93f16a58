/*
 * Swaps a wood ResourceNode's own renderers and colliders for a generated low-poly tree whose
 * trunk and crown meshes step through three cut stages as the gather count grows. On scene load, a
 * static hook attaches the component to wood nodes that are not acorn trees and then sizes every
 * instance. Initialize builds the model once from the catalog, and ApplyAppearance scales and
 * offsets it by grid position. Refresh maps the gathered count to a stage. CountChanged starts a
 * recoil played in Update plus a burst of wood chips on each increase. Outside play mode, nothing
 * is built unless Initialize is called directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CallaDex.Core;

namespace CallaDex.Resource
{
    /// <summary>Replaces the template visuals of woodcutting nodes with a
    /// low-poly tree whose trunk is cut down in stages.</summary>
    [DisallowMultipleComponent, RequireComponent(typeof(ResourceNode))]
    public sealed class ChoppableTreeVisual : MonoBehaviour
    {
        private ResourceNode node;
        /// <summary>
        /// Catalog entry for Variant; it stays null if no catalog was found.
        /// </summary>
        private ChoppableTreeCatalog.Entry tree;
        private GameObject model;
        private MeshFilter trunk;
        private MeshFilter canopy;
        private MeshCollider collision;
        private int shownCount;
        /// <summary>
        /// Seconds left in the recoil wobble; 0 means at rest.
        /// </summary>
        private float recoil;
        /// <summary>
        /// Shared across all instances and built once by ChipMesh.
        /// </summary>
        private static Mesh chipMesh;
        public int Variant { get; private set; }
        public int CutStage { get; private set; }
        public bool HasVisibleTree => model != null && model.activeSelf;
        public float CrownRadius { get; private set; }
        public float HeightScale { get; private set; }
        /// <summary>
        /// Stage is clamped to 0..2, matching the three trunk meshes Initialize requires.
        /// </summary>
        public Mesh CollisionMeshForStage(int stage) => tree.Trunks[Mathf.Clamp(stage, 0, 2)];

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Register()
        {
            // Unsubscribing first leaves exactly one handler if this initializer runs again.
            SceneManager.sceneLoaded -= Loaded;
            SceneManager.sceneLoaded += Loaded;
        }

        private static void Loaded(Scene scene, LoadSceneMode mode)
        {
            // Inactive objects are included; nodes that already have this visual or carry an
            // AcornTreeReward are skipped.
            foreach (var root in scene.GetRootGameObjects())
                foreach (var candidate in root.GetComponentsInChildren<ResourceNode>(true))
                    if (candidate.Definition != null &&
                        candidate.Definition.ResourceType == ResourceType.Wood &&
                        candidate.GetComponent<AcornTreeReward>() == null &&
                        candidate.GetComponent<ChoppableTreeVisual>() == null)
                        candidate.gameObject.AddComponent<ChoppableTreeVisual>();
            // Runs after attaching so the new instances are sized too; instances whose model has
            // not been built are skipped by ApplyAppearance.
            FitCanopies(scene);
        }

        /// <summary>Sizes every tree's model from its build position and
        /// measures its crown radius.</summary>
        public static void FitCanopies(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects())
                foreach (var tree in root
                    .GetComponentsInChildren<ChoppableTreeVisual>(true))
                    tree.ApplyAppearance();
        }

        private void ApplyAppearance()
        {
            if (model == null) return;

            var position = transform.position;
            // Trees are grouped into 2-unit grid cells; the parity of column+row alternates lean
            // direction and height in a checkerboard.
            var column = Mathf.FloorToInt(position.x / 2f);
            var row = Mathf.FloorToInt(position.z / 2f);
            var leansRight = ((column + row) & 1) == 0;
            var hash = column * 73856093 ^ row * 19349663;
            // The cell hash, read as unsigned, gives a variation of 0 to 1 in hundredths. With
            // variation 0.5, a right-leaning tree gets height 1.1 × 1.0 = 1.1 and girth 0.97; a
            // left-leaning one gets height 0.78.
            var variation = (uint)hash % 101u / 100f;
            HeightScale = (leansRight ? 1.1f : 0.78f) *
                Mathf.Lerp(0.94f, 1.06f, variation);
            var girth = Mathf.Lerp(0.92f, 1.02f, variation);
            model.transform.localScale = new(
                girth, HeightScale, girth);
            // A 0.28-unit shift along world forward, converted into this transform's local space
            // so it stays in world units whatever the node's rotation and scale.
            model.transform.localPosition = transform.InverseTransformVector(
                Vector3.forward * (leansRight ? 0.28f : -0.28f));
            // Crown radius is the largest horizontal distance of any canopy vertex from the model
            // origin, after applying the model's world scale.
            CrownRadius = 0f;
            foreach (var vertex in tree.Canopy.vertices)
            {
                var scaled = Vector3.Scale(vertex, model.transform.lossyScale);
                CrownRadius = Mathf.Max(CrownRadius,
                    new Vector2(scaled.x, scaled.z).magnitude);
            }
        }

        private void OnEnable()
        {
            node = GetComponent<ResourceNode>();
            // Building only in play mode leaves edit-time scenes untouched; Refresh below does
            // nothing while no model exists.
            if (Application.isPlaying) Initialize();
            node.OnGatherCountChanged += CountChanged;
            Refresh();
        }

        private void OnDisable()
        {
            if (node != null) node.OnGatherCountChanged -= CountChanged;
        }

        public void Initialize(int variant = -1)
        {
            // Once a model exists, further calls return immediately, so a later variant argument
            // cannot change it.
            if (model != null) return;
            node = GetComponent<ResourceNode>();
            var catalog = Resources.Load<ChoppableTreeCatalog>(
                "ChoppableTreeCatalog");
            if (catalog == null || catalog.Trees == null || catalog.Trees.Length == 0)
                return;
            // A negative variant picks by position; an explicit one is clamped into the catalog's
            // range.
            Variant = variant < 0
                ? catalog.VariantAt(transform.position)
                : Mathf.Clamp(variant, 0, catalog.Trees.Length - 1);
            tree = catalog.Trees[Variant];
            // Returns without building when the entry lacks a canopy or does not have exactly
            // three trunk meshes, since Refresh indexes trunks by stages 0 to 2.
            if (tree.Canopy == null || tree.Trunks == null || tree.Trunks.Length != 3) return;
            var depletion = GetComponent<ResourceNodeDepletion>();
            if (depletion != null) depletion.enabled = false;

            // Existing renderers are hidden with forceRenderingOff and existing colliders are
            // disabled before the model is created, so the new trunk collider is not caught by
            // these loops.
            foreach (var renderer in GetComponentsInChildren<Renderer>(true))
                renderer.forceRenderingOff = true;
            foreach (var hitbox in GetComponentsInChildren<Collider>(true))
                hitbox.enabled = false;
            model = new GameObject("Choppable " + tree.Name);
            model.transform.SetParent(transform, false);
            trunk = Part("Trunk", tree.Trunks[0]);
            // The trunk's MeshCollider is reassigned with the trunk mesh in Refresh, so the hitbox
            // follows each cut stage.
            collision = trunk.gameObject.AddComponent<MeshCollider>();
            collision.sharedMesh = trunk.sharedMesh;
            canopy = Part("Canopy", tree.Canopy);
            ApplyAppearance();
            node.RefreshInteractionColliders();
            Refresh();
        }

        private MeshFilter Part(string partName, Mesh mesh)
        {
            var child = new GameObject(partName) { layer = gameObject.layer };
            child.transform.SetParent(model.transform, false);
            var filter = child.AddComponent<MeshFilter>();
            filter.sharedMesh = mesh;
            // A SceneTreePalette on this object or a parent may substitute a per-variant material;
            // otherwise the catalog material is used.
            var palette = GetComponentInParent<SceneTreePalette>();
            child.AddComponent<MeshRenderer>().sharedMaterial = palette != null
                ? palette.MaterialFor(Variant, tree.Material)
                : tree.Material;
            return filter;
        }

        public void Refresh()
        {
            if (model == null) return;
            var gathered = node.GatheredCount;
            var target = Mathf.Max(1, node.Definition.GatherCount);
            // Maps progress to three stages. With GatherCount 5, gathered 0 or 1 gives stage 0, 2
            // or 3 gives stage 1 (6/5 and 9/5), and 4 or more gives stage 2. Max(1, ...) avoids
            // dividing by zero.
            CutStage = Mathf.Clamp(gathered * 3 / target, 0, 2);
            trunk.sharedMesh = tree.Trunks[CutStage];
            collision.sharedMesh = trunk.sharedMesh;
            // Per-stage crowns are used only when exactly three are provided; otherwise the single
            // canopy is kept, and a null crown hides the canopy object.
            var crown = tree.Canopies != null && tree.Canopies.Length == 3
                ? tree.Canopies[CutStage]
                : tree.Canopy;
            canopy.sharedMesh = crown;
            canopy.gameObject.SetActive(crown != null);
            model.SetActive(!node.IsDepleted);
            // Recorded so CountChanged can compare the next count against what is shown.
            shownCount = gathered;
        }

        private void CountChanged(int count)
        {
            // Compared before Refresh overwrites shownCount.
            var increased = count > shownCount;
            Refresh();
            // Only increases in play mode with a catalog entry start the recoil and chips;
            // decreases and unchanged counts cancel the wobble and reset the rotation.
            if (increased && Application.isPlaying && tree != null)
            {
                recoil = 0.28f;
                EmitChips();
            }
            else if (!increased)
            {
                recoil = 0f;
                if (model != null) model.transform.localRotation = Quaternion.identity;
            }
        }

        private void Update()
        {
            if (!SimulationTime.Advancing)
                return;
            if (model == null || recoil <= 0f) return;
            // Counts down in simulation seconds, so progress runs from 0 to 1 over 0.28 s.
            recoil = Mathf.Max(0f, recoil - SimulationTime.deltaTime);
            var progress = 1f - recoil / 0.28f;
            // One full sine cycle of pitch that fades out: at progress 0.25 it is sin(π/2) × 0.75
            // × 1.4 = 1.05 degrees, and it returns to 0 at progress 1.
            model.transform.localRotation = Quaternion.Euler(
                Mathf.Sin(progress * Mathf.PI * 2f) * (1f - progress) * 1.4f,
                0f,
                0f);
        }

        private void EmitChips()
        {
            // Spawn height in model space is 2.85 for cut stage 1 and 1.1 otherwise.
            var effect = new GameObject("Wood splinters")
            {
                transform = { position = model.transform.TransformPoint(new Vector3(0f, CutStage == 1 ? 2.85f : 1.1f, 0f)) }
            }.AddComponent<ParticleSystem>();
            // Stopped and cleared first because playOnAwake starts the new system playing, and
            // Unity does not allow changing main.duration while a system plays.
            effect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            var main = effect.main;
            main.loop = false;
            main.duration = 0.5f;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.25f, 0.55f);
            main.startSpeed = new ParticleSystem.MinMaxCurve(0.5f, 1.6f);
            main.startSize = new ParticleSystem.MinMaxCurve(0.025f, 0.07f);
            main.startColor = new Color(0.85f, 0.64f, 0.34f);
            main.gravityModifier = 1f;
            main.maxParticles = 12;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.stopAction = ParticleSystemStopAction.Destroy;
            // Continuous emission is off, so the only particles come from the Emit(10) burst;
            // stopAction Destroy removes the effect object once the burst ends.
            var emission = effect.emission;
            emission.enabled = false;
            var shape = effect.shape;
            shape.shapeType = ParticleSystemShapeType.Sphere;
            shape.radius = 0.12f;
            var renderer = effect.GetComponent<ParticleSystemRenderer>();
            renderer.sharedMaterial = tree.Material;
            renderer.renderMode = ParticleSystemRenderMode.Mesh;
            // Each chip is drawn as the shared splinter mesh in the tree's material.
            renderer.mesh = ChipMesh;
            effect.Play();
            effect.Emit(10);
        }

        /// <summary>
        /// Built lazily as a four-vertex wedge of four triangles; all UVs sit on one point, so
        /// every chip samples a single spot of the material's texture.
        /// </summary>
        private static Mesh ChipMesh
        {
            get
            {
                if (chipMesh != null) return chipMesh;
                chipMesh = new() { name = "Wood splinter" };
                chipMesh.vertices = new[]
                {
                    new Vector3(-0.3f, -0.15f, 0f), new(0.3f, -0.15f, 0f),
                    new(0f, 0.15f, 1f), new(0f, 0.2f, 0f)
                };
                chipMesh.triangles = new[]
                {
                    0, 2, 1, 0, 1, 3, 1, 2, 3, 2, 0, 3
                };
                chipMesh.uv = new[]
                {
                    new Vector2(0.56f, 0.5f), new(0.56f, 0.5f),
                    new(0.56f, 0.5f), new(0.56f, 0.5f)
                };
                chipMesh.RecalculateNormals();
                chipMesh.RecalculateBounds();
                return chipMesh;
            }
        }
    }
}
