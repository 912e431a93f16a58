namespace CallaDex.Interaction
{
    public interface IInteractionActorGated
    {
        /// <summary>
        /// A yes or no gate for each actor, separate from the reason given by
        /// IInteractionAvailability.
        /// </summary>
        bool CanInteract(UnityEngine.GameObject actor);
    }

    /// <summary>
    /// 후보를 줄이지 않고도 대상이 준비한 하나의 이유를 보여 주는 조건이다.
    /// </summary>
    public interface IInteractionAvailability
    {
        /// <summary>
        /// Returns None when the actor may interact; otherwise it returns the one reason to show.
        /// </summary>
        InteractionBlockReason EvaluateAvailability(UnityEngine.GameObject actor);
    }
}
