/*
 * Bundles what a QA launch needs: entry route, destination action with object arguments, optional
 * seed, content policy, contract and game-data fingerprints, planned operations and a schema
 * version. The constructor checks each part on its own and does not compare the arguments with the
 * destination's input schema.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.QA.Contracts
{
    public sealed class QaLaunchSpecification
    {
        public uint SchemaVersion { get; }
        public QaEntryRoute Route { get; }
        public QaActionReference Destination { get; }
        public QaValue Arguments { get; }
        public ulong? Seed { get; }
        public QaContentPolicy ContentPolicy { get; }
        public string ContractFingerprint { get; }
        public string GameDataFingerprint { get; }
        public IReadOnlyList<QaPlannedOperation> Operations { get; }

        public QaLaunchSpecification(
            QaEntryRoute route,
            QaActionReference destination,
            QaValue arguments,
            ulong? seed,
            QaContentPolicy contentPolicy,
            string contractFingerprint,
            string gameDataFingerprint,
            IEnumerable<QaPlannedOperation> operations = null,
            uint schemaVersion = 1)
        {
            Route = QaContract.RequireEnum(route);
            // Rebuilding the destination reruns the reference checks, so a default reference with
            // version zero is refused.
            Destination = new QaActionReference(
                destination.FeatureId,
                destination.ActionId,
                destination.Version);
            Arguments = arguments ?? throw new ArgumentNullException(nameof(arguments));
            if (arguments.Kind != QaValueKind.Object)
            {
                throw new ArgumentException("Destination arguments must be typed fields.");
            }
            Seed = seed;
            ContentPolicy = QaContract.RequireEnum(contentPolicy);
            // The schema version defaults to 1 and is stored without a range check.
            SchemaVersion = schemaVersion;
            ContractFingerprint = QaContract.RequireFingerprint(contractFingerprint);
            GameDataFingerprint = QaContract.RequireFingerprint(gameDataFingerprint);
            Operations = QaContract.Freeze(operations);
        }
    }
}
