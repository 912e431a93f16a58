/*
 * Captures a feature's query state as a value tagged with a version and the context stamp it was
 * read under; any version, zero included, is accepted, while feature ID, context and state are
 * required.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public sealed class QaQuerySnapshot
    {
        public string FeatureId { get; }
        public ulong Version { get; }
        public QaContextStamp Context { get; }
        public QaValue State { get; }

        public QaQuerySnapshot(string featureId, ulong version, QaContextStamp context, QaValue state)
        {
            FeatureId = QaContract.RequireId(featureId);
            Version = version;
            Context = context ?? throw new ArgumentNullException(nameof(context));
            State = state ?? throw new ArgumentNullException(nameof(state));
        }
    }
}
