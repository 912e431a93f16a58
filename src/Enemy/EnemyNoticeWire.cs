using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Enemy
{
    // Sends an enemy's notice from the authority to every client as a
    // BanditNotice in the envelope stream. Only an authority with a run and
    // attempt in its context sends, and only a notice the contract accepts.
    public static class EnemyNoticeWire
    {
        /// <summary>
        /// The holding is cloned so later changes by the caller do not reach the sent message.
        /// </summary>
        public static void Item(ulong eventId, ulong enemyId, BanditNoticeKind kind,
                                Holding holding, double at, string reason,
                                AdvanceContext context)
        {
            Send(new BanditNotice
            {
                EventId = eventId,
                InstanceId = enemyId,
                Kind = kind,
                Holding = holding?.Clone(),
                At = at,
                Reason = reason,
            }, context);
        }

        static void Send(BanditNotice notice, AdvanceContext context)
        {
            // Only the authority broadcasts; on a client this call does nothing.
            IAdvanceLink link = AdvanceLink.Current;
            if (!link.IsAuthority || link.Authority == null) return;
            notice.Context = context?.Clone();
            if (notice.Context == null) return;
            // A zero run or attempt id means there is no run to tie the notice to, so it is
            // dropped without a warning.
            if (notice.Context.RunId == 0 || notice.Context.AttemptId == 0) return;
            // A notice the contract rejects is logged and not sent.
            string error = AdvanceContract.CheckBanditNotice(notice);
            if (error != null)
            { UnityEngine.Debug.LogWarning("[EnemyNotice] " + error); return; }
            link.Broadcast(new Envelope { BanditNotice = notice });
        }
    }
}
