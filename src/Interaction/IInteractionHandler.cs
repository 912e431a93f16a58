/*
 * Work contract exposing a WorkPriority and begin and end calls taking the acting GameObject.
 */
using UnityEngine;

namespace CallaDex.Interaction
{
    public interface IInteractionHandler
    {
        WorkPriority Priority { get; }

        bool TryBeginWork(GameObject actor);

        void EndWork(GameObject actor);
    }
}
