using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Combat
{
    /// <summary>
    /// One presentation path for combat outcomes from the current authority.
    /// </summary>
    public static class CombatEventFeed
    {
        public static event System.Action<CombatEvent> Received;

        /// <summary>Applies one attempt-valid event exactly once.</summary>
        public static bool Accept(AdvanceSession session, CombatEvent combatEvent)
        {
            // Events from another attempt are ignored entirely.
            if (combatEvent == null || session == null || !session.Accepts(combatEvent.Context)) return false;
            // A rejection may acknowledge a request with no simulation outcome;
            // every effectful recipient event must still name an event identity.
            if (combatEvent.EventId != 0 && !session.TryMarkEvent(combatEvent.EventId)) return false;
            // Only rejections may carry no id; any other id-less event is refused.
            if (combatEvent.EventId == 0 && combatEvent.Outcome != CombatOutcome.Rejected) return false;
            Received?.Invoke(combatEvent);
            return true;
        }
    }
}
