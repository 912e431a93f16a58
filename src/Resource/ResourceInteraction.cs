/*
 * Gather yields arrive by readonly reference. A resource receiver reports how much of an amount of
 * a type it can accept, receives resources and exposes a label. Both block-reason enums default to
 * None.
 */
using UnityEngine;

namespace CallaDex.Resource
{
    public interface IGatherYieldReceiver
    {
        void ReceiveYield(in GatherYield yield);
    }

    public interface IResourceReceiver
    {
        int GetAcceptableAmount(Core.ResourceType type, int amount);
        
        void ReceiveResource(Core.ResourceType type, int amount);
        
        string ResourceLabel { get; }
    }

    public enum GatherBlockReason
    {
        None,
        NoNode,
        OutOfRange,
        Depleted,
        AlreadyGathering,
        NoTool,
        WrongTool
    }

    public enum DeliveryBlockReason
    {
        None,
        NotAccepting,
        ActorBlocked,
        HandsOccupied,
        EmptyHands,
        WrongType,
        Full
    }
}
