/*
 * Pairs an identifier with a world position for navigation queries. The Id breaks ties in
 * TryNearest and becomes the route's TargetId.
 */
using UnityEngine;

namespace CallaDex.Enemy
{
    public readonly struct EnemyNavigationCandidate
    {
        public readonly ulong Id;
        public readonly Vector3 Position;

        public EnemyNavigationCandidate(ulong id, Vector3 position)
        {
            Id = id;
            Position = position;
        }
    }
}
