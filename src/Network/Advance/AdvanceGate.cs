/*
 * Sorts an incoming run and attempt context against the local run into one admission outcome, then
 * says which outcomes the server side and the client side accept.
 */
using CallaDex.Network.Proto;

namespace CallaDex.Network.Advance
{
    public static class AdvanceGate
    {
        /// <summary>
        /// A null context counts as run 0, attempt 0, and an inactive run wins over every other
        /// check. For example, local run 4 attempt 7 and context 4/8 give FutureAttempt.
        /// </summary>
        public static Admission Classify(bool active, uint runId, uint attemptId, AdvanceContext context)
        {
            var rid = context?.RunId ?? 0;
            var attempt = context?.AttemptId ?? 0;
            if (!active) return Admission.NoRun;
            if (rid != runId) return Admission.OtherRun;
            if (attempt < attemptId) return Admission.StaleAttempt;
            if (attempt > attemptId) return Admission.FutureAttempt;
            return Admission.Current;
        }
        public static bool ServerAccepts(Admission admission) => admission == Admission.Current;
        /// <summary>
        /// Clients also take FutureAttempt because AdvanceSession.Accepts moves to that attempt,
        /// while the server takes only an exact match.
        /// </summary>
        public static bool ClientAccepts(Admission admission) => admission is Admission.Current or Admission.FutureAttempt;
    }
}
