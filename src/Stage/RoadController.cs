/*
 * Reasons a road tile cannot be placed or removed. Each enum starts with None as the zero default,
 * and ServerRejected appears in both.
 */
using UnityEngine;
using CallaDex.Core;

namespace CallaDex.Stage
{
    public enum RoadPlacementBlockReason
    {
        None,
        NoTileInHand,
        OutsideGrid,
        OutOfReach,
        OccupiedCell,
        Obstructed,
        Disconnected,
        ServerRejected,
        GoalConnected
    }

    public enum RoadRemovalBlockReason
    {
        None,
        NoTile,
        ProcessionPassed,
        Locked,
        NotLastTile,
        OutOfReach,
        HandFull,
        ServerRejected
    }
}
