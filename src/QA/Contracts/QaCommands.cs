/*
 * QA command contracts: providers run requests in an execution context, destination providers also
 * report entry, and an availability check returns a string for an unavailable action. Two enums
 * rank mutation scope and lifetime.
 */
namespace CallaDex.QA.Contracts
{
    public interface IQaCommandProvider : IQaFeatureProvider
    {
        QaCommandResult ExecuteCommand(QaCommandRequest request, QaExecutionContext context);
    }

    public interface IQaDestinationProvider : IQaCommandProvider, IQaFeatureProvider
    {
        bool HasEntered(QaValue arguments);
    }

    public interface IQaCommandAvailability
    {
        string CommandUnavailable(QaActionReference action, QaExecutionContext context);
    }

    public enum QaMutationScope
    {
        ReadOnly = 1,
        LocalPresentation = 2,
        SharedState = 3,
    }

    public enum QaLifetime
    {
        LaunchOnce = 1,
        EntryAttempt = 2,
        Attempt = 3,
        Run = 4,
        OneShot = 5,
    }
}
