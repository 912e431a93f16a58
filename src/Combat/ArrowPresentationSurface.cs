/*
 * Picks where an arrow should visibly land. Raycast returns the nearest physics hit whose collider
 * passes VisibleBody. VisibleBody rejects characters, items, dropped pickups, moving rigidbodies
 * outside cart or carriage hierarchies, spent resource nodes and colliders with nothing drawn.
 * BodyContact finds a hit point and bone on a body, trying these in turn: a boss surface,
 * ray–triangle tests on baked skinned meshes, collider raycasts, then renderer bounds. When no
 * bone comes from skin weights, NearestBone picks one. Every call reuses the same static buffers
 * and baked mesh, so these methods expect single-threaded use.
 */
using System.Collections.Generic;
using CallaDex.Items;
using CallaDex.Player;
using CallaDex.Resource;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;

namespace CallaDex.Combat {
    /// <summary>Presentation probes for arrows. These may use physics and
    /// renderers to place arrows on visible surfaces.</summary>
    internal static class ArrowPresentationSurface {
        /// <summary>
        /// Distance in world units that a chosen point is pushed past the surface, so the arrow
        /// looks sunk in rather than resting on it.
        /// </summary>
        internal const float EmbedDepth = 0.030f;
        /// <summary>
        /// Reusable 32-slot buffer for RaycastNonAlloc; when it fills, Raycast repeats the query
        /// with RaycastAll.
        /// </summary>
        private static readonly RaycastHit[] hits = new RaycastHit[32];
        /// <summary>
        /// Resolved by reflection once; it is null if ResourceNodeDepletion has no such private
        /// field, and VisibleBody checks for that before reading it.
        /// </summary>
        private static readonly FieldInfo interactionCollider =
            typeof(ResourceNodeDepletion).GetField("interactionCollider",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic);

        internal static bool Raycast(Vector3 origin, Vector3 direction, float distance,
            out RaycastHit hit)
        {
            // Trigger colliders are ignored at the query, and all layers are searched.
            int count = Physics.RaycastNonAlloc(origin, direction, hits, distance,
                Physics.AllLayers, QueryTriggerInteraction.Ignore);
            // A full buffer means hits may have been dropped, so the query is repeated without a
            // limit. For example, 32 hits switches to RaycastAll, while 31 hits uses the buffer as
            // is.
            RaycastHit[] all = count == hits.Length
                ? Physics.RaycastAll(origin, direction, distance,
                    Physics.AllLayers, QueryTriggerInteraction.Ignore)
                : hits;
            // After RaycastAll, the count is the new array's length rather than the capped
            // non-alloc count.
            if (!ReferenceEquals(all, hits)) count = all.Length;
            hit = default;
            float best = float.PositiveInfinity;
            for (int i = 0; i < count; i++) {
                RaycastHit candidate = all[i];
                // Results are not assumed to be sorted, so every entry is scanned and the closest
                // visible one is kept.
                if (candidate.distance >= best || !VisibleBody(candidate.collider)) continue;
                hit = candidate; best = hit.distance;
            }
            // True only if at least one candidate passed VisibleBody; otherwise hit stays default.
            return best < float.PositiveInfinity;
        }

        /// <summary>
        /// Particle, trail and line renderers count as effects, not surfaces, so they never make an
        /// object visible.
        /// </summary>
        internal static bool Visible(Renderer renderer)
            => renderer != null && renderer.enabled && !renderer.forceRenderingOff &&
                renderer.gameObject.activeInHierarchy &&
                !(renderer is ParticleSystemRenderer) && !(renderer is TrailRenderer) &&
                !(renderer is LineRenderer);

        /// <summary>
        /// Excludes held tool visuals, items (searched including inactive parents) and anything
        /// under a transform named "FirstPersonArm", so arrows do not lodge in those.
        /// </summary>
        internal static bool BodyPart(Component part)
            => part != null && part.GetComponentInParent<HeldToolVisual>(true) == null &&
                part.GetComponentInParent<Item>(true) == null &&
                !UnderNamed(part.transform, "FirstPersonArm");

