/*
 * Defines one QA action's immutable contract: identity, display text, operation kind, execution
 * site, mutation scope, lifetime, required context, phases, input schema, per-environment support,
 * feature dependencies and an optional activation contract. The constructor stores each value and
 * then rejects combinations that contradict one another. A descriptor that exists therefore
 * already meets the lifetime-to-context, uniqueness and execution/mutation policy rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaActionDescriptor
    {
        public QaActionReference Reference { get; }
        public string DisplayName { get; }
        public string Description { get; }
        public QaOperationKind Kind { get; }
        public QaExecutionSite Site { get; }
        public QaMutationScope Mutation { get; }
        public QaLifetime Lifetime { get; }
        public QaContextFields RequiredContext { get; }
        public IReadOnlyList<QaPhase> Phases { get; }
        public IReadOnlyList<QaInputField> Inputs { get; }
        public IReadOnlyList<QaSupportDeclaration> Support { get; }
        public IReadOnlyList<string> RequiredFeatures { get; }
        public QaActivationContract Activation { get; }

        public QaActionDescriptor(
            QaActionReference reference,
            string displayName,
            string description,
            QaOperationKind kind,
            QaExecutionSite site,
            QaMutationScope mutation,
            QaLifetime lifetime,
            QaContextFields requiredContext,
            IEnumerable<QaPhase> phases,
            IEnumerable<QaInputField> inputs,
            IEnumerable<QaSupportDeclaration> support,
            IEnumerable<string> requiredFeatures = null,
            QaActivationContract activation = null)
        {
            // Rebuilding the reference through its constructor reruns its checks, so a default
            // struct, whose version is zero, cannot be stored.
            Reference = new QaActionReference(
                reference.FeatureId,
                reference.ActionId,
                reference.Version);
            if (string.IsNullOrWhiteSpace(displayName))
            {
                throw new ArgumentException("Display name required.");
            }
            DisplayName = displayName;
            Description = description ?? "";
            Kind = QaContract.RequireEnum(kind);
            Site = QaContract.RequireEnum(site);
            Mutation = QaContract.RequireEnum(mutation);
            Lifetime = QaContract.RequireEnum(lifetime);
            RequiredContext = QaContract.RequireScope(requiredContext);
            // Maps each lifetime to the context fields it depends on; for example Attempt needs
            // Run and Attempt, and any lifetime not listed needs none.
            var lifetimeRequirement = lifetime == QaLifetime.Run ? QaContextFields.Run
                : lifetime == QaLifetime.Attempt
                    ? QaContextFields.Run | QaContextFields.Attempt
                    : lifetime == QaLifetime.EntryAttempt
                        ? QaContextFields.Run | QaContextFields.Attempt | QaContextFields.Entry
                        : QaContextFields.None;
            // Every bit of the lifetime's requirement must be present: an Attempt lifetime
            // declared with only Run context masks to Run, not Run|Attempt, and throws.
            if ((requiredContext & lifetimeRequirement) != lifetimeRequirement)
            {
                throw new ArgumentException(
                    "Lifetime requires its corresponding run/attempt/entry context.");
            }
            Phases = QaContract.Freeze(phases);
            Inputs = QaContract.Freeze(inputs);
            Support = QaContract.Freeze(support);
            RequiredFeatures = QaContract.Freeze(requiredFeatures);
            // Activation stays null when no contract is given.
            Activation = activation;
            foreach (var feature in RequiredFeatures)
            {
                QaContract.RequireId(feature);
            }
            foreach (var phase in Phases)
            {
                QaContract.RequireEnum(phase);
            }
            // Phases must be non-empty and distinct, input names distinct under ordinal
            // comparison, and each environment declared at most once.
            if (Phases.Count == 0 ||
                Phases.Distinct().Count() != Phases.Count ||
                Inputs.Select(input => input.Name).Distinct(StringComparer.Ordinal).Count() != Inputs.Count ||
                Support.Select(support => support.Environment).Distinct().Count() != Support.Count)
            {
                throw new ArgumentException(
                    "Empty/duplicate phases, inputs or environment declarations.");
            }
            // Shared-state mutation must run on the authority with Room or Run context,
            // local-presentation mutation only on the local client, and a query must be read-only
            // and one-shot.
            if ((mutation == QaMutationScope.SharedState &&
                    (site != QaExecutionSite.Authority ||
                    (requiredContext &
                        (QaContextFields.Room | QaContextFields.Run)) == 0)) ||
                (mutation == QaMutationScope.LocalPresentation &&
                    site != QaExecutionSite.LocalClient) ||
                (kind == QaOperationKind.Query &&
                    (mutation != QaMutationScope.ReadOnly ||
                     lifetime != QaLifetime.OneShot)))
            {
                throw new ArgumentException("Execution/mutation/context policy conflict.");
            }
        }
    }
}
