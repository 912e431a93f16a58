namespace CallaDex.QA.Contracts
{
    /// <summary>
    /// Numbered in steps of ten so that a new phase can be placed between existing ones. Phases
    /// compare by their numbers.
    /// </summary>
    public enum QaPhase
    {
        RuntimeReady = 10,
        SessionServicesReady = 20,
        BeforeScene = 30,
        AfterAttemptReset = 40,
        EntryCommitted = 50,
        EntryReady = 60,
        InProgress = 70,
        /// <summary>
        /// The first phase the authority runs in play, after the pre-play EntryReady: the same
        /// point as InProgress.
        /// </summary>
        Authority = InProgress,
        RuntimeCommand = 80,
    }

    /// <summary>
    /// Numbered from 1, so a default of 0 matches no kind.
    /// </summary>
    public enum QaOperationKind
    {
        InitialState = 1,
        EntryFixture = 2,
        Control = 3,
        Command = 4,
        Query = 5,
    }

    /// <summary>
    /// RejectedUnchanged means nothing was applied, while FailedExecutionEnded means the execution
    /// stopped.
    /// </summary>
    public enum QaOutcome
    {
        RejectedUnchanged = 1,
        Pending = 2,
        Applied = 3,
        FailedExecutionEnded = 4,
    }

    /// <summary>
    /// Outcome of checking whether a request id was already seen. Only New leads to running the
    /// request.
    /// </summary>
    public enum QaReplayDecision
    {
        New = 1,
        Pending = 2,
        Completed = 3,
        AlreadyProcessed = 4,
        Conflict = 5,
        BudgetExhausted = 6,
        ClosedOrOtherExecution = 7,
        /// <summary>The request completed, but its result is no longer held.</summary>
        ResultForgotten = 8,
    }
}

namespace CallaDex.QA.Runtime
{
    public interface ISessionReadinessContributor
    {
        /// <summary>
        /// When this returns false, missing names what is still outstanding for the connection.
        /// </summary>
        bool IsReadyFor(CallaDex.Network.Advance.IAdvanceLink connection, out string missing);
    }
}