        private static bool UnderNamed(Transform t, string name)
        {
            // Checks t itself first, then each parent up to the root.
            for (; t != null; t = t.parent) if (t.name == name) return true;
            return false;
        }

        private static bool HasVisible(Renderer[] renderers)
        {
            foreach (Renderer renderer in renderers) if (Visible(renderer)) return true;
            return false;
        }

        internal static bool VisibleBody(Collider collider)
        {
            // Disabled, inactive or trigger colliders are rejected before the costlier parent
            // search.
            if (collider == null || !collider.enabled ||
                !collider.gameObject.activeInHierarchy || collider.isTrigger) return false;
            bool vehicleContext = false;
            // Searches every component on the collider's object and its ancestors, including
            // inactive ones. The first character, enemy, king, player, navigation or item-like
            // owner rejects the collider at once.
            foreach (Component owner in collider.GetComponentsInParent<Component>(true)) {
                if (owner == null) continue;
                string ns = owner.GetType().Namespace ?? "", type = owner.GetType().Name;
                // Records whether any ancestor belongs to a cart or carriage; this decides the
                // moving-rigidbody rule below.
                vehicleContext |= ns.StartsWith("CallaDex.Cart", StringComparison.Ordinal) ||
                    type.Contains("Carriage") || type.Contains("KingTrain");
                if (owner is ICombatTarget || owner is CharacterController || owner is NavMeshAgent ||
                    ns.StartsWith("CallaDex.Player", StringComparison.Ordinal) ||
                    ns.StartsWith("CallaDex.Enemy", StringComparison.Ordinal) ||
                    ns.StartsWith("CallaDex.King", StringComparison.Ordinal) ||
                    owner is Item || type.Contains("WorldItem") || type.Contains("Pickup") ||
                    type.Contains("Dropped")) return false;
            }
            Rigidbody body = collider.attachedRigidbody;
            // A non-kinematic rigidbody is rejected unless it sits in a vehicle hierarchy, so cart
            // bodies still take arrows.
            if (body != null && !body.isKinematic && !vehicleContext) return false;
            // A mesh collider with no mesh has no surface to hit.
            if (collider is MeshCollider mesh && mesh.sharedMesh == null) return false;
            ResourceNode node = collider.GetComponentInParent<ResourceNode>();
            if (node != null) {
                // Nodes with no definition or already depleted take no arrows.
                if (node.Definition == null || node.IsDepleted) return false;
                ResourceNodeDepletion depletion = node.GetComponent<ResourceNodeDepletion>();
                if (depletion != null && interactionCollider != null &&
                    (Collider)interactionCollider.GetValue(depletion) == collider) return false;
                ResourceNodeChunks chunks = node.GetComponent<ResourceNodeChunks>();
                // When a node has an outcrop, only colliders at or under the outcrop transform
                // count; IsChildOf is also true for the outcrop itself.
                if (chunks != null && chunks.Outcrop != null &&
                    !collider.transform.IsChildOf(chunks.Outcrop.transform)) return false;
                // && binds before ||, so a capsule on an acorn-reward node passes if any renderer
                // in the node is visible. Any other node collider needs a visible renderer on its
                // own GameObject, not on its children.
                return collider is CapsuleCollider && node.GetComponent<AcornTreeReward>() != null &&
                    HasVisible(node.GetComponentsInChildren<Renderer>()) ||
                    HasVisible(collider.GetComponents<Renderer>());
            }
            Terrain terrain = collider.GetComponent<Terrain>();
            // Outside resource nodes, an enabled terrain that draws its heightmap passes, and so
            // does a collider with a visible renderer on itself or a child.
            return terrain != null && terrain.enabled && terrain.drawHeightmap ||
                HasVisible(collider.GetComponentsInChildren<Renderer>());
        }

        /// <summary>
        /// Scratch mesh and lists shared by every SkinContact call, so baking does not allocate
        /// each time.
        /// </summary>
        private static Mesh bakedBody;
        private static readonly List<Vector3> bodyVertices = new List<Vector3>();
        private static readonly List<int> bodyTriangles = new List<int>();
        /// <summary>
        /// Per-renderer cache of bone weights and bones; entries go away along with their renderer.
        /// </summary>
        private static readonly ConditionalWeakTable<SkinnedMeshRenderer, SkinBinding> skinBindings =
            new ConditionalWeakTable<SkinnedMeshRenderer, SkinBinding>();

