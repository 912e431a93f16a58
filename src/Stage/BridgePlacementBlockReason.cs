/*
 * Bridge placement block reasons, with None first as the zero default.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    public enum BridgePlacementBlockReason
    {
        None,
        NotRiverCell,
        AlreadyBridged,
        NotEnoughWood,
        MissingSetup
    }
}
