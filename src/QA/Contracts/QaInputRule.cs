/*
 * Holds the current limits for one input kind: an optional inclusive minimum and maximum for
 * Integer or Number inputs, and a list of allowed choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaInputRule
    {
        public QaInputKind Kind { get; }
        public QaValue Minimum { get; }
        public QaValue Maximum { get; }
        public IReadOnlyList<string> Choices { get; }

        public QaInputRule(
            QaInputKind kind,
            QaValue minimum = null,
            QaValue maximum = null,
            IEnumerable<string> choices = null)
        {
            Kind = QaContract.RequireEnum(kind);
            Minimum = minimum;
            Maximum = maximum;
            Choices = QaContract.Freeze(choices);
            // Bounds are allowed only on Integer or Number rules, and each bound's value kind must
            // match, so an Integer rule with a Number bound throws.
            if ((kind != QaInputKind.Integer && kind != QaInputKind.Number && (minimum != null || maximum != null)) ||
                !Bound(minimum, kind) || !Bound(maximum, kind))
            {
                throw new ArgumentException("Rule bounds do not match their declared input kind.");
            }
            // Equal bounds are allowed; only a minimum greater than the maximum is rejected.
            if (minimum != null && maximum != null &&
                (kind == QaInputKind.Integer
                    ? minimum.AsInteger > maximum.AsInteger
                    : minimum.AsNumber > maximum.AsNumber))
            {
                throw new ArgumentException("Reversed rule range.");
            }
            // Choices must be distinct under ordinal comparison and are not limited to Choice
            // rules.
            if (Choices.Distinct(StringComparer.Ordinal).Count() != Choices.Count)
            {
                throw new ArgumentException("Duplicate choice.");
            }
        }

        /// <summary>
        /// A missing bound always counts as matching.
        /// </summary>
        private static bool Bound(QaValue value, QaInputKind kind) =>
            value == null ||
            (kind == QaInputKind.Integer && value.Kind == QaValueKind.Integer) ||
            (kind == QaInputKind.Number && value.Kind == QaValueKind.Number);
    }
}
