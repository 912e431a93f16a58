/*
 * Mirrors selected render-only meshes into a separate local physics scene of mesh colliders so
 * arrow raycasts can hit them. Prepare removes proxies whose source mesh was destroyed, adds a
 * proxy for each new qualifying MeshFilter, and refreshes them all. Raycast prepares on first use
 * and refreshes every proxy before querying that scene. Refresh keeps each collider's enabled
 * state, transform and mesh in step with its source. Any change is followed by SyncTransforms and
 * a tiny Simulate step so queries see current geometry. Clear drops the bookkeeping and unloads
 * the scene so the next Prepare starts over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Combat
{
    internal sealed class ArrowPresentationArchitecture
    {
        sealed class Proxy { public MeshFilter Source; public MeshCollider Collider; }
        static readonly HashSet<string> caveMeshes = new HashSet<string>(StringComparer.Ordinal) { "CaveLowWalls", "CaveUpperWalls", "CaveWalkway", "MountainFace", "MountainSlopes", "SunlitGrove", "TunnelCeiling", "TunnelRoof" };
        readonly Dictionary<Collider, Proxy> proxies = new Dictionary<Collider, Proxy>();
        readonly HashSet<MeshFilter> sources = new HashSet<MeshFilter>();
        static readonly Unity.Profiling.ProfilerMarker PrepareMarker = new Unity.Profiling.ProfilerMarker("Arrow.PrepareProxies");
        UnityEngine.SceneManagement.Scene scene;
        bool prepared;
        internal int ProxyCount => proxies.Count;
        internal int ScanCount { get; private set; }
        /// <summary>
        /// Qualifies a filter only if it has a mesh, no collider of its own, no ResourceNode
        /// ancestor, and a mesh name in the fixed list or matching one of the name patterns.
        /// </summary>
        static bool Authored(MeshFilter source) => source != null && source.sharedMesh != null && source.GetComponent<Collider>() == null && source.GetComponentInParent<Resource.ResourceNode>() == null && (source.sharedMesh.name.Contains("_BoundaryNature_") || source.sharedMesh.name.Contains("_CastleWall_") || source.sharedMesh.name.StartsWith("EndlessBoundaryParts_", StringComparison.Ordinal) || caveMeshes.Contains(source.sharedMesh.name) || source.sharedMesh.name.StartsWith("EntranceArch_", StringComparison.Ordinal));
        static bool Visible(Proxy proxy)
        {
            if (!Authored(proxy.Source) || !proxy.Source.gameObject.activeInHierarchy) return false;
            var renderer = proxy.Source.GetComponent<MeshRenderer>();
            return renderer != null && renderer.enabled && !renderer.forceRenderingOff;
        }
        void EnsureScene()
        {
            if (scene.IsValid()) return;
            scene = UnityEngine.SceneManagement.SceneManager.CreateScene("Arrow presentation queries", new UnityEngine.SceneManagement.CreateSceneParameters(UnityEngine.SceneManagement.LocalPhysicsMode.Physics3D));
        }
        internal void Prepare()
        {
            using var _ = PrepareMarker.Auto(); prepared = true; ScanCount++; var changed = false;
            // Dead keys are gathered first because the dictionary cannot be modified while it is
            // being enumerated.
            var dead = new List<Collider>();
            foreach (var pair in proxies) if (pair.Value.Source == null) dead.Add(pair.Key);
            foreach (var collider in dead)
            {
                sources.Remove(proxies[collider].Source); proxies.Remove(collider);
                // The collider is disabled at once because Destroy is deferred during play.
                // DestroyImmediate is used in edit mode, where Destroy is not permitted.
                if (collider != null) { collider.enabled = false; if (Application.isPlaying) UnityEngine.Object.Destroy(collider.gameObject); else UnityEngine.Object.DestroyImmediate(collider.gameObject); }
                changed = true;
            }
            // Inactive objects are included so they receive proxies up front; Refresh keeps those
            // colliders disabled until the source becomes visible.
            foreach (var source in UnityEngine.Object.FindObjectsByType<MeshFilter>(FindObjectsInactive.Include)) if (!sources.Contains(source) && Authored(source))
                {
                    // The query scene is created only when the first proxy is needed; with no
                    // qualifying meshes it stays invalid and Raycast returns false.
                    EnsureScene(); var target = new GameObject("Arrow surface query"); UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(target, scene); var collider = target.AddComponent<MeshCollider>();
                    collider.sharedMesh = source.sharedMesh; proxies.Add(collider, new Proxy { Source = source, Collider = collider }); sources.Add(source); changed = true;
                }
            foreach (var proxy in proxies.Values) changed |= Refresh(proxy);
            if (changed && scene.IsValid()) { Physics.SyncTransforms(); scene.GetPhysicsScene().Simulate(.0001f); }
        }
        internal bool Raycast(Vector3 origin, Vector3 direction, float distance, double now, out RaycastHit hit)
        {
            // Every proxy is refreshed on each raycast, so the cost grows with the proxy count
            // even when nothing moved.
            if (!prepared) Prepare();
            var changed = false;
            foreach (var proxy in proxies.Values) changed |= Refresh(proxy);
            hit = default;
            if (!scene.IsValid()) return false;
            var physics = scene.GetPhysicsScene();
            if (changed) { Physics.SyncTransforms(); physics.Simulate(.0001f); }
            // All layers are tested and trigger colliders are skipped.
            return physics.Raycast(origin, direction, out hit, distance, ~0, QueryTriggerInteraction.Ignore);
        }
        static bool Refresh(Proxy proxy)
        {
            var visible = Visible(proxy);
            // A hidden source disables its collider and skips the transform copy; the return value
            // reports whether anything changed.
            var changed = proxy.Collider.enabled != visible; proxy.Collider.enabled = visible;
            if (!visible) return changed;
            var source = proxy.Source.transform;
            var target = proxy.Collider.transform;
            // Proxy objects sit at the scene root, so the source's lossy scale can be applied
            // directly as local scale. Comparisons use Unity's approximate equality.
            if (target.position != source.position || target.rotation != source.rotation || target.localScale != source.lossyScale) { target.SetPositionAndRotation(source.position, source.rotation); target.localScale = source.lossyScale; changed = true; }
            if (proxy.Collider.sharedMesh != proxy.Source.sharedMesh) { proxy.Collider.sharedMesh = proxy.Source.sharedMesh; changed = true; }
            return changed;
        }
        /// <summary>
        /// Maps a proxy collider back to the source's transform; any other collider returns its own
        /// transform.
        /// </summary>
        internal Transform Anchor(Collider collider) => proxies.TryGetValue(collider, out var proxy) ? proxy.Source.transform : collider.transform;
        internal bool RefreshSupport(Collider collider)
        {
            if (collider == null || !proxies.TryGetValue(collider, out var proxy)) return false;
            if (Refresh(proxy)) { Physics.SyncTransforms(); scene.GetPhysicsScene().Simulate(.0001f); }
            // Returns whether the proxy is enabled after refresh; null or non-proxy colliders give
            // false.
            return collider.enabled;
        }
        internal void Clear()
        {
            // Proxy objects are not destroyed one by one; unloading the scene removes them.
            proxies.Clear(); sources.Clear(); prepared = false;
            if (!scene.IsValid()) return; UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene); scene = default;
        }
    }
}
