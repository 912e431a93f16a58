/*
 * Holds an immutable navigation result. Destination is the candidate's cell and Endpoint its exact
 * position. Distance includes the final leg to Endpoint, and Cells runs from a seeded cell to
 * Destination or is empty for direct routes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    public sealed class EnemyNavigationRoute
    {
        public ulong TargetId { get; }
        public Vector2Int Destination { get; }
        public float Distance { get; }
        public IReadOnlyList<Vector2Int> Cells { get; }
        public Vector3 Endpoint { get; }

        internal EnemyNavigationRoute(ulong id, Vector2Int destination, Vector3 endpoint, float distance, List<Vector2Int> cells)
        {
            TargetId = id;
            Destination = destination;
            Endpoint = endpoint;
            Distance = distance;
            // Exposes the list through a read-only wrapper.
            Cells = cells.AsReadOnly();
        }
    }
}
