/*
 * Describes where and how a QA action would run. It holds whether QA is enabled, the authority
 * role, environment, content policy, context stamp, current phase and contract fingerprint. It
 * also holds the handler and feature IDs present, bound targets keyed by alias and an optional
 * local client identity. The constructor refuses a local client on a dedicated server and any
 * target whose own context does not match this stamp for its scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaExecutionContext
    {
        public bool QaEnabled { get; }
        public bool IsAuthorityExecutor { get; }
        public QaEnvironment Environment { get; }
        public QaContentPolicy ContentPolicy { get; }
        public QaContextStamp Stamp { get; }
        public QaPhase Phase { get; }
        public string ContractFingerprint { get; }
        public IReadOnlyList<string> AvailableHandlers { get; }
        public IReadOnlyList<string> AvailableFeatures { get; }
        public IReadOnlyDictionary<string, QaBoundTarget> Targets { get; }
        public QaIdentity? LocalClient { get; }

        public QaExecutionContext(
            bool qaEnabled,
            bool isAuthorityExecutor,
            QaEnvironment environment,
            QaContentPolicy contentPolicy,
            QaContextStamp stamp,
            QaPhase phase,
            string contractFingerprint,
            IEnumerable<string> availableHandlers,
            IEnumerable<string> availableFeatures,
            IEnumerable<QaBoundTarget> targets = null,
            QaIdentity? localClient = null)
        {
            QaEnabled = qaEnabled;
            IsAuthorityExecutor = isAuthorityExecutor;
            Environment = QaContract.RequireEnum(environment);
            ContentPolicy = QaContract.RequireEnum(contentPolicy);
            Stamp = stamp ?? throw new ArgumentNullException(nameof(stamp));
            Phase = QaContract.RequireEnum(phase);
            ContractFingerprint = QaContract.RequireFingerprint(contractFingerprint);
            // A supplied local client identity must report IsClient and is refused in the
            // DedicatedServer environment; leaving it out passes this check.
            if (localClient.HasValue &&
                (!localClient.Value.IsClient || environment == QaEnvironment.DedicatedServer))
            {
                throw new ArgumentException("Local client identity is invalid for this executor.");
            }
            LocalClient = localClient;
            AvailableHandlers = QaContract.Freeze(availableHandlers);
            AvailableFeatures = QaContract.Freeze(availableFeatures);
            foreach (var id in AvailableHandlers.Concat(AvailableFeatures))
            {
                QaContract.RequireId(id);
            }
            // Targets are keyed by their Alias; a null sequence becomes an empty map.
            Targets = QaContract.FreezeMap((targets ?? Array.Empty<QaBoundTarget>())
                .Select(target => new KeyValuePair<string, QaBoundTarget>(target.Alias, target)));
            foreach (var target in Targets.Values)
            {
                // Each target is compared with this execution's stamp using the scope it was bound
                // with.
                if (!target.Context.Matches(stamp, target.Scope))
                {
                    throw new ArgumentException("Target is not bound to this execution/context.");
                }
            }
        }
    }
}
