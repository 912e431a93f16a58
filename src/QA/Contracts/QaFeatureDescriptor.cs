/*
 * Groups a feature's actions under its ID and owning module, requiring every action's reference to
 * name this feature and each action ID to appear once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CallaDex.QA.Contracts
{
    public sealed class QaFeatureDescriptor
    {
        public string Id { get; }
        public string OwnerModule { get; }
        public IReadOnlyList<QaActionDescriptor> Actions { get; }

        public QaFeatureDescriptor(string id, string ownerModule, IEnumerable<QaActionDescriptor> actions)
        {
            Id = QaContract.RequireId(id);
            OwnerModule = QaContract.RequireId(ownerModule);
            Actions = QaContract.Freeze(actions);
            // Action IDs are compared without their version, so two versions of one action cannot
            // share a feature; an empty action list passes both checks.
            if (Actions.Any(action => action.Reference.FeatureId != id) ||
                Actions.Select(action => action.Reference.ActionId).Distinct(StringComparer.Ordinal).Count() != Actions.Count)
            {
                throw new ArgumentException("Wrong feature owner or duplicate current action ID.");
            }
        }
    }
}
