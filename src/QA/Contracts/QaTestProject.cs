/*
 * Support states, QA value kinds, and an observer that checks a receipt and reports why
 * observation failed. Only QaValueKind starts at 0, so its default is Null.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public enum QaSupportState
    {
        Supported = 1,
        Unsupported = 2,
        MigrationPending = 3,
    }

    public enum QaValueKind
    {
        Null = 0,
        Boolean = 1,
        Integer = 2,
        Number = 3,
        String = 4,
        Object = 5,
        Array = 6,
    }

    public interface IQaScenarioObserver : IQaFeatureProvider
    {
        bool HasObserved(QaValue receipt, QaExecutionContext context);
        string ObservationFailure(QaValue receipt, QaExecutionContext context);
    }
}
