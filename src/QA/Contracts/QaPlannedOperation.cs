/*
 * Describes one step of a launch plan: an operation ID, the action it invokes, the phase and
 * lifetime it runs under, its object arguments, and the After and WriteResources ID lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaPlannedOperation
    {
        public string Id { get; }
        public QaActionDescriptor Action { get; }
        public QaPhase Phase { get; }
        public QaLifetime Lifetime { get; }
        public QaValue Arguments { get; }
        public IReadOnlyList<string> After { get; }
        public IReadOnlyList<string> WriteResources { get; }

        public QaPlannedOperation(
            string id,
            QaActionDescriptor action,
            QaPhase phase,
            QaLifetime lifetime,
            QaValue arguments,
            IEnumerable<string> after = null,
            IEnumerable<string> writeResources = null)
        {
            Id = QaContract.RequireId(id);
            Action = action ?? throw new ArgumentNullException(nameof(action));
            // Phase and lifetime are stored as given and are not compared with the action's
            // declared phases or lifetime here.
            Phase = QaContract.RequireEnum(phase);
            Lifetime = QaContract.RequireEnum(lifetime);
            Arguments = arguments ?? throw new ArgumentNullException(nameof(arguments));
            if (arguments.Kind != QaValueKind.Object)
            {
                throw new ArgumentException("Arguments must be an object.");
            }
            After = QaContract.Freeze(after);
            WriteResources = QaContract.Freeze(writeResources);
            // Each After entry and write resource must pass the same ID check as the operation ID.
            foreach (var value in After.Concat(WriteResources))
            {
                QaContract.RequireId(value);
            }
        }
    }
}
