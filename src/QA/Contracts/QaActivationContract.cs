/*
 * Records the phases in which an action is created and activated, the readiness point at which its
 * effect is observed, and which context changes cancel it.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public sealed class QaActivationContract
    {
        public QaPhase Creation { get; }
        public QaPhase Activation { get; }
        public QaReadiness ObservedAt { get; }
        public QaContextFields CancelOnChange { get; }

        public QaActivationContract(
            QaPhase creation,
            QaPhase activation,
            QaReadiness observedAt,
            QaContextFields cancelOnChange)
        {
            Creation = QaContract.RequireEnum(creation);
            Activation = QaContract.RequireEnum(activation);
            ObservedAt = QaContract.RequireEnum(observedAt);
            CancelOnChange = QaContract.RequireScope(cancelOnChange);
            // Phases compare by enum order: activation may not come before creation, and
            // activation at Authority or later must be observed at ScenarioReady.
            if (activation < creation ||
                (activation >= QaPhase.Authority && observedAt != QaReadiness.ScenarioReady))
            {
                throw new ArgumentException("Activation cannot precede creation or count as pre-play EntryReady.");
            }
        }
    }
}
