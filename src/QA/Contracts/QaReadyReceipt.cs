/*
 * Records that an observer reached a readiness stage for one preparation token and context, with
 * the versions and bound targets it saw. The constructor rejects an invalid observer, an empty
 * token and a null context, freezes the versions, and keys the targets by alias. Satisfies then
 * tests the receipt against a caller's expectations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace CallaDex.QA.Contracts
{
    public sealed class QaReadyReceipt
    {
        public QaIdentity Observer { get; }
        public QaReadiness Stage { get; }
        public Guid PreparationToken { get; }
        public QaContextStamp Context { get; }
        public IReadOnlyDictionary<string, ulong> Versions { get; }
        public IReadOnlyDictionary<string, QaBoundTarget> Targets { get; }
        public QaReadyReceipt(QaIdentity observer, QaReadiness stage, Guid preparationToken,
            QaContextStamp context, IEnumerable<KeyValuePair<string, ulong>> versions,
            IEnumerable<QaBoundTarget> targets = null)
        {
            if (!observer.IsValid || preparationToken == Guid.Empty) throw new ArgumentException("Observer and preparation token required.");
            Observer = observer; Stage = QaContract.RequireEnum(stage); PreparationToken = preparationToken;
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Versions = QaContract.FreezeMap(versions);
            Targets = QaContract.FreezeMap((targets ?? Array.Empty<QaBoundTarget>()).Select(t => new KeyValuePair<string, QaBoundTarget>(t.Alias, t)));
            // Each target is checked against the receipt context using that target's own scope.
            foreach (var target in Targets.Values)
                if (!target.Context.Matches(Context, target.Scope)) throw new ArgumentException("Receipt target is from another context.");
        }
        /// <summary>
        /// Any failed check returns false rather than throwing, including a null expected context.
        /// </summary>
        public bool Satisfies(QaIdentity expectedObserver, QaReadiness expectedStage, Guid preparationToken,
            QaContextStamp expectedContext, QaContextFields scope, IReadOnlyDictionary<string, ulong> requiredVersions,
            IEnumerable<QaBoundTarget> requiredTargets = null)
        {
            // The context must pass the scoped match; fields outside the scope are not compared.
            if (expectedContext == null || !(Observer.Equals(expectedObserver) && Stage == expectedStage
                && PreparationToken == preparationToken && expectedContext.Matches(Context, scope))) return false;
            // A null requirement map means no version requirement; a version must be present and
            // at least the required one, so required 3 passes with 5 and fails with 2.
            foreach (var required in requiredVersions ?? new Dictionary<string, ulong>())
                if (!Versions.TryGetValue(required.Key, out ulong actual) || actual < required.Value) return false;
            // Required targets are looked up by alias, and the required target decides the match.
            foreach (var required in requiredTargets ?? Array.Empty<QaBoundTarget>())
                if (!Targets.TryGetValue(required.Alias, out var actual) || !required.Matches(actual)) return false;
            return true;
        }
    }
}