        /// <summary>
        /// Mesh records which shared mesh the weights were read from, so the entry is rebuilt if
        /// the renderer's mesh changes.
        /// </summary>
        private sealed class SkinBinding {
            internal Mesh Mesh;
            internal BoneWeight[] Weights;
            internal Transform[] Bones;
        }

        /// <summary>Bakes every visible skinned body mesh, then chooses impact
        /// by the real triangle whose posed surface the arrow crosses.
        /// Colliders and renderer bounds remain fallbacks for objects that
        /// have no posable triangle surface.</summary>
        internal static bool BodyContact(GameObject body, Vector3 endpoint,
            Vector3 direction, out Vector3 point, out Transform bone)
        {
            // Outputs are set first so every early return leaves the endpoint and body root.
            point = endpoint; bone = body.transform;
            if (!body.activeInHierarchy) return false;
            bool hasBossMesh = ArrowBossSurface.TryGet(body, out ArrowBossSurface bossSurface);
            // A boss surface is tried first. If it misses, the outputs are reset, and hasBossMesh
            // also skips the skinned pass below.
            if (hasBossMesh && bossSurface.Contact(endpoint, out point, out bone)) return true;
            point = endpoint; bone = body.transform;
            Renderer[] renderers = body.GetComponentsInChildren<Renderer>();
            bool found = false; float best = float.PositiveInfinity;
            Transform candidateBone = null;
            foreach (Renderer renderer in renderers) {
                if (hasBossMesh || !Visible(renderer) || !BodyPart(renderer)) continue;
                if (renderer is SkinnedMeshRenderer skin)
                    SkinContact(skin, endpoint, direction, ref found, ref best,
                        ref point, ref candidateBone);
            }
            // A skin hit returns at once only with a resolved bone. A skin hit without a bone
            // skips both fallbacks and goes to NearestBone.
            if (found && candidateBone != null) { bone = candidateBone; return true; }
            if (!found) foreach (Collider proxy in body.GetComponentsInChildren<Collider>()) {
                if (!proxy.enabled || proxy.isTrigger || proxy is CharacterController ||
                    !BodyPart(proxy)) continue;
                // The ray starts pd behind the endpoint and runs 2·pd so it spans the whole proxy.
                // For example, a centre 1 away with extents magnitude 0.5 gives pd 1.6 and a
                // 3.2-long ray.
                Bounds pb = proxy.bounds; float pd = Vector3.Distance(endpoint,
                    pb.center) + pb.extents.magnitude + 0.1f;
                if (proxy.Raycast(new Ray(endpoint - direction * pd, direction),
                        out RaycastHit proxyHit, pd * 2f)) {
                    float d = Vector3.Distance(endpoint, proxyHit.point);
                    // best is the distance from the endpoint, so the surface nearest the endpoint
                    // wins across proxies, not the first one the ray meets.
                    if (d < best) { found = true; best = d;
                        point = proxyHit.point + direction * EmbedDepth; }
                }
            }
            // Last resort: axis-aligned renderer bounds, for bodies with no usable mesh or
            // collider.
            if (!found) foreach (Renderer renderer in renderers)
                if (Visible(renderer) && BodyPart(renderer))
                    BoundsContact(renderer.bounds, endpoint, direction,
                        ref found, ref best, ref point);
            if (!found) return false;
            // The bone is chosen by distance only here, since no skin weights gave one.
            bone = NearestBone(body, point, renderers);
            return true;
        }

