using System;

namespace CallaDex.QA.Contracts
{
    /// <summary>
    /// Each member is a single bit so several fields can be combined in one value. None being zero
    /// means no fields.
    /// </summary>
    [Flags]
    public enum QaContextFields
    {
        None = 0,
        Room = 1 << 0,
        Run = 1 << 1,
        Attempt = 1 << 2,
        Scene = 1 << 3,
        Roster = 1 << 4,
        Entry = 1 << 5,
        /// <summary>
        /// The match a non-local entry belongs to; a scope part with no stamp field, so
        /// QaContextStamp.Matches does not compare it.
        /// </summary>
        Match = 1 << 6,
        All = Room | Run | Attempt | Scene | Roster | Entry | Match,
    }

    /// <summary>
    /// Members are numbered in the order the steps run. Keep that order if a step is inserted.
    /// </summary>
    public enum QaPreparationStep
    {
        Validate = 1,
        FreezeRoster = 2,
        ResetRun = 3,
        PrepareBeforeScene = 4,
        LoadDestination = 5,
        ResetAttempt = 6,
        PrepareFixtures = 7,
        CommitEntry = 8,
        ObserveEntry = 9,
        OpenPlay = 10,
    }

    /// <summary>
    /// Inspect is the validation entry point and Execute the one that applies a command. Both take
    /// the same request and caller.
    /// </summary>
    public interface IQaAuthorityAdapter
    {
        QaValidation Inspect(QaCommandRequest request, QaCaller caller);
        QaCommandResult Execute(QaCommandRequest request, QaCaller caller);
    }
}
