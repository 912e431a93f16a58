/*
 * Hands out one EnemyNavigation and reuses it unchanged when both the terrain snapshot and the
 * start position match the previous call. Otherwise it rebuilds the same instance in place,
 * keeping its buffers, and reapplies the exits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>Reuses one reached/expanded Dijkstra field per terrain snapshot and start.</summary>
    public sealed class EnemyNavigationCache
    {
        private object terrain;
        private Vector3 origin;
        private EnemyNavigation field;

        public int SearchCount => field == null ? 0 : field.SearchCount;
        public int BufferGrowthCount => field == null ? 0 : field.BufferGrowthCount;

        internal EnemyNavigation Capture(object snapshot, Vector2Int size, int originY, Vector3 position, System.Func<Vector2Int, bool> blocked, System.Func<Vector3, Vector3, bool> clear, IEnumerable<Vector2Int> exits)
        {
            // A hit needs the same snapshot reference and an exactly equal position. The other
            // arguments are not consulted on a hit.
            if (field != null && terrain == snapshot && origin.Equals(position)) return field;
            if (field == null) field = new EnemyNavigation(size, position, blocked, clear, originY);
            else field.Rebuild(size, position, blocked, clear, originY);
            // Exits are reapplied after every rebuild; null restores the full boundary.
            field.WithExits(exits); terrain = snapshot; origin = position; return field;
        }
    }
}
