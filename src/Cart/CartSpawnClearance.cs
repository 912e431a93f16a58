using System.Collections.Generic;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    // Keeps a player who spawned inside a cart from being stuck in it: a player overlapping the
    // cart's solid colliders is moved to the nearest open ground beside it.
    //
    // The caller must refresh the cart's columns first.
    public static class CartSpawnClearance
    {
        /// <summary>
        /// Extra distance beyond the touching edge, so the moved capsule does not still register as
        /// overlapping.
        /// </summary>
        private const float Clearance = 0.05f;

        // Runs offline or on the server; a spawned networked player is moved through its
        // network component, otherwise the player is teleported directly.
        public static void PushOut(GameObject cart, PlayerMovement player)
        {
            if (cart == null || player == null) return;

            var networked = player.GetComponent<NetworkPlayer>();
            // Clients never move a spawned networked player; the server owns its position.
            if (networked != null && networked.IsSpawned && !networked.IsServer) return;

            var execution = player.GetComponent<PlayerExecutionState>();
            if (execution != null && execution.IsExecuted) return;

            var controller = player.GetComponent<CharacterController>();
            if (controller == null) return;

            // Moved transforms must reach the physics scene before bounds and overlap queries read
            // them.
            Physics.SyncTransforms();
            var capsule = CapsuleBounds(controller);
            if (!TryGetOverlappingSolidBounds(cart, capsule, out var obstacle)) return;

            // The smallest horizontal move that clears the overlap first, then the others. Each is
            // accepted only if the capsule is free there, so the character never lands inside a wall.
            foreach (var delta in Escapes(obstacle, capsule))
            {
                // Blocked escapes are skipped; if every side is blocked, the player stays where it
                // is.
                if (IsBlocked(controller, delta, cart.transform)) continue;
                var target = player.transform.position + delta;
                // A spawned networked player is moved through the server so clients receive the
                // new position.
                if (networked != null && networked.IsSpawned)
                    networked.ServerMoveTo(target, player.transform.eulerAngles.y);
                else
                    player.Teleport(target);
                return;
            }
        }

        // Smallest axis-aligned shift of `mover` that places it outside `obstacle`.
        public static bool TryResolve(Bounds obstacle, Bounds mover, out Vector3 delta)
        {
            var escapes = Escapes(obstacle, mover);
            delta = escapes.Length > 0 ? escapes[0] : Vector3.zero;
            return escapes.Length > 0;
        }

        // Every horizontal axis-aligned shift that would place `mover` outside `obstacle`, nearest first.
        // Empty when the two do not overlap.
        public static Vector3[] Escapes(Bounds obstacle, Bounds mover)
        {
            // Vertical shifts are never offered, so a player is never lifted onto the cart or
            // pushed below it.
            if (!obstacle.Intersects(mover)) return System.Array.Empty<Vector3>();

            // Example: obstacle x spans 0..2 and mover x spans 1.5..2.5, giving -2.55 and +0.55;
            // +0.55 sorts first.
            var escapes = new List<Vector3>(4)
            {
                new Vector3(obstacle.min.x - mover.max.x - Clearance, 0f, 0f),
                new Vector3(obstacle.max.x - mover.min.x + Clearance, 0f, 0f),
                new Vector3(0f, 0f, obstacle.min.z - mover.max.z - Clearance),
                new Vector3(0f, 0f, obstacle.max.z - mover.min.z + Clearance)
            };
            escapes.Sort((a, b) => a.sqrMagnitude.CompareTo(b.sqrMagnitude));
            return escapes.ToArray();
        }

        // The cart's physical solids. Triggers are not counted: an interaction volume overlaps
        // every walker that is inside it.
        private static bool TryGetOverlappingSolidBounds(
            GameObject cart, Bounds capsule, out Bounds bounds)
        {
            bounds = default;
            var found = false;
            foreach (var collider in cart.GetComponentsInChildren<Collider>())
            {
                if (collider.isTrigger || !collider.enabled) continue;
                if (!collider.bounds.Intersects(capsule)) continue;
                // Overlapping solids are merged into one box so an escape clears all of them at
                // once.
                if (found) bounds.Encapsulate(collider.bounds);
                else bounds = collider.bounds;
                found = true;
            }
            return found;
        }

        private static bool IsBlocked(
            CharacterController controller, Vector3 delta, Transform cart)
        {
            var capsule = controller.transform;
            var center = capsule.TransformPoint(controller.center) + delta;
            // Shrinking the radius by 10% keeps a wall merely touching the target spot from
            // counting as blocked.
            var radius = controller.radius * 0.9f;
            var half = controller.height * 0.5f - radius;

            // The lower end of the test capsule is raised by the step offset, so ground the
            // controller can step onto does not count as blocking.
            var reach = Mathf.Min(half, -controller.height * 0.5f + radius + controller.stepOffset);
            var hits = Physics.OverlapCapsule(center + Vector3.up * half,
                center + Vector3.up * reach, radius, ~0, QueryTriggerInteraction.Ignore);
            foreach (var hit in hits)
            {
                // The cart's own colliders are ignored because the player is leaving them, and the
                // player's own colliders would always hit.
                if (hit.transform.IsChildOf(cart) || hit.transform.IsChildOf(capsule)) continue;
                return true;
            }
            return false;
        }

        public static Bounds CapsuleBounds(CharacterController controller)
        {
            var scale = controller.transform.lossyScale;
            // The widest horizontal scale sets the radius; height is at least the diameter, like a
            // capsule.
            var radius = controller.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            var height = Mathf.Max(controller.height * Mathf.Abs(scale.y), radius * 2f);
            return new Bounds(
                controller.transform.TransformPoint(controller.center),
                new Vector3(radius * 2f, height, radius * 2f));
        }
    }
}
