/*
 * Lets an object report whether it covers a given world point.
 */
using UnityEngine;

namespace CallaDex.Interaction
{
    public interface IInteractionCover
    {
        bool Covers(Vector3 point);
    }
}