        private static void SkinContact(SkinnedMeshRenderer skin, Vector3 endpoint,
            Vector3 direction, ref bool found, ref float best, ref Vector3 point,
            ref Transform bone)
        {
            // A zero direction cannot be normalised or cast, so it is rejected along with a
            // missing mesh.
            Mesh mesh = skin.sharedMesh; if (mesh == null || direction.sqrMagnitude < 1e-8f) return;
            if (bakedBody == null)
                bakedBody = new Mesh { name = "Arrow body probe", hideFlags = HideFlags.HideAndDontSave };
            skin.BakeMesh(bakedBody, true);
            bakedBody.GetVertices(bodyVertices);
            if (bodyVertices.Count == 0) return;
            List<Vector3> vertices = bodyVertices; Matrix4x4 local = skin.transform.localToWorldMatrix;
            // Baked vertices are converted to world space in place in the shared list.
            for (int i = 0; i < vertices.Count; i++) vertices[i] = local.MultiplyPoint3x4(vertices[i]);
            direction.Normalize();
            Bounds b = skin.bounds; float length = Vector3.Distance(endpoint, b.center) +
                b.extents.magnitude + 0.1f;
            // The ray starts behind the endpoint by the same padding as the proxy casts, so it
            // reaches the surface the arrow would have crossed.
            Vector3 origin = endpoint - direction * length; float bestHit = float.PositiveInfinity;
            int bestVertex = -1;
            for (int sub = 0; sub < bakedBody.subMeshCount; sub++) {
                bakedBody.GetTriangles(bodyTriangles, sub);
                List<int> tris = bodyTriangles;
                for (int i = 0; i < tris.Count; i += 3) {
                    Vector3 a = vertices[tris[i]], e1 = vertices[tris[i + 1]] - a,
                        e2 = vertices[tris[i + 2]] - a, p = Vector3.Cross(direction, e2);
                    // Möller–Trumbore test; using the absolute determinant accepts both front and
                    // back faces.
                    float det = Vector3.Dot(e1, p);
                    if (Mathf.Abs(det) < 1e-9f) continue;
                    float inv = 1f / det; Vector3 tv = origin - a;
                    float u = Vector3.Dot(tv, p) * inv; if (u < 0f || u > 1f) continue;
                    Vector3 q = Vector3.Cross(tv, e1); float v = Vector3.Dot(direction, q) * inv;
                    if (v < 0f || u + v > 1f) continue;
                    float distance = Vector3.Dot(e2, q) * inv;
                    // Keeps the hit closest to the ray start, which is the first surface crossed.
                    // Hits behind the origin are dropped.
                    if (distance <= 0f || distance >= bestHit) continue;
                    bestHit = distance; Vector3 hit = origin + direction * distance;
                    bestVertex = tris[i];
                    // Of the winning triangle's three corners, keeps the one nearest the hit
                    // point; its skin weights choose the bone.
                    for (int vertex = 1; vertex < 3; vertex++) if ((vertices[tris[i + vertex]] - hit).sqrMagnitude <
                        (vertices[bestVertex] - hit).sqrMagnitude) bestVertex = tris[i + vertex];
                }
            }
            bool hitSurface = bestVertex >= 0; Vector3 surface;
            if (hitSurface) surface = origin + direction * bestHit;
            else {
                // If no triangle is crossed, this falls back to the vertex nearest the ray,
                // measured square-perpendicular to the ray, with its position along the ray
                // clamped to between 0 and twice the length.
                bestVertex = -1; float bestProjection = float.PositiveInfinity;
                for (int i = 0; i < vertices.Count; i++) {
                    Vector3 relative = vertices[i] - origin;
                    float along = Mathf.Clamp(Vector3.Dot(relative, direction), 0f, length * 2f);
                    float offAxis = (relative - direction * along).sqrMagnitude;
                    if (offAxis < bestProjection) { bestProjection = offAxis; bestVertex = i; }
                }
                if (bestVertex < 0) return; surface = vertices[bestVertex];
            }
            float distanceToSurface = Vector3.Distance(endpoint, surface);
            // best is shared by every renderer on the body, so only a surface closer to the
            // endpoint than earlier ones replaces the result.
            if (distanceToSurface >= best) return;
            found = true; best = distanceToSurface;
            // A crossed surface is pushed along the flight direction; a fallback vertex is pulled
            // toward the bounds centre.
            point = hitSurface ? surface + direction * EmbedDepth :
                Vector3.MoveTowards(surface, b.center, EmbedDepth);
            bone = null;
            // Rebuilds the cached weights when none exist or the renderer's shared mesh has
            // changed.
            if (!skinBindings.TryGetValue(skin, out SkinBinding binding) || binding.Mesh != mesh) {
                skinBindings.Remove(skin);
                binding = new SkinBinding { Mesh = mesh, Weights = mesh.boneWeights, Bones = skin.bones };
                skinBindings.Add(skin, binding);
            }
            // The index is range-checked because a mesh without skin weights gives an empty array.
            BoneWeight[] weights = binding.Weights; if (bestVertex < weights.Length &&
                binding.Bones != null) { var w = weights[bestVertex]; int dominant = w.boneIndex0;
                    // The highest of the four weights wins, and ties keep the earlier index. For
                    // weights 0.4, 0.6, 0 and 0, boneIndex1 is used.
                    float dom = w.weight0; if (w.weight1 > dom) { dominant = w.boneIndex1; dom = w.weight1; }
                    if (w.weight2 > dom) { dominant = w.boneIndex2; dom = w.weight2; }
                    if (w.weight3 > dom) dominant = w.boneIndex3;
                    if (dominant >= 0 && dominant < binding.Bones.Length &&
                        binding.Bones[dominant] != null) bone = binding.Bones[dominant]; }
        }

