/*
 * Keeps a client-side view of live arrows and bow draw times built from server messages, tied to
 * one session at a time. Fire and end messages pass through Admit, which rebinds if needed, checks
 * the session accepts the context, clears state on a run or attempt change and drops repeats.
 * Listeners follow changes through the events.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.Combat
{
    /// <summary>Presentation projection from server events.</summary>
    public static class ArrowFeed
    {
        static AdvanceSession bound;
        public static event Action<ArrowFired> Fired;
        public static event Action<ArrowEnded> Ended;
        public static event Action<ulong, double> DrawChanged;
        public static event Action Cleared;
        static readonly Dictionary<ulong, ArrowFired> active = new Dictionary<ulong, ArrowFired>();
        public static IReadOnlyDictionary<ulong, ArrowFired> Active => active;
        static readonly Dictionary<ulong, double> draws = new Dictionary<ulong, double>();
        public static double DrawnAt(ulong playerId) => draws.TryGetValue(playerId, out double t) ? t : 0;
        /// <summary>
        /// Keys pair an arrow id with whether it is the end message, so fire and end of one arrow
        /// are tracked separately.
        /// </summary>
        static readonly HashSet<(ulong Id, bool Ended)> seen = new HashSet<(ulong, bool)>();
        static readonly Queue<(ulong Id, bool Ended)> order = new Queue<(ulong, bool)>();
        static uint run, attempt;

        /// <summary>Rebinding retires identifiers and all unresolved presentation state.</summary>
        public static void Bind(AdvanceSession session)
        {
            // Rebinding the same session is a no-op, so the repeated Bind calls in Admit and
            // ApplyDraws keep state.
            if (ReferenceEquals(bound, session)) return;
            if (bound != null) bound.RunChanged -= ObserveBoundary;
            Clear();
            bound = session;
            // Records the new session's run and attempt ids, which Clear reset to 0.
            if (bound != null) { bound.RunChanged += ObserveBoundary; ObserveBoundary(); }
        }
        static void ObserveBoundary()
        {
            if (bound != null && (run != bound.RunId || attempt != bound.AttemptId)) { Clear(); run = bound.RunId; attempt = bound.AttemptId; }
        }
        public static void Clear()
        {
            active.Clear();
            draws.Clear();
            seen.Clear();
            order.Clear();
            run = attempt = 0;
            Cleared?.Invoke();
        }
        static bool Admit(AdvanceSession session, AdvanceContext context, ulong id, bool ended)
        {
            Bind(session);
            if (session == null || id == 0 || !session.Accepts(context)) return false;
            ObserveBoundary();
            if (!seen.Add((id, ended))) return false;
            order.Enqueue((id,ended));
            while (order.Count > 1024) seen.Remove(order.Dequeue());
            return true;
        }
        public static bool Accept(AdvanceSession session, ArrowFired fired)
        {
            // A fire whose end was already admitted is dropped, so an out-of-order pair leaves no
            // stale active arrow.
            if (fired == null || !Admit(session,fired.Context,fired.ArrowId,false) || seen.Contains((fired.ArrowId,true))) return false;
            active[fired.ArrowId] = fired.Clone();
            Fired?.Invoke(fired);
            return true;
        }
        public static bool Accept(AdvanceSession session, ArrowEnded ended)
        {
            if (ended == null || !Admit(session, ended.Context, ended.ArrowId, true)) return false;
            active.Remove(ended.ArrowId);
            Ended?.Invoke(ended);
            return true;
        }
        internal static void ApplyDraws(AdvanceSession session, CombatState state)
        {
            Bind(session);
            ObserveBoundary();
            var next = new Dictionary<ulong, double>();
            foreach (PlayerCombat p in state.Players) next[p.ClientId] = p.BowDrawnAt;
            // Keys are copied because removing during enumeration would throw; departed players
            // report a draw time of 0.
            foreach (ulong id in new List<ulong>(draws.Keys)) if (!next.ContainsKey(id)) { draws.Remove(id); DrawChanged?.Invoke(id,0);}
            // DrawnAt returns 0 for unknown ids, so a new player whose BowDrawnAt is 0 is neither
            // stored nor announced.
            foreach (var kv in next) if (DrawnAt(kv.Key) != kv.Value) { draws[kv.Key] = kv.Value; DrawChanged?.Invoke(kv.Key, kv.Value); }
        }
    }
}
