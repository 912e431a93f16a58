/*
 * Describes one node of an action's input schema. A node has a name, kind, required flag, optional
 * unit, rule and catalog keys, child fields for objects, an element schema for arrays and a
 * life-version flag for target references. The constructor computes nesting depth from the
 * children and rejects shapes whose extras do not fit the kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaInputField
    {
        public string Name { get; }
        public QaInputKind Kind { get; }
        public bool Required { get; }
        public string Unit { get; }
        public string RuleKey { get; }
        public string CatalogKey { get; }
        public IReadOnlyList<QaInputField> Fields { get; }
        public QaInputField Element { get; }
        public bool RequiresLifeVersion { get; }
        public int Depth { get; }

        public QaInputField(
            string name,
            QaInputKind kind,
            bool required = true,
            string unit = "",
            string ruleKey = null,
            string catalogKey = null,
            IEnumerable<QaInputField> fields = null,
            QaInputField element = null,
            bool requiresLifeVersion = false)
        {
            Name = QaContract.RequireId(name);
            Kind = QaContract.RequireEnum(kind);
            Required = required;
            Unit = unit ?? "";
            RuleKey = ruleKey == null ? null : QaContract.RequireId(ruleKey);
            if (Unit.Length != 0)
            {
                QaContract.RequireId(Unit);
            }
            CatalogKey = catalogKey == null ? null : QaContract.RequireId(catalogKey);
            Fields = QaContract.Freeze(fields);
            Element = element;
            RequiresLifeVersion = requiresLifeVersion;
            // Depth is one more than the deepest child or element: a leaf is 1, an object holding
            // a leaf is 2, and an array of such objects is 3.
            Depth = 1 + Math.Max(Fields.Count == 0 ? 0 : Fields.Max(f => f.Depth), Element?.Depth ?? 0);
            if (Depth > 16)
            {
                throw new ArgumentException("Schema exceeds nesting budget.");
            }
            if (Fields.Select(f => f.Name).Distinct(StringComparer.Ordinal).Count() != Fields.Count)
            {
                throw new ArgumentException("Duplicate schema field.");
            }
            // Only objects may have fields, and an array must have an element schema while no
            // other kind may.
            if ((Kind != QaInputKind.Object && Fields.Count != 0) ||
                (Kind != QaInputKind.Array && element != null) ||
                (Kind == QaInputKind.Array && element == null))
            {
                throw new ArgumentException("Invalid nested schema.");
            }
            // Catalog references need a catalog key and choices need a rule key; other kinds may
            // still carry a rule key.
            if ((Kind == QaInputKind.CatalogReference && CatalogKey == null) ||
                (Kind == QaInputKind.Choice && RuleKey == null))
            {
                throw new ArgumentException("Missing normal catalog/rule source.");
            }
            if (requiresLifeVersion && Kind != QaInputKind.TargetReference)
            {
                throw new ArgumentException("Life applies only to a bound target.");
            }
        }
    }
}
