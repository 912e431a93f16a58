/*
 * Finds the first thing an aim ray strikes beyond the actor's own colliders, and accepts it only
 * if it is a living combat target allowed under the friendly-fire setting.
 */
using UnityEngine;

namespace CallaDex.Combat
{
    public static class CombatAim
    {
        public const float PlayerReach = 3f;
        public const float TorsoHeight = 0.9f;
        /// <summary>
        /// Players qualify only when friendlyFire is on; any other kind only needs to be alive.
        /// </summary>
        public static bool IsValidTarget(ICombatTarget target, bool friendlyFire) =>
            target != null && target.IsCombatAlive && (target.Kind != CombatTargetKind.Player || friendlyFire);

        public static bool TryFindTarget(GameObject actor, Ray aim, bool friendlyFire, out ICombatTarget target)
        {
            target = null;
            if (actor == null) return false;
            var transform = actor.transform;
            // Range is the distance from the ray origin to the actor, plus PlayerReach, plus one
            // more unit; an origin 2 units away gives 6.
            var range = Vector3.Distance(aim.origin, transform.position) + PlayerReach + 1f;
            var hits = Physics.RaycastAll(aim, range, ~0, QueryTriggerInteraction.Ignore);
            // RaycastAll returns hits in no set order, so they are sorted nearest first.
            System.Array.Sort(hits, (left, right) => left.distance.CompareTo(right.distance));
            foreach (var hit in hits)
            {
                // Hits on the actor's own hierarchy are skipped.
                if (hit.collider == null || hit.collider.transform.IsChildOf(transform)) continue;
                var candidate = hit.collider.GetComponentInParent<ICombatTarget>();
                // A solid surface or stale/out-of-range target must block weapon energy.
                if (!IsValidTarget(candidate, friendlyFire)) return false;
                target = candidate;
                return true;
            }
            return false;
        }
    }
}
