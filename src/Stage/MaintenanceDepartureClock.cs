/*
 * Holds the departure deadline. Tick clears it when the roster changed, lets
 * DepartureCountdownLogic.Evaluate start or keep it while everyone is inside, and reports expiry.
 */
using CallaDex.Network;

namespace CallaDex.Stage
{
    /// <summary>정비 출발 카운트다운. 출발 판정은 DepartureCountdownLogic 규칙을 따른다.</summary>
    public sealed class MaintenanceDepartureClock
    {
        public double EndTime { get; private set; }
        public void Reset() { EndTime = 0; }
        public bool Tick(double now, int total, int inside, bool rosterChanged, float seconds = 5f)
        {
            if (rosterChanged) Reset();
            EndTime = DepartureCountdownLogic.Evaluate(EndTime, total > 0 && total == inside, false, now, seconds);
            return DepartureCountdownLogic.HasExpired(EndTime, now);
        }
    }
}
