/*
 * Computes a world-space box around an item's visible parts and drops the item vertically onto the
 * highest surface under that box. ContentBounds prefers enabled mesh renderers on active,
 * non-excluded children. It uses exact vertices for readable meshes and transformed mesh-bound
 * corners otherwise, and falls back to colliders only when no mesh qualifies. SnapWithSupport
 * feeds those bounds into a tall overlap query, asks each non-ignored collider and the road
 * surface for a height, and keeps the highest. It then moves the item so the bottom of its box
 * rests on that height plus the clearance. Vertex arrays are cached per mesh in a static
 * dictionary that is emptied at startup, before scenes load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Items
{
    internal static class ItemGroundSupport
    {
        /// <summary>
        /// Meshes carrying any DontSave flag bit are read fresh on every call instead of being
        /// stored here.
        /// </summary>
        static readonly Dictionary<Mesh, Vector3[]> Vertices = new();
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetCache() { Vertices.Clear(); }
        internal static Bounds ContentBounds(GameObject instance)
        {
            // When present, this component supplies each part's matrix through GroundingMatrix in
            // place of the part's localToWorldMatrix, for meshes and box colliders alike.
            var keys = instance.GetComponent<AcornDropVisual>();
            // Starts as a zero-size box at the root. found stays false until a point is added, so
            // the first point replaces this placeholder instead of stretching from the root; with
            // no usable part, the placeholder is returned.
            var result = new Bounds(instance.transform.position, Vector3.zero); bool found = false;
            // Inactive children are listed too, then filtered by IsGroundingPart and the renderer
            // checks.
            foreach (var filter in instance.GetComponentsInChildren<MeshFilter>(true))
            {
                var renderer = filter.GetComponent<MeshRenderer>();
                if (filter.sharedMesh == null || renderer == null || !renderer.enabled || !IsGroundingPart(filter.transform, instance.transform)) continue;
                var mesh = filter.sharedMesh;
                var matrix = keys != null ? keys.GroundingMatrix(filter.transform) : filter.transform.localToWorldMatrix;
                // Readable meshes give a tight box from their real vertices; unreadable ones fall
                // back to the eight corners of mesh.bounds, which can be looser after rotation.
                if (mesh.isReadable)
                {
                    if (!Vertices.TryGetValue(mesh, out var vertices)) { vertices = mesh.vertices; if ((mesh.hideFlags & HideFlags.DontSave) == 0) Vertices.Add(mesh, vertices); }
                    foreach (var vertex in vertices) IncludePoint(matrix.MultiplyPoint3x4(vertex), ref result, ref found);
                }
                else Include(mesh.bounds, matrix, ref result, ref found);
            }
            // Colliders are consulted only when no mesh contributed a point.
            if (found) return result;
            foreach (var collider in instance.GetComponentsInChildren<Collider>(true))
            {
                if (!collider.enabled || !IsGroundingPart(collider.transform, instance.transform)) continue;
                // Box colliders go through the same matrix as meshes; other colliders add their
                // world-space bounds, and only while active in the hierarchy.
                if (collider is BoxCollider box) Include(new Bounds(box.center, box.size), keys != null ? keys.GroundingMatrix(box.transform) : box.transform.localToWorldMatrix, ref result, ref found);
                else if (collider.gameObject.activeInHierarchy)
                {
                    if (!found) { result = collider.bounds; found = true; }
                    else result.Encapsulate(collider.bounds);
                }
            }
            return result;
        }
        /// <summary>
        /// Walks from the part up to, but not including, the root. Any inactive object or any
        /// object carrying IgnoreInteractionHighlight on the way excludes the part.
        /// </summary>
        static bool IsGroundingPart(Transform part, Transform root)
        {
            for (var current = part; current != null && current != root; current = current.parent)
            {
                if (!current.gameObject.activeSelf || current.GetComponent<CallaDex.Interaction.IgnoreInteractionHighlight>() != null) return false;
            }
            return true;
        }
        static void Include(Bounds local, Matrix4x4 matrix, ref Bounds result, ref bool found)
        {
            for (int i = 0; i < 8; i++)
            {
                // Bit 0, 1 and 2 of i choose the sign on x, y and z; for example, i = 5 (binary
                // 101) gives the corner at +x, -y, +z.
                var corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f));
                corner = matrix.MultiplyPoint3x4(corner); IncludePoint(corner, ref result, ref found);
            }
        }
        static void IncludePoint(Vector3 point, ref Bounds result, ref bool found)
        {
            if (!found) { result = new Bounds(point, Vector3.zero); found = true; }
            else result.Encapsulate(point);
        }
        internal static bool Snap(GameObject instance, Vector3 requested, int mask, float clearance, out bool onRoad)
            => SnapWithSupport(instance, requested, mask, clearance, out onRoad, out _);
        internal static bool SnapWithSupport(GameObject instance, Vector3 requested, int mask, float clearance, out bool onRoad, out Collider support)
        {
            // Pushes pending transform changes to physics so the overlap query sees the item where
            // it currently is.
            Physics.SyncTransforms();
            var bounds = ContentBounds(instance);
            var requestedPosition = instance.transform.position; float best = float.NegativeInfinity; support = null;
            // The horizontal extents are kept above zero and the vertical half-height is at least
            // 64. For item extents (0.5, 0.2, 0.5), the query box is (0.5, 64, 0.5), reaching 64
            // units above and below the center.
            var extents = new Vector3(Mathf.Max(0.001f, bounds.extents.x), Mathf.Max(64f, bounds.extents.y), Mathf.Max(0.001f, bounds.extents.z));
            foreach (var collider in Physics.OverlapBox(bounds.center, extents, Quaternion.identity, mask, QueryTriggerInteraction.Ignore))
            {
                if (IsIgnored(collider, instance.transform)) continue;
                // support ends up as the collider that gave the highest height; a higher road
                // height can raise best without changing support.
                if (ItemSupportSurface.TryGetHeight(collider, bounds, mask, out var height) && height > best) { best = height; support = collider; }
            }
            onRoad = CallaDex.Stage.RoadItemSurface.TryGetHeight(bounds, instance.scene, mask, out var roadHeight, bounds.max.y + 0.002f);
            if (onRoad) best = Mathf.Max(best, roadHeight);
            // No surface found: the item is left where it is.
            if (float.IsNegativeInfinity(best)) return false;
            // Only Y changes. With the current y = 3, bounds.min.y = 2.5, best = 1 and clearance =
            // 0.1, y becomes 1 + 0.1 + 3 - 2.5 = 1.6, so the box bottom lands at 1.1.
            instance.transform.position = new Vector3(requestedPosition.x, best + Mathf.Max(0f, clearance) + requestedPosition.y - bounds.min.y, requestedPosition.z); return true;
        }
        /// <summary>
        /// Skips the item's own colliders and anything belonging to a gatherer, a player carry, any
        /// Item, a vehicle or a river blocker, so none of these can act as ground.
        /// </summary>
        static bool IsIgnored(Collider collider, Transform item) =>
            collider.transform.IsChildOf(item) ||
            collider.GetComponentInParent<CallaDex.Resource.ResourceGatherer>() != null ||
            collider.GetComponentInParent<CallaDex.Player.PlayerCarry>() != null ||
            collider.GetComponentInParent<Item>() != null ||
            VehicleFootprint.IsVehicle(collider) || collider.GetComponentInParent<CallaDex.Stage.StageRiverBlocker>() != null;
    }
}
