/*
 * Queues chest payouts for display and accepts each chest at most once per run and attempt. The
 * session's event marking filters out repeated events. Sync empties the queue and the set of
 * finished chests whenever the session object or its run or attempt id changes.
 */
using System.Collections.Generic;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.UI {
    public sealed class ChestRewardFeed {
        readonly Queue<ChestPayout> pending = new Queue<ChestPayout>();
        readonly HashSet<int> completedChests = new HashSet<int>();
        AdvanceSession owner;
        uint run, attempt;

        public int Count { get { return pending.Count; } }

        /// <summary>
        /// Dereferences session, so callers must pass a non-null one.
        /// </summary>
        public void Sync(AdvanceSession session) {
            if (ReferenceEquals(owner, session) && run == session.RunId && attempt == session.AttemptId)
                return;
            owner = session;
            Clear();
            completedChests.Clear();
            run = session.RunId;
            attempt = session.AttemptId;
        }

        public bool Receive(AdvanceSession session, ChestPayout payout) {
            // The context is checked before Sync, so a rejected payout never resets the queue.
            if (payout == null || !session.Accepts(payout.Context)) return false;
            Sync(session);
            // The chest check runs first, so TryMarkEvent is not called for a chest that was
            // already paid out.
            if (completedChests.Contains(payout.ChestId) || !session.TryMarkEvent(payout.EventId))
                return false;
            completedChests.Add(payout.ChestId);
            pending.Enqueue(payout.Clone());
            return true;
        }

        public ChestPayout Take() { return pending.Count > 0 ? pending.Dequeue() : null; }

        /// <summary>
        /// Skips the session and duplicate checks entirely.
        /// </summary>
        public void ReceiveLocal(ChestPayout payout) {
            pending.Enqueue(payout.Clone());
        }
        public void Clear() { pending.Clear(); }

        /// <summary>
        /// Direct acorns take precedence. Otherwise the text reports dropped acorns or none.
        /// </summary>
        public static string Detail(ChestPayout payout) {
            if (payout.DirectAcorns > 0) return "도토리 +" + payout.DirectAcorns + " 지급";
            return payout.Acorns > 0 ? "도토리 " + payout.Acorns + "개 드롭 · E로 획득"
                                     : "추가 도토리 없음";
        }
    }
}
