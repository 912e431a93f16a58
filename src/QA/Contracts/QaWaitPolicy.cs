/*
 * Names a wait and its timeout in seconds, which must be finite and positive, and decides expiry
 * from a start time and a current time read from one clock.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public sealed class QaWaitPolicy
    {
        public string Id { get; }
        public double TimeoutSeconds { get; }

        public QaWaitPolicy(string id, double timeoutSeconds)
        {
            Id = QaContract.RequireId(id);
            if (double.IsNaN(timeoutSeconds) || double.IsInfinity(timeoutSeconds) || timeoutSeconds <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(timeoutSeconds));
            }
            TimeoutSeconds = timeoutSeconds;
        }

        public bool HasExpired(double startedAt, double now)
        {
            if (double.IsNaN(startedAt) || double.IsInfinity(startedAt) ||
                double.IsNaN(now) || double.IsInfinity(now) ||
                now < startedAt)
            {
                throw new ArgumentException("Use one nondecreasing transport clock.");
            }
            // Expiry is inclusive: a start of 10, a current time of 12.5 and a 2.5-second timeout
            // give true.
            return now - startedAt >= TimeoutSeconds;
        }
    }
}
