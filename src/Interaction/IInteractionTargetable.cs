/*
 * Lets an object report through one flag whether it is targetable.
 */
namespace CallaDex.Interaction
{
    public interface IInteractionTargetable
    {
        bool IsTargetable { get; }
    }
}