        private static void BoundsContact(Bounds bounds, Vector3 endpoint,
            Vector3 direction, ref bool found, ref float best, ref Vector3 point)
        {
            // Degenerate bounds are skipped.
            if (bounds.size.sqrMagnitude < 1e-8f) return;
            float length = Vector3.Distance(endpoint, bounds.center) +
                bounds.extents.magnitude + 0.1f;
            Ray ray = new Ray(endpoint - direction * length, direction);
            // The ray starts outside the box, so IntersectRay gives the entry distance. On a miss,
            // the closest point on the box to the endpoint is used.
            Vector3 surface; bool crosses = bounds.IntersectRay(ray, out float distance);
            if (crosses) surface = ray.GetPoint(distance);
            else surface = bounds.ClosestPoint(endpoint);
            float gap = Vector3.Distance(endpoint, surface);
            if (gap >= best) return;
            found = true; best = gap;
            point = Vector3.MoveTowards(surface, bounds.center, EmbedDepth);
            // Overrides the pull toward the centre with a push along the flight direction when the
            // ray really crossed the box.
            if (crosses) point = surface + direction * EmbedDepth;
        }

        private static Transform NearestBone(GameObject body, Vector3 point,
            Renderer[] renderers)
        {
            Transform nearest = null; float distance = float.PositiveInfinity;
            foreach (Animator animator in body.GetComponentsInChildren<Animator>()) {
                // Only valid humanoid avatars are queried, through the first 55 HumanBodyBones
                // values.
                if (!animator.isHuman || animator.avatar == null || !animator.avatar.isValid) continue;
                for (int b = 0; b < 55; b++) Choose(animator.GetBoneTransform((HumanBodyBones)b),
                    point, ref nearest, ref distance);
            }
            if (nearest != null) return nearest;
            // If no humanoid bone was found, the skinned renderers' bone arrays are tried, then
            // every body-part transform, then the body root.
            foreach (Renderer renderer in renderers) {
                if (!Visible(renderer) || !BodyPart(renderer)) continue;
                if (renderer is SkinnedMeshRenderer skinned)
                    foreach (Transform candidate in skinned.bones)
                        Choose(candidate, point, ref nearest, ref distance);
            }
            if (nearest != null) return nearest;
            foreach (Transform candidate in body.GetComponentsInChildren<Transform>())
                if (BodyPart(candidate)) Choose(candidate, point, ref nearest, ref distance);
            return nearest != null ? nearest : body.transform;
        }

        private static void Choose(Transform candidate, Vector3 point,
            ref Transform nearest, ref float distance)
        {
            // Inactive or missing transforms are skipped, and squared distances are compared. A
            // strict less-than keeps the first of tied candidates.
            if (candidate == null || !candidate.gameObject.activeInHierarchy) return;
            float score = (candidate.position - point).sqrMagnitude;
            if (score >= distance) return;
            nearest = candidate; distance = score;
        }
    }
}
