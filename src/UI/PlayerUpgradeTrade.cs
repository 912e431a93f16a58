using System;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;

namespace CallaDex.UI
{
    /// <summary>
    /// Sends one team upgrade request to the authority and tracks it until the
    /// answer and the matching team state have arrived.
    /// </summary>
    public sealed class PlayerUpgradeTrade : IDisposable
    {
        private readonly IAdvanceLink link;

        private TeamUpgradeRequest pending;
        private TradeResult approved;

        public PlayerUpgradeTrade(IAdvanceLink link)
        {
            this.link = link;
            TeamUpgradesHub.Changed += OnState;
            TeamUpgradesHub.TradeResolved += OnResult;
            link.Session.RunChanged += OnRun;
        }

        /// <summary>Busy from the first press until the answer is applied.</summary>
        public bool IsPending => pending != null;

        public string Notice { get; private set; } = "";

        public event Action Changed;

        /// <summary>Returns true when the question left. False means it never could.</summary>
        public bool Send(TeamUpgradeKind kind, TradeAction action)
        {
            // Only one request at a time; a second press is refused until the first is answered or
            // dropped.
            if (IsPending) return false;

            TeamUpgradeRequest question = TeamUpgradesHub.ComposeRequest(kind, action);
            // A null request sends nothing and leaves the previous state and notice untouched.
            if (question == null) return false;

            pending = question;
            approved = null;
            Notice = "처리 중…";
            Changed?.Invoke();

            link.SendToAuthority(new Envelope { TeamUpgradeRequest = question });
            return true;
        }

        private void OnResult(TradeResult result)
        {
            // Answers are matched on both request id and run context, so a reply to a request from
            // an earlier run, or meant for another player, is ignored.
            if (pending == null ||
                result.RequestId != pending.RequestId ||
                !Equals(result.Context, pending.Context)) return;

            // A nonzero reason counts as a rejection even when the outcome is not Rejected.
            if (result.Outcome == TradeOutcome.Rejected || result.Reason != 0)
            {
                Notice = PlayerUpgradeShopRules.Rejection(result.Reason, pending.Action);
                pending = null;
            }
            else
            {
                approved = result;
                CompleteIfReady();
            }
            Changed?.Invoke();
        }

        // Wait for the bumped state. Hiding the action before it lands would let
        // a second press go out against a team that still reads the old version.
        private void CompleteIfReady()
        {
            if (approved == null || pending == null) return;
            // Completion waits until the local team version reaches the one the answer reported;
            // OnState retries this on every state change.
            if (TeamUpgradesHub.TeamVersion < approved.TeamVersion) return;

            bool wasPurchase = pending.ExpectedLocked != pending.TargetLocked;
            Notice = wasPurchase ? "해금 완료" : "구매 완료";
            pending = null;
            approved = null;
        }

        private void OnState()
        {
            CompleteIfReady();
            Changed?.Invoke();
        }

        private void OnRun()
        {
            // Only a pending request whose context no longer matches the current run is dropped; a
            // run change with the same context keeps it.
            if (pending != null && !Equals(pending.Context, link.Session.Context))
            {
                pending = null;
                approved = null;
                Notice = "";
                Changed?.Invoke();
            }
        }

        /// <summary>
        /// Unsubscribes from the static hub events, which would otherwise keep this instance alive
        /// and still reacting.
        /// </summary>
        public void Dispose()
        {
            TeamUpgradesHub.Changed -= OnState;
            TeamUpgradesHub.TradeResolved -= OnResult;
            link.Session.RunChanged -= OnRun;
        }
    }
}
