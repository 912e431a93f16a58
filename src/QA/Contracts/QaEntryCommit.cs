/*
 * Captures a prepared entry into play: a nonempty preparation token, the context stamp, the route,
 * a preset fingerprint and a resolved destination that must be an object value. The context fields
 * it must carry grow with the route.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public sealed class QaEntryCommit
    {
        public Guid PreparationToken { get; }
        public QaContextStamp Context { get; }
        public QaEntryRoute Route { get; }
        public string PresetFingerprint { get; }
        public QaValue Destination { get; }

        public QaEntryCommit(
            Guid preparationToken,
            QaContextStamp context,
            QaEntryRoute route,
            string presetFingerprint,
            QaValue destination)
        {
            if (preparationToken == Guid.Empty)
            {
                throw new ArgumentException("Preparation token required.");
            }
            PreparationToken = preparationToken;
            Context = context ?? throw new ArgumentNullException(nameof(context));
            Route = QaContract.RequireEnum(route);
            PresetFingerprint = QaContract.RequireFingerprint(presetFingerprint);
            Destination = destination ?? throw new ArgumentNullException(nameof(destination));
            if (destination.Kind != QaValueKind.Object)
            {
                throw new ArgumentException("Resolved destination must be an immutable object.");
            }
            // Local entry needs no context; every other route needs Room and Match, and Stage
            // further adds Run, Attempt, Scene and Entry.
            var required = route == QaEntryRoute.Local
                ? QaContextFields.None
                : QaContextFields.Room | QaContextFields.Match;
            if (route == QaEntryRoute.Stage)
            {
                required |= QaContextFields.Run | QaContextFields.Attempt |
                    QaContextFields.Scene | QaContextFields.Entry;
            }
            // Non-local routes also need a QA settings version on the stamp; a Local commit passes
            // without one.
            if (!context.Matches(context, required) ||
                (route != QaEntryRoute.Local && !context.QaSettingsVersion.HasValue))
            {
                throw new ArgumentException("Entry lacks route-specific context/frozen QA settings revision.");
            }
        }
    }
}
