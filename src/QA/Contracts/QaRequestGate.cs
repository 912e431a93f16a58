/*
 * Decides whether a QA command request may run in the current execution context. It returns the
 * first failed check as a single-issue QaValidation. The checks cover contract identity, content
 * policy, environment support, installed handlers and features, caller permissions, local-client
 * targeting, context freshness, phase and target identity. Only when all of them pass does it hand
 * off to QaInputValidator for the argument checks. QaCommandResult carries one request's outcome
 * and requires state versions to be an object of uint64 strings.
 */
using System;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public static class QaRequestGate
    {
        /// <summary>
        /// The order of checks decides which code is reported: a request that fails several checks
        /// gets only the earliest one.
        /// </summary>
        public static QaValidation Inspect(QaCommandRequest request, QaActionDescriptor action,
                                           QaExecutionContext current, QaCaller caller,
                                           IQaInputSource source)
        {
            QaValidation Fail(string code, string message) =>
                new QaValidation(new[] { new QaIssue(code, "request", message) });

            if (request is null || action is null || current is null)
                return Fail("missing-contract", "Request/action/current execution required.");
            if (!current.QaEnabled) return Fail("qa-disabled", "Normal execution cannot apply QA commands.");

            // identity starts as the caller identity and is reassigned inside the local-target
            // condition below.
            var identity = caller.Identity;
            if (!identity.IsValid) return Fail("caller-missing", "Resolve caller from the trusted local entry/transport.");
            if (request.SchemaVersion != 1u
                || !request.Action.Equals(action.Reference)
                || request.ContractFingerprint != current.ContractFingerprint)
                return Fail("contract-mismatch", "Explicit migration or matching contracts are required.");
            if (request.ContentPolicy != current.ContentPolicy)
                return Fail("content-policy", "Effective demo/full policy changed.");

            // SingleOrDefault throws if an action lists the same environment more than once.
            var support = action.Support.SingleOrDefault(s => s.Environment == current.Environment);
            if (support is null || support.State != QaSupportState.Supported)
                return Fail("unsupported", support?.Reason ?? "No implementation for this environment.");
            // Handler and feature ids are compared ordinally, so an id that differs only in case
            // counts as missing.
            if (!current.AvailableHandlers.Contains(support.HandlerId, StringComparer.Ordinal)
                || !current.AvailableFeatures.Contains(action.Reference.FeatureId, StringComparer.Ordinal)
                || action.RequiredFeatures.Any(f => !current.AvailableFeatures.Contains(f, StringComparer.Ordinal)))
                return Fail("handler-missing", "A declared handler/feature dependency is not installed.");

            // Authority-site actions need an authority executor, and shared-state mutations need
            // an authority caller. Local-client actions need a local or authority caller and are
            // refused on a dedicated server.
            if ((action.Site == QaExecutionSite.Authority && !current.IsAuthorityExecutor)
                || (action.Mutation == QaMutationScope.SharedState && !caller.IsAuthority)
                || (action.Site == QaExecutionSite.LocalClient
                    && ((!caller.IsLocal && !caller.IsAuthority) || current.Environment == QaEnvironment.DedicatedServer)))
                return Fail("permission", "Execution site or trusted caller does not have authority.");

            // For local-client actions, both the current local client and the request's target
            // must exist and be equal. A local caller must also be that same client. The
            // assignments to identity only feed these comparisons.
            if (action.Site == QaExecutionSite.LocalClient
                && (!current.LocalClient.HasValue || !request.LocalTarget.HasValue
                    || !(identity = request.LocalTarget.Value).Equals(current.LocalClient.Value)
                    || caller.IsLocal
                    && !(identity = caller.Identity).Equals(current.LocalClient.Value)))
                return Fail("local-target", "The command must reach and acknowledge its exact local client.");
            // Actions that do not run on a local client must not name a local target at all.
            if (action.Site != QaExecutionSite.LocalClient && request.LocalTarget.HasValue)
                return Fail("local-target", "The command must reach and acknowledge its exact local client.");
            if (!request.Context.Matches(current.Stamp, action.RequiredContext))
                return Fail("stale-context", "Execution/settings/roster/run/attempt/scene/entry changed.");
            if (!action.Phases.Contains(current.Phase))
                return Fail("phase", "Not valid in the current execution phase.");

            // Each target in the request must still resolve under its alias and match the current
            // entry.
            foreach (var target in request.Targets.Values)
            {
                if (!current.Targets.TryGetValue(target.Alias, out var now) || !target.Matches(now))
                    return Fail("stale-target", "Logical target no longer denotes the same scoped identity/life.");
            }
            return QaInputValidator.Validate(action.Inputs, request.Arguments, source, request.Targets);
        }
    }

    public sealed class QaCommandResult
    {
        public ulong RequestId { get; }
        public QaOutcome Outcome { get; }
        public QaContextStamp Context { get; }
        public string Message { get; }
        public QaValue StateVersions { get; }

        public QaCommandResult(ulong requestId, QaOutcome outcome, QaContextStamp context,
                               string message, QaValue stateVersions = null)
        {
            // Zero is rejected as a request id.
            if (requestId == 0) throw new ArgumentOutOfRangeException(nameof(requestId));
            RequestId = requestId;
            Outcome = QaContract.RequireEnum(outcome);
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Message = message ?? "";
            // Null state versions become an empty map.
            StateVersions = stateVersions ?? QaValue.Map(null);
            // Every value must be a String that passes TryUInt64, so 64-bit versions stay exact as
            // text rather than as numbers.
            if (StateVersions.Kind != QaValueKind.Object
                || StateVersions.AsObject.Values.Any(v => v.Kind != QaValueKind.String
                                                           || !QaValue.TryUInt64(v.AsString, out _)))
                throw new ArgumentException("State versions are a feature-keyed map of lossless uint64 strings.");
        }
    }
}
