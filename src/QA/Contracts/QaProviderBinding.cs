/*
 * Ties a feature provider to the handler IDs it serves, split into query, initial-state and
 * command lists. The constructor throws unless every ID passes the shared ID check and no ID
 * appears twice across the lists. It also requires the provider to implement the matching
 * interface whenever initial-state or command handlers are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaProviderBinding
    {
        public IQaFeatureProvider Provider { get; }
        public IReadOnlyList<string> QueryHandlers { get; }
        public IReadOnlyList<string> InitialStateHandlers { get; }
        public IReadOnlyList<string> CommandHandlers { get; }
        public QaProviderBinding(IQaFeatureProvider provider, IEnumerable<string> queryHandlers,
            IEnumerable<string> initialStateHandlers = null, IEnumerable<string> commandHandlers = null)
        {
            Provider = provider ?? throw new ArgumentNullException(nameof(provider));
            QueryHandlers = QaContract.Freeze(queryHandlers);
            // Omitted optional lists become empty, which also skips the interface checks below.
            InitialStateHandlers = QaContract.Freeze(initialStateHandlers ?? Array.Empty<string>());
            CommandHandlers = QaContract.Freeze(commandHandlers ?? Array.Empty<string>());
            foreach (var handler in QueryHandlers.Concat(InitialStateHandlers).Concat(CommandHandlers)) QaContract.RequireId(handler);
            // Comparing distinct against total counts also rejects one ID in two lists; "a" as
            // query and command gives 1 versus 2.
            if (QueryHandlers.Concat(InitialStateHandlers).Concat(CommandHandlers).Distinct(StringComparer.Ordinal).Count()
                != QueryHandlers.Count + InitialStateHandlers.Count + CommandHandlers.Count) throw new ArgumentException("Duplicate compiled handler.");
            if (InitialStateHandlers.Count > 0 && !(provider is IQaInitialStateProvider)) throw new ArgumentException("Initial state requires a compiled mutation provider.");
            if (CommandHandlers.Count > 0 && !(provider is IQaCommandProvider)) throw new ArgumentException("Commands require a compiled command provider.");
        }
    }
}
