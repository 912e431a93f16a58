/*
 * Reasons an interaction is blocked, with explicit values from 0 to 15; None is 0, so a default
 * value reads as no block reason.
 */
namespace CallaDex.Interaction
{
    public enum InteractionBlockReason
    {
        None = 0,
        NoTarget = 1,
        OutOfRange = 2,
        NotFacing = 3,
        Unavailable = 4,
        Occluded = 5,
        ActorBlocked = 6,
        DirectAimRequired = 7,
        HandsOccupied = 8,
        NoTool = 9,
        WrongTool = 10,
        Depleted = 11,
        Busy = 12,
        EmptyHands = 13,
        WrongResource = 14,
        StorageFull = 15
    }
}
