/*
 * Pairs validation issues with an operation order, discarding the order whenever
 * Validation.IsValid is false so a failed plan exposes an empty order.
 */
using System;
using System.Collections.Generic;

namespace CallaDex.QA.Contracts
{
    public sealed class QaPlanValidation
    {
        public QaValidation Validation { get; }
        public IReadOnlyList<QaPlannedOperation> Order { get; }

        internal QaPlanValidation(
            IEnumerable<QaIssue> issues,
            IEnumerable<QaPlannedOperation> order)
        {
            Validation = new QaValidation(issues);
            Order = QaContract.Freeze(Validation.IsValid ? order : Array.Empty<QaPlannedOperation>());
        }
    }
}
