/*
 * Pairs a target with its block reason; CanInteract needs both a non-null target and a reason of
 * None.
 */
namespace CallaDex.Interaction
{
    public readonly struct InteractionEvaluation
    {
        public IInteractable Target { get; }
        public InteractionBlockReason Reason { get; }
        public bool CanInteract => Target != null && Reason == InteractionBlockReason.None;
        public InteractionEvaluation(IInteractable target, InteractionBlockReason reason)
        {
            Target = target;
            Reason = reason;
        }
    }
}
