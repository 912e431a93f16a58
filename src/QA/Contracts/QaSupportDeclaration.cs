/*
 * States whether an action is supported in one environment, naming a handler when it is and a
 * reason when it is not.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public sealed class QaSupportDeclaration
    {
        public QaEnvironment Environment { get; }
        public QaSupportState State { get; }
        public string HandlerId { get; }
        public string Reason { get; }

        public QaSupportDeclaration(
            QaEnvironment environment,
            QaSupportState state,
            string handlerId = null,
            string reason = null)
        {
            Environment = QaContract.RequireEnum(environment);
            State = QaContract.RequireEnum(state);
            HandlerId = handlerId == null ? null : QaContract.RequireId(handlerId);
            Reason = reason ?? "";
            // Supported needs a handler ID; every other state needs a non-blank reason, which a
            // supported declaration may also carry.
            if ((state == QaSupportState.Supported && HandlerId == null) ||
                (state != QaSupportState.Supported && string.IsNullOrWhiteSpace(reason)))
            {
                throw new ArgumentException(
                    "Supported environments need a handler; unsupported/migrating environments need a reason.");
            }
        }
    }
}
