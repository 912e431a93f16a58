/*
 * Road tile enums. RoadDirection gives each side its own bit, so sides combine with OR:
 * North|South = 5, and All = 15.
 */
using System;
using UnityEngine;

namespace CallaDex.Stage
{
    [Flags]
    public enum RoadDirection
    {
        None = 0,
        North = 1 << 0,
        East = 1 << 1,
        South = 1 << 2,
        West = 1 << 3,
        All = North | East | South | West,
    }

    public enum RoadTileShape
    {
        Straight,
        Curve
    }

    public enum RoadTileState
    {
        Empty,
        Complete
    }
}
