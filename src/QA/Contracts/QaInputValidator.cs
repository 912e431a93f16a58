/*
 * Checks an argument value against an input schema and collects every issue rather than stopping
 * at the first. Validate rejects a schema with repeated top-level names outright. Otherwise
 * CheckObject walks the argument object, and Check handles each present field, asking the input
 * source for rules and catalog entries and the requested targets for target references. It
 * recurses through nested objects and arrays, building paths such as args.points[2].x.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public static class QaInputValidator
    {
        public static QaValidation Validate(
            IEnumerable<QaInputField> schema,
            QaValue arguments,
            IQaInputSource source,
            IReadOnlyDictionary<string, QaBoundTarget> requestedTargets = null)
        {
            var issues = new List<QaIssue>();
            var fields = QaContract.Freeze(schema);
            // A repeated top-level field name yields that single issue and the arguments are not
            // examined.
            if (fields.Select(field => field.Name).Distinct(StringComparer.Ordinal).Count() !=
                fields.Count)
            {
                return new QaValidation(new[]
                {
                    new QaIssue("duplicate-field", "args", "Duplicate schema field."),
                });
            }
            CheckObject(fields, arguments, "args", issues, source, requestedTargets);
            return new QaValidation(issues);
        }

        private static void CheckObject(
            IReadOnlyList<QaInputField> fields,
            QaValue value,
            string path,
            List<QaIssue> issues,
            IQaInputSource source,
            IReadOnlyDictionary<string, QaBoundTarget> targets)
        {
            // A missing or non-object value gives one input-type issue and none of its fields are
            // checked.
            if (value == null || value.Kind != QaValueKind.Object)
            {
                issues.Add(new QaIssue("input-type", path, "Expected an object."));
                return;
            }
            // Each argument key not named in the schema is reported under its own path.
            foreach (var key in value.AsObject.Keys)
            {
                if (!fields.Any(field => field.Name == key))
                {
                    issues.Add(new QaIssue("unknown-input", path + "." + key, "Unknown argument."));
                }
            }
            // An absent optional field is skipped; an absent required one adds missing-input.
            foreach (var field in fields)
            {
                if (!value.AsObject.TryGetValue(field.Name, out var child))
                {
                    if (field.Required)
                    {
                        issues.Add(new QaIssue("missing-input", path + "." + field.Name, "Required input."));
                    }
                    continue;
                }
                Check(field, child, path + "." + field.Name, issues, source, targets);
            }
        }

        private static void Check(
            QaInputField field,
            QaValue value,
            string path,
            List<QaIssue> issues,
            IQaInputSource source,
            IReadOnlyDictionary<string, QaBoundTarget> targets)
        {
            var stringValue = value.Kind == QaValueKind.String;
            // Integers count as numbers only within ±9007199254740991, the range a double holds
            // exactly; 9007199254740992 sent for a Number field fails the type check.
            var numberValue = value.Kind == QaValueKind.Number ||
                (value.Kind == QaValueKind.Integer &&
                    value.AsInteger >= -9007199254740991L &&
                    value.AsInteger <= 9007199254740991L);
            // Choice, catalog and target references travel as strings, and UInt64 values as
            // strings that QaValue.TryUInt64 must parse. A Position must be an object with exactly
            // the keys x, y and z, each a number or an integer in the same exact-double range.
            var typeMatches = field.Kind switch
            {
                QaInputKind.Boolean => value.Kind == QaValueKind.Boolean,
                QaInputKind.Integer => value.Kind == QaValueKind.Integer,
                QaInputKind.Number => numberValue,
                QaInputKind.String or QaInputKind.Choice or
                    QaInputKind.CatalogReference or QaInputKind.TargetReference => stringValue,
                QaInputKind.UInt64 => stringValue && QaValue.TryUInt64(value.AsString, out _),
                QaInputKind.Object => value.Kind == QaValueKind.Object,
                QaInputKind.Array => value.Kind == QaValueKind.Array,
                QaInputKind.Position => value.Kind == QaValueKind.Object &&
                    value.AsObject.Count == 3 &&
                    new[] { "x", "y", "z" }.All(key =>
                        value.AsObject.TryGetValue(key, out var coordinate) &&
                        (coordinate.Kind == QaValueKind.Number ||
                            (coordinate.Kind == QaValueKind.Integer &&
                                coordinate.AsInteger >= -9007199254740991L &&
                                coordinate.AsInteger <= 9007199254740991L))),
                _ => false,
            };
            // A kind mismatch ends checking for this value, so no rule, catalog, target or nested
            // checks run on it.
            if (!typeMatches)
            {
                issues.Add(new QaIssue("input-type", path, "Input does not match its declared kind."));
                return;
            }
            if (field.RuleKey != null)
            {
                // A missing source, missing rule or rule of another kind gives rule-unavailable
                // instead of range checks.
                if (source == null ||
                    !source.TryGetRule(field.RuleKey, out var rule) ||
                    rule == null ||
                    rule.Kind != field.Kind)
                {
                    issues.Add(new QaIssue("rule-unavailable", path, "Current normal rule is unavailable or has a different kind."));
                }
                else
                {
                    // Bounds are inclusive: with a rule of 1 to 10, both 1 and 10 pass and 11 adds
                    // input-range.
                    if ((field.Kind == QaInputKind.Integer &&
                            ((rule.Minimum != null && value.AsInteger < rule.Minimum.AsInteger) ||
                             (rule.Maximum != null && value.AsInteger > rule.Maximum.AsInteger))) ||
                        (field.Kind == QaInputKind.Number &&
                            ((rule.Minimum != null && value.AsNumber < rule.Minimum.AsNumber) ||
                             (rule.Maximum != null && value.AsNumber > rule.Maximum.AsNumber))))
                    {
                        issues.Add(new QaIssue("input-range", path, "Value is outside the current normal rule."));
                    }
                    // Choice membership is ordinal, so a value that differs only in case does not
                    // match.
                    if (field.Kind == QaInputKind.Choice &&
                        !rule.Choices.Contains(value.AsString, StringComparer.Ordinal))
                    {
                        issues.Add(new QaIssue("unknown-choice", path, "Choice is not available in the current rule."));
                    }
                }
            }
            // Entries are looked up under the field's catalog key; without a source every catalog
            // reference is reported.
            if (field.Kind == QaInputKind.CatalogReference &&
                (source == null || !source.ContainsCatalogEntry(field.CatalogKey, value.AsString)))
            {
                issues.Add(new QaIssue("unknown-catalog-entry", path, "Entry is unavailable in the effective catalog/policy."));
            }
            // The string is taken as a target alias, and the target must be among the requested
            // targets and, when the field demands it, carry a life version.
            if (field.Kind == QaInputKind.TargetReference &&
                (targets == null ||
                 !targets.TryGetValue(value.AsString, out var target) ||
                 (field.RequiresLifeVersion && !target.LifeVersion.HasValue)))
            {
                issues.Add(new QaIssue("target-unbound", path, "Bind an unambiguous current target with the required life version."));
            }
            if (field.Kind == QaInputKind.Object)
            {
                // Nested fields extend the same path, so issues read as args.outer.inner.
                CheckObject(field.Fields, value, path, issues, source, targets);
            }
            if (field.Kind == QaInputKind.Array)
            {
                // Each element is checked against the one element schema, with its index appended
                // to the path.
                for (var i = 0; i < value.AsArray.Count; i++)
                {
                    Check(field.Element, value.AsArray[i], path + "[" + i + "]", issues, source, targets);
                }
            }
        }
    }
}
