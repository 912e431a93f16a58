/*
 * Exposes a resource node to the interaction system for prompts, aiming and availability. Interact
 * always returns false. EvaluateAvailability checks, in order, the actor, the node's definition
 * and depletion, and then whether the actor carries an item, a corpse or a cart. It then asks
 * ResourceGatherRules using the actor's gatherer tool and a range of 3. A gather this actor is
 * already running on this node is judged by the ongoing rules rather than the starting ones. The
 * gather result is then mapped onto interaction block reasons.
 */
using CallaDex.Interaction;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// Lets the interaction system reach a ResourceNode.
    ///
    /// Availability is evaluated through ResourceGatherRules; pressing never starts a
    /// gather on its own.
    /// </summary>
    [RequireComponent(typeof(ResourceNode))]
    public class ResourceNodeInteraction : MonoBehaviour, IInteractable, IInteractionPointProvider, IDirectAimOnly, IInteractionActorGated, IInteractionAvailability
    {
        private ResourceNode cachedNode;
        private ResourceNode Node => cachedNode ? cachedNode : cachedNode = GetComponent<ResourceNode>();

        public Transform Transform => transform;

        public Vector3 ClosestInteractionPoint(Vector3 actorPosition)
        {
            return Node.ClosestInteractionPoint(actorPosition);
        }

        public string InteractionPrompt
        {
            get
            {
                var def = Node.Definition;
                if (def == null) return string.Empty;
                // An acorn reward marks the node as an acorn tree and replaces the resource label.
                if (def.AcornReward > 0) return "도토리 나무 베기";
                return $"{ResourceLabel(def.ResourceType)} 캐기";
            }
        }

        /// <summary>
        /// Unlike EvaluateAvailability, this ignores the actor, its hands and its tool.
        /// </summary>
        public bool IsInteractable => Node.Definition != null && !Node.IsDepleted;

        public bool CanInteract(GameObject actor)
        {
            return EvaluateAvailability(actor) == InteractionBlockReason.None;
        }

        public InteractionBlockReason EvaluateAvailability(GameObject actor)
        {
            if (actor == null) return InteractionBlockReason.ActorBlocked;
            if (Node.Definition == null) return InteractionBlockReason.Unavailable;
            if (Node.IsDepleted) return InteractionBlockReason.Depleted;
            // The lookups search parents, so the actor may be any object under the player.
            var carrier = actor.GetComponentInParent<PlayerCarry>();
            var corpseCarrier = actor.GetComponentInParent<PlayerCorpseCarrier>();
            var cartCarry = actor.GetComponentInParent<PlayerCartCarry>();
            if ((carrier != null && !carrier.IsEmpty) ||
                (corpseCarrier != null && corpseCarrier.IsCarrying) ||
                (cartCarry != null && cartCarry.IsCarrying))
                return InteractionBlockReason.HandsOccupied;
            var gatherer = actor.GetComponentInParent<ResourceGatherer>();
            if (gatherer == null) return InteractionBlockReason.NoTool;
            // Both rule sets use the actor's position and a range of 3. Which one applies depends
            // only on whether this actor's gatherer is gathering this same node.
            var reason = gatherer.Target == Node && gatherer.IsGathering
                ? ResourceGatherRules.EvaluateOngoing(
                    Node, gatherer.HeldTool, actor.transform.position, 3f)
                : ResourceGatherRules.Evaluate(
                    Node, gatherer.HeldTool, actor.transform.position, 3f);
            // Any gather reason not listed here becomes Unavailable.
            return reason switch
            {
                GatherBlockReason.None => InteractionBlockReason.None,
                GatherBlockReason.OutOfRange => InteractionBlockReason.OutOfRange,
                GatherBlockReason.Depleted => InteractionBlockReason.Depleted,
                GatherBlockReason.AlreadyGathering => InteractionBlockReason.Busy,
                GatherBlockReason.NoTool => InteractionBlockReason.NoTool,
                GatherBlockReason.WrongTool => InteractionBlockReason.WrongTool,
                _ => InteractionBlockReason.Unavailable,
            };
        }

        /// <summary>
        /// Returns false even when the actor is allowed.
        /// </summary>
        public bool Interact(GameObject actor)
        {
            return false;
        }

        private static string ResourceLabel(CallaDex.Core.ResourceType type)
        {
            // Unlisted types fall back to the enum name.
            return type switch
            {
                CallaDex.Core.ResourceType.Stone => "돌",
                CallaDex.Core.ResourceType.Sand => "모래",
                CallaDex.Core.ResourceType.Wood => "나무",
                _ => type.ToString(),
            };
        }
    }
}
