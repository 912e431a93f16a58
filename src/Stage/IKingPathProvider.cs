/*
 * Path contract: find the next tile centre from a position and facing, test whether a goal is
 * reachable with an optional pending target, and reset the path.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    public interface IKingPathProvider
    {
        bool TryGetNextTile(Vector3 fromPosition, Vector3 forward, out Vector3 tileCenter);
        bool CanReachGoal(Vector3 fromPosition, Vector3 forward, Vector2Int goalCell, Vector3? pendingTarget = null);
        void ResetPath();
    }
}
