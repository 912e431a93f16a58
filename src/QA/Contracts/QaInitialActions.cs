using System.Collections.Generic;

namespace CallaDex.QA.Contracts
{
    /// <summary>
    /// Checks the whole planned sequence at once, given the participants, before any step is
    /// applied.
    /// </summary>
    public interface IQaInitialPlanValidator
    {
        QaValidation InspectInitialPlan(
            IReadOnlyList<QaPlannedOperation> plan,
            IReadOnlyCollection<string> participants);
    }

    public interface IQaInitialStateProvider : IQaFeatureProvider
    {
        /// <summary>
        /// Inspect reports a problem without applying anything. ApplyInitial is the step that makes
        /// the change.
        /// </summary>
        QaValidation InspectInitial(QaActionReference action, QaValue arguments, QaContentPolicy policy);
        void ApplyInitial(QaCommandRequest request, QaExecutionContext context);
    }

    /// <summary>
    /// Marks an initial-state provider whose state can also be applied on a direct Maintenance
    /// entry, where no stage exists.
    /// </summary>
    public interface IQaMaintenanceInitialState : IQaInitialStateProvider
    {
    }
}
