/*
 * Checks a set of planned operations and, when nothing is wrong, orders them so every operation
 * comes after its predecessors. A first pass records duplicate IDs, phase or lifetime mismatches
 * with the action contract, overlapping writes and repeated predecessors. A second pass needs the
 * ID map from the first to report unknown predecessors and predecessors in a later phase. Any
 * issue returns an empty order. Otherwise the order is built by repeatedly taking the lowest-phase
 * operation whose predecessors are all placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public static class QaPlanValidator
    {
        public static QaPlanValidation Inspect(IEnumerable<QaPlannedOperation> operations)
        {
            var source = QaContract.Freeze(operations);
            var issues = new List<QaIssue>();
            var byId = new Dictionary<string, QaPlannedOperation>(StringComparer.Ordinal);
            var writes = new HashSet<string>(StringComparer.Ordinal);
            foreach (var op in source)
            {
                if (!byId.TryAdd(op.Id, op)) issues.Add(new QaIssue("duplicate-operation", op.Id, "Operation IDs must be unique."));
                if (!op.Action.Phases.Contains(op.Phase) || op.Action.Lifetime != op.Lifetime) issues.Add(new QaIssue("operation-policy", op.Id, "Declared phase/lifetime does not match the action contract."));
                // The write set is shared by all initial-state and control operations, so two of
                // them declaring the same resource conflict; other kinds are not checked.
                if (op.Action.Kind == QaOperationKind.InitialState || op.Action.Kind == QaOperationKind.Control)
                    foreach (var resource in op.WriteResources) if (!writes.Add(resource)) issues.Add(new QaIssue("conflicting-write", op.Id, "Initial declarations overlap: " + resource));
                if (op.After.Distinct(StringComparer.Ordinal).Count() != op.After.Count) issues.Add(new QaIssue("duplicate-dependency", op.Id, "Duplicate predecessor."));
            }
            foreach (var op in source)
            foreach (var dependency in op.After)
            {
                if (!byId.TryGetValue(dependency, out var other)) issues.Add(new QaIssue("missing-dependency", op.Id, "Missing predecessor " + dependency));
                else if (other.Phase > op.Phase) issues.Add(new QaIssue("backward-phase", op.Id, "Cannot depend on an operation in a future phase."));
            }
            var result = new List<QaPlannedOperation>();
            // No ordering is attempted once any issue exists, so callers get the issues with an
            // empty list.
            if (issues.Count != 0) return new QaPlanValidation(issues, result);
            var emitted = new HashSet<string>(StringComparer.Ordinal);
            while (result.Count < source.Count)
            {
                // Ties on phase keep source order; e.g. A(phase 0), B(phase 1, after A), C(phase
                // 0) yields A, C, B.
                var next = source.Where(o => !emitted.Contains(o.Id) && o.After.All(emitted.Contains))
                    .OrderBy(o => (int)o.Phase).FirstOrDefault();
                // The partial order built so far is returned alongside the cycle issue.
                if (next == null) { issues.Add(new QaIssue("dependency-cycle", "plan", "Operation dependencies form a cycle.")); break; }
                result.Add(next); emitted.Add(next.Id);
            }
            return new QaPlanValidation(issues, result);
        }
    }
}
