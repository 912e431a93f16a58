/*
 * Identifies an action version by feature ID, action ID and a nonzero version, with value equality
 * over all three parts and a "feature/action@version" text form.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public readonly struct QaActionReference : IEquatable<QaActionReference>
    {
        public string FeatureId { get; }
        public string ActionId { get; }
        public uint Version { get; }

        public QaActionReference(string featureId, string actionId, uint version)
        {
            FeatureId = QaContract.RequireId(featureId);
            ActionId = QaContract.RequireId(actionId);
            // Zero is rejected, so a default struct can never come from this constructor.
            if (version == 0) throw new ArgumentOutOfRangeException(nameof(version));
            Version = version;
        }

        public bool Equals(QaActionReference other) =>
            FeatureId == other.FeatureId && ActionId == other.ActionId && Version == other.Version;
        public override bool Equals(object obj) => obj is QaActionReference reference && Equals(reference);
        /// <summary>
        /// The feature hash is multiplied by 397 before the XOR so swapped feature and action IDs
        /// are unlikely to hash alike; the null IDs of a default struct count as zero.
        /// </summary>
        public override int GetHashCode() =>
            (FeatureId?.GetHashCode() ?? 0) * 397 ^ (ActionId?.GetHashCode() ?? 0) ^ (int)Version;
        public override string ToString() => FeatureId + "/" + ActionId + "@" + Version;
    }
}
