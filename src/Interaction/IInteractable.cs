using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// Implemented by world objects that can react to the player pressing the interaction key.
    /// </summary>
    public interface IInteractable
    {
        /// <summary>
        /// The world transform used to place and measure the interaction.
        /// </summary>
        Transform Transform { get; }
        string InteractionPrompt { get; }

        /// <summary>
        /// When this is false the target should not react to the interaction key.
        /// </summary>
        bool IsInteractable { get; }

        /// <summary>
        /// Returns whether the interaction took effect for the given actor.
        /// </summary>
        bool Interact(GameObject actor);
    }
}
